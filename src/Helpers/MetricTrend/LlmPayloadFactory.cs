/*
 * Turns per-project metric summaries into a payload tree for a language model and serializes it as
 * JSON. ToLlmPayload walks each project and then each metric. It copies the overall statistics
 * into an LlmMetricOverview and, when there are any, each server's statistics into a per-server
 * map. ToJsonString then writes the finished tree as indented JSON.
 */
using AIAgentServer.Models.MetricTrendDTO;
using System.Text.Json;
namespace AIAgentServer.Helpers.MetricTrend
{
    public static class LlmPayloadFactory
    {
        public static LlmRootPayload ToLlmPayload(IEnumerable<ProjectMetricSummary> projects)
        {
            var root = new LlmRootPayload();

            foreach (var p in projects)
            {
                var projNode = new LlmProjectNode
                {
                    ProjectName = p.ProjectName
                };

                foreach (var kv in p.Metrics)
                {
                    var metricName = kv.Key;
                    var result = kv.Value;

                    // overview
                    var ov = result.Overview;

                    // Anomaly timestamps sit beside Overview rather than inside it, and the
                    // per-server copies below leave their anomaly timestamps out.
                    var metricNode = new LlmMetricNode
                    {
                        Overview = new LlmMetricOverview
                        {
                            Mean = ov.Mean,
                            Max = ov.Max,
                            Min = ov.Min,
                            MissingRate = ov.MissingRate,
                            WeeklyAverages = ov.WeeklyAverages,
                            SampledSeries = ov.SampledSeries
                        },
                        AnomalyTimestamps = ov.AnomalyTimestamps
                    };

                    // 如果 ServerMetrics 有内容，单独放一层
                    if (result.ServerMetrics?.Any() == true)
                    {
                        // Server names are matched case-insensitively here, so names differing
                        // only in case collapse into the last one written.
                        metricNode.ServerMetrics = new Dictionary<string, LlmMetricOverview>(StringComparer.OrdinalIgnoreCase);
                        foreach (var sm in result.ServerMetrics)
                        {
                            var name = sm.Key;
                            var stats = sm.Value;
                            metricNode.ServerMetrics[name] = new LlmMetricOverview
                            {
                                Mean = stats.Mean,
                                Max = stats.Max,
                                Min = stats.Min,
                                MissingRate = stats.MissingRate,
                                WeeklyAverages = stats.WeeklyAverages,
                                SampledSeries = stats.SampledSeries
                            };
                        }
                    }

                    // Assigning by key relies on LlmProjectNode already holding a Metrics map; a
                    // repeated metric name replaces the earlier node.
                    projNode.Metrics[metricName] = metricNode;
                }

                root.Projects.Add(projNode);
            }

            return root;
        }

        /// <summary>
        /// A new options object is made on each call, and indentation makes the text longer than
        /// compact JSON.
        /// </summary>
        public static string ToJsonString(LlmRootPayload payload)
        {
            var options = new JsonSerializerOptions
            {
                PropertyNamingPolicy = null, // 保留 C# 属性名
                WriteIndented = true
            };

            return JsonSerializer.Serialize(payload, options);
        }
    }
}
