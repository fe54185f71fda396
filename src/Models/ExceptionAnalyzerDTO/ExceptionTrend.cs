/*
 * One count per date and exception type; Date is text, and both strings start empty.
 */
namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public class ExceptionTrend
{
    public string Date { get; set; } = string.Empty;
    public string ExceptionType { get; set; } = string.Empty;
    public int Count { get; set; }
}
