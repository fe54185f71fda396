/*
 * Exposes an HTTP API over metric trend guides: a paged list, a detail fetch and a delete by id,
 * plus two ways to start a trend analysis. All work is passed to IMetricTrendAnalyzerService, and
 * IFileService stores uploaded files first. Each action records projectName in HttpContext.Items
 * but never checks it, and there is no try/catch, so service exceptions leave the action
 * unhandled.
 */
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Threading.Tasks;
using AIAgentServer.Services;
using AIAgentServer.Helpers.Filters;
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Exceptions;
using Microsoft.Extensions.Http;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using AIAgentServer.Models.MetricTrendDTO;
using System.Collections.Generic;
using AIAgentServer.Models.ExceptionAnalyzerDTO;
using System.Text.Json;
using Newtonsoft.Json;
using System.Runtime.ExceptionServices;

namespace AIAgentServer.Controllers
{
    [Route("api/v{version:apiVersion}/metric-trend-analyzer")]
    [ApiController]
    [Asp.Versioning.ApiVersion("1.0")]
    public class MetricTrendAnalyzerController : ControllerBase
    {
        private readonly Microsoft.Extensions.Logging.ILogger<MetricTrendAnalyzerController> _logger;
        private readonly IMetricTrendAnalyzerService _metricTrendAnalyzerService;
        /// <summary>
        /// This field has no underscore prefix, so the constructor assigns it through this. to tell
        /// it apart from the parameter of the same name.
        /// </summary>
        private readonly IUriService uriService;
        private readonly IFileService _fileService;

        public MetricTrendAnalyzerController(Microsoft.Extensions.Logging.ILogger<MetricTrendAnalyzerController> logger, IUriService uriService, IFileService fileService, IMetricTrendAnalyzerService metricTrendAnalyzerService)
        {
            _logger = logger;
            this.uriService = uriService;
            _fileService = fileService;
            _metricTrendAnalyzerService = metricTrendAnalyzerService;
        }

        [HttpGet]
        [SwaggerOperation(Summary = "메트릭 트랜드 가이드 목록 조회", Description = "메트릭 트랜드 가이드 목록 조회")]
        public async Task<IActionResult> GetMetricAnalyzerGuideList(string projectName, [FromQuery] PaginationFilter paginationFilter)
        {
            HttpContext.Items["projectName"] = projectName;
            var route = Request.Path.Value;
            // The list is paged with a filter rebuilt from the bound page number and size. The
            // count below is unfiltered, so the total always covers every guide.
            var validFilter = new PaginationFilter(paginationFilter.PageNumber, paginationFilter.PageSize);

            var modelList = await _metricTrendAnalyzerService.GetAllAsync(validFilter );
            var modelListCount = await _metricTrendAnalyzerService.GetCountAsync();
            // Builds the paged response from the page, the filter, the total, the URI service and
            // the current path so page links point back to this route.
            var pagedResponse = PaginationHelper.CreatePagedResponse<MetricTrendList>(modelList, validFilter, modelListCount, uriService, route);
            return Ok(pagedResponse);
        }

        [HttpGet("{id}")]
        [SwaggerOperation(Summary = "메트릭 트랜드 가이드 상세 조회", Description = "메트릭 트랜드 가이드 상세 조회")]
        public async Task<IActionResult> GetMetricAnalyzerGuideDetail(string projectName, string id, string whatApProjectName)
        {
            HttpContext.Items["projectName"] = projectName;
            // Both id and whatApProjectName are passed through. A null from the service is the
            // only case that becomes a 404.
            var modelList = await _metricTrendAnalyzerService.GetByIdAsync(id,whatApProjectName);
            if (modelList == null)
            {
                return NotFound(new { error = "해당 ID의 가이드를 찾을 수 없습니다." });
            }

            return Ok(modelList);
        }

        [HttpDelete("{id}")]
        [SwaggerOperation(Summary = "메트릭 트랜드 가이드 삭제", Description = "메트릭 트랜드 가이드 삭제")]
        public async Task<IActionResult> DeleteKnowledge(string projectName, string id, string whatApProjectName)
        {
            HttpContext.Items["projectName"] = projectName;

            // A false result is answered as a 404. The message covers both "not found" and "delete
            // failed", since the service reports only one flag.
            var result = await _metricTrendAnalyzerService.DeleteAsync(id, whatApProjectName);
            if (!result)
            {
                return NotFound(new { error = "해당 ID의 가이드를 찾을 수 없거나 삭제에 실패했습니다." });
            }

            return Ok(new { message = "가이드가 삭제되었습니다.", id });
        }

        [HttpPost("metric-trend")]
        [SwaggerOperation(Summary = "메트릭 트랜드 분석", Description = "메트릭 트랜드 분석")]
        public async Task<IActionResult> AnalyzeMetricTrend(string projectName, [FromForm] List<IFormFile> formFiles)
        {
            // A null or empty upload list returns a 400 before the project name is recorded or
            // anything is saved.
            if (formFiles == null || formFiles.Count == 0)
            {
                return BadRequest("파일이 없습니다.");
            }

            HttpContext.Items["projectName"] = projectName;
            // The files are awaited into the "metric-trend" location before analysis starts. The
            // analysis call takes no arguments, so this saved content is not handed to it
            // directly.
            await _fileService.SaveFileListAsync(formFiles, @"metric-trend");

            var result = await _metricTrendAnalyzerService.AnalyzeMetricTrendAsync();

            return Ok(result);
        }

        [HttpPost("metric-trend-batch")]
        [SwaggerOperation(Summary = "메트릭 트랜드 분석", Description = "메트릭 트랜드 분석")]
        public async Task<IActionResult> AnalyzeMetricTrendWithoutFile(string projectName)
        {
            HttpContext.Items["projectName"] = projectName;
            // Runs the same analysis as the upload action but skips the file save, so it works on
            // whatever the service reads without a new upload.
            var result = await _metricTrendAnalyzerService.AnalyzeMetricTrendAsync();
            return Ok(result);
        }

        [HttpGet("health")]
        public IActionResult HealthCheck()
        {
            // Needs no project name and calls no service. It always answers 200 with a UTC
            // timestamp.
            return Ok(new { status = "healthy", timestamp = DateTime.UtcNow });
        }
    }
}
