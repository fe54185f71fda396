/*
 * Polls APM usage once a minute, keeps a rolling history per project and scores each project for
 * anomalies. ExecuteAsync owns the history list: it appends each fetch, trims every project to its
 * newest 40 entries and passes the list to RunApmProjectAnomalyPrediction. That method runs SR-CNN
 * over CPU values and the shared EWMA detector on the latest CPU and response time.
 * DetermineAlertLevel then maps both results to Normal, Warn or Critical. The report text goes to
 * hub clients, and each non-normal result is also saved and, when Slack is enabled, posted to
 * Slack in the background.
 */
using System.Text;
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Integration;
using AIAgentServer.Models.SystemDTO;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.ML;
using Microsoft.ML.Data;
using Microsoft.ML.Transforms.TimeSeries;
using static AIAgentServer.Helpers.Util;

namespace AIAgentServer.Services
{
    public sealed class AnomalyPredictionService : BackgroundService
    {
        private readonly IHubContext<AnormalyDetectionConsoleHub> _hubContext;
        private readonly IServiceScopeFactory serviceScopeFactory;
        private readonly ILogger<AnomalyPredictionService> logger;

        // 다중 메트릭 EWMA detector (alpha=0.2, k=3, consecutive=2)
        private readonly MultiMetricEwmaDetector _ewmaDetector = new MultiMetricEwmaDetector(
                                                                    alpha: 0.2f,
                                                                    k: 3.0f,
                                                                    minConsecutive: 2,
                                                                    metricMinThresholds: new Dictionary<string, float> { { "CPU", 50f }, { "RT", 500f } }
                                                                 );
        private string _slackEnabled;
        private string _slackToken;
        private string _slackChannel;
        private string _slackUrl;

