/*
 * Builds the shared fixture for the "app" collection. It writes the Whatap data and sample source
 * files into a fresh temp folder and starts StandInHost on a free loopback port. It then recreates
 * the metrictrend MySQL database and sets process environment variables that point the program's
 * Whatap, AI, GitHub, Slack and SMTP settings at that host. Only after that does it start the
 * program through WebApplicationFactory. StartAsync applies settings as environment variables for
 * the length of one build, and the assembly-wide attribute turns off test parallelization, so no
 * two tests change those variables or the database at once. Scalar, Eventually, Hub and Form are
 * the helpers the tests use to read the database, poll, listen and upload.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AIAgentServer.Tests;

/// <summary>
/// ICollectionFixture makes xUnit create one TestEnvironment for the collection, call
/// InitializeAsync before its first test and DisposeAsync after its last.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<TestEnvironment> { }

/// <summary>
/// The stand-ins started in this process on free loopback ports, a fresh metrictrend schema, and the
/// program started through its own Program.cs with settings given as environment variables.
/// </summary>
public sealed class TestEnvironment : IAsyncLifetime
{
    public const string AdminPassword = "admin-test-pw";
    /// <summary>
    /// The database name is removed from this string when the schema is dropped and created,
    /// because it must not be selected while that runs.
    /// </summary>
    public const string ConnectionString = "Server=127.0.0.1;Port=3306;Database=metrictrend;Uid=aiagent;Pwd=aiagent;SslMode=Disabled;OldGuids=true;CharSet=utf8mb4";

    /// <summary>
    /// A GUID in the name gives each fixture its own folder for data, sources, mail and the Slack
    /// log.
    /// </summary>
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "aiagent-tests-" + Guid.NewGuid().ToString("N"));
    public string MailFolder => Path.Combine(Folder, "mail");
    public string SlackLog => Path.Combine(Folder, "slack.jsonl");
    /// <summary>
    /// Stays null until InitializeAsync finishes; every test class reads it in its constructor.
    /// </summary>
    public WebApplicationFactory<Program> App { get; private set; }

    private Microsoft.AspNetCore.Builder.WebApplication _standIns;

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Folder);
        // Written before StandInHost is built, which is given the file's path.
        File.WriteAllText(Path.Combine(Folder, "whatap.json"), WhatapData().ToJsonString());
        // WriteSource places each file under Folder/github, which StandInHost receives as
        // GitHubRoot, creating directories as needed.
        WriteSource("aiagent/sample-app/com/shop/user/UserService.java", """
            package com.shop.user;

            public class UserService {
                private final UserRepository repository;

                public String findName(long id) {
                    User user = repository.find(id);
                    return user.getName();
                }
            }
            """);
        WriteSource("aiagent/sample-app/src/Billing/Services/InvoiceService.cs", """
            namespace Billing.Services;

            public class InvoiceService
            {
                public decimal Total(Invoice invoice)
                {
                    return invoice.Lines.Sum(l => l.Amount);
                }
            }
            """);

        // One port serves every HTTP service, and a second port serves SMTP.
        var http = FreePort();
        var smtp = FreePort();
        // The options are passed as command-line style arguments under the StandIns section.
        _standIns = StandIns.StandInHost.Build(new[]
        {
            $"--StandIns:Urls=http://127.0.0.1:{http}",
            $"--StandIns:WhatapData={Path.Combine(Folder, "whatap.json")}",
            $"--StandIns:GitHubRoot={Path.Combine(Folder, "github")}",
            $"--StandIns:SlackLog={SlackLog}",
            $"--StandIns:MailFolder={MailFolder}",
            $"--StandIns:SmtpPort={smtp}",
            "--StandIns:SmtpUser=aiagent@localhost",
            "--StandIns:SmtpPassword=stand-in-password"
        });
        // Started before the program, so the URLs the program is given are already listening when
        // it starts.
        await _standIns.StartAsync();

        using (var connection = new MySqlConnection(ConnectionString.Replace("Database=metrictrend;", "")))
        {
            await connection.OpenAsync();
            // The schema is dropped and created again, so each run begins with an empty
            // metrictrend.
            await new MySqlCommand("DROP DATABASE IF EXISTS metrictrend; CREATE DATABASE metrictrend CHARACTER SET utf8mb4", connection).ExecuteNonQueryAsync();
        }

        var baseUrl = $"http://127.0.0.1:{http}";
        // ASP.NET Core maps "__" in environment variable names to nested sections, so Whatap__Url
        // sets Whatap:Url. These are set for the whole process, so every instance started later
        // inherits them unless StartAsync overrides them.
        foreach (var (key, value) in new Dictionary<string, string>
        {
            ["Whatap__Url"] = baseUrl,
            ["Whatap__WhatapProjectCode"] = "3001;5001,7001,7002,7003,7004",
            ["Ollama__Url"] = baseUrl,
            ["Gemini__Endpoint"] = baseUrl,
            ["OpenAI__Url"] = baseUrl + "/v1",
            ["GitHub__ApiUrl"] = baseUrl,
            ["Slack__Url"] = baseUrl + "/api/chat.postMessage",
            ["AppSettings__SmtpHost"] = "localhost",
            ["AppSettings__SmtpPort"] = smtp.ToString(),
            ["AppSettings__Admin"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(AdminPassword)),
            ["ConnectionSettings__Systemdb"] = ConnectionString
        })
        {
            Environment.SetEnvironmentVariable(key, value);
        }

        // The default instance runs with no setting or service changes.
        App = await StartAsync();
    }

    /// <summary>
    /// Starts another instance of the program with these settings changed; the services given
    /// replace the program's own. The caller disposes it, so that only one anomaly watch runs
    /// while the watch's report is read. The program starts on a thread-pool thread, as under
    /// Kestrel, so that its continuations do not queue behind the test runner's threads.
    /// </summary>
    public async Task<WebApplicationFactory<Program>> StartAsync(Dictionary<string, string> settings = null, Action<IServiceCollection> services = null)
    {
        settings ??= new Dictionary<string, string>();
        // The current values are saved (null where unset) so that the finally block can put them
        // back; setting null removes a variable.
        var saved = settings.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
        foreach (var (key, value) in settings) Environment.SetEnvironmentVariable(key, value);
        try
        {
            // WebApplicationFactory builds nothing yet; the host is built on first use.
            var app = new WebApplicationFactory<Program>();
            if (services != null)
            {
                // ConfigureTestServices runs after Program's own registrations, so the services
                // given here take their place.
                app = app.WithWebHostBuilder(b => b.ConfigureTestServices(services));
            }
            // Creating and disposing one client forces the host to build while the changed
            // variables are still set, since configuration is read at build time.
            await Task.Run(() => app.CreateClient().Dispose());
            return app;
        }
        finally
        {
            // Runs even when the start fails, so no changed setting leaks into later instances.
            foreach (var (key, value) in saved) Environment.SetEnvironmentVariable(key, value);
        }
    }

    /// <summary>
    /// Turns exactly the named provider on. For example, Provider("Gemini") gives Ollama N, Gemini
    /// Y and OpenAI N; any other name turns all three off.
    /// </summary>
    public static Dictionary<string, string> Provider(string active) => new()
    {
        ["Ollama__Active"] = active == "Ollama" ? "Y" : "N",
        ["Gemini__Active"] = active == "Gemini" ? "Y" : "N",
        ["OpenAI__Active"] = active == "OpenAI" ? "Y" : "N"
    };

    /// <summary>
    /// The caller starts and disposes the connection; every hub connection joins as username
    /// tester.
    /// </summary>
    public HubConnection Hub(WebApplicationFactory<Program> app, string path)
    {
        return new HubConnectionBuilder()
            .WithUrl(new Uri(app.Server.BaseAddress, path + "?username=tester"), o =>
            {
                // TestServer has no socket, so every request goes through the handler it creates.
                o.HttpMessageHandlerFactory = _ => app.Server.CreateHandler();
                // Long polling is the one transport that runs only over the HTTP handler given
                // above.
                o.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.LongPolling;
            })
            .Build();
    }

    /// <summary>A multipart form with each file under the same field name.</summary>
    public static MultipartFormDataContent Form(string field, params (string name, string text)[] files)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, text) in files)
        {
            // The same field name is repeated for each file, and the name is used as the file
            // name; no files gives an empty form.
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text)), field, name);
        }
        return form;
    }

    /// <summary>
    /// Opens a new connection for each call and binds parameters by name.
    /// </summary>
    public static async Task<T> Scalar<T>(string sql, params (string name, object value)[] parameters)
    {
        using var connection = new MySqlConnection(ConnectionString);
        await connection.OpenAsync();
        using var command = new MySqlCommand(sql, connection);
        foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
        var result = await command.ExecuteScalarAsync();
        // Null or DBNull becomes default(T), such as 0 for long; anything else goes through
        // Convert.ChangeType, so a numeric column can be read as long.
        return result == null || result is DBNull ? default : (T)Convert.ChangeType(result, typeof(T));
    }

    /// <summary>
    /// Polls every 250 ms until done accepts the value or the time runs out. It returns the last
    /// value either way, so the caller must assert on it; the probe runs at least once.
    /// </summary>
    public static async Task<T> Eventually<T>(Func<Task<T>> probe, Func<T, bool> done, int seconds = 20)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (true)
        {
            var value = await probe();
            if (done(value) || DateTime.UtcNow > until) return value;
            await Task.Delay(250);
        }
    }

    private void WriteSource(string path, string text)
    {
        var full = Path.Combine(Folder, "github", path);
        Directory.CreateDirectory(Path.GetDirectoryName(full)!);
        File.WriteAllText(full, text);
    }

    private static int FreePort()
    {
        // Port 0 lets the operating system choose a free port; the listener is stopped again at
        // once so the port can be given to StandInHost.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// shop-api (APM) and shop-servers (SMS) for the system jobs; the watch projects are each listed
    /// 40 times (5 for watch-learning), so one pass of the anomaly watch brings that many samples,
    /// the 40 spot values of the project in order.
    /// </summary>
    private static JsonObject WhatapData()
    {
        // The first shop-api exception is stamped one minute before fixture start, inside the
        // tests' recent window.
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var projects = new JsonArray
        {
            new JsonObject
            {
                ["projectCode"] = 5001, ["projectName"] = "shop-api", ["productType"] = "APM", ["apiToken"] = "tok-5001",
                ["spot"] = Spot(35, 120),
                ["exceptions"] = new JsonArray(
                    new JsonObject { ["time"] = now - 60_000, ["class"] = "java.lang.NullPointerException", ["msg"] = "user is null", ["service"] = "/api/users", ["count"] = 3 },
                    new JsonObject { ["time"] = 1_600_000_000_000, ["class"] = "java.io.IOException", ["msg"] = "old", ["service"] = "/api/old", ["count"] = 1 })
            },
            new JsonObject
            {
                ["projectCode"] = 3001, ["projectName"] = "shop-servers", ["productType"] = "SMS", ["apiToken"] = "tok-3001",
                ["timezone"] = "Asia/Seoul", ["regionName"] = "Seoul",
                ["servers"] = new JsonArray(
                    new JsonObject
                    {
                        ["oid"] = 11, ["oname"] = "web1", ["isActive"] = true, ["osStatus"] = "ok",
                        ["timeData"] = new JsonArray(
                            new JsonObject { ["cpu_avg"] = 20.4, ["cpu_max"] = 41.2, ["memory_pused"] = 63.0, ["trafficIn"] = 1048576, ["trafficOut"] = 2097152 },
                            new JsonObject { ["cpu_avg"] = 30.6, ["cpu_max"] = 55.0, ["memory_pused"] = 70.0, ["trafficIn"] = 3145728, ["trafficOut"] = 1048576 })
                    },
                    new JsonObject { ["oid"] = 12, ["oname"] = "web2", ["isActive"] = true, ["osStatus"] = "down", ["timeData"] = new JsonArray() })
            }
        };
        AddWatch(projects, 7001, "watch-normal", 40, i => Spot(20, 100));
        // watch-warn stays at 20 CPU except its last sample, index 39, which is 75.
        AddWatch(projects, 7002, "watch-warn", 40, i => Spot(i == 39 ? 75 : 20, 100));
        // watch-critical is at 95 CPU in every sample, while watch-learning has only 5 samples
        // against the others' 40.
        AddWatch(projects, 7003, "watch-critical", 40, i => Spot(95, 100));
        AddWatch(projects, 7004, "watch-learning", 5, i => Spot(20, 100));
        return new JsonObject { ["accountToken"] = "stand-in-account-token", ["projects"] = projects };
    }

    private static void AddWatch(JsonArray projects, int code, string name, int count, Func<int, JsonObject> spot)
    {
        // The sample list is built once and then deep-cloned for each entry, because a JsonNode
        // can have only one parent and adding the same array twice throws.
        var spots = new JsonArray();
        for (int i = 0; i < count; i++) spots.Add(spot(i));
        for (int i = 0; i < count; i++)
        {
            projects.Add(new JsonObject
            {
                ["projectCode"] = code, ["projectName"] = name, ["productType"] = "APM", ["apiToken"] = $"tok-{code}",
                ["spots"] = spots.DeepClone()
            });
        }
    }

    /// <summary>
    /// Values are strings in invariant culture, so 37.5 becomes "37.5" and not "37,5" under a
    /// comma-decimal culture; every other metric is a fixed value.
    /// </summary>
    private static JsonObject Spot(double cpu, double rtime) => new()
    {
        ["cpu"] = cpu.ToString(System.Globalization.CultureInfo.InvariantCulture), ["rtime"] = rtime.ToString(System.Globalization.CultureInfo.InvariantCulture),
        ["tps"] = "12", ["user"] = "7", ["act_agent"] = "2", ["host"] = "2",
        ["threadpool_active"] = "3", ["threadpool_queue"] = "0", ["dbconn_total"] = "10", ["dbconn_act"] = "2", ["dbconn_idle"] = "8"
    };

    public async Task DisposeAsync()
    {
        // The program is disposed first, while the URLs it was given are still listening.
        await App.DisposeAsync();
        await _standIns.StopAsync();
        await _standIns.DisposeAsync();
    }
}

/// <summary>An Ollama provider whose answer is plain text, not JSON.</summary>
public class PlainTextOllama : AIAgentServer.Services.IOllamaService
{
    /// <summary>
    /// Given through StartAsync's services to replace the program's Ollama service; AnalyzeAsync
    /// ignores the prompt and the token and always returns this text.
    /// </summary>
    public const string Answer = "I could not work out an answer in JSON.";
    public Task<string> AnalyzeAsync(string systemPrompt, CancellationToken cancellationToken = default) => Task.FromResult(Answer);
}
