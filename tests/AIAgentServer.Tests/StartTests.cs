/*
 * Checks what the app sets up when it starts. Swagger lists a versioned route from each
 * controller, the Swagger UI page answers, and the metrictrend schema has its three tables.
 */
using System.Text.Json;
using Xunit;

namespace AIAgentServer.Tests;

[Collection("app")]
public class StartTests
{
    private readonly TestEnvironment _env;

    public StartTests(TestEnvironment env) => _env = env;

    [Fact]
    public async Task Start_ServesSwaggerWithTheVersionedRoutesOfEveryController()
    {
        var client = _env.App.CreateClient();
        using var document = JsonDocument.Parse(await client.GetStringAsync("/swagger/v1/swagger.json"));
        var paths = document.RootElement.GetProperty("paths").EnumerateObject().Select(p => p.Name).ToList();

        Assert.Contains("/api/v1/exception-analyzer/analyze", paths);
        Assert.Contains("/api/v1/metric-trend-analyzer/metric-trend", paths);
        Assert.Contains("/api/v1/system/adminlogin", paths);
        Assert.Contains("/api/v1/util/send-admin-email", paths);
        Assert.True((await client.GetAsync("/swagger/index.html")).IsSuccessStatusCode);
    }

    [Fact]
    public async Task Start_CreatesTheMetricTrendTablesOnAFreshSchema()
    {
        // All three names must exist, since any missing table brings the count below 3.
        var tables = await TestEnvironment.Scalar<long>(
            "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = 'metrictrend' AND TABLE_NAME IN ('alert', 'apirun_metric_trend', 'exception_guides')");
        Assert.Equal(3, tables);
    }
}
