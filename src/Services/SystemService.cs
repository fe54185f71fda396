/*
 * Passes each call straight to ISystemRepository with its arguments unchanged and returns its
 * result, adding no checks, caching or error handling; Program registers both as scoped.
 */
using AIAgentServer.Helpers.Integration;
using AIAgentServer.Model;
using AIAgentServer.Models.SystemDTO;
using AIAgentServer.Repositories;

namespace AIAgentServer.Services;

/// <summary>
/// Hands each call on to the system repository.
/// </summary>
public class SystemService : ISystemService
{
    private readonly ISystemRepository _systemRepository;

    public SystemService(ISystemRepository systemRepository)
    {
        _systemRepository = systemRepository;
    }

    /// <summary>
    /// The repository's Task is returned without async or await, so its exceptions reach the caller
    /// unchanged.
    /// </summary>
    public Task<List<WhatApExceptionHistory>> GetWhatApExceptionListAsync(string projectCode, string startDate, string endDate)
        => _systemRepository.GetWhatApExceptionListAsync(projectCode, startDate, endDate);

    public Task<bool> SaveAlertAsync(string receiver, string entityType, string entityKey, string status, string alertLevel)
        => _systemRepository.SaveAlertAsync(receiver, entityType, entityKey, status, alertLevel);

    public Task<bool> SaveAlertStatusAsync(string id) => _systemRepository.SaveAlertStatusAsync(id);

    /// <summary>
    /// AdminLogin and the summary lists are synchronous and run the repository's work on the
    /// calling thread.
    /// </summary>
    public bool AdminLogin(AuthenticateRequest model) => _systemRepository.AdminLogin(model);

    /// <summary>
    /// type, period and userName pass through as given; any filtering on them happens in the
    /// repository.
    /// </summary>
    public List<AlertSummary> GetAlertSummaryAll(string type, string period, string userName)
        => _systemRepository.GetAlertSummaryAll(type, period, userName);

    public List<WhatApServerUsageSummary> GetRealTimeWhatApServerUsageSummaryAll()
        => _systemRepository.GetRealTimeWhatApServerUsageSummaryAll();

    public List<WhatApApmUsageSummary> GetRealTimeWhatapApmMonitoringListAll()
        => _systemRepository.GetRealTimeWhatapApmMonitoringListAll();
}
