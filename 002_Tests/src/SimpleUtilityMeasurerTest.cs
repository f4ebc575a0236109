using System;
using System.Collections.Generic;
using System.Drawing;
using KitchenCBR;
using KitchenCBR.CBR;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// The measurer is created once and reused, so EvaluateKitchenTriangle must not keep state
    /// between calls.
    /// </summary>
    class SimpleUtilityMeasurerTest
    {
        private SimpleUtilityMeasurer measurer;

        [OneTimeSetUp]
        public void Setup()
        {
            measurer = new SimpleUtilityMeasurer();
        }

        [Test]
        public void TestEvaluateKitchenLine()
        {
            // Arrange - Initialize a kitchen with a standard layout with perfect measurements
            Appliance sink = new Appliance() { Width = 600.0d, Type = ApplianceType.Sink };
            // Each appliance is 600 mm wide; ComputeWidth uses them to set the edge width.
            Appliance fridge = new Appliance() { Width = 600.0d, Type = ApplianceType.Refrigerator };
            Appliance stove = new Appliance() { Width = 600.0d, Type = ApplianceType.Oven };
            Edge edge = new Edge() { Appliances = new List<Appliance>() { sink, fridge, stove } };
            edge.Width = edge.ComputeWidth();
            Solution solution = new Solution(KitchenShape.ONE_WALL) { Edges = new List<Edge>() { edge } };

            
            // Case 1 - Perfectly linear keep all workcenters on same line
            sink.XPos = 0.0d;
            // All three work centres lie on one line 2000 mm apart, the case expected to score 1.
            fridge.XPos = 2000.0d;
            stove.XPos = 4000.0d;
            List<PointF> positions = solution.GetWorkcenterPositions();
            // The second argument is true for the one-line layouts in this test and false for the
            // true triangles below.
            Assert.AreEqual(1, measurer.EvaluateKitchenTriangle(positions, true));

            // Case 2 - Put them more appart (self-exculisvity will fail, but it will keep being linear)
            fridge.XPos = 1200.0d;
            stove.XPos = 2400.0d;
            positions = solution.GetWorkcenterPositions();
            Assert.AreEqual(1, measurer.EvaluateKitchenTriangle(positions, true));

            // The edge is turned to 315 degrees; the points stay in a line, so the score stays 1.
            edge.Angle = 315;
            positions = solution.GetWorkcenterPositions();
            Assert.AreEqual(1, measurer.EvaluateKitchenTriangle(positions, true));

            // The angle is reset so that the coordinates given in the later comments match.
            edge.Angle = 0;
            // Case 3 - the distances between the the triangle drop to 2000mm => The outliner becomes about 1000mm
            fridge.XPos = 2972.0d;
            stove.YPos = 4000.0d;
            positions = solution.GetWorkcenterPositions();
            // Each violated distance lowers the score by one third, so three checks give 1, 2/3,
            // 1/3 and 0.
            Assert.AreEqual(2.0 / 3.0, measurer.EvaluateKitchenTriangle(positions, true));

            // Case 4 - Same thing with another coordinate system
            fridge.XPos = 2972.0d;
            stove.XPos = 6000.0d;
            positions = solution.GetWorkcenterPositions();
            // Point coordinates are A = (0, 0), B = (2972, 0), and C = (6000, 0)
            Assert.AreEqual(1.0 / 3.0, measurer.EvaluateKitchenTriangle(positions, true));

            // Case 5 - decreasing the appart distance making the three point closer to get violation
            fridge.XPos = 1079.0d;
            stove.XPos = 3000.0d;
            positions = solution.GetWorkcenterPositions();
            // Point coordinates are A = (0, 0), B = (1079, 0), and C = (3000, 0)
            Assert.AreEqual(2.0 / 3.0, measurer.EvaluateKitchenTriangle(positions, true));

            fridge.XPos = 1079.0d;
            stove.XPos = 2000.0d;
            positions = solution.GetWorkcenterPositions();
            // Point coordinates are A = (0, 0), B = (1079, 0), and C = (2000, 0)
            Assert.AreEqual(1.0 / 3.0, measurer.EvaluateKitchenTriangle(positions, true));

            fridge.XPos = 2792.0d;
            stove.XPos = 7921.0d;
            positions = solution.GetWorkcenterPositions();
            // Point coordinates are A = (0, 0), B = (2792, 0), and C = (7921, 0)
            Assert.AreEqual(1.0 / 3.0, measurer.EvaluateKitchenTriangle(positions, true));

            // Case 6 - Violates the ergobox: We can put anything on this line but it is worse than an empty wall.
            // The distances are not even.
            fridge.XPos = 2972.0d;
            // Gaps of 2972 and 4949 break all three checks, so the score falls to 0.
            stove.XPos = 7921.0d;
            positions = solution.GetWorkcenterPositions();
            // Point coordinates are A = (0, 0), B = (2972, 0), and C = (7921, 0)
            Assert.AreEqual(0, measurer.EvaluateKitchenTriangle(positions, true));
        }

        [Test]
        public void TestEvaluateKitchenTriangle()
        {
            // Sides of 2000, about 1414 and about 1414 fit every rule, which gives a full score of
            // 1.
            List<PointF> points = new List<PointF>
            {
                new PointF(0.0f, 0.0f),
                new PointF(2000.0f, 0.0f),
                new PointF(1000.0f, 1000.0f),
            };
            Assert.AreEqual(1, measurer.EvaluateKitchenTriangle(points, false));
            // Geq
            points = new List<PointF>()
            {
                new PointF(0.0f, 0.0f),
                new PointF(2972.0f, 0.0f),
                new PointF(1000.0f, 1000.0f)
            };

            // Triangle scores move in steps of one quarter, so four checks give 1, 0.75, 0.5, 0.25
            // and 0.
            Assert.AreEqual(0.75, measurer.EvaluateKitchenTriangle(points, false));

            points = new List<PointF>()
            {
                new PointF(0.0f, 0.0f),
                new PointF(0.0f, 1200.0f),
                new PointF(2972.0f, 0.0f)
            };

            Assert.AreEqual(0.5, measurer.EvaluateKitchenTriangle(points, false));

            points = new List<PointF>()
            {
                new PointF(0.0f, 0.0f),
                new PointF(2972.0f, 0.0f),
                new PointF(2972.0f, 3000.0f)
            };

            // Sides of 2972, 3000 and about 4223 break every check and score 0.
            Assert.AreEqual(0, measurer.EvaluateKitchenTriangle(points, false));

            // Geq
            points = new List<PointF>()
            {
                new PointF(0.0f, 0.0f),
                new PointF(1079.0f, 0.0f),
                new PointF(1079.0f, 1200.0f)
            };

            Assert.AreEqual(0.75, measurer.EvaluateKitchenTriangle(points, false));

            points = new List<PointF>()
            {
                new PointF(0.0f, 0.0f),
                new PointF(1079.0f, 0.0f),
                new PointF(1079.0f, 1079.0f)
            };

            // Compared with the 1079 by 1200 case above, shortening one leg to 1079 loses another
            // quarter.
            Assert.AreEqual(0.5, measurer.EvaluateKitchenTriangle(points, false));

            points = new List<PointF>()
            {
                new PointF(0.0f, 0.0f),
                new PointF(1079.0f, 0.0f),
                new PointF(500.0f, 500.0f)
            };

            Assert.AreEqual(0.25, measurer.EvaluateKitchenTriangle(points, false));
        }

        [Test]
        public void TestMeasureLShape()
        {
            // Two walls at 0 and 90 degrees, and an L solution whose work centers form a good
            // triangle: fridge (1800, 600), sink (600, 600), cooker top (-600, 1200).
            var problem = new Problem()
            {
                Shape = KitchenShape.L,
                Walls = new List<Wall>() { new Wall(0, 0, 4000, 2400), new Wall(0, 0, 3000, 2400) { Angle = 90 } }
            };
            var edge1 = new Edge(0, 0, 0)
            {
                Parts = new List<Part>() { new Part(0, 0, 2400, 900, 600) },
                Appliances = new List<Appliance>()
                {
                    new Appliance() { Type = ApplianceType.Sink, XPos = 300, Width = 600, Depth = 600 },
                    new Appliance() { Type = ApplianceType.Refrigerator, XPos = 1500, Width = 600, Depth = 600 }
                }
            };
            var edge2 = new Edge(0, 0, 90)
            {
                Parts = new List<Part>() { new Part(0, 0, 1800, 900, 600) },
                Appliances = new List<Appliance>() { new Appliance() { Type = ApplianceType.CookerTop, XPos = 900, Width = 600, Depth = 600 } }
            };
            var solution = new Solution(KitchenShape.L) { Edges = new List<Edge>() { edge1, edge2 } };

            // Triangle score 1; each edge covers 22.5 % of its wall: 0.5 * (0.225 + 1).
            Assert.AreEqual(0.6125, measurer.Measure(problem, solution), 1e-9);

            // Edges 92 degrees apart miss the walls' 90 by more than the one-degree tolerance.
            edge2.Angle = 92;
            Assert.AreEqual(0, measurer.Measure(problem, solution));
        }
    }
}
