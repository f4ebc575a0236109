namespace KitchenCBR.CBR
{
    /// <summary>
    /// This interface describes the functionality of a utility measure to used when retaining a solution in this CBR framework.
    /// The only method is Measure, which takes (problem, solution) and gives back a double score representing the utility of the solution given the problem.
    /// </summary>
    public interface IUtilityMeasure
    {
        /// <summary>
        /// Returns a score in [0, 1]; 0 also signals an unusable or invalid pairing. May modify the
        /// solution.
        /// </summary>
        double Measure(Problem problem, Solution solution);
    }
}
