using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using KitchenCBR.Storage;
using Newtonsoft.Json;

namespace KitchenCBR.CBR
{
    /// <summary>
    /// Case-based reasoning over stored kitchen solutions, which are kept in the case base plus two
    /// blobs named after the solution Guid.
    /// </summary>
    public class Cbr : ICbr
    {
        private readonly ICaseBase cb;
        private readonly IStorage storage;

        private IUtilityMeasure measurer;

        public Cbr(ICaseBase cb, IStorage storage)
        {
            this.cb = cb;
            this.storage = storage;
            this.measurer = new SimpleUtilityMeasurer();
        }

        /// <summary>
        /// The three deletions run concurrently, and a failure of one does not undo the others.
        /// </summary>
        public Task ForgetAsync(string guid)
        {
            try
            {
                Task t1 = cb.DeleteAsync(guid);
                Task t2 = storage.DelPrvwAsync(guid + ".jpeg");
                Task t3 = storage.DelDrwAsync(guid + ".drw");

                return Task.WhenAll(t1, t2, t3);
            }
            catch (IOException)
            {
                throw;
            }
        }

        /// <summary>
        /// Record and both blobs are written concurrently; if one fails, the others may still have
        /// been stored.
        /// </summary>
        public Task RetainAsync(Solution solution, MemoryStream prvwStream, MemoryStream drwStream)
        {
            try
            {
                Task t1 = cb.StoreAsync(solution);
                Task t2 = storage.StorePrvwAsync(prvwStream, solution.Guid + ".jpeg");
                Task t3 = storage.StoreDrwAsync(drwStream, solution.Guid + ".drw");

                return Task.WhenAll(t1, t2, t3);
            }
            catch (IOException)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns up to k same-shape solutions with nonzero utility, highest utility first; each
        /// candidate's Utility is overwritten.
        /// </summary>
        public List<Solution> RetrieveK(Problem problem, int k)
        {
            {
                List<Solution> retrieved = new List<Solution>();
                List<Solution> cases;
                try
                {
                    // Blocks on the async query; GetResult rethrows a fault unwrapped, so an
                    // IOException reaches this catch and the caller.
                    cases = cb.FindAllAsync(s => s.Shape == problem.Shape).GetAwaiter().GetResult();
                }
                catch (IOException)
                {
                    throw;
                }

                //Iterator value for the lowest utility in the retrieved list
                double minVal = 1.0;

                foreach (Solution candidate in cases)
                {
                    // With k of 0 or less nothing is ever added, because the replace branch only
                    // swaps existing entries.
                    candidate.Utility = measurer.Measure(problem, candidate);

                    //If k has not been reached, add case, set lowest util to new one
                    if (retrieved.Count < k)
                    {
                        retrieved.Add(candidate);
                        if (candidate.Utility < minVal) minVal = candidate.Utility;
                    }
                    else
                    {
                        //Replace lowest utility case with a higher utility case
                        if(candidate.Utility > minVal)
                        {
                            // Removes only one of any entries tied at the minimum; ties with the
                            // minimum never replace it, because the test is strictly greater.
                            retrieved.Remove(retrieved.First(s => s.Utility == minVal));
                            retrieved.Add(candidate);
                            minVal = retrieved.Min(s => s.Utility);
                        }
                    }
                }

                //Remove solutions that have a 0% utility
                retrieved.RemoveAll(s => s.Utility == 0);

                //Sort cases in retrieved from lowest to highest, reverse to start with the highest
                retrieved.Sort((s1, s2) => s1.Utility.CompareTo(s2.Utility));
                
                // Reverse after an ascending sort gives descending order; equal utilities also
                // come out reversed.
                retrieved.Reverse();

                foreach(Solution s in retrieved)
                {
                    Debug.WriteLine(JsonConvert.SerializeObject(s));
                }

                return retrieved;
            }
        }
    }
}
