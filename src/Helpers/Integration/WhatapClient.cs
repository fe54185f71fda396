/*
 * Calls the Whatap open API and turns its answers into the integration DTOs. Every request method
 * follows one pattern: take a fresh named client from the injected IHttpClientFactory, add the
 * token header (and, for every call except GetProjectInfo, the project code header), append a
 * fixed path to WhatApUrl, send a GET, and on success deserialize the body with Newtonsoft.Json. A
 * non-success status is logged with its body and raised as a BizException, and every exception is
 * logged in the catch and rethrown. WhatApUrl is the only state shared between calls. Two host
 * endpoints are read as raw text, and the CPU usage answer has its Values string split into
 * per-server entries.
 */
using Microsoft.ML.Data;
using Newtonsoft.Json;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Net.Http;

namespace AIAgentServer.Helpers.Integration
{
    /// <summary>
    /// Holds no HttpClient of its own: each method creates one, uses it for a single GET and
    /// disposes it before returning, so requests share nothing but WhatApUrl and the factory.
    /// </summary>
    public class WhatapClient : IDisposable, IWhatapClient
    {
        /// <summary>
        /// One static NLog logger for the class; every method writes its errors and debug traces
        /// here.
        /// </summary>
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set by Dispose(bool) and read only there, to make a second Dispose return at once.
        /// </summary>
        bool IsDisposed;

        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// The factory must have a client registered under "MyApiClient"; every request method asks
        /// for that name and relies on its configuration.
        /// </summary>
        public WhatapClient(IHttpClientFactory httpClientFactory) {
            _httpClientFactory = httpClientFactory;
        }

        public string WhatApUrl { get; set; } = null;

        /// <summary>
        /// Lists the account's projects; it sends only the account token, with no project code
        /// header, unlike every other request here.
        /// </summary>
        public async Task<ProjectList> GetProjectInfo(string accountApiToken)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                // The header goes on this call's own client only, since each CreateClient call
                // returns a new HttpClient, so tokens from earlier calls never pile up.
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", accountApiToken);

                // UriBuilder is used only to parse and print the joined string here;
                // GetServerCpuUsageHistory also sets its Query.
                var uriBuilder = new UriBuilder(WhatApUrl + "/open/api/json/projects");
                var requestUri = uriBuilder.ToString();

                using var response = await httpClient.GetAsync(requestUri);

