/*
 * Contract that takes a system prompt and asynchronously returns text, with cancellation.
 */
namespace AIAgentServer.Services;

public interface IGeminiService
{
    Task<string> AnalyzeAsync(string systemPrompt, CancellationToken cancellationToken = default);
}
