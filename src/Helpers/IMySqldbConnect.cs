/*
 * Declares a MySQL helper contract with a settable connection and project context, lifecycle
 * methods to initialize, open and close, and queries that return counts, tables or string rows. It
 * also covers schema and table administration and customer and project list lookups.
 */
using System.Data;
using MySql.Data.MySqlClient;
using Dapper;
using AIAgentServer.Helpers;

namespace AIAgentServer.Helpers
{
    public interface IMySqldbConnect
    {
        MySqlConnection Connection { get; set; }
        string ProjectName { get; set; }
        bool AdminEnabled { get; set; }
        Task CloseConnection();
        /// <summary>
        /// Statements are passed as raw SQL strings, and the contract carries no parameter list.
        /// </summary>
        Task<int> Count(string statement);
        Task<bool> CreateSchema(string dbName);
        Task<bool> CreateTable(string dbName);
        Task<bool> DropSchema(string dbName);
        Task<DataTable> Dt(string statement);
        Task<List<string>> GetActiveProjectList(string customer);
        Task<List<string>> GetCustomerListAsync();
        Task<List<string>> GetProjectList(string customer);
        Task<List<string>> GetSchemaList();
        void Initialize();
        Task<int> NonQueryAsync(string statement);
        Task<MySqlConnection> OpenConnection();
        Task<List<string[]>> Select(string statement);
    }
}
