/*
 * Describes a kitchen request: the walls to furnish, the wanted layout shape, and whether an
 * island or a bar is wanted, each serialized under a matching name to BSON and JSON. Validate
 * checks that the number of walls fits the chosen shape and throws InvalidOperationException when
 * it does not. It changes nothing, so callers run it after filling the properties and before
 * relying on the request.
 */
using System;
using System.Collections.Generic;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes; // [BsonElement] attribute

using Newtonsoft.Json;

namespace KitchenCBR
{
    public class Problem
    {
        private List<Wall> walls;
        private KitchenShape shape;
        private bool wantsIsland;
        private bool wantsBar;

        public Problem()
        {
            // Starts with an empty wall list so Count can be read without a null check, though the
            // Walls setter can still replace the list with null.
            this.walls = new List<Wall>();
            this.wantsIsland = false;
            this.wantsBar = false;
        }

        [BsonElement("walls"), BsonRequired]
        [JsonProperty("walls"), JsonRequired]
        public List<Wall> Walls
        {
            get { return this.walls; }
            set { this.walls = value; }
        }
        [BsonElement("shape")]
        [JsonProperty("shape"), JsonRequired]
        public KitchenShape Shape
        {
            get { return this.shape; }
            set { this.shape = value; }
        }
        /// <summary>
        /// With BsonIgnoreIfDefault a false flag is not written, and a missing one loads as false.
        /// </summary>
        [BsonElement("wantsIsland"), BsonIgnoreIfDefault]
        [JsonProperty("wantsIsland")]
        public bool WantsIsland
        {
            get { return wantsIsland; }
            set { this.wantsIsland = value; }
        }
        [BsonElement("wantsBar"), BsonIgnoreIfDefault]
        [JsonProperty("wantsBar")]
        public bool WantsBar
        {
            get { return wantsBar; }
            set { this.wantsBar = value; }
        }
        public void Validate() 
        {
            // Expected wall counts are ONE_WALL 1, TWO_WALL 2, L 2, U 3 and G 4; for example, a U
            // request with two walls throws. For these shapes Walls must be non-null.
            switch (this.Shape)
            {
                case KitchenShape.ONE_WALL:
                    if (this.Walls.Count != 1)
                        throw new InvalidOperationException("Searching for ONE_WALL solution requires exactly one wall");
                    break;
                case KitchenShape.TWO_WALL:
                    if (this.Walls.Count != 2)
                        throw new InvalidOperationException("Searching for TWO_WALL solution requires exactly two walls");
                    break;
                case KitchenShape.L:
                    if (this.Walls.Count != 2)
                        throw new InvalidOperationException("Searching for L solution requires exactly two walls");
                    break;
                case KitchenShape.U:
                    if (this.Walls.Count != 3)
                        throw new InvalidOperationException("Searching for U solution requires exactly three walls");
                    break;
                case KitchenShape.G:
                    if (this.Walls.Count != 4)
                        throw new InvalidOperationException("Searching for G solution requires exactly four walls");
                    break;
                // Any other shape passes without a wall count check.
                default:
                    //
                    // Including KitchenShape.UNKNOWN
                    //
                    break;
            }
        }
    }
}
