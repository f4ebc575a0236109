using System.IO;
using System.Threading.Tasks;

namespace KitchenCBR
{
    /// <summary>
    /// This interface defines functionality of the case base target file storage
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Stores or updates a preview image in the file storage
        /// </summary>
        /// <param name="stream">The mempry stream representing the given image to store</param>
        /// <param name="filename">The filename file name is formed by the GUID of the Solution concatenated with "_prvw.png"</param>
        Task StorePrvwAsync(MemoryStream stream, string filename);

        /// <summary>
        /// Stores or updates a DRW file in the file storage
        /// </summary>
        /// <param name="stream">The memory stream representing the given file to store</param>
        /// <param name="filename">The filename file name is formed by the GUID of the Solution concatenated with "_drw.drw"</param>
        Task StoreDrwAsync(MemoryStream stream, string filename);

        /// <summary>
        /// Retrieves a preview image from the file storage
        /// </summary>
        /// <param name="filename">The filename of the stored image (GUID+ postfix)</param>
        /// <returns>A memory stream which can be bound to a Stream object or written to a file</returns>
        Task<MemoryStream> GetPrvwAsync(string filename);

        /// <summary>
        /// Retrieves a DRW file from the file storage
        /// </summary>
        /// <param name="filename">The filename of the stored file (GUID+ postfix)</param>
        /// <returns>A memory stream which can be bound to a Stream object or written to a file</returns>
        Task<MemoryStream> GetDrwAsync(string filename);

        /// <summary>
        /// Delete a preview image from file storage using its file name
        /// </summary>
        /// <param name="filename">The filename of the stored image</param>
        /// <exception cref="FileNotFoundException">If the given file name could not be found</exception>
        /// <exception cref="IOException">If there are connection issues towards storage account</exception>
        /// <exception cref="TimeoutException">If any of the storage requests time out</exception>
        Task DelPrvwAsync(string filename);

        /// <summary>
        /// Delete a drw file from file storage using its file name
        /// </summary>
        /// <param name="filename">The filename of the stored file</param>
        /// <exception cref="FileNotFoundException">If the given file name could not be found</exception>
        /// <exception cref="IOException">If there are connection issues towards storage account</exception>
        /// <exception cref="TimeoutException">If any of the storage requests time out</exception>
        Task DelDrwAsync(string filename);
    }
}
