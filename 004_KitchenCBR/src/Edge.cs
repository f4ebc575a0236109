using System;
using System.Collections.Generic;
using System.Drawing;
using Convert = System.Convert;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Math = System.Math;

namespace KitchenCBR
{
    /// <summary>
    /// An edge of a cooking case, containing parts and appliances
    /// </summary>
    public class Edge
    {
        // angle between the x axis and this edges x axis
        private double angle;

        // is this edge a bar element, e.g. at the kitchen table
        private bool bar;

        // position in the problem/walls coordinate system
        private double x;
        private double y;

        // the width of this edge
        private double width;

        /// <summary>
        /// initializes a solution edge, does not assume any position, dimensions, appliances or parts
        /// </summary>
        public Edge()
        {
            angle = 0;
            width = 0;
            x = 0;
            y = 0;
            bar = false;
            Appliances = null;
            Parts = null;
        }

        /// <summary>
        /// initializes a solution edge which  has a position, but no dimensions, appliances or parts
        /// </summary>
        /// <param name="xPos">x coordinate in the walls coordinate system</param>
        /// <param name="yPos">y coordinate in the walls coordinate system</param>
        /// <param name="angle">angle between the x axis of the wall and this edges local x axis</param>
        public Edge(double xPos, double yPos, double angle)
        {
            // The fields are reset first, and then the position and angle go through the property
            // setters, so the angle is normalised.
            this.angle = 0;
            width = 0;
            x = 0;
            y = 0;
            bar = false;
            Appliances = null;
            Parts = null;

            XPos = xPos;
            YPos = yPos;
            Angle = angle;
        }

        /// <summary>
        /// The x coordinate in its walls coordinate system
        /// </summary>
        [BsonElement("xPos")]
        [BsonIgnoreIfDefault]
        [JsonProperty("xPos")]
        [JsonRequired]
        public double XPos
        {
            get { return x; }
            set => x = value;
        }

        /// <summary>
        /// The y coordinate in its walls coordinate system
        /// </summary>
        [BsonElement("yPos")]
        [BsonIgnoreIfDefault]
        [JsonProperty("yPos")]
        [JsonRequired]
        public double YPos
        {
            get { return y; }
            set => y = value;
        }

        /// <summary>
        /// The width of this edge
        /// </summary>
        [BsonElement("width")]
        [JsonProperty("width")]
        public double Width
        {
            get { return width; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Width must be a positive value");
                }

                width = value;
            }
        }

        /// <summary>
        /// Computes the width of this edge from its parts
        /// </summary>
        /// <returns>the edges width</returns>
        public double ComputeWidth()
        {
            double width = 0;

            // With no part list the width is zero, and null entries inside the list are skipped.
            if (Parts == null) return width;

            foreach (var part in Parts)
            {
                if (part == null) continue;

                // compute rotation
                var angle = part.Angle * Math.PI / 180;

                double newWidth;

                // compute extent for each quadrant
                if (angle <= Math.PI / 2)
                {
                    newWidth = part.XPos + part.Width * Math.Cos(angle);
                }
                else if (angle < Math.PI)
                {
                    newWidth = part.XPos;
                }
                else
                {
                    newWidth = part.XPos + part.Depth * Math.Cos(angle);
                }

                // The result is the largest right extent of any part. It never falls below zero,
                // even if every part lies to the left of the origin.
                if (newWidth > width)
                {
                    width = newWidth;
                }
            }

            return width;
        }

        /// <summary>
        /// The angle in degree between the x axis of the problem and the x axis of this edge
        /// </summary>
        [BsonElement("angle")]
        [BsonIgnoreIfDefault]
        [JsonProperty("angle")]
        public double Angle
        {
            get { return angle; }
            set
            {
                // Normalises the angle into the range 0 to under 360. For example, -90 becomes 270
                // and 450 becomes 90.
                angle = value % 360;
                if (angle < 0)
                {
                    angle += 360;
                }
            }
        }

        /// <summary>
        /// Is this edge a bar edge
        /// </summary>
        [BsonElement("isBarEdge")]
        [BsonIgnoreIfDefault]
        [JsonProperty("isBarEdge")]
        public bool IsBarEdge
        {
            get { return bar; }
            set => bar = value;
        }

        /// <summary>
        /// A list of handled appliances at the edge. Can be null.
        /// </summary>
        [BsonElement("appliances")]
        [BsonIgnoreIfNull]
        [JsonProperty("appliances")]
        public List<Appliance> Appliances { get; set; }

        /// <summary>
        /// A list of edge elements, such as parts or machines (not part of this thesis)
        /// </summary>
        [BsonElement("parts")]
        [BsonIgnoreIfNull]
        [JsonProperty("parts")]
        [JsonRequired]
        public List<Part> Parts { get; set; }

        /// <summary>
        /// Used to compute the free space of an edge
        /// </summary>
        /// <returns>A region object representing the used space within an edge</returns>
        public Region GetUsedRegion()
        {
            // Starts from an empty rectangle, so the union contains only the space the parts
            // cover.
            var region = new Region(new Rectangle());

            // Assumes Parts is not null and contains no null entries; otherwise this loop throws.
            foreach (var part in this.Parts)
            {
                // Coordinates are rounded to whole integers, so fractional sizes lose precision.
                // Height is used as the second dimension of the rectangle.
                var rectangle =
                    new Rectangle(
                        Convert.ToInt32(part.XPos),
                        Convert.ToInt32(part.YPos),
                        Convert.ToInt32(part.Width),
                        Convert.ToInt32(part.Height)
                    );

                region.Union(rectangle);
            }

            return region;
        }

        /// <summary>
        /// This function returns the work center position in the problem/wall coordinate system
        /// </summary>
        /// <param name="appl">The appliance, from which the work center shall be computed</param>
        /// <returns>The point coordinates of the work center in the problem/wall coordinate system</returns>
        public PointF GetWorkCenterPos(Appliance appl)
        {
            // The x value is the horizontal centre of the appliance along the edge.
            var halfwidth = appl.XPos + appl.Width / 2;
            // The distance from the wall is the offset plus the appliance's depth, which places
            // the point at the appliance's front.
            var wallOffset = appl.WallOffset + appl.Depth;

            var rot = angle * Math.PI / 180;

            // Rotates the local point by the edge angle using a standard 2D rotation. For example,
            // at 90 degrees the local point (50, 60) becomes (-60, 50).
            var offsetX = halfwidth * Math.Cos(rot) - wallOffset * Math.Sin(rot);
            var offsetY = halfwidth * Math.Sin(rot) + wallOffset * Math.Cos(rot);

            // The result is reduced to float precision for PointF.
            return new PointF((float)XPos + (float)offsetX, (float)YPos + (float)offsetY);
        }
    }
}
