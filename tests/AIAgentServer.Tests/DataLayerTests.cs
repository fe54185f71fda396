/*
 * Exercises two MySQL data layers against throwaway schemas: the scoped MySqldbConnect from the
 * app's services, and the standalone MySqlDbConnectForQuartz. The tests cover table creation,
 * reading alert settings without lingering connections, and reading server status counters. Each
 * test builds its schema with raw SQL through TestEnvironment.Scalar and drops it at the end.
 */
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Quartz;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AIAgentServer.Tests;

[Collection("app")]
public class DataLayerTests
{
    private readonly TestEnvironment _env;

    public DataLayerTests(TestEnvironment env) => _env = env;

    /// <summary>
    /// Points the shared connection string at another schema. This works only while the string
    /// contains "Database=metrictrend;"; otherwise Replace returns it unchanged.
    /// </summary>
    private static string Schema(string name) => TestEnvironment.ConnectionString.Replace("Database=metrictrend;", $"Database={name};");

    private MySqldbConnect Connect(IServiceScope scope, string projectName)
    {
        var db = (MySqldbConnect)scope.ServiceProvider.GetRequiredService<IMySqldbConnect>();
        db.ProjectName = projectName;
        return db;
    }

    [Fact]
    public async Task SysmonTables_OfBothDataLayers_TakeANoticeTitle()
    {
        using var scope = _env.App.Services.CreateScope();
        // Both layers run through the same body. The schema is recreated before each create, so
        // the second layer starts empty instead of finding the tables the first one made.
        foreach (var create in new Func<Task>[]
        {
            () => Connect(scope, "sysmon_test").CreateTable("sysmon"),
            async () => { using var quartz = new MySqlDbConnectForQuartz(Schema("sysmon_test")); await quartz.CreateTable("sysmon"); }
        })
        {
            await TestEnvironment.Scalar<long>("DROP DATABASE IF EXISTS sysmon_test; CREATE DATABASE sysmon_test CHARACTER SET utf8mb4");
            await create();
            // The schema is created with utf8mb4, and a Korean title is written and read back to
            // show the created table keeps it intact.
            await TestEnvironment.Scalar<long>("INSERT INTO sysmon_test.APIRUN_NOTICE (TITLE, MESSAGE, CREATED_DATE) VALUES ('정기 점검 안내', '점검', NOW())");

            Assert.Equal("정기 점검 안내", await TestEnvironment.Scalar<string>("SELECT TITLE FROM sysmon_test.APIRUN_NOTICE"));
        }
        await TestEnvironment.Scalar<long>("DROP DATABASE sysmon_test");
    }

    [Fact]
    public async Task AlertSettings_AreReadWithoutLeavingAConnectionOpen()
    {
        await TestEnvironment.Scalar<long>("DROP DATABASE IF EXISTS alert_read_test; CREATE DATABASE alert_read_test; " +
            "CREATE TABLE alert_read_test.APIRUN_ALERT_SETTING (ALERT_TYPE varchar(45), ALERT_NAME varchar(100), ALERT_ENABLED varchar(2), " +
            "ALERT_DURATION int, ALERT_WARNING varchar(45), ALERT_CRITICAL varchar(45)); " +
            "INSERT INTO alert_read_test.APIRUN_ALERT_SETTING VALUES ('API', 'RESPONSE_TIME', '0', 1, '1', '4')");
        using var scope = _env.App.Services.CreateScope();
        var db = Connect(scope, "alert_read_test");

        // Five reads in a row, so a connection left open by each read would show up as several
        // entries in the process list afterwards.
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal("RESPONSE_TIME", Assert.Single(await db.GetAlertSettingAsync(false)).AlertName);
        }

        // At most one connection to the schema may remain after the five reads.
        Assert.True(await TestEnvironment.Scalar<long>("SELECT COUNT(*) FROM information_schema.PROCESSLIST WHERE DB = 'alert_read_test'") <= 1);
        await TestEnvironment.Scalar<long>("DROP DATABASE alert_read_test");
    }

    [Fact]
    public async Task GlobalStatus_PutsEachCounterInItsOwnField()
    {
        using var quartz = new MySqlDbConnectForQuartz(TestEnvironment.ConnectionString);
        const string readRequests = "SELECT VARIABLE_VALUE FROM information_schema.global_status WHERE VARIABLE_NAME = 'Innodb_buffer_pool_read_requests'";

        // The counter is read before and after the layer's call, so the value the layer returns
        // must lie between the two snapshots. A value taken from a different counter would most
        // likely fall outside that range.
        var before = await TestEnvironment.Scalar<long>(readRequests);
        var metric = await quartz.GetMySqlGlobalStatusAsync(await quartz.GetMySqlVersionAsync());
        var after = await TestEnvironment.Scalar<long>(readRequests);

        Assert.InRange(long.Parse(metric.Innodb_buffer_pool_read_requests), before, after);
    }
}
