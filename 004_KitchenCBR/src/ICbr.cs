using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace KitchenCBR
{
    /// <summary>
    /// This interface describes the functionality of a Case Retrieval & Retain process.
    /// The interface uses the framework described in "Case-based Reasoning Foundational Issues, Methodological Variations, and System Approaches" 
    /// by Agnar Aamodt and Enric Plaza
    /// It is important to note that it is the case retract that takes care of tweaking and repairing the problem to suit the best solution.
    /// In other words, CBR.Retrieve(Problem p, int k) will find the n-nearest neighbors to the problem p, but that the case retract will
    /// take decide which of the n-nearest neighbors will be stored in the database given a utility function.
    /// </summary>
    public interface ICbr
    {
        /// <summary>
        /// This method will retrieve n nearest neighbors to a problem. Similarity is based on local and global distance measurement
        /// </summary>
        /// <param name="problem">Problem that is to be solved</param>
        /// <param name="k">number of nearest neighbors</param>
        /// <returns>List containing n nearest neighbors</returns>
        List<Solution> RetrieveK(Problem problem, int k);

        /// <summary>
        /// This method takes in a new solution in form of a casobservation, tries to assess how well it can solve a similar
        /// problem sometime in the future. The solution with the best assessment is the stored in the CaseBase
        /// </summary>
        /// <param name="solution">The observation to be stored in the database and possibly reused in the future</param>
        /// <param name="prvwStream">Stream for the preview image</param>
        /// <param name="drwStream">Stream for the drawing file</param>
        Task RetainAsync(Solution solution, MemoryStream prvwStream, MemoryStream drwStream);
        /// <summary>
        /// Removes a retained case by guid.
        /// </summary>
        Task ForgetAsync(string guid);
    }
}
