/*
 * Holds one wall's position, size, angle, drain position, bar flag and parts, mapped to the same
 * camelCase names for both MongoDB BSON and JSON. The size setters reject negative values and the
 * angle setter folds any value into [0, 360). GetBlockedRegion unions the parts' rectangles and
 * clips them to the wall, and GetAvailableRegion subtracts that result from the wall rectangle.
 * Each returns a new Region that the caller owns and must dispose.
 */
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace KitchenCBR
{
    public class Wall
    {
        double width;
        double height;
        double angle;

        public Wall()
        {
        }

        /// <summary>
        /// Assigns through the properties, so a negative width or height throws here as well.
        /// </summary>
        public Wall(double xPos, double yPos, double width, double height)
        {
            XPos = xPos;
            YPos = yPos;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// BsonIgnoreIfDefault leaves a zero value out of the stored document, while JsonRequired
        /// makes JSON deserialization fail when the key is absent.
        /// </summary>
        [BsonIgnoreIfDefault]
        [BsonElement("xPos")]
        [JsonRequired]
        [JsonProperty("xPos")]
        public double XPos { get; set; }

        [BsonIgnoreIfDefault]
        [BsonElement("yPos")]
        [JsonRequired]
        [JsonProperty("yPos")]
        public double YPos { get; set; }

        [BsonIgnoreIfDefault]
        [BsonElement("width")]
        [JsonRequired]
        [JsonProperty("width")]
        public double Width
        {
            get
            {
                return width;
            }

            set
            {
                if (value < 0) throw new ArgumentException("Width must be non-negative");

                width = value;
            }
        }

        [BsonIgnoreIfDefault]
        [BsonElement("height")]
        [JsonRequired]
        [JsonProperty("height")]
        public double Height
        {
            get
            {
                return height;
            }

            set
            {
                if (value < 0) throw new ArgumentException("Height must be non-negative");

                height = value;
            }
        }

        [BsonElement("angle")]
        [JsonProperty("angle")]
        public double Angle
        {
            get
            {
                return angle;
            }

            set
            {
                // C# remainder keeps the sign of the dividend: 725 gives 5, and -30 gives -30,
                // which the next line turns into 330.
                angle = value % 360;

                if (angle < 0) angle += 360;
            }
        }

        [BsonElement("drainPos")]
        [JsonProperty("drainPos")]
        public double DrainPos { get; set; } = -1;

        [BsonElement("isBarWall")]
        [JsonProperty("isBarWall")]
        public bool IsBarWall { get; set; } = false;

        [BsonElement("parts")]
        [JsonProperty("parts")]
        public List<Part> Parts { get; set; } = new List<Part>();

        public Region GetBlockedRegion()
        {
            // Starts from an empty rectangle, so the region covers only what the parts add.
            Region blockedSpace = new Region(new Rectangle());

            foreach(Part p in Parts)
            {
                // Part coordinates are taken relative to the wall's own origin, matching the wall
                // rectangle at (0, 0).
                RectangleF r = new RectangleF((float) p.XPos, (float) p.YPos, (float) p.Width, (float) p.Height);
                blockedSpace.Union(r);
            }

            using Region wallSpace = new Region(new RectangleF(0, 0, (float) Width, (float) Height));

            // Clips parts that reach past the wall, which keeps the blocked region inside the wall
            // rectangle as GetAvailableRegion requires.
            blockedSpace.Intersect(wallSpace);

            return blockedSpace;
        }

        /// <summary>
        /// The blocked region lies inside the wall rectangle, so Xor with each of its scan
        /// rectangles gives the wall minus the blocked area (libgdiplus drops rectangles when one
        /// Xor is given a region of several).
        /// </summary>
        public Region GetAvailableRegion()
        {
            Region availableSpace = new Region(new RectangleF(0, 0, (float) Width, (float) Height));

            using Region blockedSpace = GetBlockedRegion();
            using System.Drawing.Drawing2D.Matrix identity = new System.Drawing.Drawing2D.Matrix();
            foreach (RectangleF r in blockedSpace.GetRegionScans(identity))
                availableSpace.Xor(r);

            return availableSpace;
        }
    }
}
