/*
 * Represents one stored kitchen layout: its shape, the edges that carry appliances, and catalogue
 * data such as manufacturer, country and year. Guid is stored as the MongoDB _id, and the shape is
 * written as a string in both BSON and JSON. Utility appears only in JSON. GetWorkcenterPositions
 * gathers the work center points of the refrigerator, the sink, and the range or oven from the
 * edges. Validate checks the edge count against the shape and then recomputes each edge's Width,
 * so it changes the object as well as checking it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes; // [BsonElement] attribute

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace KitchenCBR
{
    public class Solution
    {
        private string guid;
        private KitchenShape shape;
        private List<Edge> edges;
        private string manufacturer;
        private string country;
        private int year;
        private Double utility;

        public Solution(KitchenShape shape)
        {
            // Edges starts null, and BsonIgnoreIfNull leaves it out of stored documents until a
            // list is assigned; JsonRequired still demands a non-null edges value in JSON.
            this.edges = null;
            this.Shape = shape;
        }
        [BsonElement("_id"), BsonRequired]
        [JsonProperty("guid"), JsonRequired]
        public string Guid
        {
            get { return this.guid; }
            set { this.guid = value; }
        }
        [BsonElement("shape"), BsonRequired, BsonRepresentation(BsonType.String)]
        [JsonProperty("shape"), JsonRequired]
        [JsonConverter(typeof(StringEnumConverter))]
        public KitchenShape Shape
        {
            get { return this.shape; }
            set { this.shape = value; }
        }
        [BsonElement("edges"), BsonIgnoreIfNull]
        [JsonProperty("edges"), JsonRequired]
        public List<Edge> Edges
        {
            get { return this.edges; }
            set { this.edges = value; }
        }
        [BsonElement("manufacturer"), BsonRequired]
        [JsonProperty("manufacturer"), JsonRequired]
        public string Manufacturer
        {
            get { return this.manufacturer; }
            set { this.manufacturer = value; }
        }
        [BsonElement("country"), BsonRequired]
        [JsonProperty("country"), JsonRequired]
        public string Country
        {
            get { return this.country; }
            set { this.country = value; }
        }
        [BsonElement("year"), BsonRequired]
        [JsonProperty("year"), JsonRequired]
        public int Year
        {
            get { return this.year; }
            set { this.year = value; }
        }

        /// <summary>
        /// BsonIgnore keeps Utility out of MongoDB, so a loaded Solution has Utility 0 until a
        /// caller sets it.
        /// </summary>
        [BsonIgnore]
        [JsonProperty("utility")]
        public Double Utility
        {
            get { return this.utility; }
            set { this.utility = value; }
        }

        public List<PointF> GetWorkcenterPositions()
        {
            // The result is three points in the order refrigerator, sink, then range, or oven if
            // no range was found; it is null when Edges is null or when the refrigerator, the
            // sink, or both range and oven are missing.
            if (this.Edges == null) return null;

            var result = new List<PointF>();
            // PointF.Empty, the point (0,0), marks an appliance not yet found, so a work center
            // computed exactly at the origin counts as missing.
            PointF refrigerator = PointF.Empty, sink = PointF.Empty, range = PointF.Empty, oven = PointF.Empty;

            foreach (Edge e in this.Edges)
            {
                // The null-conditional count makes the comparison false for a null edge or a null
                // appliance list, which skips that edge; a null appliance matches no case.
                for (int i = 0; i < e?.Appliances?.Count; i++)
                {
                    Appliance a = e.Appliances[i];
                    // When several appliances share a type, the last one met across all edges
                    // overwrites the earlier points.
                    switch (a?.Type)
                    {
                        case ApplianceType.Refrigerator:
                            refrigerator = e.GetWorkCenterPos(a);
                            break;
                        case ApplianceType.CookerTop:
                            range = e.GetWorkCenterPos(a);
                            break;
                        case ApplianceType.Sink:
                            sink = e.GetWorkCenterPos(a);
                            break;
                        case ApplianceType.Oven:
                            oven = e.GetWorkCenterPos(a);
                            break;
                    }
                }
            }
            if (!refrigerator.Equals(PointF.Empty) && !sink.Equals(PointF.Empty) &&
                (!range.Equals(PointF.Empty) || !oven.Equals(PointF.Empty)))
            {
                result.Add(refrigerator);
                result.Add(sink);
                // The range is preferred, so when both a range and an oven were found the oven
                // point is dropped.
                if (!range.Equals(PointF.Empty))
                    result.Add(range);
                else
                    result.Add(oven);
                return result;
            }
            return null;
        }
        public void Validate() 
        {
            // Edges must be non-null here, since both the count check and the loop below read it;
            // for example, a G solution with three edges throws, and shapes not listed skip the
            // count check.
            switch(this.Shape)
            {
                case KitchenShape.ONE_WALL:
                    if (this.Edges.Count != 1)
                        throw new InvalidOperationException("ONE_WALL solution must have exactly one edge");
                    break;
                case KitchenShape.TWO_WALL:
                    if (this.Edges.Count != 2)
                        throw new InvalidOperationException("TWO_WALL solution must have exactly two edges");
                    break;
                case KitchenShape.L:
                    if (this.Edges.Count != 2)
                        throw new InvalidOperationException("L solution must have exactly two edges");
                    break;
                case KitchenShape.U:
                    if (this.Edges.Count != 3)
                        throw new InvalidOperationException("U solution must have exactly three edges");
                    break;
                case KitchenShape.G:
                    if (this.Edges.Count != 4)
                        throw new InvalidOperationException("G solution must have exactly four edges");
                    break;
                default:
                    //
                    // Including KitchenShape.UNKNOWN
                    //
                    break;
            }
            // Only after the count check passes is each edge's Width replaced by what ComputeWidth
            // returns, so calling Validate also refreshes the stored widths.
            foreach (Edge e in this.Edges)
            {
                e.Width = e.ComputeWidth();
            }
        }
    }
}
