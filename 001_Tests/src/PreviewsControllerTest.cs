/*
 * Checks upload, download and delete of JPEG previews by GUID against a locally running server,
 * with one RestSharp client built once for the fixture. The main test runs the three steps in
 * order on one fresh GUID, so each later step depends on the earlier ones, and it checks that the
 * bytes come back unchanged. The other tests send a drw file to the preview route or use a GUID
 * that was never uploaded, and expect BadRequest or NotFound.
 */
using NUnit.Framework;
using RestSharp;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace Tests
{
    public class PreviewsControllerTest
    {
        private RestSharp.RestClient client;

        [OneTimeSetUp]
        public void Setup()
        {
            client = new RestClient("https://localhost:44343");
        }

        [Test]
        public void TestUploadDownloadAndDeletePreview()
        {
            // Test upload
            string image = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg");
            // A new GUID on each run keeps this preview apart from any image already stored.
            string guid = Guid.NewGuid().ToString();

            RestRequest requestUpload = new RestRequest("previews/{guid}", Method.PUT);
            // The {guid} placeholder is filled from the same GUID that names the uploaded part.
            requestUpload.AddUrlSegment("guid", guid)
                .AddHeader("Content-Type", "multipart/form-data")
                .AddFile(guid + ".jpeg", image, "image/jpeg");

            IRestResponse responseUpload = client.Execute(requestUpload);

            Assert.AreEqual(HttpStatusCode.Created, responseUpload.StatusCode);

            // Test download
            RestRequest requestDownload = new RestRequest("previews/{guid}");
            requestDownload.AddUrlSegment("guid", guid);

            IRestResponse responseDownload = client.Execute(requestDownload);

            Assert.AreEqual(HttpStatusCode.OK, responseDownload.StatusCode);
            // The download must report image/jpeg, the content type that the upload declared.
            Assert.AreEqual("image/jpeg", responseDownload.ContentType);

            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(image))
                {
                    // The MD5 of the received body and the MD5 of the file on disk must match,
                    // which shows that the server stored and returned the image unchanged.
                    byte[] hash1 = md5.ComputeHash(responseDownload.RawBytes);
                    byte[] hash2 = md5.ComputeHash(stream);
                    Assert.AreEqual(hash1, hash2, "Downloaded and uploaded image does not match");
                }
            }

            // Test delete
            RestRequest requestDelete = new RestRequest("previews/{guid}", Method.DELETE);
            requestDelete.AddUrlSegment("guid", guid);

            IRestResponse responseDelete = client.Execute(requestDelete);

            // Deleting at the end, on the same GUID, keeps the test from leaving a preview behind.
            Assert.AreEqual(HttpStatusCode.OK, responseDelete.StatusCode);
        }

        [Test]
        public void TestUploadNonJpeg()
        {
            string drw = Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw");
            string guid = Guid.NewGuid().ToString();

            RestRequest requestUpload = new RestRequest("previews/{guid}", Method.PUT);
            requestUpload.AddUrlSegment("guid", guid)
                .AddHeader("Content-Type", "multipart/form-data")
                .AddFile(guid + ".drw", drw, "application/octet-stream");

            IRestResponse responseUpload = client.Execute(requestUpload);

            Assert.AreEqual(HttpStatusCode.BadRequest, responseUpload.StatusCode);
        }

        [Test]
        public void TestDownloadNonExistingImage()
        {
            // Test download
            string guid = Guid.NewGuid().ToString();
            RestRequest requestDownload = new RestRequest("previews/{guid}");
            requestDownload.AddUrlSegment("guid", guid);

            IRestResponse responseDownload = client.Execute(requestDownload);

            Assert.AreEqual(HttpStatusCode.NotFound, responseDownload.StatusCode);
        }

        [Test]
        public void TestDeleteNonExistingImage()
        {
            // Test delete
            string guid = Guid.NewGuid().ToString();

            RestRequest requestDelete = new RestRequest("previews/{guid}", Method.DELETE);
            requestDelete.AddUrlSegment("guid", guid);

            IRestResponse responseDelete = client.Execute(requestDelete);

            Assert.AreEqual(HttpStatusCode.NotFound, responseDelete.StatusCode);
        }
    }
}
