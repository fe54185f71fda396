// Stand-in for the Ollama, OpenAI and Gemini APIs, speaking each wire format AIAgentServer's clients
// use: Ollama's running check, model list, chat and generate (streamed as newline-delimited JSON),
// OpenAI chat completions, and Gemini generateContent and streamGenerateContent (server-sent events).
// Every answer is worked out from the prompt it is given:
//  - a prompt with a ```json answer template (the exception analysis) gets that JSON, filled from
//    the exception type, message, service and source code found in the prompt;
//  - a prompt carrying the metric summary payload (a JSON object with "projects") gets a metric
//    trend analysis computed from that payload;
//  - any other prompt gets a sentence that quotes it.
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandIns;

public static class LlmStandIn
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/", () => Results.Text("Ollama is running"));
        // The model list is one fixed entry with a fixed size and digest, unlike Ollama, which
        // lists the models pulled on its machine.
        app.MapGet("/api/tags", () => Results.Json(new
        {
            models = new[] { new { name = "llama3.1:latest", model = "llama3.1:latest", modified_at = DateTime.UtcNow, size = 4920753328L, digest = "stand-in" } }
        }));

        app.MapPost("/api/chat", async (HttpContext context) =>
        {
            var body = await ReadJson(context.Request);
            // Only the last user message is answered, while an Ollama model reads the whole
            // conversation, system message included.
            var prompt = (string?)(body["messages"] as JsonArray)?.LastOrDefault(m => (string?)m?["role"] == "user")?["content"] ?? "";
            await OllamaStream(context, body, Answer(prompt), text => new JsonObject { ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = text } });
        });

        app.MapPost("/api/generate", async (HttpContext context) =>
        {
            var body = await ReadJson(context.Request);
            await OllamaStream(context, body, Answer((string?)body["prompt"] ?? ""), text => new JsonObject { ["response"] = text });
        });

        // No Authorization header is checked, unlike OpenAI, which rejects a request without a
        // valid API key.
        app.MapPost("/v1/chat/completions", async (HttpContext context) =>
        {
            var body = await ReadJson(context.Request);
            var prompt = string.Join("\n", (body["messages"] as JsonArray ?? new JsonArray()).Select(m => MessageText(m?["content"])));
            // Token counts are the prompt length divided by four and completion_tokens is always
            // 0, where OpenAI counts the tokens of both.
            return Results.Json(new JsonObject
            {
                ["id"] = "chatcmpl-" + Guid.NewGuid().ToString("N"),
                ["object"] = "chat.completion",
                ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["model"] = (string?)body["model"],
                ["choices"] = new JsonArray(new JsonObject
                {
                    ["index"] = 0,
                    ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = Answer(prompt) },
                    ["finish_reason"] = "stop"
                }),
                ["usage"] = new JsonObject { ["prompt_tokens"] = prompt.Length / 4, ["completion_tokens"] = 0, ["total_tokens"] = prompt.Length / 4 }
            });
        });

        // Gemini addresses a model and a method in one segment: models/{model}:generateContent.
        app.MapPost("/{version}/models/{call}", async (HttpContext context, string call) =>
        {
            // No API key is checked, unlike Gemini, which rejects a request without one.
            var body = await ReadJson(context.Request);
            var prompt = string.Join("\n", (body["contents"] as JsonArray ?? new JsonArray())
                .SelectMany(c => c?["parts"] as JsonArray ?? new JsonArray())
                .Select(p => (string?)p?["text"] ?? ""));
            var model = call.Split(':')[0];
            var answer = Answer(prompt);
            // Any call not ending in :generateContent is streamed, so other Gemini methods such as
            // countTokens get a stream instead of their own answer.
            if (call.EndsWith(":generateContent"))
            {
                await context.Response.WriteAsJsonAsync(GeminiChunk(answer, model, true));
                return;
            }
            // Server-sent events are sent whatever the alt query parameter says, while Gemini
            // streams a JSON array unless alt=sse is given.
            context.Response.ContentType = "text/event-stream";
            var chunks = Chunks(answer);
            for (int i = 0; i < chunks.Count; i++)
            {
                await context.Response.WriteAsync("data: " + GeminiChunk(chunks[i], model, i == chunks.Count - 1).ToJsonString() + "\r\n\r\n");
                await context.Response.Body.FlushAsync();
            }
        });
    }

    private static JsonObject GeminiChunk(string text, string model, bool last)
    {
        var candidate = new JsonObject
        {
            ["content"] = new JsonObject { ["role"] = "model", ["parts"] = new JsonArray(new JsonObject { ["text"] = text }) },
            ["index"] = 0
        };
        if (last) candidate["finishReason"] = "STOP";
        return new JsonObject { ["candidates"] = new JsonArray(candidate), ["modelVersion"] = model };
    }

    private static async Task OllamaStream(HttpContext context, JsonNode body, string answer, Func<string, JsonObject> part)
    {
        var model = (string?)body["model"] ?? "llama3.1:latest";
        JsonObject Line(string text, bool done)
        {
            var line = part(text);
            line["model"] = model;
            line["created_at"] = DateTime.UtcNow.ToString("o");
            line["done"] = done;
            if (done) line["done_reason"] = "stop";
            return line;
        }

        if ((bool?)body["stream"] == false)
        {
            await context.Response.WriteAsJsonAsync(Line(answer, true));
            return;
        }
        context.Response.ContentType = "application/x-ndjson";
        // The answer arrives in at most three pieces rather than token by token as from Ollama.
        foreach (var chunk in Chunks(answer))
        {
            await context.Response.WriteAsync(Line(chunk, false).ToJsonString() + "\n");
            await context.Response.Body.FlushAsync();
        }
        await context.Response.WriteAsync(Line("", true).ToJsonString() + "\n");
    }

    /// <summary>The answer cut into three pieces, as a streamed answer arrives.</summary>
    private static List<string> Chunks(string answer)
    {
        var size = Math.Max(1, (answer.Length + 2) / 3);
        var chunks = new List<string>();
        for (int i = 0; i < answer.Length; i += size) chunks.Add(answer.Substring(i, Math.Min(size, answer.Length - i)));
        return chunks.Count == 0 ? new List<string> { "" } : chunks;
    }

    private static string MessageText(JsonNode? content) => content switch
    {
        JsonArray parts => string.Join("\n", parts.Select(p => (string?)p?["text"] ?? "")),
        null => "",
        _ => (string?)content ?? ""
    };

    private static async Task<JsonNode> ReadJson(HttpRequest request) =>
        await JsonNode.ParseAsync(request.Body) ?? new JsonObject();

    /// <summary>
    /// Answers come from fixed templates filled from the prompt, not from a model, so the same
    /// prompt always gets the same text, and options such as temperature are ignored.
    /// </summary>
    public static string Answer(string prompt)
    {
        if (prompt.Contains("```json") && prompt.Contains("\"summary\""))
            return ExceptionAnalysis(prompt);
        var payload = FindPayload(prompt);
        if (payload != null)
            return MetricTrend(payload);
        var question = prompt.Trim();
        var words = question.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
        var keyword = words.OrderByDescending(w => w.Length).FirstOrDefault() ?? "";
        return $"\"{question}\"에 대한 답변입니다. 질문은 {words.Length}개의 단어로 되어 있고, 가장 긴 단어는 '{keyword}'입니다.";
    }

    private static string Field(string prompt, string label)
    {
        var match = Regex.Match(prompt, @"\*\*" + Regex.Escape(label) + @"\*\*:\s*(.*)");
        return match.Success ? match.Groups[1].Value.Trim() : "";
    }

    private static string ExceptionAnalysis(string prompt)
    {
        var type = Field(prompt, "예외 타입");
        var message = Field(prompt, "예외 메시지");
        var service = Field(prompt, "발생 서비스");
        var language = Field(prompt, "프로그래밍 언어");

        // The first code line of the source section, without its line number.
        var code = "";
        var source = Regex.Match(prompt, @"## 관련 소스코드\s*```\w*\n(?<code>.*?)```", RegexOptions.Singleline);
        if (source.Success)
        {
            code = source.Groups["code"].Value.Split('\n')
                .Select(l => Regex.Replace(l, @"^\s*\d+:\s?", ""))
                .FirstOrDefault(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("//")) ?? "";
        }
        var comment = language == "java" || language == "csharp" ? "//" : "#";
        var answer = new JsonObject
        {
            ["summary"] = $"{service}에서 {type} 예외가 발생했습니다: {message}",
            ["rootCause"] = $"{type}: {message}",
            ["primaryFix"] = new JsonObject
            {
                ["originalCode"] = code,
                ["fixedCode"] = $"{comment} {type} 방지: 입력과 상태를 먼저 검사합니다.\n{code}",
                ["explanation"] = $"{type}이(가) 발생하는 지점 앞에서 값을 검사하도록 수정합니다.",
                ["priority"] = "High"
            },
            ["preventionTips"] = new JsonArray($"{type}을(를) 일으키는 입력을 검증하세요.", $"'{message}' 상황을 재현하는 테스트를 추가하세요.")
        };
        return "```json\n" + answer.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }) + "\n```";
    }

    /// <summary>The first JSON object in the prompt that has a "projects" member.</summary>
    private static JsonNode? FindPayload(string prompt)
    {
        var at = prompt.IndexOf("\"projects\"", StringComparison.Ordinal);
        if (at < 0) return null;
        var start = prompt.LastIndexOf('{', at);
        if (start < 0) return null;
        int depth = 0;
        bool inString = false;
        for (int i = start; i < prompt.Length; i++)
        {
            var c = prompt[i];
            if (inString)
            {
                if (c == '\\') i++;
                else if (c == '"') inString = false;
            }
            else if (c == '"') inString = true;
            else if (c == '{') depth++;
            else if (c == '}' && --depth == 0)
            {
                try { return JsonNode.Parse(prompt[start..(i + 1)]); }
                catch (JsonException) { return null; }
            }
        }
        return null;
    }

    private static string MetricTrend(JsonNode payload)
    {
        var analyses = new JsonArray();
        var names = new List<string>();
        var rising = new List<string>();
        foreach (var project in payload["projects"] as JsonArray ?? new JsonArray())
        {
            var name = (string?)project?["project_name"] ?? "";
            names.Add(name);
            var metrics = new JsonObject();
            foreach (var (metric, node) in project?["metrics"] as JsonObject ?? new JsonObject())
            {
                var overview = node?["overview"]?.DeepClone() ?? new JsonObject();
                var weekly = (overview["weekly_averages"] as JsonArray ?? new JsonArray()).Select(v => (double?)v ?? 0).ToList();
                var trend = Trend(weekly);
                if (trend == "상승") rising.Add($"{name} {metric}");
                var anomalies = new JsonArray();
                foreach (var timestamp in node?["anomaly_timestamps"] as JsonArray ?? new JsonArray())
                {
                    anomalies.Add(new JsonObject
                    {
                        ["timestamp"] = (string?)timestamp,
                        ["description"] = $"{metric} 값이 최근 평균({(double?)overview["mean"] ?? 0})에서 크게 벗어났습니다."
                    });
                }
                metrics[metric] = new JsonObject { ["overview"] = overview, ["anomalies"] = anomalies, ["trend"] = trend };
            }
            analyses.Add(new JsonObject { ["project_name"] = name, ["metrics"] = metrics });
        }

        var projects = string.Join(", ", names);
        var answer = new JsonObject
        {
            ["project_analysis"] = analyses,
            ["metric_summary"] = new JsonObject
            {
                ["general_pattern"] = rising.Count > 0 ? $"상승 추세: {string.Join(", ", rising)}" : "모든 메트릭이 안정 또는 하락 추세입니다.",
                ["risk_factors"] = new JsonArray(rising.Select(r => (JsonNode?)JsonValue.Create($"{r} 사용량 증가")).ToArray()),
                ["recommendations"] = new JsonArray(rising.Select(r => (JsonNode?)JsonValue.Create($"{r} 용량 점검")).ToArray())
            },
            ["overall_summary"] = new JsonObject
            {
                ["common_trends"] = $"{projects} 프로젝트의 메트릭 {analyses.Sum(a => a!["metrics"]!.AsObject().Count)}개를 분석했습니다.",
                ["global_recommendations"] = $"{projects} 프로젝트의 상승 추세 메트릭을 우선 점검하세요."
            }
        };
        return answer.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
    }

    /// <summary>상승 or 하락 when the last weekly average is 5% above or below the first, else 안정.</summary>
    private static string Trend(List<double> weekly)
    {
        if (weekly.Count < 2) return "안정";
        double first = weekly[0], last = weekly[^1];
        if (last > first * 1.05 && last - first > 1e-9) return "상승";
        if (last < first * 0.95 && first - last > 1e-9) return "하락";
        return "안정";
    }
}
