/*
 * Unit tests for Edge: its defaults and constructor, its property setters including angle
 * normalisation, the width derived from its parts, the region its parts cover, and where an
 * appliance's work center falls on a rotated edge. The used-region tests add up the rectangles
 * from Region.GetRegionScans, which splits a region into non-overlapping rectangles, so the total
 * is the area of the union of the parts. The work-center tests put the edge at (1000, 1000) and
 * check the point at several angles.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using KitchenCBR;
using NUnit.Framework;

namespace Tests
{
    class EdgeTest
    {
        [Test]
        public void TestConstructor()
        {
            // The default constructor leaves position, angle and width at zero.
            Edge edge = new Edge();
            Assert.AreEqual(0, edge.XPos);
            Assert.AreEqual(0, edge.YPos);
            Assert.AreEqual(0, edge.Angle);
            Assert.AreEqual(0, edge.Width);

            edge = new Edge(100, 100, 90);
            Assert.AreEqual(100, edge.XPos);
            Assert.AreEqual(100, edge.YPos);
            Assert.AreEqual(90, edge.Angle);
        }

        [Test]
        public void TestSetProperties()
        {
            Edge edge = new Edge();

            var appliances = new List<Appliance>() { new Appliance() };
            var parts = new List<Part>() { new Part(0, 0, 600, 800, 600) };

            edge.XPos = 1000;
            edge.YPos = 1000;
            edge.IsBarEdge = true;
            edge.Angle = 45;
            edge.Appliances = appliances;
            edge.Parts = parts;
            // Width is assigned from ComputeWidth explicitly here; with one part 600 wide the
            // result is 600.
            edge.Width = edge.ComputeWidth();

            Assert.AreEqual(1000, edge.XPos);
            Assert.AreEqual(1000, edge.YPos);
            Assert.AreEqual(45, edge.Angle);
            Assert.AreEqual(600, edge.Width);
            Assert.AreEqual(true, edge.IsBarEdge);
            Assert.AreEqual(appliances, edge.Appliances);
            Assert.AreEqual(parts, edge.Parts);

            // A negative angle is stored normalised: -90 reads back as 270.
            edge.Angle = -90;
            Assert.AreEqual(270, edge.Angle);
        }

        [Test]
        public void TestUsedRegionConnectedParts()
        {
            // Three parts 600 wide at x 0, 600 and 1200 meet end to end, so the union area equals
            // the plain sum of the part areas.
            var parts = new List<Part>()
            {
                new Part(0, 0, 600, 900, 500),
                new Part(600, 0, 600, 900, 500),
                new Part(1200, 0, 600, 900, 500)
            };

            Edge edge = new Edge() { Parts = parts };
            float usedArea = 0f;
            var region = edge.GetUsedRegion();
            // An identity matrix leaves the scans untransformed. Because the scans do not overlap,
            // their areas add up to the region's area.
            foreach (var rectangleF in region.GetRegionScans(new Matrix()))
            {
                usedArea += rectangleF.Width * rectangleF.Height;
            }

            double sum = 0;
            foreach (var part in parts)
            {
                sum += part.Width * part.Height;
            }

            Assert.AreEqual((float) sum, usedArea);
        }

        [Test]
        public void TestUsedRegionDisconnectedParts()
        {
            // The gap from 1200 to 1800 must not be counted, so disconnected parts still cover
            // exactly their summed area.
            var parts = new List<Part>()
            {
                new Part(0, 0, 600, 900, 500),
                new Part(600, 0, 600, 900, 500),
                new Part(1800, 0, 600, 900, 500)
            };

            Edge edge = new Edge() { Parts = parts };

            float usedArea = 0f;
            var region = edge.GetUsedRegion();
            foreach (var rectangleF in region.GetRegionScans(new Matrix()))
            {
                usedArea += rectangleF.Width * rectangleF.Height;
            }

            double sum = 0;
            foreach (var part in parts)
            {
                sum += part.Width * part.Height;
            }

            Assert.AreEqual((float) sum, usedArea);
        }

        [Test]
        public void TestUsedRegionOverlappingParts()
        {
            // The third part starts at 900, inside the second one (600 to 1200), and overlaps it
            // by 300, which is half its own width.
            var parts = new List<Part>()
            {
                new Part(0, 0, 600, 900, 500),
                new Part(600, 0, 600, 900, 500),
                new Part(900, 0, 600, 900, 500)
            };

            Edge edge = new Edge() { Parts = parts };

            float usedArea = 0f;
            var region = edge.GetUsedRegion();
            foreach (var rectangleF in region.GetRegionScans(new Matrix()))
            {
                usedArea += rectangleF.Width * rectangleF.Height;
            }

            // Only half of the third part counts, because its other half already lies inside the
            // second part.
            double sum = parts[0].Width * parts[0].Height + parts[1].Width * parts[1].Height +
                         0.5 * parts[2].Width * parts[2].Height;
            Assert.AreEqual((float) sum, usedArea);
        }

        [Test]
        public void TestEdgeLength()
        {
            var parts = new List<Part>()
            {
                new Part(0, 0, 600, 800, 500)
            };
            Edge edge = new Edge() { Parts = parts };
            edge.Width = edge.ComputeWidth();
            Assert.AreEqual(600, edge.Width);

            // Width can be overridden with a value unrelated to the parts.
            edge.Width = 2000;
            Assert.AreEqual(2000, edge.Width);
        }

        [Test]
        public void TestGetWorkCenterPos()
        {
            // For an appliance with no size, the expected point lies 400 (its XPos) from the edge
            // origin along the edge direction.
            var edge = new Edge(1000, 1000, 0);
            var appliance = new Appliance
            {
                XPos = 400
            };
            edge.Appliances = new List<Appliance>() { appliance };


            //angle 0
            var p1 = new PointF(1400, 1000);
            var p2 = edge.GetWorkCenterPos(edge.Appliances[0]);
            Assert.AreEqual(p1, p2);

            //angle 90
            edge.Angle = 90;
            p1 = new PointF(1000, 1400);
            p2 = edge.GetWorkCenterPos(edge.Appliances[0]);
            Assert.AreEqual(p1, p2);

            //angle 180
            edge.Angle = 180;
            p1 = new PointF(600, 1000);
            p2 = edge.GetWorkCenterPos(edge.Appliances[0]);
            Assert.AreEqual(p1, p2);

            //angle 270
            edge.Angle = 270;
            p1 = new PointF(1000, 600);
            p2 = edge.GetWorkCenterPos(edge.Appliances[0]);
            Assert.AreEqual(p1, p2);

            //angle 315
            edge.Angle = 315;
            // At 315° the point is 1000 + 400·cos 315° ≈ 1282.84 and 1000 + 400·sin 315° ≈ 717.16.
            // A tolerance is used because this result is not exact in floating point.
            p1 = new PointF(1282.84277f, 717.1571f);
            p2 = edge.GetWorkCenterPos(edge.Appliances[0]);
            Assert.AreEqual(p1.X, p2.X, 0.001);
            Assert.AreEqual(p1.Y, p2.Y, 0.001);


            // With width 400, depth 200 and wall offset 50, the expected point at angle 0 sits 600
            // along the edge and 250 across it. The later cases rotate that same pair of offsets.
            appliance.Width = 400;
            appliance.Depth = 200;
            appliance.WallOffset = 50;
            //angle 0
            edge.Angle = 0;
            p1 = new PointF(1600, 1250);
            p2 = edge.GetWorkCenterPos(appliance);
            Assert.AreEqual(p1, p2);

            appliance.Width = 400;
            appliance.Depth = 200;
            appliance.WallOffset = 50;
            //angle 90
            edge.Angle = 90;
            // At 90° the 600 along the edge goes to +y and the 250 across it goes to -x: (1000 -
            // 250, 1000 + 600).
            p1 = new PointF(750, 1600);
            p2 = edge.GetWorkCenterPos(appliance);
            Assert.AreEqual(p1, p2);

            appliance.Width = 400;
            appliance.Depth = 200;
            appliance.WallOffset = 50;
            //angle 180
            edge.Angle = 180;
            // At 180° both offsets change sign: (1000 - 600, 1000 - 250).
            p1 = new PointF(400, 750);
            p2 = edge.GetWorkCenterPos(appliance);
            Assert.AreEqual(p1, p2);

            appliance.Width = 400;
            appliance.Depth = 200;
            appliance.WallOffset = 50;
            //angle 270
            edge.Angle = 270;
            // At 270° the along-edge offset points to -y and the across offset to +x: (1000 + 250,
            // 1000 - 600).
            p1 = new PointF(1250, 400);
            p2 = edge.GetWorkCenterPos(appliance);
            Assert.AreEqual(p1, p2);
        }
    }
}
