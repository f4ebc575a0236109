using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using KitchenCBR;
using KitchenCBR.CaseBase;
using KitchenCBR.CBR;
using KitchenCBR.Storage;
using NUnit.Framework;

namespace Tests
{
    class CbrTest
    {
        /// <summary>
        /// This test talks to the real case base and blob storage, so its results depend on the
        /// stored cases.
        /// </summary>
        private ICbr cbr;

        [OneTimeSetUp]
        public void Setup()
        {
            // The case base and the storage client are built once, and every retrieval in this
            // fixture shares them.
            cbr = new Cbr(new MongoCB("mongodb://127.0.0.1:27017"), 
                new AzureBlobStorage("UseDevelopmentStorage=true"));
        }

        [Test]
        public void TestRetrieveOneWall()
        {
            // Describes one straight wall 4000 long and 2400 high at the origin, to be matched
            // against stored one-wall designs.
            var problem = new Problem()
            {
                Shape = KitchenShape.ONE_WALL,
                Walls = new List<Wall>()
                {
                    new Wall(0, 0, 4000, 2400)
                }
            };
            var solution = OneWall(System.Guid.NewGuid().ToString(), 3000);
            cbr.RetainAsync(solution, new MemoryStream(), new MemoryStream()).Wait();
            // The most cases requested from the retrieval.
            int k = 10;
            var result = cbr.RetrieveK(problem, k);
            cbr.ForgetAsync(solution.Guid).Wait();

            // The result holds no more cases than were requested.
            Assert.IsTrue(result.Count <= k);
            Assert.IsTrue(result.Count > 0, "Should find at least one solution");
        }

        [Test]
        public void TestRetrieveKeepsKBest()
        {
            // Utilities 0.556, 0 (wider than the wall), 0.641 and 0.613; the L case is of another
            // shape. The two best come back, best first.
            var caseBase = new FixedCaseBase()
            {
                Cases = new List<Solution>() { OneWall("1200", 1200), OneWall("5000", 5000), OneWall("3000", 3000), OneWall("2400", 2400) }
            };
            caseBase.Cases.Add(new Solution(KitchenShape.L) { Guid = "L", Edges = new List<Edge>() { new Edge(), new Edge() } });
            var problem = new Problem() { Shape = KitchenShape.ONE_WALL, Walls = new List<Wall>() { new Wall(0, 0, 4000, 2400) } };

            var result = new Cbr(caseBase, null).RetrieveK(problem, 2);

            Assert.AreEqual(new[] { "3000", "2400" }, result.Select(s => s.Guid));
            Assert.AreEqual(0.640625, result[0].Utility, 1e-9);
        }

        [Test]
        public void TestRetrieveCaseBaseFault()
        {
            // The case base's IOException reaches the caller unwrapped, for CbrController to answer
            // 500 with its message.
            var problem = new Problem() { Shape = KitchenShape.ONE_WALL };
            Assert.Throws<IOException>(() => new Cbr(new FixedCaseBase(), null).RetrieveK(problem, 1));
        }

        /// <summary>
        /// A valid one-wall case with a sink, a refrigerator and a cooker top 1200 apart, on one
        /// part of the given width.
        /// </summary>
        private static Solution OneWall(string guid, double width)
        {
            var edge = new Edge()
            {
                Parts = new List<Part>() { new Part(0, 0, width, 900, 600) { Guid = guid } },
                Appliances = new List<Appliance>()
                {
                    new Appliance() { Guid = guid, Type = ApplianceType.Sink, Width = 600 },
                    new Appliance() { Guid = guid, Type = ApplianceType.Refrigerator, XPos = 1200, Width = 600 },
                    new Appliance() { Guid = guid, Type = ApplianceType.CookerTop, XPos = 2400, Width = 600 }
                }
            };
            return new Solution(KitchenShape.ONE_WALL) { Guid = guid, Manufacturer = "", Country = "", Edges = new List<Edge>() { edge } };
        }

        /// <summary>
        /// Answers queries from Cases, or fails as MongoCB does on a lost connection while Cases is
        /// null.
        /// </summary>
        private class FixedCaseBase : ICaseBase
        {
            public List<Solution> Cases;

            public Task<List<Solution>> FindAllAsync(Expression<Func<Solution, bool>> expr) => Cases == null
                ? Task.FromException<List<Solution>>(new IOException("connection lost"))
                : Task.FromResult(Cases.Where(expr.Compile()).ToList());

            public Task DeleteAsync(string guid) => throw new NotImplementedException();
            public Task<List<Solution>> GetAllAsync() => throw new NotImplementedException();
            public Task<Solution> GetSolutionAsync(string guid) => throw new NotImplementedException();
            public Task<bool> StoreAsync(Solution solution) => throw new NotImplementedException();
        }
    }
}
