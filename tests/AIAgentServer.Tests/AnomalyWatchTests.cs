/*
 * Checks the anomaly watch from three sides: the alerts a background pass writes to the ALERT
 * table and the Slack log, the EWMA detector called on its own, and the report pushed over the
 * SignalR hub. The tests share the app-wide TestEnvironment through the "app" collection. They
 * read what the running app has already produced instead of starting passes of their own.
 */
using AIAgentServer.Helpers;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace AIAgentServer.Tests;

[Collection("app")]
public class AnomalyWatchTests
{
    private readonly TestEnvironment _env;

    public AnomalyWatchTests(TestEnvironment env) => _env = env;

    [Fact]
    public async Task FirstPass_StoresBothAlertsOfThePassAndPostsThemToSlack()
    {
        // The warn and the critical alert of one pass are saved at the same time.
        var alerts = await TestEnvironment.Eventually(
            () => TestEnvironment.Scalar<long>("SELECT COUNT(DISTINCT ENTITY_TYPE) FROM ALERT WHERE ENTITY_TYPE IN ('WHATAP_CRITICAL', 'WHATAP_WARN') AND DESCRIPTION = '' AND READTYPE = 'N'"),
            n => n == 2);
        // Slack posts are read from the log file the environment names. Until that file exists the
        // text is empty, so the wait goes on instead of throwing.
        var posts = await TestEnvironment.Eventually(
            () => Task.FromResult(File.Exists(_env.SlackLog) ? File.ReadAllText(_env.SlackLog) : ""),
            text => text.Contains("watch-critical"));

        Assert.Equal(2, alerts);
        Assert.Contains("[CRITICAL] [watch-critical(7003)]", posts);
        Assert.Contains("#alerts", posts);
    }

    [Fact]
    public void EwmaDetector_FlagsTheSecondOfTwoSuccessiveRisesAboveTheBand()
    {
        var detector = new MultiMetricEwmaDetector();

        // Select is lazy, so Check runs once per value only when Assert.Equal enumerates flags.
        // The three 50s set a flat baseline, 60 is the first rise and 70 the second, and only the
        // second is flagged.
        var flags = new[] { 50f, 50f, 50f, 60f, 70f }.Select(v => detector.Check("7001", "TPS", v, out _, out _, out _));

        Assert.Equal(new[] { false, false, false, false, true }, flags);
    }

    [Fact]
    public async Task Report_GivesLearningNormalWarnAndCriticalVerdicts()
    {
        await using var hub = _env.Hub(_env.App, "/hubs/anomaly-detection");
        var report = new TaskCompletionSource<string>();
        // TrySetResult keeps the first report and ignores later pushes, so the assertions see a
        // single pass.
        hub.On<string>("AbnormalyDetection", text => report.TrySetResult(text));
        await hub.StartAsync();

        // The watch runs once a minute; the first pass ran before the client could connect.
        var text = await report.Task.WaitAsync(TimeSpan.FromSeconds(90));

        Assert.Contains("[APM][watch-learning(7004)]", text);
        Assert.Contains("데이터 학습중", text);
        Assert.Contains("[APM][watch-normal]", text);
        Assert.Contains("정상", text.Split('\n').First(l => l.Contains("[APM][watch-normal]")));
        Assert.Contains("⚠️[WARN] [watch-warn(7002)]", text);
        Assert.Contains("🔥[CRITICAL] [watch-critical(7003)]", text);
        Assert.DoesNotContain("[SR-CNN ERROR]", text);
    }
}
