/*
 * Reads one metric CSV whose first column is time and whose other columns are per-server series,
 * and reduces it to summary statistics. SummarizeCsvForAnalysis loads every row, drops columns by
 * name filters, and parses cells to doubles, using NaN for anything unparsable. It keeps only
 * servers with at least one number. It then builds an overall series by averaging the servers row
 * by row, plus one series per server. Each series goes through BuildMetricStats, which computes
 * rounded mean, max and min, three segment averages, a downsampled series, and anomaly timestamps
 * from DetectAnomaliesHybrid.
 */
using AIAgentServer.Models.MetricTrendDTO;
using CsvHelper;
using NLog;
using NLog.Web;
using System.Globalization;
namespace AIAgentServer.Helpers.MetricTrend
{
    public class MetricSummarizer
    {
        /// <summary>
        /// Each instance loads nlog.config again to obtain its logger.
        /// </summary>
        private Logger _logger = NLogBuilder.ConfigureNLog("nlog.config").GetCurrentClassLogger();



        public SummaryResult SummarizeCsvForAnalysis(string filePath)
        {
            using var reader = new StreamReader(filePath);
            // With leaveOpen false, disposing the CSV reader also disposes the stream reader.
            using var csv = new CsvReader(reader, CultureInfo.InvariantCulture, false);

            csv.Read();
            csv.ReadHeader();
            var header = csv.HeaderRecord!;
            // The first header column is taken as time whatever its name; later columns named time
            // or timestamp in any case, or containing the listed mount-point, loopback or Hyper-V
            // text, are not treated as servers.
            var timeCol = header[0];

            // 服务器列：排除时间列及无关的挂载点/网卡
            var serverCols = header
                .Skip(1)
                .Where(k =>
                k.ToLower() != "time" &&
                k.ToLower() != "timestamp" &&
                !k.Contains("/boot") &&
                !k.Contains("/var") &&
                !k.Contains("/testmanager") &&
                !k.Contains("- lo") &&
                !k.Contains("Hyper-V")).ToArray();
            // The whole file is held in memory as one dictionary per row before any parsing.
            var records = new List<Dictionary<string, string>>();
            while (csv.Read())
            {
                var dict = new Dictionary<string, string>();
                foreach (var col in header)
                    dict[col] = csv.GetField(col);
                records.Add(dict);
            }

            var perServerValues = new Dictionary<string, List<double>>();
            foreach (var s in serverCols)
                perServerValues[s] = new List<double>();

            var timestamps = new List<string>();

            foreach (var row in records)
            {
                timestamps.Add(row[timeCol]);
                foreach (var s in serverCols)
                {
                    // NumberStyles.Any with the invariant culture also accepts thousands
                    // separators and exponents, so "1,234.5" reads as 1234.5; an empty or bad cell
                    // becomes NaN, which keeps each list aligned with the timestamps.
                    if (double.TryParse(row[s], NumberStyles.Any, CultureInfo.InvariantCulture, out var v))
                    {
                        perServerValues[s].Add(v);
                    }
                    else
                    {
                        perServerValues[s].Add(double.NaN);
                    }
                }
            }

            // A server whose cells are all NaN is dropped entirely and counts toward neither the
            // missing rate nor the averages.
            var validServers = serverCols.Where(s => perServerValues[s].Any(v => !double.IsNaN(v))).ToList();
            // With no usable column, or no data rows at all, a zeroed result with 100% missing is
            // returned.
            if (!validServers.Any())
            {
                return new SummaryResult
                {
                    Overview = new MetricStats
                    {
                        Mean = 0,
                        Max = 0,
                        Min = 0,
                        MissingRate = "100%",
                        WeeklyAverages = new double[3],
                        SampledSeries = Array.Empty<double>(),
                        AnomalyTimestamps = Array.Empty<string>()
                    },
                    ServerMetrics = new Dictionary<string, MetricStats>()
                };
            }

            // 对每列单独 drop NA
            var perServerCleaned = new Dictionary<string, List<double>>();
            foreach (var s in validServers)
                perServerCleaned[s] = perServerValues[s].Where(v => !double.IsNaN(v)).ToList();

            // 计算 missing rate（按全局统计）
            int totalValues = validServers.Count * records.Count;
            int missingCount = 0;
            foreach (var s in validServers)
                missingCount += perServerValues[s].Count(v => double.IsNaN(v));

            // totalValues is nonzero here because a valid server has at least one row. For
            // example, 2 servers times 10 rows with 3 NaN gives 3/20, written as "15%"; 1/3 gives
            // "33.33%".
            double globalMissingRatio = (double)missingCount / totalValues;
            string missingRateStr = (globalMissingRatio * 100).ToString("0.##") + "%";

            // ======= 计算 Overview：所有服务器平均 =======
            // 先按时间戳把 valid server 的值对齐求平均（按行平均）
            var perTimestampAvg = new List<double>();
            // Rows where every server is NaN add nothing, so the averaged series keeps the
            // timestamps of the rows it has.
            var avgTimestamps = new List<string>();
            // Example: a row with servers at 40, NaN and 60 averages to 50, with the NaN ignored.
            for (int i = 0; i < records.Count; i++)
            {
                var valsAtTime = validServers
                    .Select(s => perServerValues[s][i])
                    .Where(v => !double.IsNaN(v))
                    .ToList();
                if (valsAtTime.Any())
                {
                    perTimestampAvg.Add(valsAtTime.Average());
                    avgTimestamps.Add(timestamps[i]);
                }
            }

            // Only the overall series receives the percent string, which also enables the log line
            // in BuildMetricStats.
            var overall = BuildMetricStats(perTimestampAvg, avgTimestamps, missingRateStr);

            // ======= 计算 ServerMetrics：每台服务器自己的统计 =======
            var serverMetrics = new Dictionary<string, MetricStats>();
            foreach (var s in validServers)
            {
                var cleaned = perServerCleaned[s];
                // Per-server stats get a null missing rate; cleaned values skip NaN rows, and so
                // do the timestamps given with them.
                serverMetrics[s] = BuildMetricStats(cleaned, timestamps.Where((t, i) => !double.IsNaN(perServerValues[s][i])).ToList(), null);
            }

            return new SummaryResult
            {
                Overview = overall,
                ServerMetrics = serverMetrics
            };
        }

