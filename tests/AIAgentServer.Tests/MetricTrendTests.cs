/*
 * Covers the metric trend analyzer. CSV uploads named by project code and metric are summarized,
 * sent to the configured model, stored per day in APIRUN_METRIC_TREND, and read back through the
 * list, read and delete routes. Other tests call MetricSummarizer, FileService and
 * MetricFileNameParser directly on files written to the environment's folder. The generated CSVs
 * are hourly series: their slope sets the trend the analysis must report, and their gaps exercise
 * blank-cell handling.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using AIAgentServer.Helpers.MetricTrend;
using AIAgentServer.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AIAgentServer.Tests;

[Collection("app")]
public class MetricTrendTests
{
    private const string Route = "/api/v1/metric-trend-analyzer";
    private readonly TestEnvironment _env;

    public MetricTrendTests(TestEnvironment env) => _env = env;

    /// <summary>An hourly series rising from start by step per hour, with web2 blank every 7th hour.</summary>
    private static string Csv(double start, double step)
    {
        var csv = new StringBuilder("time,web1,web2\n");
        for (int i = 0; i < 72; i++)
        {
            // web2 gets an empty cell every seventh hour (i = 0, 7, 14, ...) and otherwise runs 5
            // above web1. Invariant culture keeps the decimal point a dot on any machine locale.
            var web2 = i % 7 == 0 ? "" : (start + 5 + i * step).ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            // 72 rows span three days: i / 24 gives the day offset and i % 24 the hour. For
            // example, i = 30 gives day 02 at 06:00.
            csv.Append($"2026-11-{1 + i / 24:00} {i % 24:00}:00,{(start + i * step).ToString("F1", System.Globalization.CultureInfo.InvariantCulture)},{web2}\n");
        }
        return csv.ToString();
    }

    private static MultipartFormDataContent Upload(params (string name, string text)[] files) => TestEnvironment.Form("formFiles", files);

    /// <summary>
    /// Project 5001 gets a rising CPU (+0.5 per hour) and a falling inbound network (-2 per hour).
    /// Project 3001 gets a flat CPU, so one analysis covers two projects.
    /// </summary>
    private static MultipartFormDataContent TwoProjects() => Upload(
        ("5001_CPU.csv", Csv(10, 0.5)), ("5001_NETWORK-IN.csv", Csv(500, -2)), ("3001_CPU.csv", Csv(40, 0)));

    [Fact]
    public async Task Analysis_OfTwoProjects_IsStoredListedReadAndDeleted()
    {
        // Other tests keep their analyses of today under other project names; the listing counts them all.
        await TestEnvironment.Scalar<long>("DELETE FROM APIRUN_METRIC_TREND");
        var client = _env.App.CreateClient();
        var response = await client.PostAsync($"{Route}/metric-trend?projectName=metrictrend", TwoProjects());
        var result = await response.Content.ReadFromJsonAsync<JsonObject>();
        // The analysis id is today's date as yyyy-MM-dd, which the list must return and the read
        // and delete routes use.
        var id = DateTime.Now.ToString("yyyy-MM-dd");
        // The read and delete routes select by these names, not by the codes 5001 and 3001 used in
        // the file names.
        const string names = "shop-api,shop-servers";

        var list = await client.GetFromJsonAsync<JsonObject>($"{Route}?projectName=metrictrend");
        var read = await client.GetFromJsonAsync<JsonObject>($"{Route}/{id}?projectName=metrictrend&whatApProjectName={names}");
        var deleted = await client.DeleteAsync($"{Route}/{id}?projectName=metrictrend&whatApProjectName={names}");
        var afterDelete = await client.GetAsync($"{Route}/{id}?projectName=metrictrend&whatApProjectName={names}");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var projects = result["project_analysis"].AsArray();
        // OrderDescending puts "5001" before "3001", so the check doesn't depend on the order of
        // projects in the answer.
        Assert.Equal(new[] { "5001", "3001" }, projects.Select(p => (string)p["project_name"]).OrderDescending());
        var shop = projects.Single(p => (string)p["project_name"] == "5001")["metrics"];
        // The trend values are the Korean labels returned for the rising CPU and the falling
        // inbound network. The metric key is NETWORK-IN lower-cased with its hyphen dropped.
        Assert.Equal("상승", (string)shop["cpu"]["trend"]);
        Assert.Equal("하락", (string)shop["networkin"]["trend"]);
        Assert.Contains("5001", (string)result["overall_summary"]["common_trends"]);
        Assert.Contains("3001", (string)result["overall_summary"]["common_trends"]);
        // The table was emptied first, and the two projects of the day are listed as a single
        // record.
        Assert.Equal(1, (int)list["totalRecords"]);
        Assert.Equal(id, (string)list["data"][0]["id"]);
        Assert.Equal(2, read["project_analysis"].AsArray().Count);
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, afterDelete.StatusCode);
        Assert.Equal("healthy", (string)(await client.GetFromJsonAsync<JsonObject>($"{Route}/health"))["status"]);
    }

    [Theory]
    [InlineData("Gemini")]
    [InlineData("OpenAI")]
    public async Task Analysis_WithEachOtherProvider_NamesBothProjects(string provider)
    {
        await using var app = await _env.StartAsync(TestEnvironment.Provider(provider));
        var client = app.CreateClient();
        var response = await client.PostAsync($"{Route}/metric-trend?projectName=metrictrend", TwoProjects());
        var result = await response.Content.ReadFromJsonAsync<JsonObject>();

        Assert.Equal(2, result["project_analysis"].AsArray().Count);
        Assert.Contains("5001", (string)result["overall_summary"]["common_trends"]);
    }

    [Fact]
    public async Task Batch_AnalysesTheCsvFilesAlreadyInTheFolder()
    {
        var client = _env.App.CreateClient();
        // The upload leaves 5001_CPU.csv in the upload folder. The batch route, called with no
        // body, analyses what is already there.
        await client.PostAsync($"{Route}/metric-trend?projectName=metrictrend", Upload(("5001_CPU.csv", Csv(10, 1))));

        var result = await (await client.PostAsync($"{Route}/metric-trend-batch?projectName=metrictrend", null)).Content.ReadFromJsonAsync<JsonObject>();

        Assert.Equal("5001", (string)result["project_analysis"][0]["project_name"]);
    }

    [Fact]
    public async Task Upload_OfAnEmptyFile_FindsNoMetricFiles()
    {
        // An empty file yields no metric files and a 500. The escaped Korean message is unescaped
        // before matching.
        var response = await _env.App.CreateClient().PostAsync($"{Route}/metric-trend?projectName=metrictrend", Upload(("5001_CPU.csv", "")));

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("메트릭 파일이 없습니다.", System.Text.RegularExpressions.Regex.Unescape(await response.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task Analysis_WhenTheAnswerIsNotJson_IsStoredRawAndFails()
    {
        // With the replaced model service the answer is not JSON. The route fails with 500, but
        // the newest row still holds the raw answer, base64-encoded.
        await using var app = await _env.StartAsync(services: s => s.AddScoped<IOllamaService, PlainTextOllama>());
        var response = await app.CreateClient().PostAsync($"{Route}/metric-trend?projectName=metrictrend", Upload(("5001_CPU.csv", Csv(10, 0))));

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        var stored = await TestEnvironment.Scalar<string>("SELECT RESULT FROM APIRUN_METRIC_TREND ORDER BY ID DESC LIMIT 1");
        Assert.Equal(PlainTextOllama.Answer, Encoding.UTF8.GetString(Convert.FromBase64String(stored)));
    }

    [Fact]
    public void Summarizer_SkipsBlankCellsAndAnAllBlankServerColumn()
    {
        var path = Path.Combine(_env.Folder, "5001_HEAP.csv");
        // web1 holds 10, 20, blank, 30 and web2 holds blank, 40, 50, 60. web3 is blank in every
        // row and gets no entry.
        File.WriteAllText(path, "time,web1,web2,web3\n" +
            "2026-11-01 00:00,10,,\n2026-11-01 01:00,20,40,\n2026-11-01 02:00,,50,\n2026-11-01 03:00,30,60,\n");

        var summary = new MetricSummarizer().SummarizeCsvForAnalysis(path);

        Assert.Equal(new[] { "web1", "web2" }, summary.ServerMetrics.Keys.Order());
        // The kept columns web1 and web2 have 2 blank cells out of 8, which gives 25%.
        Assert.Equal("25%", summary.Overview.MissingRate);
        // web1's mean skips its blank: (10 + 20 + 30) / 3 = 20.
        Assert.Equal(20, summary.ServerMetrics["web1"].Mean);
        // Each sampled point is the mean of the non-blank cells in its row, for example (20 + 40)
        // / 2 = 30 and (30 + 60) / 2 = 45.
        Assert.Equal(new double[] { 10, 30, 50, 45 }, summary.Overview.SampledSeries);
    }

    /// <summary>The anomaly timestamps of a one-column series, with a row holding no value after index blankAfter.</summary>
    private string[] Anomalies(string name, IEnumerable<int> values, int blankAfter = -1)
    {
        var path = Path.Combine(_env.Folder, name);
        var csv = new StringBuilder("time,disk\n");
        foreach (var (value, i) in values.Select((v, i) => (v, i)))
        {
            // Timestamps run t000, t001, and so on, so text order matches row order; the ordinal
            // comparison below relies on this.
            csv.Append($"t{i:000},{value}\n");
            // The extra row has a time but no value, to show that a blank row doesn't shift the
            // reported timestamps.
            if (i == blankAfter) csv.Append($"t{i:000}x,\n");
        }
        File.WriteAllText(path, csv.ToString());
        return new MetricSummarizer().SummarizeCsvForAnalysis(path).Overview.AnomalyTimestamps;
    }

    [Fact]
    public void Summarizer_FindsTheAnomalyTimestampsOfASustainedStep_NotOfOrdinaryNoise()
    {
        // 100 points: 20 for indices 0 to 79, then 80 from index 80 to the end, so the step is
        // sustained.
        var step = Enumerable.Range(0, 100).Select(i => i < 80 ? 20 : 80).ToArray();

        var anomalies = Anomalies("5001_DISK.csv", step);
        var afterABlankRow = Anomalies("5002_DISK.csv", step, blankAfter: 10);
        // Sixty points alternating three 45s and three 55s, which must produce no anomaly.
        var noise = Anomalies("5003_DISK.csv", Enumerable.Range(0, 60).Select(i => i % 6 < 3 ? 45 : 55));

        // The first anomaly reported is t091, eleven points after the step. No reported timestamp
        // comes before t080.
        Assert.Equal("t091", anomalies.First());
        Assert.All(anomalies, t => Assert.True(string.CompareOrdinal(t, "t080") >= 0, t));
        Assert.Equal(anomalies, afterABlankRow);
        Assert.Empty(noise);
    }

    [Fact]
    public async Task Analysis_OfAProjectCodeMissingFromTheWhatapList_IsStoredUnderItsCode()
    {
        var client = _env.App.CreateClient();
        // Code 9999 has no WhatAp project name, so its row is stored with PJT_NAME '9999'. The
        // delete then removes it by that code.
        var response = await client.PostAsync($"{Route}/metric-trend?projectName=metrictrend", Upload(("9999_CPU.csv", Csv(10, 0))));
        var stored = await TestEnvironment.Scalar<long>("SELECT COUNT(*) FROM APIRUN_METRIC_TREND WHERE PJT_NAME = '9999'");
        await client.DeleteAsync($"{Route}/{DateTime.Now:yyyy-MM-dd}?projectName=metrictrend&whatApProjectName=9999");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal(1, stored);
    }

    [Fact]
    public async Task UploadFolder_MustBeAFolderUnderTheContentRoot()
    {
        // A separate content root holding appsettings.json, which a save must leave in place.
        var root = Directory.CreateDirectory(Path.Combine(_env.Folder, "content-root")).FullName;
        File.WriteAllText(Path.Combine(root, "appsettings.json"), "{}");
        var files = new List<IFormFile> { new FormFile(new MemoryStream(new byte[] { 1 }), 0, 1, "formFiles", "5001_CPU.csv") };
        var service = new FileService(NullLogger<FileService>.Instance, new ContentRoot(root), null);

        // An empty folder name and "." would both name the content root itself, and both throw
        // ArgumentException. "metric-trend" is a subfolder and is accepted.
        await Assert.ThrowsAsync<ArgumentException>(() => service.SaveFileListAsync(files, ""));
        await Assert.ThrowsAsync<ArgumentException>(() => service.SaveFileListAsync(files, "."));
        Assert.True(await service.SaveFileListAsync(files, "metric-trend"));
        Assert.True(File.Exists(Path.Combine(root, "appsettings.json")));
        Assert.True(File.Exists(Path.Combine(root, "metric-trend", "5001_CPU.csv")));
    }

    /// <summary>
    /// Minimal IWebHostEnvironment in which only ContentRootPath is given a value.
    /// </summary>
    private sealed class ContentRoot(string path) : IWebHostEnvironment
    {
        public string ContentRootPath { get; set; } = path;
        public string WebRootPath { get; set; }
        public IFileProvider WebRootFileProvider { get; set; }
        public IFileProvider ContentRootFileProvider { get; set; }
        public string ApplicationName { get; set; }
        public string EnvironmentName { get; set; }
    }

    [Fact]
    public void FileNameParser_TakesTheProjectCodeAndMetric()
    {
        // The project code is the part before the underscore, and the metric is the rest
        // upper-cased without the directory or .csv. A name like cpu.csv, with no underscore,
        // throws FormatException.
        Assert.Equal(("5001", "NETWORK-IN"), MetricFileNameParser.Parse("/data/5001_network-in.csv"));
        Assert.Throws<FormatException>(() => MetricFileNameParser.Parse("cpu.csv"));
    }
}
