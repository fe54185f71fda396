/*
 * Sends a prompt to a Gemini model and returns the streamed reply as one string cut down to its
 * JSON part. AnalyzeAsync creates a model instance per call, concatenates every streamed chunk,
 * and hands the complete text to CleanJsonLikeText. Errors are logged and rethrown.
 */
using Mscc.GenerativeAI;
using Mscc.GenerativeAI.Web;
using Qdrant.Client;

namespace AIAgentServer.Services
{
    public class GeminiService : IGeminiService
    {
        private readonly IGenerativeModelService _generativeModelService;
        private readonly ILogger<GeminiService> _logger;
        private readonly QdrantClient _qdrantClient;
        private readonly string _collectionName;
        private readonly string _exceptionCollectionName;

        private readonly IHttpContextAccessor _httpContextAccessor;

        public GeminiService(
            ILogger<GeminiService> logger,
            IGenerativeModelService generativeModelService,
            QdrantClient qdrantClient,
            IConfiguration configuration,
            IHttpContextAccessor httpContextAccessor)
        {
            _logger = logger;
            _generativeModelService = generativeModelService;
            _qdrantClient = qdrantClient;
            _collectionName = configuration["Qdrant:SourceCodeIndexCollectionName"] ?? "source_code_index";
            _exceptionCollectionName = configuration["Qdrant:ExceptionCollectionName"] ?? "exception_knowledge";

            _httpContextAccessor = httpContextAccessor;
        }


        /// <summary>
        /// Gemini 연결
        /// </summary>
        /// <param name="systemPrompt"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<string> AnalyzeAsync(string systemPrompt, CancellationToken cancellationToken = default)
        {
            var model = _generativeModelService.CreateInstance();

            string aggregated = string.Empty;

            string outputKo = string.Empty;

            try
            {
                await foreach (GenerateContentResponse response in model.GenerateContentStream(systemPrompt))
                {
                    // A chunk whose Text is null adds nothing, since string concatenation treats
                    // null as empty.
                    aggregated += response.Text;
                }

                // Cleaning runs once, after the stream ends, since only the complete text reliably
                // holds both the first '{' and the last '}'.
                outputKo = CleanJsonLikeText(aggregated);
            }
            catch (Exception ex)
            {
                _logger.LogError("AnalyzeAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

            return outputKo;
        }

        private string CleanJsonLikeText(string text)
        {
            // An empty or whitespace reply becomes "{}". The analyzer's parser turns that into its
            // fallback result, because summary is missing.
            if (string.IsNullOrWhiteSpace(text))
                return "{}";

            // AI 응답에서 실제 JSON 부분만 추출
            // 첫 번째 { 부터 마지막 } 까지만 추출
            int first = text.IndexOf('{');
            int last = text.LastIndexOf('}');

            if (first >= 0 && last > first)
            {
                // Fence markers are also stripped after the cut, in case any sit between the
                // braces. For "```json\n{...}\n```", the cut alone already drops both fences.
                string extractedJson = text.Substring(first, last - first + 1).Trim();

                // 마크다운 코드 블록 제거
                extractedJson = extractedJson.Replace("```json", "").Replace("```", "").Trim();

                return extractedJson;
            }

            // JSON을 찾을 수 없으면 원본 반환
            // Without braces, only the code fence markers are removed and the rest of the text is
            // kept.
            return text.Replace("```json", "").Replace("```", "").Trim();
        }
    }
}