        public AnomalyPredictionService(IHubContext<AnormalyDetectionConsoleHub> hubContext, IServiceScopeFactory serviceScopeFactory, IConfiguration configuration, ILogger<AnomalyPredictionService> logger)
        {
            _hubContext = hubContext;
            this.serviceScopeFactory = serviceScopeFactory;
            this.logger = logger;
            _slackEnabled = configuration.GetValue<string>("Slack:Enabled");
            _slackToken = configuration.GetValue<string>("Slack:Token");
            _slackChannel = configuration.GetValue<string>("Slack:Channel");
            _slackUrl = configuration.GetValue<string>("Slack:Url");
        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The history lives only for this run of ExecuteAsync and is touched only by this
            // loop, so it starts empty again after a restart.
            List<WhatApApmUsageSummary> whatApApmUsageSummaryList = new List<WhatApApmUsageSummary>();

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    using (var scope = serviceScopeFactory.CreateScope())
                    {
                        // Services come from a scope that is created each cycle and disposed at
                        // its end; the fetch below blocks this loop until it returns.
                        var systemService = scope.ServiceProvider.GetRequiredService<ISystemService>();

                        // APM 을 이용한 WAS 사용량 예측
                        var latestSummaryList = Task.Run(() => systemService.GetRealTimeWhatapApmMonitoringListAll()).Result;

                        // An empty fetch leaves the history untouched, and detection waits for new
                        // samples rather than scoring the stored ones again.
                        if (latestSummaryList.Count > 0)
                        {
                            whatApApmUsageSummaryList.AddRange(latestSummaryList);

                            // Iterates a copy so the list can shrink during the loop. Each pass
                            // recounts the project and drops its earliest-added entry while it
                            // holds more than 40. With 42 entries, the first pass removes one
                            // (41), the next removes another (40) and later passes change nothing,
                            // so every project ends with at most 40.
                            foreach (var item in whatApApmUsageSummaryList.ToList())
                            {
                                var projectSummaryList = whatApApmUsageSummaryList.FindAll(x => x.ProjectCode == item.ProjectCode);

                                if (projectSummaryList.Count > 40)
                                {
                                    whatApApmUsageSummaryList.Remove(projectSummaryList[0]);
                                }
                            }

                            // The whole stored list is scored each cycle, so a project missing
                            // from this fetch is still reported from its stored entries.
                            string result = RunApmProjectAnomalyPrediction(systemService, whatApApmUsageSummaryList);
                            await AnormalyDetectionConsoleHub.RunAnormalyDetectionAsync(_hubContext, result);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures in a cycle are only logged. The delay that follows sits outside
                    // this try, so stopping the service ends the loop by cancelling that wait.
                    logger.LogError($"ExecuteAsync Error : {ex.Message}");
                }

                // 1분 대기
                await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken);
            }
        }
        /// <summary>
        /// Builds one report for all projects and returns it as text. A project with fewer than 40
        /// samples gets only a learning line. A project with 40 gets either a normal line or an
        /// alert message, and an alert also starts the background save and Slack post.
        /// </summary>
        private string RunApmProjectAnomalyPrediction(ISystemService systemService, List<WhatApApmUsageSummary> whatapApmUsageList)
        {
            var mlContext = new MLContext();
            StringBuilder result = new StringBuilder();

            // Grouped by project code; the display name is read separately from the first sample.
            var groupedData = whatapApmUsageList.GroupBy(x => x.ProjectCode).Select(x => new { ProjectCode = x.Key, ApmUsageList = x.ToList() });

            foreach (var group in groupedData)
            {
                string WhatapApmDatetime = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}";

                string name = string.Empty;
                // Ordering by Timestamp makes the last element the newest sample even if fetches
                // arrived out of order.
                var recent = Util.TakeLastItems(group.ApmUsageList.OrderBy(x => x.Timestamp).ToList(), 40);
                name = group.ApmUsageList[0].ProjectName;

                // The history holds at most 40 entries per project, so scoring starts once a
                // project has collected 40; with 25 stored, only the learning line is written.
                if (recent.Count < 40)
                    result.AppendLine($"[APM][{name}({group.ProjectCode})] {WhatapApmDatetime}  ▷ 데이터 학습중(대상 건수 : {recent.Count})");

                if (recent.Count >= 40)
                {
                    result.AppendLine($"[APM][{name}({group.ProjectCode})] {WhatapApmDatetime}  ▷ 이상 탐지 시작");
                    // Only the newest sample feeds the EWMA checks and the fixed thresholds in
                    // DetermineAlertLevel.
                    var last = recent.Last();
                    float cpu = (float)last.CpuUsage;
                    float rt = (float)last.Rt;

                    // SR-CNN 호출 (기존 로직)
                    bool recentSrCnn = false;
                    try
                    {
                        // SR-CNN runs over the CPU series only. NaN or infinite values are dropped
                        // before loading, which can leave fewer points than the 40-point window,
                        // and any error is written into the report instead of stopping the other
                        // projects.
                        var values = recent.Select(x => x.CpuUsage).ToList();
                        // 🔹 최신 40개만 학습 데이터로 사용
                        var trainValues = values.Skip(values.Count - 40).ToList();

                        // 🔹 NaN / Infinity 값 제거
                        var cleanValues = trainValues.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();

                        // 🔹 IDataView 로 변환
                        var dataView = mlContext.Data.LoadFromEnumerable(
                            cleanValues.Select(v => new { Value = (float)v })
                        );

                        // 🔹 SR-CNN Estimator 생성 및 학습
                        var estimator = mlContext.Transforms.DetectAnomalyBySrCnn(
                            outputColumnName: nameof(SpikePrediction.Prediction),
                            inputColumnName: "Value",
                            windowSize: 40,
                            threshold: 0.12f,
                            backAddWindowSize: 5,
                            lookaheadWindowSize: 5,
                            averagingWindowSize: 3,
                            judgementWindowSize: 8
                        );

                        // A fresh model is fitted each cycle on the same points it then scores,
                        // and nothing is kept between cycles.
                        var model = estimator.Fit(dataView);

                        // 🔹 IDataView 로 예측 수행
                        var results = model.Transform(dataView);

                        // 🔹 예측 결과 IDataView → IEnumerable 로 변환
                        var predicted = mlContext.Data.CreateEnumerable<SpikePrediction>(results, reuseRowObject: false).ToList();

                        // 🔹 최근 3개 이상치 감지 여부
                        recentSrCnn = predicted.TakeLast(3).Any(p => p.Prediction[0] == 1);
                    }
                    catch (Exception ex)
                    {
                        // 예외 발생 시 결과에 출력해서 원인 파악
                        result.AppendLine($"[SR-CNN ERROR] {ex.Message}");
                    }

                    // EWMA 검사 (다중 메트릭)
                    bool ewmaCpu = _ewmaDetector.Check(group.ProjectCode, "CPU", cpu, out _, out _, out int ewmaCpuConsec);
                    // The detector instance lasts as long as the service, and each call passes the
                    // project code and metric name; the consecutive counts it returns decide the
                    // alert level.
                    bool ewmaRt = _ewmaDetector.Check(group.ProjectCode, "RT", rt, out _, out _, out int ewmaRtConsec);

                    // 알림 레벨 판단
                    var level = DetermineAlertLevel(recentSrCnn, ewmaCpu, ewmaCpuConsec, ewmaRt, ewmaRtConsec, cpuValue: cpu, rtValue: rt);

                    if (level == AlertLevel.Normal)
                    {
                        result.AppendLine($"[APM][{name}] {WhatapApmDatetime} 정상");
                    }
                    else
                    {
                        string levelstr = level == AlertLevel.Critical ? "🔥[CRITICAL]" : "⚠️[WARN]";
                        string msg = $"{levelstr} [{name}({group.ProjectCode})] {WhatapApmDatetime}\n" + $"CPU={cpu:F1}% (EWMA c={ewmaCpuConsec}, SR={recentSrCnn})\n" + $"RT={rt:F1}ms (c={ewmaRtConsec})";

                        result.AppendLine(msg);

                        // Fire-and-forget: the save is not awaited, so a failure there is neither
                        // logged nor reported in the result. Each save gets its own scope, since
                        // one database connection can't serve two saves at once.
                        _ = Task.Run(async () =>
                        {
                            using var saveScope = serviceScopeFactory.CreateScope();
                            // The project name is set on this scope's database connection before
                            // ISystemService is resolved from the same scope.
                            saveScope.ServiceProvider.GetRequiredService<IMySqldbConnect>().ProjectName = "metrictrend";
                            await saveScope.ServiceProvider.GetRequiredService<ISystemService>().SaveAlertAsync("관리자", level == AlertLevel.Critical ? "WHATAP_CRITICAL" : "WHATAP_WARN", "WHATAP_APM", name + "(" + group.ProjectCode + ")", msg);
                        });

                        // Only the exact string Y enables Slack. A new notifier is created for
                        // each alert and its send is not awaited, so a send failure does not reach
                        // this method.
                        if (_slackEnabled == "Y")
                        {
                            // Slack 전송
                            var client = new SlackNotifier(_slackToken, _slackUrl);

                            _ = Task.Run(async () =>
                            {
                                await client.SendMessageAsync(msg, _slackChannel);
                            });
                        }
                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Decide alert: CRITICAL if any immediate critical condition, WARN if sustained anomalies.
        /// </summary>
        private AlertLevel DetermineAlertLevel(
            bool srCnnAnomaly,
            bool ewmaCpu, int ewmaCpuConsec,
            bool ewmaRt, int ewmaRtConsec,
            float cpuValue, float rtValue)
        {
            // CRITICAL例: 연속 이상 3건 이상 또는 SR-CNN + EWMA 동시 or CPU 90% 초과 or RT 1000ms 초과
            if (ewmaCpuConsec >= 3 || ewmaRtConsec >= 3 ||
                (srCnnAnomaly && ewmaCpuConsec >= 2) ||
                cpuValue >= 90f || rtValue >= 1000f)
            {
                // These tests run first, so Critical wins. CPU at 92 is Critical whatever the EWMA
                // counts are, and an SR-CNN hit with a CPU streak of 2 is Critical where either
                // one alone would only be Warn.
                return AlertLevel.Critical;
            }

            // WARN例: 연속 2건 또는 단일 SR-CNN
            if (ewmaCpuConsec >= 2 || ewmaRtConsec >= 2 || srCnnAnomaly)
            {
                // Example: CPU 70, RT 300, a CPU streak of 2 and no SR-CNN hit fail every Critical
                // test and land here as Warn; a streak of 1 with no SR-CNN hit falls through to
                // Normal.
                return AlertLevel.Warn;
            }

            return AlertLevel.Normal;
        }
        /// <summary>
        /// Receives the SR-CNN output column as a three-element vector. Only element 0 is read, and
        /// a value of 1 there marks a point as anomalous.
        /// </summary>
        public class SpikePrediction
        {
            [VectorType(3)]
            public double[] Prediction { get; set; }
        }
    }
}
