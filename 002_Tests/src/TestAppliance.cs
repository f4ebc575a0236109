/*
 * Unit tests for Appliance that check three things: a default instance has every position and size
 * at zero, the setters keep the values and Type they are given, and each of the five position and
 * size setters rejects a negative value with ArgumentException.
 */
using System;
using KitchenCBR;
using NUnit.Framework;

namespace Tests
{
    class TestAppliance
    {
        [Test]
        public void TestEmptyConstructor()
        {
            var appliance = new Appliance();
            // The parameterless constructor is expected to leave all five numeric properties at 0
            // and not at any preset size.
            Assert.AreEqual(0, appliance.XPos);
            Assert.AreEqual(0, appliance.YPos);
            Assert.AreEqual(0, appliance.Width);
            Assert.AreEqual(0, appliance.Height);
            Assert.AreEqual(0, appliance.Depth);        
        }

        [Test]
        public void TestGettersAndSetters()
        {
            var appliance = new Appliance()
            {
                XPos = 500.0d,
                YPos = 600.0d,
                Depth = 100.0d,
                Height = 100.0d,
                Width = 100.0d,
                Type = ApplianceType.Dishwasher
            };
            Assert.AreEqual(500, appliance.XPos);
            Assert.AreEqual(600, appliance.YPos);
            Assert.AreEqual(100, appliance.Depth);
            Assert.AreEqual(100, appliance.Height);
            Assert.AreEqual(100, appliance.Width);
            Assert.AreEqual(ApplianceType.Dishwasher, appliance.Type);

            // Negative values are tried one property at a time, so each setter must throw on its
            // own and a guarded setter cannot hide an unguarded one.
            Assert.Throws<ArgumentException>(() => { appliance.XPos = -50.0d; });
            Assert.Throws<ArgumentException>(() => { appliance.YPos = -50.0d; });
            Assert.Throws<ArgumentException>(() => { appliance.Height = -50.0d; });
            Assert.Throws<ArgumentException>(() => { appliance.Width = -50.0d; });
            Assert.Throws<ArgumentException>(() => { appliance.Depth = -50.0d; });
        }
    }
}
