/*
 * Defines two families of models for project metric trends. MetricTrendRequest asks for a project
 * and date range, and the snake_case classes from MetricTrendResponse down to Overview and Anomaly
 * match JSON keys name for name. Within them, Metrics groups CPU, DISK and the two network
 * directions. MetricStats and SummaryResult hold aggregated figures per server. LlmMetricNode and
 * LlmRootPayload carry System.Text.Json names, so this file mixes attributes from both JSON
 * libraries.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace AIAgentServer.Models.MetricTrendDTO
{
    public class MetricTrendRequest
    {
        public string ProjectCode { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
    public class Anomaly
    {
        public string timestamp { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// CPU, DISK, NETWORKIN and NETWORKOUT have identical members but are separate types, so a
    /// change to one does not reach the others.
    /// </summary>
    public class CPU
    {
        public Overview overview { get; set; }
        public List<Anomaly> anomalies { get; set; }
        public string trend { get; set; }
    }

    public class DISK
    {
        public Overview overview { get; set; }
        public List<Anomaly> anomalies { get; set; }
        public string trend { get; set; }
    }

    public class Metrics
    {
        public CPU CPU { get; set; }
        public DISK DISK { get; set; }

        /// <summary>
        /// The key holds a hyphen, which no C# name can contain, so the mapping is explicit. It is
        /// a Newtonsoft attribute, so System.Text.Json ignores it and would look for NETWORKIN
        /// instead.
        /// </summary>
        [JsonProperty("NETWORK-IN")]
        public NETWORKIN NETWORKIN { get; set; }

        [JsonProperty("NETWORK-OUT")]
        public NETWORKOUT NETWORKOUT { get; set; }
    }

    public class MetricSummary
    {
        public string general_pattern { get; set; }
        public List<string> risk_factors { get; set; }
        public List<string> recommendations { get; set; }
    }

    public class NETWORKIN
    {
        public Overview overview { get; set; }
        public List<Anomaly> anomalies { get; set; }
        public string trend { get; set; }
    }

    public class NETWORKOUT
    {
        public Overview overview { get; set; }
        public List<Anomaly> anomalies { get; set; }
        public string trend { get; set; }
    }

    public class OverallSummary
    {
        public string common_trends { get; set; }
        public string global_recommendations { get; set; }
    }

    /// <summary>
    /// missing_rate is a string while the statistics are doubles. The two lists have no
    /// initializer, so they stay null when their key is absent from the input.
    /// </summary>
    public class Overview
    {
        public double mean { get; set; }
        public double max { get; set; }
        public double min { get; set; }
        public string missing_rate { get; set; }
        public List<double> weekly_averages { get; set; }
        public List<double> sampled_series { get; set; }
    }

    public class ProjectAnalysis
    {
        public string project_name { get; set; }
        public Metrics metrics { get; set; }
    }

    public class MetricTrendResponse
    {
        public List<ProjectAnalysis> project_analysis { get; set; }
        public MetricSummary metric_summary { get; set; }
        public OverallSummary overall_summary { get; set; }
    }

    public class MetricTrendList
    {
        public string Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public MetricTrendResponse Result { get; set; }
    }
    // ── 서버 집계 결과 모델 ──────────────────────────
    public class MetricStats
    {
        /// <summary>
        /// The arrays start empty through collection expressions, so an unfilled MetricStats
        /// serializes [] instead of null. MissingRate has no default and stays null.
        /// </summary>
        public double Mean { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
        public string MissingRate { get; set; }
        public double[] WeeklyAverages { get; set; } = [];
        public double[] SampledSeries { get; set; } = [];
        public string[] AnomalyTimestamps { get; set; } = [];
    }

    public class SummaryResult
    {
        public MetricStats Overview { get; set; } = new();
        /// <summary>
        /// The case-insensitive comparer lets ServerMetrics["WEB01"] find a value stored under
        /// "web01". A dictionary assigned through the setter keeps whatever comparer it was built
        /// with.
        /// </summary>
        public Dictionary<string, MetricStats> ServerMetrics { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    }

    // ── LLM 포맷 모델 ────────────────────────────────
    public class LlmMetricNode
    {
        /// <summary>
        /// JsonPropertyName belongs to System.Text.Json, so these snake_case names apply only when
        /// this type goes through that serializer; Newtonsoft would use the property names.
        /// </summary>
        [JsonPropertyName("overview")]
        public LlmMetricOverview Overview { get; set; } = new();

        [JsonPropertyName("anomaly_timestamps")]
        public string[] AnomalyTimestamps { get; set; } = [];

        /// <summary>
        /// Nullable and without a default, so it is null unless assigned, while Overview and
        /// AnomalyTimestamps start as an empty instance and an empty array.
        /// </summary>
        [JsonPropertyName("server_metrics")]
        public Dictionary<string, LlmMetricOverview>? ServerMetrics { get; set; }
    }

    public class LlmRootPayload
    {
        /// <summary>
        /// Projects starts as an empty list, so an unfilled payload serializes a projects key
        /// holding [].
        /// </summary>
        [JsonPropertyName("projects")]
        public List<LlmProjectNode> Projects { get; set; } = [];
    }

}
