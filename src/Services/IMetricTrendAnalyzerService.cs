/*
 * Service contract for metric trends, offering the same listing, count, lookup and delete as the
 * repository. It adds a parameterless analysis call that returns a MetricTrendResponse.
 */
using System.Threading.Tasks;
using AIAgentServer.Helpers.Filters;
using AIAgentServer.Models.MetricTrendDTO;

namespace AIAgentServer.Services;

public interface IMetricTrendAnalyzerService
{
    Task<List<MetricTrendList>> GetAllAsync(PaginationFilter filter);
    Task<int> GetCountAsync();
    Task<MetricTrendResponse> GetByIdAsync(string id, string projectName);
    Task<bool> DeleteAsync(string id, string projectName);
    Task<MetricTrendResponse> AnalyzeMetricTrendAsync();
}
