/*
 * Contract that takes a system prompt and asynchronously returns text, with cancellation.
 */
namespace AIAgentServer.Services;

public interface IOpenAIService
{
    Task<string> AnalyzeAsync(string systemPrompt, CancellationToken cancellationToken = default);
}
