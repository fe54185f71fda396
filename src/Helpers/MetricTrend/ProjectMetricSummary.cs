/*
 * Groups one project's metric summaries, keyed by metric name regardless of case.
 */
using AIAgentServer.Models.MetricTrendDTO;

namespace AIAgentServer.Helpers.MetricTrend
{
    public class ProjectMetricSummary
    {
        public string ProjectName { get; set; } = string.Empty;

        public Dictionary<string, SummaryResult> Metrics { get; set; } = new Dictionary<string, SummaryResult>(StringComparer.OrdinalIgnoreCase);
    }
}
