/*
 * Builds and runs the web host: binds settings sections, registers controllers with API
 * versioning, Swagger, SignalR, HTTP clients, the LLM and Qdrant clients and the app's services,
 * creates the metrictrend tables on first start, then adds exception handling, controllers and
 * three SignalR hubs.
 */
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Exceptions;
using AIAgentServer.Helpers.Integration;
using AIAgentServer.Repositories;
using AIAgentServer.Services;
using Asp.Versioning;
using Mscc.GenerativeAI.Web;
using NLog.Web;
using OllamaSharp;
using Qdrant.Client;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, WebRootPath = "wwwroot" });
var configuration = builder.Configuration;

// Drops the default logging providers so NLog, added by UseNLog, is the only one.
builder.Logging.ClearProviders();
builder.Host.UseNLog();

builder.Services.Configure<AppSettings>(configuration.GetSection("AppSettings"));
builder.Services.Configure<ConnectionSettings>(configuration.GetSection("ConnectionSettings"));
builder.Services.Configure<GeminiSettings>(configuration.GetSection("Gemini"));
builder.Services.Configure<OllamaSettings>(configuration.GetSection("Ollama"));
builder.Services.Configure<QdrantSettings>(configuration.GetSection("Qdrant"));

builder.Services.AddControllers();
builder.Services.AddApiVersioning(options =>
{
    options.DefaultApiVersion = new ApiVersion(1, 0);
    // Requests naming no version are served as 1.0, and responses report the supported versions.
    options.AssumeDefaultVersionWhenUnspecified = true;
    options.ReportApiVersions = true;
}).AddMvc().AddApiExplorer(options =>
{
    // 'v'VVV names explorer groups such as v1, and the version is put into route templates in
    // place of its parameter.
    options.GroupNameFormat = "'v'VVV";
    options.SubstituteApiVersionInUrl = true;
});
builder.Services.AddEndpointsApiExplorer();
builder.Services.AddSwaggerGen(options =>
{
    options.SwaggerDoc("v1", new() { Title = "AIAgentServer", Version = "v1" });
    options.EnableAnnotations();
});
builder.Services.AddSignalR();
builder.Services.AddMemoryCache();
builder.Services.AddHttpContextAccessor();
builder.Services.AddHttpClient("MyApiClient");
builder.Services.AddHttpClient<GitCodeRetrievalService>();

// LLM clients: Gemini through the generative model service, Ollama, and Qdrant (constructed only).
var ollamaSettings = configuration.GetSection("Ollama").Get<OllamaSettings>();
// Read straight from configuration because these singletons are built before the container exists;
// a missing Ollama section or Url stops startup here.
builder.Services.AddSingleton(new OllamaApiClient(new Uri(ollamaSettings.Url), ollamaSettings.ChatModel));
builder.Services.AddSingleton<IGenerativeModelService>(new GenerativeModelService(
    configuration["Gemini:Endpoint"], configuration["Gemini:ApiKey"], configuration["Gemini:ModelId"]));
var qdrantUri = new Uri(configuration["Qdrant:Url"]);
// Only host, port, scheme and key come from Qdrant:Url; a Url without a port gets 80 or 443 from
// its scheme.
builder.Services.AddSingleton(new QdrantClient(qdrantUri.Host, qdrantUri.Port, qdrantUri.Scheme == "https", configuration["Qdrant:ApiKey"]));

// Singletons live for the whole app; UriService still sees each request through
// IHttpContextAccessor.
builder.Services.AddSingleton<IUserOption, UserOption>();
builder.Services.AddSingleton<IUriService, UriService>();
builder.Services.AddSingleton<IWhatapClient, WhatapClient>();
builder.Services.AddScoped<IMySqldbConnect, MySqldbConnect>();
builder.Services.AddScoped<ISystemRepository, SystemRepository>();
builder.Services.AddScoped<ISystemService, SystemService>();
builder.Services.AddScoped<ITokenService, TokenService>();
builder.Services.AddScoped<IFileService, FileService>();
builder.Services.AddScoped<IEmailService, EmailService>();
builder.Services.AddScoped<IGeminiService, GeminiService>();
builder.Services.AddScoped<IOllamaService, OllamaService>();
builder.Services.AddScoped<IOpenAIService, OpenAIService>();
builder.Services.AddScoped<IMetricTrendAnalyzerRepository, MetricTrendAnalyzerRepository>();
builder.Services.AddScoped<IMetricTrendAnalyzerService, MetricTrendAnalyzerService>();
builder.Services.AddScoped<StackTraceParserService>();
builder.Services.AddScoped<ServiceNameExtractor>();
builder.Services.AddScoped<MySQLSearchService>();
builder.Services.AddScoped<ExceptionAnalyzerService>();
// Hosted services start when app.Run starts the host.
builder.Services.AddHostedService<DataPreloadService>();
builder.Services.AddHostedService<AnomalyPredictionService>();

// Dapper maps snake_case columns such as exception_type onto ExceptionType.
Dapper.DefaultTypeMap.MatchNamesWithUnderscores = true;

var app = builder.Build();

// A fresh metrictrend schema gets its tables; one that has tables is left alone.
using (var scope = app.Services.CreateScope())
{
    // A scope is created because IMySqldbConnect is scoped; resolving it from the root provider
    // fails when scope validation is on.
    var db = scope.ServiceProvider.GetRequiredService<IMySqldbConnect>();
    db.ProjectName = "metrictrend";
    // Runs before the app serves anything; a failing database call here ends startup.
    if (await db.Count("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()") == 0)
    {
        await db.CreateTable("metrictrend");
    }
}

// The logger handed to the exception handler is configured from nlog.config.
app.ConfigureExceptionHandler(NLogBuilder.ConfigureNLog("nlog.config").GetCurrentClassLogger());
app.ConfigureCustomExceptionMiddleware();
app.UseSwagger();
app.UseSwaggerUI();
app.MapControllers();
// These paths are the URLs SignalR clients connect to, so renaming one breaks those clients.
app.MapHub<ServerSummaryChartHub>("/hubs/server-summary");
app.MapHub<AnormalyDetectionConsoleHub>("/hubs/anomaly-detection");
app.MapHub<NotificationHub>("/hubs/notification");

app.Run();
