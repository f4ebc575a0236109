namespace KitchenCBR
{
    /// <summary>
    /// This interface describes how a solution is adapted to fit a given problem
    /// </summary>
    internal interface IAdapter
    {
        /// <summary>
        /// Returns true when the edge was adapted; the caller then measures the collision again.
        /// </summary>
        bool AdaptOneWallSolution(Wall wall, Edge edge);

        /// <summary>
        /// Mutates the solution in place to fit the problem's walls.
        /// </summary>
        bool AdaptLSolution(Problem problem, Solution solution);
    }
}
