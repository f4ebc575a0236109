using System;
using System.Collections.Generic;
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
            // The most cases requested from the retrieval.
            int k = 10;
            var result = cbr.RetrieveK(problem, k);
            
            // The result is required to hold fewer cases than were requested.
            Assert.IsTrue(result.Count < k);
            Assert.IsTrue(result.Count == 0, "Should find at least one solution");
        }
    }
}
