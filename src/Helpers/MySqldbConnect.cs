/*
 * Gives the server a MySQL connection for one project at a time and uses it to provision and query
 * databases. Initialize finds the connection string from ProjectName, or from the request's
 * "projectName" item when ProjectName is empty. OpenConnection builds and opens a new Connection
 * from that string, and the query and schema methods call it, run their statements and close the
 * connection in a finally block. CreateTable picks one of three fixed statement sets by name: the
 * sysmon catalog with its QRTZ_ tables, a metric trend store, or a full project database with seed
 * rows and dashboard views. The other methods read the server version, schema, customer and
 * project lists, or run raw SQL text, and because every open replaces the shared Connection, one
 * instance should carry one operation at a time.
 */
using AIAgentServer.Helpers.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Threading.Tasks;
using static AIAgentServer.Helpers.Util;
namespace AIAgentServer.Helpers
{
    /// <summary>
    /// Implements IMySqldbConnect over a single Connection property that every open replaces.
    /// Callers never pass a connection in. They set ProjectName, or run inside a request that
    /// carries a "projectName" item, and call a method that opens and closes its own connection.
    /// Two overlapping awaited calls on one instance would overwrite each other's Connection, so
    /// calls on the same object should not interleave.
    /// </summary>
    public class MySqldbConnect : IDisposable, IMySqldbConnect
    {
        private readonly Microsoft.Extensions.Logging.ILogger<MySqldbConnect> _logger;
        /// <summary>
        /// Read only when ProjectName is empty. Outside a request its HttpContext is null, and
        /// Initialize then has no project name to use.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// Holds the connection of the current operation. OpenConnection assigns a new
        /// MySqlConnection here on every call, and CloseConnection closes whatever instance is here
        /// at that moment. Code that calls another method of this class in the middle of its own
        /// work must save and restore this value, as CreateTable does around its alert settings
        /// read.
        /// </summary>
        public MySqlConnection Connection { get; set; }
        /// <summary>
        /// Takes precedence over the request item in Initialize. Background code with no
        /// HttpContext must set it before calling any method, or Initialize throws BizException.
        /// </summary>
        public string ProjectName { get; set; }
        public bool AdminEnabled { get; set; }

        /// <summary>
        /// Supplies the connection string for a project name through GetConnectionSettings. In
        /// CreateTable it also supplies the AdminPasswd value behind the seed user password.
        /// </summary>
        private readonly IUserOption _uOptions;

        /// <summary>
        /// Set by Dispose(bool) so that a second disposal returns at once. Nothing else in the
        /// class reads it.
        /// </summary>
        bool IsDisposed;
        /// <summary>
        /// Only stores the injected services. No connection exists until the first OpenConnection.
        /// </summary>
        public MySqldbConnect(IHttpContextAccessor httpContextAccessor, IUserOption uOptions, Microsoft.Extensions.Logging.ILogger<MySqldbConnect> logger) {
            _uOptions = uOptions;
            _httpContextAccessor = httpContextAccessor;
            _logger = logger;
        }


