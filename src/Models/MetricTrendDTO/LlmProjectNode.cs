/*
 * JSON shapes of the LLM payload: a project with its metrics by name, and a metric's mean, max,
 * min, missing rate, weekly averages and sampled series, under snake_case property names.
 */
using System.Text.Json.Serialization;

namespace AIAgentServer.Models.MetricTrendDTO
{
    /// <summary>
    /// One project of the LLM payload; metric names compare without regard to case.
    /// </summary>
    public class LlmProjectNode
    {
        [JsonPropertyName("project_name")]
        public string ProjectName { get; set; } = string.Empty;

        [JsonPropertyName("metrics")]
        public Dictionary<string, LlmMetricNode> Metrics { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    }

    public class LlmMetricOverview
    {
        [JsonPropertyName("mean")]
        public double Mean { get; set; }

        [JsonPropertyName("max")]
        public double Max { get; set; }

        [JsonPropertyName("min")]
        public double Min { get; set; }

        /// <summary>
        /// Unlike the other statistics, the missing rate is carried as text.
        /// </summary>
        [JsonPropertyName("missing_rate")]
        public string MissingRate { get; set; }

        /// <summary>
        /// Both series start empty, so an unset one serializes as [] rather than null.
        /// </summary>
        [JsonPropertyName("weekly_averages")]
        public double[] WeeklyAverages { get; set; } = [];

        [JsonPropertyName("sampled_series")]
        public double[] SampledSeries { get; set; } = [];
    }
}
