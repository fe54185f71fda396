/*
 * Serves system-level data: an admin password check, alert counts and alert writes in MySQL, and
 * live usage snapshots fetched through _whatapClient. SaveAlertAsync inserts unread NORMAL alerts,
 * GetAlertSummaryAll counts unread alerts per entity type, and SaveAlertStatusAsync marks one
 * alert read so it leaves those counts. The three monitoring methods read a project list that must
 * already be in the memory cache under "WhatapProjectInfoList" and keep only projects whose codes
 * appear in _projectList. Write methods open the shared _dbContext connection per call and close
 * it in finally, while the summary query builds its own connection from the "metrictrend"
 * settings.
 */
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Exceptions;
using AIAgentServer.Helpers.Integration;
using AIAgentServer.Helpers.Quartz;
using static AIAgentServer.Helpers.Util;
using AIAgentServer.Model;
using AIAgentServer.Models.SystemDTO;
using Microsoft.Extensions.Caching.Memory;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;

namespace AIAgentServer.Repositories;

public class SystemRepository : ISystemRepository
{
    private readonly ILogger<SystemRepository> _logger;
    private readonly IMySqldbConnect _dbContext;
    private readonly IUserOption _userOption;
    private readonly IWhatapClient _whatapClient;
    private readonly IMemoryCache _memoryCache;
    private readonly IHttpContextAccessor _httpContextAccessor;

    private string _whatapToken = string.Empty;
    private string _whatapUrl = string.Empty;
    private string _smsFilter = string.Empty;
    /// <summary>
    /// Holds two groups of comma-separated project codes split by a semicolon, for example
    /// "101,102;201": the part before the semicolon selects projects for the server summary, the
    /// part after selects projects for the APM list.
    /// </summary>
    private string _projectList = string.Empty;

