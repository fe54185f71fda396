/*
 * Pairs a file's content string with its encoding name; neither has a default.
 */
namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public class GitHubFileResponse
{
    public string Content { get; set; }
    public string Encoding { get; set; }
}
