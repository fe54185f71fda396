using System.Text.Json.Serialization;

namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

/// <summary>
/// Lines of a file around a target line; StartLine and EndLine are 1-based.
/// </summary>
public class CodeBlock
{
    public string FilePath { get; set; } = string.Empty;
    public int StartLine { get; set; }
    public int EndLine { get; set; }
    public int TargetLine { get; set; }
    public string Code { get; set; } = string.Empty;
    public string? ClassName { get; set; }
    public string? MethodName { get; set; }
}

/// <summary>
/// One code search hit with the start of its file.
/// </summary>
public class SearchResult
{
    public string FilePath { get; set; } = string.Empty;
    public string Repository { get; set; } = string.Empty;
    public string? Url { get; set; }
    public double Score { get; set; }
    public string Content { get; set; } = string.Empty;
}

/// <summary>
/// One item of a code search answer.
/// </summary>
public class GitHubSearchItem
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = string.Empty;
    [JsonPropertyName("repository")]
    public GitHubRepository Repository { get; set; } = new();
    [JsonPropertyName("html_url")]
    public string? HtmlUrl { get; set; }
    [JsonPropertyName("score")]
    public double Score { get; set; }
}

/// <summary>
/// A contents API answer for one file; Content is Base64.
/// </summary>
public class GitFileContent
{
    public string? Content { get; set; }
}
