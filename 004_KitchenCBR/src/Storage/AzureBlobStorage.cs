using System.Threading.Tasks;
using System;
using System.IO;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace KitchenCBR.Storage
{
    /// <summary>
    /// Drawings go in the "drws" container and previews in "previews"; every storage failure is
    /// rethrown as FileNotFoundException, whatever its cause.
    /// </summary>
    public class AzureBlobStorage : IStorage
    {
        private readonly CloudBlobClient client;

        /// <summary>
        /// Initializes an instance of the AzureBlobStorage class.
        /// </summary>
        /// <param name="connectionString">The connectionstring to a bloblstorage</param>
        /// <exception cref="ArgumentException">Thrown when the provided connectionstring is invalid</exception>
        public AzureBlobStorage(string connectionString)
        {
             // An unparsable connection string fails here at construction rather than on the first
             // request; the message leaves the string out, since it may hold the account key.
             if (CloudStorageAccount.TryParse(connectionString, out CloudStorageAccount account)) {
                client = account.CreateCloudBlobClient();
            } else {
                throw new ArgumentException("A client could not be initialized with this connectionstring.");
            }
        }  

        /// <summary>
        /// Deletes the specified file
        /// </summary>
        /// <param name="filename">Name of the file to be deleted from the drawing containter</param>
        /// <returns>A task that represents the deletion process.</returns>
        /// <exception cref="FileNotFoundException">Thrown when given file does not exist in the storage</exception>
        public async Task DelDrwAsync(string filename)
        {
            try {
                // Any StorageException counts as a missing file, including failures that have
                // other causes.
                await client.GetContainerReference("drws").GetBlockBlobReference(filename).DeleteAsync();
            } catch (StorageException se) {
                throw new FileNotFoundException(se.Message, se);
            }
        }

        /// <summary>
        /// Deletes the specified file
        /// </summary>
        /// <param name="filename">Name of the file to be deleted from the previews container</param>
        /// <returns>A task that represents the deletion process.</returns>
        /// <exception cref="FileNotFoundException">Thrown when given file does not exist in the storage</exception>
        public async Task DelPrvwAsync(string filename)
        {
            try {
                await client.GetContainerReference("previews").GetBlockBlobReference(filename).DeleteAsync();
            } catch (StorageException se) {
                throw new FileNotFoundException(se.Message, se);
            }
        }

        /// <summary>
        /// Retrieves the file data using blob storage.
        /// </summary>
        /// <param name="filename">Filepath to the container and file of the wanted image</param>
        /// <returns>The blob of the file</returns>
        /// <exception cref="FileNotFoundException">Thrown if the given file was not found</exception>
        public async Task<MemoryStream> GetDrwAsync(string filename)
        {
            // The returned stream is positioned after the downloaded data, so callers must seek to
            // 0 before reading.
            MemoryStream ms = new MemoryStream();
            try {
                await client.GetContainerReference("drws").GetBlockBlobReference(filename).DownloadToStreamAsync(ms);
            } catch (StorageException se) {
                throw new FileNotFoundException(se.Message, se);
            }
            return ms;
        }

        /// <summary>
        /// Retrieves the file data using blob storage.
        /// </summary>
        /// <param name="filename">Filepath to the container and file of the wanted image</param>
        /// <returns>The blob of the file</returns>
        /// <exception cref="FileNotFoundException">Thrown if the given file was not found</exception>
        public async Task<MemoryStream> GetPrvwAsync(string filename)
        {
            // As with drawings, the stream is returned unrewound, with its position at the end.
            MemoryStream ms = new MemoryStream();
            try {
                await client.GetContainerReference("previews").GetBlockBlobReference(filename).DownloadToStreamAsync(ms);
            } catch (StorageException se) {
                throw new FileNotFoundException(se.Message, se);
            }
            return ms;
        }

        /// <summary>
        /// Stores an image on the disk using blob storage.
        /// </summary>
        /// <param name="stream">The memorystream from which the method should read the bytes for the blob</param>
        /// <param name="filename">The filename of the image to be stored</param>
        /// <returns>A task that represents the storing process</returns>
        /// <exception cref="FileNotFoundException">Thrown if there is a problem with the request</exception>
        public Task StoreDrwAsync(MemoryStream stream, string filename)
        {
            //Seeking seems to be needed due to connection reset error when reading from the stream
            stream.Seek(0, SeekOrigin.Begin);
            // The upload task is returned, not awaited, so only exceptions thrown while starting
            // it become FileNotFoundException; failures during the upload surface later as
            // StorageException.
            try {
                return client.GetContainerReference("drws").GetBlockBlobReference(filename).UploadFromStreamAsync(stream);
            } catch (StorageException s) {
                throw new FileNotFoundException(s.Message, s);
            }
        }

        /// <summary>
        /// Stores an image on the disk using blob storage.
        /// </summary>
        /// <param name="stream">The memorystream from which the method should read the bytes for the blob</param>
        /// <param name="filename">The filename of the image to be stored</param>
        /// <returns>A task that represents the storing process</returns>
        /// <exception cref="FileNotFoundException">Thrown if there is a problem with the request</exception>
        public Task StorePrvwAsync(MemoryStream stream, string filename)
        {
            //Seeking seems to be needed due to connection reset error when reading from the stream
            stream.Seek(0, SeekOrigin.Begin);
            // Not awaited either, so this catch covers only synchronous failures.
            try {
                return client.GetContainerReference("previews").GetBlockBlobReference(filename).UploadFromStreamAsync(stream);
            } catch (StorageException s) {
                throw new FileNotFoundException(s.Message, s);
            }
        }
    }
}
