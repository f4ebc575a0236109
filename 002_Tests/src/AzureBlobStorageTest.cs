/*
 * Integration tests for IStorage, run against the local Azure Storage emulator through one
 * AzureBlobStorage instance that is built once and shared by every test. Each round-trip test
 * copies a resource file from the test directory into a MemoryStream, uploads it under a fixed
 * blob name and waits for the returned task. It then checks that the task completed successfully
 * and deletes the blob. Preview and drawing blobs go through separate store, get and delete
 * methods with the same pattern, and the download tests also compare MD5 hashes. Any exception,
 * including a failed NUnit assertion inside the try, ends in Assert.Fail carrying the full
 * exception text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using KitchenCBR;
using KitchenCBR.Storage;
using NUnit.Framework;

namespace Tests
{
    public class AzureBlobStorageTest
    {
        /// <summary>
        /// Each test uses its own blob name, so tests sharing this instance never read or delete
        /// each other's blobs.
        /// </summary>
        private IStorage storage;

        /// <summary>
        /// OneTimeSetUp runs once, before any test in the fixture.
        /// </summary>
        [OneTimeSetUp]
        public void Setup()
        {
            // This is the standard shorthand connection string for the local storage emulator, so
            // these tests need that emulator running.
            storage =
                new AzureBlobStorage(
                    "UseDevelopmentStorage=true");
        }

        [Test]
        public void TestUnparsableConnectionString()
        {
            // The constructor must reject this string at once with ArgumentException, rather than
            // failing later on first use.
            var e = Assert.Throws<ArgumentException>(() => new AzureBlobStorage("AccountName=a;AccountKey=secret"));
            // The account key given in the string must not appear in the exception message.
            StringAssert.DoesNotContain("secret", e.Message);
        }

        [Test]
        public async Task TestStorePrvwAsync()
        {
            Task task = null;
            var ms = new MemoryStream();
            try
            {
                // Files are read from the resources folder next to the test binaries.
                using (FileStream fs = File.Open(
                    Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg"),
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    await fs.CopyToAsync(ms);
                    task = storage.StorePrvwAsync(ms, "TestStorePrvwAsync.jpeg");
                    // Wait blocks until the upload ends. It throws AggregateException if the
                    // upload faulted or was cancelled, and the catch below turns that into a
                    // failure carrying the inner error.
                    task.Wait();

                    Assert.IsTrue(task.IsCompletedSuccessfully,
                        "Task finished unsuccessfully. Task status: " + task.Status);
                    // Removes the uploaded blob so the next run starts without it; this is skipped
                    // when any earlier step throws.
                    await storage.DelPrvwAsync("TestStorePrvwAsync.jpeg");
                }
            }
            catch (Exception e)
            {
                // Also catches NUnit's AssertionException from the check above, so that failure is
                // reported again through Assert.Fail with its full text.
                Assert.Fail(e.ToString());
            }
            finally
            {
                // task is still null if opening or copying the file threw. Once assigned, it has
                // completed by the time it gets here, which Dispose requires.
                task?.Dispose();
            }
        }

        /// <summary>
        /// Uploads a preview with await first, so the delete under test targets an existing blob.
        /// The delete itself runs after the file handle is released.
        /// </summary>
        [Test]
        public async Task TestDeletePrvwAsync()
        {
            Task task = null;
            var ms = new MemoryStream();
            try
            {
                using (FileStream fs = File.Open(
                    Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg"),
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    await fs.CopyToAsync(ms);
                    await storage.StorePrvwAsync(ms, "delete-me.jpeg");
                }

                task = storage.DelPrvwAsync("delete-me.jpeg");
                task.Wait();

                Assert.IsTrue(task.IsCompletedSuccessfully,
                    "Task finished unsuccessfully. Task status: " + task.Status);
            }
            catch (Exception e)
            {
                Assert.Fail(e.ToString());
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Round-trips a preview and compares the uploaded and downloaded contents by MD5 hash.
        /// </summary>
        [Test]
        public async Task TestGetPrvwAsync()
        {
            Task<MemoryStream> task = null;
            var ms = new MemoryStream();
            try
            {
                using (FileStream fs = File.Open(
                    Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.jpg"),
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    await fs.CopyToAsync(ms);
                    await storage.StorePrvwAsync(ms, "download-me.jpeg");
                    task = storage.GetPrvwAsync("download-me.jpeg");
                    task.Wait();

                    Assert.IsTrue(task.IsCompletedSuccessfully,
                        "Task finished unsuccessfully. Task status: " + task.Status);

                    using (MD5 md5 = MD5.Create())
                    {
                        // CopyToAsync left the file stream at its end, so it is rewound before
                        // hashing; the downloaded bytes are compared against the file on disk.
                        fs.Seek(0, SeekOrigin.Begin);
                        var hash1 = md5.ComputeHash(fs);
                        // ComputeHash reads from the current position, so the downloaded stream is
                        // rewound as well.
                        task.Result.Seek(0, SeekOrigin.Begin);
                        var hash2 = md5.ComputeHash(task.Result);
                        // NUnit compares the two hash byte arrays element by element.
                        Assert.AreEqual(hash1, hash2, "Downloaded and uploaded image does not match");
                    }
                }

                // Runs after the file is closed, and is skipped when anything before it throws.
                await storage.DelPrvwAsync("download-me.jpeg");
            }
            catch (Exception e)
            {
                Assert.Fail(e.ToString());
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Same pattern as the preview upload test, using the drawing file and the drawing store
        /// and delete methods.
        /// </summary>
        [Test]
        public async Task TestStoreDrwAsync()
        {
            Task task = null;
            var ms = new MemoryStream();
            try
            {
                using (FileStream fs = File.Open(
                    Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw"),
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    await fs.CopyToAsync(ms);
                    task = storage.StoreDrwAsync(ms, "TestStoreDrwAsync.drw");
                    task.Wait();

                    Assert.IsTrue(task.IsCompletedSuccessfully,
                        "Task finished unsuccessfully. Task status: " + task.Status);
                    await storage.DelDrwAsync("TestStoreDrwAsync.drw");
                }
            }
            catch (Exception e)
            {
                Assert.Fail(e.ToString());
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Store-then-delete sequence as for previews, except that the memory stream is created
        /// inside the using block.
        /// </summary>
        [Test]
        public async Task TestDeleteDrwAsync()
        {
            Task task = null;
            try
            {
                using (FileStream fs = File.Open(
                    Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw"),
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var ms = new MemoryStream();
                    fs.Seek(0, SeekOrigin.Begin);
                    await fs.CopyToAsync(ms);
                    await storage.StoreDrwAsync(ms, "delete-me.drw");
                }

                task = storage.DelDrwAsync("delete-me.drw");
                task.Wait();

                Assert.IsTrue(task.IsCompletedSuccessfully,
                    "Task finished unsuccessfully. Task status: " + task.Status);
            }
            catch (Exception e)
            {
                Assert.Fail(e.ToString());
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Drawing counterpart of the preview round trip. Here the blob is deleted inside the using
        /// block, while the file is still open.
        /// </summary>
        [Test]
        public async Task TestGetDrwAsync()
        {
            Task<MemoryStream> task = null;
            var ms = new MemoryStream();
            try
            {
                using (FileStream fs = File.Open(
                    Path.Combine(TestContext.CurrentContext.TestDirectory, "resources", "142e3871-c43f-49eb-960c-fc505bd3b91b.drw"),
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    fs.Seek(0, SeekOrigin.Begin);
                    await fs.CopyToAsync(ms);
                    await storage.StoreDrwAsync(ms, "download-me.drw");
                    task = storage.GetDrwAsync("download-me.drw");
                    task.Wait();

                    Assert.IsTrue(task.IsCompletedSuccessfully,
                        "Task finished unsuccessfully. Task status: " + task.Status);

                    using (MD5 md5 = MD5.Create())
                    {
                        fs.Seek(0, SeekOrigin.Begin);
                        var hash1 = md5.ComputeHash(fs);
                        task.Result.Seek(0, SeekOrigin.Begin);
                        var hash2 = md5.ComputeHash(task.Result);
                        Assert.AreEqual(hash1, hash2, "Downloaded and uploaded image does not match");
                    }

                    await storage.DelDrwAsync("download-me.drw");
                }
            }
            catch (Exception e)
            {
                Assert.Fail(e.ToString());
            }
            finally
            {
                task?.Dispose();
            }
        }
    }
}
