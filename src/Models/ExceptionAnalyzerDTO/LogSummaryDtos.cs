/*
 * Exception summary with a total, counts of distinct exception types and services, and top lists
 * counted per type and per service. Every string starts empty and every list starts empty rather
 * than null.
 */
using System.Collections.Generic;

namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public class ExceptionStatistics
{
    public int TotalExceptions { get; set; }
    public int UniqueExceptionTypes { get; set; }
    public int UniqueServices { get; set; }
    public List<ExceptionTypeCount> TopExceptions { get; set; } = new();
    public List<ServiceExceptionCount> TopServices { get; set; } = new();
}

public class ExceptionTypeCount
{
    public string ExceptionType { get; set; } = string.Empty;
    public int Count { get; set; }
}

public class ServiceExceptionCount
{
    public string ServiceName { get; set; } = string.Empty;
    public int Count { get; set; }
}
