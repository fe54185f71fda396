/*
 * Runs a metric trend analysis end to end. It reads the CSV exports in the content root's
 * metric-trend folder and condenses them into a per-project summary JSON. That summary goes inside
 * a fixed Korean prompt to whichever one of three LLM providers configuration enables. The summary
 * and the raw answer are then stored through the repository, and the answer is returned parsed as
 * a MetricTrendResponse. The provider is chosen by three Y/N flags read once in the constructor,
 * and exactly one must be "Y" or the analysis returns null. The other four methods hand their
 * arguments straight to the repository to list, count, fetch and delete stored results.
 */
using AIAgentServer.Helpers.Filters;
using AIAgentServer.Helpers.Integration;
using AIAgentServer.Helpers.MetricTrend;
using AIAgentServer.Models.MetricTrendDTO;
using AIAgentServer.Repositories;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;

namespace AIAgentServer.Services
{
    /// <summary>
    /// Every field is assigned in the constructor and is readonly afterwards, so an instance needs
    /// no setup beyond construction. The only per-run data lives in locals inside the analysis
    /// method.
    /// </summary>
    public class MetricTrendAnalyzerService : IMetricTrendAnalyzerService
    {
        /// <summary>
        /// Only the catch block of the analysis method writes to this logger; the pass-through
        /// methods log nothing.
        /// </summary>
        private readonly ILogger<MetricTrendAnalyzerService> _logger;
        /// <summary>
        /// Receives each analysis result as a creation date, the summary JSON and the raw model
        /// answer. It also serves the listing, counting, lookup and deletion methods at the end of
        /// the class.
        /// </summary>
        private readonly IMetricTrendAnalyzerRepository _metricTrendAnalyzerRepository;
        /// <summary>
        /// _ollamaActive, _geminiActive and _openAiActive hold the raw configuration text. The
        /// analysis compares them with "Y" and "N" by exact, case-sensitive equality, so a value
        /// such as "y" or "true" matches neither and counts as neither on nor off.
        /// </summary>
        private readonly string _ollamaActive;
        private readonly string _geminiActive;
        private readonly string _openAiActive;

        /// <summary>
        /// One client per provider. In a given run only the client whose flag is the sole "Y" is
        /// called.
        /// </summary>
        private readonly IOpenAIService _openAIService;
        private readonly IGeminiService _geminiService;
        private readonly IOllamaService _ollamaService;

        /// <summary>
        /// Its ContentRootPath anchors the metric-trend folder, which holds both the CSV input and
        /// the summary.json output.
        /// </summary>
        private readonly IWebHostEnvironment _webHostEnvironment;
        /// <summary>
        /// Consulted at the start of each analysis for a cached project list.
        /// </summary>
        private readonly IMemoryCache _memoryCache;

