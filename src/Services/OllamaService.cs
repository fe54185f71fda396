/*
 * Sends the prompt to Ollama's generate call with the configured chat model and returns the
 * streamed chunks joined into one string.
 */
using System.Text;
using AIAgentServer.Helpers;
using Microsoft.Extensions.Options;
using OllamaSharp;
using OllamaSharp.Models;

namespace AIAgentServer.Services;

/// <summary>
/// Sends a prompt to Ollama's generate call with the configured chat model and joins the
/// streamed answer.
/// </summary>
public class OllamaService : IOllamaService
{
    private readonly OllamaApiClient _ollamaClient;
    private readonly OllamaSettings _settings;

    public OllamaService(OllamaApiClient ollamaClient, IOptions<OllamaSettings> settings)
    {
        _ollamaClient = ollamaClient;
        _settings = settings.Value;
    }

    public async Task<string> AnalyzeAsync(string systemPrompt, CancellationToken cancellationToken = default)
    {
        var answer = new StringBuilder();
        // systemPrompt travels as the Prompt field; no System field is set.
        var request = new GenerateRequest { Model = _settings.ChatModel, Prompt = systemPrompt };
        await foreach (var chunk in _ollamaClient.GenerateAsync(request, cancellationToken))
        {
            // A null chunk or Response adds nothing, since StringBuilder.Append ignores null
            // strings.
            answer.Append(chunk?.Response);
        }
        return answer.ToString();
    }
}
