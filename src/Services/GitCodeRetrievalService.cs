/*
 * Fetches source files from the GitHub contents API and extracts the lines around a given
 * location, mainly for stack trace frames. GetFileContentAsync is the parameterised fetch: it
 * builds a contents URL, deserializes the JSON reply and base64-decodes the file body.
 * GetCodeBlockAsync slices that text using FindMethodBounds and ExtractMethodName,
 * GetCodeBlocksFromStackTraceAsync repeats it for up to five frames after NormalizeFilePath, and
 * SearchCodeAsync runs a code search and fetches each hit's file. GetCodeByLocation and
 * GetFullMethodCode take owner, repository and branch from configuration, do their own fetch and
 * decode, prefix each line with its number and cache successful results in the shared IMemoryCache
 * for ten minutes. The methods that wrap their work in try/catch log exceptions and return null or
 * an empty list instead of throwing.
 */
using AIAgentServer.Models.ExceptionAnalyzerDTO;
using Microsoft.Extensions.Caching.Memory;
using System.Text;
using System.Text.Json;

namespace AIAgentServer.Services
{
    public class GitCodeRetrievalService
    {
        /// <summary>
        /// Headers set in the constructor go on DefaultRequestHeaders, so every request made
        /// through this client carries them.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly IConfiguration _configuration;
        private readonly ILogger<GitCodeRetrievalService> _logger;
        /// <summary>
        /// Only GetCodeByLocation and GetFullMethodCode read or write this cache.
        /// </summary>
        private readonly Microsoft.Extensions.Caching.Memory.IMemoryCache _cache;
        /// <summary>
        /// Base for every request URL built below; it defaults to the public GitHub API when
        /// GitHub:ApiUrl is absent.
        /// </summary>
        private readonly string _apiUrl;

        public GitCodeRetrievalService(HttpClient httpClient, IConfiguration configuration, ILogger<GitCodeRetrievalService> logger, Microsoft.Extensions.Caching.Memory.IMemoryCache cache)
        {
            _httpClient = httpClient;
            _configuration = configuration;
            _logger = logger;

            // Configure GitHub API headers
            var githubToken = configuration["GitHub:Token"];
            // Both headers are added only when a token is configured, so without a token requests
            // go out with neither Authorization nor this User-Agent.
            if (!string.IsNullOrEmpty(githubToken))
            {
                // Uses the "token" scheme in the Authorization header.
                _httpClient.DefaultRequestHeaders.Add("Authorization", $"token {githubToken}");
                _httpClient.DefaultRequestHeaders.Add("User-Agent", "ExceptionAnalyzer");
            }
            _cache = cache;
            _apiUrl = configuration["GitHub:ApiUrl"] ?? "https://api.github.com";
        }

        /// <summary>
        /// Fetch file content from GitHub
        /// </summary>
        public async Task<string?> GetFileContentAsync(string owner, string repo, string filePath, string? branch = null)
        {
            try
            {
                // A null branch becomes "main"; SearchCodeAsync relies on this because it passes
                // no branch.
                branch ??= "main";
                // Owner, repo, filePath and branch are inserted into the URL exactly as given.
                var url = $"{_apiUrl}/repos/{owner}/{repo}/contents/{filePath}?ref={branch}";

                var response = await _httpClient.GetAsync(url);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning("Failed to fetch file: {StatusCode}", response.StatusCode);
                    return null;
                }

                var content = await response.Content.ReadAsStringAsync();
                // Case-insensitive matching lets the API's lowercase JSON names bind to the
                // response type's properties.
                var fileResponse = JsonSerializer.Deserialize<GitHubFileResponse>(content, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                // A reply without a content field yields null; otherwise the newline-wrapped
                // base64 body has its newlines removed and is decoded as UTF-8.
                if (fileResponse?.Content == null) return null;

                // Decode base64 content
                var decodedContent = Encoding.UTF8.GetString(
                    Convert.FromBase64String(fileResponse.Content.Replace("\n", "")));

                return decodedContent;
            }
            catch (Exception ex)
            {
                // Any exception, including malformed JSON or invalid base64, is logged and turned
                // into null like an HTTP failure.
                _logger.LogError(ex, "Error fetching file: {FilePath}", filePath);
                return null;
            }
        }

