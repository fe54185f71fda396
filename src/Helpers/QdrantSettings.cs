/*
 * Holds URL, API key, embedding model and collection name as plain, unchecked strings.
 */
namespace AIAgentServer.Helpers;

public class QdrantSettings
{
    public string Url { get; set; }
    public string ApiKey { get; set; }
    public string EmbeddingModel { get; set; }
    public string CollectionName { get; set; }
}
