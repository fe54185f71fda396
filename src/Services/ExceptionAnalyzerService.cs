/*
 * Turns an exception report into an AI-generated diagnosis and stores it as a reusable case.
 * AnalyzeExceptionAsync fills in a missing service name and file location, then gathers source
 * code for the top call frames or for the requested line. It looks up up to three similar stored
 * cases and picks a language. BuildAnalysisPrompt folds all of that into one prompt, AnalyzeWithAI
 * sends it to the single provider switched on in configuration, and ParseAIResponse turns the
 * reply into an ExceptionAnalysisResult. SaveAnalysisResult then writes the request and result
 * back through the same search service that supplied the similar cases.
 */
using AIAgentServer.Models.ExceptionAnalyzerDTO;
using System.Text;
using System.Text.Json;

namespace AIAgentServer.Services
{
    public class ExceptionAnalyzerService
    {
        private readonly StackTraceParserService _stackTraceParser;
        private readonly ServiceNameExtractor _serviceNameExtractor;
        private readonly GitCodeRetrievalService _gitService;
        private readonly MySQLSearchService _searchService;
        /// <summary>
        /// The three provider switches hold raw configuration strings, and AnalyzeWithAI compares
        /// them against exactly "Y" and "N", so a value such as "y" or "true" matches no branch.
        /// </summary>
        private readonly string _ollamaActive;
        private readonly string _geminiActive;
        private readonly string _openAiActive;
        private readonly IOpenAIService _openAIService;
        private readonly IGeminiService _geminiService;
        private readonly IOllamaService _ollamaService;

        private readonly ILogger<ExceptionAnalyzerService> _logger;

        public ExceptionAnalyzerService(
            StackTraceParserService stackTraceParser,
            ServiceNameExtractor serviceNameExtractor,
            GitCodeRetrievalService gitService,
            MySQLSearchService searchService,
            ILogger<ExceptionAnalyzerService> logger,
            IConfiguration configuration,
            IOpenAIService openAIService,
            IGeminiService geminiService,
            IOllamaService ollamaService)
        {
            _stackTraceParser = stackTraceParser;
            _serviceNameExtractor = serviceNameExtractor;
            _gitService = gitService;
            _searchService = searchService;
            _logger = logger;
            // Missing Active keys default to "N", so an empty configuration leaves every branch of
            // AnalyzeWithAI unmatched and yields a null result.
            _openAiActive = configuration["OpenAI:Active"] ?? "N";
            _ollamaActive = configuration["Ollama:Active"] ?? "N";
            _geminiActive = configuration["Gemini:Active"] ?? "N";
            _openAIService = openAIService;
            _geminiService = geminiService;
            _ollamaService = ollamaService;
        }

