/*
 * Unit tests for Solution cover property round trips, the edge count checked against the kitchen
 * shape, and GetWorkcenterPositions. The tests expect that method to return three positions only
 * when a sink, a refrigerator and a stove (CookerTop or Oven) are all on the edges, and null
 * otherwise. Each test builds its own Solution, so no state passes between them.
 */
using System;
using System.Collections.Generic;

using KitchenCBR;
using NUnit.Framework;
using Newtonsoft.Json;

namespace Tests
{
    [TestFixture]
    class TestSolution
    {
        [Test]
        public void TestConstructor()
        {
            var guid = Guid.NewGuid().ToString(); 

            // The shape comes through the constructor and the rest through the initializer; two
            // default Edge objects are enough to check the count.
            var solution = new Solution(KitchenShape.L)
            {
                Guid = guid,
                Manufacturer = "Test",
                Country = "Norway",
                Year = 2019,
                Edges = new List<Edge>
                {
                    new Edge(),
                    new Edge()
                },
                Utility = 0.5
            };

            Assert.AreEqual(KitchenShape.L, solution.Shape);
            Assert.AreEqual(guid, solution.Guid);
            Assert.AreEqual("Test", solution.Manufacturer);
            Assert.AreEqual("Norway", solution.Country);
            Assert.AreEqual(2019, solution.Year);
            Assert.AreEqual(2, solution.Edges.Count);
            Assert.AreEqual(0.5, solution.Utility);
        }

        [Test]
        public void TestGetWorkCenters()
        {
            // Sink, refrigerator and stove are recognised by ApplianceType: Sink, Refrigerator,
            // and either CookerTop or Oven for the stove position.
            var solution = new Solution(KitchenShape.ONE_WALL)
            {
                Edges = new List<Edge>()
            };

            // A single edge with an empty, non-null Appliances list; the steps below add and
            // remove appliances on it and call GetWorkcenterPositions again after each change.
            var wall = new Edge(0, 0, 0)
            {
                Appliances = new List<Appliance>(),
                Angle = 0
            };

            solution.Edges.Add(wall);

            var sink = new Appliance
            {
                Type = ApplianceType.Sink,
                XPos = 100,
                Width = 600,
                Depth = 500
            };

            var diswasher = new Appliance
            {
                Type = ApplianceType.Refrigerator,
                XPos = 1400,
                Width = 600,
                Depth = 500
            };

            var hood = new Appliance
            {
                Type = ApplianceType.CookerTop,
                XPos = 3000,
                Width = 600,
                Depth = 500
            };

            var stove = new Appliance
            {
                Type = ApplianceType.Oven,
                XPos = 3000,
                Width = 600,
                Depth = 500
            };

            // The oven is held back here, so removing the cooker top below leaves no stove at all
            // and the result turns null.
            wall.Appliances.Add(sink);
            wall.Appliances.Add(diswasher);
            wall.Appliances.Add(hood);

            var result = solution.GetWorkcenterPositions();
            Assert.AreEqual(3, result.Count);

            // Each of the next three blocks takes away one role and puts the previously removed
            // one back, so exactly one role is missing at each check.
            wall.Appliances.Remove(sink);
            result = solution.GetWorkcenterPositions();
            Assert.IsNull(result);

            wall.Appliances.Add(sink);
            wall.Appliances.Remove(diswasher);
            result = solution.GetWorkcenterPositions();
            Assert.IsNull(result);

            wall.Appliances.Add(diswasher);
            wall.Appliances.Remove(hood);
            result = solution.GetWorkcenterPositions();
            Assert.IsNull(result);

            // After the CookerTop is removed, an Oven appliance fills the stove role
            // and restores a full result.
            wall.Appliances.Add(stove);
            result = solution.GetWorkcenterPositions();
            Assert.AreEqual(3, result.Count);
        }

        [Test]
        public void TestValidate()
        {
            // An edge count that the shape does not have is refused; otherwise each edge's width
            // is set from its parts.
            var edge = new Edge() { Parts = new List<Part> { new Part(0, 0, 600, 900, 600) } };
            var solution = new Solution(KitchenShape.L) { Edges = new List<Edge> { edge } };
            Assert.Throws<InvalidOperationException>(() => solution.Validate());

            // ONE_WALL matches the single edge, so Validate passes and the edge's width becomes
            // the 600 width of its only part.
            solution.Shape = KitchenShape.ONE_WALL;
            solution.Validate();
            Assert.AreEqual(600, edge.Width);
        }

        [Test]
        public void TestGetWorkCenterInvalidState()
        {
            // Each step fills in one more level of the edge and appliance data. Every incomplete
            // level, from unset edges to a null appliance entry, is expected to give null rather
            // than throw.
            var solution = new Solution(KitchenShape.ONE_WALL);
            Assert.IsNull(solution.GetWorkcenterPositions());

            solution.Edges = new List<Edge>
            {
                null
            };
            Assert.IsNull(solution.GetWorkcenterPositions());

            solution.Edges[0] = new Edge();
            Assert.IsNull(solution.GetWorkcenterPositions());

            solution.Edges[0].Appliances = new List<Appliance>
            {
                null
            };
            Assert.IsNull(solution.GetWorkcenterPositions());
        }
    }
}
