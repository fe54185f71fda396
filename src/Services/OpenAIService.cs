/*
 * Builds one chat client from configuration when constructed and sends each prompt as a single
 * user message, returning the text of every content part joined.
 */
using System.ClientModel;
using OpenAI;
using OpenAI.Chat;

namespace AIAgentServer.Services;

/// <summary>
/// Sends a prompt to an OpenAI chat completions endpoint (OpenAI:Url, OpenAI:ApiKey, OpenAI:Model).
/// </summary>
public class OpenAIService : IOpenAIService
{
    private readonly ChatClient _chatClient;

    public OpenAIService(IConfiguration configuration)
    {
        // Without OpenAI:Url the public v1 endpoint is used; a missing OpenAI:ApiKey becomes an
        // empty key instead of failing here.
        var options = new OpenAIClientOptions { Endpoint = new Uri(configuration["OpenAI:Url"] ?? "https://api.openai.com/v1") };
        _chatClient = new ChatClient(configuration["OpenAI:Model"], new ApiKeyCredential(configuration["OpenAI:ApiKey"] ?? string.Empty), options);
    }

    public async Task<string> AnalyzeAsync(string systemPrompt, CancellationToken cancellationToken = default)
    {
        ChatCompletion completion = await _chatClient.CompleteChatAsync(new ChatMessage[] { new UserChatMessage(systemPrompt) }, cancellationToken: cancellationToken);
        return string.Concat(completion.Content.Select(part => part.Text));
    }
}