        /// <summary>
        /// 예외 분석 수행
        /// </summary>
        public async Task<ExceptionAnalysisResult> AnalyzeExceptionAsync(ExceptionAnalysisRequest request)
        {
            try
            {
                // 1. 서비스 식별
                if (string.IsNullOrEmpty(request.ServiceName))
                {
                    // This runs first and is written back into the request, so the similar-case
                    // search and the saved guide both use the derived name.
                    request.ServiceName = _serviceNameExtractor.ExtractServiceName(
                        request.StackTrace,
                        request.FilePath);
                }

                // 2. 스택 트레이스 파싱
                StackTraceInfo stackTraceInfo = null;
                // Without a stack trace, stackTraceInfo stays null. That null selects the
                // single-file code branch below and makes DetectLanguage rely on the file
                // extension alone.
                if (!string.IsNullOrEmpty(request.StackTrace))
                {
                    stackTraceInfo = _stackTraceParser.ParseStackTrace(request.StackTrace);

                    // 파싱 결과에서 FilePath 보완 (요청에 없을 때만)
                    if (stackTraceInfo.ExceptionOrigin != null && string.IsNullOrEmpty(request.FilePath))
                    {
                        request.FilePath = stackTraceInfo.ExceptionOrigin.FilePath;
                        request.LineNumber = stackTraceInfo.ExceptionOrigin.LineNumber;
                    }
                }

                // 3. 관련 소스코드 수집
                var sourceCodeBlocks = new List<string>();

                // 스택 트레이스에서 추출한 경로들의 코드 수집
                if (stackTraceInfo != null)
                {
                    // Only the first five frames of KeyCallPath are fetched. Frames without a file
                    // path, or whose code comes back empty, are skipped rather than replaced, so
                    // fewer than five blocks may result.
                    foreach (var frame in stackTraceInfo.KeyCallPath.Take(5)) // 상위 5개만
                    {
                        if (!string.IsNullOrEmpty(frame.FilePath))
                        {
                            // 메소드 전체 또는 라인 기반으로 가져오기
                            var code = await _gitService.GetFullMethodCode(frame.FilePath, frame.LineNumber);

                            if (!string.IsNullOrEmpty(code))
                            {
                                // Each block starts with a line naming its frame, e.g. "//
                                // OrderService.Save", so the model can tell blocks apart inside
                                // the one shared code fence.
                                sourceCodeBlocks.Add($"// {frame.ClassName}.{frame.MethodName}\n{code}");
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(request.FilePath))
                {
                    // 단일 파일 요청 시
                    if (request.LineNumber.HasValue)
                    {
                        // This is reached only when no stack trace was given. A file path without
                        // a line number collects no code at all.
                        var code = await _gitService.GetCodeByLocation(
                            request.FilePath,
                            request.LineNumber.Value,
                            10);

                        if (!string.IsNullOrEmpty(code))
                        {
                            sourceCodeBlocks.Add(code);
                        }
                    }
                }

                // 4. 유사 사례 검색
                var similarCases = await _searchService.SearchSimilarExceptionsAsync(
                    request.ExceptionType,
                    request.ExceptionMessage ?? "",
                    request.ServiceName ?? "",
                    limit: 3);

                // 5. 언어 감지
                var language = DetectLanguage(request.FilePath, stackTraceInfo);

                // 6. AI 에이전트에 분석 요청
                var analysisResult = await AnalyzeWithAI(
                    request,
                    sourceCodeBlocks,
                    similarCases,
                    language);

                // 7. 분석 결과 저장 (학습)
                await SaveAnalysisResult(request, analysisResult, sourceCodeBlocks.FirstOrDefault());

                // The result is null when the provider switches do not select exactly one
                // provider.
                return analysisResult;
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown unchanged. Errors from saving never reach here,
                // because SaveAnalysisResult handles its own.
                _logger.LogError(ex, "Error analyzing exception");
                throw;
            }
        }


        /// <summary>
        /// 언어 감지 (파일 확장자 우선, 스택 트레이스는 보조)
        /// </summary>
        private string DetectLanguage(string filePath, StackTraceInfo stackTrace)
        {
            // 파일 확장자 우선 (가장 확실한 정보)
            if (!string.IsNullOrEmpty(filePath))
            {
                // The extension is lowercased before comparing, so "Foo.JAVA" gives "java". Any
                // other extension falls through to the stack trace origin.
                var extension = Path.GetExtension(filePath).ToLower();
                if (extension == ".java")
                    return "java";
                if (extension == ".cs")
                    return "csharp";
            }

            // 스택 트레이스에서 추출한 언어 (보조)
            if (stackTrace?.ExceptionOrigin != null)
            {
                // The language the parser recorded on the origin frame is returned as is. The
                // "csharp" default applies only when there is neither a recognised extension nor
                // an origin frame.
                return stackTrace.ExceptionOrigin.Language;
            }

            // 기본값은 C#
            return "csharp";
        }

        /// <summary>
        /// AI 에이전트 호출하여 분석
        /// </summary>
        private async Task<ExceptionAnalysisResult?> AnalyzeWithAI(
            ExceptionAnalysisRequest request,
            List<string> sourceCodeBlocks,
            List<ExceptionGuide> similarCases,
            string language)
        {
            // 프롬프트 생성
            var prompt = BuildAnalysisPrompt(request, sourceCodeBlocks, similarCases, language);

            // ========== Configuration 기반 AI 모델 제어 ==========
            if (_ollamaActive == "Y" && _geminiActive == "N" && _openAiActive == "N")
            {
                // Each branch parses with the request's file path and the first code block. Empty
                // strings replace either one when it is missing, and also replace a null provider
                // reply.
                var aiResponse = await _ollamaService.AnalyzeAsync(prompt);

                // 응답 파싱
                return ParseAIResponse(aiResponse ?? "", request.FilePath ?? "", sourceCodeBlocks.FirstOrDefault() ?? "");
            }
            else if (_ollamaActive == "N" && _geminiActive == "Y" && _openAiActive == "N")
            {
                var aiResponse = await _geminiService.AnalyzeAsync(prompt);
                
                // 응답 파싱
                return ParseAIResponse(aiResponse ?? "", request.FilePath ?? "", sourceCodeBlocks.FirstOrDefault() ?? "");

            }
            else if (_ollamaActive == "N" && _geminiActive == "N" && _openAiActive == "Y")
            {
                var aiResponse = await _openAIService.AnalyzeAsync(prompt);
                // 응답 파싱
                return ParseAIResponse(aiResponse ?? "", request.FilePath ?? "", sourceCodeBlocks.FirstOrDefault() ?? "");
            }

            // Reached when zero or several providers are set to "Y". No model is called.
            return null;
        }
        /// <summary>
        /// 분석 프롬프트 생성
        /// </summary>
        private string BuildAnalysisPrompt(
            ExceptionAnalysisRequest request,
            List<string> sourceCodeBlocks,
            List<ExceptionGuide> similarCases,
            string language)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"당신은 전문 소프트웨어 디버거이자 {language} 코드 수정 전문가입니다.");
            sb.AppendLine($"다음 {language} 코드를 분석하고 문제를 해결하는 구체적인 방법을 제시합니다.");
            sb.AppendLine();
            sb.AppendLine($"**예외 타입**: {request.ExceptionType}");
            sb.AppendLine($"**예외 메시지**: {request.ExceptionMessage ?? "N/A"}");
            sb.AppendLine($"**발생 서비스**: {request.ServiceName ?? "Unknown"}");
            sb.AppendLine($"**프로그래밍 언어**: {language}");
            sb.AppendLine();

            // All blocks share one fence tagged with the language, e.g. "```java", separated by
            // blank lines. With no blocks the section is omitted.
            if (sourceCodeBlocks.Any())
            {
                sb.AppendLine("## 관련 소스코드");
                sb.AppendLine($"```{language}");
                foreach (var code in sourceCodeBlocks)
                {
                    sb.AppendLine(code);
                    sb.AppendLine();
                }
                sb.AppendLine("```");
                sb.AppendLine();
            }

            if (similarCases.Any())
            {
                sb.AppendLine("## 유사 사례");
                // Only the first two of the up to three similar cases go into the prompt.
                foreach (var @case in similarCases.Take(2))
                {
                    sb.AppendLine($"- **{@case.ExceptionType}** ({@case.ServiceName})");
                    sb.AppendLine($"  - 원인: {@case.RootCause}");
                    sb.AppendLine($"  - 해결: {@case.Solution}");
                }
                sb.AppendLine();
            }

            sb.AppendLine("## 분석 요청 사항");
            sb.AppendLine();
            // This is the shape ParseAIResponse reads. There, summary and rootCause are required,
            // while primaryFix and preventionTips are optional.
            sb.AppendLine("다음 형식의 JSON으로 응답해주세요:");
            sb.AppendLine("```json");
            sb.AppendLine("{");
            sb.AppendLine("  \"summary\": \"전체 요약 (2-3문장)\",");
            sb.AppendLine("  \"rootCause\": \"근본 원인 분석\",");
            sb.AppendLine("  \"primaryFix\": {");
            sb.AppendLine("    \"originalCode\": \"수정 전 코드\",");
            sb.AppendLine("    \"fixedCode\": \"수정 후 코드\",");
            sb.AppendLine("    \"explanation\": \"수정 설명\",");
            sb.AppendLine("    \"priority\": \"Critical|High|Medium|Low\"");
            sb.AppendLine("  },");
            sb.AppendLine("  \"preventionTips\": [\"예방 팁 1\", \"예방 팁 2\"]");
            sb.AppendLine("}");
            sb.AppendLine("```");

            return sb.ToString();
        }

        /// <summary>
        /// AI 응답 파싱
        /// </summary>
        private ExceptionAnalysisResult ParseAIResponse(string aiResponse, string filePath, string originalCode)
        {
            try
            {
                // JSON 부분만 추출
                var jsonStart = aiResponse.IndexOf('{');
                // The reply is cut from the first '{' to the last '}', dropping any prose or
                // fences around it. For "ok {\"a\":1} end", jsonStart is 3 and jsonEnd is 9,
                // giving a 7-character substring.
                var jsonEnd = aiResponse.LastIndexOf('}');

                if (jsonStart >= 0 && jsonEnd > jsonStart)
                {
                    var jsonStr = aiResponse.Substring(jsonStart, jsonEnd - jsonStart + 1);
                    var parsed = JsonSerializer.Deserialize<JsonElement>(jsonStr);

                    // GetProperty throws when summary or rootCause is missing, and GetString
                    // throws when one is not a string. Both cases end in the catch and the
                    // fallback result. A JSON null becomes "".
                    var result = new ExceptionAnalysisResult
                    {
                        Summary = parsed.GetProperty("summary").GetString() ?? "",
                        RootCause = parsed.GetProperty("rootCause").GetString() ?? ""
                    };

                    if (parsed.TryGetProperty("primaryFix", out var primaryFixElement))
                    {
                        // All four primaryFix fields are required in the same way. The passed-in
                        // source block is used only when originalCode is JSON null, and a null
                        // priority is parsed as "Medium".
                        var originalCodeFromAI = primaryFixElement.GetProperty("originalCode").GetString() ?? originalCode;
                        var fixedCode = primaryFixElement.GetProperty("fixedCode").GetString() ?? "";

                        result.PrimaryFix = new CodeFix
                        {
                            FilePath = filePath,
                            OriginalCode = originalCodeFromAI,
                            FixedCode = fixedCode,
                            Explanation = primaryFixElement.GetProperty("explanation").GetString() ?? "",
                            Priority = ParsePriority(primaryFixElement.GetProperty("priority").GetString() ?? "Medium"),
                            DiffView = GenerateDiff(originalCodeFromAI, fixedCode)
                        };
                    }

                    if (parsed.TryGetProperty("preventionTips", out var tipsElement))
                    {
                        // A non-array preventionTips throws and so loses the whole result to the
                        // fallback. Null and empty tips are dropped.
                        result.PreventionTips = tipsElement.EnumerateArray()
                            .Select(t => t.GetString() ?? "")
                            .Where(t => !string.IsNullOrEmpty(t))
                            .ToList();
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // The fallback below is also reached without an exception when the reply has no
                // '{...}' span. It keeps the whole raw reply in RootCause.
                _logger.LogWarning(ex, "Failed to parse AI response as JSON");
            }

            // 파싱 실패 시 기본 결과 반환
            return new ExceptionAnalysisResult
            {
                Summary = "AI 분석 파싱 실패. 원본 응답을 확인하세요.",
                RootCause = aiResponse
            };
        }

        /// <summary>
        /// 우선순위 파싱
        /// </summary>
        private Priority ParsePriority(string priorityStr)
        {
            // Matching ignores case, so "HIGH" gives High. "medium" and any unrecognised text both
            // give Medium.
            return priorityStr.ToLower() switch
            {
                "critical" => Priority.Critical,
                "high" => Priority.High,
                "low" => Priority.Low,
                _ => Priority.Medium
            };
        }

        /// <summary>
        /// 분석 결과 저장
        /// </summary>
        private async Task SaveAnalysisResult(
            ExceptionAnalysisRequest request,
            ExceptionAnalysisResult result,
            string? sourceCode)
        {
            try
            {
                // Solution falls back to the summary when there is no primaryFix, as after a
                // parsing fallback. A new GUID and timestamp make each repeated analysis a
                // separate stored case.
                var exceptionGuide = new ExceptionGuide
                {
                    Id = Guid.NewGuid().ToString(),
                    ExceptionType = request.ExceptionType,
                    ExceptionMessage = request.ExceptionMessage,
                    ServiceName = request.ServiceName,
                    StackTrace = request.StackTrace,
                    RootCause = result.RootCause,
                    Solution = result.PrimaryFix?.Explanation ?? result.Summary,
                    PreventionTips = result.PreventionTips,
                    SourceCode = sourceCode,
                    FileName = request.FilePath,
                    LineNumber = request.LineNumber,
                    CreatedAt = DateTime.UtcNow,
                    ExceptionAnalysisResult = result
                };

                // Storage errors are only logged, so the caller still gets the analysis.
                await _searchService.SaveExceptionGuideAsync(exceptionGuide);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to save analysis result");
            }
        }

        /// <summary>
        /// 간단한 Diff 생성
        /// </summary>
        private string GenerateDiff(string original, string fixedCode)
        {
            // Splitting on '\n' alone keeps any '\r'. So "a\r\nb" against "a\nb" compares "a\r"
            // with "a" and marks that line changed.
            var originalLines = original.Split('\n');
            var fixedLines = fixedCode.Split('\n');

            var diff = new StringBuilder();
            var maxLines = Math.Max(originalLines.Length, fixedLines.Length);

            // Lines are compared by position, not aligned. For example, "a\nb" against "a\nc\nd"
            // gives "  a", "- b", "+ c", "+ d", and an empty side of a changed pair is omitted.
            for (int i = 0; i < maxLines; i++)
            {
                var origLine = i < originalLines.Length ? originalLines[i] : "";
                var fixedLine = i < fixedLines.Length ? fixedLines[i] : "";

                if (origLine == fixedLine)
                {
                    diff.AppendLine($"  {origLine}");
                }
                else
                {
                    if (!string.IsNullOrEmpty(origLine))
                        diff.AppendLine($"- {origLine}");
                    if (!string.IsNullOrEmpty(fixedLine))
                        diff.AppendLine($"+ {fixedLine}");
                }
            }

            return diff.ToString();
        }
    }
}
