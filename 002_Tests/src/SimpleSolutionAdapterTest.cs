/*
 * Tests for SimpleSolutionAdapter that put doors and windows on a 5000-wide wall. They check
 * whether a one-wall edge holding a single 1000-wide part can be adapted around these openings,
 * and where the part ends up. The wall and the adapter live for the whole fixture, while the edge
 * is rebuilt before each test.
 */
using System.Collections.Generic;
using KitchenCBR;
using NUnit.Framework;

namespace Tests
{
    class SimpleSolutionAdapterTest
    {
        private Edge edge;
        /// <summary>
        /// This wall is created once for the fixture, so TearDown clears its Parts to keep one
        /// test's openings out of the next test.
        /// </summary>
        private Wall wall = new Wall(0.0d, 0.0d, 5000.0d, 2400.0d);
        private SimpleSolutionAdapter adapter = new SimpleSolutionAdapter();

        [SetUp]
        public void Setup()
        {
            edge = new Edge()
            {
                Parts = new List<Part>()
                {
                    new Part(0.0d, 0.0d, 1000.0d, 900.0d, 300.0d)
                }
            };
        }

        [Test]
        public void TestAdaptOneWallSolutionWithDoor()
        {
            // A door at x 200 that is 1000 wide ends at 1200, and the part, which starts at 0, is
            // expected to move to that point.
            Part doorPart = new Part(200.0d, 0.0d, 1000.0d, 2200.0d, 300.0d);
            wall.Parts.Add(doorPart);

            Assert.True(adapter.AdaptOneWallSolution(wall, edge));
            
            Assert.AreEqual(doorPart.XPos + doorPart.Width, edge.Parts[0].XPos);
        }

        [Test]
        public void TestAdaptOneWallSolutionWithWindow()
        {
            Part windowPart = new Part(200.0d, 950.0d, 1000.0d, 1000.0d, 300.0d);
            wall.Parts.Add(windowPart);
            
            // With only this window on the wall, the adapter is expected to report failure rather
            // than move the part.
            Assert.False(adapter.AdaptOneWallSolution(wall, edge));
        }

        [Test]
        public void TestAdaptOneWallSolutionWithDoorAndWindow()
        {
            Part windowPart = new Part(3500.0d, 950.0d, 1000.0d, 1000.0d, 300.0d);
            Part doorPart = new Part(200.0d, 0.0d, 1000.0d, 2200.0d, 300.0d);

            wall.Parts.Add(windowPart);
            wall.Parts.Add(doorPart);

            Assert.True(adapter.AdaptOneWallSolution(wall, edge));
            Assert.AreEqual(doorPart.XPos + doorPart.Width, edge.Parts[0].XPos);

            // Swapping the openings puts the window first and the door at 1300 to 2300, and the
            // part is again expected to follow the door, this time to 2300.
            windowPart.XPos = 200.0d;
            doorPart.XPos = 1300.0d;

            Assert.True(adapter.AdaptOneWallSolution(wall, edge));
            Assert.AreEqual(doorPart.XPos + doorPart.Width, edge.Parts[0].XPos);

            // The door now ends at 4900, which leaves 100 before the 5000 wall end for a 1000-wide
            // part. The edge width is refreshed before this call, which is expected to fail.
            doorPart.XPos = 3900.0d;
            edge.Width = edge.ComputeWidth();

            Assert.False(adapter.AdaptOneWallSolution(wall, edge));
        }

        [Test]
        public void TestAdaptLSolutionWithOneWall()
        {
            var problem = new Problem() { Shape = KitchenShape.L, Walls = new List<Wall>() { wall } };
            // The same edge object fills both L edges while the problem has a single wall, and the
            // adapter is expected to refuse.
            Assert.False(adapter.AdaptLSolution(problem, new Solution(KitchenShape.L) { Edges = new List<Edge>() { edge, edge } }));
        }

        [TearDown]
        public void TearDown()
        {
            wall.Parts.Clear();
        }
    }
}
