// Stand-in for Slack's chat.postMessage: with the configured bot token (StandIns:SlackToken) it
// records each post as one JSON line in StandIns:SlackLog and answers as Slack does.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIns;

public static class SlackStandIn
{
    private static readonly object FileLock = new();

    public static void Map(WebApplication app, IConfiguration settings)
    {
        app.MapPost("/api/chat.postMessage", async (HttpRequest request) =>
        {
            if (request.Headers.Authorization.ToString() != "Bearer " + (settings["SlackToken"] ?? "stand-in-token"))
            {
                return Results.Json(new { ok = false, error = "invalid_auth" });
            }
            // Any channel is accepted, unlike Slack, which rejects a channel it does not know.
            var body = await JsonNode.ParseAsync(request.Body) as JsonObject ?? new JsonObject();
            var ts = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
            var record = new JsonObject { ["channel"] = (string?)body["channel"], ["text"] = (string?)body["text"], ["ts"] = ts.ToString("F6") };
            var log = settings["SlackLog"];
            if (!string.IsNullOrEmpty(log))
            {
                lock (FileLock) File.AppendAllText(log, record.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }) + "\n");
            }
            return Results.Json(new { ok = true, channel = (string?)body["channel"], ts = ts.ToString("F6"), message = new { text = (string?)body["text"] } });
        });
    }
}
