/*
 * Total count plus item list; Items has no initializer, so it stays null unless set.
 */
using System.Collections.Generic;

namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public class GitHubSearchResponse
{
    public int TotalCount { get; set; }
    public List<GitHubSearchItem> Items { get; set; }
}
