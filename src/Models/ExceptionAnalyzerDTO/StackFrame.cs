namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

/// <summary>
/// One frame of a stack trace; Language is "csharp" or "java".
/// </summary>
public class StackFrame
{
    public string ClassName { get; set; } = string.Empty;
    public string MethodName { get; set; } = string.Empty;
    public string? FilePath { get; set; }
    public int LineNumber { get; set; }
    public string Language { get; set; } = "csharp";
}
