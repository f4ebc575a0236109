/*
 * Holds the placement and size of one kitchen part (position, wall offset, width, height, depth,
 * rotation angle and an identifier string) and maps each value to the same field name in MongoDB
 * BSON and Newtonsoft JSON. The size setters reject negative numbers with ArgumentException, and
 * the angle setter folds any value into the range 0 up to 360. Both the value constructor and the
 * serializers write through these setters, so the checks apply to every path. Numbers equal to
 * zero are left out of stored BSON documents.
 */
using System;

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes; // [BsonElement] attribute

using Newtonsoft.Json;


namespace KitchenCBR
{
    public class Part
    {
        private double xPos;
        private double yPos;
        private double wallOffset;
        private double width;
        private double height;
        private double angle;
        private double depth;
        /// <summary>
        /// Don't use this!  Should be used by serializers only.
        /// </summary>
        public Part()
        {
            // Angle, width, height and depth keep the double default of 0; a serializer fills real
            // values afterwards through the property setters.
            this.xPos = 0;
            this.yPos = 0;
            this.wallOffset = 0;
        }
        public Part(double xPos,
                    double yPos,
                    double width,
                    double height,
                    double depth)
        {
            // Fields are zeroed first, and then the arguments go through the setters, so a
            // negative width, height or depth throws ArgumentException while Angle and WallOffset
            // stay 0.
            this.xPos = 0;
            this.yPos = 0;
            this.wallOffset = 0;
            this.XPos = xPos;
            this.YPos = yPos;
            this.Width = width;
            this.Height = height;
            this.Depth = depth; ;
        }
        /// <summary>
        /// BsonIgnoreIfDefault omits this value from stored documents when it is 0, and a missing
        /// value reads back as 0, so both cases look the same after loading.
        /// </summary>
        [BsonElement("xPos"), BsonIgnoreIfDefault]
        [JsonProperty("xPos")]
        public double XPos
        {
            get
            {
                return this.xPos;
            }
            set
            {
                this.xPos = value;
            }
        }
        [BsonElement("yPos"), BsonIgnoreIfDefault]
        [JsonProperty("yPos")]
        public double YPos
        {
            get
            {
                return this.yPos;
            }
            set
            {
                this.yPos = value;
            }
        }
        [BsonElement("wallOffset"), BsonIgnoreIfDefault]
        [JsonProperty("wallOffset")]
        public double WallOffset
        {
            get
            {
                return this.wallOffset;
            }
            set
            {
                this.wallOffset = value;
            }
        }
        [BsonElement("angle"), BsonIgnoreIfDefault]
        [JsonProperty("angle")]
        public double Angle
        {
            get 
            {
                return this.angle;
            }
            set
            {
                // C# % keeps the sign of the dividend, so -90 % 360 gives -90, which the next step
                // lifts to 270, while 450 becomes 90 and 720 becomes 0.
                this.angle = value % 360;
                if (this.angle < 0)
                    this.angle += 360;
            }
        }
        [BsonElement("width"), BsonIgnoreIfDefault]
        [JsonProperty("width")]
        public double Width
        {
            get 
            {
                return this.width;
            }
            set
            {
                // Zero is allowed and only values below 0 are rejected; when the exception is
                // thrown the field keeps its previous value.
                if (value < 0) throw new ArgumentException("Width must be non-negative");
                this.width = value;
            }
}
        [BsonElement("height"), BsonIgnoreIfDefault]
        [JsonProperty("height")]
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (value < 0) throw new ArgumentException("Height must be non-negative");
                this.height = value;
            }
        }
        [BsonElement("depth"), BsonIgnoreIfDefault]
        [JsonProperty("depth")]
        public double Depth
        {
            get
            {
                return this.depth;
            }
            set
            {
                if (value < 0) throw new ArgumentException("Depth must be non-negative!");
                this.depth = value;
            }
        }
        /// <summary>
        /// Unlike the numeric fields, the identifier is written even when it is the default, and
        /// JsonRequired makes Newtonsoft deserialization fail when the JSON lacks it.
        /// </summary>
        private string guid;
        [BsonElement("guid")]
        [JsonProperty("guid"), JsonRequired]
        public string Guid
        {
            get
            {
                return this.guid;
            }

            set
            {
                this.guid = value;
            }
        }

    }
}
