/*
 * Service contract for system features, mirroring ISystemRepository member for member. It covers
 * exception history, alert saving and status changes, the admin login check, alert summaries, and
 * real-time server and APM usage.
 */
using AIAgentServer.Helpers.Integration;
using AIAgentServer.Model;
using AIAgentServer.Models.SystemDTO;

namespace AIAgentServer.Services;

public interface ISystemService
{
    Task<List<WhatApExceptionHistory>> GetWhatApExceptionListAsync(string projectCode, string startDate, string endDate);
    Task<bool> SaveAlertAsync(string receiver, string entityType, string entityKey, string status, string alertLevel);
    Task<bool> SaveAlertStatusAsync(string id);
    bool AdminLogin(AuthenticateRequest model);
    List<AlertSummary> GetAlertSummaryAll(string type, string period, string userName);
    List<WhatApServerUsageSummary> GetRealTimeWhatApServerUsageSummaryAll();
    List<WhatApApmUsageSummary> GetRealTimeWhatapApmMonitoringListAll();
}
