/*
 * Drives the exception analyzer over HTTP and also checks its parts directly. A posted exception
 * becomes an analysis summary plus a stored guide, which can be listed, counted, read by id and
 * deleted. The provider tests start separate app instances with other configuration or a replaced
 * IOllamaService and check the same summary path. Guides live in the shared metrictrend schema, so
 * each test marks its exceptions with a distinct message or type and finds them by it. The last
 * two tests call GitCodeRetrievalService and StackTraceParserService without HTTP.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AIAgentServer.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AIAgentServer.Tests;

[Collection("app")]
public class ExceptionAnalyzerTests
{
    private const string Route = "/api/v1/exception-analyzer";
    private readonly TestEnvironment _env;

    public ExceptionAnalyzerTests(TestEnvironment env) => _env = env;

    private static string JavaTrace(string message) =>
        "java.lang.NullPointerException: " + message + "\n" +
        "\tat com.shop.user.UserService.findName(UserService.java:8)\n" +
        "\tat org.springframework.web.servlet.FrameworkServlet.service(FrameworkServlet.java:897)\n" +
        "\tat java.base/java.lang.Thread.run(Thread.java:833)";

    /// <summary>
    /// The .NET trace surrounds one Billing frame, the only one with a file path and a line (7),
    /// with System.Linq and ASP.NET Core frames. Only the Billing frame is expected in the key call
    /// path.
    /// </summary>
    private static string DotNetTrace(string message) =>
        "System.InvalidOperationException: " + message + "\n" +
        "   at System.Linq.ThrowHelper.ThrowNoElementsException()\n" +
        "   at Billing.Services.InvoiceService.Total(Invoice invoice) in /src/Billing/Services/InvoiceService.cs:line 7\n" +
        "   at Microsoft.AspNetCore.Mvc.Infrastructure.ActionMethodExecutor.Execute()";

    private static object JavaException(string message) => new
    {
        exceptionType = "java.lang.NullPointerException",
        exceptionMessage = message,
        stackTrace = JavaTrace(message)
    };

    private static object DotNetException(string message) => new
    {
        exceptionType = "System.InvalidOperationException",
        exceptionMessage = message,
        stackTrace = DotNetTrace(message)
    };

    /// <summary>
    /// Posts to the analyze route for the metrictrend project and fails the test unless the answer
    /// is 200, before the body is parsed.
    /// </summary>
    private static async Task<JsonObject> Analyze(HttpClient client, object request)
    {
        var response = await client.PostAsJsonAsync($"{Route}/analyze?projectName=metrictrend", request);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonObject>();
    }

    private static async Task<JsonObject> Guide(HttpClient client, string message)
    {
        // pageSize=100 fetches one large page. Single then fails if the message is missing from
        // that page or occurs more than once.
        var list = await client.GetFromJsonAsync<JsonObject>($"{Route}/guides?projectName=metrictrend&pageSize=100");
        return list["data"].AsArray().Select(g => g.AsObject()).Single(g => (string)g["exceptionMessage"] == message);
    }

    [Fact]
    public async Task Analyze_StoresAGuideWithTheSourceCode_ThatIsListedCountedReadAndDeleted()
    {
        var client = _env.App.CreateClient();
        // A six-character random suffix keeps this guide apart from guides left in the shared
        // table by earlier runs.
        var message = "user is null " + Guid.NewGuid().ToString("N")[..6];

        var result = await Analyze(client, JavaException(message));
        var guide = await Guide(client, message);
        var statistics = await client.GetFromJsonAsync<JsonObject>($"{Route}/statistics?projectName=metrictrend");
        var byId = await client.GetFromJsonAsync<JsonObject>($"{Route}/guides/{guide["id"]}?projectName=metrictrend");
        var deleted = await client.DeleteAsync($"{Route}/guides/{guide["id"]}?projectName=metrictrend");
        // After the delete, reading the same id must answer 404.
        var afterDelete = await client.GetAsync($"{Route}/guides/{guide["id"]}?projectName=metrictrend");

        Assert.Contains("java.lang.NullPointerException", (string)result["summary"]);
        Assert.Contains(message, (string)result["summary"]);
        Assert.Equal("user-service", (string)guide["serviceName"]);
        // The stored file name is the frame's class with dots turned into slashes:
        // com.shop.user.UserService becomes com/shop/user/UserService.java. The stored source
        // contains that class's return statement.
        Assert.Contains("return user.getName();", (string)guide["sourceCode"]);
        Assert.Equal("com/shop/user/UserService.java", (string)guide["fileName"]);
        Assert.True((int)statistics["totalExceptions"] >= 1);
        Assert.Contains(statistics["topExceptions"].AsArray(), t => (string)t["exceptionType"] == "java.lang.NullPointerException");
        Assert.Equal((string)result["summary"], (string)byId["exceptionAnalysisResult"]["summary"]);
        Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, afterDelete.StatusCode);
    }

    [Theory]
    [InlineData("Gemini")]
    [InlineData("OpenAI")]
    public async Task Analyze_WithEachOtherProvider_NamesTheException(string provider)
    {
        // Each provider gets its own app instance, disposed at the end of the test, so the shared
        // app keeps its own provider setting.
        await using var app = await _env.StartAsync(TestEnvironment.Provider(provider));
        var client = app.CreateClient();
        var message = $"no invoice lines {provider}";

        var result = await Analyze(client, DotNetException(message));
        var guide = await Guide(client, message);

        Assert.Contains("System.InvalidOperationException", (string)result["summary"]);
        Assert.Contains(message, (string)result["summary"]);
        Assert.Contains("invoice.Lines.Sum", (string)guide["sourceCode"]);
        Assert.Equal("invoice-service", (string)guide["serviceName"]);
    }

    [Fact]
    public async Task Analyze_WithNoneOrTwoProvidersOn_GivesNoAnalysis()
    {
        // With no provider switched on, or with two on at once, the analyze call still succeeds
        // but returns an empty body.
        await using var none = await _env.StartAsync(TestEnvironment.Provider("none"));
        await using var two = await _env.StartAsync(new Dictionary<string, string> { ["Ollama__Active"] = "Y", ["Gemini__Active"] = "Y", ["OpenAI__Active"] = "N" });

        foreach (var app in new[] { none, two })
        {
            var response = await app.CreateClient().PostAsJsonAsync($"{Route}/analyze?projectName=metrictrend", JavaException("switch"));
            Assert.True(response.IsSuccessStatusCode);
            Assert.Equal("", await response.Content.ReadAsStringAsync());
        }
    }

    [Fact]
    public async Task Analyze_WhenTheAnswerIsNotJson_KeepsItAsTheRootCause()
    {
        // The registered IOllamaService is replaced by PlainTextOllama, whose answer is not JSON.
        // The summary becomes the Korean parse-failure text, and rootCause holds
        // PlainTextOllama.Answer unchanged.
        await using var app = await _env.StartAsync(services: s => s.AddScoped<IOllamaService, PlainTextOllama>());
        var result = await Analyze(app.CreateClient(), JavaException("plain answer"));

        Assert.Equal("AI 분석 파싱 실패. 원본 응답을 확인하세요.", (string)result["summary"]);
        Assert.Equal(PlainTextOllama.Answer, (string)result["rootCause"]);
    }

    [Fact]
    public async Task Analyze_WithoutProjectName_AnswersBadRequest()
    {
        var response = await _env.App.CreateClient().PostAsJsonAsync($"{Route}/analyze?projectName=", JavaException("x"));
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("프로젝트 정보를", System.Text.RegularExpressions.Regex.Unescape(await response.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task Guides_AreFilteredPagedAndDeletedByTypeServiceAndAge()
    {
        var client = _env.App.CreateClient();
        // A fresh exception type per run makes the type filter see exactly the three guides
        // created here.
        var type = "Test" + Guid.NewGuid().ToString("N")[..8] + "Exception";
        for (int i = 0; i < 3; i++)
        {
            // No stack trace is sent. Two guides get paging-service and the third gets
            // other-service.
            await Analyze(client, new { exceptionType = type, exceptionMessage = $"m{i}", serviceName = i < 2 ? "paging-service" : "other-service" });
        }

        var page1 = await client.GetFromJsonAsync<JsonObject>($"{Route}/guides?projectName=metrictrend&exceptionType={type}&pageNumber=1&pageSize=2");
        var page2 = await client.GetFromJsonAsync<JsonObject>($"{Route}/guides?projectName=metrictrend&exceptionType={type}&pageNumber=2&pageSize=2");
        var page3 = await client.GetFromJsonAsync<JsonObject>($"{Route}/guides?projectName=metrictrend&exceptionType={type}&pageNumber=3&pageSize=2");
        Assert.Equal(2, page1["data"].AsArray().Count);
        // Three records at pageSize 2 give ceil(3 / 2) = 2 pages: page 1 holds two, page 2 holds
        // one, and page 3 is empty.
        Assert.Equal((3, 2), ((int)page1["totalRecords"], (int)page1["totalPages"]));
        Assert.Single(page2["data"].AsArray());
        Assert.Empty(page3["data"].AsArray());

        // The service delete removes the other-service guide and the type delete removes the
        // remaining two. Repeating the type delete then finds nothing and answers 404.
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"{Route}/guides/service/other-service?projectName=metrictrend")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"{Route}/guides/type/{type}?projectName=metrictrend")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"{Route}/guides/type/{type}?projectName=metrictrend")).StatusCode);

        // Ages every NullPointerException guide by 40 days, so a 30-day cleanup must remove all of
        // them. A cleanup of 0 days is refused with 400.
        await TestEnvironment.Scalar<long>("UPDATE exception_guides SET created_at = NOW() - INTERVAL 40 DAY WHERE exception_type = 'java.lang.NullPointerException'");
        var cleanup = await client.DeleteAsync($"{Route}/guides/cleanup/30?projectName=metrictrend");
        var tooSoon = await client.DeleteAsync($"{Route}/guides/cleanup/0?projectName=metrictrend");
        Assert.Equal(HttpStatusCode.OK, cleanup.StatusCode);
        Assert.Equal(0, await TestEnvironment.Scalar<long>("SELECT COUNT(*) FROM exception_guides WHERE exception_type = 'java.lang.NullPointerException'"));
        Assert.Equal(HttpStatusCode.BadRequest, tooSoon.StatusCode);
    }

    [Fact]
    public async Task CodeBlock_OfAFramesLastLine_EndsThere()
    {
        using var scope = _env.App.Services.CreateScope();
        var git = scope.ServiceProvider.GetRequiredService<GitCodeRetrievalService>();

        var block = await git.GetCodeBlockAsync("aiagent", "sample-app", "com/shop/user/UserService.java", 10, 2);

        Assert.Equal((8, 10, 10), (block.StartLine, block.EndLine, block.TargetLine));
        Assert.EndsWith("}", block.Code);
    }

    [Fact]
    public void StackTraceParser_KeepsTheApplicationFramesOfDotNetAndJavaTraces()
    {
        var parser = new StackTraceParserService();
        var dotNet = parser.ParseStackTrace(DotNetTrace("empty"));
        var java = parser.ParseStackTrace(JavaTrace("null"));

        // Only the Billing frame is kept and it is also the exception origin. The optimized trace
        // is two lines long and starts with the exception header.
        var frame = Assert.Single(dotNet.KeyCallPath);
        Assert.Equal(("Billing.Services.InvoiceService", "Total", "/src/Billing/Services/InvoiceService.cs", 7, "csharp"),
            (frame.ClassName, frame.MethodName, frame.FilePath, frame.LineNumber, frame.Language));
        Assert.Same(frame, dotNet.ExceptionOrigin);
        Assert.Equal(2, dotNet.OptimizedTrace.Split('\n').Length);
        Assert.StartsWith("System.InvalidOperationException: empty", dotNet.OptimizedTrace);

        // For Java the file path is built from the package and class name, and the language is
        // reported as java.
        var javaFrame = Assert.Single(java.KeyCallPath);
        Assert.Equal(("com.shop.user.UserService", "findName", "com/shop/user/UserService.java", 8, "java"),
            (javaFrame.ClassName, javaFrame.MethodName, javaFrame.FilePath, javaFrame.LineNumber, javaFrame.Language));
    }
}
