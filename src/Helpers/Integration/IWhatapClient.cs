/*
 * Declares calls to a monitoring API whose base address is WhatApUrl. An account-level token lists
 * projects, while a project-level token plus a project code fetch agents, servers, CPU usage, host
 * totals and APM exception or spot data.
 */
using System.Net.Http.Json;
using System.Text.Json;
using AIAgentServer.Helpers.Integration;

namespace AIAgentServer.Helpers.Integration
{
    public interface IWhatapClient
    {
        string WhatApUrl { get; set; }
        Task<AgentList> GetAgentInfo(string projectApiToken, string projectCode);
        Task<AgentSpot> GetAgentSpotInfo(string projectApiToken, string projectCode);
        /// <summary>
        /// Start and end times are plain strings, so their format is set by the implementation.
        /// </summary>
        Task<WhatApExceptionHistory> GetApmExceptionHistory(string projectApiToken, string startTime, string endTime, string projectCode);
        Task<WhatapSpotDetail> GetApmSpotDetail(string projectApiToken, string projectCode);
        /// <summary>
        /// Host totals come back as raw strings rather than typed models.
        /// </summary>
        Task<string> GetHostCpuCoreTotal(string projectApiToken, string projectCode);
        Task<string> GetHostTotal(string projectApiToken, string projectCode);
        Task<ProjectList> GetProjectInfo(string accountApiToken);
        Task<ServerCpuUsageList> GetServerCpuUsage(string projectApiToken, string projectCode);
        Task<ServerStatistics> GetServerCpuUsageHistory(string projectApiToken, string startTime, string endTime, int oid, string projectCode);
        Task<ServerList> GetServerInfo(string projectApiToken, string projectCode);
    }
}
