/*
 * Exposes an HTTP API for exception analysis and for the stored exception guides: one action
 * analyzes a posted exception, and the rest list, count, fetch and delete guides. Analysis goes to
 * ExceptionAnalyzerService, and all guide reads and deletes go to MySQLSearchService. Every action
 * first requires a non-empty projectName and records it in HttpContext.Items. Only then does it
 * call a service. Inside each try block, any exception is logged and returned as a 500 whose body
 * carries the exception message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AIAgentServer.Models.ExceptionAnalyzerDTO;
using AIAgentServer.Services;
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Filters;
using Swashbuckle.AspNetCore.Annotations;
using AIAgentServer.Helpers.Exceptions;

namespace AIAgentServer.Controllers
{
    /// <summary>
    /// The route carries the API version as a segment, so with ApiVersion 1.0 the paths start with
    /// api/v1/exception-analyzer.
    /// </summary>
    [Route("api/v{version:apiVersion}/exception-analyzer")]
    [ApiController]
    [Asp.Versioning.ApiVersion("1.0")]
    public class ExceptionAnalyzerController : ControllerBase
    {
        private readonly ILogger<ExceptionAnalyzerController> _logger;
        private readonly ExceptionAnalyzerService _analyzerService;
        private readonly MySQLSearchService _searchService;
        private readonly IUriService _uriService;

        /// <summary>
        /// Only the logger, the analyzer service, the search service and the URI service are kept
        /// in fields.
        /// </summary>
        public ExceptionAnalyzerController(ILogger<ExceptionAnalyzerController> logger, ExceptionAnalyzerService analyzerService, IUriService uriService, IFileService fileService, MySQLSearchService searchService, GitCodeRetrievalService gitService)
        {
            _logger = logger;
            _analyzerService = analyzerService;
            _searchService = searchService;
            _uriService = uriService;
        }

        [HttpPost("analyze")]
        public async Task<ActionResult<ExceptionAnalysisResult>> AnalyzeException(string projectName, [FromBody] ExceptionAnalysisRequest request)
        {
            // The BadRequestException is thrown before the try block, so the catch-all below never
            // turns a missing project into a 500. Null and the empty string are both rejected,
            // while a whitespace-only name passes.
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            // None of the service calls receive the project name as an argument, so the
            // per-request Items bag is the only place this action puts it.
            HttpContext.Items["projectName"] = projectName;
            try
            {
                // The request body goes to the analyzer unchanged. The action does no null check
                // or validation of its own.
                var result = await _analyzerService.AnalyzeExceptionAsync(request);
                return Ok(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in AnalyzeException");
                // The raw exception message is sent to the client in the body as { error = ... }.
                return StatusCode(500, new { error = ex.Message });
            }
        }

        [HttpGet("guides")]
        public async Task<ActionResult<List<ExceptionGuide>>> GetExceptionGuides(string projectName, [FromQuery] PaginationFilter paginationFilter, [FromQuery] SearchCriteria searchCriteria)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            HttpContext.Items["projectName"] = projectName;

            try
            {
                // The request path without the query string is kept so the paged response can
                // build its page links for this route.
                var route = Request.Path.Value;
                // The bound filter is rebuilt through the PaginationFilter constructor from its
                // page number and size rather than being passed on as bound.
                var validFilter = new PaginationFilter(paginationFilter.PageNumber, paginationFilter.PageSize);
                // The page of guides and the total count are two separate queries that use the
                // same search criteria. That keeps the total in step with the filtered list, but
                // the two reads are not atomic.
                var guides = await _searchService.GetAllExceptionGuidesAsync(validFilter, searchCriteria);
                var totalRecords = await _searchService.CountExceptionGuidesAsync(searchCriteria);
                // Wraps the page, the filter, the total and link data from the URI service into
                // one paged response. The method's declared List type does not match this
                // response.
                var pagedResponse = PaginationHelper.CreatePagedResponse<ExceptionGuide>(guides, validFilter, totalRecords, _uriService, route);

                return Ok(pagedResponse);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting guides");
                return StatusCode(500, new { error = ex.Message });
            }

        }

        [HttpGet("statistics")]
        public async Task<ActionResult<ExceptionStatistics>> GetStatistics(string projectName)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            HttpContext.Items["projectName"] = projectName;

            try
            {
                // The statistics query takes no arguments, so the project name and any criteria
                // have no direct effect on it here.
                var stats = await _searchService.GetStatisticsAsync();
                return Ok(stats);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting statistics");
                return StatusCode(500, new { error = ex.Message });
            }

        }

        [HttpGet("guides/{id}")]
        public async Task<ActionResult<ExceptionGuide>> GetExceptionGuide(string projectName, string id)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            HttpContext.Items["projectName"] = projectName;

            try
            {
                var guide = await _searchService.GetExceptionGuideByIdAsync(id);

                // A null result from the lookup is the only not-found signal and becomes a 404.
                // Any exception raised during the lookup becomes a 500.
                if (guide == null)
                {
                    return NotFound(new { error = "Exception guide not found" });
                }

                return Ok(guide);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error getting guide: {id}");
                return StatusCode(500, new { error = ex.Message });
            }
        }

        [HttpDelete("guides/{id}")]
        public async Task<ActionResult> DeleteExceptionGuide(string projectName, string id)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            HttpContext.Items["projectName"] = projectName;

            try
            {
                var result = await _searchService.DeleteExceptionGuideAsync(id);

                // The delete reports only success or failure. False is answered as a 404, so
                // "nothing matched" and "not deleted" look the same to the client.
                if (!result)
                {
                    return NotFound(new { error = "Exception guide not found" });
                }

                // The id is echoed back in the success body next to the message.
                return Ok(new { message = "Exception guide deleted successfully", id });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error deleting guide: {id}");
                return StatusCode(500, new { error = ex.Message });
            }
        }


        [HttpDelete("guides/type/{exceptionType}")]
        public async Task<ActionResult> DeleteExceptionGuidesByType(string projectName, string exceptionType)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            HttpContext.Items["projectName"] = projectName;

            try
            {
                // A single call removes every guide of the given exception type. False means none
                // were found, and the action answers with a 404.
                var result = await _searchService.DeleteExceptionGuidesByTypeAsync(exceptionType);

                if (!result)
                {
                    return NotFound(new { error = "No guides found for this exception type" });
                }

                return Ok(new { message = $"Deleted all guides for exception type: {exceptionType}" });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error deleting guides by type: {exceptionType}");
                return StatusCode(500, new { error = ex.Message });
            }
        }

        [HttpDelete("guides/service/{serviceName}")]
        public async Task<ActionResult> DeleteExceptionGuidesByService(string projectName, string serviceName)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            HttpContext.Items["projectName"] = projectName;

            try
            {
                // A single call removes every guide for the given service name, with false mapped
                // to a 404 in the same way as the type delete.
                var result = await _searchService.DeleteExceptionGuidesByServiceAsync(serviceName);

                if (!result)
                {
                    return NotFound(new { error = "No guides found for this service" });
                }

                return Ok(new { message = $"Deleted all guides for service: {serviceName}" });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error deleting guides by service: {serviceName}");
                return StatusCode(500, new { error = ex.Message });
            }
        }

        [HttpDelete("guides/cleanup/{daysOld}")]
        public async Task<ActionResult> DeleteOldExceptionGuides(string projectName, int daysOld)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }
            HttpContext.Items["projectName"] = projectName;

            try
            {
                // The check sits inside the try block, but it returns a 400 instead of throwing.
                // For example, daysOld 0 or -3 is rejected, and 1 is the smallest value accepted.
                if (daysOld < 1)
                {
                    return BadRequest(new { error = "daysOld must be greater than 0" });
                }

                // The deleted count may be 0, and the action still answers 200 with that count in
                // the message and the body.
                var deletedCount = await _searchService.DeleteOldExceptionGuidesAsync(daysOld);

                return Ok(new
                {
                    message = $"Deleted {deletedCount} guides older than {daysOld} days",
                    deletedCount = deletedCount,
                    daysOld = daysOld
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting old guides");
                return StatusCode(500, new { error = ex.Message });
            }
        }
    }
}
