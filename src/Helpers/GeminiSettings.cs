/*
 * Holds a model id and API key as plain strings, no defaults.
 */
namespace AIAgentServer.Helpers;

public class GeminiSettings
{
    public string ModelId { get; set; }
    public string ApiKey { get; set; }
}