                // The error body is read and logged before throwing, since the BizException
                // carries only a fixed message. The catch below then logs this exception a second
                // time before rethrowing it.
                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetProjectInfo Error Message:" + s);
                    throw new Exceptions.BizException($"GetProjectInfo Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();

                // This is Newtonsoft's serializer with default settings, reading straight from the
                // response stream instead of buffering a string; JSON property names are matched
                // to the DTO as Newtonsoft defaults allow.
                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<ProjectList>(new JsonTextReader(streamReader));
                // Touching Data means a body that deserializes to null or lacks Data throws here;
                // the catch logs and rethrows it instead of returning null.
                _logger.Debug("GetProjectInfo:" + jsonResult.Data.Count);
                return jsonResult;
            }
            catch (Exception ex)
            {
                // Plain throw keeps the original stack trace, so callers see the BizException or
                // the parse or network error unchanged.
                _logger.Error("GetProjectInfo Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Same pattern as GetProjectInfo, but scoped to one project by its token and the project
        /// code header.
        /// </summary>
        public async Task<AgentList> GetAgentInfo(string projectApiToken, string projectCode)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/json/agents");
                var requestUri = uriBuilder.ToString();

                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetAgentInfo Error Message:" + s);
                    throw new Exceptions.BizException($"GetAgentInfo Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();

                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<AgentList>(new JsonTextReader(streamReader));
                _logger.Debug("GetAgentInfo:" + jsonResult.Data.Count);
                return jsonResult;
            }
            catch (Exception ex)
            {
                _logger.Error("GetAgentInfo Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Reads the project's spot values from "/open/json/spot"; GetApmSpotDetail reads the
        /// "/open/api/json/spot" path into a different type.
        /// </summary>
        public async Task<AgentSpot> GetAgentSpotInfo(string projectApiToken, string projectCode)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/json/spot");
                var requestUri = uriBuilder.ToString();

                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetAgentSpotInfo Error Message:" + s);
                    throw new Exceptions.BizException($"GetAgentSpotInfo Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();

                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<AgentSpot>(new JsonTextReader(streamReader));
                // Logs Host, so a null result throws here and is rethrown.
                _logger.Debug("GetAgentSpotInfo:" + jsonResult.Host);
                return jsonResult;
            }
            catch (Exception ex)
            {
                _logger.Error("GetAgentSpotInfo Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Returns a single value as text instead of a DTO, picked out of the raw body line by
        /// line; it returns null when the body is empty or no line holds "values".
        /// </summary>
        public async Task<string> GetHostTotal(string projectApiToken, string projectCode)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/json/host");
                var requestUri = uriBuilder.ToString();

                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetHostTotal Error Message:" + s);
                    throw new Exceptions.BizException($"GetHostTotal Query API 호출 시 오류가 발생했습니다.");
                }

                string result = await response.Content.ReadAsStringAsync();
                _logger.Debug("GetHostTotal:" + result);

                if (!string.IsNullOrEmpty(result))
                {
                    // The scan works line by line, so it only finds the value when the "values"
                    // pair sits on its own line of the body.
                    foreach (var item in result.Split(new char[] { '\n' }))
                    {
                        if (item.Contains("values"))
                        {
                            // Keeps only the text between the first and second colon, then strips
                            // quote characters at both ends and trailing commas. For the line
                            // "values":12, the piece after the colon is 12, and the result is 12.
                            return item.Split(':')[1].Trim('\"').TrimEnd(',');
                        }
                    }
                }

                // Reached on an empty body or when no line mentions "values"; callers get null,
                // not an exception.
                return null;
            }
            catch (Exception ex)
            {
                _logger.Error("GetHostTotal Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Same raw-text scan as GetHostTotal, against the cpucore endpoint.
        /// </summary>
        public async Task<string> GetHostCpuCoreTotal(string projectApiToken, string projectCode)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/json/cpucore");
                var requestUri = uriBuilder.ToString();

                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetHostCpuCoreTotal Error Message:" + s);
                    throw new Exceptions.BizException($"GetHostCpuCoreTotal Query API 호출 시 오류가 발생했습니다.");
                }

                string result = await response.Content.ReadAsStringAsync();
                _logger.Debug("GetHostCpuCoreTotal:" + result);

                if (!string.IsNullOrEmpty(result))
                {
                    foreach (var item in result.Split(new char[] { '\n' }))
                    {
                        if (item.Contains("values"))
                        {
                            // For a line "values":8, this returns 8, exactly as in GetHostTotal.
                            return item.Split(':')[1].Trim('\"').TrimEnd(',');
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                _logger.Error("GetHostCpuCoreTotal Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Deserializes the server list and logs its Pname, so a null result throws and is
        /// rethrown.
        /// </summary>
        public async Task<ServerList> GetServerInfo(string projectApiToken, string projectCode)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/json/sm_servers");
                var requestUri = uriBuilder.ToString();

                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetServerInfo Error Message:" + s);
                    throw new Exceptions.BizException($"GetServerInfo Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();

                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<ServerList>(new JsonTextReader(streamReader));
                _logger.Debug("GetServerInfo:" + jsonResult.Pname);
                return jsonResult;
            }
            catch (Exception ex)
            {
                _logger.Error("GetServerInfo Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Besides deserializing, fills CpuUsageList by parsing the Values string, which holds all
        /// servers' usage in one JSON object.
        /// </summary>
        public async Task<ServerCpuUsageList> GetServerCpuUsage(string projectApiToken, string projectCode)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/json/infra_cpu");
                var requestUri = uriBuilder.ToString();
                

                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetServerCpuUsage Error Message:" + s);
                    throw new Exceptions.BizException($"GetServerCpuUsage Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();

                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<ServerCpuUsageList>(new JsonTextReader(streamReader));
                _logger.Debug("GetServerCpuUsage:" + jsonResult.Pname);

                // A null Values throws here and is logged and rethrown by the catch. An empty
                // object "{}" holds no name:value pair and gives an empty list.
                if (jsonResult.Values.Contains(':')) {
                    // Splitting on every comma gives one "name":value pair per item. For Values
                    // {"web01":12.3,"db01":7} the items are {"web01":12.3 and "db01":7}.
                    foreach (var item in jsonResult.Values.Split(new char[] { ',' }))
                    {
                        var cpuValue = new CpuValue();
                        // The name is the part before the first colon with all quotes removed and
                        // a leading brace trimmed, so {"web01":12.3 gives web01.
                        cpuValue.Server = item.Split(':')[0].Replace("\"", "").TrimStart('{');
                        // The trailing brace is trimmed before parsing; 12.3 becomes "12.30" and
                        // 7} becomes "7.00". float.Parse reads with the current culture and throws
                        // on text it can't read, which the catch logs and rethrows.
                        cpuValue.CpuUsage = float.Parse(item.Split(':')[1].TrimEnd('}')).ToString("F2"); //소수점 둘째짜리까지
                        jsonResult.CpuUsageList.Add(cpuValue);
                    }
                }

                return jsonResult;
            }
            catch (Exception ex)
            {
                _logger.Error("GetServerCpuUsage Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Fetches statistics for one oid between two times; both times go through
        /// Util.ConvertToUnixTimestamp before being put in the query.
        /// </summary>
        public async Task<ServerStatistics> GetServerCpuUsageHistory(string projectApiToken, string startTime, string endTime, int oid, string projectCode)
        {
            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/json/stat/sm_stat");
                // Each converted timestamp gets "000" appended as text, making it a thousand times
                // larger: a conversion result of 1700000000 is sent as stime=1700000000000. The
                // filter value and oid are passed through unchanged.
                uriBuilder.Query = $"stime={Util.ConvertToUnixTimestamp(startTime)}000&etime={Util.ConvertToUnixTimestamp(endTime)}000&filter=s5&oid={oid}";

                var requestUri = uriBuilder.ToString();

                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetServerCpuUsageHistory Error Message:" + s);
                    throw new Exceptions.BizException($"GetServerCpuUsageHistory Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();

                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<ServerStatistics>(new JsonTextReader(streamReader));
                // A null result or a null servers list throws here and is rethrown by the catch.
                _logger.Debug("ServerCpuUsageHistory:" + jsonResult.servers.Count);
                return jsonResult;
            }
            catch (Exception ex)
            {
                _logger.Error("GetServerCpuUsageHistory Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Unlike the other deserializing methods, this one logs nothing about the result, so a
        /// body that deserializes to null is returned as null.
        /// </summary>
        public async Task<WhatapSpotDetail> GetApmSpotDetail(string projectApiToken, string projectCode)
        {

            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                var uriBuilder = new UriBuilder(WhatApUrl + "/open/api/json/spot");

                var requestUri = uriBuilder.ToString();

                // Logs an equivalent curl command for reproducing the call by hand; the token is
                // masked as *** while the project code is shown.
                _logger.Debug($"GetApmSpotDetail : curl -L -w \"\\n\" -H \"x-whatap-token:***\" -H \"x-whatap-pcode:{projectCode}\" \"{requestUri}\"");
                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetApmSpotDetail Error Message:" + s);
                    throw new Exceptions.BizException($"GetApmSpotDetail Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();
                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<WhatapSpotDetail>(new JsonTextReader(streamReader));
                // Fields missing from the JSON keep WhatapSpotDetail's initial values, "0" for
                // most counters.
                return jsonResult;
            }
            catch (Exception ex)
            {
                _logger.Error("GetApmSpotDetail Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Reads the exception history for a time window; the window is part of the path, not the
        /// query string.
        /// </summary>
        public async Task<WhatApExceptionHistory> GetApmExceptionHistory(string projectApiToken, string startTime, string endTime, string projectCode)
        {

            try
            {
                using HttpClient httpClient = _httpClientFactory.CreateClient("MyApiClient");
                httpClient.DefaultRequestHeaders.Add("x-whatap-token", projectApiToken);
                httpClient.DefaultRequestHeaders.Add("x-whatap-pcode", projectCode);

                // Both timestamps get "000" appended as in GetServerCpuUsageHistory and become two
                // path segments: start first, then end.
                var uriBuilder = new UriBuilder($"{WhatApUrl}/open/api/json/exception/{Util.ConvertToUnixTimestamp(startTime)}000/{Util.ConvertToUnixTimestamp(endTime)}000");

                var requestUri = uriBuilder.ToString();

                _logger.Debug($"GetApmExceptionHistory : curl -L -w \"\\n\" -H \"x-whatap-token:***\" -H \"x-whatap-pcode:{projectCode}\" \"{requestUri}\"");
                using var response = await httpClient.GetAsync(requestUri);

                if (!response.IsSuccessStatusCode)
                {
                    string s = await response.Content.ReadAsStringAsync();
                    _logger.Error("GetApmExceptionHistory Error Message:" + s);
                    throw new Exceptions.BizException($"GetApmExceptionHistory Query API 호출 시 오류가 발생했습니다.");
                }

                using var body = await response.Content.ReadAsStreamAsync();
                var serializer = JsonSerializer.CreateDefault();
                using var streamReader = new StreamReader(body);
                var jsonResult = serializer.Deserialize<WhatApExceptionHistory>(new JsonTextReader(streamReader));

                return jsonResult;
            }
            catch (Exception ex)
            {
                _logger.Error("GetApmExceptionHistory Error : " + ex.Message + "\r\n " + ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Only marks the object disposed; the class holds no handle to release, as each HttpClient
        /// is disposed inside its own method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Makes repeated Dispose calls harmless: after the first, this returns at once.
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
        }
    }
}
