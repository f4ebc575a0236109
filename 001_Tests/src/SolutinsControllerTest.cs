/*
 * Exercises a running solutions HTTP service at a fixed local address through RestSharp and NUnit.
 * One client, built once before all tests, sends PUT, GET and DELETE requests to solutions/{guid},
 * and each test asserts on the returned status code. The round-trip test uploads a Solution read
 * from a JSON resource, reads it back, compares selected fields, then deletes it. The other tests
 * use fresh random guids and expect rejection or not-found answers.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net;

using Newtonsoft.Json;
using RestSharp;
using NUnit.Framework;

using KitchenCBR;

namespace Tests
{
    class SolutinsControllerTest
    {
        /// <summary>
        /// Shared by every test and created once in Setup, so all tests need the server at that
        /// address to be reachable.
        /// </summary>
        private RestClient client;
        
        [OneTimeSetUp]
        public void Setup()
        {
            client = new RestClient("https://localhost:44343");
        }

        [Test]
        public async Task TestUploadDownloadAndDeleteSolution()
        {
            // The resource file is named after the same guid used as the URL segment below and is
            // looked up in a resources folder beside the test binaries.
            string jsonPath = Path.Combine(TestContext.CurrentContext.TestDirectory, @"resources", @"142e3871-c43f-49eb-960c-fc505bd3b91b.json");
            string guid = "142e3871-c43f-49eb-960c-fc505bd3b91b";
            Solution solution;

            using (TextReader reader = File.OpenText(jsonPath))
            {
                solution = JsonConvert.DeserializeObject<Solution>(await reader.ReadToEndAsync());
            }
            // Create a request object, setting the destination guid in the path url, and add a json body containing the Solution object to be created
            var request = new RestRequest("solutions/{guid}", Method.PUT, DataFormat.Json);
            request.AddUrlSegment("guid", guid).AddJsonBody(solution);

            // Execute the RestRequest
            IRestResponse response = client.Execute(request);

            // Check the response status
            Assert.AreEqual(HttpStatusCode.Created, response.StatusCode);

            // Reads back the solution just stored, so it relies on the PUT above having returned
            // 201 Created.
            request = new RestRequest("solutions/{guid}", Method.GET);
            request.AddUrlSegment("guid", guid);
            response = client.Execute(request);

            Assert.AreEqual(HttpStatusCode.OK, response.StatusCode);
            Solution ret = JsonConvert.DeserializeObject<Solution>(response.Content);
            Assert.IsTrue(response.ContentType.Contains("application/json"));
            // Only the guid, the shape and the edge count are compared, not the individual edges.
            Assert.AreEqual(solution.Guid, ret.Guid);
            Assert.AreEqual(solution.Shape, ret.Shape);
            Assert.AreEqual(solution.Edges.Count, ret.Edges.Count);

            // Clean up
            request = new RestRequest("solutions/{guid}", Method.DELETE);
            request.AddUrlSegment("guid", guid);
            response = client.Execute(request);

            Assert.AreEqual(HttpStatusCode.OK, response.StatusCode);
        }

        [Test]
        public void TestUploadNonSolutionJson()
        {
            string guid = Guid.NewGuid().ToString();
            // The body's fields are not those of a Solution, so the server is expected to reject
            // it with 400 Bad Request.
            string json = "{'id':'" + guid + "', 'msg':'hello'}";
            var request = new RestRequest("solutions/{guid}", Method.PUT);
            request.AddUrlSegment("guid", guid).AddJsonBody(json);

            // Execute the RestRequest
            IRestResponse response = client.Execute(request);

            // Check the response status
            Assert.AreEqual(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Test]
        public void TestDownloadNonExistingSolution()
        {
            // A newly generated guid should match no stored solution, so the server is expected to
            // answer 404.
            string guid = Guid.NewGuid().ToString();
            var request = new RestRequest("solutions/{guid}", Method.GET);
            request.AddUrlSegment("guid", guid);

            IRestResponse response = client.Execute(request);

            Assert.AreEqual(HttpStatusCode.NotFound, response.StatusCode);
        }

        [Test]
        public void TestDeleteNonExistingSolution()
        {
            // Same reasoning as the download case: a random guid has nothing to delete, so 404 is
            // expected.
            string guid = Guid.NewGuid().ToString();
            var request = new RestRequest("solutions/{guid}", Method.DELETE);
            request.AddUrlSegment("guid", guid);

            IRestResponse response = client.Execute(request);

            Assert.AreEqual(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
