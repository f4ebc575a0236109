using System;
using System.IO;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;

using KitchenCBR;
using Microsoft.Extensions.Logging;

namespace Autoplanning.Web.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class SolutionsController : ControllerBase
    {
        private readonly ICaseBase caseBase;
        private readonly ILogger<SolutionsController> logger;

        public SolutionsController(ILogger<SolutionsController> logger, ICaseBase caseBase) 
        { 
            this.caseBase = caseBase;
            this.logger = logger;
        }

        /// <summary>
        /// Deletes the solution with a given guid. 
        /// </summary>
        /// <returns>200 OK</returns>
        [HttpDelete("{guid}")]
        public async Task<ActionResult> DeleteSolutionAsync(string guid)
        {
            // 400 bad request
            if (!Guid.TryParse(guid, out Guid output))
                return BadRequest(guid + " is not a valid GUID.");
            
            // if solution couldn't be deleted,
            // 404 not found
            // or 500 internal server error
            try
            {
                await caseBase.DeleteAsync(guid);
            } catch (IOException e)
            {
                // FileNotFoundException derives from IOException, so it must be tested here first
                // to give 404. Other IO errors are logged and become 500, and non-IO exceptions
                // are not caught.
                if (e is FileNotFoundException) return NotFound();
                logger.LogError(e, e.Message);
                return StatusCode(500);
            }

            // else return ok status code
            return Ok();
        }

        /// <summary>
        /// Returns the solution object with a given guid.
        /// </summary>
        /// <returns>Returns the solution json object.</returns>
        [HttpGet("{guid}")]
        [Produces("application/json")]
        public async Task<ActionResult> GetSolutionAsync(string guid)
        {
            // if the guid is not validated as a guid,
            // then bad request 400
            if (!Guid.TryParse(guid, out Guid output)) 
                return BadRequest(guid + " is not a valid GUID.");

            Solution s;
            // if the solution wasn't found, return 404
            try 
            {
                s = await caseBase.GetSolutionAsync(guid);
                // GetSolutionAsync reports a missing solution by returning null rather than
                // throwing, unlike DeleteAsync.
                if (s == null)
                    return NotFound();
            } catch (IOException e)
            {
                logger.LogError(e, e.Message);
                return StatusCode(500);
            }

            // Format is standardized for json, JSON will output in that standardized way
            // Don't need to piece it together
            return Ok(s);
        } 

        /// <summary>
        /// Posting a solution will refresh the hash, meaning calling this method
        /// with an altered solution will just mean the old solution couldn't
        /// be found in the CB.
        /// </summary>
        /// <returns></returns>
        [HttpPut("{guid}")]
        [Consumes("application/json")]
        public async Task<ActionResult> PutSolutionAsync(string guid, [FromBody]Solution s)
        {
            // If we pass a string which doesn't match guid format,
            // discontinue to avoid security risks
            if (!Guid.TryParse(guid, out Guid output)) 
                return BadRequest(guid + " is not a valid GUID.");
            
            // If the path guid and json guid does not match, it could mean
            // that guid corresponds to the wrong file.
            if (!guid.Equals(s.Guid)) return BadRequest("Guid in path variable and json does not match.\nPath variable: " + guid + "\njson.guid: " + s.Guid);

            // The path and body guids above are compared ordinally, so the same GUID written with
            // different casing or formatting is rejected.
            try
            {
                await caseBase.StoreAsync(s);
            }
            catch (InvalidOperationException e)
            {
                // StoreAsync signals a rejected solution with InvalidOperationException, and its
                // message is passed to the client as the 400 body.
                return BadRequest(e.Message);
            }
            catch (IOException e)
            {
                logger.LogError(e, e.Message);
                return StatusCode(500);
            }

            // The Location header is built from the request's own scheme and Host header.
            return Created(Request.Scheme + "://" + Request.Host.ToUriComponent() + "/solutions/" + guid, null);
        }
    }
}
