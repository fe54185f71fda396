// Stand-in for the Whatap open API: answers the endpoints AIAgentServer calls from a JSON data file
// (setting StandIns:WhatapData), read again on every request so a run or test can rewrite it.
//
// Data file: { "accountToken": "...", "projects": [ { "projectCode": 5001, "projectName": "...",
//   "productType": "APM" | "SMS", "apiToken": "...", "spot": {...} or "spots": [{...}, ...],
//   "exceptions": [ { "time": <ms>, "class": "...", "msg": "...", ... } ],
//   "timezone": "...", "regionName": "...",
//   "servers": [ { "oid": 1, "isActive": true, "osStatus": "ok", "timeData": [ { "time": <ms>, "cpu_avg": 1, ... } ] } ] } ] }
// A project listed several times appears several times in the project list. "spots" are answered
// one after another, one a request, starting again after the last.
// Project calls need x-whatap-token and x-whatap-pcode of one project; the project list needs the
// account token. Anything else is answered 401.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace StandIns;

public static class WhatapStandIn
{
    private static readonly ConcurrentDictionary<string, int> SpotTurns = new();

    public static void Map(WebApplication app, IConfiguration settings)
    {
        app.MapGet("/open/api/json/projects", (HttpRequest request) =>
        {
            var data = Load(settings);
            if (request.Headers["x-whatap-token"] != (string?)data["accountToken"]) return Unauthorized();
            var list = new JsonArray();
            foreach (var project in Projects(data))
            {
                list.Add(new JsonObject
                {
                    ["projectCode"] = (int?)project["projectCode"],
                    ["projectName"] = (string?)project["projectName"],
                    ["productType"] = (string?)project["productType"],
                    ["apiToken"] = (string?)project["apiToken"]
                });
            }
            return Results.Json(new JsonObject { ["data"] = list });
        });

        app.MapGet("/open/api/json/spot", (HttpRequest request) =>
        {
            var project = FindProject(settings, request);
            if (project == null) return Unauthorized();
            var code = project["projectCode"]!.ToString();
            if (project["spots"] is JsonArray spots && spots.Count > 0)
            {
                var turn = SpotTurns.AddOrUpdate(code, 0, (_, n) => n + 1);
                return Results.Json(Spot(spots[turn % spots.Count], project));
            }
            return Results.Json(Spot(project["spot"], project));
        });

        app.MapGet("/open/api/json/exception/{stime:long}/{etime:long}", (HttpRequest request, long stime, long etime) =>
        {
            var project = FindProject(settings, request);
            if (project == null) return Unauthorized();
            var records = new JsonArray();
            foreach (var record in (project["exceptions"] as JsonArray ?? new JsonArray()))
            {
                var time = (long?)record?["time"] ?? 0;
                if (time >= stime && time <= etime) records.Add(record!.DeepClone());
            }
            return Results.Json(new JsonObject { ["total"] = records.Count, ["retrievedTotal"] = records.Count, ["records"] = records });
        });

        app.MapGet("/open/json/sm_servers", (HttpRequest request) =>
        {
            var project = FindProject(settings, request);
            if (project == null) return Unauthorized();
            var values = new JsonArray();
            foreach (var server in (project["servers"] as JsonArray ?? new JsonArray()))
            {
                var copy = server!.DeepClone().AsObject();
                copy.Remove("timeData");
                values.Add(copy);
            }
            return Results.Json(new JsonObject
            {
                ["pcode"] = (int?)project["projectCode"],
                ["pname"] = (string?)project["projectName"],
                ["timezone"] = project["timezone"]?.DeepClone(),
                ["regionName"] = (string?)project["regionName"],
                ["values"] = values
            });
        });

        app.MapGet("/open/json/stat/sm_stat", (HttpRequest request, long stime, long etime, int oid) =>
        {
            var project = FindProject(settings, request);
            if (project == null) return Unauthorized();
            var servers = new JsonArray();
            foreach (var server in (project["servers"] as JsonArray ?? new JsonArray()))
            {
                if ((int?)server?["oid"] != oid) continue;
                // Rows without a time belong to whatever range is asked for.
                var rows = new JsonArray();
                foreach (var row in (server!["timeData"] as JsonArray ?? new JsonArray()))
                {
                    var time = (long?)row?["time"] ?? etime;
                    if (time >= stime && time <= etime) rows.Add(row!.DeepClone());
                }
                servers.Add(new JsonObject { ["oid"] = oid, ["timeData"] = rows });
            }
            return Results.Json(new JsonObject { ["pcode"] = (int?)project["projectCode"], ["servers"] = servers });
        });
    }

    private static JsonNode Spot(JsonNode? spot, JsonNode project)
    {
        var answer = spot?.DeepClone().AsObject() ?? new JsonObject();
        answer["pcode"] = (int?)project["projectCode"];
        return answer;
    }

    private static IResult Unauthorized() => Results.Json(new { code = 401, msg = "invalid token or project code" }, statusCode: 401);

    private static JsonNode? FindProject(IConfiguration settings, HttpRequest request)
    {
        string? token = request.Headers["x-whatap-token"];
        string? code = request.Headers["x-whatap-pcode"];
        return Projects(Load(settings)).FirstOrDefault(p =>
            (string?)p["apiToken"] == token && p["projectCode"]?.ToString() == code);
    }

    private static IEnumerable<JsonNode> Projects(JsonNode data) =>
        (data["projects"] as JsonArray ?? new JsonArray()).Where(p => p != null)!;

    private static JsonNode Load(IConfiguration settings)
    {
        var path = settings["WhatapData"];
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new JsonObject();
        return JsonNode.Parse(File.ReadAllText(path)) ?? new JsonObject();
    }
}
