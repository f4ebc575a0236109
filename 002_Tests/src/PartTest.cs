/*
 * Unit tests for Part that check property round trips, that a negative Height or Width is rejected
 * with ArgumentException, and that the five-argument constructor puts its first four arguments
 * into XPos, YPos, Width and Height.
 */
using System;
using KitchenCBR;
using NUnit.Framework;

namespace Tests
{
    class PartTest
    {
        [Test]
        public void TestGettersAndSetters()
        {
            Part part = new Part() { Angle = 100.0d, YPos = 100.0d, XPos = 100.0d, Guid = "032A2228-449B-42AC-9FB2-CB2226FF4285",
                                    Height = 100.0d, WallOffset = 100.0d, Width = 100.0d };

            Assert.AreEqual(100, part.Angle);
            Assert.AreEqual(100, part.YPos);
            Assert.AreEqual("032A2228-449B-42AC-9FB2-CB2226FF4285", part.Guid);
            Assert.AreEqual(100, part.Height);
            Assert.AreEqual(100, part.XPos);
            Assert.AreEqual(100, part.YPos);
            Assert.AreEqual(100, part.WallOffset);
            Assert.AreEqual(100, part.Width);
            // Only Height and Width are tested with negative values here; no other property gets a
            // negative check.
            Assert.Throws<ArgumentException>(() => { part.Height = -100.0d; });
            Assert.Throws<ArgumentException>(() => { part.Width = -100.0d; });
        }

        [Test]
        public void TestInitializedConstructor()
        {
            // The fifth argument, 300, is not compared with any property below.
            var part = new Part(100.0d, 100.0d, 100.0d, 100.0d, 300.0d);

            Assert.AreEqual(100, part.XPos);
            Assert.AreEqual(100, part.YPos);
            Assert.AreEqual(100, part.Width);
            Assert.AreEqual(100, part.Height);
        }
    }
}
