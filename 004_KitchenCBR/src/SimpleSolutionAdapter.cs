using System.Diagnostics;
using System.Linq;

namespace KitchenCBR
{
    /// <summary>
    /// Adaptation for cooking cases containing solutions from a single wall.
    /// </summary>
    public class SimpleSolutionAdapter : IAdapter
    {
        /// <summary>
        /// Shifts edge within its wall
        /// </summary>
        /// <param name="wall">The wall of the edge</param>
        /// <param name="edge">The edge which shall be shifted</param>
        /// <returns>False if there is not enough space to shift edge, true if there is</returns>
        public bool AdaptOneWallSolution(Wall wall, Edge edge)
        {
            // find the x position of the first clear part
            var clearParts = wall.Parts.FindAll(part => part.YPos == 0);

            // With no part at y zero there is nowhere to anchor the shift, so adaptation fails and
            // nothing is moved.
            if (clearParts.Count == 0)
            {
                return false;
            }

            // find the (relative) x position of the edge
            var edgeXPos = edge.Parts.Min(part => part.XPos);
            var edgeEndPoint = edgeXPos + edge.Width;

            // The target is the smallest right end of any clear part. For example, clear parts at
            // 0 width 60 and 100 width 40 give 60.
            var clearPartXPos = clearParts.Min(part => part.XPos + part.Width);

            // The difference can be negative, which moves the edge to the left.
            double dx = clearPartXPos - edgeXPos;

            // The shift is refused if the edge's right end would pass the wall's width; the edge
            // is only modified after this check.
            if (edgeEndPoint + dx > wall.Width)
            {
                return false;
            }

            // shift the entire edge along the x axis
            edge.Parts.ForEach(part => part.XPos += dx);
            // The appliances move by the same amount as the parts so that their relative positions
            // within the edge stay the same.
            edge.Appliances?.ForEach(appliance => appliance.XPos += dx);

            return true;
        }

        /// <summary>
        /// Shifts L-Shaped edges within L-Shaped wall
        /// </summary>
        /// <param name="problem">The problem the solutions belongs to and represents the free space</param>
        /// <param name="solution">The solution which must be fitted to solution space</param>
        /// <returns>False if adaptation fails, true if adaptation was successful</returns>
        public bool AdaptLSolution(Problem problem, Solution solution)
        {
            Wall wall1, wall2;
            Edge edge1, edge2;

            // Too few walls or edges make the list indexer throw ArgumentOutOfRangeException.
            try
            {
                wall1 = problem.Walls[0];
                wall2 = problem.Walls[1];

                edge1 = solution.Edges[0];
                edge2 = solution.Edges[1];
            }
            catch (System.ArgumentOutOfRangeException e)
            {
                Debug.WriteLine(e.Message);
                return false;
            }
            catch (System.NullReferenceException e)
            {
                Debug.WriteLine(e.Message);
                return false;
            }

            // Pushes edge1's contents to the far end of wall1. For example, wall width 300 and
            // edge width 240 give a shift of 60.
            var dx = wall1.Width - edge1.Width;

            // Update position of edge1
            edge1.Parts.ForEach(part => part.XPos += dx);
            edge1.Appliances?.ForEach(part => part.XPos += dx);

            // Both edges adopt their wall's origin and angle, so their local coordinates now refer
            // to the walls of the new problem.
            edge1.XPos = wall1.XPos;
            edge1.YPos = wall1.YPos;
            edge1.Angle = wall1.Angle;

            // Update position of edge2
            edge2.XPos = wall2.XPos;
            edge2.YPos = wall2.YPos;
            edge2.Angle = wall2.Angle;

            return true;
        }
    }
}
