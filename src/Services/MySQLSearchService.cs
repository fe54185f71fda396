/*
 * Stores and queries exception guides in a MySQL table named exception_guides through Dapper, and
 * builds ExceptionGuide objects from the rows. Each public method opens a connection through the
 * shared _dbContext and calls CloseConnection in a finally block, so the close runs on success, on
 * error and on an early return. Every public method catches its own exceptions, logs them and
 * returns a fallback instead of throwing: an empty list, 0, false, null or empty statistics.
 * Writes store prevention tips as a JSON array and the analysis result as Base64-encoded JSON.
 * Reads turn prevention_tips back into a list, but only the lookup by id decodes the analysis
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Dapper;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using AIAgentServer.Helpers;
using AIAgentServer.Models.ExceptionAnalyzerDTO;
using System.Data;
using AIAgentServer.Helpers.Filters;
using Microsoft.AspNetCore.Mvc;

namespace AIAgentServer.Services
{
    public class MySQLSearchService
    {
        private readonly ILogger<MySQLSearchService> _logger;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// The single connection holder shared by all methods. Each method pairs OpenConnection
        /// with CloseConnection, and never disposes the connection object it gets back.
        /// </summary>
        private readonly IMySqldbConnect _dbContext;

        public MySQLSearchService(
            IConfiguration configuration,
            ILogger<MySQLSearchService> logger,
            IUserOption userOption,
            IHttpContextAccessor httpContextAccessor,
            IMySqldbConnect dbContext)
        {
            _logger = logger;
            _httpContextAccessor = httpContextAccessor;
            _dbContext = dbContext;
        }

        /// <summary>
        /// Rows are returned if they match in any one of three ways: full-text relevance, a
        /// substring of the exception type, or the same service. The order puts the caller's
        /// service first, then higher relevance, then newer rows. For service "orders", a weakly
        /// relevant "orders" row comes before a highly relevant "billing" row. An error returns an
        /// empty list, the same as no match.
        /// </summary>
        public async Task<List<ExceptionGuide>> SearchSimilarExceptionsAsync(string exceptionType, string exceptionMessage, string serviceName, int limit = 5)
        {
            try
            {
                // MATCH ... AGAINST runs in both the SELECT and the WHERE with the same text.
                // MySQL needs a FULLTEXT index covering exactly these three columns for it. In the
                // WHERE, a relevance of zero counts as no full-text match.
                var sql = @"
                            SELECT *, 
                                MATCH(exception_type, exception_message, root_cause) AGAINST(@searchText IN NATURAL LANGUAGE MODE) as relevance_score
                            FROM exception_guides
                            WHERE 
                                (MATCH(exception_type, exception_message, root_cause) AGAINST(@searchText IN NATURAL LANGUAGE MODE)
                                OR exception_type LIKE @exceptionType
                                OR service_name = @serviceName)
                            ORDER BY 
                                CASE WHEN service_name = @serviceName THEN 0 ELSE 1 END,
                                relevance_score DESC,
                                created_at DESC
                            LIMIT @limit";

                // Type and message are joined by a space, so "TimeoutException" and "Request timed
                // out" become "TimeoutException Request timed out". A null part interpolates as
                // empty.
                var searchText = $"{exceptionType} {exceptionMessage}";
                
                // The connection is used straight from OpenConnection and is not wrapped in using.
                // Releasing it is left to the finally block. Dapper binds each anonymous-object
                // property to the @name of the same name.
                var results = await (await _dbContext.OpenConnection()).QueryAsync<dynamic>(
                    sql, 
                    new 
                    {
                        searchText = searchText,
                        exceptionType = $"%{exceptionType}%",
                        serviceName = serviceName,
                        limit = limit
                    });

                // Dynamic rows are read by their snake_case column names, so renaming a column
                // breaks this mapping only when it runs. ExceptionAnalysisResult is not filled
                // here.
                return results.Select(r => new ExceptionGuide
                {
                    Id = r.id,
                    ExceptionType = r.exception_type,
                    ExceptionMessage = r.exception_message,
                    ServiceName = r.service_name,
                    StackTrace = r.stack_trace,
                    RootCause = r.root_cause,
                    Solution = r.solution,
                    PreventionTips = ParseJsonArray(r.prevention_tips),
                    SourceCode = r.source_code,
                    FileName = r.file_name,
                    LineNumber = r.line_number,
                    CreatedAt = r.created_at,
                    UpdatedAt = r.updated_at,
                    ViewCount = r.view_count,
                    HelpfulCount = r.helpful_count
                }).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error searching similar exceptions");
                return new List<ExceptionGuide>();
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Inserts one guide using the Id the caller supplies. updated_at, view_count and
        /// helpful_count are not written here. Failures are logged and swallowed, so the caller
        /// cannot tell whether the row was stored.
        /// </summary>
        public async Task SaveExceptionGuideAsync(ExceptionGuide guide)
        {
            try
            {
                var sql = @"
                            INSERT INTO exception_guides 
                            (id, exception_type, exception_message, service_name, stack_trace, 
                             root_cause, solution, prevention_tips, source_code, file_name, line_number, created_at, result)
                            VALUES 
                            (@Id, @ExceptionType, @ExceptionMessage, @ServiceName, @StackTrace,
                             @RootCause, @Solution, @PreventionTips, @SourceCode, @FileName, @LineNumber, @CreatedAt, @Result)";

                // This Base64 JSON goes into the result column. GetExceptionGuideByIdAsync
                // reverses it with DecodeMessageFromBase64 and then deserializes it, so the two
                // encodings must change together. It is built before the connection opens, so a
                // serialization error is caught too.
                string jsonString = Util.EncodeMessageToBase64(JsonConvert.SerializeObject(guide.ExceptionAnalysisResult, Formatting.Indented));

                // Null PreventionTips are stored as an empty JSON array, so ParseJsonArray later
                // returns an empty list rather than null for that row.
                await (await _dbContext.OpenConnection()).ExecuteAsync(
                    sql, 
                    new 
                    {
                        Id = guide.Id,
                        ExceptionType = guide.ExceptionType,
                        ExceptionMessage = guide.ExceptionMessage,
                        ServiceName = guide.ServiceName,
                        StackTrace = guide.StackTrace,
                        RootCause = guide.RootCause,
                        Solution = guide.Solution,
                        PreventionTips = JsonConvert.SerializeObject(guide.PreventionTips ?? new List<string>(), Formatting.Indented),
                        SourceCode = guide.SourceCode,
                        FileName = guide.FileName,
                        LineNumber = guide.LineNumber,
                        CreatedAt = guide.CreatedAt,
                        Result = jsonString
                    });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving exception guide");
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Returns one page of guides. Optional substring filters on type and service are joined
        /// with AND, and the sort comes from a fixed set of choices. CountExceptionGuidesAsync
        /// builds the same WHERE clause, so its total matches the rows paged here.
        /// </summary>
        public async Task<List<ExceptionGuide>> GetAllExceptionGuidesAsync(PaginationFilter paginationFilter, [FromQuery] SearchCriteria searchCriteria)
        {
            try
            {
                var conditions = new List<string>();
                var parameters = new DynamicParameters();

                // A null or empty filter adds no condition. When both filters are empty, every row
                // is returned.
                if (!string.IsNullOrEmpty(searchCriteria.ExceptionType))
                {
                    conditions.Add("exception_type LIKE @exceptionType");
                    parameters.Add("exceptionType", $"%{searchCriteria.ExceptionType}%");
                }

                if (!string.IsNullOrEmpty(searchCriteria.ServiceName))
                {
                    conditions.Add("service_name LIKE @serviceName");
                    parameters.Add("serviceName", $"%{searchCriteria.ServiceName}%");
                }

                // With no conditions the clause is the empty string, and the SQL below goes
                // straight from FROM to ORDER BY.
                var whereClause = conditions.Any() ? $"WHERE {string.Join(" AND ", conditions)}" : "";
                // Only these fixed strings are pasted into the SQL. Any other value, null
                // included, falls back to newest first. The two named columns sort ascending.
                var orderBy = searchCriteria.OrderBy switch
                {
                    "exception_type" => "exception_type",
                    "service_name" => "service_name",
                    _ => "created_at DESC"
                };

                // Page numbers start at 1: page 2 with PageSize 10 skips 10 rows.
                var offset = (paginationFilter.PageNumber - 1) * paginationFilter.PageSize;
                // Offset and limit are bound as parameters. Only whereClause and orderBy are
                // pasted into the SQL, and both are built from fixed fragments.
                parameters.Add("offset", offset);
                parameters.Add("limit", paginationFilter.PageSize);

                var sql = $@"
                SELECT * FROM exception_guides
                {whereClause}
                ORDER BY {orderBy}
                LIMIT @limit OFFSET @offset";

                // The DynamicParameters hold only the names that the chosen conditions reference,
                // plus limit and offset.
                var results = await (await _dbContext.OpenConnection()).QueryAsync<dynamic>(sql, parameters);

                return results.Select(r => new ExceptionGuide
                {
                    Id = r.id,
                    ExceptionType = r.exception_type,
                    ExceptionMessage = r.exception_message,
                    ServiceName = r.service_name,
                    StackTrace = r.stack_trace,
                    RootCause = r.root_cause,
                    Solution = r.solution,
                    PreventionTips = ParseJsonArray(r.prevention_tips),
                    SourceCode = r.source_code,
                    FileName = r.file_name,
                    LineNumber = r.line_number,
                    CreatedAt = r.created_at,
                    UpdatedAt = r.updated_at,
                    ViewCount = r.view_count,
                    HelpfulCount = r.helpful_count
                }).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting exception guides");
                return new List<ExceptionGuide>();
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Counts the guides that GetAllExceptionGuidesAsync pages through with the same criteria;
        /// 0 on any error.
        /// </summary>
        public async Task<int> CountExceptionGuidesAsync(SearchCriteria searchCriteria)
        {
            try
            {
                // These conditions must stay identical to those in GetAllExceptionGuidesAsync, or
                // the total will not match the pages.
                var conditions = new List<string>();
                var parameters = new DynamicParameters();

                if (!string.IsNullOrEmpty(searchCriteria.ExceptionType))
                {
                    conditions.Add("exception_type LIKE @exceptionType");
                    parameters.Add("exceptionType", $"%{searchCriteria.ExceptionType}%");
                }

                if (!string.IsNullOrEmpty(searchCriteria.ServiceName))
                {
                    conditions.Add("service_name LIKE @serviceName");
                    parameters.Add("serviceName", $"%{searchCriteria.ServiceName}%");
                }

                var whereClause = conditions.Any() ? $"WHERE {string.Join(" AND ", conditions)}" : "";
                // The COUNT(*) is read back as an int. An error returns 0, which looks the same as
                // an empty result.
                return await (await _dbContext.OpenConnection()).ExecuteScalarAsync<int>($"SELECT COUNT(*) FROM exception_guides {whereClause}", parameters);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error counting exception guides");
                return 0;
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Gathers table-wide totals and the five most frequent exception types and services. The
        /// queries run one after another on one connection, outside any transaction.
        /// </summary>
        public async Task<ExceptionStatistics> GetStatisticsAsync()
        {
            try
            {
                const string totalSql = "SELECT COUNT(*) FROM exception_guides";
                const string typesSql = "SELECT COUNT(DISTINCT exception_type) FROM exception_guides";
                // Rows without a service name are left out of the distinct-service count.
                const string servicesSql = "SELECT COUNT(DISTINCT service_name) FROM exception_guides WHERE service_name IS NOT NULL";
                
                // The "count" alias and exception_type are the column names Dapper matches against
                // ExceptionTypeCount. When several types share the same count, their order is not
                // fixed.
                const string topExceptionsSql = @"
                SELECT exception_type, COUNT(*) as count 
                FROM exception_guides 
                GROUP BY exception_type 
                ORDER BY count DESC 
                LIMIT 5";
                
                // Works the same way as the exception-type query, but groups by service and skips
                // rows whose service_name is NULL.
                const string topServicesSql = @"
                SELECT service_name, COUNT(*) as count 
                FROM exception_guides 
                WHERE service_name IS NOT NULL
                GROUP BY service_name 
                ORDER BY count DESC 
                LIMIT 5";

                // The queries are awaited one at a time because they share this single open
                // connection.
                var connection = await _dbContext.OpenConnection();

                var total = await connection.ExecuteScalarAsync<int>(totalSql);
                var types = await connection.ExecuteScalarAsync<int>(typesSql);
                var services = await connection.ExecuteScalarAsync<int>(servicesSql);
                var topExceptions = await connection.QueryAsync<ExceptionTypeCount>(topExceptionsSql);
                var topServices = await connection.QueryAsync<ServiceExceptionCount>(topServicesSql);

                return new ExceptionStatistics
                {
                    TotalExceptions = total,
                    UniqueExceptionTypes = types,
                    UniqueServices = services,
                    TopExceptions = topExceptions.ToList(),
                    TopServices = topServices.ToList()
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting statistics");
                // On any failure the caller gets a default ExceptionStatistics instead of partly
                // filled data.
                return new ExceptionStatistics();
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Returns true only when a row with this id was removed. A missing id and a database error
        /// both return false.
        /// </summary>
        public async Task<bool> DeleteExceptionGuideAsync(string id)
        {
            try
            {
                const string sql = "DELETE FROM exception_guides WHERE id = @id";
                var rows = await (await _dbContext.OpenConnection()).ExecuteAsync(sql, new { id });
                return rows > 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting exception guide: {Id}", id);
                return false;
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Matches the exception type exactly, unlike the substring LIKE used by search and
        /// listing. Returns true if at least one row was removed.
        /// </summary>
        public async Task<bool> DeleteExceptionGuidesByTypeAsync(string exceptionType)
        {
            try
            {
                const string sql = "DELETE FROM exception_guides WHERE exception_type = @exceptionType";
                var rows = await (await _dbContext.OpenConnection()).ExecuteAsync(sql, new { exceptionType });
                _logger.LogInformation("Deleted {Count} guides for exception type: {ExceptionType}", rows, exceptionType);
                return rows > 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting guides by type: {ExceptionType}", exceptionType);
                return false;
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Matches the service name exactly and removes every guide for that service. The number of
        /// deleted rows is logged, but the caller only gets a bool.
        /// </summary>
        public async Task<bool> DeleteExceptionGuidesByServiceAsync(string serviceName)
        {
            try
            {
                const string sql = "DELETE FROM exception_guides WHERE service_name = @serviceName";
                var rows = await (await _dbContext.OpenConnection()).ExecuteAsync(sql, new { serviceName });
                _logger.LogInformation("Deleted {Count} guides for service: {ServiceName}", rows, serviceName);
                return rows > 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting guides by service: {ServiceName}", serviceName);
                return false;
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Deletes rows created before UtcNow minus daysOld. With daysOld 30, it removes everything
        /// created more than 30 days before the call. With 0, it removes every row older than now.
        /// A negative value moves the cutoff into the future.
        /// </summary>
        public async Task<int> DeleteOldExceptionGuidesAsync(int daysOld)
        {
            try
            {
                // The cutoff is a UTC instant, so it lines up with created_at only if those values
                // are stored in UTC.
                var cutoffDate = DateTime.UtcNow.AddDays(-daysOld);
                const string sql = "DELETE FROM exception_guides WHERE created_at < @cutoffDate";
                var rows = await (await _dbContext.OpenConnection()).ExecuteAsync(sql, new { cutoffDate });
                _logger.LogInformation("Deleted {Count} guides older than {Days} days", rows, daysOld);
                return rows;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting old guides");
                return 0;
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// The only reader that also decodes the stored analysis result. It returns null both when
        /// no row has the id and when any step fails.
        /// </summary>
        public async Task<ExceptionGuide?> GetExceptionGuideByIdAsync(string id)
        {
            try
            {
                const string sql = "SELECT * FROM exception_guides WHERE id = @id";
                // QueryFirstOrDefaultAsync returns null when no row matches, which the next line
                // turns into a null result.
                var result = await (await _dbContext.OpenConnection()).QueryFirstOrDefaultAsync<dynamic>(sql, new { id });
                
                if (result == null) return null;

                // If the result column cannot be Base64-decoded or deserialized, the exception is
                // caught below and the whole guide comes back as null.
                return new ExceptionGuide
                {
                    Id = result.id,
                    ExceptionType = result.exception_type,
                    ExceptionMessage = result.exception_message,
                    ServiceName = result.service_name,
                    StackTrace = result.stack_trace,
                    RootCause = result.root_cause,
                    Solution = result.solution,
                    PreventionTips = ParseJsonArray(result.prevention_tips),
                    SourceCode = result.source_code,
                    FileName = result.file_name,
                    LineNumber = result.line_number,
                    CreatedAt = result.created_at,
                    UpdatedAt = result.updated_at,
                    ViewCount = result.view_count,
                    HelpfulCount = result.helpful_count,
                    ExceptionAnalysisResult = JsonConvert.DeserializeObject<ExceptionAnalysisResult>(Util.DecodeMessageFromBase64((string)result.result))
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting guide by id: {Id}", id);
                return null;
            }
            finally
            {
                await _dbContext.CloseConnection();
            }
        }

        /// <summary>
        /// Turns the stored prevention_tips text back into a list. For example, ["Check input","Add
        /// retry"] gives two items and [] gives an empty list. Null, empty or invalid JSON gives
        /// null instead of throwing.
        /// </summary>
        private List<string>? ParseJsonArray(string? json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                return JsonConvert.DeserializeObject<List<string>>(json);
            }
            catch
            {
                return null;
            }
        }
    }
}
