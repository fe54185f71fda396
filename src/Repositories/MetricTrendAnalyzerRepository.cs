/*
 * Stores and reads metric-trend analysis records in the APIRUN_METRIC_TREND MySQL table, keyed by
 * a UUID plus a comma-joined project name string. AddAsync turns the numeric project codes found
 * in the summary into names through a cached project list. It then deletes any row with the same
 * UUID and names and inserts the request and result JSON Base64-encoded with a local timestamp.
 * The read methods decode RESULT from Base64 and deserialize it into MetricTrendResponse, either a
 * page at a time or for one UUID and name pair. Every method logs its start and rethrows any error
 * after logging it.
 */
using Newtonsoft.Json;
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading.Tasks;
using AIAgentServer.Models;
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Filters;
using Mscc.GenerativeAI;
using AIAgentServer.Models.MetricTrendDTO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using MySql.Data.MySqlClient;

namespace AIAgentServer.Repositories
{
    public class MetricTrendAnalyzerRepository : IMetricTrendAnalyzerRepository
    {

        private readonly ILogger<MetricTrendAnalyzerRepository> _logger;
        private readonly IMySqldbConnect _dbContext;
        /// <summary>
        /// Read only for the "WhatapProjectInfoList" entry; this class never writes to the cache.
        /// </summary>
        private readonly IMemoryCache _memoryCache;


        public MetricTrendAnalyzerRepository(ILogger<MetricTrendAnalyzerRepository> logger,
                                        IHttpContextAccessor httpContextAccessor,
                                        IMySqldbConnect dbContext,
                                        IWebHostEnvironment webHostEnvironment,
                                        IMemoryCache memoryCache)
        {
            _logger = logger;
            _dbContext = dbContext;
            _memoryCache = memoryCache;

        }

        /// <summary>
        /// Null and empty values are returned unchanged, and either one ends up as an empty string
        /// between the quotes of the built SQL. Other values have their quotes and backslashes
        /// escaped by MySqlHelper before they are placed inside a single-quoted literal.
        /// </summary>
        private static string Escape(string value)
        {
            return string.IsNullOrEmpty(value) ? value : MySqlHelper.EscapeString(value);
        }


