/*
 * An ASP.NET Core API controller, versioned at 1.0, that serves system-level endpoints: admin
 * login, the WhatAp exception list, alert status updates, a real-time monitoring push and cached
 * project info. Most actions first store a project name in HttpContext.Items["projectName"] and
 * then call ISystemService, so the name is already in the request context when the service runs.
 * The real-time action returns no data to the caller. It builds three summaries through the
 * service and passes them, with the SignalR hub context, to a static method on
 * ServerSummaryChartHub.
 */
using AIAgentServer.Helpers.Exceptions;
using AIAgentServer.Helpers.Integration;
using AIAgentServer.Helpers.Wrappers;
using AIAgentServer.Model;
using AIAgentServer.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http.Extensions;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.IdentityModel.Tokens;
using Microsoft.AspNetCore.SignalR;
using AIAgentServer.Helpers;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace AIAgentServer.Controllers
{
    [Route("api/v{version:apiVersion}/system")]
    [ApiController]
    [Asp.Versioning.ApiVersion("1.0")]
    public class SystemController : ControllerBase
    {
        private readonly ISystemService _systemService;
        private readonly ILogger<SystemController> _logger;
        private readonly IUriService uriService;
        private readonly IHubContext<ServerSummaryChartHub> _hub;
        private readonly IMemoryCache _memoryCache;
        private readonly ITokenService? _tokenService;
        /// <summary>
        /// Static, so one value is shared by every controller instance and request. The null!
        /// initializer only silences the nullable warning, so the value stays null until something
        /// assigns it.
        /// </summary>
        public static string ConnectionString { get; set; } = null!;

        public SystemController(ISystemService sysInfoService, ILogger<SystemController> logger, IUriService uriService, IWebHostEnvironment webHostEnvironment, IHubContext<ServerSummaryChartHub> hub, IMemoryCache memoryCache, ITokenService tokenService)
        {
            _systemService = sysInfoService;
            _logger = logger;
            this.uriService = uriService;
            _hub = hub;
            _memoryCache = memoryCache;
            // Stored in a nullable field even though the constructor parameter is non-nullable.
            _tokenService = tokenService;
        }

        [HttpPost("adminlogin")]
        [SwaggerOperation(Summary = "관리자 로그인", Description = "관리자 로그인")]
        public async Task<IActionResult> AdminLogin([FromBody] AuthenticateRequest model)
        {
            // Only unauthenticated callers can log in. A request that already carries an
            // authenticated identity gets a BadRequestException.
            if (User.Identity.IsAuthenticated)
            {
                throw new BadRequestException("이미 로그인된 사용자입니다.");
            }

            if (model == null)
            {
                throw new BadRequestException("로그인 정보 입력 후 다시 시도하시기 바랍니다.");
            }

            // Set before AdminLogin so the project context is already in the request items when
            // the service checks the password.
            HttpContext.Items["projectName"] = model.ProjectName;
            var response = new AuthResponseDto();

            // 개인로그인 처리
            if (!_systemService.AdminLogin(model))
            {
                throw new UnAuthorizationException("관리자 패스워드가 올바르지 않습니다.");
            }
            // Every successful admin login gets the same fixed group and email. Token,
            // RefreshToken and Id stay null, and RunMode and RemainingDay keep their defaults of
            // "0" and "-1".
            response.UserGroup = "관리자";
            response.Email = "admin";
            response.IsAuthSuccessful = true;
            _logger.LogInformation("슈퍼사용자가 로그인 하였습니다.");
            return Ok(response);
        }

        [HttpGet("whatap-exception-list")]
        [SwaggerOperation(Summary = "Whatap Exception List 보기", Description = "Whatap Exception List  보기")]
        public async Task<IActionResult> GetWhatApExceptionList(string projectCode, string startDate, string endDate, string projectName = "garvilio")
        {
            // projectName defaults to "garvilio", so this check fails only when the caller
            // explicitly sends an empty value.
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("스키마명 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }

            HttpContext.Items["projectName"] = projectName;
            // projectCode and the date strings are passed through unchanged; this action does not
            // validate their format.
            var modelList = await _systemService.GetWhatApExceptionListAsync(projectCode,startDate,endDate);

            return Ok(modelList);

        }

        [HttpPut("alert-status")]
        [SwaggerOperation(Summary = "알림 상태 변경", Description = "알림 상태 변경")]
        public async Task<IActionResult> SaveAlertStatus(string id, string projectName = "garvilio")
        {
            if (string.IsNullOrEmpty(projectName))
            {
                throw new BadRequestException("프로젝트 정보를 입력 한 후 다시 시도하시기 바랍니다.");
            }

            HttpContext.Items["projectName"] = projectName;
            // Returns 204 with no body.
            await _systemService.SaveAlertStatusAsync(id);
            return NoContent();
        }

        [HttpGet("realtime-summary")]
        [SwaggerOperation(Summary = "실시간 모니터링 요약 전송", Description = "실시간 모니터링 요약 전송")]
        public async Task<IActionResult> SendRealTimeMonitoringSummary(string type, string period, string userName, string projectName = "garvilio")
        {
            // Unlike the other actions, this one does not check projectName for empty before
            // storing it.
            HttpContext.Items["projectName"] = projectName;
            // The three service calls run in argument order, and all complete before the hub
            // method is awaited.
            await ServerSummaryChartHub.GetRealTimeMonitoringSummaryAsync(_hub,
                _systemService.GetRealTimeWhatApServerUsageSummaryAll(),
                _systemService.GetRealTimeWhatapApmMonitoringListAll(),
                _systemService.GetAlertSummaryAll(type, period, userName));
            return NoContent();
        }

        [HttpGet("whatap-project-info")]
        [SwaggerOperation(Summary = "WHATAP 프로젝트 정보 조회", Description = "WHATAP 프로젝트 정보 조회")]
        public async Task<IActionResult> GetWhatApProjectInfo()
        {
            ProjectList projectList;
            // The TryGetValue result is ignored. On a cache miss projectList is null, and with the
            // default output formatters Ok(null) produces an empty 204 response.
            _memoryCache.TryGetValue("WhatapProjectInfoList", out projectList);
            return Ok(projectList);            
        }

        /// <summary>
        /// Response body for AdminLogin. Fields that the login path does not set are serialized
        /// with their defaults.
        /// </summary>
        public class AuthResponseDto
        {
            public bool IsAuthSuccessful { get; set; }
            public string ErrorMessage { get; set; }
            public string Id { get; set; }
            public string ProjectName { get; set; }
            public string FullName { get; set; }
            public string Email { get; set; }
            public string UserGroup { get; set; }
            public string Token { get; set; }
            public string RefreshToken { get; set; }
            public string RunMode { get; set; } = "0";
            public string RemainingDay { get; set; } = "-1";
            public string IpAddr { get; set; }
        }
    }
}