        #region Helpers

        /// <summary>
        /// Values are taken to be in time order. timestamps must be at least as long as values,
        /// because anomalies index into it by position.
        /// </summary>
        private MetricStats BuildMetricStats(List<double> values, List<string> timestamps, string? missingRate)
        {
            var stats = new MetricStats();

            // For an empty series the result is zeros, three zero segment averages, and the given
            // rate or "0%" when none was given.
            if (values.Count == 0)
            {
                stats.Mean = 0;
                stats.Max = 0;
                stats.Min = 0;
                stats.MissingRate = missingRate ?? "0%";
                stats.WeeklyAverages = new double[3];
                stats.SampledSeries = Array.Empty<double>();
                stats.AnomalyTimestamps = Array.Empty<string>();
                return stats;
            }

            // 平均 / 最大 / 最小
            var mean = values.Average();
            var max = values.Max();
            var min = values.Min();

            var n = values.Count;
            // This logs only for the overall series, the one passed a percent string.
            if (missingRate != null && missingRate.Contains("%"))
                _logger.Info($"BuildMetricStats n = {n}");
            // Example: n = 10 gives chunkSize 3, so the segments cover indexes 0–2, 3–5 and 6–8
            // and the tenth value is left out. With n = 2, chunkSize is 1 and the empty third
            // segment becomes 0.
            var chunkSize = Math.Max(1, n / 3);

            // 分三段，计算每段均值
            var weeklyAverages = new double[3];
            for (int w = 0; w < 3; w++)
            {
                var chunk = values.Skip(w * chunkSize).Take(chunkSize).ToList();
                weeklyAverages[w] = chunk.Any() ? chunk.Average() : 0;
            }

            // 简单降采样
            var maxPoints = 100;
            // Example: n = 250 gives every = 2 and 125 points, while n = 199 gives every = 1 and
            // keeps all 199, so the sample can exceed maxPoints.
            var every = Math.Max(1, n / maxPoints);
            var sampled = new List<double>();
            for (int i = 0; i < n; i += every)
                sampled.Add(values[i]);

            // 异常检测：EWMA + CUSUM 混合
            var anomalies = DetectAnomaliesHybrid(values, timestamps);
            // Rounding to two decimals applies only to the output; anomaly detection above worked
            // on the unrounded values.
            stats.Mean = Math.Round(mean, 2);
            stats.Max = Math.Round(max, 2);
            stats.Min = Math.Round(min, 2);
            // Unlike the empty case, a null rate stays null here, so per-server stats carry no
            // missing rate.
            stats.MissingRate = missingRate;
            stats.WeeklyAverages = weeklyAverages.Select(x => Math.Round(x, 2)).ToArray();
            stats.SampledSeries = sampled.Select(x => Math.Round(x, 2)).ToArray();
            stats.AnomalyTimestamps = anomalies.ToArray();

            return stats;
        }