        /// <summary>
        /// Builds, but does not open, a new MySqlConnection for the current project and stores it
        /// in Connection. The name comes from ProjectName when that is set, and otherwise from
        /// HttpContext.Items["projectName"] of the running request. With neither, Connection is set
        /// to null and a BizException is thrown. Any failure here, including one from the settings
        /// lookup, is logged and then rethrown unchanged.
        /// </summary>
        public void Initialize() { 
            try{
                if (!String.IsNullOrEmpty(ProjectName)){
                    string connStr = _uOptions.GetConnectionSettings(ProjectName);
                    Connection = new MySqlConnection(connStr);
                }else if(String.IsNullOrEmpty(ProjectName) && _httpContextAccessor.HttpContext != null){
                    // A request without a "projectName" item makes this line throw, either in the
                    // lookup or in ToString on a null value. The catch below logs the exception
                    // and rethrows it.
                    string connStr = _uOptions.GetConnectionSettings(_httpContextAccessor.HttpContext.Items["projectName"].ToString());
                    Connection = new MySqlConnection(connStr);
                }else{
                    // Clearing Connection first means a later CloseConnection on this instance
                    // skips the close, rather than acting on a connection left over from an
                    // earlier call.
                    Connection = null;
                    throw new BizException("Connection 정보가 없습니다.");
                }
            }catch (Exception ex){
                // Since + binds tighter than ??, this logs only the inner exception's message when
                // there is one. Otherwise it logs the outer message, a line break and the stack
                // trace. Most catch blocks in this class log in the same way.
                _logger.LogError("Initialize Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                // A bare throw keeps the original exception and its stack trace, so callers see
                // the BizException or the settings error itself rather than a wrapper.
                throw;
            }
        }

        /// <summary>
        /// Replaces Connection with a new connection from Initialize, opens it and returns the
        /// object that Connection now holds. The query methods use the property afterwards, so the
        /// returned value and Connection are the same until the next call on this instance.
        /// </summary>
        public async Task<MySqlConnection> OpenConnection(){
            try{
                // Runs on every open, so the project name is resolved again each time. Changing
                // ProjectName between calls switches the database for the next operation.
                Initialize();

                if (Connection.State != ConnectionState.Open){
                    // Awaited before the method returns, so a failed login or an unreachable
                    // server surfaces here as a MySqlException.
                    await Connection.OpenAsync();
                }

            }catch (MySqlException ex){
                // Only MySqlException is caught here. A BizException or settings error from
                // Initialize has already been logged there and passes through this method without
                // a second log entry.
                _logger.LogError("OpenConnection Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

            // The caller receives the opened connection. The same object also stays in Connection
            // for the statements that follow.
            return Connection;

        }

        /// <summary>
        /// Closes whichever connection Connection refers to, and does nothing when Connection is
        /// null. A MySqlException from the close is logged and rethrown. When this runs from a
        /// finally block, that new exception replaces any exception already in flight, as C# does
        /// for exceptions thrown in finally.
        /// </summary>
        public async Task CloseConnection()
        {
            try
            {
                if (Connection != null){
                    await Connection.CloseAsync();
                }
            }
            catch (MySqlException ex)
            {
                _logger.LogError("CloseConnection Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
        }
        /// <summary>
        /// Drops the database named dbName if it exists and deletes its row from
        /// SYSMON.APIRUN_PROJECT, using the current project's connection and one transaction. It
        /// returns true on success. On a MySqlException it rolls back, closes the connection and
        /// rethrows, so a false result never comes back.
        /// </summary>
        public async Task<bool> DropSchema(string dbName) {
            // The DROP runs on the connection for ProjectName or the request item, not on one
            // built for dbName. The account behind the caller's project therefore needs rights on
            // the database being dropped.
            await OpenConnection();
            var command = Connection.CreateCommand();
            // The transaction begins on the same Connection that the command was created from, and
            // is attached to the command below before any statement runs.
            var myTrans = await Connection.BeginTransactionAsync();
            
            try
            {
                command.Connection = Connection;
                command.Transaction = myTrans;

                // Backticks inside the name are doubled so the whole name stays one quoted
                // identifier: a`b becomes `a``b`. A null dbName leaves the identifier empty (``),
                // which MySQL does not accept as a database name, and the catch handles that
                // error. In MySQL a DROP DATABASE takes effect at once, and rolling back the
                // transaction does not restore the database.
                command.CommandText = "DROP DATABASE IF EXISTS `" + dbName?.Replace("`", "``") + "`";
                await command.ExecuteNonQueryAsync();

                // The catalog row is removed only after the database is gone. The project name is
                // matched through a parameter. SYSMON is named explicitly, so the delete reaches
                // the catalog whatever database the connection points at.
                command.CommandText = "DELETE FROM SYSMON.APIRUN_PROJECT WHERE PROJECT_NAME = @projectName";
                command.Parameters.AddWithValue("@projectName", dbName);
                // Logged after the command text has been switched, so only the DELETE appears in
                // the log, not the DROP.
                _logger.LogInformation("DropSchema statement : {commandText}", command.CommandText);
                await command.ExecuteNonQueryAsync();

                // Commits the row delete. The DROP has already taken effect by this point.
                await myTrans.CommitAsync();

            }
            catch (MySqlException ex){
                _logger.LogError("DropSchema Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                // The rollback runs before the rethrow, and the finally block below still closes
                // the connection afterwards.
                await myTrans.RollbackAsync();
                throw;
            }
            finally{
                // Runs after the commit or the rollback, so the transaction is always finished
                // before the connection closes.
                await CloseConnection();
            }
            // Reached only when both statements and the commit succeeded. Every failure leaves the
            // method by throwing.
            return true;
        }
        /// <summary>
        /// Creates the database dbName when it does not exist, using the current project's
        /// connection, and returns true. An existing database is left as it is, so repeated calls
        /// for one name succeed. Failures are logged, rolled back and rethrown after the connection
        /// closes.
        /// </summary>
        public async Task<bool> CreateSchema(string dbName)
        {
            await OpenConnection();
            var command = Connection.CreateCommand();
            // In MySQL, CREATE DATABASE commits on its own. The commit and rollback around it
            // therefore do not change whether the database exists.
            var myTrans = await Connection.BeginTransactionAsync();

            try
            {
                command.Connection = Connection;
                command.Transaction = myTrans;

                // Uses the same quoting as DropSchema, so a`b becomes `a``b`. Because of IF NOT
                // EXISTS, a second call for the same name does nothing, and MySQL reports a
                // warning instead of an error.
                command.CommandText = "CREATE DATABASE IF NOT EXISTS `" + dbName?.Replace("`", "``") + "`";
                await command.ExecuteNonQueryAsync();

                await myTrans.CommitAsync();

            }
            catch (MySqlException ex)
            {
                _logger.LogError("CreateSchema Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                await myTrans.RollbackAsync();
                throw;
            }
            finally
            {
                await CloseConnection();
            }
            return true;
        }

        /// <summary>
        /// Runs one of three fixed sets of DDL and seed statements on the current project's
        /// connection. "metrictrend" builds the trend, alert and exception guide tables; "sysmon"
        /// builds the notice and project catalog plus the QRTZ_ tables and their indexes; any other
        /// value builds a full project database with seed users, alert settings and dashboard
        /// views. dbName only selects the set: the target database is whatever the connection
        /// string for ProjectName or the request item opens. One command object runs every
        /// statement, and its CommandText is swapped before each execute.
        /// </summary>
        public async Task<bool> CreateTable(string dbName){
            await OpenConnection();
            var command = Connection.CreateCommand();
            // In MySQL each CREATE TABLE, CREATE INDEX and CREATE VIEW below commits on its own.
            // If one fails, the objects made before it stay in place, and the rollback covers only
            // data statements run since the last DDL.
            var myTrans = await Connection.BeginTransactionAsync();

            try
            {
                command.Connection = Connection;
                command.Transaction = myTrans;

                // Exact, case-sensitive match, as C# == on strings is ordinal. "MetricTrend" falls
                // through to the project branch.
                if (dbName == "metrictrend") {
                    // Like the other two tables in this branch, it is created without IF NOT
                    // EXISTS, so running the branch twice on one database stops here with a
                    // table-exists error. ID auto-increments, and UUID has its own B-tree index
                    // for lookups by that value.
                    command.CommandText = "CREATE TABLE `APIRUN_METRIC_TREND` (`ID` INT NOT NULL AUTO_INCREMENT," +
                        "`UUID` VARCHAR(100) DEFAULT NULL,`PJT_NAME` VARCHAR(500) DEFAULT NULL,`REQUEST` MEDIUMTEXT DEFAULT NULL,`RESULT` MEDIUMTEXT DEFAULT NULL,`CREATED_DATE` datetime NOT NULL," +
                        "PRIMARY KEY (`ID`),KEY `UUID_IDX` (`UUID`) USING BTREE) ENGINE =INNODB AUTO_INCREMENT=1 ";

                    await command.ExecuteNonQueryAsync(); //create APIRUN_METRIC_TREND

                    // Has the same columns as APIRUN_ALERT in the project branch. Its composite
                    // index leads with CREATED_DATE, then ENTITY_TYPE, LEVEL and USERNAME. MySQL
                    // uses a composite index from its leftmost column, so the index helps queries
                    // that constrain CREATED_DATE.
                    command.CommandText = "CREATE TABLE `ALERT` (  `ALERT_ID` int NOT NULL AUTO_INCREMENT,  `USERNAME` varchar(45) NOT NULL," +
                        "  `LEVEL` varchar(45) NOT NULL,  `ENTITY_TYPE` varchar(100) NOT NULL,  `ENTITY_KEY` varchar(45) NOT NULL,  `DESCRIPTION` varchar(200) NOT NULL," +
                        "  `CREATED_DATE` datetime NOT NULL,  `READTYPE` varchar(2) NOT NULL,  PRIMARY KEY (`ALERT_ID`),  UNIQUE KEY `ALERT_ID_UNIQUE` (`ALERT_ID`)," +
                        "  KEY `idx_entity_type` (`CREATED_DATE`,`ENTITY_TYPE`,`LEVEL`,`USERNAME`) ) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create ALERT

                    // id defaults to UUID() through an expression default, so an insert may leave
                    // it out and still get a 36-character key. The FULLTEXT index spans the
                    // exception type, message and root cause, which allows MATCH ... AGAINST
                    // searches over those three columns together.
                    command.CommandText = @"CREATE TABLE EXCEPTION_GUIDES (
                                            id CHAR(36) PRIMARY KEY DEFAULT (UUID()),
                                            exception_type VARCHAR(255) NOT NULL,
                                            exception_message TEXT,
                                            service_name VARCHAR(255),
                                            stack_trace TEXT,
                                            root_cause TEXT NOT NULL,
                                            solution TEXT NOT NULL,
                                            prevention_tips JSON,
                                            source_code TEXT,
                                            file_name VARCHAR(500),
                                            line_number INT,
                                            created_at TIMESTAMP DEFAULT CURRENT_TIMESTAMP,
                                            updated_at TIMESTAMP NULL ON UPDATE CURRENT_TIMESTAMP,
                                            view_count INT DEFAULT 0,
                                            helpful_count INT DEFAULT 0,
                                            result MEDIUMTEXT DEFAULT NULL,
                                            INDEX IDX_EXCEPTION_TYPE (EXCEPTION_TYPE),
                                            INDEX IDX_SERVICE_NAME (SERVICE_NAME),
                                            FULLTEXT INDEX IDX_FTS (EXCEPTION_TYPE, EXCEPTION_MESSAGE, ROOT_CAUSE)
                                            ) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create EXCEPTION_GUIDES

                }
                else if (dbName == "sysmon") {
                    // The title and message of a notice are both required, limited to 200 and 5000
                    // characters. Among the dates, only CREATED_DATE is required.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_NOTICE` (" +
                        "  `NOTICE_ID` int NOT NULL AUTO_INCREMENT, `TITLE` varchar(200) NOT NULL, `MESSAGE` varchar(5000) NOT NULL, " +
                        "`CREATED_DATE` datetime NOT NULL, `UPDATED_DATE` datetime DEFAULT NULL, PRIMARY KEY(`NOTICE_ID`) ) ENGINE = InnoDB";
                    await command.ExecuteNonQueryAsync(); //create notice table

                    // Holds one row per project. PROJECT_NAME is unique, so registering the same
                    // name twice fails with a duplicate key error, and DropSchema deletes rows by
                    // this name. ACTIVE defaults to 'Y', the value that GetCustomerListAsync and
                    // GetActiveProjectList filter on; GetProjectList ignores it.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_PROJECT` (" +
                        "  `PROJECT_ID` int NOT NULL AUTO_INCREMENT,  `PROJECT_NAME` varchar(100) NOT NULL,  `ACTIVE` varchar(1) DEFAULT 'Y',  `CUSTOMER` varchar(45) NOT NULL," +
                        "  `CONTACT` varchar(45) NOT NULL,  `PUBLIC_KEY` varchar(200) DEFAULT NULL,  `LICENSE_INFO` varchar(2000) DEFAULT NULL,  `RUN_MODE` int DEFAULT '0'," +
                        "  `UPDATED_DATE` datetime DEFAULT NULL,  PRIMARY KEY (`PROJECT_ID`),  UNIQUE KEY `PROJECTS_ID_UNIQUE` (`PROJECT_ID`)," +
                        "  UNIQUE KEY `PROJECTNAME_UNIQUE` (`PROJECT_NAME`)) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create project table

                    // Parent of QRTZ_TRIGGERS. The trigger table's foreign key points at this
                    // table's key of scheduler name, job name and job group, so this table must
                    // exist first, and a trigger row can refer only to a stored job.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_JOB_DETAILS(SCHED_NAME VARCHAR(120) NOT NULL,JOB_GROUP VARCHAR(200) NOT NULL,DESCRIPTION VARCHAR(250) NULL,JOB_CLASS_NAME VARCHAR(250) NOT NULL," +
                        "IS_DURABLE BOOLEAN NOT NULL,IS_NONCONCURRENT BOOLEAN NOT NULL,IS_UPDATE_DATA BOOLEAN NOT NULL,REQUESTS_RECOVERY BOOLEAN NOT NULL,JOB_DATA BLOB NULL,JOB_NAME VARCHAR(200) NOT NULL,PRIMARY KEY (SCHED_NAME,JOB_NAME,JOB_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz job detail table

                    // Created after the job table its foreign key references, and before the
                    // trigger detail tables whose foreign keys point here. Fire, start and end
                    // times are BIGINT columns, so they hold numeric time values rather than
                    // DATETIME.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,JOB_NAME VARCHAR(200) NOT NULL," +
                        "JOB_GROUP VARCHAR(200) NOT NULL,DESCRIPTION VARCHAR(250) NULL,NEXT_FIRE_TIME BIGINT(19) NULL,PREV_FIRE_TIME BIGINT(19) NULL,PRIORITY INTEGER NULL,TRIGGER_STATE VARCHAR(16) NOT NULL," +
                        "TRIGGER_TYPE VARCHAR(8) NOT NULL,START_TIME BIGINT(19) NOT NULL,END_TIME BIGINT(19) NULL,CALENDAR_NAME VARCHAR(200) NULL,MISFIRE_INSTR SMALLINT(2) NULL,JOB_DATA BLOB NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)," +
                        "FOREIGN KEY (SCHED_NAME,JOB_NAME,JOB_GROUP)REFERENCES QRTZ_JOB_DETAILS(SCHED_NAME,JOB_NAME,JOB_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//CREATE qrtz_triggers

                    // One row per simple trigger, keyed by the parent's three-part key. The
                    // foreign key requires the matching QRTZ_TRIGGERS row to exist first.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_SIMPLE_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,REPEAT_COUNT BIGINT(7) NOT NULL," +
                        "REPEAT_INTERVAL BIGINT(12) NOT NULL,TIMES_TRIGGERED BIGINT(10) NOT NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//CREATE qrtz_simple_triggers

                    // Holds the cron expression and time zone of a trigger, with the same
                    // three-part key and foreign key to QRTZ_TRIGGERS as the simple trigger table.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_CRON_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,CRON_EXPRESSION VARCHAR(120) NOT NULL,TIME_ZONE_ID VARCHAR(80)," +
                        "PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz_cron_triggers

                    // Offers generic property slots: three string columns and two each of int,
                    // long, decimal and boolean. NUMERIC(13, 4) allows nine digits before the
                    // point and four after. Keys and links match the other trigger detail tables.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_SIMPROP_TRIGGERS (   SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,STR_PROP_1 VARCHAR(512) NULL,STR_PROP_2 VARCHAR(512) NULL,STR_PROP_3 VARCHAR(512) NULL," +
                        "INT_PROP_1 INT NULL,INT_PROP_2 INT NULL,LONG_PROP_1 BIGINT NULL,LONG_PROP_2 BIGINT NULL,DEC_PROP_1 NUMERIC(13, 4) NULL,DEC_PROP_2 NUMERIC(13, 4) NULL,BOOL_PROP_1 BOOLEAN NULL,BOOL_PROP_2 BOOLEAN NULL,TIME_ZONE_ID VARCHAR(80) NULL," +
                        "PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP) REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz_simprop_triggers

                    // Keeps a trigger as a BLOB. Besides the primary key, it declares a plain
                    // index on the same three columns.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_BLOB_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,BLOB_DATA BLOB NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)," +
                        "INDEX(SCHED_NAME, TRIGGER_NAME, TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz_blob_triggers

                    // Keyed by scheduler and calendar name. CALENDAR_NAME in QRTZ_TRIGGERS is not
                    // tied to this table by a foreign key.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_CALENDARS (SCHED_NAME VARCHAR(120) NOT NULL,CALENDAR_NAME VARCHAR(200) NOT NULL,CALENDAR BLOB NOT NULL,PRIMARY KEY (SCHED_NAME,CALENDAR_NAME))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//CREATE qrtz_calendars

                    // A row records one trigger group for one scheduler. The two-column key allows
                    // each group only once per scheduler.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_PAUSED_TRIGGER_GRPS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz_paused_trigger_grps

                    // Keyed by scheduler and ENTRY_ID rather than by trigger, so one trigger may
                    // have several rows here. The job columns and the two flags are nullable.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_FIRED_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,ENTRY_ID VARCHAR(140) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,INSTANCE_NAME VARCHAR(200) NOT NULL,FIRED_TIME BIGINT(19) NOT NULL,SCHED_TIME BIGINT(19) NOT NULL,PRIORITY INTEGER NOT NULL," +
                        "STATE VARCHAR(16) NOT NULL,JOB_NAME VARCHAR(200) NULL,JOB_GROUP VARCHAR(200) NULL,IS_NONCONCURRENT BOOLEAN NULL,REQUESTS_RECOVERY BOOLEAN NULL,PRIMARY KEY (SCHED_NAME,ENTRY_ID))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz_fired_triggers

                    // One row per scheduler instance, with the last check-in and the check-in
                    // interval stored as BIGINT numbers.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_SCHEDULER_STATE (SCHED_NAME VARCHAR(120) NOT NULL,INSTANCE_NAME VARCHAR(200) NOT NULL,LAST_CHECKIN_TIME BIGINT(19) NOT NULL,CHECKIN_INTERVAL BIGINT(19) NOT NULL,PRIMARY KEY (SCHED_NAME,INSTANCE_NAME))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz_scehduler_state

                    // One row per lock name per scheduler. LOCK_NAME is limited to 40 characters.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS QRTZ_LOCKS (SCHED_NAME VARCHAR(120) NOT NULL,LOCK_NAME VARCHAR(40) NOT NULL,PRIMARY KEY (SCHED_NAME,LOCK_NAME))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();//create qrtz_locks
                    

                    // MySQL has no IF NOT EXISTS for CREATE INDEX. Running this branch again on a
                    // database that already has these indexes stops here with a duplicate key name
                    // error, after the table statements above have passed. The indexes are built
                    // only once the tables they cover exist.
                    command.CommandText = "CREATE INDEX IDX_QRTZ_J_REQ_RECOVERY ON QRTZ_JOB_DETAILS(SCHED_NAME,REQUESTS_RECOVERY)";
                    await command.ExecuteNonQueryAsync();//create index 

                    command.CommandText = "CREATE INDEX IDX_QRTZ_J_GRP ON QRTZ_JOB_DETAILS(SCHED_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                    // Every index here leads with SCHED_NAME, so it serves lookups that also fix
                    // the scheduler name. The remaining columns extend the key for the filters
                    // that follow it.
                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_J ON QRTZ_TRIGGERS(SCHED_NAME,JOB_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_JG ON QRTZ_TRIGGERS(SCHED_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_C ON QRTZ_TRIGGERS(SCHED_NAME,CALENDAR_NAME)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_G ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_STATE ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_N_STATE ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_N_G_STATE ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_GROUP,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();//create index

                    // The NEXT_FIRE_TIME indexes let rows of one scheduler be ranged by next fire
                    // time. The variants add trigger state, misfire setting and group in different
                    // orders, and MySQL can use each of them only from its leftmost column.
                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_NEXT_FIRE_TIME ON QRTZ_TRIGGERS(SCHED_NAME,NEXT_FIRE_TIME)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_NFT_ST ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_STATE,NEXT_FIRE_TIME)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_NFT_MISFIRE ON QRTZ_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_NFT_ST_MISFIRE ON QRTZ_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_T_NFT_ST_MISFIRE_GRP ON QRTZ_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_GROUP,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();//create index

                    // The indexes from here on cover QRTZ_FIRED_TRIGGERS by instance, by job and
                    // by trigger, each led by SCHED_NAME.
                    command.CommandText = "CREATE INDEX IDX_QRTZ_FT_TRIG_INST_NAME ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,INSTANCE_NAME)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_FT_INST_JOB_REQ_RCVRY ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,INSTANCE_NAME,REQUESTS_RECOVERY)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_FT_J_G ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,JOB_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_FT_JG ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_FT_T_G ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                    command.CommandText = "CREATE INDEX IDX_QRTZ_FT_TG ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,TRIGGER_GROUP)";
                    await command.ExecuteNonQueryAsync();//create index

                }
                else {

                    // Builds a project database. The unique key id_duplicate on execdate, svcid
                    // and ipaddr rejects a second row for the same time, service and address.
                    // ipaddr may be null, and MySQL treats nulls as distinct in unique keys, so
                    // rows with a null ipaddr are never rejected by this key. Counters and timings
                    // default to 0, and status defaults to 'NORUN'.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_PERF_DATA` (
                                                       `PERF_DATA_ID` int(11) NOT NULL AUTO_INCREMENT, 
                                                       `sourcetype` varchar(45) NOT NULL DEFAULT 'INIT',
                                                       `systemName` varchar(100) NOT NULL DEFAULT 'N/A',
                                                       `ipaddr` varchar(100) DEFAULT NULL,
                                                       `svcid` varchar(200) NOT NULL,           
                                                       `method` varchar(45) DEFAULT NULL, 
                                                       `execdate` datetime NOT NULL,         
                                                       `cnt` int(11) NOT NULL DEFAULT '0', 
                                                       `avgtime` int(11) NOT NULL DEFAULT '0',
                                                       `maxtime` int(11) NOT NULL DEFAULT '0',
                                                       `sqlnum` int(11) NOT NULL DEFAULT '0',
                                                       `sqltime` int(11) NOT NULL DEFAULT '0',
                                                       `fetchtime` int(11) NOT NULL DEFAULT '0',
                                                       `exttime` int(11) NOT NULL DEFAULT '0',
                                                       `cputime` int(11) NOT NULL DEFAULT '0',
                                                       `responsecode` varchar(45) NOT NULL DEFAULT '200',
                                                       `status` varchar(45) NOT NULL DEFAULT 'NORUN',
                                                       `comment` text, 
                                                       `FAVORITE_ID` int NOT NULL DEFAULT '0',
                                                       `CREATED_DATE` datetime NOT NULL,
                                                       `UPDATED_DATE` datetime DEFAULT NULL, 
                                                        PRIMARY KEY (`PERF_DATA_ID`), 
                                                        UNIQUE KEY `id_duplicate` (`execdate`,`svcid`,`ipaddr`),
                                                        KEY `idx_svcid` (`svcid`), 
                                                        KEY `idx_sourcetype` (`sourcetype`), 
                                                        KEY `idx_execdate` (`execdate`) ) ENGINE=InnoDB AUTO_INCREMENT=1";
                    // The performance dashboard views at the end of this branch average avgtime
                    // from this table per test case or per service, matching on svcid.
                    await command.ExecuteNonQueryAsync(); //create apirun_perf_data

                    // Parent row for the single scenario, compound, scalability and endurance
                    // tables. Each of them references TEST_ID with ON DELETE CASCADE, so deleting
                    // a test here removes its rows there, and this table must be created before
                    // them. The sstvuser, ctvuser, stvuser and etvuser groups, with their target
                    // and pacing columns, all default to 0.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_TEST` (
                                                      `TEST_ID` int(11) NOT NULL AUTO_INCREMENT,
                                                      `type` varchar(45) DEFAULT NULL,
                                                      `biztype` varchar(45) DEFAULT NULL,
                                                      `bizdetail` varchar(45) DEFAULT NULL,
                                                      `scnid` varchar(45) DEFAULT NULL,
                                                      `scnname` varchar(200) DEFAULT NULL,
                                                      `testcase` varchar(200) NOT NULL,   
                                                      `priority` varchar(45) DEFAULT '중',
                                                      `usetype` varchar(45) NOT NULL DEFAULT 'Y',
                                                      `automation` varchar(45) DEFAULT 'N',
                                                      `SST_ONLY` varchar(45) DEFAULT 'Y',
                                                      `team` varchar(45) DEFAULT NULL,
                                                      `developer` varchar(45) DEFAULT NULL,
                                                      `asiscnt` int(11) NOT NULL DEFAULT '0',    
                                                      `targetcnt` int(11) NOT NULL DEFAULT '0',    
                                                      `asisrate` float NOT NULL DEFAULT '0',     
                                                      `targetrate` float NOT NULL DEFAULT '0',   
                                                      `sstvuser` int(11) NOT NULL DEFAULT '0',   
                                                      `ssttargettps` float NOT NULL DEFAULT '0',  
                                                      `ssttargetrt` float NOT NULL DEFAULT '0',
                                                      `sstpacingtime` float NOT NULL DEFAULT '0',
                                                      `ctvuser` int(11) NOT NULL DEFAULT '0',   
                                                      `cttargettps` float NOT NULL DEFAULT '0', 
                                                      `cttargetrt` float NOT NULL DEFAULT '0',  
                                                      `ctpacingtime` float NOT NULL DEFAULT '0',
                                                      `stvuser` int(11) NOT NULL DEFAULT '0',   
                                                      `sttargettps` float NOT NULL DEFAULT '0', 
                                                      `sttargetrt` float NOT NULL DEFAULT '0',  
                                                      `stpacingtime` float NOT NULL DEFAULT '0',
                                                      `etvuser` int(11) NOT NULL DEFAULT '0',   
                                                      `ettargettps` float NOT NULL DEFAULT '0', 
                                                      `ettargetrt` float NOT NULL DEFAULT '0',  
                                                      `etpacingtime` float NOT NULL DEFAULT '0',
                                                      `comment` varchar(2000) DEFAULT NULL,
                                                      `init_yn` varchar(45) DEFAULT 'Y',
                                                      `iteration` int DEFAULT '1',
                                                      `thinktime` int DEFAULT '0',
                                                      `testresultenabled` int DEFAULT '0',
                                                      `CREATED_DATE` datetime NOT NULL,    
                                                      `UPDATED_DATE` datetime DEFAULT NULL,        
                                                       PRIMARY KEY (`TEST_ID`),
                                                       UNIQUE KEY `id_UNIQUE` (`TEST_ID`),         
                                                       KEY `idx_testcase` (`testcase`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_test

                    // The status default is the text of TestStatus.미수행, placed into the DDL when
                    // this string is built. The stored default is therefore fixed at table
                    // creation and does not follow later changes to TestStatus. TEST_ID is a
                    // foreign key that cascades deletes and updates from APIRUN_TEST.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_SINGLE_SCENARIO_TEST` (
                                                        `SINGLE_SCENARIO_TEST_ID` int(11) NOT NULL AUTO_INCREMENT, 
                                                         `transactionname` varchar(200) DEFAULT NULL,
                                                         `cycle` int NOT NULL DEFAULT '1',
                                                         `execdate` datetime NULL,                       
                                                         `actualtps` float NOT NULL DEFAULT '0',
                                                         `tpsrate` float NULL DEFAULT '0',        
                                                         `actualrt` float NOT NULL DEFAULT '0', 
                                                         `rtrate` float NULL DEFAULT '0',        
                                                         `actual90pctrt` float NOT NULL DEFAULT '0',
                                                         `executed` int(11) NOT NULL DEFAULT '0', 
                                                        `executedrate` float NULL DEFAULT '0',        
                                                         `passed` int(11) NOT NULL DEFAULT '0',   
                                                         `failed` int(11) NOT NULL DEFAULT '0',   
                                                         `TEST_ID` int(11) NOT NULL, 
                                                         `server1` float NOT NULL DEFAULT '0',    
                                                         `server2` float NOT NULL DEFAULT '0',    
                                                         `server3` float NOT NULL DEFAULT '0',    
                                                         `server4` float NOT NULL DEFAULT '0',    
                                                         `server5` float NOT NULL DEFAULT '0',    
                                                         `server6` float NOT NULL DEFAULT '0',    
                                                         `server7` float NOT NULL DEFAULT '0',    
                                                         `server8` float NOT NULL DEFAULT '0',    
                                                         `server9` float NOT NULL DEFAULT '0',    
                                                         `server10` float NOT NULL DEFAULT '0',   
                                                         `status` varchar(45) NOT NULL DEFAULT '" + TestStatus.미수행.ToString() +  @"',
                                                         `comment` varchar(2000) DEFAULT NULL, 
                                                         `LOADRUN_RESULT_ID` int DEFAULT '0',       
                                                         `CREATED_DATE` datetime NOT NULL,    
                                                         `UPDATED_DATE` datetime DEFAULT NULL,        
                                                         PRIMARY KEY (`SINGLE_SCENARIO_TEST_ID`),  
                                                          UNIQUE KEY `id_UNIQUE` (`SINGLE_SCENARIO_TEST_ID`), 
                                                          KEY `fn_single_scenario_test_id_idx` (`TEST_ID`),
                                                          CONSTRAINT `fn_single_scenario_test_id`
                                                         FOREIGN KEY (`TEST_ID`) REFERENCES `APIRUN_TEST` (`TEST_ID`) ON DELETE CASCADE ON UPDATE CASCADE
                                                         ) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_single_secario

                    // Has the same column set as the single scenario table: a cascading TEST_ID
                    // foreign key, ten server columns defaulting to 0, and a status defaulting to
                    // the TestStatus.미수행 text.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_COMPOUND_TEST` (
                                                      `COMPOUND_TEST_ID` int(11) NOT NULL AUTO_INCREMENT,
                                                           `transactionname` varchar(200) DEFAULT NULL,
                                                        `cycle` int(11) NOT NULL DEFAULT '1',     
                                                        `execdate` datetime NULL,                 
                                                        `actualtps` float NOT NULL DEFAULT '0',
                                                        `tpsrate` float NULL DEFAULT '0',        
                                                        `actualrt` float NOT NULL DEFAULT '0', 
                                                        `rtrate` float NULL DEFAULT '0',        
                                                        `actual90pctrt` float NOT NULL DEFAULT '0',
                                                        `executed` int(11) NOT NULL DEFAULT '0',   
                                                        `executedrate` float NULL DEFAULT '0',        
                                                        `passed` int(11) NOT NULL DEFAULT '0',   
                                                        `failed` int(11) NOT NULL DEFAULT '0',   
                                                        `TEST_ID` int(11) NOT NULL,               
                                                        `server1` float NOT NULL DEFAULT '0',    
                                                        `server2` float NOT NULL DEFAULT '0',    
                                                        `server3` float NOT NULL DEFAULT '0',    
                                                        `server4` float NOT NULL DEFAULT '0',    
                                                        `server5` float NOT NULL DEFAULT '0',    
                                                        `server6` float NOT NULL DEFAULT '0',    
                                                        `server7` float NOT NULL DEFAULT '0',    
                                                        `server8` float NOT NULL DEFAULT '0',    
                                                        `server9` float NOT NULL DEFAULT '0',    
                                                        `server10` float NOT NULL DEFAULT '0',  
                                                         `status` varchar(45) NOT NULL DEFAULT '" + TestStatus.미수행.ToString() + @"',
                                                         `comment` varchar(2000) DEFAULT NULL, 
                                                         `LOADRUN_RESULT_ID` int DEFAULT '0',       
                                                         `CREATED_DATE` datetime NOT NULL,     
                                                        `UPDATED_DATE` datetime DEFAULT NULL,         
                                                        PRIMARY KEY (`COMPOUND_TEST_ID`),                           
                                                        UNIQUE KEY `id_UNIQUE` (`COMPOUND_TEST_ID`), 
                                                        KEY `fn_compound_test_id_idx` (`TEST_ID`),  
                                                        CONSTRAINT `fn_compound_test_id`
                                                         FOREIGN KEY (`TEST_ID`) REFERENCES `APIRUN_TEST` (`TEST_ID`) ON DELETE CASCADE ON UPDATE CASCADE
                                                          ) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_compound_test

                    // A third table with the identical column set. Only the key and constraint
                    // names differ, and that matters because MySQL requires foreign key constraint
                    // names to be unique within a database.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_SCALABILITY_TEST` (
                                                        `SCALABILITY_TEST_ID` int(11) NOT NULL AUTO_INCREMENT, 
                                                         `transactionname` varchar(200) DEFAULT NULL,
                                                         `cycle` int NOT NULL DEFAULT '1',
                                                         `execdate` datetime NULL,                       
                                                         `actualtps` float NOT NULL DEFAULT '0',
                                                         `tpsrate` float NULL DEFAULT '0',        
                                                         `actualrt` float NOT NULL DEFAULT '0', 
                                                         `rtrate` float NULL DEFAULT '0',        
                                                         `actual90pctrt` float NOT NULL DEFAULT '0',
                                                         `executed` int(11) NOT NULL DEFAULT '0', 
                                                        `executedrate` float NULL DEFAULT '0',        
                                                         `passed` int(11) NOT NULL DEFAULT '0',   
                                                         `failed` int(11) NOT NULL DEFAULT '0',   
                                                         `TEST_ID` int(11) NOT NULL, 
                                                         `server1` float NOT NULL DEFAULT '0',    
                                                         `server2` float NOT NULL DEFAULT '0',    
                                                         `server3` float NOT NULL DEFAULT '0',    
                                                         `server4` float NOT NULL DEFAULT '0',    
                                                         `server5` float NOT NULL DEFAULT '0',    
                                                         `server6` float NOT NULL DEFAULT '0',    
                                                         `server7` float NOT NULL DEFAULT '0',    
                                                         `server8` float NOT NULL DEFAULT '0',    
                                                         `server9` float NOT NULL DEFAULT '0',    
                                                         `server10` float NOT NULL DEFAULT '0',   
                                                         `status` varchar(45) NOT NULL DEFAULT '" + TestStatus.미수행.ToString() + @"',
                                                         `comment` varchar(2000) DEFAULT NULL, 
                                                         `LOADRUN_RESULT_ID` int DEFAULT '0',       
                                                         `CREATED_DATE` datetime NOT NULL,    
                                                         `UPDATED_DATE` datetime DEFAULT NULL,         
                                                        PRIMARY KEY (`SCALABILITY_TEST_ID`),                            
                                                        UNIQUE KEY `id_UNIQUE` (`SCALABILITY_TEST_ID`), 
                                                        KEY `fn_scalability_test_id_idx` (`TEST_ID`),  
                                                        CONSTRAINT `fn_scalability_test_id`
                                                         FOREIGN KEY (`TEST_ID`) REFERENCES `APIRUN_TEST` (`TEST_ID`) ON DELETE CASCADE ON UPDATE CASCADE
                                                          ) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_scalability_test

                    // The status default here is written as the literal '미수행' rather than taken
                    // from TestStatus. Its index reuses the name fn_compound_test_id_idx, which
                    // MySQL allows because index names are per table, while its constraint name
                    // fn_endurance_test_id must differ from the compound table's.
                    command.CommandText = @"CREATE TABLE `APIRUN_ENDURANCE_TEST` (
                                            `ENDURANCE_TEST_ID` int NOT NULL AUTO_INCREMENT,
                                              `transactionname` varchar(200) DEFAULT NULL,
                                              `cycle` int NOT NULL DEFAULT '1',
                                              `execdate` datetime DEFAULT NULL,
                                              `actualtps` float NOT NULL DEFAULT '0',
                                              `tpsrate` float DEFAULT '0',
                                              `actualrt` float NOT NULL DEFAULT '0',
                                              `rtrate` float DEFAULT '0',
                                              `actual90pctrt` float NOT NULL DEFAULT '0',
                                              `executed` int NOT NULL DEFAULT '0',
                                              `executedrate` float DEFAULT '0',
                                              `passed` int NOT NULL DEFAULT '0',
                                              `failed` int NOT NULL DEFAULT '0',
                                              `TEST_ID` int NOT NULL,
                                              `server1` float NOT NULL DEFAULT '0',
                                              `server2` float NOT NULL DEFAULT '0',
                                              `server3` float NOT NULL DEFAULT '0',
                                              `server4` float NOT NULL DEFAULT '0',
                                              `server5` float NOT NULL DEFAULT '0',
                                              `server6` float NOT NULL DEFAULT '0',
                                              `server7` float NOT NULL DEFAULT '0',
                                              `server8` float NOT NULL DEFAULT '0',
                                              `server9` float NOT NULL DEFAULT '0',
                                              `server10` float NOT NULL DEFAULT '0',
                                              `status` varchar(45) NOT NULL DEFAULT '미수행',
                                              `comment` varchar(2000) DEFAULT NULL,
                                              `LOADRUN_RESULT_ID` int DEFAULT '0',
                                              `CREATED_DATE` datetime NOT NULL,
                                              `UPDATED_DATE` datetime DEFAULT NULL,
                                              PRIMARY KEY (`ENDURANCE_TEST_ID`),
                                              KEY `fn_compound_test_id_idx` (`TEST_ID`),
                                              CONSTRAINT `fn_endurance_test_id` FOREIGN KEY (`TEST_ID`) REFERENCES `APIRUN_TEST` (`TEST_ID`) ON DELETE CASCADE ON UPDATE CASCADE
                                            ) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_endurance_test

                    // svcid is unique, so each service id can be registered only once.
                    // APIRUN_SERVICE_TEST and APIRUN_MONITOR reference SERVICE_ID with cascading
                    // delete, so this table must exist before them.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_SERVICE` (
                                                `SERVICE_ID` int(11) NOT NULL AUTO_INCREMENT,
                                                `svcid` varchar(200) NOT NULL,
                                                `svcname` varchar(200) DEFAULT NULL, 
                                                `type` varchar(45) DEFAULT NULL,     
                                                `biztype` varchar(45) DEFAULT NULL,    
                                                `bizdetail` varchar(45) DEFAULT NULL,  
                                                `scnid` varchar(45) DEFAULT NULL,      
                                                `scnname` varchar(200) DEFAULT NULL, 
                                                `team` varchar(45) DEFAULT NULL,     
                                                `developer` varchar(45) DEFAULT NULL,  
                                                `automation` varchar(45) DEFAULT 'N', 
                                                `priority` varchar(45) DEFAULT '중',  
                                                `CREATED_DATE` datetime NOT NULL,      
                                                `UPDATED_DATE` datetime DEFAULT NULL,        
                                                PRIMARY KEY (`SERVICE_ID`),
                                                UNIQUE KEY `svcid_UNIQUE` (`svcid`),  
                                                KEY `idx_svcname` (`svcname`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_service

                    // Each row belongs to one service through SERVICE_ID and is removed with it by
                    // the cascade. REST_BUILDER_ID defaults to 0 and has its own index.
                    // testresultenabled defaults to 1 here, where APIRUN_TEST uses 0.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_SERVICE_TEST` (
                                                         `SERVICE_TEST_ID` int NOT NULL AUTO_INCREMENT,
                                                         `cycle` int NOT NULL DEFAULT '1',
                                                         `SERVICE_ID` int NOT NULL,
                                                         `status` varchar(45) NOT NULL DEFAULT '" + TestStatus.미수행.ToString() + @"',
                                                         `execdate` datetime DEFAULT NULL,
                                                         `tester` varchar(45) DEFAULT NULL,
                                                         `testresult` text, 
                                                         `comment` varchar(2000) DEFAULT NULL,
                                                        `init_yn` varchar(45) DEFAULT 'Y',
                                                        `iteration` int DEFAULT '1',
                                                        `thinktime` int DEFAULT '0',
                                                        `testresultenabled` int DEFAULT '1',
                                                         `REST_BUILDER_ID` int DEFAULT '0',       
                                                         `CREATED_DATE` datetime DEFAULT NULL,  
                                                         `UPDATED_DATE` datetime DEFAULT NULL,
                                                         `jobid` varchar(100) DEFAULT NULL, 
                                                         `buildno` varchar(100) DEFAULT NULL, 
                                                         `history` varchar(5000) DEFAULT NULL, 
                                                         PRIMARY KEY (`SERVICE_TEST_ID`),  
                                                         KEY `fn_service_test_id_idx` (`SERVICE_ID`),
                                                         KEY `idx_rest_builder_id` (`REST_BUILDER_ID`),
                                                          CONSTRAINT `fn_service_test_id`
                                                         FOREIGN KEY (`SERVICE_ID`) REFERENCES `APIRUN_SERVICE` (`SERVICE_ID`) ON DELETE CASCADE ON UPDATE CASCADE
                                                         ) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_service_test

                    // Unlike most tables here, its dates (CREATED_DATE, UPDATED_DATE, execdate and
                    // planneddate) are varchar(45) text, so sorting or comparing them follows
                    // string order. Both status columns, ts_status and status, default to the
                    // TestStatus.미수행 text. SCENARIOFUNDASHBOARDSUMMARY reads ts_status, and
                    // SCENARIOFUN1DASHBOARDSUMMARY reads both.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_SCENARIO_TEST` (
                                                  `SCENARIO_TEST_ID` int NOT NULL AUTO_INCREMENT,
                                                  `type` varchar(45) DEFAULT NULL,
                                                  `biztype` varchar(45) DEFAULT NULL, 
                                                  `bizdetail` varchar(45) DEFAULT NULL,
                                                  `testscenario` varchar(200) NOT NULL, 
                                                  `ts_description` varchar(1000) NOT NULL,
                                                  `scnid` varchar(1000) DEFAULT NULL,  
                                                  `scnname` varchar(1000) DEFAULT NULL, 
                                                  `priority` varchar(45) DEFAULT '중',
                                                  `interfacetype` varchar(45) NOT NULL DEFAULT 'N',
                                                  `devicename` varchar(100) DEFAULT NULL,
                                                  `testtype` varchar(45) NOT NULL DEFAULT 'UT',   
                                                  `testcase` varchar(200) NOT NULL,          
                                                  `description` varchar(1000) NOT NULL,  
                                                  `automation` varchar(45) DEFAULT 'N',
                                                  `testtool` varchar(45) DEFAULT 'MANUAL',
                                                  `tester` varchar(45) DEFAULT NULL,
                                                  `teststep` varchar(3000) NOT NULL, 
                                                  `testdata` varchar(3000) NOT NULL, 
                                                  `expectedresult` varchar(3000) NOT NULL,
                                                  `cycle` varchar(45) DEFAULT '1',
                                                  `planneddate` varchar(45) DEFAULT NULL,
                                                  `ts_status` varchar(45) NOT NULL DEFAULT '" + TestStatus.미수행.ToString() + @"',
                                                  `status` varchar(45) NOT NULL DEFAULT '" + TestStatus.미수행.ToString() + @"',
                                                  `execdate` varchar(45) DEFAULT NULL,
                                                  `testresult` text,                       
                                                  `comment` varchar(1000) DEFAULT NULL,                       
                                                  `history` text DEFAULT NULL,
                                                   `init_yn` varchar(45) DEFAULT 'N',
                                                   `iteration` int DEFAULT '1',
                                                   `thinktime` int DEFAULT '0',
                                                   `testresultenabled` int DEFAULT '1',
                                                   `REST_BUILDER_ID` int DEFAULT '0',     
                                                   `CREATED_DATE` varchar(45) NOT NULL,    
                                                   `UPDATED_DATE` varchar(45) DEFAULT NULL, 
                                                   `jobid` varchar(100) DEFAULT NULL, 
                                                   `buildno` varchar(100) DEFAULT NULL, 
                                                    PRIMARY KEY(`SCENARIO_TEST_ID`), 
                                                     KEY `idx_testcase` (`testcase`)) ENGINE = InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_scenario_test

                    // An attachment points at its owner through one of the id columns, all
                    // defaulting to 0, with no foreign keys. Each index pairs one owner id with
                    // the first 767 characters of FILE_NAME. With a four-byte character set that
                    // prefix is 767 × 4 = 3068 bytes, plus 4 for the int column, giving 3072
                    // bytes, the InnoDB limit for one index key. FILE is a LONGBLOB, so the file
                    // bytes can live in the row.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_ATTACHMENT` (
                                                    `ATTACHMENT_ID` int NOT NULL AUTO_INCREMENT,
                                                     `CREATOR` varchar(45) NOT NULL,
                                                     `FILE_NAME` varchar(1000) NOT NULL,
                                                     `FILE_SIZE` int NOT NULL,
                                                     `FILE` longblob,       
                                                    `TUNING_ID` int NOT NULL DEFAULT '0',    
                                                    `DEFECT_ID` int NOT NULL DEFAULT '0',    
                                                    `SERVICE_ID` int NOT NULL DEFAULT '0',    
                                                    `TEST_ID` int NOT NULL DEFAULT '0',    
                                                    `SCENARIO_TEST_ID` int NOT NULL DEFAULT '0',    
                                                    `SERVICE_TEST_ID` int NOT NULL DEFAULT '0',   
                                                    `SINGLE_SCENARIO_TEST_ID` int NOT NULL DEFAULT '0',
                                                    `COMPOUND_TEST_ID` int NOT NULL DEFAULT '0',
                                                    `SCALABILITY_TEST_ID` int NOT NULL DEFAULT '0',
                                                     `ENDURANCE_TEST_ID` int NOT NULL DEFAULT '0',
                                                     `OPERATIONAL_READINESS_TEST_ID` int NOT NULL DEFAULT '0',
                                                     `CREATED_DATE` datetime NOT NULL,    
                                                     `UPDATED_DATE` datetime DEFAULT NULL,   
                                                      PRIMARY KEY (`ATTACHMENT_ID`),  
                                                
                                                      KEY `service_test_id_idx` (`SERVICE_TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `scenario_test_id_idx` (`SCENARIO_TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `test_id_idx` (`TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `single_scenario_test_id_idx` (`SINGLE_SCENARIO_TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `compound_test_id_idx` (`COMPOUND_TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `scalability_test_id_idx` (`SCALABILITY_TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `endurance_test_id_idx` (`ENDURANCE_TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `operational_readiness_test_id_idx` (`OPERATIONAL_READINESS_TEST_ID`, `FILE_NAME`(767)),
                                                      KEY `tuning_id_idx` (`TUNING_ID`, `FILE_NAME`(767)),
                                                      KEY `defect_id_idx` (`DEFECT_ID`, `FILE_NAME`(767))) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_attachment

                    // status defaults to '등록됨', and the flags tuntype, updatetype and closetype
                    // default to 'N'. The defect views at the end select rows with tuntype 'Y' and
                    // join them to scenario tests by SCENARIO_TEST_ID and to service tests by
                    // SERVICE_TEST_ID. Those two columns, not foreign keys, tie a tuning row to
                    // its test.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_TUNING` (
                                                     `TUNING_ID` int(11) NOT NULL AUTO_INCREMENT,        
                                                     `TUNING_NO` varchar(45) DEFAULT NULL,
                                                     `severity` varchar(45) DEFAULT '중',
                                                     `tuntype` varchar(45) NOT NULL DEFAULT 'N',  
                                                     `deftype` varchar(45) DEFAULT NULL,          
                                                     `testtype` varchar(45) DEFAULT NULL,         
                                                     `reviewer` varchar(45) DEFAULT NULL,         
                                                     `reviewdate` datetime DEFAULT NULL,        
                                                     `description` varchar(2000) DEFAULT NULL,    
                                                     `team` varchar(100) DEFAULT NULL,
                                                     `responsible` varchar(45) DEFAULT NULL,      
                                                     `plannedstartdate` date DEFAULT NULL,
                                                     `plannedenddate` date DEFAULT NULL,
                                                     `updatetype` varchar(45) NOT NULL DEFAULT 'N',  
                                                     `updatedate` datetime DEFAULT NULL,         
                                                     `closetype` varchar(45) NOT NULL DEFAULT 'N',
                                                     `closedate` datetime DEFAULT NULL,          
                                                     `status` varchar(45) NOT NULL DEFAULT '등록됨',
                                                     `detailtype` varchar(200) DEFAULT NULL,      
                                                     `comment` varchar(2000) DEFAULT NULL,        
                                                     `SERVICE_TEST_ID` int(11) NOT NULL DEFAULT '0', 
                                                     `SCENARIO_TEST_ID` int DEFAULT '0',
                                                     `history` varchar(2000) DEFAULT NULL,
                                                     `DEFECT_ANALYSIS` varchar(2000) DEFAULT NULL, 
                                                     `JIRA_KEY` varchar(45) DEFAULT NULL, 
                                                     `CREATED_DATE` datetime NOT NULL,     
                                                     `UPDATED_DATE` datetime DEFAULT NULL,         
                                                     PRIMARY KEY (`TUNING_ID`),  
                                                     KEY `idx_tuntype` (`tuntype`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_tuning

                    // Has fields similar to the tuning table, plus submit fields. It links to
                    // tests through TEST_ID and OPERATIONAL_READINESS_TEST_ID, both defaulting to
                    // 0 and neither declared as a foreign key.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_DEFECT` (
  `DEFECT_ID` int(11) NOT NULL AUTO_INCREMENT,        
  `DEFECT_NO` varchar(45) DEFAULT NULL,
  `severity` varchar(45) DEFAULT '중',
  `tuntype` varchar(45) NOT NULL DEFAULT 'N',  
  `deftype` varchar(45) DEFAULT NULL,          
  `testtype` varchar(45) DEFAULT NULL,         
  `reviewer` varchar(45) DEFAULT NULL,         
  `reviewdate` datetime DEFAULT NULL,        
  `description` varchar(2000) DEFAULT NULL,    
  `team` varchar(100) DEFAULT NULL,
  `tuner` varchar(45) DEFAULT NULL,            
  `submitdate` datetime DEFAULT NULL,        
  `responsible` varchar(45) DEFAULT NULL,      
  `updatedate` datetime DEFAULT NULL,         
  `closetype` varchar(45) NOT NULL DEFAULT 'N',
  `closedate` datetime DEFAULT NULL,          
  `submittype` varchar(45) NOT NULL DEFAULT 'N',  
  `updatetype` varchar(45) NOT NULL DEFAULT 'N',  
  `status` varchar(45) NOT NULL DEFAULT '등록됨',
  `detailtype` varchar(200) DEFAULT NULL,      
  `comment` varchar(2000) DEFAULT NULL,        
  `TEST_ID` int(11) NOT NULL DEFAULT '0',      
  `OPERATIONAL_READINESS_TEST_ID` int(11) NOT NULL DEFAULT '0',      
  `CREATED_DATE` datetime NOT NULL,     
  `UPDATED_DATE` datetime DEFAULT NULL,        
  `history` varchar(2000) DEFAULT NULL, 
  `JIRA_KEY` varchar(45) DEFAULT NULL, 
  PRIMARY KEY (`DEFECT_ID`),                  
  KEY `idx_tuntype` (`tuntype`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync();         //create apirun_defect

                    // PASSWORD is varchar(200), which leaves room for the 60-character BCrypt
                    // hashes stored by the seed rows below. The refresh token expiry is kept as
                    // varchar text, not as a datetime.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS `APIRUN_USER` (           
				`USER_ID` int(11) NOT NULL AUTO_INCREMENT,    
                `TEAM` varchar(45) NOT NULL,
				`FIRST_NAME` varchar(45) NOT NULL,        
                `LAST_NAME` varchar(45) NOT NULL,         
                `PASSWORD` varchar(200) NOT NULL,        
                `EMAIL` varchar(45) NOT NULL,            
                `ACTIVE` varchar(2) NOT NULL DEFAULT 'Y',
                `IP_ADDR` varchar(45) DEFAULT NULL,       
                `USER_GROUP` varchar(45) NOT NULL,            
                `PHONE_NUMBER` varchar(45) DEFAULT NULL,
                `LOGGED_IN` datetime DEFAULT NULL,          
                `CREATED_DATE` datetime NOT NULL, 
                `UPDATED_DATE` datetime DEFAULT NULL,        
                `REFRESHTOKEN` varchar(100) DEFAULT NULL,
                `REFRESHTOKENEXPIRYTIME` varchar(100) DEFAULT NULL, 
                PRIMARY KEY (`USER_ID`),                       
				UNIQUE KEY `id_UNIQUE` (`USER_ID`)           
			) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_user

                    // The hash is computed once and reused for both seed users, so they share the
                    // same initial password: the admin password setting (Base64), or a random one
                    // while that setting is empty. The 2b revision is requested explicitly.
                    string seedPassword = String.IsNullOrEmpty(_uOptions.AdminPasswd) ? Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)) : DecodeMessageFromBase64(_uOptions.AdminPasswd);
                    // HashPassword embeds the salt in its result, a 60-character string beginning
                    // with $2b$11$. The hash can therefore be checked against seedPassword later
                    // without storing the salt separately. A cost of 11 means 2^11 key-expansion
                    // rounds for each hash or check.
                    string password = BCrypt.Net.BCrypt.HashPassword(seedPassword, BCrypt.Net.BCrypt.GenerateSalt(11, 'b'));
                    // The hash is spliced into the SQL text between single quotes. BCrypt output
                    // contains only letters, digits, '.', '/' and '$', so it cannot end the
                    // literal early. TEAM and USER_GROUP get the same text for this account.
                    command.CommandText = "INSERT INTO APIRUN_USER(TEAM, FIRST_NAME, LAST_NAME, PASSWORD, EMAIL, ACTIVE, USER_GROUP,CREATED_DATE) VALUES('관리자', '길동', '홍', '" + password + "', 'admin@mail.example', 'Y', '관리자',now())";
                    await command.ExecuteNonQueryAsync();         //INSERT apirun_user

                    // The second seed account uses the same hash, so both accounts accept the same
                    // initial password. Its EMAIL column holds a plain word rather than a mail
                    // address.
                    command.CommandText = "INSERT INTO APIRUN_USER(TEAM, FIRST_NAME, LAST_NAME, PASSWORD, EMAIL, ACTIVE, USER_GROUP,CREATED_DATE) VALUES('기술지원', '술지원', '기', '" + password + "', 'support', 'Y', '기술지원',now())";
                    await command.ExecuteNonQueryAsync();         //INSERT apirun_user

                    // TestType defaults to '단위부하', and ExecDate is text. The composite index
                    // starts with ExecDate, then TestType, TESTNAME and TRANSACTION_NAME, so it
                    // serves lookups that narrow by run first.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_LOADRUN_RESULT` ( `LOADRUN_RESULT_ID` int NOT NULL AUTO_INCREMENT, `FILE_NAME` varchar(200) NOT NULL, `TRANSACTION_NAME` varchar(200) NOT NULL, `DATE` date NOT NULL, `starttime` datetime NOT NULL, `endtime` datetime NOT NULL, `mininum` float NOT NULL DEFAULT '0', `average` float NOT NULL DEFAULT '0', `maximum` float NOT NULL DEFAULT '0', `stddev` float NOT NULL DEFAULT '0', `passcount` int NOT NULL DEFAULT '0', `failcount` int NOT NULL DEFAULT '0', `errorrate` float NOT NULL DEFAULT '0', `tps` float NOT NULL DEFAULT '0', `objectcount` int NOT NULL DEFAULT '0', `TESTNAME` varchar(45) DEFAULT NULL, `TestType` varchar(45) DEFAULT '단위부하', `ExecDate` varchar(45) DEFAULT NULL, `rampUp` int NOT NULL, `duration` int NOT NULL, PRIMARY KEY(`LOADRUN_RESULT_ID`), UNIQUE KEY `id_UNIQUE` (`LOADRUN_RESULT_ID`), KEY `idx_execDate` (`ExecDate`,`TestType`,`TESTNAME`,`TRANSACTION_NAME`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync();

                    // This project database gets its own APIRUN_PROJECT: a settings table keyed by
                    // PROJECT_ID, with no auto increment and different columns from the catalog
                    // table of the same name in sysmon. Almost every column has a default. In this
                    // normal C# string each \\\\ becomes \\ in the SQL text, which MySQL reads as
                    // one escaped backslash, so the stored default path is C:\testmanager\....
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_PROJECT` (  `PROJECT_ID` int NOT NULL, " +
                                          "`ASIS_TPH` int DEFAULT '36000',  `TARGET_TPH` int DEFAULT '36000',  `ASIS_SUBTOTAL` varchar(100) DEFAULT NULL,  `TARGET_RT` float DEFAULT '3',  " +
                                          "`TARGET_CPU_USAGE` float DEFAULT '70',  `SST_TOTAL_USER` int DEFAULT '1',  `CT_TOTAL_USER` int DEFAULT '1',  `ST_TOTAL_USER` int DEFAULT '1',  " +
                                          "`SST_RATE` int DEFAULT '200',  `ST_RATE` int DEFAULT '200',  `ET_RATE` int DEFAULT '100',  `RAMP_UP` int DEFAULT '60',  `STEP_COUNT` int DEFAULT '60',  `DURATION` int DEFAULT '300',  `DURATION_DELAY_TIME` int DEFAULT '20',  `DURATION_MEASURE_TIME` int DEFAULT '280',  " +
                                          "`ENDURANCE_DURATION` int DEFAULT '360',  `SCRIPT_AUTO_CREATION` tinyint DEFAULT '1',  `RESULT_AUTO_CREATION` tinyint DEFAULT '1',  `TEST_TOOL` varchar(45) DEFAULT 'JM',  " +
                                          "`MONITORING` varchar(45) DEFAULT 'SSH',  `WHATAP_URL` varchar(100) DEFAULT 'https://service.whatap.io',  `WHATAP_TOKEN` varchar(100) DEFAULT NULL,  `WHATAP_PROJECT_CODE` varchar(2000) DEFAULT NULL,  `CONTROLLER_IP_ADDR` varchar(45) DEFAULT '127.0.0.1',  `TEST_TOOL_PATH` varchar(250) DEFAULT 'C:\\\\testmanager\\\\apache-jmeter-5.4.3',  `TEST_TOOL_OS` varchar(45) DEFAULT 'Windows',  `INFLUXDB_URL` varchar(45) DEFAULT 'http://localhost:8086',  `INFLUXDB_TOKEN` varchar(250) DEFAULT 'YOUR_INFLUXDB_TOKEN',  `SMTP_SERVER` varchar(45) DEFAULT 'smtp.gmail.com',  `SMTP_PORT` int DEFAULT '587',  `SMTP_USER_NAME` varchar(45) DEFAULT 'admin@mail.example',  `SMTP_PASSWORD` varchar(45) DEFAULT 'YOUR_SMTP_PASSWORD',  `SMTP_ENABLED` int DEFAULT '0',  `SLACK_URL` varchar(200) DEFAULT 'https://hooks.slack.com/services/YOUR_WEBHOOK_PATH',  `SLACK_ENABLED` int DEFAULT '0',  `SLACK_CHANNEL` varchar(100) DEFAULT '#일반',  " +
                                          "`LINE_ENABLED` int DEFAULT '0',  `LINE_TOKEN` varchar(100) DEFAULT 'YOUR_LINE_TOKEN',  `JIRA_SERVER` varchar(45) DEFAULT NULL,  " +
                                          "`GRAFANA_URL` varchar(100) DEFAULT 'http://localhost:3000',  `JIRA_PORT` int DEFAULT '0',  `JIRA_PROJECT` varchar(45) DEFAULT NULL,  `JIRA_ISSUE_TYPE` varchar(45) DEFAULT 'Bug',  `JIRA_MAPPING` json DEFAULT NULL,  `JIRA_USER_NAME` varchar(45) DEFAULT NULL,  `JIRA_PASSWORD` varchar(45) DEFAULT NULL,  `JIRA_ENABLED` int DEFAULT '0',  `MAIL_SETTING` tinyint DEFAULT '0',  " +
                                          "`FOLDER_PATH` varchar(250) DEFAULT 'C:\\\\testmanager\\\\project\\\\',  `TYPE` varchar(400) DEFAULT 'TYPE1,TYPE2,TYPE3',  `FT_DEFECT_TYPE` varchar(400) DEFAULT '기능,화면표준,화면구성,메시지,데이터,출력,성능,환경,기타',  `PT_DEFECT_TYPE` varchar(400) DEFAULT 'APP,SQL,APPSQL,TMF,SSO,IF',  `TEST_TYPE` varchar(400) DEFAULT '서비스테스트,단위테스트,결합테스트,통합테스트,인수테스트',  `FT_DETAIL_TYPE` varchar(400) DEFAULT '미개발,요건변경,대외오류',  `PT_DETAIL_TYPE` varchar(400) DEFAULT 'DATA_SKEW,IO지연,REORG,TMF,개선불능,락대기,NA',  `DEV_URL` varchar(100) DEFAULT 'http://localhost',  `STG_URL` varchar(100) DEFAULT 'http://localhost',  `PRD_URL` varchar(100) DEFAULT 'http://localhost',  `ATTACHMENT_DBSAVED_ENABLED` int DEFAULT '1',  PRIMARY KEY (`PROJECT_ID`)) ENGINE=InnoDB ";
                    await command.ExecuteNonQueryAsync(); //create apirun_project

                    // Creates the single settings row with PROJECT_ID 1, every other column taking
                    // its default. If the table already existed with that row, this insert fails
                    // on the primary key, and the catch rolls back and rethrows.
                    command.CommandText = @"INSERT INTO APIRUN_PROJECT(PROJECT_ID) VALUES(1)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_project

                    // TEST_ID, SERVICE_ID and SCENARIO_TEST_ID default to -1 and are each indexed
                    // for lookups by owner. The status default is the TestStatus.미수행 text. baseuri
                    // defaults to the four-letter text 'NULL', because the word is quoted, not to
                    // a SQL null.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_REST_BUILDER` ( `REST_BUILDER_ID` int NOT NULL AUTO_INCREMENT,`stepno` int NOT NULL DEFAULT '1',`step` varchar(200) NOT NULL,`apitype` varchar(45) NOT NULL DEFAULT '본처리',`url` varchar(200) NOT NULL,`baseuri` varchar(200) DEFAULT 'NULL',`jsonstring` mediumtext,`binaryfile` varchar(200) DEFAULT NULL,`paramdata` varchar(200) DEFAULT NULL,`variable` varchar(4000) DEFAULT NULL,`verification` varchar(200) DEFAULT NULL,`status` varchar(45) NOT NULL DEFAULT '"+ Util.TestStatus.미수행.ToString() + "',`TEST_ID` int DEFAULT '-1',`SERVICE_ID` int DEFAULT '-1',`SCENARIO_TEST_ID` int DEFAULT '-1',`CREATED_DATE` datetime NOT NULL,    `UPDATED_DATE` datetime DEFAULT NULL,        `VERSION` varchar(45) DEFAULT NULL,   PRIMARY KEY(`REST_BUILDER_ID`), KEY `idx_test_id` (`TEST_ID`), KEY `idx_service_id` (`SERVICE_ID`),  KEY `idx_scenario_test_id` (`SCENARIO_TEST_ID`)) ENGINE = InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_rest_builder

                    // Stored with ROW_FORMAT=COMPRESSED and KEY_BLOCK_SIZE=4, so InnoDB compresses
                    // its pages into 4 KB blocks. Every sample column is NOT NULL, so an import
                    // must supply all of them. The TEST_RESULT views at the end read timeStamp as
                    // text and cut it by character position.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_JMETER_RESULT` (`JMETER_RESULT_ID` int NOT NULL AUTO_INCREMENT,`fileName` varchar(255) NOT NULL," +
                                          "`timeStamp` datetime NOT NULL,`elapsed` int NOT NULL,`label` varchar(255) NOT NULL,`responseCode` varchar(255) NOT NULL,`responseMessage` varchar(255) NOT NULL," +
                                          "`threadName` varchar(255) NOT NULL,`dataType` varchar(255) NOT NULL,`success` varchar(255) NOT NULL,`bytes` int NOT NULL,`grpThreads` int NOT NULL,`allThreads` int NOT NULL,`Latency` int NOT NULL," +
                                          "`TestName` varchar(45) DEFAULT NULL,`ExecDate` varchar(45) DEFAULT NULL,`TestType` varchar(45) DEFAULT '단위부하',`startTime` datetime NOT NULL,`rampUp` int NOT NULL,`duration` int NOT NULL, " +
                                          "PRIMARY KEY (`JMETER_RESULT_ID`), UNIQUE KEY `JMETER_RESULT_ID` (`JMETER_RESULT_ID`), " +
                                          "KEY `idx_execDate` (`ExecDate`,`TestType`,`TestName`,`label`)) " +
                                          " ROW_FORMAT=COMPRESSED KEY_BLOCK_SIZE=4 " +
                                          " ENGINE = InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_jmeter_result

                    // The aggregate columns are decimal(10,3), with up to seven digits before the
                    // point and three after. The keys name jmeter_id in lower case, which MySQL
                    // matches to the JMETER_ID column because column names are not case-sensitive.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS JMETER (" +
                                          "  `JMETER_ID` int NOT NULL AUTO_INCREMENT,  " +
                                          "  `tStamp` timestamp NOT NULL,  " +
                                          "  `application` varchar(30) DEFAULT NULL,  " +
                                          "  `avg` decimal(10,3) DEFAULT NULL,  " +
                                          "  `count` int DEFAULT NULL,  " +
                                          "  `countError` int DEFAULT NULL,  " +
                                          "  `endedT` int DEFAULT NULL,  " +
                                          "  `hit` int DEFAULT NULL,  " +
                                          "  `max` decimal(10,3) DEFAULT NULL,  " +
                                          "  `maxAT` decimal(10,3) DEFAULT NULL,  " +
                                          "  `meanAT` decimal(10,3) DEFAULT NULL,  " +
                                          "  `min` decimal(10,3) DEFAULT NULL,  " +
                                          "  `minAT` decimal(10,3) DEFAULT NULL,  " +
                                          "  `pct90` decimal(10,3) DEFAULT NULL,  " +
                                          "  `pct95` decimal(10,3) DEFAULT NULL,  " +
                                          "  `pct99` decimal(10,3) DEFAULT NULL,  " +
                                          "  `startedT` int DEFAULT NULL,  `status` varchar(5) DEFAULT NULL,  " +
                                          "  `transaction` varchar(256) DEFAULT NULL,  " +
                                          "  `responsecode` varchar(256) DEFAULT NULL,  " +
                                          "  `responsemessage` varchar(512) DEFAULT NULL,  " +
                                          "  PRIMARY KEY (`jmeter_id`)," +
                                          "  UNIQUE KEY `id_UNIQUE` (`jmeter_id`)" +
                                          ") ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create jmeter

                    // text is limited to 40 characters and title to 20. Longer values are rejected
                    // or cut off, depending on the server's SQL mode.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS EVENTS (" +
                                          "  `EVENTS_ID` int NOT NULL AUTO_INCREMENT,  " +
                                          "  `time` timestamp NOT NULL,  " +
                                          "  `application` varchar(30) DEFAULT NULL,  " +
                                          "  `text` varchar(40) DEFAULT NULL,  " +
                                          "  `title` varchar(20) DEFAULT NULL,  " +
                                          "  PRIMARY KEY(`events_id`)," +
                                          "  UNIQUE KEY `id_UNIQUE` (`events_id`)" +
                                          ") ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create events

                    // PORT is text defaulting to '22'. CPU_USAGE and MEMORY_USAGE are integers
                    // defaulting to 0, and START_TIME and END_TIME are text. Unlike APIRUN_HOST,
                    // IP_ADDR is not unique here.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_AGENT` ( `AGENT_ID` int NOT NULL AUTO_INCREMENT, `HOSTNAME` varchar(45) NOT NULL, `IP_ADDR` varchar(45) NOT NULL, `PORT` varchar(45) NOT NULL DEFAULT '22', `USERNAME` varchar(45) NOT NULL, `PASSWORD` varchar(200) NOT NULL, `OS` varchar(45) DEFAULT NULL, `CPU_NUM` varchar(45) DEFAULT NULL, `MEMORY_SIZE` varchar(45) DEFAULT NULL, `STATUS` varchar(45) DEFAULT NULL, `CPU_USAGE` int DEFAULT 0, `MEMORY_USAGE` int DEFAULT 0, `CREATED_DATE` datetime NOT NULL, `UPDATED_DATE` datetime DEFAULT NULL, `PROJECT_NAME` varchar(45) DEFAULT NULL, `TESTER` varchar(45) DEFAULT NULL, `START_TIME` varchar(45) DEFAULT NULL, `END_TIME` varchar(45) DEFAULT NULL, `KEYFILE` varchar(200) DEFAULT NULL, PRIMARY KEY (`AGENT_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_agent

                    // Each row belongs to a service through SERVICE_ID with cascading delete, and
                    // also repeats SVCID as text. The composite index leads with EXEC_DATE, so it
                    // serves lookups by date first.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_MONITOR` (  `MONITOR_ID` int NOT NULL AUTO_INCREMENT," +
                        "  `SERVICE_ID` int NOT NULL,  `SVCID` varchar(200) NOT NULL,  `EXEC_DATE` date DEFAULT NULL,  `RESPONSE_TIME` float DEFAULT '0',  `AVAILABILITY` float DEFAULT '0'," +
                        "  `APDEX` float DEFAULT '0',  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` datetime DEFAULT NULL,  PRIMARY KEY (`MONITOR_ID`)," +
                        "  UNIQUE KEY `MONITOR_ID_UNIQUE` (`MONITOR_ID`),  KEY `idx_service_id` (`EXEC_DATE`,`SERVICE_ID`,`SVCID`)," +
                        "  CONSTRAINT `fn_service_id` FOREIGN KEY(`SERVICE_ID`) REFERENCES `APIRUN_SERVICE` (`SERVICE_ID`) ON DELETE CASCADE ON UPDATE CASCADE) ENGINE=InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_monitor

                    // Holds counts per EXEC_DATE, TYPE, TEST_TYPE and CYCLE.
                    // TUNING_HISTORY_SUMMARY sums these over the last ten days.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_TUNING_SUMMARY` (
                                                   `TUNING_SUMMARY_ID` int NOT NULL AUTO_INCREMENT,
                                                  `EXEC_DATE` date DEFAULT NULL,
                                                  `TYPE` varchar(45) NOT NULL,
                                                  `TEST_TYPE` varchar(45) NOT NULL,
                                                  `CYCLE` int NOT NULL,
                                                  `TOTAL` int DEFAULT '0',
                                                  `NEW` int DEFAULT '0',
                                                  `OPEN` int DEFAULT '0',
                                                  `REOPEN` int DEFAULT '0',
                                                  `IN_PROGRESS` int DEFAULT '0',
                                                  `FIXED` int DEFAULT '0',
                                                  `CLOSED` int DEFAULT '0',
                                                  `FIXED_RATE` float DEFAULT '0',
                                                  `CLOSED_RATE` float DEFAULT '0',
                                                  `CREATED_DATE` datetime NOT NULL,
                                                  `UPDATED_DATE` datetime DEFAULT NULL,
                                                  PRIMARY KEY (`TUNING_SUMMARY_ID`),
                                                    UNIQUE KEY `tuning_summary_id_UNIQUE` (`TUNING_SUMMARY_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_tuning_summary

                    // Has the same shape as the tuning summary plus UNDER_GUIDE, which
                    // DEFECT_HISTORY_SUMMARY adds into its sums. No AUTO_INCREMENT start is given,
                    // so the server default applies.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_DEFECT_SUMMARY` (
                                                `DEFECT_SUMMARY_ID` int NOT NULL AUTO_INCREMENT,
                                                  `EXEC_DATE` date DEFAULT NULL,
                                                  `TYPE` varchar(45) NOT NULL,
                                                  `TEST_TYPE` varchar(45) NOT NULL,
                                                  `CYCLE` int NOT NULL,
                                                  `TOTAL` int DEFAULT '0',
                                                  `NEW` int DEFAULT '0',
                                                  `OPEN` int DEFAULT '0',
                                                  `REOPEN` int DEFAULT '0',
                                                  `UNDER_GUIDE` int DEFAULT '0',
                                                  `IN_PROGRESS` int DEFAULT '0',
                                                  `FIXED` int DEFAULT '0',
                                                  `CLOSED` int DEFAULT '0',
                                                  `FIXED_RATE` float DEFAULT '0',
                                                  `CLOSED_RATE` float DEFAULT '0',
                                                  `CREATED_DATE` datetime NOT NULL,
                                                  `UPDATED_DATE` datetime DEFAULT NULL,
                                                  PRIMARY KEY (`DEFECT_SUMMARY_ID`),
                                                   UNIQUE KEY `defect_summary_id_UNIQUE` (`DEFECT_SUMMARY_ID`)) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create apirun_defect_summary

                    // Holds counts per date, type, test type and cycle for the NORUN, EXCLUDE,
                    // PASS, FAIL and EXECUTED outcomes, with the two rates stored as floats. CYCLE
                    // is required.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_SCENARIO_TEST_SUMMARY` (
                                                 `SCENARIO_TEST_SUMMARY_ID` int NOT NULL AUTO_INCREMENT,
                                                  `EXEC_DATE` date DEFAULT NULL,
                                                  `TYPE` varchar(45) NOT NULL,
                                                  `TEST_TYPE` varchar(45) NOT NULL,
                                                  `CYCLE` int NOT NULL,
                                                  `TOTAL` int DEFAULT '0',
                                                  `NORUN` int DEFAULT '0',
                                                  `EXCLUDE` int DEFAULT '0',
                                                  `PASS` int DEFAULT '0',
                                                  `FAIL` int DEFAULT '0',
                                                  `EXECUTED` int DEFAULT '0',
                                                  `EXECUTED_RATE` float DEFAULT '0',
                                                  `PASS_RATE` float DEFAULT '0',
                                                  `CREATED_DATE` datetime NOT NULL,
                                                  `UPDATED_DATE` datetime DEFAULT NULL,
                                                  PRIMARY KEY (`SCENARIO_TEST_SUMMARY_ID`),
                                                   UNIQUE KEY `scenario_test_summary_id_UNIQUE` (`SCENARIO_TEST_SUMMARY_ID`)) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create apirun_scenario_test_summary

                    // Unlike the scenario summary, it has no TEST_TYPE or CYCLE columns, so its
                    // rows are told apart only by EXEC_DATE and TYPE.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_SERVICE_TEST_SUMMARY` (
                                              `SERVICE_TEST_SUMMARY_ID` int NOT NULL AUTO_INCREMENT,
                                             `EXEC_DATE` date DEFAULT NULL,
                                             `TYPE` varchar(45) NOT NULL,
                                               `TOTAL` int DEFAULT '0',
                                                `NORUN` int DEFAULT '0',
                                                `EXCLUDE` int DEFAULT '0',
                                                `PASS` int DEFAULT '0',
                                                `FAIL` int DEFAULT '0',
                                                `EXECUTED` int DEFAULT '0',
                                                `EXECUTED_RATE` float DEFAULT '0',
                                                `PASS_RATE` float DEFAULT '0',
                                                `CREATED_DATE` datetime NOT NULL,
                                                `UPDATED_DATE` datetime DEFAULT NULL,
                                                 PRIMARY KEY (`SERVICE_TEST_SUMMARY_ID`),
                                                  UNIQUE KEY `service_test_summary_id_UNIQUE` (`SERVICE_TEST_SUMMARY_ID`)) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create apirun_service_test_summary

                    // CREATED_DATE is text here. The sender and recipient are varchar(45) values
                    // with no foreign key to APIRUN_USER.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS  `APIRUN_CHAT_MESSAGE` (" +
                        "`CHAT_MESSAGE_ID` int NOT NULL AUTO_INCREMENT," +
                        "`FROM_USERID` varchar(45) NOT NULL," +
                        "`TO_USERID` varchar(45) NOT NULL," +
                        "`MESSAGE` varchar(1000) NOT NULL," +
                        "`CREATED_DATE` varchar(45) NOT NULL, PRIMARY KEY (`CHAT_MESSAGE_ID`), UNIQUE KEY `CHAT_MESSAGE_ID_UNIQUE` (`CHAT_MESSAGE_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_chat_message

                    // Rows of one replay share RUN_ID, which is required and indexed. postdata is
                    // LONGTEXT, and response and testresult are MEDIUMTEXT, so large bodies fit.
                    // baseuri again defaults to the text 'NULL'.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_MESSAGE_REPLAY` ( 
                                                 `MESSAGE_REPLAY_ID` int NOT NULL AUTO_INCREMENT,
                                                  `IP_ADDR` varchar(200) DEFAULT NULL,
                                                  `EXEC_DATE` datetime NOT NULL,
                                                  `stepno` int NOT NULL DEFAULT '1',
                                                  `step` varchar(45) NOT NULL,
                                                  `apitype` varchar(45) NOT NULL DEFAULT '본처리',
                                                  `url` varchar(200) NOT NULL,
                                                  `baseuri` varchar(200) DEFAULT 'NULL',
                                                  `requestheader` varchar(4000) DEFAULT NULL,
                                                  `queryparam` varchar(1000) DEFAULT NULL,
                                                  `postdata` longtext,
                                                  `binaryfile` varchar(200) DEFAULT NULL,
                                                  `method` varchar(45) NOT NULL,
                                                  `paramdata` varchar(4000) DEFAULT NULL,
                                                  `variable` varchar(4000) DEFAULT NULL,
                                                  `verification` varchar(200) DEFAULT NULL,
                                                  `status` varchar(45) NOT NULL DEFAULT '미수행',
                                                  `response` mediumtext,
                                                  `testresult` mediumtext,
                                                  `avgtime` int DEFAULT '0',
                                                  `RUN_ID` varchar(45) NOT NULL,
                                                  `CREATED_DATE` datetime NOT NULL,
                                                  `UPDATED_DATE` datetime DEFAULT NULL,
                                                  PRIMARY KEY (`MESSAGE_REPLAY_ID`),
                                                  UNIQUE KEY `id_UNIQUE` (`MESSAGE_REPLAY_ID`),
                                                  KEY `idx_RUN_ID` (`RUN_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_message_replay

                    // NOTIFICATION is tinyint(1) and defaults to 0. APIRUN_PERF_DATA has a
                    // FAVORITE_ID column defaulting to 0, but no foreign key ties it to this
                    // table.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_FAVORITE` (  
                                                 `FAVORITE_ID` int NOT NULL AUTO_INCREMENT,
                                                  `TESTER` varchar(45) NOT NULL,
                                                  `NAME` varchar(45) NOT NULL,
                                                  `REFERENCE` varchar(45) NOT NULL,
                                                  `ITEM` varchar(1000) DEFAULT NULL,
                                                  `NOTIFICATION` tinyint(1) NOT NULL DEFAULT '0',
                                                  `CREATED_DATE` datetime NOT NULL,
                                                  `UPDATED_DATE` datetime DEFAULT NULL,
                                                  PRIMARY KEY (`FAVORITE_ID`),
                                                  UNIQUE KEY `FAVORITE_ID_UNIQUE` (`FAVORITE_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_favorite

                    // IP_ADDR is unique, so each address can be registered only once.
                    // APIRUN_HOST_USAGE and APIRUN_HOST_USAGE_DETAIL reference HOST_ID with
                    // cascading delete, so this table must be created before them.
                    command.CommandText = "CREATE TABLE `APIRUN_HOST` ( `HOST_ID` int NOT NULL AUTO_INCREMENT, `HOSTNAME` varchar(45) NOT NULL, `IP_ADDR` varchar(45) NOT NULL, `PORT` varchar(45) NOT NULL DEFAULT '22', `USERNAME` varchar(45) NOT NULL, `PASSWORD` varchar(200) NOT NULL, `DB_USERNAME` varchar(45) DEFAULT NULL, `DB_PASSWORD` varchar(200) DEFAULT NULL, `OS_VERSION` varchar(45) NOT NULL, `CPU_NUM` varchar(45) NOT NULL, `MEMORY_SIZE` varchar(45) NOT NULL, `DISK_INFO` varchar(100) NOT NULL, `NETWORK_INFO` varchar(100) NOT NULL, `SERVICE_PORT` varchar(100) DEFAULT NULL, `SERVICE_LIST` varchar(100) DEFAULT NULL, `SYSCTL_INFO` mediumtext NOT NULL, `ACTIVE` varchar(1) DEFAULT 'Y', `KEYFILE` varchar(200) DEFAULT NULL, `CREATED_DATE` datetime NOT NULL, `UPDATED_DATE` datetime DEFAULT NULL,  PRIMARY KEY (`HOST_ID`),  UNIQUE KEY `IP_ADDR_UNIQUE` (`IP_ADDR`),  UNIQUE KEY `HOST_ID_UNIQUE` (`HOST_ID`),  KEY `idx_hostname` (`HOSTNAME`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_host

                    // Also stored compressed in 4 KB blocks. Each sample belongs to a host by
                    // HOST_ID and is deleted with the host row. EXEC_DATE has its own index for
                    // reads by time range.
                    command.CommandText = "CREATE TABLE `APIRUN_HOST_USAGE` ( `HOST_USAGE_ID` int NOT NULL AUTO_INCREMENT, `HOST_ID` int NOT NULL, `CPU_USAGE` varchar(45) NOT NULL , `LOAD_AVERAGE` varchar(45) NOT NULL, `MEMORY_USAGE` varchar(45) NOT NULL , `CPU_DETAIL` varchar(2000) NOT NULL, `DISK_USAGE` varchar(200) NOT NULL , `DISK_FREE` varchar(2000) NOT NULL , `NETWORK_USAGE` varchar(200) NOT NULL , `PING_TIME` varchar(45) NOT NULL, `SERVICE_PORT_STATUS` varchar(200) NOT NULL, `SERVICE_LIST_STATUS` mediumtext NOT NULL, `EXEC_DATE` datetime NOT NULL, `APACHE_STATUS` varchar(200) DEFAULT NULL, `NGINX_STATUS` varchar(200) DEFAULT NULL,  `MYSQL_STATUS` varchar(200) DEFAULT NULL, `PGSQL_STATUS` varchar(200) DEFAULT NULL, `TIBERO_STATUS` varchar(200) DEFAULT NULL, `ORACLE_STATUS` varchar(200) DEFAULT NULL,  PRIMARY KEY (`HOST_USAGE_ID`),  UNIQUE KEY `HOST_USAGE_ID_UNIQUE` (`HOST_USAGE_ID`),  KEY `FN_HOST_ID_IDX` (`HOST_ID`),  KEY `IDX_EXECDATE` (`EXEC_DATE`),  CONSTRAINT `fn_host_id` FOREIGN KEY (`HOST_ID`) REFERENCES `APIRUN_HOST` (`HOST_ID`) ON DELETE CASCADE ON UPDATE CASCADE)  ROW_FORMAT=COMPRESSED KEY_BLOCK_SIZE=4 ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_host_usage

                    // Its constraint is named fn_host_id1 because the usage table already took
                    // fn_host_id, and constraint names must be unique within a database.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_HOST_USAGE_DETAIL` ( 
                                            `HOST_USAGE_DETAIL_ID` int NOT NULL AUTO_INCREMENT, 
                                          `HOST_ID` int NOT NULL, 
                                          `CPU_DETAIL` varchar(2000) NOT NULL,  
                                          `DISK_FREE` varchar(2000) NOT NULL,
                                          `ACTIVE_SESSION_DETAIL` mediumtext NOT NULL, 
                                          PRIMARY KEY (`HOST_USAGE_DETAIL_ID`), 
                                          UNIQUE KEY `HOST_USAGE_DETAIL_ID_UNIQUE` (`HOST_USAGE_DETAIL_ID`),  
                                          KEY `fn_host_id1` (`HOST_ID`),  CONSTRAINT `fn_host_id1` FOREIGN KEY (`HOST_ID`) 
                                          REFERENCES `APIRUN_HOST` (`HOST_ID`) ON DELETE CASCADE ON UPDATE CASCADE ) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_host_usage_detail

                    // Keyed only by its own id. A host is named here by IP_ADDR text rather than
                    // by a foreign key, so deleting a host row does not remove its settings.
                    command.CommandText = @"CREATE TABLE `APIRUN_HOST_SETTING` ( 
                                              `HOST_SETTING_ID` int NOT NULL AUTO_INCREMENT, 
                                              `IP_ADDR` varchar(45) NOT NULL, 
                                              `TYPE` varchar(45) NOT NULL,
                                              `PARAMETER` varchar(200) NOT NULL,  
                                              `VALUE` varchar(100) NOT NULL,  PRIMARY KEY (`HOST_SETTING_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_host_setting

                    // NAME is indexed but not unique, so the same node name may appear in several
                    // rows.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_K8S_NODE` (  `K8S_NODE_ID` int NOT NULL AUTO_INCREMENT,  " +
                        "`NAME` varchar(45) NOT NULL,  `ROLE` varchar(45) NOT NULL,  `STATUS` varchar(45) NOT NULL,  `OS_VERSION` varchar(45) NOT NULL,  " +
                        "`CPU_CAPACITY` varchar(45) NOT NULL,  `MEMORY_CAPACITY` varchar(45) NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` " +
                        "datetime DEFAULT NULL,  PRIMARY KEY (`K8S_NODE_ID`),  UNIQUE KEY `K8S_NODE_ID_UNIQUE` (`K8S_NODE_ID`),  KEY `idx_name` " +
                        "(`NAME`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_k8s_node

                    // CPU and memory requests and limits are varchar columns rather than numbers.
                    // NAME is indexed but not unique.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_K8S_POD` (  `K8S_POD_ID` int NOT NULL AUTO_INCREMENT,  `NAMESPACE` varchar(45) NOT NULL,  `NODE` " +
                        "varchar(45) NOT NULL,  `NAME` varchar(45) NOT NULL,  `IMAGE` varchar(45) NOT NULL,  `STATUS` varchar(45) NOT NULL,  `CPU_REQUEST` varchar(45) NOT NULL,  `CPU_LIMIT` " +
                        "varchar(45) NOT NULL,  `MEMORY_REQUEST` varchar(45) NOT NULL,  `MEMORY_LIMIT` varchar(45) NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` datetime DEFAULT " +
                        "NULL,  PRIMARY KEY (`K8S_POD_ID`),  UNIQUE KEY `K8S_POD_ID_UNIQUE` (`K8S_POD_ID`) ,  KEY `idx_name` (`NAME`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_k8s_pod

                    // Each sample carries EXEC_DATE as well as the created and updated dates. The
                    // usage values are varchar text.
                    command.CommandText = "CREATE TABLE `APIRUN_K8S_TOP_NODE` (  `K8S_TOP_NODE_ID` int NOT NULL AUTO_INCREMENT,  `NAME` varchar(45) NOT NULL,  `CPU_CORE` varchar(45) NOT NULL,  `CPU_USAGE` " +
                        "varchar(45) NOT NULL,  `MEMORY_BYTES` varchar(45) NOT NULL,  `MEMORY_USAGE` varchar(45) NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` datetime DEFAULT NULL,  `EXEC_DATE` datetime NOT NULL,  PRIMARY KEY (`K8S_TOP_NODE_ID`),  UNIQUE KEY `K8S_TOP_NODE_ID_UNIQUE` (`K8S_TOP_NODE_ID`),  KEY `idx_name` (`NAME`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_k8s_top_node

                    // Has the same layout as the node sample table, with only name, CPU and memory
                    // usage per pod.
                    command.CommandText = "CREATE TABLE `APIRUN_K8S_TOP_POD` (  `K8S_TOP_POD_ID` int NOT NULL AUTO_INCREMENT,  `NAME` varchar(45) NOT NULL,  `CPU_USAGE` varchar(45) NOT NULL,  `MEMORY_USAGE` varchar(45) NOT NULL,  `EXEC_DATE` datetime NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` datetime DEFAULT NULL,  PRIMARY KEY (`K8S_TOP_POD_ID`),  UNIQUE KEY `K8S_TOP_POD_ID_UNIQUE` (`K8S_TOP_POD_ID`),  KEY `idx_name` (`NAME`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_k8s_top_pod

                    // ALERT_WARNING and ALERT_CRITICAL are varchar(45), so a threshold can be a
                    // number, a decimal such as 1.1, or a word such as 'AUTO'. Numbers inserted
                    // below are stored as their text, and readers must convert them back.
                    command.CommandText = @"CREATE TABLE `APIRUN_ALERT_SETTING` (
                                          `ALERT_SETTING_ID` int NOT NULL AUTO_INCREMENT,
                                          `ALERT_TYPE` varchar(45) DEFAULT 'HOST',
                                          `ALERT_NAME` varchar(100) DEFAULT NULL,
                                          `ALERT_ENABLED` varchar(2) DEFAULT 'Y',
                                          `ALERT_WARNING` varchar(45) DEFAULT '0',
                                          `ALERT_CRITICAL` varchar(45) DEFAULT '0',
                                          `ALERT_DURATION` int DEFAULT '0',
                                          `ALERT_HOSTLIST` varchar(1000) DEFAULT NULL,
                                          PRIMARY KEY (`ALERT_SETTING_ID`),
                                          UNIQUE KEY `ALERT_ID_UNIQUE` (`ALERT_SETTING_ID`)) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create apirun_alert_setting

                    // The column order in these inserts is type, name, duration, enabled, warning,
                    // critical. So 'HOST', 'CPU_USAGE', 1, 0, 70, 90 stores duration 1,
                    // ALERT_ENABLED '0' instead of the 'Y' default, warning '70' and critical
                    // '90'. Every seeded row passes 0 for ALERT_ENABLED.
                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('HOST', 'CPU_USAGE', 1, 0, 70, 90)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting 

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('HOST', 'RUNQUEUE_LENGTH', 1, 0, 10, 20)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting 
                      
                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('HOST', 'MEMORY_USAGE', 1, 0, 70, 90)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('HOST', 'DISK_USAGE', 5, 0, 90, 95)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('HOST', 'DISK_FREE', 5, 0, 90, 95)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('HOST', 'NETWORK_USAGE', 5, 0, 150000, 200000)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    // The view thresholds are read from this row later: warning '1' and critical
                    // '4'. int.Parse turns them into 1 and 4 before the two performance dashboard
                    // views are built.
                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('API', 'RESPONSE_TIME', 1, 0, 1, 4)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    // In most KERNEL rows the warning and critical values are the same number.
                    // NET.IPV4.TCP_RMEM and NET.IPV4.TCP_WMEM store the differing pair 4096 and
                    // 8388608.
                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'FS.FILE-MAX', 1, 0, 65536, 65536)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'MAX_USER_PROCESSES_SOFT', 1, 0, 65535, 65535)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'MAX_USER_PROCESSES_HARD', 1, 0, 65535, 65535)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'MAX_USER_PROCESSES_SOFT', 1, 0, 65535, 65535)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_MAX_SYN_BACKLOG', 1, 0, 8192, 8192)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_RMEM', 1, 0, 4096, 8388608)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_WMEM', 1, 0, 4096, 8388608)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_KEEPALIVE_TIME', 1, 0, 1200, 1200)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_KEEPALIVE_INTVL', 1, 0, 10, 10)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_KEEPALIVE_PROBES', 1, 0, 2, 2)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_FIN_TIMEOUT', 1, 0, 15, 15)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.IP_LOCAL_PORT_RANGE', 1, 0, 16384, 65535)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_RFC1337', 1, 0, 1, 1)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.CORE.SOMAXCONN', 1, 0, 8192, 8192)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_TIMESTAMPS', 1, 0, 1, 1)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_TW_REUSE', 1, 0, 1, 1)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.IPV4.TCP_MAX_TW_BUCKETS', 1, 0, 262144, 262144)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'VM.SWAPPINESS', 1, 0, 10, 10)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.NETFILTER.NF_CONNTRACK_TCP_TIMEOUT_TIME_WAIT', 1, 0, 10, 10)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.NETFILTER.NF_CONNTRACK_TCP_TIMEOUT_FIN_WAIT', 1, 0, 10, 10)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES('KERNEL', 'NET.NETFILTER.NF_CONNTRACK_TCP_TIMEOUT_CLOSE_WAIT', 1, 0, 10, 10)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    // The ALERT_TYPE text groups the seeded rows. HOST, API, KERNEL, APACHE and
                    // NGINX are the values written in this method.
                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'SERVERLIMIT', 1, 0, 16, 123)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'STARTSERVERS', 1, 0, 3, 3)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'MINSPARETHREADS', 1, 0, 75, 75)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'MAXSPARETHREADS', 1, 0, 250, 250)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'MAXREQUESTWORKERS', 1, 0, 400, 3057)";
                    command.ExecuteNonQuery(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'THREADSPERCHILD', 1, 0, 25, 25)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'MINSPARESERVERS', 1, 0, 5, 5)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'MAXSPARESERVERS', 1, 0, 10, 10)";
                    command.ExecuteNonQuery(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('APACHE', 'MAXCONNECTIONSPERCHILD', 1, 0, 2000, 2000)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    // 'AUTO' is quoted because the threshold columns are text. Code that converts
                    // every threshold to a number must handle this row.
                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'WORKER_PROCESSES', 1, 0, 'AUTO', 'AUTO')";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'WORKER_CONNECTIONS', 1, 0, 512, 1024)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'KEEPALIVE_REQUESTS', 1, 0, 100, 200)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'KEEPALIVE_TIMEOUT', 1, 0, 100, 100)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    // 1.1 is written unquoted and stored as the text '1.1'. int.Parse rejects that
                    // text, so only decimal parsing can read it back.
                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'PROXY_HTTP_VERSION', 1, 0, 1.1, 1.1)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'PROXY_SET_HEADER', 1, 0, 0, 0)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'KEEPALIVE', 1, 0, 1024, 1024)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    command.CommandText = "INSERT INTO APIRUN_ALERT_SETTING(`ALERT_TYPE`,`ALERT_NAME`,`ALERT_DURATION`,`ALERT_ENABLED`,`ALERT_WARNING`,`ALERT_CRITICAL`) VALUES ('NGINX', 'WORKER_RLIMIT_NOFILE', 1, 0, 10000, 10000)";
                    await command.ExecuteNonQueryAsync(); //insert apirun_alert_setting

                    // Besides creating the table, this statement commits the alert setting inserts
                    // above, as every non-temporary CREATE TABLE does in MySQL. The separate
                    // connection that later reads the RESPONSE_TIME row can see those inserts only
                    // because they are committed.
                    command.CommandText = "CREATE TABLE `APIRUN_ALERT` (  `ALERT_ID` int NOT NULL AUTO_INCREMENT,  `USERNAME` varchar(45) NOT NULL,  `LEVEL` varchar(45) NOT NULL,  `ENTITY_TYPE` varchar(100) NOT NULL,  `ENTITY_KEY` varchar(45) NOT NULL,  `DESCRIPTION` varchar(200) NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `READTYPE` varchar(2) NOT NULL,  PRIMARY KEY (`ALERT_ID`),  UNIQUE KEY `ALERT_ID_UNIQUE` (`ALERT_ID`),  KEY `idx_entity_type` (`CREATED_DATE`,`ENTITY_TYPE`,`LEVEL`,`USERNAME`) ) ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync(); //create apirun_alert

                    // The executable comment around INVISIBLE makes servers that understand it
                    // create idx_name as an invisible index, which the optimizer ignores by
                    // default.
                    command.CommandText = "CREATE TABLE `APIRUN_DOCKER_CONTAINER` (  `DOCKER_CONTAINER_ID` int NOT NULL AUTO_INCREMENT,  `HOSTNAME` varchar(45) NOT NULL,  `CONTAINER_ID` varchar(45) NOT NULL,  `NAME` varchar(45) NOT NULL,  `CPU_LIMIT` varchar(45) NOT NULL,  `CPU_USAGE` varchar(45) NOT NULL,  `MEMORY_LIMIT` varchar(45) NOT NULL,  `MEMORY_USAGE` varchar(45) NOT NULL,  `EXEC_DATE` datetime NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` datetime DEFAULT NULL,  PRIMARY KEY (`DOCKER_CONTAINER_ID`),  UNIQUE KEY `DOCKER_CONTAINER_ID` (`DOCKER_CONTAINER_ID`),  KEY `idx_name` (`NAME`) /*!80000 INVISIBLE */) ENGINE=InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_docker_container

                    // Holds a label's totals, pass and fail counts, timings and TPS, together with
                    // the run's name, file and ExecDate. Only the id is unique. TestType defaults
                    // to '단위부하', as in the raw result table.
                    command.CommandText = "CREATE TABLE `APIRUN_JMETER_RESULT_SUMMARY` (  `JMETER_RESULT_SUMMARY_ID` int NOT NULL AUTO_INCREMENT,  `TestName` varchar(45) NOT NULL,  `FileName` varchar(200) NOT NULL,  `ExecDate` varchar(45) NOT NULL,  `label` varchar(255) NOT NULL,  `TestType` varchar(45) NOT NULL DEFAULT '단위부하',  `STARTTIME` datetime NOT NULL,  `RAMPUP` int NOT NULL,  `DURATION` int NOT NULL,  `TOTAL` int NOT NULL,  `PASS` int NOT NULL,  `FAIL` int NOT NULL,  `AVGTIME` float NOT NULL,  `MINTIME` float NOT NULL,  `MAXTIME` float NOT NULL,  `TPS` float NOT NULL,  `USER` int NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` datetime DEFAULT NULL,  PRIMARY KEY (`JMETER_RESULT_SUMMARY_ID`),  UNIQUE KEY `JMETER_RESULT_SUMMARY_ID_UNIQUE` (`JMETER_RESULT_SUMMARY_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_jmeter_result_summary

                    // Follows the scenario test layout, with host fields added and a command
                    // column where the scenario table has testdata. Its dates are also text.
                    // priority defaults to 'CP', where the scenario table uses '중'.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS  `APIRUN_OPERATIONAL_READINESS_TEST` (  `OPERATIONAL_READINESS_TEST_ID` int NOT NULL AUTO_INCREMENT,
                                        `type` varchar(45) DEFAULT NULL,
                                        `hostname` varchar(45) DEFAULT NULL,
                                        `hosttype` varchar(45) DEFAULT NULL,
                                        `testscenario` varchar(200) NOT NULL,  
                                        `ts_description` varchar(1000) NOT NULL,
                                        `scnid` varchar(1000) DEFAULT NULL,
                                        `scnname` varchar(1000) DEFAULT NULL,   
                                        `priority` varchar(45) DEFAULT 'CP',
                                        `testtype` varchar(45) NOT NULL DEFAULT 'UT',   
                                        `testcase` varchar(200) NOT NULL,          
                                        `description` varchar(1000) NOT NULL,      
                                        `tester` varchar(45) DEFAULT NULL,
                                        `teststep` varchar(3000) NOT NULL, 
                                        `command` varchar(3000) NOT NULL, 
                                        `expectedresult` varchar(3000) NOT NULL,
                                        `cycle` varchar(45) DEFAULT '1',
                                        `planneddate` varchar(45) DEFAULT NULL,
                                        `ts_status` varchar(45) NOT NULL DEFAULT '미수행', 
                                        `status` varchar(45) NOT NULL DEFAULT '미수행', 
                                        `execdate` varchar(45) DEFAULT NULL,
                                        `testresult` text,                         
                                        `comment` varchar(1000) DEFAULT NULL,      
                                        `history` text,                         
                                        `CREATED_DATE` varchar(45) NOT NULL,     
                                        `UPDATED_DATE` varchar(45) DEFAULT NULL,        
                                        PRIMARY KEY (`OPERATIONAL_READINESS_TEST_ID`),  
                                        UNIQUE KEY `id_UNIQUE` (`OPERATIONAL_READINESS_TEST_ID`),    
                                        KEY `idx_testcase` (`testcase`)) ENGINE=InnoDB AUTO_INCREMENT=1";
                    await command.ExecuteNonQueryAsync(); //create apirun_operational_readness_test

                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_DOCKER_CONTAINER` (  `DOCKER_CONTAINER_ID` int NOT NULL AUTO_INCREMENT,  `HOSTNAME` varchar(45) NOT NULL,  `CONTAINER_ID` varchar(45) NOT NULL,  `NAME` varchar(45) NOT NULL,  `CPU_LIMIT` varchar(45) NOT NULL,  `CPU_USAGE` varchar(45) NOT NULL,  `MEMORY_LIMIT` varchar(45) NOT NULL,  `MEMORY_USAGE` varchar(45) NOT NULL,  `EXEC_DATE` datetime NOT NULL,  `CREATED_DATE` datetime NOT NULL,  `UPDATED_DATE` datetime DEFAULT NULL,  PRIMARY KEY (`DOCKER_CONTAINER_ID`),  UNIQUE KEY `DOCKER_CONTAINER_ID` (`DOCKER_CONTAINER_ID`),  KEY `idx_name` (`NAME`) /*!80000 INVISIBLE */) ENGINE=InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_docker_container

                    // STARTTIME and ENDTIME bound each stored DATA payload, which is MEDIUMTEXT.
                    // EXECDATE and TESTTYPE are required text, and TESTNAME is optional.
                    command.CommandText = "CREATE TABLE `APIRUN_WHATAP_SMS` (  `WHATAP_SMS_ID` INT NOT NULL AUTO_INCREMENT,  `STARTTIME` DATETIME NOT NULL,  `ENDTIME` DATETIME NOT NULL,  `DATA` MEDIUMTEXT NOT NULL,  `EXECDATE` VARCHAR(45) NOT NULL,  `TESTTYPE` VARCHAR(45) NOT NULL,  `CREATED_DATE` DATETIME NOT NULL,  `TESTNAME` VARCHAR(45) DEFAULT NULL,  PRIMARY KEY (`WHATAP_SMS_ID`),  UNIQUE KEY `WHATAP_SMS_ID_UNIQUE` (`WHATAP_SMS_ID`)) ENGINE=INNODB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_whatap_sms

                    command.CommandText = "CREATE TABLE `APIRUN_WHATAP_SMS_FILTER` (   `WHATAP_SMS_FILTER_ID` INT NOT NULL AUTO_INCREMENT,  `PCODE` INT DEFAULT NULL,  `FILTER` VARCHAR(1000) DEFAULT NULL,  `CREATED_DATE` DATETIME NOT NULL,  PRIMARY KEY (`WHATAP_SMS_FILTER_ID`),  UNIQUE KEY `WHATAP_SMS_FILTER_ID_UNIQUE` (`WHATAP_SMS_FILTER_ID`)) ENGINE=InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_whatap_sms_filter

                    // Uses the utf8mb4_0900_ai_ci collation, which is case- and
                    // accent-insensitive, and compressed 4 KB blocks. Every metric is a required
                    // integer except CPU_CORE, which defaults to 0. EXEC_DATE is indexed for reads
                    // by time range.
                    command.CommandText = @"CREATE TABLE `APIRUN_WHATAP_APM` (
                                                    `WHATAP_APM_ID` INT NOT NULL AUTO_INCREMENT,
                                                    `PROJECT_CODE` INT NOT NULL,
                                                    `PROJECT_NAME` VARCHAR(45) NOT NULL,
                                                    `ACTIVE_AGENT` INT NOT NULL,
                                                    `HOST` INT NOT NULL,
                                                    `CPU_USAGE` INT NOT NULL,
                                                    `ACTIVE_USER` INT NOT NULL,
                                                    `CPU_CORE` INT DEFAULT '0',
                                                    `TPS` INT NOT NULL,
                                                    `RT` INT NOT NULL,
                                                    `EXEC_DATE` DATETIME NOT NULL,
                                                    PRIMARY KEY (`WHATAP_APM_ID`),
                                                    KEY `IDX_EXECDATE` (`EXEC_DATE`)
                                                ) ENGINE=INNODB AUTO_INCREMENT=1 COLLATE=UTF8MB4_0900_AI_CI ROW_FORMAT=COMPRESSED KEY_BLOCK_SIZE=4;";
                    await command.ExecuteNonQueryAsync(); //create apirun_whatap_apm

                    // The project database gets its own trend table. Here PJT_NAME is limited to
                    // 200 characters, where the metrictrend branch allows 500.
                    command.CommandText = "CREATE TABLE `APIRUN_METRIC_TREND` (`ID` INT NOT NULL AUTO_INCREMENT,`UUID` VARCHAR(100) DEFAULT NULL,`PJT_NAME` VARCHAR(200) DEFAULT NULL,`REQUEST` MEDIUMTEXT DEFAULT NULL,`RESULT` MEDIUMTEXT DEFAULT NULL,`CREATED_DATE` datetime NOT NULL,PRIMARY KEY (`ID`),KEY `UUID_IDX` (`UUID`) USING BTREE) ENGINE =INNODB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync(); //create apirun_metric_trend

                    // Has the same columns, UUID() default and full-text index as EXCEPTION_GUIDES
                    // in the metrictrend branch, written in upper case.
                    command.CommandText = @"CREATE TABLE APIRUN_EXCEPTION_GUIDES (
                                            ID CHAR(36) PRIMARY KEY DEFAULT (UUID()),
                                            EXCEPTION_TYPE VARCHAR(255) NOT NULL,
                                            EXCEPTION_MESSAGE TEXT,
                                            SERVICE_NAME VARCHAR(255),
                                            STACK_TRACE TEXT,
                                            ROOT_CAUSE TEXT NOT NULL,
                                            SOLUTION TEXT NOT NULL,
                                            PREVENTION_TIPS JSON,
                                            SOURCE_CODE TEXT,
                                            FILE_NAME VARCHAR(500),
                                            LINE_NUMBER INT,
                                            CREATED_AT TIMESTAMP DEFAULT CURRENT_TIMESTAMP,
                                            UPDATED_AT TIMESTAMP NULL ON UPDATE CURRENT_TIMESTAMP,
                                            VIEW_COUNT INT DEFAULT 0,
                                            HELPFUL_COUNT INT DEFAULT 0,
                                            RESULT MEDIUMTEXT DEFAULT NULL,
                                            INDEX IDX_EXCEPTION_TYPE (EXCEPTION_TYPE),
                                            INDEX IDX_SERVICE_NAME (SERVICE_NAME),
                                            FULLTEXT INDEX IDX_FTS (EXCEPTION_TYPE, EXCEPTION_MESSAGE, ROOT_CAUSE)
                                        );";
                    await command.ExecuteNonQueryAsync(); //create apirun_exception_guide

                    // The inner join keeps only scenario tests with at least one tuning row whose
                    // tuntype is 'Y', and Cnt counts joined rows, so a test with three such rows
                    // counts three times. The TuningStatus texts are fixed into the view when it
                    // is created. 해결율 divides rows that are 확인완료 or 조건부확인완료 by the row count: 10
                    // rows with 3 and 1 of those give 4 / 10 × 100 = 40. GREATEST(count, 1) keeps
                    // the divisor from being 0.
                    command.CommandText = @" CREATE VIEW `SCENARIODEFECTDASHBOARDSUMMARY` AS 
                                            SELECT `a`.`type` AS `Type`, 
                                            `a`.`biztype` AS `BizType`, 
                                            COUNT(`a`.`testcase`) AS `Cnt`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`status` IS NOT NULL) THEN 1 ELSE 0 END)),0) AS `StatusSum`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`status` = '" + TuningStatus.조치자지정.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Open`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`status` = '" + TuningStatus.조치중.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `In_Progress`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`status` = '" + TuningStatus.조치완료.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Fixed`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`status` = '" + TuningStatus.재결함.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Reopen`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`status` = '" + TuningStatus.확인완료.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Closed`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`status` = '" + TuningStatus.조건부확인완료.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Closed1`, 
                                            IFNULL(SUM((CASE WHEN ((`b`.`status` = '" + TuningStatus.확인완료.ToString() + @"') or (`b`.`status` = '" + TuningStatus.조건부확인완료.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ClosedSum`, 
                                            IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((`b`.`status` = '" + TuningStatus.확인완료.ToString() + @"') or (`b`.`status` = '" + TuningStatus.조건부확인완료.ToString() + @"')) THEN 1 ELSE 0 END)),0) / greatest(count(0),1)) * 100),0),0) AS `해결율`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`deftype` is not null) THEN 1 ELSE 0 END)),0) AS `DefectSum`, 
                                            IFNULL(SUM((CASE WHEN (`b`.`deftype` = '기능') THEN 1 ELSE 0 END)),0) AS `기능`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '화면표준') THEN 1 ELSE 0 END)),0) AS `화면표준`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '화면구성') THEN 1 ELSE 0 END)),0) AS `화면구성`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '메시지') THEN 1 ELSE 0 END)),0) AS `메시지`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '데이터') THEN 1 ELSE 0 END)),0) AS `데이터`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '출력') THEN 1 ELSE 0 END)),0) AS `출력`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '성능') THEN 1 ELSE 0 END)),0) AS `성능`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '환경') THEN 1 ELSE 0 END)),0) AS `환경`, IFNULL(SUM((CASE WHEN (`b`.`deftype` = '기타') THEN 1 ELSE 0 END)),0) AS `기타` 
                                            from  (`APIRUN_SCENARIO_TEST` `a` 
                                            JOIN `APIRUN_TUNING` `b` on((`a`.`SCENARIO_TEST_ID` = `b`.`SCENARIO_TEST_ID`))) 
                                            WHERE (`b`.`tuntype` = 'Y') 
                                            GROUP BY `a`.`type` 
                                            ORDER BY `a`.`type`";
                    await command.ExecuteNonQueryAsync(); //create scenariodefectdashboardsummary

                    // Counts scenario test rows per type and per priority '상', '중' and '하', with
                    // ts_status as the status. Each 진척율 divides passes by that priority's rows
                    // that are not excluded: 10 '상' rows with 2 excluded and 4 passed give 4 / 8 ×
                    // 100 = 50. Rows with any other priority text count only in Total.
                    command.CommandText = @" CREATE VIEW `SCENARIOFUNDASHBOARDSUMMARY` AS 
                                            SELECT `func`.`type` AS `Type`, 
                                            COUNT(`func`.`testcase`) AS `Total`, 
                                            IFNULL(SUM((CASE WHEN (`func`.`priority` = '상') THEN 1 ELSE 0 END)),0) AS `MCP_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_PASS`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_FAIL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.제외.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_EXCLUDE`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_NORUN`, 
                                            ifnull(round(((IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / greatest(sum((case when (`func`.`priority` = '상') 
                                             AND (`func`.`status` <> '" + TestStatus.제외.ToString() + @"') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `MCP_진척율`, 
                                            IFNULL(SUM((CASE WHEN (`func`.`priority` = '중') THEN 1 ELSE 0 END)),0) AS `CP_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_PASS`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_FAIL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.제외.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_EXCLUDE`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_NORUN`, 
                                            IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / greatest(sum((case when (`func`.`priority` = '중') 
                                            AND (`func`.`status` <> '" + TestStatus.제외.ToString() + @"') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `CP_진척율`, 
                                            IFNULL(SUM((CASE WHEN (`func`.`priority` = '하') THEN 1 ELSE 0 END)),0) AS `ETC_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_PASS`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_FAIL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.제외.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_EXCLUDE`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_NORUN`, 
                                            IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / greatest(sum((case when (`func`.`priority` = '하') 
                                            AND (`func`.`status` <> '" + TestStatus.제외.ToString() + @"') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `ETC_진척율`
                                            from 
                                              (
                                                select `a`.`type` AS `type`, 
                                                    `a`.`priority` AS `priority`, 
                                                    `a`.`testcase` AS `testcase`, 
                                                    `a`.`ts_status` AS `status` 
                                                    from `APIRUN_SCENARIO_TEST` `a` 
                                                    where (1 = 1) 
                                              ) `func` 
                                              GROUP BY `func`.`type` 
                                              ORDER BY `func`.`type`";
                    await command.ExecuteNonQueryAsync(); //create scenariofundashboardsummary

                    // This reads the alert settings so the response-time thresholds can be written
                    // into the view text as literals. Changing the settings later does not change
                    // views that already exist. The views must be recreated for new thresholds to
                    // apply. That read takes its own connection, so this method's connection, which
                    // holds the transaction, is put back afterwards.
                    MySqlConnection tableConnection = Connection;
                    List<Models.SystemDTO.AlertSetting> alertList = await GetAlertSettingAsync(false);
                    Connection = tableConnection;
                    int rtWarning = 0;
                    int rtCritical = 0;
                    // Both values stay 0 when no RESPONSE_TIME row exists, and with several such
                    // rows the last one read wins. The seeded row gives 1 and 4. A text such as
                    // '1.5' makes int.Parse throw FormatException, which the MySqlException catch
                    // below does not handle, so it leaves the method through the finally block
                    // without being logged here.
                    if (alertList.Count > 0) {
                        foreach (Models.SystemDTO.AlertSetting item in alertList)
                        {
                            // Matched by name only, so a RESPONSE_TIME row counts whatever its
                            // ALERT_TYPE is.
                            if (item.AlertName == "RESPONSE_TIME")
                            {
                                rtWarning = int.Parse(item.AlertWarning);
                                rtCritical = int.Parse(item.AlertCritical);
                            }
                        }
                    }

                    // RT is each test case's average avgtime from APIRUN_PERF_DATA, matched on
                    // testcase = svcid and rounded to a whole number. For each priority the view
                    // counts RT above rtCritical, RT from rtWarning to rtCritical inclusive, RT
                    // above 0 and below rtWarning, and RT exactly 0. The column names stay the
                    // same whatever thresholds are written in. With thresholds 3 and 8, RT values
                    // 9, 5, 2 and 0 land in _8, _3_8, _3 and NORUN. Test cases with no perf rows
                    // drop out through the inner join.
                    command.CommandText = @" CREATE  VIEW `SCENARIOPERFDASHBOARDSUMMARY` AS 
                                            SELECT `perf`.`type` AS `Type`, 
                                            `perf`.`biztype` AS `BizType`, 
                                            COUNT(`perf`.`testcase`) AS `Cnt`, 
                                            IFNULL(SUM((CASE WHEN (`perf`.`priority` = '상') THEN 1 ELSE 0 END)),0) AS `MCP_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` > " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `MCP_8`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` >= " + rtWarning.ToString() + @") AND (`perf`.`RT` <= " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `MCP_3_8`,
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `MCP_3`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` = 0)) THEN 1 ELSE 0 END)),0) AS `MCP_NORUN`, 
                                            IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) / greatest(sum((case when (`perf`.`priority` = '상') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `MCP_성공율`, 
                                            IFNULL(SUM((CASE WHEN (`perf`.`priority` = '중') THEN 1 ELSE 0 END)),0) AS `CP_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` > " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `CP_8`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` >= " + rtWarning.ToString() + @") AND (`perf`.`RT` <= " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `CP_3_8`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `CP_3`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` = 0)) THEN 1 ELSE 0 END)),0) AS `CP_NORUN`, 
                                            ifnull(ROUND(((IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) / greatest(sum((case when (`perf`.`priority` = '중') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `CP_성공율`, 
                                            IFNULL(SUM((CASE WHEN (`perf`.`priority` = '하') THEN 1 ELSE 0 END)),0) AS `ETC_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` > " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `ETC_8`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` >= " + rtWarning.ToString() + @") AND (`perf`.`RT` <= " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `ETC_3_8`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `ETC_3`, 
                                            IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` = 0)) THEN 1 ELSE 0 END)),0) AS `ETC_NORUN`, 
                                            IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) / greatest(sum((case when (`perf`.`priority` = '하') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `ETC_성공율`
                                            FROM ( SELECT `a`.`type` AS `type`, 
                                            `a`.`biztype` AS `biztype`, 
                                            `a`.`priority` AS `priority`, 
                                            `a`.`testcase` AS `testcase`, 
                                            ROUND(avg(`b`.`avgtime`),0) AS `RT` 
                                            FROM ( `APIRUN_SCENARIO_TEST` `a` 
                                            JOIN `APIRUN_PERF_DATA` `b` ON((`a`.`testcase` = `b`.`svcid`)) ) 
                                            WHERE (1 = 1) 
                                            GROUP BY `a`.`type`,`a`.`priority`,`a`.`testcase`) `perf` 
                                            GROUP BY `perf`.`type`,`perf`.`biztype` 
                                            ORDER BY `perf`.`type`,`perf`.`biztype`";
                    await command.ExecuteNonQueryAsync(); //create scenarioperfdashboardsummary

                    // This is the service-side version of the scenario defect view. It joins
                    // service, service test and tuning rows, so only services with at least one
                    // defect row appear. The 해결율 column is a percentage rounded to a whole number,
                    // as in the scenario defect view.
                    command.CommandText = @" CREATE  VIEW `SVCDEFECTDASHBOARDSUMMARY` AS 
                        SELECT `a`.`type` AS `Type`, 
                        COUNT(`a`.`svcid`) AS `Cnt`, 
                        IFNULL(SUM((CASE WHEN (`c`.`status` IS NOT NULL) THEN 1 ELSE 0 END)),0) AS `StatusSum`, 
                        IFNULL(SUM((CASE WHEN (`c`.`status` = '" + TuningStatus.조치자지정.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Open`, 
                        IFNULL(SUM((CASE WHEN (`c`.`status` = '" + TuningStatus.조치중.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `In_Progress`, 
                        IFNULL(SUM((CASE WHEN (`c`.`status` = '" + TuningStatus.조치완료.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Fixed`, 
                        IFNULL(SUM((CASE WHEN (`c`.`status` = '" + TuningStatus.재결함.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Reopen`, 
                        IFNULL(SUM((CASE WHEN (`c`.`status` = '" + TuningStatus.확인완료.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Closed`, 
                        IFNULL(SUM((CASE WHEN (`c`.`status` = '" + TuningStatus.조건부확인완료.ToString() + @"') THEN 1 ELSE 0 END)),0) AS `Closed1`, 
                        IFNULL(SUM((CASE WHEN ((`c`.`status` = '" + TuningStatus.확인완료.ToString() + @"') or (`c`.`status` = '" + TuningStatus.조건부확인완료.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ClosedSum`, 
                        ifnull(round(((IFNULL(SUM((CASE WHEN ((`c`.`status` = '" + TuningStatus.확인완료.ToString() + @"') OR (`c`.`status` = '" + TuningStatus.조건부확인완료.ToString() + @"')) THEN 1 ELSE 0 END)),0) / greatest(count(0),1)) * 100),0),0) AS `해결율`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` IS NOT NULL) THEN 1 ELSE 0 END)),0) AS `DefectSum`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '기능') THEN 1 ELSE 0 END)),0) AS `기능`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '화면표준') THEN 1 ELSE 0 END)),0) AS `화면표준`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '화면구성') THEN 1 ELSE 0 END)),0) AS `화면구성`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '메시지') THEN 1 ELSE 0 END)),0) AS `메시지`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '데이터') THEN 1 ELSE 0 END)),0) AS `데이터`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '출력') THEN 1 ELSE 0 END)),0) AS `출력`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '성능') THEN 1 ELSE 0 END)),0) AS `성능`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '환경') THEN 1 ELSE 0 END)),0) AS `환경`, 
                        IFNULL(SUM((CASE WHEN (`c`.`deftype` = '기타') THEN 1 ELSE 0 END)),0) AS `기타` 
                        from ( 
                            (`APIRUN_SERVICE` `a` 
                            join `APIRUN_SERVICE_TEST` `b` on((`a`.`SERVICE_ID` = `b`.`SERVICE_ID`))) 
                            join `APIRUN_TUNING` `c` on((`b`.`SERVICE_TEST_ID` = `c`.`SERVICE_TEST_ID`)) 
                        ) 
                        where (`c`.`tuntype` = 'Y') 
                        GROUP BY `a`.`type` 
                        ORDER BY `a`.`type`";
                    await command.ExecuteNonQueryAsync(); //create svcdefectdashboardsummary

                    // Joins each service to its service test rows, so a service tested in three
                    // cycles counts three times in Cnt and in the totals. The status comes from
                    // the service test. The 진척율 columns work as in the scenario version: passes
                    // divided by the priority's rows that are not excluded.
                    command.CommandText = @" CREATE VIEW `SVCFUNDASHBOARDSUMMAY` AS 
                                            SELECT `func`.`type` AS `Type`, 
                                            COUNT(`func`.`svcid`) AS `Cnt`, 
                                            IFNULL(SUM((CASE WHEN (`func`.`priority` = '상') THEN 1 ELSE 0 END)),0) AS `MCP_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_PASS`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_FAIL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.제외.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `MCP_NORUN`, 
                                            ifnull(round(((IFNULL(SUM((CASE WHEN ((`func`.`priority` = '상') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / GREATEST(sum((case when (`func`.`priority` = '상') 
                                            AND (`func`.`status` <> '" + TestStatus.제외.ToString() + @"') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `MCP_진척율`, 
                                            IFNULL(SUM((CASE WHEN (`func`.`priority` = '중') THEN 1 ELSE 0 END)),0) AS `CP_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_PASS`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_FAIL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.제외.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_EXCLUDE`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `CP_NORUN`, 
                                            ifnull(round(((IFNULL(SUM((CASE WHEN ((`func`.`priority` = '중') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / GREATEST(sum((case when (`func`.`priority` = '중') 
                                            AND (`func`.`status` <> '" + TestStatus.제외.ToString() + @"')THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `CP_진척율`, 
                                            IFNULL(SUM((CASE WHEN (`func`.`priority` = '하') THEN 1 ELSE 0 END)),0) AS `ETC_TOTAL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_PASS`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_FAIL`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.제외.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_EXCLUDE`, 
                                            IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS `ETC_NORUN`, 
                                            ifnull(round(((IFNULL(SUM((CASE WHEN ((`func`.`priority` = '하') AND (`func`.`status` = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / GREATEST(sum((case when (`func`.`priority` = '하') 
                                            AND (`func`.`status` <> '" + TestStatus.제외.ToString() + @"') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `ETC_진척율` 
                                            FROM 
                                            (
                                                SELECT `a`.`type` AS `type`, 
                                                `a`.`priority` AS `priority`, 
                                                `a`.`svcid` AS `svcid`, 
                                                `b`.`status` AS `status` 
                                                FROM 
                                                (
                                                    `APIRUN_SERVICE` `a` 
                                                    JOIN `APIRUN_SERVICE_TEST` `b` on((`a`.`SERVICE_ID` = `b`.`SERVICE_ID`))
                                                ) 
                                                WHERE (1 = 1)
                                            ) `func` 
                                            GROUP BY `func`.`type` 
                                            ORDER BY `func`.`type`";
                    await command.ExecuteNonQueryAsync(); //create svcfundashboardsummay

                    // Uses the same buckets as the scenario performance view, but per type of
                    // service and only for services that have a cycle 1 service test. If a service
                    // has two cycle 1 test rows, each of its perf rows is joined twice, and the
                    // average stays the same.
                    command.CommandText = @" CREATE VIEW `SVCPERFDASHBOARDSUMMARY` AS 
                                                SELECT `perf`.`type` AS `Type`, 
                                                COUNT(`perf`.`svcid`) AS `Cnt`, 
                                                IFNULL(SUM((CASE WHEN (`perf`.`priority` = '상') THEN 1 ELSE 0 END)),0) AS `MCP_TOTAL`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` > " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `MCP_8`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` >= " + rtWarning.ToString() + @") AND (`perf`.`RT` <= " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `MCP_3_8`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `MCP_3`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` = 0)) THEN 1 ELSE 0 END)),0) AS `MCP_NORUN`, 
                                                ifnull(round(((IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '상') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) / GREATEST(SUM((CASE WHEN (`perf`.`priority` = '상') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `MCP_성공율`, 
                                                IFNULL(SUM((CASE WHEN (`perf`.`priority` = '중') THEN 1 ELSE 0 END)),0) AS `CP_TOTAL`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` > " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `CP_8`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` >= " + rtWarning.ToString() + @") AND (`perf`.`RT` <= " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `CP_3_8`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `CP_3`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` = 0)) THEN 1 ELSE 0 END)),0) AS `CP_NORUN`, 
                                                ifnull(round(((IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '중') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) / GREATEST(SUM((CASE WHEN (`perf`.`priority` = '중') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `CP_성공율`, 
                                                IFNULL(SUM((CASE WHEN (`perf`.`priority` = '하') THEN 1 ELSE 0 END)),0) AS `ETC_TOTAL`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` > " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `ETC_8`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` >= " + rtWarning.ToString() + @") AND (`perf`.`RT` <= " + rtCritical.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `ETC_3_8`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) AS `ETC_3`, 
                                                IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` = 0)) THEN 1 ELSE 0 END)),0) AS `ETC_NORUN`, 
                                                ifnull(round(((IFNULL(SUM((CASE WHEN ((`perf`.`priority` = '하') AND (`perf`.`RT` > 0) AND (`perf`.`RT` < " + rtWarning.ToString() + @")) THEN 1 ELSE 0 END)),0) / GREATEST(SUM((CASE WHEN (`perf`.`priority` = '하') THEN 1 ELSE 0 END)),1)) * 100),0),0) AS `ETC_성공율`
                                                FROM 
                                                (
                                                    SELECT `a`.`type` AS `type`, 
                                                    `a`.`priority` AS `priority`, 
                                                    `a`.`svcid` AS `svcid`, 
                                                    ROUND(avg(`b`.`avgtime`),0) AS `RT` 
                                                    FROM 
                                                    (
                                                        `APIRUN_SERVICE` `a` 
                                                        JOIN `APIRUN_PERF_DATA` `b` on((`a`.`svcid` = `b`.`svcid`))
                                                        JOIN `APIRUN_SERVICE_TEST` `c` on((`a`.`SERVICE_ID` = `c`.`SERVICE_ID`))
                                                    ) 
                                                    WHERE ((1 = 1) AND (`c`.`cycle` = 1))
                                                    GROUP BY `a`.`type`,`a`.`priority`,`a`.`svcid`
                                                ) `perf` 
                                                GROUP BY `perf`.`type` 
                                                ORDER BY `perf`.`type`";
                    await command.ExecuteNonQueryAsync(); //create svcperfdashboardsummary

                    // Stacks three tagged groupings of APIRUN_SCENARIO_TEST. 'ALL' and 'C' give
                    // one row per business type and test case with status, and 'S' gives one row
                    // per business type and scenario with ts_status. The outer query has no GROUP
                    // BY, so its counts cover all business types together. SCENARIO rates divide
                    // by all scenarios, while CASE rates divide by cases that are not excluded: 6
                    // passes among 10 cases with 2 excluded give 6 / 8 × 100 = 75.
                    command.CommandText = "CREATE VIEW `SCENARIOFUN1DASHBOARDSUMMARY` AS select tbl.biztype AS BizType," +
                        " IFNULL(SUM((CASE WHEN (tbl.gb = 'ALL') THEN 1 ELSE 0 END)),0) AS TOTAL," +
                        " IFNULL(SUM((CASE WHEN (tbl.gb = 'S') THEN 1 ELSE 0 END)),0) AS SCENARIO_SUBTOTAL," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'S') AND (tbl.status = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS SCENARIO_NORUN," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'S') AND (tbl.status = '수행중')) THEN 1 ELSE 0 END)),0) AS SCENARIO_NOTCOMPLETED," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'S') AND (tbl.status = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS SCENARIO_PASS," +
                        " ifnull(round(((IFNULL(SUM((CASE WHEN ((tbl.gb = 'S') AND (tbl.status = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / greatest(IFNULL(SUM((CASE WHEN (tbl.gb = 'S') THEN 1 ELSE 0 END)),0),1)) * 100),0),0) AS SCENARIO_성공율," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'S') AND (tbl.status = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS SCENARIO_FAIL," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'S') AND (tbl.status in ('" + TestStatus.성공.ToString() + "','" + TestStatus.실패.ToString() + @"'))) THEN 1 ELSE 0 END)),0) AS SCENARIO_EXECUTED," +
                        " IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((tbl.gb = 'S') AND (tbl.status in ('" + TestStatus.성공.ToString() + "','" + TestStatus.실패.ToString() + @"'))) THEN 1 ELSE 0 END)),0) / greatest(IFNULL(SUM((CASE WHEN (tbl.gb = 'S') THEN 1 ELSE 0 END)),0),1)) * 100),0),0) AS SCENARIO_수행율," +
                        " IFNULL(SUM((CASE WHEN (tbl.gb = 'C') THEN 1 ELSE 0 END)),0) AS CASE_SUBTOTAL," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'C') AND (tbl.status = '" + TestStatus.미수행.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS CASE_NORUN," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'C') AND (tbl.status = '" + TestStatus.제외.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS CASE_EXCLUDE," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'C') AND (tbl.status = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS CASE_PASS," +
                        " IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((tbl.gb = 'C') AND (tbl.status = '" + TestStatus.성공.ToString() + @"')) THEN 1 ELSE 0 END)),0) / GREATEST(IFNULL(SUM((CASE WHEN (tbl.gb = 'C') AND (tbl.status <> '" + TestStatus.제외.ToString() + @"') THEN 1 ELSE 0 END)),0),1)) * 100),0),0) AS CASE_성공율," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'C') AND (tbl.status = '" + TestStatus.실패.ToString() + @"')) THEN 1 ELSE 0 END)),0) AS CASE_FAIL," +
                        " IFNULL(SUM((CASE WHEN ((tbl.gb = 'C') AND (tbl.status in ('" + TestStatus.성공.ToString() + "','" + TestStatus.실패.ToString() + @"'))) THEN 1 ELSE 0 END)),0) AS CASE_EXECUTED," +
                        " IFNULL(ROUND(((IFNULL(SUM((CASE WHEN ((tbl.gb = 'C') AND (tbl.status in ('" + TestStatus.성공.ToString() + "','" + TestStatus.실패.ToString() + @"'))) THEN 1 ELSE 0 END)),0) / GREATEST(IFNULL(SUM((CASE WHEN (tbl.gb = 'C') AND (tbl.status <> '" + TestStatus.제외.ToString() + @"') THEN 1 ELSE 0 END)),0),1)) * 100),0),0) AS CASE_수행율 
                        FROM (
                                SELECT 'ALL' AS gb,
                                    a.biztype AS biztype,
                                    a.status AS status 
                                    FROM APIRUN_SCENARIO_TEST a 
                                    WHERE (a.testcase is not null) 
                                    GROUP BY a.biztype,a.testcase
                             UNION ALL
                             SELECT 'S' AS gb,
                                    a.biztype AS biztype,
                                    a.ts_status AS status 
                                    FROM APIRUN_SCENARIO_TEST a 
                                    WHERE (a.testscenario is not null) 
                                    GROUP BY a.biztype,a.testscenario
                             UNION ALL
                             SELECT 'C' AS gb,
                                    a.biztype AS biztype,
                                    a.status AS status 
                                    FROM APIRUN_SCENARIO_TEST a 
                                    WHERE (a.testcase is not null) 
                                    GROUP BY a.biztype,a.testcase
                             ) tbl";
                    await command.ExecuteNonQueryAsync(); //create scenariofun1dashboardsummary

                    // Sums the summary rows of the last ten days per TYPE and day, then adds one
                    // row per day labelled 'TOTAL' covering all types. The cut-off is ten days
                    // before the current moment, so at 10:00 on day D, day D-10 (taken as
                    // midnight) is excluded and day D-9 is included. FIXED_RATE counts fixed and
                    // closed together: TOTAL 20, FIXED 5 and CLOSED 3 give 40, and CLOSED_RATE is
                    // 15.
                    command.CommandText = @"CREATE VIEW `TUNING_HISTORY_SUMMARY` AS
    SELECT 
        `APIRUN_TUNING_SUMMARY`.`TYPE` AS `TYPE`,
        `APIRUN_TUNING_SUMMARY`.`EXEC_DATE` AS `EXEC_DATE`,
        SUM(`APIRUN_TUNING_SUMMARY`.`TOTAL`) AS `TOTAL`,
        SUM(`APIRUN_TUNING_SUMMARY`.`OPEN`) AS `OPEN`,
        SUM(`APIRUN_TUNING_SUMMARY`.`REOPEN`) AS `REOPEN`,
        SUM(`APIRUN_TUNING_SUMMARY`.`IN_PROGRESS`) AS `IN_PROGRESS`,
        SUM(`APIRUN_TUNING_SUMMARY`.`FIXED`) AS `FIXED`,
        SUM(`APIRUN_TUNING_SUMMARY`.`CLOSED`) AS `CLOSED`,
        ROUND((((SUM(`APIRUN_TUNING_SUMMARY`.`FIXED`) + SUM(`APIRUN_TUNING_SUMMARY`.`CLOSED`)) / GREATEST(SUM(`APIRUN_TUNING_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `FIXED_RATE`,
        ROUND(((SUM(`APIRUN_TUNING_SUMMARY`.`CLOSED`) / GREATEST(SUM(`APIRUN_TUNING_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `CLOSED_RATE`
    FROM
        `APIRUN_TUNING_SUMMARY`
    WHERE
        (`APIRUN_TUNING_SUMMARY`.`EXEC_DATE` > (NOW() + INTERVAL -(10) DAY))
    GROUP BY `APIRUN_TUNING_SUMMARY`.`TYPE` , `APIRUN_TUNING_SUMMARY`.`EXEC_DATE` 
    UNION ALL 
    SELECT 
        'TOTAL' AS `TOTAL`,
        `APIRUN_TUNING_SUMMARY`.`EXEC_DATE` AS `EXEC_DATE`,
        SUM(`APIRUN_TUNING_SUMMARY`.`TOTAL`) AS `TOTAL`,
        SUM(`APIRUN_TUNING_SUMMARY`.`OPEN`) AS `OPEN`,
        SUM(`APIRUN_TUNING_SUMMARY`.`REOPEN`) AS `REOPEN`,
        SUM(`APIRUN_TUNING_SUMMARY`.`IN_PROGRESS`) AS `IN_PROGRESS`,
        SUM(`APIRUN_TUNING_SUMMARY`.`FIXED`) AS `FISED`,
        SUM(`APIRUN_TUNING_SUMMARY`.`CLOSED`) AS `CLOSED`,
        ROUND((((SUM(`APIRUN_TUNING_SUMMARY`.`FIXED`) + SUM(`APIRUN_TUNING_SUMMARY`.`CLOSED`)) / GREATEST(SUM(`APIRUN_TUNING_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `FIXED_RATE`,
        ROUND(((SUM(`APIRUN_TUNING_SUMMARY`.`CLOSED`) / GREATEST(SUM(`APIRUN_TUNING_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `CLOSED_RATE`
    FROM
        `APIRUN_TUNING_SUMMARY`
    WHERE
        (`APIRUN_TUNING_SUMMARY`.`EXEC_DATE` > (NOW() + INTERVAL -(10) DAY))
    GROUP BY `APIRUN_TUNING_SUMMARY`.`EXEC_DATE`";
                    await command.ExecuteNonQueryAsync(); //create tuning_history_summary

                    // Has the same shape as the tuning history, with UNDER_GUIDE added to the sums
                    // but left out of both rates. In a UNION the column names come from the first
                    // SELECT, so the aliases in the second part rename nothing, and its literal
                    // 'TOTAL' simply fills the TYPE column.
                    command.CommandText = @"CREATE VIEW `DEFECT_HISTORY_SUMMARY` AS
    SELECT 
        `APIRUN_DEFECT_SUMMARY`.`TYPE` AS `TYPE`,
        `APIRUN_DEFECT_SUMMARY`.`EXEC_DATE` AS `EXEC_DATE`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`TOTAL`) AS `TOTAL`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`OPEN`) AS `OPEN`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`REOPEN`) AS `REOPEN`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`UNDER_GUIDE`) AS `UNDER_GUIDE`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`IN_PROGRESS`) AS `IN_PROGRESS`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`FIXED`) AS `FIXED`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`CLOSED`) AS `CLOSED`,
        ROUND((((SUM(`APIRUN_DEFECT_SUMMARY`.`FIXED`) + SUM(`APIRUN_DEFECT_SUMMARY`.`CLOSED`)) / GREATEST(SUM(`APIRUN_DEFECT_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `FIXED_RATE`,
        ROUND(((SUM(`APIRUN_DEFECT_SUMMARY`.`CLOSED`) / GREATEST(SUM(`APIRUN_DEFECT_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `CLOSED_RATE`
    FROM
        `APIRUN_DEFECT_SUMMARY`
    WHERE
        (`APIRUN_DEFECT_SUMMARY`.`EXEC_DATE` > (NOW() + INTERVAL -(10) DAY))
    GROUP BY `APIRUN_DEFECT_SUMMARY`.`TYPE` , `APIRUN_DEFECT_SUMMARY`.`EXEC_DATE` 
    UNION ALL 
    SELECT 
        'TOTAL' AS `TOTAL`,
        `APIRUN_DEFECT_SUMMARY`.`EXEC_DATE` AS `EXEC_DATE`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`TOTAL`) AS `TOTAL`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`OPEN`) AS `OPEN`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`REOPEN`) AS `REOPEN`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`UNDER_GUIDE`) AS `UNDER_GUIDE`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`IN_PROGRESS`) AS `IN_PROGRESS`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`FIXED`) AS `FISED`,
        SUM(`APIRUN_DEFECT_SUMMARY`.`CLOSED`) AS `CLOSED`,
        ROUND((((SUM(`APIRUN_DEFECT_SUMMARY`.`FIXED`) + SUM(`APIRUN_DEFECT_SUMMARY`.`CLOSED`)) / GREATEST(SUM(`APIRUN_DEFECT_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `FIXED_RATE`,
        ROUND(((SUM(`APIRUN_DEFECT_SUMMARY`.`CLOSED`) / GREATEST(SUM(`APIRUN_DEFECT_SUMMARY`.`TOTAL`), 1)) * 100),
                0) AS `CLOSED_RATE`
    FROM
        `APIRUN_DEFECT_SUMMARY`
    WHERE
        (`APIRUN_DEFECT_SUMMARY`.`EXEC_DATE` > (NOW() + INTERVAL -(10) DAY))
    GROUP BY `APIRUN_DEFECT_SUMMARY`.`EXEC_DATE`";
                    await command.ExecuteNonQueryAsync(); //create defect_history_summary

                    // timeStamp is read as the text 'YYYY-MM-DD HH:MM:SS', in which characters 12
                    // to 16 are HH:MM. Rows are therefore grouped per clock minute and per agent,
                    // the part of threadName before the first '-' (x-1-2 gives x). The date is
                    // dropped, so the same minute on two days shares a group. vusers is the
                    // highest allThreads in the group, and only rows with Latency 0 and a dataType
                    // other than 'text' count.
                    command.CommandText = @"CREATE VIEW `TEST_RESULT_VUSER` AS
SELECT 
    SUBSTRING_INDEX(`apirun_jmeter_result`.`threadName`,
            '-',
            1) AS `agent`,
    MAX(`apirun_jmeter_result`.`allThreads`) AS `vusers`,
    SUBSTR(`apirun_jmeter_result`.`timeStamp`,
        12,
        8) AS `execTime`
FROM
    `apirun_jmeter_result`
WHERE
    ((1 = 1)
        AND (`apirun_jmeter_result`.`Latency` = 0)
        AND (`apirun_jmeter_result`.`dataType` <> 'text'))
GROUP BY SUBSTR(`apirun_jmeter_result`.`timeStamp`,
    12,
    5) , SUBSTRING_INDEX(`apirun_jmeter_result`.`threadName`,
        '-',
        1)";
                    await command.ExecuteNonQueryAsync(); //create test_result_vuser

                    // Counts matching rows per minute and divides by 60, rounded to two places:
                    // 150 rows in one minute give 2.5. Only responseCode 200 counts. The grouping
                    // is by minute alone, so event_name comes from one row of that minute.
                    command.CommandText = @"CREATE VIEW `TEST_RESULT_TOTALTPS` AS
SELECT 
    `apirun_jmeter_result`.`label` AS `event_name`,
    ROUND((COUNT(`apirun_jmeter_result`.`label`) / 60),
            2) AS `tps`,
    SUBSTR(`apirun_jmeter_result`.`timeStamp`,
        12,
        8) AS `execTime`
FROM
    `apirun_jmeter_result`
WHERE
    ((1 = 1)
        AND (`apirun_jmeter_result`.`Latency` = 0)
        AND (`apirun_jmeter_result`.`dataType` <> 'text')
        AND (`apirun_jmeter_result`.`responseCode` = 200))
GROUP BY SUBSTR(`apirun_jmeter_result`.`timeStamp`,
    12,
    5)";
                    await command.ExecuteNonQueryAsync(); //create test_result_totaltps

                    // Uses the same per-minute count, divided by 60, doubled and rounded to a
                    // whole number: 150 rows give 150 / 60 × 2 = 5.
                    command.CommandText = @"CREATE VIEW `TEST_RESULT_TPS` AS
SELECT 
    `apirun_jmeter_result`.`label` AS `event_name`,
    ROUND(((COUNT(`apirun_jmeter_result`.`label`) / 60) * 2),
            0) AS `tps`,
    SUBSTR(`apirun_jmeter_result`.`timeStamp`,
        12,
        8) AS `execTime`
FROM
    `apirun_jmeter_result`
WHERE
    ((1 = 1)
        AND (`apirun_jmeter_result`.`Latency` = 0)
        AND (`apirun_jmeter_result`.`dataType` <> 'text')
        AND (`apirun_jmeter_result`.`responseCode` = 200))
GROUP BY SUBSTR(`apirun_jmeter_result`.`timeStamp`,
    12,
    5)";
                    await command.ExecuteNonQueryAsync(); //create test_result_tps

                    // Averages elapsed per minute over 200 responses, rounded to a whole number:
                    // values 100, 200 and 250 give 183.
                    command.CommandText = @"CREATE VIEW `TEST_RESULT_RT` AS
SELECT 
    `apirun_jmeter_result`.`label` AS `event_name`,
    ROUND(AVG(`apirun_jmeter_result`.`elapsed`), 0) AS `response_time`,
    SUBSTR(`apirun_jmeter_result`.`timeStamp`,
        12,
        8) AS `execTime`
FROM
    `apirun_jmeter_result`
WHERE
    ((1 = 1)
        AND (`apirun_jmeter_result`.`Latency` = 0)
        AND (`apirun_jmeter_result`.`dataType` <> 'text')
        AND (`apirun_jmeter_result`.`responseCode` = 200))
GROUP BY SUBSTR(`apirun_jmeter_result`.`timeStamp`,
    12,
    5)";
                    await command.ExecuteNonQueryAsync(); //create test_result_rt
             }
                // Commits the data statements run since the last DDL. The tables and views created
                // above already exist at this point, whatever the commit does.
                await myTrans.CommitAsync();

            }
            catch (MySqlException ex) {
                // CommandText still holds the statement that failed, so the log names the exact
                // table, index or view. Unlike the other catch blocks, this one logs neither the
                // stack trace nor the inner exception.
                _logger.LogError("CreateTable Error : {message}\r\n{commandText}", ex.Message, command.CommandText);
                await myTrans.RollbackAsync();
                throw;
            }
            finally{
                await CloseConnection();
            }
            // Reached only after the commit. Every failure leaves the method by throwing.
            return true;
        }
        /// <summary>
        /// Opens a connection, runs SELECT VERSION() and returns the server version text, or an
        /// empty string if no row comes back. The connection is closed in the finally block.
        /// </summary>
        public async Task<string> GetVersionAsync()
        {

            _logger.LogInformation("GetVersion : Started");

            string version = string.Empty;
            await OpenConnection();
            try{
                var command = Connection.CreateCommand();

                command.CommandText = "SELECT VERSION() AS version";
                _logger.LogInformation("GetVersion statement :{commandText}", command.CommandText);
                var mdr = await command.ExecuteReaderAsync();

                // Keeps the value of the last row read. SELECT VERSION() returns one row, so the
                // loop body runs once.
                while (await mdr.ReadAsync()){
                    version = mdr["version"].ToString();
                }
                await mdr.CloseAsync();

                _logger.LogInformation("GetVersion : Ended");

            }catch (MySqlException ex){
                _logger.LogError("GetVersion Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }finally{
                await CloseConnection();
            }

            return version;
        }
        /// <summary>
        /// Returns the databases on the server that have at least one column visible in
        /// INFORMATION_SCHEMA.COLUMNS. It leaves out MySQL's system schemas, the sakila and world
        /// sample schemas, and the sysmon catalog. A database with no tables is not listed.
        /// </summary>
        public async Task<List<string>> GetSchemaList(){
            _logger.LogInformation("GetSchemaList : Started");
            List<string> projectList = new List<string>();

            await OpenConnection();
            try
            {
                var command = Connection.CreateCommand();

                // INFORMATION_SCHEMA shows only what the connecting account may access, so the
                // result depends on the privileges in the connection string. COLUMNS has one row
                // per column, and the grouping collapses them to one row per schema.
                command.CommandText = "SELECT DISTINCT TABLE_SCHEMA FROM  INFORMATION_SCHEMA.COLUMNS  WHERE TABLE_SCHEMA NOT IN ('performance_schema', 'mysql','information_schema','sakila', 'sys','world', 'sysmon') GROUP BY TABLE_SCHEMA";
                _logger.LogInformation("SchemaList statement :{commandText}", command.CommandText);

                var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync()){
                    projectList.Add(mdr["TABLE_SCHEMA"].ToString());
                }
                await mdr.CloseAsync();

                _logger.LogInformation("GetSchemaList : Ended");

            }catch (MySqlException ex){
                _logger.LogError("GetSchemaList Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }finally
            {
                await CloseConnection();
            }

            return projectList;
        }

        /// <summary>
        /// Returns each distinct customer that owns at least one project with ACTIVE 'Y' in
        /// SYSMON.APIRUN_PROJECT. There is no ORDER BY, so the order is whatever the server
        /// returns.
        /// </summary>
        public async Task<List<string>> GetCustomerListAsync(){
            _logger.LogInformation("GetCustomerList : Started");
            List<string> customerList = new List<string>();

            await OpenConnection();
            try {
                var command = Connection.CreateCommand();

                command.CommandText = @"SELECT DISTINCT CUSTOMER AS CUSTOMER FROM SYSMON.APIRUN_PROJECT " +
                                    " WHERE ACTIVE = 'Y'";

                _logger.LogInformation("GetCustomerList statement :{commandText}", command.CommandText);

                var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync()){
                    customerList.Add(mdr["CUSTOMER"].ToString());
                }
                await mdr.CloseAsync();

                _logger.LogInformation("GetCustomerList : Ended");



            }catch (MySqlException ex){
                _logger.LogError("GetCustomerList Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }finally{
                await CloseConnection();
            }

            return customerList;
        }

        /// <summary>
        /// Returns project names from SYSMON.APIRUN_PROJECT for one customer, or for all customers
        /// when customer is null or empty. Unlike GetActiveProjectList, it includes inactive
        /// projects.
        /// </summary>
        public async Task<List<string>> GetProjectList(string customer)
        {
            _logger.LogInformation("GetProjectList : Started");
            List<string> projectList = new List<string>();

            await OpenConnection();
            try
            {
                var command = Connection.CreateCommand();

                command.CommandText = @"SELECT PROJECT_NAME FROM SYSMON.APIRUN_PROJECT ";
                // The filter is added only for a non-empty customer, and through a parameter, so a
                // name containing quotes is matched as plain text.
                if (!String.IsNullOrEmpty(customer)){
                    command.CommandText += " WHERE CUSTOMER = @customer";
                    command.Parameters.AddWithValue("@customer", customer);
                }

                _logger.LogInformation("GetProjectList statement :{commandText}", command.CommandText);

                var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync()){
                    projectList.Add(mdr["PROJECT_NAME"].ToString());
                }
                await mdr.CloseAsync();

                _logger.LogInformation("GetProjectList : Ended");


            }
            catch (MySqlException ex)
            {
                _logger.LogError("GetProjectList Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }

            return projectList;
        }

        /// <summary>
        /// Works like GetProjectList but keeps only rows with ACTIVE 'Y'.
        /// </summary>
        public async Task<List<string>> GetActiveProjectList(string customer)
        {
            _logger.LogInformation("GetActiveProjectList : Started");
            List<string> projectList = new List<string>();

            await OpenConnection();
            try
            {
                var command = Connection.CreateCommand();

                command.CommandText = @"SELECT PROJECT_NAME FROM SYSMON.APIRUN_PROJECT " +
                                    " WHERE ACTIVE = 'Y'";
                // The customer filter joins the existing WHERE clause with AND, through a
                // parameter.
                if (!String.IsNullOrEmpty(customer)){
                    command.CommandText += " AND CUSTOMER = @customer";
                    command.Parameters.AddWithValue("@customer", customer);
                }

                _logger.LogInformation("GetActiveProjectList statement :{commandText}", command.CommandText);

                var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync()){
                    projectList.Add(mdr["PROJECT_NAME"].ToString());
                }
                await mdr.CloseAsync();

                _logger.LogInformation("GetActiveProjectList : Ended");



            }
            catch (MySqlException ex){
                _logger.LogError("GetActiveProjectList Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }finally { 
                await CloseConnection();
            }

            return projectList;
        }

        /// <summary>
        /// Runs the given SQL text and returns the whole result as a DataTable, closing the
        /// connection before the caller reads it. The text runs exactly as given, with no
        /// parameters, so callers must put any values into it already escaped. Any exception type
        /// is logged here, not only MySqlException.
        /// </summary>
        public async Task<DataTable> Dt(string statement)
        {
            DataTable dt = new DataTable();
            await OpenConnection();
            // The adapter uses the Connection opened just above. FillAsync reads every row into dt
            // before it returns, so the close in finally does not affect the result.
            MySqlDataAdapter sda = new MySqlDataAdapter(statement, Connection);
            try {
                dt.Reset();
                await sda.FillAsync(dt);
                return dt;
            }
            catch (Exception ex){
                _logger.LogError("Dt Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally {
                await CloseConnection();
            }
        }

       
        /// <summary>
        /// Runs statement text with no parameters and returns the affected-row count from
        /// ExecuteNonQueryAsync. The connection closes in finally before the using block disposes
        /// the command.
        /// </summary>
        public async Task<int> NonQueryAsync(string statement){
            await OpenConnection();
            using (MySqlCommand cmd = new MySqlCommand(statement, Connection))
            {
                try {
                    return await cmd.ExecuteNonQueryAsync();

                }catch(MySqlException ex) {
                    _logger.LogError("NonQueryAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                    throw;
                }
                finally {
                    await CloseConnection();
                }
            }
        }
        /// <summary>
        /// Runs a query and returns every row as an array of strings, one element per column in
        /// select order. The whole result is held in memory before the connection closes.
        /// </summary>
        public async Task<List<string[]>> Select(string statement){
            List<string[]> list = new List<string[]>();
            await OpenConnection();
            using (MySqlCommand cmd = new MySqlCommand(statement, Connection))
            {
                try{
                    DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                    while (await dataReader.ReadAsync())
                    {
                        string[] row = new string[dataReader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            // A SQL NULL arrives as DBNull, whose ToString is the empty string.
                            // Dates and numbers are formatted with the current culture.
                            row[i] = dataReader[i].ToString();
                        }

                        list.Add(row);
                    }
                    await dataReader.CloseAsync();
                }
                catch (MySqlException ex){
                    _logger.LogError("Select Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                    throw;
                }
                finally{
                    await CloseConnection();
                }
            }

            return list;
        }
        /// <summary>
        /// Runs a scalar query and parses the first column of the first row as an int, so SELECT
        /// COUNT(*) giving 42 returns 42.
        /// </summary>
        public async Task<int> Count(string statement){
            await OpenConnection();
            using (MySqlCommand cmd = new MySqlCommand(statement, Connection))
            {
                try{
                    // No row gives null and a NULL value gives the empty string; both reach
                    // int.Parse as "" and throw FormatException. So does a value such as 4.5, and
                    // a number beyond int range throws OverflowException. None of these is a
                    // MySqlException, so they pass out unlogged while the finally still closes the
                    // connection.
                    return int.Parse((await cmd.ExecuteScalarAsync())?.ToString() ?? "");
                }
                catch (MySqlException ex){
                    _logger.LogError("Count Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                    throw;
                }
                finally{
                    await CloseConnection();
                }
            }
        }

        /// <summary>
        /// Reads every row of APIRUN_ALERT_SETTING through Dt and maps the first six columns of
        /// each row to an AlertSetting, all as text. Any failure, not only a MySqlException, is
        /// logged and rethrown.
        /// </summary>
        public async Task<List<Models.SystemDTO.AlertSetting>> GetAlertSettingAsync(bool hostListEnabled){
            _logger.LogInformation("GetAlertSettingAsync : Started");
            List<Models.SystemDTO.AlertSetting> modelList = new List<Models.SystemDTO.AlertSetting>();

            try{
                string statement = "SELECT ALERT_TYPE, ALERT_NAME, ALERT_ENABLED, ALERT_DURATION, ALERT_WARNING, ALERT_CRITICAL";
                // With hostListEnabled true, ALERT_HOSTLIST is selected as a seventh column. The
                // mapping below reads by position up to the sixth column, so the first six must
                // stay in this order.
                if (hostListEnabled){
                    statement += ", ALERT_HOSTLIST";
                }
                statement += " FROM APIRUN_ALERT_SETTING";
                _logger.LogInformation("GetAlertSettingAsync statement : {statement}", statement);

                // Dt replaces Connection with a connection of its own and closes it. The using
                // block disposes the table once its rows have been copied into the models.
                using (DataTable dt = await Dt(statement)){
                    if (dt.Rows.Count > 0){
                        foreach (DataRow row in dt.Rows){
                            Models.SystemDTO.AlertSetting model = new Models.SystemDTO.AlertSetting();
                            // Columns are read by index, not by name. Reordering the SELECT
                            // changes which property each value lands in.
                            model.AlertType = row[0].ToString();
                            model.AlertName = row[1].ToString();
                            model.AlertEnabled = row[2].ToString();
                            model.AlertDuration = row[3].ToString();
                            model.AlertWarning = row[4].ToString();
                            model.AlertCritical = row[5].ToString();

                            modelList.Add(model);
                        }
                    }
                }
                _logger.LogInformation("GetAlertSettingAsync : Ended");


            }catch (Exception ex){
                _logger.LogError("GetAlertSettingAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }finally{
                // Runs after Dt's own close, so in the normal path it closes the same connection a
                // second time.
                await CloseConnection();
            }
            return modelList;
        }
#region "CLEAN UP"
        /// <summary>
        /// Follows the standard dispose pattern: it marks the object disposed and suppresses
        /// finalization. Connection is not closed here, because each data method closes its
        /// connection when it finishes.
        /// </summary>
        public void Dispose(){
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns at once on a repeat call and otherwise only records the disposal.
        /// </summary>
        protected virtual void Dispose(bool isDisposing){
            if (IsDisposed){
                return;
            }

            IsDisposed = true;
        }

        
        #endregion
    }
}
