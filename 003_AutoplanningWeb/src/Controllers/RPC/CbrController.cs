/*
 * Exposes a case-based reasoning engine over HTTP through three POST endpoints. One returns the k
 * best stored solutions for a kitchen problem, one stores a new case from an uploaded solution,
 * preview image and drawing, and one deletes a stored case by GUID. Each endpoint checks its input
 * first and then makes a single call into the engine. IO and JSON failures are logged and turned
 * into error responses.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

using Microsoft.Extensions.Logging;

using KitchenCBR;
using Newtonsoft.Json;

namespace Autoplanning.Web.Controllers.RPC
{
    [Route("[controller]")]
    [ApiController]
    public class CbrController : ControllerBase
    {
        readonly ILogger<CbrController> logger;
        readonly KitchenCBR.ICbr cbr;

        public CbrController(ILogger<CbrController> logger, IStorage storage, ICaseBase cb)
        {
            this.logger = logger;
            // The engine is built in the constructor from whatever case base and storage the
            // container supplies, so each controller instance wraps them in its own engine.
            cbr = new KitchenCBR.CBR.Cbr(cb, storage);
        }

        // POST: Cbr/retrieveK
        [HttpPost("retrieveK")]
        [Consumes("application/json")]
        [Produces("application/json")]
        public ActionResult RetrieveK([FromQuery]int k, [FromBody]JObject jsonProblem)
        {
            Problem problem;
            try
            {
                // Converts the raw JSON body into a Problem. A body that cannot be mapped throws
                // JsonSerializationException, which is answered with status 500 and the
                // serializer's message.
                problem = (jsonProblem as JToken).ToObject<Problem>();
            }
            catch (JsonSerializationException e)
            {
                logger.LogError(e, e.Message);
                return StatusCode(500, e.Message);
            }

            // Ensure the problem is internally valid.
            switch (problem.Shape)
            {
                // Only the one-wall, two-wall and L shapes have their wall count checked. For
                // example, an L request with three walls gets 400 before the engine is called.
                case KitchenShape.ONE_WALL:
                    if (problem.Walls.Count != 1)
                        return BadRequest($"Please give exactly one wall when searching for a {KitchenShape.ONE_WALL.ToString()} design.");
                    break;
                case KitchenShape.TWO_WALL:
                    if (problem.Walls.Count != 2)
                        return BadRequest($"Please give exactly two walls when searching for a {KitchenShape.TWO_WALL.ToString()} design.");
                    break;
                case KitchenShape.L:
                    if (problem.Walls.Count != 2)
                        return BadRequest($"Please give exactly two walls when searching for a {KitchenShape.L.ToString()} design.");
                    break;
                // U and G pass with any number of walls, while a shape value outside the known set
                // falls to the default and gets 400.
                case KitchenShape.U:
                case KitchenShape.G:
                    break;
                default:
                    return BadRequest($"{problem.Shape} is an unkown kitchen shape.");
            }

            try
            {
                var sw = Stopwatch.StartNew();
                var result = cbr.RetrieveK(problem, k);
                sw.Stop();
                // The logged time covers only the engine call, not parsing or validation.
                logger.LogInformation($"RetrieveK method spent {sw.ElapsedMilliseconds} ms");
                // The result is wrapped as {"solutions": [...]} rather than returned as a bare
                // array.
                var response = new JObject()
                {
                    { "solutions", JToken.FromObject(result) }
                };
                return Ok(response);
            }
            catch (IOException e)
            {
                logger.LogError(e, e.Message);
                return StatusCode(500, e.Message);
            }
        }

        [HttpPost("retain")]
        [Consumes("multipart/form-data")]
        public async Task<ActionResult> RetainAsync()
        {
            var files = Request.Form.Files;

            MemoryStream drwStream = new MemoryStream();
            MemoryStream prvwStream = new MemoryStream();

            Solution solution = null;

            // The form must carry exactly three files. The check below also requires each of the
            // JSON, JPEG and octet-stream content types at least once, so each type appears
            // exactly once.
            if (files.Count != 3 || files == null)
            {
                return BadRequest("Request must include exactly three files. A json, a jpeg, and a drw");
            }
            else if (!files.Any( file => file.ContentType.Equals("application/json"))
                  || !files.Any( file => file.ContentType.Equals("image/jpeg"))
                  || !files.Any( file => file.ContentType.Equals("application/octet-stream")))
            {
                return BadRequest("Three different files of type: application/json, image/jpeg, application/octet-stream must be provided");
            }

            try
            {
                foreach (var file in files)
                {
                    // Files are routed by content type alone. The JSON part becomes the Solution,
                    // the octet-stream part fills the drawing buffer and the JPEG part fills the
                    // preview buffer.
                    switch (file.ContentType)
                    {
                        case "application/json":
                            using (var reader = new StreamReader(file.OpenReadStream()))
                                solution = JsonConvert.DeserializeObject<Solution>(reader.ReadToEnd());
                            break;
                        case "application/octet-stream":
                            await file.CopyToAsync(drwStream);
                            break;
                        case "image/jpeg":
                            await file.CopyToAsync(prvwStream);
                            break;
                    }
                }

                await cbr.RetainAsync(solution, prvwStream, drwStream);
            }
            catch (JsonException e)
            {
                // A malformed JSON part ends up here, because Newtonsoft's serialization
                // exceptions derive from JsonException, and its message is returned with status
                // 500. IO failures below return 500 with no body.
                logger.LogError(e, e.Message);
                return StatusCode(500, e.Message);
            }
            catch (IOException e)
            {
                logger.LogError(e, e.Message);
                return StatusCode(500);
            }

            return Ok();
        }

        [HttpPost("forget")]
        public async Task<ActionResult> ForgetAsync([FromQuery] string guid)
        {
            // The guid must be given as a query parameter and must parse as a GUID, but the engine
            // receives the original string, not the parsed value.
            if (guid == null)
            {
                return BadRequest("Please specify the guid as a query paramter. /forget?guid={guid}");
            }
            else if (!Guid.TryParse(guid, out var output))
            {
                return BadRequest($"{guid} is not a valid GUID.");
            }

            try
            {
                await cbr.ForgetAsync(guid);
            }
            catch (IOException e)
            {
                // FileNotFoundException derives from IOException, so it is caught here and handled
                // separately. It yields 404 listing the DELETE routes for each of the three
                // resources, while any other IO failure is logged and yields 500.
                switch (e)
                {
                    case FileNotFoundException _:
                        return NotFound("Either case, preview, or drw with given guid did not exist prior to the "
                               +$"request.\nTry to delete each resource manually to ensure all files are deleted."
                               +$"\n\nDELETE /previews/{guid}" + $"\nDELETE /drws/{guid}" + $"\nDELETE /solutions/{guid}");
                    default:
                        logger.LogError(e, e.Message);
                        return StatusCode(500);
                }
            }

            return Ok();
        }
    }
}
