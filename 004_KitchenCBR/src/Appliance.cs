using System;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KitchenCBR
{
    /// <summary>
    /// Represents an appliance
    /// </summary>
    public class Appliance
    {
        // dimensions
        private double width;
        private double height;
        private double depth;

        // position in edge coordinate system
        private double xPos;
        private double yPos;

        /// <summary>
        /// The guid of the appliance
        /// </summary>
        [BsonElement("guid")]
        [BsonRequired]
        [JsonRequired]
        [JsonProperty("guid")]
        public string Guid { get; set; }

        /// <summary>
        /// The x coordinate in the edges local coordinate system
        /// </summary>
        [BsonElement("xPos")]
        [BsonIgnoreIfDefault]
        [JsonProperty("xPos")]
        public double XPos
        {
            get { return xPos; }
            set
            {
                // Negative coordinates are rejected because positions are measured from the edge's
                // origin along its local axes.
                if (value < 0)
                {
                    throw new ArgumentException("XPos must be non-negative");
                }

                // Deserialization goes through this setter, so a stored negative xPos throws while
                // the document is read.
                xPos = value;
            }
        }

        /// <summary>
        /// The y coordinate in the edges local coordinate system
        /// </summary>
        [BsonElement("yPos")]
        [BsonIgnoreIfDefault]
        [JsonProperty("yPos")]
        public double YPos
        {
            get { return yPos; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("YPos must be non-negative");
                }

                yPos = value;
            }
        }

        /// <summary>
        /// The width of the appliance
        /// </summary>
        [BsonElement("width")]
        [BsonIgnoreIfDefault]
        [JsonProperty("width")]
        public double Width
        {
            get { return width; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Width must be non-negative");
                }

                width = value;
            }
        }

        /// <summary>
        /// The height of the appliance
        /// </summary>
        [BsonElement("height")]
        [BsonIgnoreIfDefault]
        [JsonProperty("height")]
        public double Height
        {
            get { return height; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Height must be non-negative");
                }

                height = value;
            }
        }

        /// <summary>
        /// The depth of the appliance
        /// </summary>
        [BsonElement("depth")]
        [BsonIgnoreIfDefault]
        [JsonProperty("depth")]
        public double Depth
        {
            get { return depth; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Depth must be non-negative");
                }

                depth = value;
            }
        }

        /// <summary>
        /// The difference between the edges depth and the appliances depth
        /// </summary>
        private double w;

        /// <summary>
        /// Defaults are not written, so a zero offset is simply absent from the stored document and
        /// reads back as zero.
        /// </summary>
        [BsonElement("wallOffset")]
        [BsonIgnoreIfDefault]
        [JsonProperty("wallOffset")]
        public double WallOffset
        {
            // Unlike the dimensions, this offset is not range-checked and may be negative.
            get { return w; }
            set => w = value;
        }

        /// <summary>
        /// The kind of appliance
        /// </summary>
        [BsonElement("type")]
        [BsonRequired]
        [BsonRepresentation(MongoDB.Bson.BsonType.String)]
        [JsonRequired]
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ApplianceType Type { get; set; }

        /// <summary>
        /// Every field starts at zero and the type is Undefined, so an appliance that is never
        /// positioned sits at the edge origin with no extent.
        /// </summary>
        public Appliance()
        {
            Width = 0;
            Height = 0;
            Depth = 0;
            // Positions are assigned to the fields directly, skipping the setter checks, which a
            // zero value would pass anyway.
            xPos = 0;
            yPos = 0;
            w = 0;
            Type = ApplianceType.Undefined;
        }
    }
}
