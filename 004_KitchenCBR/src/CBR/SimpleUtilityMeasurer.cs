using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Numerics;

namespace KitchenCBR.CBR
{
    /// <summary>
    /// This class checks if a fitting appliance has been assigned for each edge in the given solution. If this measure returns anything bigger than the delta 
    /// in our CBR engine, the solution will supersede the problem in case base.
    /// </summary>
    public class SimpleUtilityMeasurer : IUtilityMeasure
    {
        /// <summary>
        /// Summed area of blocked wall space that a solution's used region may overlap before it
        /// scores zero; set to 100000 square mm in the constructor.
        /// </summary>
        private readonly float significantCollisionArea;

        private IAdapter adapter;

        /// <summary>
        /// Returns 0 when the shapes differ, when either object fails Validate, or for any shape
        /// other than ONE_WALL or L, since res keeps its initial value.
        /// </summary>
        public double Measure(Problem problem, Solution solution)
        {
            double res = 0;

            // Compared before validation, so a shape mismatch returns 0 without calling Validate.
            if (problem.Shape != solution.Shape)
                return 0;
            try
            {
                problem.Validate();
                solution.Validate();
            }
            catch (InvalidOperationException e)
            {
                Debug.WriteLine(e.Message);
                return 0;
            }

            switch (problem.Shape)
            {
                case KitchenShape.ONE_WALL:
                    res = OneWallUtility(problem, solution);
                    break;
                case KitchenShape.L:
                    res = LUtility(problem, solution);
                    break;
            }

            return res;
        }

        /// <summary>
        /// Assesses the adaptation of a solution to a given problem.
        /// </summary>
        /// <param name="problem">The problem to be solved.</param>
        /// <param name="solution">The suggested solution; will be adjusted to suit the problem better.</param>
        /// <returns>A utility score [0, 1] indicating how well the solution suited the problem.</returns>
        private double LUtility(Problem problem, Solution solution)
        {
            /************** SANITY CHECKS **************/
            if (problem == null || solution == null || problem.Walls == null || solution.Edges == null
              || problem.Walls.Count != 2 || solution.Edges.Count != 2)
                return 0;

            // No room for kitchen
            if (problem.Walls[0].Width < solution.Edges[0].Width || problem.Walls[1].Width < solution.Edges[1].Width)
                return 0;

            // Shape difference
            double prAngleDif = (problem.Walls[1].Angle - problem.Walls[0].Angle) % 360;
            // C# remainder keeps the sign of the dividend, so a difference of -90 gives -90 and
            // becomes 270 here; both differences then lie in [0, 360).
            if (prAngleDif < 0)
                prAngleDif += 360;

            double soAngleDif = (solution.Edges[1].Angle - solution.Edges[0].Angle) % 360;
            if (soAngleDif < 0)
                soAngleDif += 360;

            // A tolerance of one degree; for example walls 90 apart and edges 91.5 apart are
            // rejected.
            if (Math.Abs(soAngleDif - prAngleDif) > 1)
            {
                var scoreAngleDif = Math.Abs(soAngleDif - prAngleDif);
                Debug.WriteLine($"{scoreAngleDif} degrees difference in angle of room walls and solution edges. (The angle of the L)");
                return 0;
            }

            /************** DATA MANIPULATION **************/
            // Utility function
            double triangleScore = EvaluateKitchenTriangle(solution.GetWorkcenterPositions());

            // Try to adapt to the given kitchen shape
            adapter.AdaptLSolution(problem, solution);

            /******************** COLLISION & USAGE score ********************/
            // Collision detection
            var collArea1 = ComputeIntersectionArea(problem.Walls[0], solution.Edges[0]);
            // Computed after AdaptLSolution, so it measures the adapted edges rather than the
            // stored ones.
            var collArea2 = ComputeIntersectionArea(problem.Walls[1], solution.Edges[1]);

            if (collArea1 + collArea2 > significantCollisionArea)
            {
                Debug.WriteLine($"{collArea1 + collArea2} square mm collision between walls and solution edges");
                return 0;
            }

            // Check how much wall space is used from available space
            var usedScore1 = EdgeUtility(problem.Walls[0], solution.Edges[0]);
            var usedScore2 = EdgeUtility(problem.Walls[1], solution.Edges[1]);
            var usedScore = 0.5 * (usedScore1 + usedScore2);

            // The triangle score is taken before adaptation, while the usage score is taken after
            // it; each half carries equal weight.
            return 0.5 * (usedScore + (float)triangleScore); ;
        }

