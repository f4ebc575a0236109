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
    /// The "[controller]" token resolves to "drws", which is the path PutDrwAsync writes into the
    /// Location header.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class DrwsController : ControllerBase
    {
        private readonly ILogger<DrwsController> logger;
        private readonly IStorage storage;

        public DrwsController(ILogger<DrwsController> logger, IStorage storage) 
        {
            this.logger = logger;
            this.storage = storage;
        }

        /// <summary>
        /// Returns a drw file.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns name=".drw file">A .drw file.</returns>
        /// <response code="200">Returns a .drw file.</response>
        /// <response code="404">Cannot find a .drw file with a given guid.</response>
        /// <response code="400">The guid is not in a valid guid format.</response>
        [HttpGet("{guid}")]
        public async Task<ActionResult> GetDrwAsync(string guid) 
        {
            // Only strings that parse as a GUID reach storage. TryParse accepts several layouts,
            // such as braces or no hyphens, and the caller's text is used unchanged, so each
            // layout names a different blob.
            if (!Guid.TryParse(guid, out Guid output)) 
                return  BadRequest(guid + " is not a valid GUID.");

            MemoryStream ms;
            try 
            {
                // A FileNotFoundException from storage becomes 404. Any other exception is not
                // caught here.
                ms = await storage.GetDrwAsync(guid + ".drw");
            }
            catch (FileNotFoundException)
            {
                return NotFound();
            }
            // The stream may still be positioned at its end after being filled. FileStreamResult
            // copies from the current position, so without this rewind the body could be empty.
            ms.Seek(0, SeekOrigin.Begin);

            // The result takes ownership of the stream and disposes of it after the response is
            // written.
            var result = new FileStreamResult(ms, "application/octet-stream")
            {
                FileDownloadName = guid + ".drw",
            };

            return result;
        }

        /// <summary>
        ///  Uploads a .drw file to be stored.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        /// <response code="201">Successfully created/overwritten the .drw file.</response>
        /// <response code="400">Content-type isn't application/octet-stream, no file was attached with the content-type, or guid is not a valid guid.</response>
        /// <response code="500">An error occured uploading the file to the blob storage.</response>
        [HttpPut("{guid}")]
        [Consumes("multipart/form-data")]
        public async Task<ActionResult> PutDrwAsync(string guid)
        {
            if (!Guid.TryParse(guid, out Guid output)) 
                return BadRequest(guid + " is not a valid GUID.");
            
            IFormFile file;
            try
            {
                // First throws InvalidOperationException when the form has no file parts. Only the
                // first file is stored and any others are ignored.
                file = Request.Form.Files.First();
            }
            catch (System.InvalidOperationException)
            {
                return BadRequest("No drw was attached.");
            }

            // This is an exact, case-sensitive match, so a value with parameters or different
            // casing is rejected.
            if (!file.ContentType.Equals("application/octet-stream")) return BadRequest("The drw file must be an octet-stream.");

            MemoryStream ms = new MemoryStream();

            try 
            {
                // The whole upload is buffered in memory before it is stored.
                await file.CopyToAsync(ms);
                await storage.StoreDrwAsync(ms, guid + ".drw");
            }
            catch (Exception e)
            {
                // Any failure, including one while reading the upload, is reported as 500.
                logger.LogError(e, "Failed to upload drw to storage.");
                return StatusCode(500, "An error occured when uploading file to the storage.");
            }
                    
            // The Location header is built from the request's own scheme and Host header, and the
            // body is empty.
            return Created(Request.Scheme + "://" + Request.Host.ToUriComponent() + "/drws/" + guid, null);
        }

        /// <summary>
        /// Deletes a given .drw file.
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        /// <response code="200">Successfully deleted the file.</response>
        /// <response code="404">Cannot find a .drw file with a given guid.</response>
        [HttpDelete("{guid}")]
        public async Task<ActionResult> DeleteDrwAsync(string guid)
        {
            if (!Guid.TryParse(guid, out Guid output)) 
                return BadRequest(guid + " is not a valid GUID.");

            try {
                await storage.DelDrwAsync(guid + ".drw");
            }
            catch (FileNotFoundException)
            {
                return NotFound();
            }
            return Ok();
        }
    }
}
