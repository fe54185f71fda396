/*
 * Stack summary whose origin frame may be null; call path and trace text start empty.
 */
using System.Collections.Generic;

namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public class StackTraceInfo
{
    public StackFrame? ExceptionOrigin { get; set; }
    public List<StackFrame> KeyCallPath { get; set; } = new();
    public string OptimizedTrace { get; set; } = string.Empty;
}
