/*
 * Holds a server URL plus separate chat and embedding model names.
 */
namespace AIAgentServer.Helpers;

public class OllamaSettings
{
    public string Url { get; set; }
    public string ChatModel { get; set; }
    public string EmbeddingModel { get; set; }
}
