// Host of the stand-ins that replace AIAgentServer's outside parts on this machine: the Whatap open
// API, the Ollama, OpenAI and Gemini APIs, the GitHub contents API and Slack's chat.postMessage on
// one HTTP address, and an SMTP server with STARTTLS and AUTH.
//
// Settings (command line --StandIns:Key=value or environment StandIns__Key):
//   Urls          HTTP address, default http://127.0.0.1:5090
//   WhatapData    JSON data file the Whatap stand-in answers from (read on every request)
//   GitHubRoot    folder served as {owner}/{repo}/{path} by the GitHub stand-in
//   SlackLog      file to which each Slack post is appended as one JSON line
//   SlackToken    bot token Slack accepts
//   SmtpPort      SMTP port, default 2525 (0 leaves SMTP off)
//   SmtpUser, SmtpPassword   the only account SMTP AUTH accepts
//   CertFile, KeyFile        PEM certificate and key offered by STARTTLS
//   MailFolder    folder to which each accepted mail is written as a .eml file
namespace StandIns;

public static class StandInHost
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var settings = builder.Configuration.GetSection("StandIns");
        builder.WebHost.UseUrls(settings["Urls"] ?? "http://127.0.0.1:5090");
        if (int.TryParse(settings["SmtpPort"] ?? "2525", out var smtpPort) && smtpPort > 0)
        {
            builder.Services.AddHostedService(_ => new SmtpStandIn(settings, smtpPort));
        }

        var app = builder.Build();
        WhatapStandIn.Map(app, settings);
        LlmStandIn.Map(app);
        GitHubStandIn.Map(app, settings);
        SlackStandIn.Map(app, settings);
        return app;
    }
}