        /// <summary>
        /// Get code block around specific line
        /// </summary>
        public async Task<CodeBlock?> GetCodeBlockAsync(string owner, string repo, string filePath,
            int lineNumber, int contextLines = 15, string? branch = null)
        {
            // A failed fetch propagates as null rather than an exception, since
            // GetFileContentAsync catches its own errors.
            var content = await GetFileContentAsync(owner, repo, filePath, branch);
            if (content == null) return null;

            // Splitting on '\n' alone leaves a trailing '\r' on each line of a CRLF file; the
            // patterns in FindMethodBounds tolerate it through their trailing \s*.
            var lines = content.Split('\n');
            // lineNumber is 1-based; a line past the end of the file is taken as the last line.
            // For example, lineNumber 40 with 15 context lines gives indices 24..54, which are
            // reported as StartLine 25 and EndLine 55.
            var targetIndex = Math.Min(lineNumber, lines.Length) - 1;
            // The window is clamped to the file on both sides, so a target near the top or bottom
            // gets fewer than contextLines lines on that side.
            var startLine = Math.Max(0, targetIndex - contextLines);
            var endLine = Math.Min(lines.Length - 1, targetIndex + contextLines);
            // Try to find method boundaries
            var methodBounds = FindMethodBounds(lines, targetIndex);
            // When a method is found its bounds replace the context window entirely, so the block
            // can be longer or shorter than 2 * contextLines + 1 lines.
            if (methodBounds.HasValue)
            {
                startLine = methodBounds.Value.start;
                endLine = methodBounds.Value.end;
            }

            // The range end is exclusive, hence endLine + 1 to include the last line.
            var codeLines = lines[startLine..(endLine + 1)];
            var code = string.Join("\n", codeLines);

            // StartLine and EndLine are converted back to 1-based numbers, while TargetLine keeps
            // the caller's value even when it lay past the end of the file.
            return new CodeBlock
            {
                FilePath = filePath,
                StartLine = startLine + 1,
                EndLine = endLine + 1,
                TargetLine = lineNumber,
                Code = code,
                MethodName = ExtractMethodName(codeLines)
            };
        }

        /// <summary>
        /// Get code blocks from stack trace
        /// </summary>
        public async Task<List<CodeBlock>> GetCodeBlocksFromStackTraceAsync(string owner, string repo,
            StackTraceInfo stackTraceInfo, string? branch = null)
        {
            // Blocks are added in call-path order; frames whose file cannot be fetched are
            // silently left out.
            var codeBlocks = new List<CodeBlock>();

            // Get code for top frames in call path
            foreach (var frame in stackTraceInfo.KeyCallPath.Take(5))
            {
                // Frames without a file path are skipped but still count toward the five taken
                // above.
                if (string.IsNullOrEmpty(frame.FilePath))
                    continue;

                // Normalize file path (remove absolute path parts)
                var normalizedPath = NormalizeFilePath(frame.FilePath);

                // Stack frames use 20 context lines instead of the default 15.
                var codeBlock = await GetCodeBlockAsync(owner, repo, normalizedPath, frame.LineNumber, 20, branch);
                if (codeBlock != null)
                {
                    // The frame's own class and method names overwrite the name guessed by
                    // ExtractMethodName.
                    codeBlock.ClassName = frame.ClassName;
                    codeBlock.MethodName = frame.MethodName;
                    codeBlocks.Add(codeBlock);
                }
            }

            return codeBlocks;
        }

