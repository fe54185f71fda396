/*
 * Calls the two util answer routes, which the program sends to the Gemini and Ollama endpoints
 * served by StandInHost, and expects each answer to start with "Assistant > " and contain the
 * question asked.
 */
using Xunit;

namespace AIAgentServer.Tests;

[Collection("app")]
public class UtilTests
{
    private readonly HttpClient _client;

    public UtilTests(TestEnvironment env) => _client = env.App.CreateClient();

    [Fact]
    public async Task GetAnswer_AsksGeminiAndAnswersFromTheQuestion()
    {
        // EscapeDataString encodes the spaces, so the whole question reaches the route as one
        // query value.
        var answer = await _client.GetStringAsync("/api/v1/util/getanswer?prompt=" + Uri.EscapeDataString("why is checkout slow"));
        Assert.StartsWith("Assistant > ", answer);
        Assert.Contains("why is checkout slow", answer);
    }

    [Fact]
    public async Task GetAnswer1_AsksOllamaAndAnswersFromTheQuestion()
    {
        var answer = await _client.GetStringAsync("/api/v1/util/getanswer1?message=" + Uri.EscapeDataString("how many users are online"));
        Assert.StartsWith("Assistant > ", answer);
        Assert.Contains("how many users are online", answer);
    }
}
