using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace KitchenCBR
{
    /// <summary>
    /// This interface describes functionality of a case base
    /// </summary>
    public interface ICaseBase
    {
        /// <summary>
        /// Delete a casebservation from case base using its unique GUID
        /// </summary>
        /// <param name="guid">The unique id of a case observation</param>
        /// <exception cref="FileNotFoundException">If the guid could not be found</exception>
        /// <exception cref="IOException">If there are connection issues towards database</exception>
        /// <exception cref="TimeoutException">If the database request times out</exception>
        Task DeleteAsync(string guid);

        /// <summary>
        /// Return all matches matching the given expression
        /// </summary>
        /// <param name="expr">A lambda expression for a Solution</param>
        /// <returns>A list containing all matching casobservations</returns>
        /// <exception cref="IOException">If there are connection issues towards database</exception>
        /// <exception cref="TimeoutException">If the database request times out</exception>
        Task<List<Solution>> FindAllAsync(Expression<Func<Solution, bool>> expr);

        /// <summary>
        /// Get all cases.
        /// </summary>
        /// <returns>List containing all cases</returns>
        /// <exception cref="IOException">If there are connection issues towards database</exception>
        /// <exception cref="TimeoutException">If the database request times out</exception>
        Task<List<Solution>> GetAllAsync();

        /// <summary>
        /// Fetches a case observation based on the ID
        /// </summary>
        /// <param name="guid">The guid of the casobservation</param>
        /// <returns>A single casobservation</returns>
        /// <exception cref="IOException">If there are connection issues towards database</exception>
        /// <exception cref="TimeoutException">If the database request times out</exception>
        Task<Solution> GetSolutionAsync(string guid);

        /// <summary>
        /// Saves a case observation to the database - assumes id is set to be unique
        /// </summary>
        /// <param name="solution">solution to be saved</param>
        /// <returns>A boolean indicating if the operation was successful or not</returns>
        /// <exception cref="InvalidOperationException">If the Solution is not valid (null fields)</exception>
        /// <exception cref="IOException">If there are connection issues towards database</exception>
        /// <exception cref="TimeoutException">If the database request times out</exception>
        Task<bool> StoreAsync(Solution solution);
    }
}