        /// <summary>
        /// Stores the injected dependencies and reads the three provider flags once. Later changes
        /// to configuration do not switch providers for an instance that already exists.
        /// </summary>
        public MetricTrendAnalyzerService(
            IMetricTrendAnalyzerRepository metricTrendAnalyzerRepository,
            ILogger<MetricTrendAnalyzerService> logger,
            IHttpContextAccessor httpContextAccessor,
            IWebHostEnvironment webHostEnvironment,
            IConfiguration configuration,
            IHttpClientFactory httpClientFactory,
            IOpenAIService openAIService,
            IGeminiService geminiService,
            IOllamaService ollamaService,
            IMemoryCache memoryCache
            )
        {
            _metricTrendAnalyzerRepository = metricTrendAnalyzerRepository;
            _logger = logger;
            _webHostEnvironment = webHostEnvironment;
            // A missing key yields "N", so an absent key never counts as enabled. Example: with
            // only Ollama:Active set to "Y", the other two default to "N" and the Ollama branch is
            // chosen.
            _openAiActive = configuration["OpenAI:Active"] ?? "N";
            _ollamaActive = configuration["Ollama:Active"] ?? "N";
            _geminiActive = configuration["Gemini:Active"] ?? "N";
            _openAIService = openAIService;
            _geminiService = geminiService;
            _ollamaService = ollamaService;
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// The steps run in this order: folder setup, CSV check, summary building, debug dump, then
        /// one provider branch that prompts, persists and parses. The order matters because the
        /// repository row is written before parsing, so a malformed model answer is still stored
        /// even though the call then fails.
        /// </summary>
        public async Task<MetricTrendResponse> AnalyzeMetricTrendAsync()
        {
            //전체 프로젝트 리스트를 캐시에서 가져오기.
           _memoryCache.TryGetValue("WhatapProjectInfoList", out ProjectList? projectListCache);

            // Everything that can fail goes to the single catch below, which logs and rethrows.
            // That includes the deliberate FileNotFoundException, the provider call, the
            // repository write and JSON parsing.
            try
            {
                // The path is combined with the content root rather than the working directory, so
                // the folder location does not depend on how the process was launched.
                string exportDir = Path.Combine(_webHostEnvironment.ContentRootPath, "metric-trend");
                // CreateDirectory does nothing when the folder already exists. On a first run it
                // creates an empty folder, so the file search finds nothing and the call ends with
                // the FileNotFoundException below rather than a missing-directory error.
                Directory.CreateDirectory(exportDir);

                // The "*.csv" pattern keeps the summary.json written below from being picked up as
                // input on the next run.
                var csvFiles = Directory.GetFiles(exportDir, "*.csv");

                // With zero CSV files there is nothing to summarise. The exception passes through
                // the catch, is logged, and reaches the caller.
                if (csvFiles.Length == 0)
                {
                    // This exception has no inner exception, so the catch logs this Korean message
                    // followed by the stack trace.
                    throw new FileNotFoundException("메트릭 파일이 없습니다.");
                }

                // The CSV array is used only for the emptiness check above. The builder receives
                // the directory path and reads from it itself, using the summarizer instance
                // passed to its constructor.
                var summarizer = new MetricSummarizer();
                var builder = new SummaryJsonBuilder(summarizer);
                var projectSummaries = builder.BuildProjectSummaries(exportDir);
                // The summaries become a payload object and then a JSON string. That same string
                // is embedded in the prompt and stored with the answer, so the stored input is
                // exactly the text the model saw.
                var payload = LlmPayloadFactory.ToLlmPayload(projectSummaries);
                string summaryJson = LlmPayloadFactory.ToJsonString(payload);

                // File.WriteAllText replaces summary.json on each run, so the file holds only the
                // latest summary. An empty summary skips the write but does not stop the run: the
                // prompt is still built and sent with nothing where the data would be.
                if (!string.IsNullOrEmpty(summaryJson)) {
                    //summary.json 파일에 저장.(디버깅 목적)
                    File.WriteAllText(Path.Combine(_webHostEnvironment.ContentRootPath, "metric-trend", $"summary.json"), summaryJson);
                }

                // modelAnswer holds the raw text returned by whichever provider branch runs. It is
                // stored verbatim and then parsed into the response.
                string modelAnswer = string.Empty;

                //Ollama 서비스 사용
                if (_ollamaActive == "Y" && _geminiActive == "N" && _openAiActive == "N")
                {
                    // This prompt places the summary in the middle of the instructions. It asks
                    // only for CPU, DISK, NETWORK-IN and NETWORK-OUT, with network overview values
                    // converted from bytes/sec to Mbytes/sec and trend limited to one of three
                    // Korean words. Unlike the other two prompts it has no HEAP section. Each
                    // doubled quote is a verbatim-string escape that sends one quote character.
                    string prompt = @"
                        당신은 인프라 성능 분석가입니다.

                        입력: 여러 프로젝트에 대한 JSON 데이터입니다.
                        각 프로젝트는 CPU, DISK, NETWORK-IN, NETWORK-OUT메트릭을 포함하며,
                        각 메트릭에는 mean, max, min, missing_rate, weekly_averages, anomaly_timestamps, sampled_series 값이 포함됩니다.

                        anomaly_timestamps는 EWMA(지수 가중 이동 평균) + Change Point Detection(CUSUM) 기반 알고리즘으로 감지된 시점입니다.
                        따라서 anomaly 설명 시 아래 내용을 반영하십시오:

                        - 단발성 스파이크가 아니라, 최근 패턴 대비 평균에서 유의미하게 벗어난 시점임
                        - EWMA는 노이즈를 제거하고 추세 기반으로 이상을 평가함
                        - CUSUM은 평균 자체가 변하는 구조적 변화(변화점)를 감지함
                        - anomaly_timestamps는 이 두 알고리즘의 조합으로 도출된 중요한 이벤트임

                        " + summaryJson + @"

                        작업:
                        입력된 JSON을 기반으로 각 프로젝트에 대한 분석 결과 JSON을 생성하십시오.
                        각 프로젝트는 다음 구조를 따라야 합니다.

                        출력 JSON 구조 규칙:

                        1. project_analysis: 프로젝트별 분석 결과 배열
                            - project_name
                            - metrics:
                                CPU, DISK, NETWORK-IN, NETWORK-OUT 각각 포함
                                    - overview:
                                        mean, max, min, missing_rate, weekly_averages, sampled_series 포함
                                    - anomalies:
                                        anomalies 항목에는 각 anomaly timestamp에 대해 간단한 설명을 한국어로 작성
                                    - trend:
                                        weekly_averages와 sampled_series의 변화 패턴을 바탕으로
                                        반드시 다음 중 하나로만 선택하여 출력:
                                        ""상승""
                                        ""하락""
                                        ""안정""

                        2. metric_summary:
                            - general_pattern: 주요 패턴 총평
                            - risk_factors: 위험 가능성 목록
                            - recommendations: 권장 조치 목록

                        3. overall_summary:
                            - common_trends: 여러 프로젝트에 공통적으로 나타나는 경향을 한줄로 정리
                            - global_recommendations: 전체 시스템에 대한 권장 조치을 한줄로 정리

                        규칙:
                        - CPU 메트릭은 CPU USAGE, DISK 메트릭은 DISK SPACE USAGE, NETWORK-IN메트릭은 NETWORK Traffic In, NETWORK-OUT메트릭은 NETWORK Traffic Out를 의미합니다. 
                        - weekly_averages와 sampled_series는 결과 JSON에 반드시 그대로 포함해야 합니다.
                        - trend는 반드시 ""상승"", ""하락"", ""안정"" 중 하나의 단어만 사용합니다.
                        - 모든 설명은 한국어로 작성합니다.
                        - 출력에는 유효한 JSON만 포함하며, JSON 밖의 텍스트(설명, 문장, 코드블록 등)는 포함하지 않습니다.
                        - NETWORK overview상의 수치는 bytes/sec 로써 Mbytes/sec로 환산해서 제공해야 합니다. 
                        - common_trends와 global_recommendations는 반드시 ""단일 문자열(string)""로만 출력해야 합니다. 절대로 배열(list), 객체(object), 여러 줄 문자열을 사용하지 않습니다.
                        ";

                    // Ollama에 전송
                    modelAnswer = await _ollamaService.AnalyzeAsync(prompt, CancellationToken.None);
                    // Local server time formatted as year-month-day with dashes, so every run on
                    // the same local day gets the same date value.
                    string createdDate = String.Format("{0:yyyy-MM-dd}", DateTime.Now);

                    // The write happens before parsing, so the input and the raw answer are kept
                    // even when the answer is not valid JSON for the response type.
                    await _metricTrendAnalyzerRepository.AddAsync(createdDate, summaryJson, modelAnswer);

                    // Newtonsoft throws when the text is not valid JSON, for example when the
                    // model wraps its answer in a code block. With default settings, keys that
                    // match no property are ignored, so a drift in the answer's field names can
                    // leave response fields empty instead of failing.
                    return JsonConvert.DeserializeObject<MetricTrendResponse>(modelAnswer);
                } else if (_ollamaActive == "N" && _geminiActive == "Y" && _openAiActive == "N")
                {
                    // This prompt puts the schema and rules first and appends the summary after a
                    // line break at the very end. It asks for a HEAP section in addition to the
                    // four metrics above. It also lets trend carry a short explanation after the
                    // keyword and gives a one-sentence pattern for each anomaly timestamp.
                    string prompt = @"
                                    당신은 인프라 성능 분석 전문가이다.
                                    입력으로 제공된 CPU, HEAP, DISK, NETWORK 메트릭 요약(JSON)을 분석하여
                                    정해진 JSON 스키마와 데이터 타입을 절대적으로 준수하며 출력해야 한다.

                                    Gemini는 아래 모든 규칙을 반드시 지켜야 한다.

                                    ====================================================================================================
                                    🔒 JSON 스키마 (필드 추가/삭제/변경 금지)
                                    ====================================================================================================
                                    {
                                        """"project_analysis"""": [
                                        {
                                            """"project_name"""": """"string"""",
                                            """"metrics"""": {
                                            """"CPU"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"HEAP"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"DISK"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"NETWORK-IN"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"NETWORK-OUT"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            }
                                            },
                                            """"metric_summary"""": {
                                            """"general_pattern"""": """"string"""",
                                            """"risk_factors"""": [""""string""""],
                                            """"recommendations"""": [""""string""""]
                                            }
                                        }
                                        ],
                                        """"overall_summary"""": {
                                        """"common_trends"""": """"string"""",
                                        """"global_recommendations"""": """"string""""
                                        }
                                    }

                                    ====================================================================================================
                                    🔒 Gemini 타입·형식 강제 규칙
                                    ====================================================================================================
                                    - overview는 mean / max / min / missing_rate / weekly_averages / sampled_series 를 반드시 포함
                                    - anomalies는 string 배열 ONLY (중첩 배열, 객체, null 불가)
                                    - trend는 """"상승"""", """"하락"""", """"안정"""" 중 하나 (설명 추가 가능)
                                    - common_trends, global_recommendations는 반드시 단일 문자열
                                    - JSON ONLY 출력 (설명·텍스트·주석 금지)

                                    ====================================================================================================
                                    📌 anomaly 설명 규칙 (EWMA 기반)
                                    ====================================================================================================
                                    각 anomaly_timestamps 요소는 한 문장으로 표현:
                                    예: """"2025-11-18 05:00 - EWMA 기준 이상 감지""""

                                    ====================================================================================================
                                    📌 JVM HEAP 설명 규칙 (단순/정확 버전)
                                    ====================================================================================================
                                    - weekly_averages 상승 → 메모리 릭 가능성
                                    - GC 이후 바닥선 지속 상승 → Old Gen 축적
                                    - 급락 반복 → Full GC 가능성
                                    - 톱니형 유지 → GC 정상

                                    trend 예:
                                    - """"상승 - 바닥선 상승 → 릭 의심""""
                                    - """"안정 - 규칙적 GC 패턴""""

                                    ====================================================================================================
                                    📌 metric_summary 작성 규칙
                                    ====================================================================================================
                                    - general_pattern: 1개의 문자열
                                    - risk_factors: 문자열 배열
                                    - recommendations: 문자열 배열

                                    반드시 유효한 JSON만 출력.
                                    "";" + Environment.NewLine + summaryJson;

                    //Gemini에 전송
                    modelAnswer = await _geminiService.AnalyzeAsync(prompt, CancellationToken.None);
                    // Taken after the provider call returns, so a call that starts before local
                    // midnight and finishes after it records the later day.
                    string createdDate = String.Format("{0:yyyy-MM-dd}", DateTime.Now);


                    // Persists the summary and the raw Gemini answer before parsing, as the other
                    // branches do, so a failed parse still leaves a stored row.
                    await _metricTrendAnalyzerRepository.AddAsync(createdDate, summaryJson, modelAnswer);

                    // Returning here bypasses the trailing null return. A parse failure throws
                    // into the catch, where it is logged and rethrown.
                    return JsonConvert.DeserializeObject<MetricTrendResponse>(modelAnswer);

                } else if (_ollamaActive == "N" && _geminiActive == "N" && _openAiActive == "Y") {
                    // Like the Gemini prompt, this one appends the summary after the rules and
                    // includes HEAP. It additionally requires weekly_averages to be a three-number
                    // array and gives more detailed wording rules for anomalies and heap patterns.
                    string prompt = @"
                                    당신은 인프라 성능 분석가이자 데이터 과학자이다.
                                    입력으로 여러 프로젝트의 CPU, HEAP, DISK, NETWORK 메트릭 요약(JSON)을 분석하고,
                                    반드시 엄격한 JSON 스키마에 맞추어 결과를 생성한다.

                                    GPT는 아래 요구사항을 절대적으로 준수해야 한다.

                                    ====================================================================================================
                                    🔒 출력 JSON 스키마 (스키마 변경 금지)
                                    ====================================================================================================
                                    {
                                        """"project_analysis"""": [
                                        {
                                            """"project_name"""": """"string"""",
                                            """"metrics"""": {
                                            """"CPU"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"HEAP"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"DISK"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"NETWORK-IN"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            },
                                            """"NETWORK-OUT"""": {
                                                """"overview"""": {
                                                """"mean"""": number,
                                                """"max"""": number,
                                                """"min"""": number,
                                                """"missing_rate"""": """"string"""",
                                                """"weekly_averages"""": [number, number, number],
                                                """"sampled_series"""": [number]
                                                },
                                                """"anomalies"""": [""""string""""],
                                                """"trend"""": """"string""""
                                            }
                                            },
                                            """"metric_summary"""": {
                                            """"general_pattern"""": """"string"""",
                                            """"risk_factors"""": [""""string""""],
                                            """"recommendations"""": [""""string""""]
                                            }
                                        }
                                        ],
                                        """"overall_summary"""": {
                                        """"common_trends"""": """"string"""",
                                        """"global_recommendations"""": """"string""""
                                        }
                                    }

                                    ====================================================================================================
                                    🔒 타입 및 구조 강제 규칙 (GPT는 반드시 준수해야 함)
                                    ====================================================================================================
                                    - overview는 반드시 아래 6개 필드를 포함해야 한다:
                                        mean, max, min, missing_rate, weekly_averages, sampled_series
                                    - weekly_averages는 길이 3의 숫자 배열이어야 한다.
                                    - sampled_series는 숫자 배열이어야 한다.
                                    - anomalies는 반드시 string 배열 ([]string) 이어야 한다.
                                        (배열 안에 배열, 객체, 숫자, null 금지)
                                    - trend는 반드시 아래 중 하나: """"상승"""", """"하락"""", """"안정"""" (설명 추가 가능)
                                    - common_trends와 global_recommendations는 반드시 단일 문자열(string)
                                    - JSON 외 텍스트 출력 금지

                                    ====================================================================================================
                                    📌 anomaly 설명 규칙 (EWMA + Change Point 기반)
                                    ====================================================================================================
                                    각 anomaly_timestamps 항목을 기반으로 다음 형식으로 변환한다:
                                    """"YYYY-MM-DD HH:mm - EWMA·변화점 기준 이상 감지""""
                                    """"2025-11-18 05:00 - 최근 평균 대비 급상승(EWMA 상한선 초과)""""

                                    ====================================================================================================
                                    📌 JVM HEAP 상세 분석 규칙 (메모리 릭 / GC 패턴)
                                    ====================================================================================================
                                    - weekly_averages가 3주 연속 증가 → 메모리 릭 의심
                                    - sampled_series에서 GC 이후 바닥선 상승 → Old Gen 축적 가능성
                                    - 규칙적인 톱니형 패턴 유지 → GC 패턴 정상
                                    - 급락 반복 → Full GC 가능성
                                    - GC 이후 회수율 감소 → 릭 가능성 증가

                                    Heap trend 예시:
                                    - """"상승 - GC 이후 바닥선 상승으로 메모리 릭 강하게 의심""""
                                    - """"안정 - 규칙적 GC 톱니 패턴 유지""""

                                    Heap anomalies 예시:
                                    - """"2025-11-19 05:00 - GC 후 회수 부족(EWMA 기준 감지)""""

                                    ====================================================================================================
                                    📌 metric_summary 규칙
                                    ====================================================================================================
                                    - general_pattern: 프로젝트 전체 성능 패턴 요약
                                    - risk_factors: 위험 요소 배열(string[])
                                    - recommendations: 튜닝/확장/조치 권장 사항 배열(string[])

                                    ====================================================================================================
                                    📌 overall_summary 규칙
                                    ====================================================================================================
                                    - common_trends: 전체 시스템 전반 흐름
                                    - global_recommendations: 전체 시스템 운영 개선 방향

                                    반드시 유효한 JSON ONLY 출력.
                                    "";" + Environment.NewLine + summaryJson;

                    //OpenAI에 전송
                    modelAnswer = await _openAIService.AnalyzeAsync(prompt, CancellationToken.None);
                    // All three branches share the same date, persist and parse sequence. A change
                    // to how results are dated, stored or returned in one branch therefore needs
                    // the same change in the other two.
                    string createdDate = String.Format("{0:yyyy-MM-dd}", DateTime.Now);


                    // Stored before parsing for the same reason as in the other branches.
                    await _metricTrendAnalyzerRepository.AddAsync(createdDate, summaryJson, modelAnswer);

                    // Parsed into the same response type as the other two providers' answers.
                    return JsonConvert.DeserializeObject<MetricTrendResponse>(modelAnswer);
                }

            } catch (Exception ex) {
                // Because + binds tighter than ??, the message is the inner exception's message
                // alone when one exists. Only when there is no inner exception does it become the
                // outer message, CRLF, then the stack trace. Example: a wrapped network error logs
                // just the inner text, with no stack trace.
                _logger.LogError($"{nameof(AnalyzeMetricTrendAsync)} Error : {ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace}");
                // The bare throw keeps the original stack trace, so callers see the real failure
                // point rather than this catch.
                throw;
            }
            // Reached only when the flags do not select exactly one provider, such as Gemini and
            // OpenAI both "Y", or all three "N". By then summary.json has already been written,
            // but no provider is called and nothing is stored.
            return null;
        }

        /// <summary>
        /// Deletion is keyed by both id and project name. Both go unchanged to the repository, and
        /// its result is returned as is.
        /// </summary>
        public async Task<bool> DeleteAsync(string id, string projectName)
        {
            return await _metricTrendAnalyzerRepository.DeleteAsync(id, projectName);
        }

        /// <summary>
        /// Paging is left entirely to the repository through the given filter, with nothing cached
        /// or checked here.
        /// </summary>
        public async Task<List<MetricTrendList>> GetAllAsync(PaginationFilter filter)
        {
            return await _metricTrendAnalyzerRepository.GetAllAsync(filter);
        }

        /// <summary>
        /// Returns the stored result exactly as the repository builds it; the saved model answer is
        /// not re-parsed here.
        /// </summary>
        public async Task<MetricTrendResponse> GetByIdAsync(string id, string projectName)
        {
            return await _metricTrendAnalyzerRepository.GetByIdAsync(id, projectName);

        }

        /// <summary>
        /// The total comes straight from the repository and, unlike GetAllAsync, takes no filter.
        /// </summary>
        public async Task<int> GetCountAsync()
        {
            return await _metricTrendAnalyzerRepository.GetCountAsync();
        }

    }
}
