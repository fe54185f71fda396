/*
 * Optional filters that may be null, with ordering defaulting to "created_at".
 */
namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public class SearchCriteria
{
    public string? ExceptionType { get; set; }
    public string? ServiceName { get; set; }
    public string? SearchKeyword { get; set; }
    public string OrderBy { get; set; } = "created_at";
}
