/*
 * Storage contract for metric trend analyses. It offers paged listing with a separate total count,
 * lookup and delete by id within a project, and adding an entry from an id, a summary JSON and the
 * full JSON text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Filters;
using AIAgentServer.Models.MetricTrendDTO;
using AIAgentServer.Services;

namespace AIAgentServer.Repositories;

public interface IMetricTrendAnalyzerRepository
{
    Task<List<MetricTrendList>> GetAllAsync(PaginationFilter filter);
    Task<int> GetCountAsync();
    Task<MetricTrendResponse> GetByIdAsync(string id, string projectName);
    Task<bool> DeleteAsync(string id, string projectName);
    Task<bool> AddAsync(string id, string summaryJson, string jsonText);
}
