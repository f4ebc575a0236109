/*
 * Checks upload, download and delete of drw files by GUID against a locally running server, with
 * one RestSharp client built once for the fixture. The main test runs the three steps in order on
 * one fresh GUID, so each later step depends on the earlier ones, and it compares the downloaded
 * bytes with the local resource. The other tests send a JPEG to the drw route or use a GUID that
 * was never uploaded, and expect BadRequest or NotFound.
 */
using System;
using System.IO;
using System.Net;
using NUnit.Framework;
using RestSharp;
using System.Security.Cryptography;

namespace Tests
{
    class DrwsControllerTest
    {
        private RestSharp.RestClient client;

        [OneTimeSetUp]
        public void Setup()
        {
            client = new RestClient("https://localhost:44343");
        }

        [Test]
        public void TestUploadDownloadAndDeleteDrw()
        {
            // Test upload
            string image = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw");
            // A new GUID on each run keeps this upload apart from any file already stored.
            string guid = Guid.NewGuid().ToString();

            RestRequest requestUpload = new RestRequest("drws/{guid}", Method.PUT);
            // AddUrlSegment fills the {guid} placeholder in the path, and the part is named after
            // the same GUID.
            requestUpload.AddUrlSegment("guid", guid)
                .AddHeader("Content-Type", "multipart/form-data")
                .AddFile(guid + ".drw", image, "application/octet-stream");

            IRestResponse responseUpload = client.Execute(requestUpload);

            Assert.AreEqual(HttpStatusCode.Created, responseUpload.StatusCode);

            // Test download
            RestRequest requestDownload = new RestRequest("drws/{guid}");
            requestDownload.AddUrlSegment("guid", guid);

            IRestResponse responseDownload = client.Execute(requestDownload);

            Assert.AreEqual(HttpStatusCode.OK, responseDownload.StatusCode);
            // The download must come back with the same binary content type that the upload
            // declared.
            Assert.AreEqual("application/octet-stream", responseDownload.ContentType);

            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(image))
                {
                    // Hashing both sides checks the whole content in one assert: the response body
                    // as received and the resource as read from disk.
                    byte[] hash1 = md5.ComputeHash(responseDownload.RawBytes);
                    byte[] hash2 = md5.ComputeHash(stream);
                    Assert.AreEqual(hash1, hash2, "Downloaded and uploaded drw does not match");
                }
            }

            // Test delete
            RestRequest requestDelete = new RestRequest("drws/{guid}", Method.DELETE);
            requestDelete.AddUrlSegment("guid", guid);

            IRestResponse responseDelete = client.Execute(requestDelete);

            // Delete runs on the same GUID after the download, so the uploaded file does not
            // remain after the test.
            Assert.AreEqual(HttpStatusCode.OK, responseDelete.StatusCode);
        }

        [Test]
        public void TestUploadNonDrw()
        {
            string image = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg");
            string guid = Guid.NewGuid().ToString();

            RestRequest requestUpload = new RestRequest("drws/{guid}", Method.PUT);
            requestUpload.AddUrlSegment("guid", guid)
                .AddHeader("Content-Type", "multipart/form-data")
                .AddFile(guid + ".jpeg", image, "image/jpeg");

            IRestResponse responseUpload = client.Execute(requestUpload);

            Assert.AreEqual(HttpStatusCode.BadRequest, responseUpload.StatusCode);
        }

        [Test]
        public void TestDownloadNonExistingDrw()
        {
            // Test download
            string guid = Guid.NewGuid().ToString();
            RestRequest requestDownload = new RestRequest("drws/{guid}");
            requestDownload.AddUrlSegment("guid", guid);

            IRestResponse responseDownload = client.Execute(requestDownload);

            Assert.AreEqual(HttpStatusCode.NotFound, responseDownload.StatusCode);
        }

        [Test]
        public void TestDeleteNonExistingImage()
        {
            // Test delete
            string guid = Guid.NewGuid().ToString();

            RestRequest requestDelete = new RestRequest("drws/{guid}", Method.DELETE);
            requestDelete.AddUrlSegment("guid", guid);

            IRestResponse responseDelete = client.Execute(requestDelete);

            Assert.AreEqual(HttpStatusCode.NotFound, responseDelete.StatusCode);
        }
    }
}