        /// <summary>
        /// The kitchen triangle is the keyword e.g. used in SDD for the area/triangle which the fridge, sink and cooker would form for the
        /// most effecient use of the kitchen. This type of approach is considered fairly archaic and has been superseded but we feel that the
        /// core argument that ingredients are both close to each other and the user if they are point objects.
        /// </summary>
        /// <param name="workcenters">The positions of the workcenters</param>
        /// <returns>Utility score [0, 1] indicating how well placed the workcenters are considering the kitchen triangle.</returns>
        public double EvaluateKitchenTriangle(List<PointF> workcenters, bool isOneWall = false)
        {
            // The workcenter order matters: distances are taken between consecutive entries, so
            // the list must hold exactly three points in a meaningful order.
            if (workcenters == null || workcenters.Count != 3)
            {
                Console.WriteLine("Three workcenters must be given. Utility=0 is returned.");
                return 0;
            }
            // On one wall only the two neighbouring gaps count, after sorting along X then Y, so
            // the score is out of 3 instead of 4.
            if (isOneWall)
            {
                // Sort workcenters by X and Y position.
                workcenters = workcenters.OrderBy(point => point.X).ThenBy(point => point.Y).ToList();

                float d1 = new Vector2(workcenters[1].X - workcenters[0].X, workcenters[1].Y - workcenters[0].Y).Length();
                float d2 = new Vector2(workcenters[2].X - workcenters[1].X, workcenters[2].Y - workcenters[1].Y).Length();

                // Compute score: how well workcenters conform to kitchen triangle rule
                int score = 0;
                // Each rule adds one point; for example gaps of 1500 and 3000 pass the total and
                // the first gap but not the second, giving 2/3.
                if (d1 + d2 <= 7920)
                    score++;
                if (d1 >= 1080 && d1 <= 2970)
                    score++;
                if (d2 >= 1080 && d2 <= 2970)
                    score++;

                return score / (double)3;
            }
            else
            {
                float d1 = new Vector2(workcenters[1].X - workcenters[0].X, workcenters[1].Y - workcenters[0].Y).Length();
                float d2 = new Vector2(workcenters[2].X - workcenters[1].X, workcenters[2].Y - workcenters[1].Y).Length();
                // Closing side of the triangle, from the third point back to the first.
                float d3 = new Vector2(workcenters[0].X - workcenters[2].X, workcenters[0].Y - workcenters[2].Y).Length();
                float d = d1 + d2 + d3;

                // Compute score: how well workcenters conform to kitchen triangle rule
                double score = 0;
                // The same 7920 limit is applied to the full perimeter here and to only two sides
                // in the one-wall case.
                if (d <= 7920)
                    score++;
                if (d1 >= 1080 && d1 <= 2970)
                    score++;
                if (d2 >= 1080 && d2 <= 2970)
                    score++;
                if (d3 >= 1080 && d3 <= 2970)
                    score++;

                return score / (double)4;
            }
        }

        /// <summary>
        /// Assesses the adaptation of a one-wall kitchen solution to a given problem.
        /// </summary>
        /// <param name="problem">The problem to be solved.</param>
        /// <param name="solution">The suggested solution; will be adjusted to suit the problem better.</param>
        /// <returns>A utility score [0, 1] indicating how well the solution suited the problem.</returns>
        private double OneWallUtility(Problem problem, Solution solution)
        {
            // Reads the first wall and edge; a null list or an empty list is turned into a score
            // of 0 by the handlers below.
            Wall wall;
            Edge edge;
            try
            {
                wall = problem.Walls[0];
                edge = solution.Edges[0];
            }
            catch (ArgumentOutOfRangeException exception)
            {
                Debug.WriteLine(exception.Message);
                return 0;
            }
            catch (NullReferenceException exception)
            {
                Debug.WriteLine(exception.Message);
                return 0;
            }
            if (wall == null || edge == null || wall.Height == 0 || wall.Width == 0)
                return 0;

            // No room for kitchen
            if (edge.Width > wall.Width)
                return 0;

            // Adjust to case
            double collArea = ComputeIntersectionArea(wall, edge);
            // Adaptation is attempted only when the collision is significant; if it fails or
            // leaves too much overlap the score is 0.
            if (collArea > significantCollisionArea)
            {
                // Adapt
                if (adapter.AdaptOneWallSolution(wall, edge))
                {
                    // try again
                    collArea = ComputeIntersectionArea(wall, edge);
                    if (collArea > significantCollisionArea)
                        // No score since different appliances may reside in the same wall space
                        return 0;
                }
                else
                {
                    return 0;
                }
            }

            // Measure how much of the wall space was utilized
            var usedScore = EdgeUtility(wall, edge);
            var triangleScore = EvaluateKitchenTriangle(solution.GetWorkcenterPositions(), true);

            // Match X-YPos
            edge.XPos = wall.XPos;
            edge.YPos = wall.YPos;
            edge.Angle = wall.Angle;

            return 0.5 * (usedScore + triangleScore);
        }

        /// <summary>
        /// Measures the utilization of wall space.
        /// </summary>
        /// <param name="wall">The wall with the space.</param>
        /// <param name="edge">The edge that is occupying the wall space.</param>
        /// <returns>The fraction of the wall space which was utilized</returns>
        private double EdgeUtility(Wall wall, Edge edge)
        {
            // Usage
            using Region regionOfKitchen = edge.GetUsedRegion();
            using Region regionOfWallSpace = wall.GetAvailableRegion();
            // Intersect changes regionOfKitchen in place, leaving only the part of the edge that
            // lies on available wall space.
            regionOfKitchen.Intersect(regionOfWallSpace);

            double maxArea = ComputeRegionArea(regionOfWallSpace);
            double usedArea = ComputeRegionArea(regionOfKitchen);

            // A wall with no available area scores 0 instead of dividing by zero.
            return maxArea > 0 ? usedArea / maxArea : 0;
        }

        private double ComputeIntersectionArea(Wall wall, Edge edge)
        {
            using Region blockedRegion = wall.GetBlockedRegion();
            using Region usedRegion = edge.GetUsedRegion();
            // Modifies the region returned by the wall; it is used only for this calculation.
            blockedRegion.Intersect(usedRegion);
            return ComputeRegionArea(blockedRegion);
        }

        private double ComputeRegionArea(Region r)
        {
            float area = 0;
            // An identity matrix means the scans are read in the region's own coordinates; the
            // non-overlapping rectangles sum to the area.
            using System.Drawing.Drawing2D.Matrix identity = new System.Drawing.Drawing2D.Matrix();
            RectangleF[] scans = r.GetRegionScans(identity);
            scans.ToList().ForEach(rect => area += rect.Width * rect.Height);
            return area;
        }

        public SimpleUtilityMeasurer()
        {
            significantCollisionArea = 100000;

            adapter = new SimpleSolutionAdapter();
        }
    }
}
