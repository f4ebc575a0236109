/*
 * Holds three required double values, stored under the same lower-case keys by both the MongoDB
 * BSON and Newtonsoft JSON serializers.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
namespace KitchenCBR
{
    public class SubEdge{ 
        /// <summary>
        /// Deserializing either format throws if this key is missing, as it also does for length
        /// and height.
        /// </summary>
        [BsonRequired]
        [BsonElement("startPos")]
        [JsonProperty("startPos")]
        [JsonRequired]
        public Double StartPos { get; set; }

        [BsonRequired]
        [BsonElement("length")]
        [JsonProperty("length")]
        [JsonRequired]
        public Double Length { get; set; }

        [BsonRequired]
        [BsonElement("height")]
        [JsonProperty("height")]
        [JsonRequired]
        public Double Height { get; set; }
    }
}
