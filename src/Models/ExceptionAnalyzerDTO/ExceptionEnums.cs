/*
 * Exception-analysis enums: priority rises from Low at 0 to Critical at 3, followed by a sort
 * field and a sort direction.
 */
namespace AIAgentServer.Models.ExceptionAnalyzerDTO;

public enum Priority
{
    Low = 0,
    Medium = 1,
    High = 2,
    Critical = 3
}

public enum SortBy
{
    CreatedAt = 0,
    ExceptionType = 1,
    ServiceName = 2
}

public enum SortOrder
{
    Ascending = 0,
    Descending = 1
}
