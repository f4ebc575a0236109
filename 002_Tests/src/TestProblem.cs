/*
 * Checks that a Problem built with an object initializer returns the shape, the wall list and both
 * wish flags it was given.
 */
using System.Collections.Generic;

using KitchenCBR;
using NUnit.Framework;
using Newtonsoft.Json;

namespace Tests
{
    [TestFixture]
    class TestProblem
    {
        [Test]
        public void TestGettersAndSetters()
        {
            List<Wall> walls = new List<Wall>()
            {
                new Wall(0, 0, 4000, 2400)
            };

            Problem problem = new Problem()
            {
                Shape = KitchenShape.U,
                Walls = walls,
                WantsBar = true,
                WantsIsland = true
            };

            Assert.AreEqual(KitchenShape.U, problem.Shape);
            // NUnit compares collections item by item, so this passes whether Walls keeps the same
            // list or an equal copy.
            Assert.AreEqual(walls, problem.Walls);
            Assert.IsTrue(problem.WantsBar);
            Assert.IsTrue(problem.WantsIsland);
        }
    }
}
