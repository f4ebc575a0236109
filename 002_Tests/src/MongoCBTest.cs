/*
 * Integration tests that run the MongoCB case base against a MongoDB server on the local machine,
 * covering storing, fetching by GUID, fetching everything, searching by predicate and deleting.
 * One MongoCB instance is built once for the fixture and shared by every test. Each test deletes
 * the cases it stores. The exact counts checked in the bulk tests hold only while the collection
 * contains nothing but the cases that test just added.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using KitchenCBR;
using KitchenCBR.CaseBase;
using NUnit.Framework;
using Newtonsoft.Json;
using System.IO;

namespace Tests
{
    public class MongoCBTest
    {
        /// <summary>
        /// Shared by all tests in the fixture and assigned once in Setup, so each test must leave
        /// the store as it found it.
        /// </summary>
        ICaseBase caseBase;

        [OneTimeSetUp]
        public void Setup()
        {
            // The connection string targets the local MongoDB stand-in; every test here fails if
            // nothing listens on that port.
            caseBase = new MongoCB(@"mongodb://127.0.0.1:27017");
        }

        [Test]
        public async Task TestStoreGetDeleteCaseTest()
        {
            // The case is loaded from a JSON file in the resources folder next to the test
            // assembly, so that file must be copied to the output directory.
            var jsonpath = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.json");
            Solution solution;
            using (TextReader tr = File.OpenText(jsonpath))
            {
                solution = JsonConvert.DeserializeObject<Solution>(await tr.ReadToEndAsync());
            }
            Task t = caseBase.StoreAsync(solution);
            // Wait blocks until the store finishes and rethrows any failure wrapped in an
            // AggregateException, so a failed store stops the test here.
            t.Wait();

            Assert.IsTrue(t.IsCompletedSuccessfully);
            var task = caseBase.GetSolutionAsync(solution.Guid);
            task.Wait();

            Assert.IsTrue(task.IsCompletedSuccessfully);
            // Only Guid and Shape are compared after the round trip; no other field of the stored
            // case is checked.
            Assert.AreEqual(solution.Guid, task.Result.Guid, "GUID are different");
            Assert.AreEqual(solution.Shape, task.Result.Shape, "Shape are different");
            
            // Deleting the case at the end keeps it out of the count-based tests that share this
            // store.
            t = caseBase.DeleteAsync(solution.Guid);
            t.Wait();
            Assert.IsTrue(t.IsCompletedSuccessfully);
        }

        [Test]
        public async Task TestGetAllAsyncTest()
        {
            // Arrange
            int amountToUpload = 100;
            // The same array is reused for the deletes below, since both loops run amountToUpload
            // times.
            Task[] tasks = new Task[amountToUpload];
            List<string> guids = new List<string>();
            for (int i = 0; i < amountToUpload; i++)
            {
                var guid = System.Guid.NewGuid().ToString();
                guids.Add(guid);
                // Each fresh GUID is recorded in guids so the fetched set can be checked against
                // it and every case can be deleted afterwards.
                Solution s = new Solution(KitchenShape.TWO_WALL) { Guid = guid, Edges = new List<Edge> { new Edge(), new Edge() } };

                // The stores are started without awaiting each one, and the Task.WhenAll below
                // joins them.
                tasks[i] = caseBase.StoreAsync(s);
            }

            // Wait for uploads
            await Task.WhenAll(tasks);

            // Act
            var solutions = await caseBase.GetAllAsync();

            // Assert
            Assert.IsTrue(solutions.Count == amountToUpload);
            // Together with the exact count of 100, this checks that GetAllAsync returns just the
            // cases stored here, which holds only if the collection held nothing else.
            foreach (var solution in solutions)
            {
                Assert.IsTrue(guids.Contains(solution.Guid), "A guid in the solutions set is not present in the list of generated guids.");
            }

            // Clean up DB
            for (int i = 0;i < amountToUpload; i++)
            {
                // Deletes are driven from guids, not from the fetched list, so every case this
                // test stored is removed even if a fetch missed one.
                tasks[i] = caseBase.DeleteAsync(guids[i]);
            }

            // Wait for deletes
            await Task.WhenAll(tasks);
        }

        [Test]
        public void TestDeleteNonExistingCase()
        {
            // Deleting a GUID that was never stored is expected to fail with
            // FileNotFoundException, raised through the awaited task.
            Assert.ThrowsAsync<FileNotFoundException>(async () =>
            {
                await caseBase.DeleteAsync(System.Guid.NewGuid().ToString());
            });
        }

        [Test]
        public async Task TestGetSolutionAsync()
        {
            string guid = System.Guid.NewGuid().ToString();
            // This test awaits each call in turn instead of blocking with Wait, so each step
            // finishes before the next one starts.
            await caseBase.StoreAsync(new Solution(KitchenShape.ONE_WALL) { Guid = guid, Edges = new List<Edge> { new Edge() } });
            var s = await caseBase.GetSolutionAsync(guid);
            Assert.AreEqual(guid, s.Guid);
            await caseBase.DeleteAsync(guid);
        }

        [Test]
        public async Task TestFindAllAsync()
        {
            List<Task> tasks = new List<Task>();

            List<string> guids = new List<string>();

            // Shapes are split 4 ONE_WALL, 3 U, 2 G, 1 L and no TWO_WALL, which gives the expected count
            // for each FindAllAsync below.
            for (int i = 0; i < 10; i++)
            {
                string guid = System.Guid.NewGuid().ToString();
                guids.Add(guid);
                if (i < 4)
                {
                    tasks.Add(caseBase.StoreAsync(new Solution(KitchenShape.ONE_WALL) { Guid = guid, Edges = new List<Edge> { new Edge() } }));
                }
                else if (i < 7)
                {
                    tasks.Add(caseBase.StoreAsync(new Solution(KitchenShape.U) { Guid = guid, Edges = new List<Edge> { new Edge(), new Edge(), new Edge() } }));
                }
                else if (i < 9)
                {
                    tasks.Add(caseBase.StoreAsync(new Solution(KitchenShape.G) { Guid = guid, Edges = new List<Edge> { new Edge(), new Edge(), new Edge(), new Edge() } }));
                }
                else
                {
                    tasks.Add(caseBase.StoreAsync(new Solution(KitchenShape.L) { Guid = guid, Edges = new List<Edge> { new Edge(), new Edge() } }));
                }
            }
            await Task.WhenAll(tasks);

            // Result blocks on each query in turn, and each count holds only if no other stored
            // case has that shape.
            Assert.AreEqual(4, caseBase.FindAllAsync(s => s.Shape == KitchenShape.ONE_WALL).Result.Count);
            Assert.AreEqual(3, caseBase.FindAllAsync(s => s.Shape == KitchenShape.U).Result.Count);
            Assert.AreEqual(2, caseBase.FindAllAsync(s => s.Shape == KitchenShape.G).Result.Count);
            Assert.AreEqual(1, caseBase.FindAllAsync(s => s.Shape == KitchenShape.L).Result.Count);
            Assert.AreEqual(0, caseBase.FindAllAsync(s => s.Shape == KitchenShape.TWO_WALL).Result.Count);

            tasks.Clear();
            // guids holds all ten stored cases, so every one is deleted whatever its shape.
            foreach (string guid in guids)
            {
                tasks.Add(caseBase.DeleteAsync(guid));
            }

            await Task.WhenAll(tasks);

        }
    }
}
