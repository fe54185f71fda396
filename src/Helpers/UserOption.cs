/*
 * Copies the admin and mail settings from AppSettings into settable properties at construction,
 * and builds a MySQL connection string for any schema from the Systemdb string; Program registers
 * it as a singleton, so these values are shared app-wide.
 */
using Microsoft.Extensions.Options;
using MySql.Data.MySqlClient;

namespace AIAgentServer.Helpers
{
    /// <summary>
    /// Admin and mail options taken from AppSettings, and the connection string of each project's
    /// schema built from ConnectionSettings.Systemdb.
    /// </summary>
    public class UserOption : IUserOption
    {
        private readonly AppSettings _appSettings;
        private readonly ConnectionSettings _connectionSettings;

        public string AdminPasswd { get; set; }
        public string EmailFrom { get; set; }
        public string EmailPassword { get; set; }
        public string EmailEnabled { get; set; }

        public UserOption(IOptions<AppSettings> appSettings, IOptions<ConnectionSettings> connectionSettings)
        {
            _appSettings = appSettings.Value;
            _connectionSettings = connectionSettings.Value;
            // Calling InitializeAppSettings again puts the configured values back over any
            // assigned ones.
            InitializeAppSettings();
        }

        public void InitializeAppSettings()
        {
            AdminPasswd = _appSettings.Admin;
            EmailFrom = _appSettings.EmailFrom;
            EmailPassword = _appSettings.EmailPassword;
            EmailEnabled = _appSettings.EmailEnabled;
        }

        public string GetConnectionSettings(string project)
        {
            // Every setting of Systemdb is kept except Database, which becomes the given project
            // name.
            return new MySqlConnectionStringBuilder(_connectionSettings.Systemdb) { Database = project }.ConnectionString;
        }
    }
}