        /// <summary>
        /// Search for code in repository
        /// </summary>
        public async Task<List<SearchResult>> SearchCodeAsync(string owner, string repo, string query,
            string? language = null)
        {
            try
            {
                // Repository and optional language qualifiers are appended to the caller's query
                // before the whole string is escaped. For example, query "Foo", owner "a", repo
                // "b", language "csharp" gives "Foo repo:a/b language:csharp".
                var q = $"{query} repo:{owner}/{repo}";
                if (!string.IsNullOrEmpty(language))
                    q += $" language:{language}";

                var escapedQuery = Uri.EscapeDataString(q);
                // The API is asked for at most 10 hits, of which only five are used below.
                var url = $"{_apiUrl}/search/code?q={escapedQuery}&per_page=10";

                var response = await _httpClient.GetAsync(url);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning("GitHub search failed: {StatusCode}", response.StatusCode);
                    return new List<SearchResult>();
                }

                var content = await response.Content.ReadAsStringAsync();
                // No options are passed here, so default case-sensitive property matching applies,
                // unlike the file fetches.
                var searchResponse = JsonSerializer.Deserialize<GitHubSearchResponse>(content);

                var results = new List<SearchResult>();

                if (searchResponse?.Items != null)
                {
                    // Each of the first five hits costs one more request, for the whole file on
                    // the default "main" branch.
                    foreach (var item in searchResponse.Items.Take(5))
                    {
                        // Get file content for context
                        var fileContent = await GetFileContentAsync(owner, repo, item.Path);

                        // Hits whose file cannot be fetched are dropped, so fewer than five
                        // results can come back.
                        if (fileContent != null)
                        {
                            // Only the first 500 characters of each file are kept, plus "..." when
                            // cut.
                            results.Add(new SearchResult
                            {
                                FilePath = item.Path,
                                Repository = item.Repository.FullName,
                                Url = item.HtmlUrl,
                                Score = item.Score,
                                Content = TruncateContent(fileContent, 500)
                            });
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error searching code");
                return new List<SearchResult>();
            }
        }

        /// <summary>
        /// Returns 0-based inclusive (start, end) indices of the enclosing method, or null. The
        /// start is the nearest line at or above targetLine, searching at most 51 lines, that
        /// begins with a modifier and ends with ')'; a signature with its '{' on the same line does
        /// not match. From there braces are counted for up to 200 lines. For example, a start at
        /// index 10 with '{' on 11 and the matching '}' on 20 returns (10, 20). Braces inside
        /// strings or comments are counted too.
        /// </summary>
        private (int start, int end)? FindMethodBounds(string[] lines, int targetLine)
        {
            // Simple method detection by looking for method signature
            var methodPattern = @"^\s*(public|private|protected|internal|static).*\(.*\)\s*$";
            var braceCount = 0;
            var methodStart = -1;

            // Find method start
            for (int i = targetLine; i >= 0 && i >= targetLine - 50; i--)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(lines[i], methodPattern))
                {
                    methodStart = i;
                    break;
                }
            }

            // No signature found within range means the caller keeps its plain context window.
            if (methodStart == -1) return null;

            // Find method end
            for (int i = methodStart; i < lines.Length && i < methodStart + 200; i++)
            {
                var matches = System.Text.RegularExpressions.Regex.Matches(lines[i], @"[{}]");

                foreach (System.Text.RegularExpressions.Match match in matches)
                {
                    if (match.Value == "{")
                        braceCount++;
                    else if (match.Value == "}")
                        braceCount--;

                    // The i > methodStart test stops a brace pair that opens and closes on the
                    // signature line itself from ending the search there.
                    if (braceCount == 0 && i > methodStart)
                    {
                        return (methodStart, i);
                    }
                }
            }

            // Reached when braces never balance within 200 lines or before the end of the file.
            return null;
        }

