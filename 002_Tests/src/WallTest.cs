/*
 * Tests a Wall's properties and its blocked and available regions. These are System.Drawing
 * Regions, which the tests measure by summing the areas of the rectangles from GetRegionScans. One
 * 4000 by 2400 wall is built once and shared by the whole fixture. TearDown empties its parts
 * after each test, so every region test starts from a wall with no parts and adds its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using KitchenCBR;
using NUnit.Framework;
using Newtonsoft.Json;

namespace Tests
{
    [TestFixture]
    class WallTest
    {
        /// <summary>
        /// Shared by all tests; TearDown resets only its Parts, so any other property a test
        /// changes stays changed.
        /// </summary>
        private Wall wall;

        [OneTimeSetUp]
        public void Setup()
        {
            wall = new Wall(0, 0, 4000, 2400);
        }

        [Test]
        public void TestConstructor()
        {
            var w2 = new Wall(100, 100, 4000, 2400);
            Assert.AreEqual(100, w2.XPos);
            Assert.AreEqual(100, w2.YPos);
            Assert.AreEqual(4000, w2.Width);
            Assert.AreEqual(2400, w2.Height);
        }

        [Test]
        public void TestGettersAndSetters()
        {
            List<Part> list = new List<Part>
            {
                new Part()
            };

            // This local wall shadows the shared field, so the setters tested here leave the
            // fixture's wall untouched.
            Wall wall = new Wall
            {
                XPos = 100,
                YPos = 100,
                Angle = 90,
                DrainPos = 50,
                Height = 3000,
                IsBarWall = true,
                Width = 5000,
                Parts = list
            };

            Assert.AreEqual(100, wall.XPos);
            Assert.AreEqual(100, wall.YPos);
            Assert.AreEqual(90, wall.Angle);
            Assert.AreEqual(50, wall.DrainPos);
            Assert.AreEqual(3000, wall.Height);
            Assert.AreEqual(true, wall.IsBarWall);
            Assert.AreEqual(5000, wall.Width);
            Assert.AreEqual(list, wall.Parts);

            // The test expects a negative angle to be wrapped: -100 is stored as -100 + 360 = 260,
            // while 0 stays 0.
            wall.Angle = -100;
            Assert.AreEqual(260, wall.Angle);

            wall.Angle = 0;
            Assert.AreEqual(0, wall.Angle);

            // Negative sizes are expected to be rejected with ArgumentException rather than
            // stored.
            Assert.Throws<ArgumentException>(() => wall.Height = -100);
            Assert.Throws<ArgumentException>(() => wall.Width = -100);
        }

        [Test]
        public void TestBlockedRegion()
        {
            Part part = new Part(100, 0, 1000, 2100, 300);
            wall.Parts.Add(part);

            float partArea = 0;
            Region region = wall.GetBlockedRegion();
            // GetRegionScans splits the region into non-overlapping rectangles under the given
            // transform, here the identity, so their areas add up to the region's area.
            RectangleF[] regionSplit = region.GetRegionScans(new System.Drawing.Drawing2D.Matrix());

            foreach (var rect in regionSplit)
            {
                partArea += rect.Width * rect.Height;
            }

            // The 1000 by 2100 part lies fully inside the 4000 by 2400 wall, so the blocked area
            // should be 2,100,000.
            double expected = part.Width * part.Height;

            Assert.AreEqual((float)(expected), partArea);
        }

        [Test]
        public void TestConnectedBlockedRegions()
        {
            // The first part ends at x = 1100, where the second starts, so the parts do not
            // overlap and the expected area is 2 * 1000 * 2100 = 4,200,000.
            wall.Parts = new List<Part>
            {
                new Part(100, 0, 1000, 2100, 300),
                new Part(1100, 0, 1000, 2100, 300)
            };

            float wallArea = 0;
            Region region = wall.GetBlockedRegion();
            RectangleF[] regionSplit = region.GetRegionScans(new System.Drawing.Drawing2D.Matrix());

            foreach (var rect in regionSplit)
            {
                wallArea += rect.Width * rect.Height;
            }

            double expected = 0;

            foreach (var part in wall.Parts)
            {
                expected += part.Width * part.Height;
            }

            Assert.AreEqual((float)(expected), wallArea);
        }

        [Test]
        public void TestDisconnectedBlockedRegions()
        {
            // The second part starts at x = 1500 and y = 1000, apart from the first, so the area
            // is 2,100,000 + 1,000,000 = 3,100,000.
            wall.Parts = new List<Part>
            {
                new Part(100, 0, 1000, 2100, 300),
                new Part(1500, 1000, 1000, 1000, 300)
            };

            float wallArea = 0;
            Region region = wall.GetBlockedRegion();
            RectangleF[] regionSplit = region.GetRegionScans(new System.Drawing.Drawing2D.Matrix());

            foreach (var rect in regionSplit)
            {
                wallArea += rect.Width * rect.Height;
            }

            double expected = 0;

            foreach (var part in wall.Parts)
            {
                expected += part.Width * part.Height;
            }

            Assert.AreEqual((float)(expected), wallArea);
        }

        [Test]
        public void TestBlockedRegionPartsOutsideWall()
        {
            // The part starts at x = 4001, past the wall's right edge at 4000, so none of it is
            // blocked; it is the only part because TearDown emptied the list.
            wall.Parts.Add(new Part(4001, 0, 1000, 2100, 300));

            float wallArea = 0;
            Region region = wall.GetBlockedRegion();
            RectangleF[] regionSplit = region.GetRegionScans(new System.Drawing.Drawing2D.Matrix());

            foreach (var rect in regionSplit)
            {
                wallArea += rect.Width * rect.Height;
            }

            // wallArea keeps accumulating below; it is 0 at this point, so the second sum holds
            // the new region's area alone.
            Assert.AreEqual(0, wallArea);

            // Moving the part to x = 3800 leaves only 200 of its width on the wall, 200 * 2100.
            wall.Parts[0].XPos = 3800;
            region = wall.GetBlockedRegion();
            regionSplit = region.GetRegionScans(new System.Drawing.Drawing2D.Matrix());

            foreach (var rect in regionSplit)
            {
                wallArea += rect.Width * rect.Height;
            }

            float expected = 200 * 2100;

            Assert.AreEqual(expected, wallArea);
        }

        [Test]
        public void TestAvailableRegionEmptyWall()
        {
            // With no parts, the available region should be the whole wall, 4000 * 2400 =
            // 9,600,000.
            Region region = wall.GetAvailableRegion();
            float wallArea = 0;
            RectangleF[] regionSplit = region.GetRegionScans(new System.Drawing.Drawing2D.Matrix());

            foreach (RectangleF rect in regionSplit)
            {
                wallArea += rect.Width * rect.Height;
            }

            double expected = wall.Width * wall.Height;
            Assert.AreEqual(expected, wallArea);
        }

        [Test]
        public void TestAvailableRegionsWallWithParts()
        {
            wall.Parts.Add(new Part(100, 0, 900, 2100, 300));
            wall.Parts.Add(new Part(2500, 1000, 1000, 1000, 300));

            Region region = wall.GetAvailableRegion();
            float wallArea = 0;
            RectangleF[] regionSplit = region.GetRegionScans(new System.Drawing.Drawing2D.Matrix());

            foreach (RectangleF rect in regionSplit)
            {
                wallArea += rect.Width * rect.Height;
            }

            // The two parts do not overlap, so the expected area is 9,600,000 - 900 * 2100 - 1000
            // * 1000 = 6,710,000.
            double expected = wall.Width * wall.Height - wall.Parts[0].Width * wall.Parts[0].Height - wall.Parts[1].Width * wall.Parts[1].Height;
            Assert.AreEqual(expected, wallArea);
        }


        [TearDown]
        public void TearDown()
        {
            // Runs after each test, so parts added by one test do not appear in the next; the wall
            // object itself is kept.
            wall.Parts.Clear();
        }


    }
}