        /// <summary>
        /// Builds the project name key from summaryJson, replaces any existing row for that UUID
        /// and key, and inserts a new one. It returns true whenever no exception escapes.
        /// </summary>
        public async Task<bool> AddAsync(string id, string summaryJson, string jsonText)
        {
            _logger.LogInformation("AddAsync : Started");
            string projectNameList = string.Empty;
            StringBuilder projectNames = new StringBuilder();

            try
            {

                List<string> tempProjectList = Util.ExtractAllProjectNames(summaryJson);
                Helpers.Integration.ProjectList whatapProjectData;
                

                _memoryCache.TryGetValue("WhatapProjectInfoList", out whatapProjectData);

                // If the cache entry is absent, projectNameList stays empty and the row is stored
                // and matched under an empty PJT_NAME.
                if (whatapProjectData != null)
                {

                    foreach (string projectCode in tempProjectList)
                    {
                        // Each code is parsed with int.Parse and looked up in the cached list; a
                        // non-numeric code throws, and a code missing from the cache stands for
                        // itself.
                        projectNames.Append(whatapProjectData.Data.Find(x => x.ProjectCode == int.Parse(projectCode))?.ProjectName ?? projectCode);
                        projectNames.Append(",");
                    }

                    // For example, codes "12" and "34" with only 12 cached as "Alpha" give
                    // "Alpha,34". An empty code list gives an empty string.
                    projectNameList = projectNames.ToString().TrimEnd(',');
                }
                
                string statement = $@"SELECT COUNT(*) AS CNT
                            FROM APIRUN_METRIC_TREND
                            WHERE UUID = '{Escape(id)}'
                            AND PJT_NAME = '{Escape(projectNameList)}'";
                

                // The check and the delete both match on UUID and project names, so rows stored
                // for other project names under the same UUID stay.
                int recordCount = await _dbContext.Count(statement);
                if (recordCount > 0)
                {
                    statement = "DELETE FROM APIRUN_METRIC_TREND WHERE UUID = '" + Escape(id) + "' AND PJT_NAME = '" + Escape(projectNameList) + "'";
                    _logger.LogInformation("AddAsync statement : " + statement);

                    await _dbContext.NonQueryAsync(statement);
                }


                // REQUEST and RESULT hold Base64 text, which the read methods decode. CREATED_DATE
                // is local server time in a format MySQL accepts for DATETIME.
                statement = "INSERT INTO APIRUN_METRIC_TREND (UUID,  PJT_NAME,  REQUEST,  RESULT,  CREATED_DATE)  VALUES(" +
                             "'" + Escape(id) + "'" + "," +
                             "'" + Escape(projectNameList)  + "'" + "," +
                             "'" + Util.EncodeMessageToBase64(summaryJson) + "'" + "," +
                             "'" + Util.EncodeMessageToBase64(jsonText) + "'" + "," +
                             "'" + string.Format("{0:yyyy-MM-dd HH:mm:ss}", DateTime.Now) + "'" + ")";

                _logger.LogInformation("AddAsync statement : " + statement);

                await _dbContext.NonQueryAsync(statement);

                _logger.LogInformation("AddAsync : Ended");
            }
            catch (Exception ex)
            {
                // Because ?? binds looser than +, an inner exception's message is logged alone,
                // while a plain exception gets its message plus the stack trace.
                _logger.LogError("AddAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

            return true;
        }



        /// <summary>
        /// projectName must equal the stored comma-joined string exactly, for example "Alpha,34".
        /// The method returns true even when no row matched; only the "Ended" log line depends on
        /// the row count.
        /// </summary>
        public async Task<bool> DeleteAsync(string id, string projectName)
        {
            _logger.LogInformation("DeleteAsync : Started");

            try
            {
                string statement = $"DELETE FROM APIRUN_METRIC_TREND" +
                $" WHERE UUID = '{Escape(id)}'" +
                $" AND PJT_NAME = '{Escape(projectName)}'";

                _logger.LogInformation("DeleteAsync statement: " + statement);

                int rowCount = await _dbContext.NonQueryAsync(statement);
                
                if (rowCount > 0)
                { 
                    _logger.LogInformation("DeleteAsync : Ended");
                }


            }
            catch (Exception ex)
            {
                _logger.LogError("DeleteAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

            return true;
        }

        public async Task<List<MetricTrendList>> GetAllAsync(PaginationFilter filter)
        {
            _logger.LogInformation("GetAllAsync : Started");
            List<MetricTrendList> modelList = new List<MetricTrendList>();

            try
            {
                int pgSize = filter.PageSize;
                // For example, PageNumber 3 and PageSize 10 give LIMIT 10 OFFSET 20, which is rows
                // 21 to 30 of the newest-first list.
                int pgStart = (filter.PageNumber - 1) * filter.PageSize;
                // The subquery sorts by CREATED_DATE descending, and paging is applied to its
                // result.
                string statement = "SELECT R1.*  FROM( SELECT A.UUID As id,A.result,A.CREATED_DATE FROM APIRUN_METRIC_TREND A  WHERE 1 = 1 ORDER BY CREATED_DATE DESC) R1 LIMIT " + pgSize + " OFFSET " + pgStart;

                _logger.LogInformation("GetAllAsync statement : " + statement);

                DataTable dt = await _dbContext.Dt(statement);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        MetricTrendList model = new MetricTrendList();

                        model.Id = row["id"].ToString();
                        // DataRow lookup by name falls back to a case-insensitive match, so
                        // "RESULT" finds the column selected as result.
                        var responseJson = Util.DecodeMessageFromBase64(row["RESULT"].ToString());
                        // The stored timestamp string is parsed with the current culture.
                        model.CreatedAt = DateTime.Parse(row["CREATED_DATE"].ToString());
                        // A RESULT that decodes to JSON not matching MetricTrendResponse throws
                        // here and aborts the whole page.
                        model.Result = JsonConvert.DeserializeObject<MetricTrendResponse>(responseJson);
                        modelList.Add(model);
                    }

                }
            }
            catch (Exception ex)
            {
                _logger.LogError("GetAllAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

            _logger.LogInformation("GetAllAsync : Ended");

            return modelList;
        }

        /// <summary>
        /// Returns the deserialized result of the first matching row, or null when the UUID and
        /// project name pair has no row.
        /// </summary>
        public async Task<MetricTrendResponse> GetByIdAsync(string id, string projectName)
        {
            _logger.LogInformation("GetByIdAsync : Started");

            try
            {
                string statement = $@"SELECT 
                                    PJT_NAME,
                                    REQUEST, 
                                    RESULT 
                                    FROM APIRUN_METRIC_TREND
                                    WHERE UUID = '{Escape(id)}'
                                    AND PJT_NAME = '{Escape(projectName)}'";

                // Only the first row is used if several rows share the same UUID and project name.
                DataTable dt = await _dbContext.Dt(statement);
                if (dt.Rows.Count > 0)
                {
                    var requestJson = Util.DecodeMessageFromBase64(dt.Rows[0]["REQUEST"].ToString());
                    var responseJson = Util.DecodeMessageFromBase64(dt.Rows[0]["RESULT"].ToString());

                    return JsonConvert.DeserializeObject<MetricTrendResponse>(responseJson);
                }

                // Reached only when no row matched, so the statement is logged just for misses.
                _logger.LogInformation("GetByIdAsync statement : {statement}", statement);
            }
            catch (Exception ex)
            {
                _logger.LogError("GetByIdAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

            _logger.LogInformation("GetByIdAsync : Ended");

            return null;
        }
        

        /// <summary>
        /// Counts every row in the table regardless of paging. It returns 0 when the query yields
        /// no rows.
        /// </summary>
        public async Task<int> GetCountAsync()
        {
            _logger.LogInformation("CountAsync : Started");

            int count = 0;

            try
            {
                string statement = "SELECT IFNULL(COUNT(*),0) As count  FROM APIRUN_METRIC_TREND A WHERE 1 = 1";

                _logger.LogInformation("CountAsync statement : " + statement);

                using (DataTable dt = await _dbContext.Dt(statement))
                {
                    if (dt.Rows.Count > 0)
                    {
                        // The value comes back as text from the DataTable and is parsed into an
                        // int.
                        count = int.Parse(dt.Rows[0]["count"].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("CountAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

            return count;
        }

    }
}