        private string? ExtractMethodName(string[] codeLines)
        {
            // The greedy .* makes group 2 the last identifier followed by '(' on the line: "public
            // static int Parse(string s)" yields "Parse".
            var methodPattern = @"(public|private|protected|internal|static).*\s+(\w+)\s*\(";

            // Only the first five lines of the block are checked, since a method found by
            // FindMethodBounds starts at its first line.
            foreach (var line in codeLines.Take(5))
            {
                var match = System.Text.RegularExpressions.Regex.Match(line, methodPattern);
                if (match.Success && match.Groups.Count >= 3)
                {
                    return match.Groups[2].Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Turns an absolute build-machine path into a repository-relative guess. Prefixes are
        /// tried in array order, not by position: "C:\build\app\src\Foo.cs" becomes
        /// "C:/build/app/src/Foo.cs", "/src/" is tested first, and "src/Foo.cs" is returned. The
        /// match ignores case but the returned text keeps the original case.
        /// </summary>
        private string NormalizeFilePath(string filePath)
        {
            // Normalize path separators
            filePath = filePath.Replace("\\", "/");

            // Remove common directory prefixes
            var commonPrefixes = new[] { "/src/", "/app/", "/lib/", "/core/" };
            foreach (var prefix in commonPrefixes)
            {
                var index = filePath.IndexOf(prefix, StringComparison.OrdinalIgnoreCase);
                if (index >= 0)
                {
                    // index + 1 drops the leading slash so the result is relative.
                    return filePath.Substring(index + 1);
                }
            }

            // Return the last two path segments if no clear structure
            var parts = filePath.Split('/');
            if (parts.Length >= 2)
            {
                // With no known prefix, "/home/x/Foo.cs" becomes "x/Foo.cs"; a path with no slash
                // is returned unchanged.
                return string.Join("/", parts[^2..]);
            }

            return filePath;
        }

        /// <summary>
        /// The result can be up to maxLength + 3 characters because of the appended "...".
        /// </summary>
        private string TruncateContent(string content, int maxLength)
        {
            if (content.Length <= maxLength)
                return content;

            return content.Substring(0, maxLength) + "...";
        }
        
        public async Task<string?> GetCodeByLocation(string filePath, int lineNumber, int contextLines = 10)
        {
            try
            {
                // The key is built only from the raw arguments, so different spellings of the same
                // path are cached separately, and the configured repository and branch are not
                // part of it.
                var cacheKey = $"code_{filePath}_{lineNumber}_{contextLines}";

                // Check cache first
                if (_cache.TryGetValue(cacheKey, out string? cachedCode))
                {
                    _logger.LogDebug($"Cache hit for {filePath}:{lineNumber}");
                    return cachedCode;
                }

                // Configura la información del repositorio desde appsettings
                var owner = _configuration["GitHub:Owner"];
                var repo = _configuration["GitHub:Repository"];
                var branch = _configuration["GitHub:Branch"] ?? "main";

                // Owner and repository are required; only the branch has a default.
                if (string.IsNullOrEmpty(owner) || string.IsNullOrEmpty(repo))
                {
                    _logger.LogWarning("GitHub Owner or Repository not configured");
                    return null;
                }

                // Normalizar la ruta del archivo
                var normalizedPath = filePath.TrimStart('/').Replace('\\', '/');

                // Construir la URL correcta de la API de GitHub
                var contentsUrl = $"{_apiUrl}/repos/{owner}/{repo}/contents/{normalizedPath}?ref={branch}";

                _logger.LogInformation($"Fetching code from: {contentsUrl}");

                var response = await _httpClient.GetAsync(contentsUrl);
                
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning($"Failed to retrieve file: {filePath}, Status: {response.StatusCode}");
                    return null;
                }

                var content = await response.Content.ReadAsStringAsync();
                var fileData = JsonSerializer.Deserialize<GitFileContent>(content, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                // Empty content returns null and nothing is cached, so the next call fetches
                // again.
                if (fileData?.Content == null || string.IsNullOrEmpty(fileData.Content))
                {
                    _logger.LogWarning($"Empty file content for: {filePath}");
                    return null;
                }

                // Decodificar el contenido Base64
                var codeContent = Encoding.UTF8.GetString(
                    Convert.FromBase64String(fileData.Content));

                // The body is decoded without removing newlines first, unlike GetFileContentAsync.
                var lines = codeContent.Split('\n');

                // Calcular rango con líneas de contexto
                var startLine = Math.Max(0, lineNumber - contextLines - 1); // -1 para índice base 0
                var endLine = Math.Min(lines.Length - 1, lineNumber + contextLines - 1);

                // Extraer las líneas relevantes
                var relevantLines = lines[startLine..(endLine + 1)];

                // Agregar números de línea para mejor contexto
                var lineNumberedCode = string.Join("\n",
                    relevantLines.Select((line, idx) => $"{startLine + idx + 1,4}: {line}"));

                // Guardar en caché por 10 minutos
                _cache.Set(cacheKey, lineNumberedCode, TimeSpan.FromMinutes(10));

                _logger.LogInformation($"Successfully retrieved code from {filePath}:{lineNumber}");
                // Each line is prefixed with its 1-based number, right-aligned to four characters.
                // Only successful results are stored, with an absolute ten-minute expiry.
                return lineNumberedCode;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Error retrieving code: {filePath}:{lineNumber}");
                return null;
            }
        }

        /// <summary>
        /// Obtiene el método completo alrededor de una línea de error
        /// </summary>
        public async Task<string?> GetFullMethodCode(string filePath, int lineNumber)
        {
            try
            {
                // The "method_" prefix keeps these entries apart from GetCodeByLocation's "code_"
                // entries for the same file and line.
                var cacheKey = $"method_{filePath}_{lineNumber}";

                if (_cache.TryGetValue(cacheKey, out string? cachedCode))
                {
                    _logger.LogDebug($"Cache hit for method at {filePath}:{lineNumber}");
                    return cachedCode;
                }

                var owner = _configuration["GitHub:Owner"];
                var repo = _configuration["GitHub:Repository"];
                var branch = _configuration["GitHub:Branch"] ?? "main";

                if (string.IsNullOrEmpty(owner) || string.IsNullOrEmpty(repo))
                {
                    _logger.LogWarning("GitHub Owner or Repository not configured");
                    return null;
                }

                // Normalizar la ruta
                var normalizedPath = filePath.TrimStart('/').Replace('\\', '/');

                // Obtener el archivo completo
                var contentsUrl = $"{_apiUrl}/repos/{owner}/{repo}/contents/{normalizedPath}?ref={branch}";
                var response = await _httpClient.GetAsync(contentsUrl);

                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogWarning($"Failed to retrieve file: {filePath}");
                    return null;
                }

                var content = await response.Content.ReadAsStringAsync();
                var fileData = JsonSerializer.Deserialize<GitFileContent>(content, new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

                // An empty file returns null without logging a warning or caching anything.
                if (fileData == null || string.IsNullOrEmpty(fileData.Content))
                {
                    return null;
                }

                var codeContent = Encoding.UTF8.GetString(
                    Convert.FromBase64String(fileData.Content));
                var lines = codeContent.Split('\n');

                // Determinar el lenguaje para usar el patrón correcto
                var extension = Path.GetExtension(filePath).ToLower();
                // The pattern is chosen by file extension, ignoring case; any extension not listed
                // uses the generic modifier-based pattern. For ".py" the def line has no braces,
                // so the end is set either by the 200-line cap below or, if the file ends first,
                // by the 50-line fallback.
                string methodPattern = extension switch
                {
                    ".java" => @"^\s*(public|private|protected)\s+[\w<>[\],\s]+\s+\w+\s*\([^)]*\)(?:\s+throws\s+[\w,\s]+)?\s*\{",
                    ".cs" => @"^\s*(public|private|protected|internal)\s+(static\s+)?(async\s+)?[\w<>[\],\s]+\s+\w+\s*\([^)]*\)\s*\{?",
                    ".js" => @"^\s*(async\s+)?function\s+\w+\s*\([^)]*\)\s*\{",
                    ".ts" => @"^\s*(public|private|protected)?\s*(async\s+)?\w+\s*\([^)]*\)\s*:\s*[\w<>[\]]+\s*\{",
                    ".py" => @"^\s*def\s+\w+\s*\([^)]*\)\s*:",
                    _ => @"^\s*(public|private|protected|internal)\s+[\w<>[\],\s]+\s+\w+\s*\([^)]*\)\s*\{?"
                };

                // Buscar el inicio del método (hacia atrás desde la línea de error)
                var methodStart = -1;
                // The scan starts at the error line itself (lineNumber - 1 as a 0-based index).
                // The limit is checked after each match test, so at most 51 lines are examined. A
                // lineNumber past the end of the file makes lines[i] throw, which the catch turns
                // into null.
                for (int i = lineNumber - 1; i >= 0; i--)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(lines[i], methodPattern))
                    {
                        methodStart = i;
                        _logger.LogDebug($"Found method start at line {i + 1}");
                        break;
                    }

                    // No ir más de 50 líneas hacia atrás
                    if (lineNumber - i > 50)
                        break;
                }

                // The fallback caches under its own "code_" key with 15 context lines; no
                // "method_" entry is written on this path.
                if (methodStart == -1)
                {
                    _logger.LogWarning($"Could not find method start for {filePath}:{lineNumber}");
                    // Retornar código con contexto si no encontramos el método
                    return await GetCodeByLocation(filePath, lineNumber, 15);
                }

                // Buscar el final del método usando conteo de llaves
                var methodEnd = -1;
                var braceCount = 0;
                // foundOpenBrace is needed because patterns with an optional '{' can match a
                // signature line that has no brace, where the count is already 0 and would
                // otherwise end the method at once.
                var foundOpenBrace = false;

                for (int i = methodStart; i < lines.Length; i++)
                {
                    var line = lines[i];

                    // Contar llaves
                    foreach (char c in line)
                    {
                        if (c == '{')
                        {
                            braceCount++;
                            foundOpenBrace = true;
                        }
                        else if (c == '}')
                        {
                            braceCount--;
                        }
                    }

                    // Si encontramos una llave de apertura y el contador llega a 0, encontramos el final
                    if (foundOpenBrace && braceCount == 0)
                    {
                        // methodEnd is the line whose closing brace brings the count back to zero
                        // after at least one '{'.
                        methodEnd = i;
                        _logger.LogDebug($"Found method end at line {i + 1}");
                        break;
                    }

                    // Límite de seguridad: no más de 200 líneas por método
                    if (i - methodStart > 200)
                    {
                        // The cap is tested after the line is counted, so it first applies at
                        // methodStart + 201, giving a block of 202 lines.
                        methodEnd = i;
                        _logger.LogWarning($"Method too long, truncating at line {i + 1}");
                        break;
                    }
                }

                // Still -1 only when the file ends before the braces balance and before the cap is
                // reached.
                if (methodEnd == -1)
                {
                    _logger.LogWarning($"Could not find method end for {filePath}:{lineNumber}");
                    // Extraer al menos 50 líneas desde el inicio del método
                    methodEnd = Math.Min(methodStart + 50, lines.Length - 1);
                }

                // Extraer el método completo
                var methodLines = lines[methodStart..(methodEnd + 1)];
                // Line numbers are 1-based and formatted like GetCodeByLocation's output, so
                // callers get the same shape from either method.
                var methodCode = string.Join("\n",
                    methodLines.Select((line, idx) => $"{methodStart + idx + 1,4}: {line}"));

                // Guardar en caché por 10 minutos
                _cache.Set(cacheKey, methodCode, TimeSpan.FromMinutes(10));

                // The reported count is inclusive of both the start and end lines.
                _logger.LogInformation($"Successfully retrieved full method from {filePath}:{lineNumber} ({methodEnd - methodStart + 1} lines)");
                return methodCode;
            }
            catch (Exception ex)
            {
                // Any exception, including invalid base64 or an out-of-range slice, is logged and
                // returned as null without caching.
                _logger.LogError(ex, $"Error retrieving method code: {filePath}:{lineNumber}");
                return null;
            }
        }
    }
}
