namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

/// <summary>
/// One suggested change to a file, with a line-by-line diff of the two versions.
/// </summary>
public class CodeFix
{
    public string FilePath { get; set; } = string.Empty;
    public string OriginalCode { get; set; } = string.Empty;
    public string FixedCode { get; set; } = string.Empty;
    public string Explanation { get; set; } = string.Empty;
    public Priority Priority { get; set; } = Priority.Medium;
    public string DiffView { get; set; } = string.Empty;
}

/// <summary>
/// A past case listed with an analysis; nothing fills it yet.
/// </summary>
public class SimilarCase
{
}

/// <summary>
/// A related knowledge entry listed with a knowledge detail; nothing fills it yet.
/// </summary>
public class RelatedKnowledge
{
}