    public SystemRepository(ILogger<SystemRepository> logger, IMySqldbConnect dbContext, IUserOption userOption,
                          IConfiguration configuration, IWhatapClient whatapClient, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor) 
    {
        _logger = logger;
        _dbContext = dbContext;
        _userOption = userOption;
        _whatapClient = whatapClient;
        _memoryCache = memoryCache;

        _whatapToken = configuration.GetValue<string>("Whatap:Token")!;
        _whatapUrl = configuration.GetValue<string>("Whatap:Url")!;
        _smsFilter = configuration.GetValue<string>("Whatap:SmsFilter")!;
        _projectList = configuration.GetSection("Whatap:WhatapProjectCode").Value!;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// Returns true only when the given password matches the configured admin password; an empty
    /// password throws BizException before any comparison.
    /// </summary>
    bool ISystemRepository.AdminLogin(AuthenticateRequest model)
    {
        if(string.IsNullOrEmpty(model.Password))
        {
            throw new BizException("관리자 패스워드 입력후 다시 수행하시기 바랍니다.");
        }
       
        _logger.LogInformation("AdminLogin : Started");


        // The configured value is Base64 text; decoding it yields the UTF-8 password, and a value
        // that is not valid Base64 makes FromBase64String throw FormatException.
        string _password = _userOption.AdminPasswd;
        var base64EncodedBytes = System.Convert.FromBase64String(_password);
        var _decryptPassword = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);

        // Hashing both sides gives two 32-byte SHA-256 digests of equal length, which
        // FixedTimeEquals needs. Its running time does not depend on where the bytes first differ.
        var _expectedDigest = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(_decryptPassword));
        var _givenDigest = SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(model.Password));

        if (CryptographicOperations.FixedTimeEquals(_expectedDigest, _givenDigest))
        {
            _logger.LogInformation("AdminLogin : Ended");
            return true;
        }
        else
        {
            _logger.LogInformation("AdminLogin : Ended");
            return false;
        }
    }

    /// <summary>
    /// Builds one AlertSummary per entity type from unread alerts newer than the chosen period.
    /// type "ALL" applies no entity filter, "DEFECT" keeps only the given user's DEFECT alerts, and
    /// any other value is used as the entity type. A query failure is logged and rethrown.
    /// </summary>
    public List<AlertSummary> GetAlertSummaryAll(string type, string period, string userName)
    {
        _logger.LogDebug("GetAlertSummaryAll : Started");
        var list = new List<AlertSummary>();

        string _fromDate = string.Empty;

        switch (period)
        {
            case "today":
                
                // "today" means the last 24 hours from now, not since midnight; at 2024-05-10
                // 09:30:00 the lower bound becomes 2024-05-09 09:30:00.
                _fromDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now.AddDays(-1));

                break;
            case "1week":
                _fromDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now.AddDays(-7));
                break;
            case "2week":
                _fromDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now.AddDays(-14));
                break;
            case "1month":
                _fromDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now.AddMonths(-1));
                // Any other period leaves _fromDate as the empty string it started with.
                break;
        }
        
        try
        {

            var connStr = _userOption.GetConnectionSettings("metrictrend");

            // Each SUM counts the rows of one level per group; IFNULL turns a null sum into 0.
            // TOTAL counts every row with any level, not only the three named ones.
            string statement = $"SELECT ENTITY_TYPE, " +
                                $" IFNULL(SUM(CASE WHEN LEVEL = 'NORMAL' THEN 1 ELSE 0 END),0) AS 'NORMAL', " +
                                $"IFNULL(SUM(CASE WHEN LEVEL = 'WARNING' THEN 1 ELSE 0 END),0) AS 'WARNING', " +
                                $"IFNULL(SUM(CASE WHEN LEVEL = 'CRITICAL' THEN 1 ELSE 0 END),0) AS 'CRITICAL', " +
                                $"IFNULL(SUM(CASE WHEN LEVEL IS NOT NULL THEN 1 ELSE 0 END),0) AS 'TOTAL' " +
                                $"FROM ALERT WHERE CREATED_DATE > '{_fromDate}'";

            if (type == "DEFECT")
            {
                // userName is escaped with MySqlHelper.EscapeString before it is placed in the
                // quoted literal; a null becomes an empty string.
                statement += $" AND USERNAME = '{MySqlHelper.EscapeString(userName ?? string.Empty)}' AND ENTITY_TYPE = 'DEFECT'"; 
            }
            else if (type != "ALL" && type != "DEFECT")
            {
                statement += $" AND ENTITY_TYPE = '{MySqlHelper.EscapeString(type ?? string.Empty)}'";
            }

            // READTYPE = 'N' keeps only unread alerts, the rows SaveAlertStatusAsync has not yet
            // set to 'Y'. Grouping yields one row per entity type.
            statement += " AND READTYPE = 'N' GROUP BY ENTITY_TYPE";

            _logger.LogDebug($"GetAlertSummaryAll statement : {statement}");

            // Both the connection and the returned DataTable are disposed when the block ends, so
            // rows are copied into AlertSummary objects inside it.
            using (MySqlDbConnectForQuartz _conn = new MySqlDbConnectForQuartz(connStr))
            using (var _datatable = _conn.DtSync(statement))
            {
                if (_datatable.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow _row in _datatable.Rows)
                    {
                        AlertSummary alert = new AlertSummary();
                        // Requires a current HTTP request whose Items holds "projectName"; without
                        // one, the null-forgiving accesses throw NullReferenceException.
                        alert.ProjectName = _httpContextAccessor.HttpContext!.Items["projectName"]!.ToString()!;
                        alert.EntityType = _row["ENTITY_TYPE"].ToString() ?? "";
                        // The statement selects no USERNAME column, so this check is false and
                        // UserName is set to an empty string.
                        alert.UserName = _datatable.Columns.Contains("USERNAME") ? _row["USERNAME"].ToString() ?? "" : "";
                        alert.Normal = _row["NORMAL"].ToString() ?? "0";
                        alert.Warning = _row["WARNING"].ToString() ?? "0";
                        alert.Critical = _row["CRITICAL"].ToString() ?? "0";
                        alert.Total = _row["TOTAL"].ToString() ?? "0";

                        list.Add(alert);
                    }
                }
            }

            _logger.LogDebug("GetAlertSummaryAll : Ended");
        }
        catch (Exception _ex)
        {
            // Because ?? binds more loosely than +, the stack trace is appended only when there is
            // no inner exception; otherwise only the inner message is logged.
            _logger.LogError($"GetAlertSummaryAll Error : {(_ex.InnerException?.Message ?? _ex.Message + "\r\n" + _ex.StackTrace)}");
            throw;
        }
        return list;
    }

    /// <summary>
    /// Marks one alert as read by setting READTYPE to 'Y' in a transaction, so it drops out of
    /// GetAlertSummaryAll. It returns true once the update commits, whether or not any row matched.
    /// A MySqlException is logged and rethrown, and the connection is closed in every case.
    /// </summary>
    public async Task<bool> SaveAlertStatusAsync(string id)
    {
        _logger.LogInformation("SaveAlertStatusAsync : Started");

        await _dbContext.OpenConnection();

        using (MySqlCommand _command = _dbContext.Connection.CreateCommand())
        using (var _myTrans = _dbContext.Connection.BeginTransaction())
        {
            // The command must be joined to the transaction explicitly; MySQL Connector rejects a
            // command run on a connection with an open transaction that is not set on it.
            _command.Connection = _dbContext.Connection;
            _command.Transaction = _myTrans;

            try
            {
                _command.CommandText = "UPDATE ALERT SET READTYPE = 'Y' WHERE ALERT_ID = @id";
                // The id is sent as a parameter rather than spliced into the text; a null id
                // becomes an empty string.
                _command.Parameters.AddWithValue("@id", id ?? string.Empty);

               _logger.LogInformation($"SaveAlertStatusAsync statement : {_command.CommandText}");

                await _command.ExecuteNonQueryAsync();
                _myTrans.Commit();

                _logger.LogInformation("SaveAlertStatusAsync : Ended");
            }
            catch (MySqlException _ex)
            {
                _logger.LogError($"SaveAlertStatusAsync Error : {(_ex.InnerException?.Message ?? _ex.Message + "\r\n" + _ex.StackTrace)}");
                throw;
            }finally
            {
                await _dbContext.CloseConnection();
            }
        }
        return true;
    }

    /// <summary>
    /// Inserts one unread NORMAL alert addressed to receiver, with a description chosen by status.
    /// The row counts in GetAlertSummaryAll until SaveAlertStatusAsync marks it read. Any exception
    /// rolls the transaction back before it is rethrown.
    /// </summary>
    public async Task<bool> SaveAlertAsync(string receiver, string entityType, string entityKey, string status, string alertLevel)
    {
        _logger.LogDebug("SaveAlertAsync : Started");

        List<AlertSetting> _alertList = new List<AlertSetting>();

        string alertMessage = string.Empty;

        await _dbContext.OpenConnection();

        using (MySqlCommand _command = _dbContext.Connection.CreateCommand())
        using (var _myTrans = _dbContext.Connection.BeginTransaction())
        {
            _command.Connection = _dbContext.Connection;
            _command.Transaction = _myTrans;

            try
            {
                // Exactly three TuningStatus values produce a message, compared by their enum
                // names; any other status leaves the description empty.
                if (status == TuningStatus.조치자지정.ToString())
                {
                   alertMessage = $"결함번호({entityKey})가 {receiver}에게 배정되었습니다.";
                }
                else if(status == TuningStatus.조치완료.ToString()){
                    alertMessage = $"결함번호({entityKey})가 조치되었습니다.";
                }else if(status == TuningStatus.확인완료.ToString())
                {
                    alertMessage = $"결함번호({entityKey})가  확인완료되었습니다.";
                }

                // LEVEL and READTYPE are fixed literals, and CREATED_DATE is the server's local
                // time embedded as yyyy-MM-dd HH:mm:ss text. The user-supplied values go in as
                // parameters.
                _command.CommandText = $" INSERT INTO ALERT("+
                                    $"  USERNAME," +
                                    $"  LEVEL," +
                                    $"  ENTITY_TYPE," +
                                    $"  ENTITY_KEY," +
                                    $"  DESCRIPTION,"+
                                    $"  CREATED_DATE," +
                                    $"  READTYPE" +
                                    $") VALUES ( " +
                                    $"  @receiver," +
                                    $"  'NORMAL'," +
                                    $"  @entityType," +
                                    $"  @entityKey," +
                                    $"  @alertMessage," +
                                    $"  '{string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now)}',"+
                                    $"  'N'" +
                                    $")";
                // Null arguments are sent as empty strings.
                _command.Parameters.AddWithValue("@receiver", receiver ?? string.Empty);
                _command.Parameters.AddWithValue("@entityType", entityType ?? string.Empty);
                _command.Parameters.AddWithValue("@entityKey", entityKey ?? string.Empty);
                _command.Parameters.AddWithValue("@alertMessage", alertMessage);

                _logger.LogInformation($"SaveAlert statement : {_command.CommandText}");

                _command.ExecuteNonQuery();
                _myTrans.Commit();
            }
            catch (Exception _ex)
            {
                _logger.LogError($"SaveAlertAsync Error : {(_ex.InnerException?.Message ?? _ex.Message + "\r\n" + _ex.StackTrace)}");
                _myTrans.Rollback();
                throw;
            }finally
            {
                await _dbContext.CloseConnection();
            }
        }

        return true;
    }

    /// <summary>
    /// Builds one usage summary per cached SMS project listed in the first code group, covering the
    /// last minute. For each active server it fetches CPU history and then combines every time
    /// sample into average CPU plus maximum CPU, memory and traffic. Any exception is logged and
    /// the summaries built so far are returned.
    /// </summary>
    public List<WhatApServerUsageSummary> GetRealTimeWhatApServerUsageSummaryAll()
    {
        List<WhatApServerUsageSummary> _list = new List<WhatApServerUsageSummary>();

        List<ServerStatistics> _serverStatisticsList = new List<ServerStatistics>();

        List<float> _avgCpuList = new List<float>();
        List<float> _maxCpuList = new List<float>();
        List<float> _maxMemList = new List<float>();
        List<float> _maxTrafficInList = new List<float>();
        List<float> _maxTrafficOutList = new List<float>();

        string startDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now.AddMinutes(-1));
        string endDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);


        try
        {
            // The client's base URL is set on each call before any request.
            _whatapClient.WhatApUrl = _whatapUrl;

            // Without a semicolon in _projectList the list stays empty and no project matches.
            // With "101,102;201" it holds "101" and "102".
            string servProjectCode = _projectList.Contains(";") ? _projectList.Split(";")[0] : string.Empty;
            List<string> _servProjectList = string.IsNullOrEmpty(servProjectCode) ? new List<string>() : servProjectCode.Split(",").ToList();


            // If the cache holds no list, the out variable is null and reading Data throws; the
            // catch below logs that and an empty list is returned.
            _memoryCache.TryGetValue("WhatapProjectInfoList", out ProjectList _projectListLookups);

            if (_projectListLookups.Data.Count > 0)
            {
                foreach (Project project in _projectListLookups.Data)
                {
                    // Each configured code is parsed with int.Parse, so a non-numeric entry throws
                    // FormatException, which the outer catch logs.
                    if (_servProjectList.Any(data => project.ProjectCode == int.Parse(data)))
                    {
                        // Cleared for each project so only this project's statistics feed the
                        // aggregation below.
                        _serverStatisticsList.Clear();
                        if (project.ProductType == "SMS")
                        {
                            // Task.Run(...).Result blocks this thread until the call finishes; a
                            // failure surfaces as an AggregateException, so the log line uses its
                            // inner message.
                            var serverListHistory = Task.Run(() => _whatapClient.GetServerInfo(project.ApiToken, project.ProjectCode.ToString())).Result;

                            if (serverListHistory != null)
                            {
                                WhatApServerUsageSummary _SummaryInfo = new WhatApServerUsageSummary();
                                _SummaryInfo.ProjectCode = serverListHistory.Pcode.ToString();
                                _SummaryInfo.Name = serverListHistory.Pname;
                                _SummaryInfo.Timezone = serverListHistory.Timezone.ToString();
                                _SummaryInfo.RegionName = serverListHistory.RegionName;
                                // Count includes only servers that are active and whose OsStatus
                                // is "ok", while CPU history below is fetched for every active
                                // server regardless of OS status.
                                _SummaryInfo.Count = serverListHistory.Values.Count > 0 ? serverListHistory.Values.Count(x => x.IsActive && x.OsStatus == "ok") : 0;

                                foreach (var server in serverListHistory.Values)
                                {
                                    if (server.IsActive && serverListHistory.Pcode == project.ProjectCode)
                                    {
                                        var serverStats = Task.Run(() => _whatapClient.GetServerCpuUsageHistory(project.ApiToken, startDate, endDate, server.Oid, serverListHistory.Pcode.ToString())).Result;

                                        if (serverStats != null && serverStats.servers.Count > 0)
                                        {
                                            // Tags the statistics with this project's code so the
                                            // filter in the aggregation loop matches them.
                                            serverStats.Pcode = int.Parse(_SummaryInfo.ProjectCode);
                                            _serverStatisticsList.Add(serverStats);
                                            _SummaryInfo.ServerCpuUsageListHistoryList.Add(serverStats);
                                        }
                                    }
                                }

                                // A project whose active servers returned no statistics gets no
                                // summary at all.
                                if(_serverStatisticsList.Count > 0)
                                {
                                    _avgCpuList.Clear();
                                    _maxCpuList.Clear();
                                    _maxMemList.Clear();
                                    _maxTrafficInList.Clear();
                                    _maxTrafficOutList.Clear();


                                    foreach(var serverStats in _serverStatisticsList)
                                    {
                                        if(serverStats.Pcode == project.ProjectCode)
                                        {
                                            // Only the first server entry of each result is read.
                                            foreach (var timeData in serverStats.servers[0].timeData)
                                            {
                                                // Each sample is rounded to a whole number through
                                                // "F0" formatting before it is stored; for example
                                                // cpu_avg 37.6 becomes "38" and then 38.
                                                _avgCpuList.Add(float.Parse(timeData.cpu_avg.ToString("F0")));
                                                _maxCpuList.Add(float.Parse(timeData.cpu_max.ToString("F0")));
                                                _maxMemList.Add(float.Parse(timeData.memory_pused.ToString("F0")));
                                                // Traffic is divided by 1024 twice and multiplied by
                                                // 8.388608, then rounded; a trafficIn of 1048576
                                                // gives 1 times 8.388608, stored as 8.
                                                _maxTrafficInList.Add(float.Parse((timeData.trafficIn / 1024 / 1024 * 8.388608).ToString("F0")));
                                                _maxTrafficOutList.Add(float.Parse((timeData.trafficOut / 1024 / 1024 * 8.388608).ToString("F0")));
                                            }
                                        }
                                    }

                                    // Averages and maxima are taken over all samples of all
                                    // servers in the project, and an empty list yields 0. Traffic
                                    // maxima are kept as strings, the rest as numbers.
                                    _SummaryInfo.AvgCpuUsage = _avgCpuList.Count > 0 ? double.Parse(Math.Round(_avgCpuList.Average()).ToString("F0")) : 0;
                                    _SummaryInfo.MaxCpuUsage = _maxCpuList.Count > 0 ? double.Parse(Math.Round(_maxCpuList.Max()).ToString("F0")) : 0;
                                    _SummaryInfo.MaxMemoryUsage = _maxMemList.Count > 0 ? double.Parse(Math.Round((_maxMemList.Max())).ToString("F0")) : 0;
                                    _SummaryInfo.MaxTrafficInUsage = _maxTrafficInList.Count > 0 ? Math.Round((_maxTrafficInList.Max())).ToString("F0") : "0";
                                    _SummaryInfo.MaxTrafficOutUsage = _maxTrafficOutList.Count > 0 ? Math.Round((_maxTrafficOutList.Max())).ToString("F0") : "0";
                                    _SummaryInfo.Timestamp = DateTime.Now;
                                    _list.Add(_SummaryInfo);
                                }

                            }
                        }
                    }
                }
            }
        }
        catch (Exception _ex)
        {
            _logger.LogError($"GetRealTimeWhatApServerUsageSummaryAsync Error : {(_ex.InnerException?.Message ?? _ex.Message + "\r\n" + _ex.StackTrace)}");
        }

        return _list;
    }

    /// <summary>
    /// Builds one APM snapshot per cached APM project listed in the second code group: spot metrics
    /// from the client plus the exception count over the last five minutes. Any exception is logged
    /// by message only and the snapshots built so far are returned.
    /// </summary>
    public List<WhatApApmUsageSummary> GetRealTimeWhatapApmMonitoringListAll()
    {

        List<WhatApApmUsageSummary> _list = new List<WhatApApmUsageSummary>();

        _logger.LogDebug("GetRealTimeWhatapApmMonitoringList started");

        string startDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now.AddMinutes(-5));
        string endDate = string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now);


        try
        {
            _whatapClient.WhatApUrl = _whatapUrl;

            // Index 1 exists whenever a semicolon is present, so "101;201,202" yields codes "201"
            // and "202".
            string servProjectCode = _projectList.Contains(";") ? _projectList.Split(";")[1] : string.Empty;
            List<string> _servProjectList = string.IsNullOrEmpty(servProjectCode) ? new List<string>() : servProjectCode.Split(",").ToList();


            _memoryCache.TryGetValue("WhatapProjectInfoList", out ProjectList _projectListLookups);

            if (_projectListLookups.Data.Count > 0)
            {
                foreach (Project project in _projectListLookups.Data)
                {
                    // Both conditions must hold: the code is configured in the second group and
                    // the project's ProductType is "APM".
                    if (_servProjectList.Any(data => project.ProjectCode == int.Parse(data)) && project.ProductType == "APM")
                    {
                        WhatApApmUsageSummary _SummaryInfo = new WhatApApmUsageSummary();
                        _SummaryInfo.ProjectCode = project.ProjectCode.ToString();
                        _SummaryInfo.ProjectName = project.ProjectName;

                        var spotDetail = Task.Run(() => _whatapClient.GetApmSpotDetail(project.ApiToken, project.ProjectCode.ToString())).Result;

                        // A project whose spot detail comes back null gets no snapshot.
                        if (spotDetail != null)
                        {
                            // Each spot field arrives as a string; an empty or null value becomes
                            // 0 (or "0" for agent and host), otherwise it is parsed, and a
                            // non-numeric value throws FormatException into the outer catch.
                            _SummaryInfo.ActiveAgent = string.IsNullOrEmpty(spotDetail.act_agent) ? "0" : spotDetail.act_agent;
                            _SummaryInfo.Host = string.IsNullOrEmpty(spotDetail.host) ? "0" : spotDetail.host;
                            // CPU keeps two decimals, while TPS and response time are rounded to
                            // whole numbers; a cpu of "12.3456" becomes 12.35.
                            _SummaryInfo.CpuUsage = string.IsNullOrEmpty(spotDetail.cpu) ? 0 : Math.Round(float.Parse(spotDetail.cpu), 2);
                            _SummaryInfo.ActiveUser = string.IsNullOrEmpty(spotDetail.user) ? 0 : int.Parse(spotDetail.user);
                            _SummaryInfo.Tps = string.IsNullOrEmpty(spotDetail.tps) ? 0 : Math.Round(float.Parse(spotDetail.tps), 0);
                            _SummaryInfo.Rt = string.IsNullOrEmpty(spotDetail.rtime) ? 0 : Math.Round(float.Parse(spotDetail.rtime), 0);
                            _SummaryInfo.ExecDate = string.Format("{0:HH:mm:ss}", DateTime.Now);
                            _SummaryInfo.ApiToken = project.ApiToken;

                            var xcpHistory = Task.Run(() => _whatapClient.GetApmExceptionHistory(project.ApiToken, startDate, endDate, project.ProjectCode.ToString())).Result;

                            // When the history call returns null, ExceptionCount keeps its default
                            // value.
                            if (xcpHistory != null)
                            {
                                _SummaryInfo.ExceptionCount = xcpHistory.total;
                            }

                            _SummaryInfo.Timestamp = DateTime.Now;
                            _SummaryInfo.ThreadPoolActive = string.IsNullOrEmpty(spotDetail.threadpool_active) ? 0 : int.Parse(spotDetail.threadpool_active);
                            _SummaryInfo.ThreadPoolQueueu = string.IsNullOrEmpty(spotDetail.threadpool_queue) ? 0 : int.Parse(spotDetail.threadpool_queue);
                            _SummaryInfo.DbConnTotal = string.IsNullOrEmpty(spotDetail.dbconn_total) ? 0 : int.Parse(spotDetail.dbconn_total);
                            _SummaryInfo.DbConnActive = string.IsNullOrEmpty(spotDetail.dbconn_act) ? 0 : int.Parse(spotDetail.dbconn_act);
                            _SummaryInfo.DbConnIdle = string.IsNullOrEmpty(spotDetail.dbconn_idle) ? 0 : int.Parse(spotDetail.dbconn_idle);

                            _list.Add(_SummaryInfo);
                        }
                    }
                }
            }
           
            _logger.LogDebug($"GetRealTimeWhatapApmMonitoringList ended");

        }
        catch (Exception _ex)
        {

            _logger.LogError($"GetRealTimeWhatapApmMonitoringList Error : {_ex.Message}");
           
        }

        return _list;
    }

    /// <summary>
    /// Returns exception history for the cached APM project whose code string equals projectCode,
    /// over the caller's date range. The method contains no await, so it finishes all work before
    /// its task completes. Client errors propagate to the caller, since there is no catch.
    /// </summary>
    public async Task<List<WhatApExceptionHistory>> GetWhatApExceptionListAsync(string projectCode, string startDate, string endDate)
    {
        List<WhatApExceptionHistory> _list = new List<WhatApExceptionHistory>();

        _whatapClient.WhatApUrl = _whatapUrl;


        // The project list must already be cached under this key; this local _projectList shadows
        // the field of the same name.
        _memoryCache.TryGetValue("WhatapProjectInfoList", out ProjectList _projectList);

        if (_projectList.Data.Count > 0)
        {
            foreach (Project project in _projectList.Data)
            {
                if (project.ProductType == "APM")
                {
                    if (project.ProjectCode.ToString() == projectCode)
                    {
                        var xcpHistory = Task.Run(() => _whatapClient.GetApmExceptionHistory(project.ApiToken, startDate, endDate, project.ProjectCode.ToString())).Result;

                        // An entry is added even when the history is null, carrying only the
                        // project code and name.
                        WhatApExceptionHistory _xcpInfo = new WhatApExceptionHistory();

                        if (xcpHistory != null)
                        {
                            _xcpInfo.total = xcpHistory.total;
                            _xcpInfo.records = xcpHistory.records;
                            _xcpInfo.retrievedTotal = xcpHistory.retrievedTotal;
                        }
                        _xcpInfo.ProjectCode = project.ProjectCode.ToString();
                        _xcpInfo.ProjectName = project.ProjectName;
                        _list.Add(_xcpInfo);
                    }
                }
            }
        }

        // The list holds at most one entry per cached APM project with a matching code, and is
        // empty when none matches.
        return _list;
    }
}