        /// <summary>
        /// A point is reported only when the EWMA is outside its limits and a CUSUM sum has crossed
        /// its threshold.
        /// </summary>
        private List<string> DetectAnomaliesHybrid(
    List<double> values,
    List<string> timestamps,
    double alpha = 0.05,   // EWMA参数
    double L = 4.0,        // 高阈值（EWMA控制外溢波动）
    double cusumDrift = 1.0,      // CUSUM允许漂移大小
    double cusumThreshold = 10.0) // CUSUM阈值
        {
            var anomalies = new List<string>();
            // Fewer than 5 points, or a constant series with std 0, yields no anomalies.
            if (values.Count < 5) return anomalies;

            // 初始化
            var mean = values.Average();
            // This is the population variance (dividing by n). The mean and std come from the
            // whole series, so the limits stay fixed and only the EWMA moves.
            var variance = values.Select(v => Math.Pow(v - mean, 2)).Average();
            var std = Math.Sqrt(variance);
            if (std <= 0) return anomalies;

            double ewmaMean = mean;  // EWMA动态均值
            double cusumPos = 0, cusumNeg = 0; // CUSUM 正负累积量

            for (int i = 0; i < values.Count; i++)
            {
                var x = values[i];

                // ---- 1) EWMA 快变动态均值 + 高阈值控制 ----
                ewmaMean = alpha * x + (1 - alpha) * ewmaMean;

                // This is the steady-state EWMA standard deviation. With alpha 0.05 the factor is
                // sqrt(0.05/1.95) ≈ 0.16, so L = 4 places the limits about 0.64 std from the mean.
                var sigma = std * Math.Sqrt(alpha / (2 - alpha));
                var upper = mean + L * sigma;
                var lower = mean - L * sigma;

                // The limits are those of the EWMA statistic, so the smoothed mean is tested.
                bool ewmaAnomaly = ewmaMean > upper || ewmaMean < lower;

                // ---- 2) CUSUM 检测均值漂移（渐变异常） ----

                cusumPos = Math.Max(0, cusumPos + (x - mean - cusumDrift));
                // The drift and threshold are in the data's own units, not scaled by std. For
                // example, with mean 50 and drift 1, a run of values at 53 adds 2 per step and
                // exceeds 10 on the sixth step.
                cusumNeg = Math.Max(0, cusumNeg + (mean - x - cusumDrift));

                bool cusumAnomaly = (cusumPos > cusumThreshold || cusumNeg > cusumThreshold);

                // ---- 3) 只保留有实际意义 + 需要 CUSUM 确认的异常，抑制噪声 ----
                if (ewmaAnomaly && cusumAnomaly)
                {
                    // Timestamp taken by position in the value list; callers pass the timestamps
                    // of the values they kept.
                    var ts = timestamps[i];
                    // The EWMA is not reset, so a lasting shift can be reported again once a CUSUM
                    // sum rebuilds past the threshold.
                    anomalies.Add(ts);

                    // 检测到异常后清零 CUSUM 计数，防止连续误报
                    cusumPos = cusumNeg = 0;
                }
            }

            return anomalies;
        }
        #endregion
    }
}
