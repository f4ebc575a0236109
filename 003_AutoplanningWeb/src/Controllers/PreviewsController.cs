using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using KitchenCBR;

namespace Autoplanning.Web.Controllers
{
    /// <summary>
    /// The "[controller]" token resolves to "previews", which is the path PutPreviewAsync writes
    /// into the Location header.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class PreviewsController : ControllerBase
    {
        private readonly ILogger<PreviewsController> logger;
        private readonly IStorage storage;

        public PreviewsController(ILogger<PreviewsController> logger, IStorage storage) 
        {
            this.logger = logger;
            this.storage = storage;
        }

        /// <summary>
        /// Returns a preview file.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns>A preview .jpeg file.</returns>
        /// <response code="200">Returns a .jpeg file.</response>
        /// <response code="404">Cannot find a .jpeg file with a given guid.</response>
        /// <response code="400">The guid is not in a valid guid format.</response>
        [HttpGet("{guid}")]
        [ResponseCache(Duration = 86400)]
        public async Task<ActionResult> GetPrvwAsync(string guid) 
        {
            // Only strings that parse as a GUID reach storage. The caller's text is used
            // unchanged, so differently formatted forms of the same GUID name different blobs.
            if (!Guid.TryParse(guid, out Guid output)) 
                return  BadRequest(guid + " is not a valid GUID.");

            MemoryStream ms;
            try 
            {
                // A FileNotFoundException from storage becomes 404. Any other exception is not
                // caught here.
                ms = await storage.GetPrvwAsync(guid + ".jpeg");
            }
            catch (FileNotFoundException)
            {
                return NotFound();
            }
            // The stream may still be positioned at its end after being filled. FileStreamResult
            // copies from the current position, so without this rewind the body could be empty.
            ms.Seek(0, SeekOrigin.Begin);
            FileResult result = new FileStreamResult(ms, "image/jpeg")
            {
                FileDownloadName = guid + ".jpeg",
            };

            return result;
        }

        /// <summary>
        /// Uploads a preview file to be stored. 
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        /// <response code="201">Successfully created/overwritten the .jpeg file.</response>
        /// <response code="400">Content-type isn't image/jpeg, no image was attached with the content-type, or guid is not a valid guid.</response>
        /// <response code="500">An error occured uploading the file to the blob storage.</response>
        [HttpPut("{guid}")]
        [Consumes("multipart/form-data")]
        public async Task<ActionResult> PutPreviewAsync(string guid)
        {
            if (!Guid.TryParse(guid, out Guid output)) 
                return BadRequest(guid + " is not a valid GUID.");
            
            IFormFile file;
            try
            {
                // First throws InvalidOperationException when the form has no file parts. Only the
                // first file is used.
                file = Request.Form.Files.First();
            }
            catch (System.InvalidOperationException)
            {
                return BadRequest("No image was attached.");
            }

            // This is an exact, case-sensitive match, so "image/jpg" or a value with parameters is
            // rejected.
            if (!file.ContentType.Equals("image/jpeg")) return BadRequest("Content-type of the file must be image/jpeg.");

            MemoryStream ms = new MemoryStream();

            try 
            {
                // The whole image is buffered in memory before it is stored.
                await file.CopyToAsync(ms);
                await storage.StorePrvwAsync(ms, guid + ".jpeg");
            }
            catch (Exception e)
            {
                // Any failure, including one while reading the upload, is reported as 500.
                logger.LogError(e, "Failed to upload image to storage.");
                return StatusCode(500, "An error occured when uploading file to the storage.");
            }

            // The Location header is built from the request's own scheme and Host header, and the
            // body is empty.
            return Created(Request.Scheme + "://" + Request.Host.ToUriComponent() + "/previews/" + guid, null);
        }

        /// <summary>
        /// Deletes a given .jpeg file.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        /// <response code="200">Successfully deleted the file.</response>
        /// <response code="404">Cannot find a .jpeg file with a given guid.</response>
        [HttpDelete("{guid}")]
        public async Task<ActionResult> DeletePreviewAsync(string guid)
        {
            if (!Guid.TryParse(guid, out Guid output)) 
                return BadRequest(guid + " is not a valid GUID.");

            try {
                await storage.DelPrvwAsync(guid + ".jpeg");
            }
            catch (FileNotFoundException)
            {
                return NotFound();
            }
            return Ok();
        }
    }
}
