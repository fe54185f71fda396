/*
 * Shapes for code search results: a repository's full name, and a list of hits. Each hit holds a
 * path and a repository given as plain text.
 */
using System.Collections.Generic;

namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public class GitHubRepository
{
    public string FullName { get; set; } = string.Empty;
}

public class GitSearchResult
{
    public List<GitSearchItem> Items { get; set; } = new();
}

public class GitSearchItem
{
    public string Path { get; set; } = string.Empty;
    /// <summary>
    /// A bare string here, not a GitHubRepository object.
    /// </summary>
    public string Repository { get; set; } = string.Empty;
}
