/*
 * Carries the data of an exception analysis flow. An ExceptionAnalysisRequest describes one caught
 * exception. An ExceptionAnalysisResult holds the analysis with its fixes, tips and related cases.
 * ExceptionGuide stores such an analysis together with its source context and usage counters.
 * ExceptionKnowledgeListRequest filters stored entries, and ExceptionKnowledgeDetail returns one
 * of them with related cases. The types have no behavior, so their only rules are their defaults
 * and nullability.
 */
using System;
using System.Collections.Generic;

namespace AIAgentServer.Models.ExceptionAnalyzerDTO
{
    public class ExceptionAnalysisRequest
    {
        public string ExceptionType { get; set; } = string.Empty; // NullReferenceException, SqlException, HttpRequestException, TimeoutException, etc.
        public string? ExceptionMessage { get; set; }
        public string? StackTrace { get; set; }
        public string? ServiceName { get; set; }
        public string? FilePath { get; set; }
        public int? LineNumber { get; set; }
        public string? Environment { get; set; } // Production, Development, Staging
        public string? RequestUrl { get; set; }
    }

    /// <summary>
    /// Every list starts empty rather than null, so readers can enumerate them without checks
    /// unless a caller assigns null. PrimaryFix alone is nullable.
    /// </summary>
    public class ExceptionAnalysisResult
    {
        public string Summary { get; set; } = string.Empty;
        public string RootCause { get; set; } = string.Empty;
        public CodeFix? PrimaryFix { get; set; }
        public List<CodeFix> AlternativeFixes { get; set; } = new();
        public List<string> PreventionTips { get; set; } = new();
        public List<SimilarCase> SimilarCases { get; set; } = new();
        public List<RelatedIssue> RelatedIssues { get; set; } = new();
        public List<string> ServiceSpecificRecommendations { get; set; } = new();
    }

    public class RelatedIssue
    {
        public string FilePath { get; set; }= string.Empty;
        public string? MethodName { get; set; }
        public string Suggestion { get; set; } = string.Empty;
    }



    /// <summary>
    /// Unlike ExceptionAnalysisResult, PreventionTips here is nullable and has no default, so a
    /// guide built without tips holds null, not an empty list. CreatedAt is DateTime.MinValue when
    /// unset, and ViewCount and HelpfulCount start at 0.
    /// </summary>
    public class ExceptionGuide
    {
        public string Id { get; set; } = string.Empty;
        public string ExceptionType { get; set; } = string.Empty;
        public string? ExceptionMessage { get; set; }
        public string? ServiceName { get; set; }
        public string? StackTrace { get; set; }
        public string RootCause { get; set; } = string.Empty;
        public string Solution { get; set; } = string.Empty;
        public List<string>? PreventionTips { get; set; }
        public string? SourceCode { get; set; }
        public string? FileName { get; set; }
        public int? LineNumber { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public int ViewCount { get; set; }
        public int HelpfulCount { get; set; }
        /// <summary>
        /// Nests the whole analysis beside the flattened RootCause and Solution fields; nothing in
        /// this type keeps the two in step.
        /// </summary>
        public ExceptionAnalysisResult? ExceptionAnalysisResult { get; set; }
    }

    /// <summary>
    /// All three filters are nullable, so a request may set any subset of them.
    /// </summary>
    public class ExceptionKnowledgeListRequest
    {
        public string? ExceptionType { get; set; }
        public string? ServiceName { get; set; }
        public string? SearchKeyword { get; set; } // 예외 메시지나 원인으로 검색
    }

    /// <summary>
    /// ServiceName has no initializer and is null unless assigned, while the other strings start
    /// empty and RelatedCases starts as an empty list.
    /// </summary>
    public class ExceptionKnowledgeDetail
    {
        public string Id { get; set; } = string.Empty;
        public string ExceptionType { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string Solution { get; set; } = string.Empty;
        public string ServiceName { get; set; }
        public DateTime CreatedAt { get; set; }
        public List<RelatedKnowledge> RelatedCases { get; set; } = new();

        public string Result { get; set; } = string.Empty;
    }
}
