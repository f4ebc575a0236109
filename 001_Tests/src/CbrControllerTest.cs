/*
 * Exercises the case-based reasoning endpoints of a locally running server over HTTP, using one
 * RestSharp client created once for the fixture. Retain uploads an image, a drw file and a JSON
 * solution together as multipart parts, and forget removes a stored case by a GUID given in the
 * query string. The tests check the status code for complete, incomplete, oversized and unknown
 * inputs. Retrieval is checked by first putting a known solution through the solutions endpoint,
 * then posting a one-wall problem and reading back the returned list. Every test calls the live
 * server, so it must be running and the resources folder must sit beside the test binaries.
 */
using NUnit.Framework;
using RestSharp;
using System;
using System.IO;
using System.Net;
using KitchenCBR;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Tests
{
    class CbrControllerTest
    {
        /// <summary>
        /// Shared by all tests in the fixture; it holds only the base address, and each request
        /// carries its own path, method and parts.
        /// </summary>
        private RestSharp.RestClient client;

        /// <summary>
        /// OneTimeSetUp runs once before any test in this class, so the client exists before the
        /// first Execute call.
        /// </summary>
        [OneTimeSetUp]
        public void Setup()
        {
            client = new RestClient("https://localhost:44343");
        }

        [Test]
        public void TestRetainAndForget()
        {
            // Test retain
            string image = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg");
            // All three resource files are named after the same GUID, the one that forget receives
            // below.
            string drw = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw");
            string solution = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.json");

            RestRequest requestRetain = new RestRequest("cbr/retain", Method.POST);
            // Each AddFile names its part after the resource, with its own extension and content
            // type; the image part is sent as .jpeg although the file on disk ends in .jpg.
            requestRetain.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.jpeg", image, "image/jpeg")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.drw", drw, "application/octet-stream")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.json", solution, "application/json");

            IRestResponse responseRetain = client.Execute(requestRetain);

            // OK means the three parts were accepted, and the forget below depends on that because
            // it removes the case just retained.
            Assert.AreEqual(HttpStatusCode.OK, responseRetain.StatusCode);

            // Test forget
            RestRequest requestForget = new RestRequest("cbr/forget?guid=142e3871-c43f-49eb-960c-fc505bd3b91b", Method.POST);

            // Forget runs in the same test, after retain, so the case does not stay on the server
            // between runs; on a GUID the server does not hold it answers NotFound, as
            // TestForgetNonExistingSolution asserts.
            IRestResponse responseForget = client.Execute(requestForget);

            Assert.AreEqual(HttpStatusCode.OK, responseForget.StatusCode);
        }

        [Test]
        public void TestRetainMissingFiles()
        {
            string image = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg");
            string drw = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw");
            string solution = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.json");

            // Seven requests go to the same endpoint, each with a different subset of the three
            // parts, and every one must be rejected with BadRequest.
            RestRequest requestWithoutSolution = new RestRequest("cbr/retain", Method.POST);
            RestRequest requestWithoutImage = new RestRequest("cbr/retain", Method.POST);
            RestRequest requestWithoutDrw = new RestRequest("cbr/retain", Method.POST);
            RestRequest requestOnlyImage = new RestRequest("cbr/retain", Method.POST);
            RestRequest requestOnlyDrw = new RestRequest("cbr/retain", Method.POST);
            RestRequest requestOnlySolution = new RestRequest("cbr/retain", Method.POST);
            RestRequest requestNoFiles = new RestRequest("cbr/retain", Method.POST);

            requestWithoutSolution.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.jpeg", image, "image/jpeg")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.drw", drw, "application/octet-stream");

            // Going by the parts added, this request carries the image and the solution and leaves
            // out the drw part.
            requestWithoutImage.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.jpeg", image, "image/jpeg")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.json", solution, "application/json");

            // This request carries the drw and the solution parts and leaves out the image part.
            requestWithoutDrw.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.drw", drw, "application/octet-stream")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.json", solution, "application/json");

            requestOnlyImage.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.jpeg", image, "image/jpeg");

            requestOnlyDrw.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.drw", drw, "application/octet-stream");

            requestOnlySolution.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.json", solution, "application/json");

            // Only the header is set and no part is added, which covers an empty upload.
            requestNoFiles.AddHeader("Content-Type", "multipart/form-data");

            // All seven requests are sent before any assert, so each one reaches the server even
            // when an earlier check later fails.
            IRestResponse responseWithoutSolution = client.Execute(requestWithoutSolution);
            IRestResponse responseWithoutImage = client.Execute(requestWithoutImage);
            IRestResponse responseWothoutDrw = client.Execute(requestWithoutDrw);
            IRestResponse responseOnlyImage = client.Execute(requestOnlyImage);
            IRestResponse responseOnlyDrw = client.Execute(requestOnlyDrw);
            IRestResponse responseOnlySolution = client.Execute(requestOnlySolution);
            IRestResponse responseNoFiles = client.Execute(requestNoFiles);

            Assert.AreEqual(HttpStatusCode.BadRequest, responseWithoutSolution.StatusCode);
            Assert.AreEqual(HttpStatusCode.BadRequest, responseWithoutImage.StatusCode);
            Assert.AreEqual(HttpStatusCode.BadRequest, responseWothoutDrw.StatusCode);
            Assert.AreEqual(HttpStatusCode.BadRequest, responseOnlyImage.StatusCode);
            Assert.AreEqual(HttpStatusCode.BadRequest, responseOnlyDrw.StatusCode);
            Assert.AreEqual(HttpStatusCode.BadRequest, responseOnlySolution.StatusCode);
            Assert.AreEqual(HttpStatusCode.BadRequest, responseNoFiles.StatusCode);
        }

        [Test]
        public void TestRetainTooManyFiles()
        {
            string image = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg");
            string drw = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw");
            string solution = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.json");

            // Every required part is sent plus a second copy of the solution, four parts in all,
            // one more than the three accepted in TestRetainAndForget.
            RestRequest requestRetain = new RestRequest("cbr/retain", Method.POST);
            requestRetain.AddHeader("Content-Type", "multipart/form-data")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.jpeg", image, "image/jpeg")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.drw", drw, "application/octet-stream")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.json", solution, "application/json")
                .AddFile("142e3871-c43f-49eb-960c-fc505bd3b91b.json", solution, "application/json");

            IRestResponse responseRetain = client.Execute(requestRetain);

            // The extra part alone must make the server reject the upload.
            Assert.AreEqual(HttpStatusCode.BadRequest, responseRetain.StatusCode);
        }

        [Test]
        public void TestForgetNonExistingSolution()
        {
            // Test forget
            RestRequest requestForget = new RestRequest("cbr/forget?guid=" + Guid.NewGuid().ToString(), Method.POST);

            IRestResponse responseForget = client.Execute(requestForget);

            Assert.AreEqual(HttpStatusCode.NotFound, responseForget.StatusCode);
        }

        [Test]
        public void TestRetrieveOneWall()
        {
            // The one-wall resource solution is put in the case base first, for retrieval to find.
            string guid = "142e3871-c43f-49eb-960c-fc505bd3b91b";
            // A PUT to solutions with the GUID in the path stores the JSON body under that key;
            // Created is required before retrieval starts.
            RestRequest requestPut = new RestRequest("solutions/" + guid, Method.PUT);
            // The raw file text is sent as the request body with content type application/json,
            // not as a multipart part.
            requestPut.AddParameter("application/json", File.ReadAllText(Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", guid + ".json")), ParameterType.RequestBody);
            Assert.AreEqual(HttpStatusCode.Created, client.Execute(requestPut).StatusCode);

            //Test retrieve
            Problem problem = new Problem();
            problem.Shape = KitchenShape.ONE_WALL;
            problem.Walls = new List<Wall>();
            // A single empty wall, 4000 long, that the stored solution fits.
            problem.Walls.Add(new Wall(0, 0, 4000, 2400));

            // k=5 asks for up to five solutions, so the stored one only has to be among them, not
            // first.
            RestRequest requestRetrieve = new RestRequest("cbr/retrieveK?k=5", Method.POST);
            requestRetrieve.AddHeader("content-type", "application/json");
            // AddJsonBody serializes the Problem object, with its shape and walls, as the request
            // body.
            requestRetrieve.AddJsonBody(problem);

            IRestResponse responseRetrieve = client.Execute(requestRetrieve);

            Assert.AreEqual(HttpStatusCode.OK, responseRetrieve.StatusCode);

            // The body holds the retrieved solutions under "solutions", each with its utility.
            List<Solution> result = JObject.Parse(responseRetrieve.Content)["solutions"].ToObject<List<Solution>>();
            // A match needs both the GUID and a positive utility, so a solution returned with zero
            // utility does not count as found.
            Assert.IsTrue(result.Exists(s => s.Guid == guid && s.Utility > 0), "The stored solution was not retrieved");

            // Deleting the stored solution last returns the case base to its earlier state; it
            // runs only when every earlier assert has passed, because a failed NUnit assert
            // throws.
            Assert.AreEqual(HttpStatusCode.OK, client.Execute(new RestRequest("solutions/" + guid, Method.DELETE)).StatusCode);
        }
    }
}
