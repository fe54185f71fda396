/*
 * Drives the program's /api/v1/system routes through the shared TestEnvironment's in-memory
 * server, and checks the answers against the Whatap data and the MySQL rows that the fixture set
 * up. The realtime-summary route answers 204 and delivers its result over the server-summary
 * SignalR hub. Summary therefore connects to the hub first, registers a ServerSummaryMonitoring
 * handler, then calls the route and waits for the three pushed arrays. Those arrays hold server,
 * APM and alert summaries, as the assertions index them. The ServerCpuUsage test calls
 * WhatapClient directly and gives it OneAnswer as both client factory and handler, so no host is
 * contacted.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using AIAgentServer.Helpers.Integration;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace AIAgentServer.Tests;

/// <summary>
/// Joins the "app" collection, so xUnit injects the single shared TestEnvironment and runs these
/// tests one at a time with the other classes in that collection.
/// </summary>
[Collection("app")]
public class SystemTests
{
    private readonly TestEnvironment _env;
    private readonly HttpClient _client;

    public SystemTests(TestEnvironment env)
    {
        _env = env;
        // Each test instance gets its own client on the shared App, which all the tests in the
        // collection use.
        _client = env.App.CreateClient();
    }

    [Fact]
    public async Task AdminLogin_WithTheAdminPassword_Succeeds()
    {
        // The program is configured with this password in Base64 (AppSettings__Admin), but the
        // request sends it in plain text.
        var response = await _client.PostAsJsonAsync("/api/v1/system/adminlogin", new { email = "admin", password = TestEnvironment.AdminPassword });
        var body = await response.Content.ReadFromJsonAsync<JsonObject>();
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.True((bool)body["isAuthSuccessful"]);
    }

    [Fact]
    public async Task AdminLogin_RefusesAWrongAndAnEmptyPassword()
    {
        var wrong = await _client.PostAsJsonAsync("/api/v1/system/adminlogin", new { email = "admin", password = "not-the-password" });
        var empty = await _client.PostAsJsonAsync("/api/v1/system/adminlogin", new { email = "admin", password = "" });

        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        // A refused login is expected to return no isAuthSuccessful field at all, not a false one.
        Assert.DoesNotContain("isAuthSuccessful", await wrong.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
    }

    [Fact]
    public async Task WhatapProjectInfo_AnswersTheProjectListCachedAtStart()
    {
        // The project list comes from the Whatap data the fixture wrote: 5001 is shop-api and 3001
        // is shop-servers.
        var body = await _client.GetFromJsonAsync<JsonObject>("/api/v1/system/whatap-project-info");
        var names = body["data"].AsArray().Select(p => (string)p["projectName"]).ToList();
        Assert.Contains("shop-api", names);
        Assert.Contains("shop-servers", names);
    }

    [Fact]
    public async Task WhatapExceptionList_ReturnsTheExceptionsOfTheRange()
    {
        // The window runs from ten minutes ago to one minute ahead, local time, in the format the
        // route takes as a query value.
        var from = DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
        var to = DateTime.Now.AddMinutes(1).ToString("yyyy-MM-dd HH:mm:ss");
        var list = await _client.GetFromJsonAsync<JsonArray>($"/api/v1/system/whatap-exception-list?projectCode=5001&startDate={from}&endDate={to}");

        // Of shop-api's two exception records, only the one stamped now − 60 000 ms is expected
        // inside the window, so the total is 1.
        Assert.Single(list);
        Assert.Equal("shop-api", (string)list[0]["projectName"]);
        Assert.Equal(1, (int)list[0]["total"]);
        Assert.Equal("user is null", (string)list[0]["records"][0]["msg"]);
        Assert.Equal("java.lang.NullPointerException", (string)list[0]["records"][0]["class"]);
    }

    [Fact]
    public async Task WhatapExceptionList_WithARangeHoldingNone_ReturnsZero()
    {
        // Neither of shop-api's exception records is expected in this fixed range, yet the route
        // still returns one entry for the project, with a total of 0.
        var list = await _client.GetFromJsonAsync<JsonArray>("/api/v1/system/whatap-exception-list?projectCode=5001&startDate=2019-01-01 00:00:00&endDate=2019-01-02 00:00:00");
        Assert.Equal(0, (int)list[0]["total"]);
    }

    [Fact]
    public async Task AlertStatus_MarksTheAlertRead_AndTheSummaryThenHasNoUnreadOfItsType()
    {
        // A random eight-hex-digit type keeps this alert apart from every other ALERT row, so the
        // summary for this type sees only it.
        var type = "TEST_" + Guid.NewGuid().ToString("N")[..8];
        // Scalar runs the INSERT only for its side effect; with no result row it returns default,
        // which is ignored.
        await TestEnvironment.Scalar<long>(
            "INSERT INTO ALERT (USERNAME, LEVEL, ENTITY_TYPE, ENTITY_KEY, DESCRIPTION, CREATED_DATE, READTYPE) VALUES ('tester', 'CRITICAL', @type, 'key', 'test', NOW(), 'N')",
            ("@type", type));
        var id = await TestEnvironment.Scalar<long>("SELECT ALERT_ID FROM ALERT WHERE ENTITY_TYPE = @type", ("@type", type));

        var before = await Summary(type);
        // Marking the alert read is expected to answer 204 and set READTYPE from N to Y.
        var response = await _client.PutAsync($"/api/v1/system/alert-status?id={id}&projectName=metrictrend", null);
        var after = await Summary(type);

        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        Assert.Equal("Y", await TestEnvironment.Scalar<string>("SELECT READTYPE FROM ALERT WHERE ALERT_ID = @id", ("@id", id)));
        // Before the update, the alert list for this type holds one entry with one unread
        // CRITICAL; afterwards it has no entries at all.
        Assert.Equal("1", (string)before[2][0]["critical"]);
        Assert.Empty(after[2]);
    }

    [Fact]
    public async Task RealtimeSummary_PushesServerApmAndAlertSummariesToTheHub()
    {
        // The type ALL asks for every alert type; this test checks only that the alert list is
        // present.
        var lists = await Summary("ALL");

        var server = lists[0].Single();
        Assert.Equal("shop-servers", (string)server["name"]);
        // shop-servers lists web1 and web2, but only web1 has timeData, and web2 reports osStatus
        // "down"; the expected count is 1.
        Assert.Equal(1, (int)server["count"]);
        // web1's cpu_avg samples are 20.4 and 30.6, whose mean is 25.5; the test expects that mean
        // shown as 26.
        Assert.Equal(26, (double)server["avgCpuUsage"]);
        // 55 is the larger of web1's two cpu_max samples, 41.2 and 55.0.
        Assert.Equal(55, (double)server["maxCpuUsage"]);
        var apm = lists[1].Single(a => (string)a["projectName"] == "shop-api");
        // shop-api's single spot has cpu "35", and one exception falls in today's period.
        Assert.Equal(35, (double)apm["cpuUsage"]);
        Assert.Equal(1, (double)apm["exceptionCount"]);
        Assert.NotNull(lists[2]);
    }

    [Fact]
    public async Task ServerCpuUsage_ListsEachServer_AndNoneForAProjectWithoutServers()
    {
        // The values field is itself a JSON string, so the server map arrives doubly encoded; the
        // second client gets an empty map.
        var withServer = new WhatapClient(new OneAnswer("{\"pname\":\"shop-servers\",\"values\":\"{\\\"web1\\\":37.456}\"}")) { WhatApUrl = "http://whatap.test" };
        var withoutServers = new WhatapClient(new OneAnswer("{\"pname\":\"shop-servers\",\"values\":\"{}\"}")) { WhatApUrl = "http://whatap.test" };

        var usage = Assert.Single((await withServer.GetServerCpuUsage("tok-3001", "3001")).CpuUsageList);
        // 37.456 is expected back as the string "37.46", rounded to two decimals.
        Assert.Equal(("web1", "37.46"), (usage.Server, usage.CpuUsage));
        Assert.Empty((await withoutServers.GetServerCpuUsage("tok-3001", "3001")).CpuUsageList);
    }

    /// <summary>A Whatap server that answers every request with the same JSON.</summary>
    private sealed class OneAnswer(string json) : HttpMessageHandler, IHttpClientFactory
    {
        /// <summary>
        /// disposeHandler is false, so disposing a created client leaves this shared handler usable
        /// for the next one.
        /// </summary>
        public HttpClient CreateClient(string name) => new(this, false);

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json) });
    }

    /// <summary>Calls the summary route and returns the three lists the hub pushed.</summary>
    private async Task<JsonArray[]> Summary(string type)
    {
        await using var hub = _env.Hub(_env.App, "/hubs/server-summary");
        // Completes when the first ServerSummaryMonitoring message arrives; TrySetResult ignores
        // any later pushes instead of throwing.
        var received = new TaskCompletionSource<JsonArray[]>();
        // Each argument is taken as raw JsonElement and parsed again into a JsonArray, so the
        // tests can index it like the HTTP bodies.
        hub.On<JsonElement, JsonElement, JsonElement>("ServerSummaryMonitoring", (a, b, c) =>
            received.TrySetResult(new[] { a, b, c }.Select(e => JsonNode.Parse(e.GetRawText()).AsArray()).ToArray()));
        // The connection must be started before the route is called, or the push could be sent
        // before this client is listening.
        await hub.StartAsync();

        var response = await _client.GetAsync($"/api/v1/system/realtime-summary?type={type}&period=today&userName=tester");
        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        // Fails with a TimeoutException if no push arrives within 20 seconds.
        return await received.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }
}
