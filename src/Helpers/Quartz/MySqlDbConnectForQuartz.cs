/*
 * Wraps one MySqlConnection built from a connection string and uses it for schema setup and
 * read-only monitoring queries against a MySQL or MariaDB server. Each query method opens the
 * shared Connection if it is not already open, runs its SQL, and closes the connection in a
 * finally block, so callers need no open or close calls of their own. Results come back as model
 * lists, a DataTable, a number or a true flag. Methods that take a version string expect the text
 * returned by GetMySqlVersionAsync and switch to MariaDB-specific SQL or column handling when it
 * contains "MariaDB". Some methods call Dt or GetInnoDbLockWaitsAsync partway through; those inner
 * calls close the shared connection when they return, and the next step reopens it.
 */
using Dapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using MySql.Data.MySqlClient;
using System.Data;
using System.Text.Json;

namespace AIAgentServer.Helpers.Quartz
{
    /// <summary>
    /// An instance owns one MySqlConnection for its whole lifetime. Methods open and close that
    /// same object on each call instead of creating new connections, so overlapping calls on one
    /// instance all work through the same Connection and its open or closed state.
    /// </summary>
    public class MySqlDbConnectForQuartz : IDisposable
    {

        /// <summary>
        /// Only Dispose(bool) reads and sets this flag. No query method checks it.
        /// </summary>
        private bool IsDisposed = false;

        /// <summary>
        /// Created by Initialize and left closed. It stays null when ConnectionString is null or
        /// empty; the first OpenConnection call then throws NullReferenceException, which its
        /// MySqlException handler does not catch or log.
        /// </summary>
        public MySqlConnection Connection { get; set; }
        /// <summary>
        /// Read only by Initialize, so changing it later has no effect on Connection until
        /// Initialize runs again.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// One NLog logger for the class, named after it by GetCurrentClassLogger and shared by
        /// every method's Debug and Error messages.
        /// </summary>
        private readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Stores the string and builds the connection immediately without opening it. Any
        /// exception from building the connection therefore surfaces from this constructor, after
        /// Initialize has logged it.
        /// </summary>
        public MySqlDbConnectForQuartz(string connectionString)
        {
            ConnectionString = connectionString;
            // Must run after ConnectionString is assigned, because Initialize reads that property
            // to decide whether to create the connection.
            Initialize();
        }



        /// <summary>
        /// 초기화  
        /// </summary>
        public void Initialize()
        {
            try
            {
                // A null or empty string skips creation and leaves Connection as it was, which is
                // null on the first call.
                if (!string.IsNullOrEmpty(ConnectionString))
                {
                    // Only builds the object; no network connection is made until OpenConnection
                    // or OpenConnectionSync runs.
                    Connection = new MySqlConnection(ConnectionString);

                }
            }
            catch (Exception ex)
            {
                // Because + binds tighter than ??, this logs only the inner exception's message
                // when there is one, and otherwise the outer message followed by CRLF and the
                // stack trace. The other handlers in this class use the same expression.
                _logger.Error("Initialize Error : " + (ex.InnerException?.Message ?? ex.Message+"\r\n"+ex.StackTrace));
                // A bare throw rethrows the same exception with its original stack trace, so the
                // caller still sees the failure after it has been logged.
                throw;
            }
        }

   

        /// <summary>
        /// Open Connection
        /// </summary>
        public async Task OpenConnection()
        {
            try
            {

                // An already-open connection is left alone. This lets a method that has opened the
                // connection call Dt or another query method, whose own OpenConnection then does
                // nothing.
                if (Connection.State != ConnectionState.Open)
                {
                    // Only MySqlException is caught and logged. Other failures, such as a null
                    // Connection, propagate without a log entry.
                    await Connection.OpenAsync();
                }
            }
            catch (MySqlException ex)
            {
                _logger.Error("OpenConnection Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

        }

        /// <summary>
        /// Open Connection
        /// </summary>
        public void OpenConnectionSync()
        {
            try
            {

                // Blocking twin of OpenConnection with the same skip-if-open rule. DtSync relies
                // on it.
                if (Connection.State != ConnectionState.Open)
                {
                    Connection.Open();
                }
            }
            catch (MySqlException ex)
            {
                _logger.Error("OpenConnection Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

        }

        /// <summary>
        /// Close Connection
        /// </summary>
        public async Task CloseConnection()
        {
            try
            {
                // Only null is checked. ADO.NET allows Close on an already-closed connection, so
                // the repeated close calls that follow nested Dt calls go through without error.
                if (Connection != null)
                {
                    // Closing returns the connection to the driver's pool when pooling is on, so
                    // the next OpenConnection on this instance reuses it without a fresh login.
                    await Connection.CloseAsync();
                }

            }
            catch (MySqlException ex)
            {
                _logger.Error("CloseConnection Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

        }

        /// <summary>
        /// Close Connection
        /// </summary>
        public void CloseConnectionSync()
        {
            try
            {
                // Blocking twin of CloseConnection, used by DtSync's finally.
                if (Connection != null)
                {
                    Connection.Close();
                }

            }
            catch (MySqlException ex)
            {
                _logger.Error("CloseConnection Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }

        }



        /// <summary>
        /// GetSchemaList
        /// </summary>
        public async Task<List<string>> GetSchemaList()
        {
            // Returns the names of user schemas found on the server. The list is empty when none
            // qualify.
            _logger.Debug("GetSchemaList : Started");
            List<string> projectList = new List<string>();


            // The connection is opened before the try, so a failed open skips the finally; the
            // connection was never opened in that case, so nothing needs closing. The other query
            // methods follow the same pattern.
            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();
                // Schemas are found through INFORMATION_SCHEMA.COLUMNS, so a schema with no table
                // or view columns, such as a freshly created empty database, is not listed. The
                // NOT IN list drops the server's system schemas and the sakila and world sample
                // schemas. DISTINCT and GROUP BY each reduce the result to one row per schema.
                command.CommandText = "SELECT DISTINCT TABLE_SCHEMA " +
                                        "FROM  INFORMATION_SCHEMA.COLUMNS " +
                                        " WHERE TABLE_SCHEMA NOT IN ('performance_schema', 'mysql','information_schema','sakila', 'sys','world') " +
                                        "GROUP BY TABLE_SCHEMA";
                
                _logger.Debug("SchemaList statement :" + command.CommandText);

                // The using declaration disposes the reader at the end of the try scope. The
                // explicit CloseAsync below releases it earlier, before the finally closes the
                // connection.
                using var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync())
                {
                    projectList.Add(mdr["TABLE_SCHEMA"].ToString());
                }
                await mdr.CloseAsync();

                _logger.Debug("GetSchemaList : Ended");
                return projectList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetSchemaList Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                // Runs after the return value has been computed and also after a rethrow, so the
                // connection is closed on every outcome of the try.
                await CloseConnection();
            }
            
        }

        /// <summary>
        /// CreateSchema
        /// </summary>
        public async Task<Boolean> CreateSchema(string dbName)
        {

            // Opened first because BeginTransaction needs an open connection.
            await OpenConnection();
            MySqlCommand command = Connection.CreateCommand();


            MySqlTransaction myTrans = null;
            // The transaction is started outside the try, so a failure here is not logged by the
            // handler below and does not reach the finally.
            myTrans = Connection.BeginTransaction();

            try
            {
                command.Connection = Connection;
                command.Transaction = myTrans;

               
                // Backticks inside the name are doubled so it stays a single quoted identifier:
                // a`b becomes `a``b`. IF NOT EXISTS lets a repeat call with an existing name
                // succeed. A null name concatenates as nothing, leaving an empty pair of
                // backticks.
                command.CommandText = "CREATE DATABASE IF NOT EXISTS `" + dbName?.Replace("`", "``") + "`";
                await command.ExecuteNonQueryAsync();

                // Commit is reached only when the CREATE DATABASE statement returned without a
                // MySqlException.
                myTrans.Commit();

            }
            catch (MySqlException ex)
            {
                // Uses NLog's message template, so the message and the failing statement are
                // passed as structured properties instead of being concatenated into the text.
                _logger.Error("CreateSchema Error : {message} {commandText}", ex.Message, command.CommandText);
                myTrans.Rollback();
                throw;
            }
            finally
            {
                await CloseConnection();
            }

            // Reached only when no exception escaped, so the method returns true or throws. It
            // never returns false.
            return true;

        }

        /// <summary>
        /// CreateTable
        /// </summary>
        public async Task<Boolean> CreateTable(string dbName)
        {

            // Opened before BeginTransaction for the same reason as in CreateSchema. Every
            // statement below then runs on this one open connection.
            await OpenConnection();
            MySqlCommand command = Connection.CreateCommand();


            MySqlTransaction myTrans = null;
            myTrans = Connection.BeginTransaction();

            try
            {
                command.Connection = Connection;
                command.Transaction = myTrans;
                
                // dbName only chooses which set of tables to create. The statements carry no
                // schema prefix, so the tables go into the connection's current database. The
                // comparison is exact and case-sensitive; any other value runs no statement,
                // commits the empty transaction and still returns true.
                if (dbName == "metrictrend") 
                {
                    
                    // This statement and the two after it have no IF NOT EXISTS. If
                    // APIRUN_METRIC_TREND, APIRUN_EXCEPTION_GUIDES or ALERT already exists, the
                    // server raises a MySqlException and the remaining statements in the branch do
                    // not run.
                    command.CommandText = @"CREATE TABLE `APIRUN_METRIC_TREND` (`ID` INT NOT NULL AUTO_INCREMENT,`UUID` VARCHAR(100) DEFAULT NULL,`PJT_NAME` VARCHAR(200) DEFAULT NULL,`REQUEST` MEDIUMTEXT DEFAULT NULL,`RESULT` MEDIUMTEXT DEFAULT NULL,`CREATED_DATE` datetime NOT NULL,PRIMARY KEY (`ID`),KEY `UUID_IDX` (`UUID`) USING BTREE) ENGINE =INNODB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync();

           

                    // The DEFAULT (UUID()) expression default gives each row a 36-character UUID
                    // key when the insert supplies none, which requires a server that accepts
                    // expression defaults. UPDATED_AT changes automatically on each update, and
                    // the FULLTEXT index covers type, message and root cause together for MATCH
                    // ... AGAINST searches.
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

                    await command.ExecuteNonQueryAsync();

                    // ALERT_ID is both the primary key and a separate unique key. The composite
                    // index lists CREATED_DATE first, so it serves lookups that filter or sort on
                    // creation date before entity type, level and user.
                    command.CommandText = "CREATE TABLE `ALERT` (" +
                                          "  `ALERT_ID` int NOT NULL AUTO_INCREMENT," +
                                          "  `USERNAME` varchar(45) NOT NULL," +
                                          "  `LEVEL` varchar(45) NOT NULL," +
                                          "  `ENTITY_TYPE` varchar(100) NOT NULL," +
                                          "  `ENTITY_KEY` varchar(45) NOT NULL," +
                                          "  `DESCRIPTION` varchar(200) NOT NULL," +
                                          "  `CREATED_DATE` datetime NOT NULL," +
                                          "  `READTYPE` varchar(2) NOT NULL," +
                                          "  PRIMARY KEY(`ALERT_ID`)," +
                                          "  UNIQUE KEY `ALERT_ID_UNIQUE` (`ALERT_ID`)," +
                                          "  KEY `idx_entity_type` (`CREATED_DATE`,`ENTITY_TYPE`,`LEVEL`,`USERNAME`)" +
                                          ") ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();
                }
                else if (dbName == "sysmon")
                {
                    // From here on every CREATE TABLE has IF NOT EXISTS, so an existing table is
                    // kept as it is and the statement succeeds. A table whose columns differ from
                    // the definition here is not altered.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_NOTICE` (" +
                            "  `NOTICE_ID` int NOT NULL AUTO_INCREMENT, " +
                            "`TITLE` varchar(200) NOT NULL, " +
                            "`MESSAGE` varchar(5000) NOT NULL, " +
                            "`CREATED_DATE` datetime NOT NULL, " +
                            "`UPDATED_DATE` datetime DEFAULT NULL, " +
                    "PRIMARY KEY(`NOTICE_ID`) " +
                    ") ENGINE = InnoDB";
                    await command.ExecuteNonQueryAsync();


                    // PROJECT_NAME is unique, so two projects cannot share a name. ACTIVE defaults
                    // to 'Y', the value GetActiveProjectList filters on, so a new project without
                    // an explicit flag counts as active.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_PROJECT` (" +
                                          "  `PROJECT_ID` int NOT NULL AUTO_INCREMENT," +
                                          "  `PROJECT_NAME` varchar(100) NOT NULL," +
                                          "  `ACTIVE` varchar(1) DEFAULT 'Y'," +
                                          "  `CUSTOMER` varchar(45) NOT NULL," +
                                          "  `CONTACT` varchar(45) NOT NULL," +
                                          "  `PUBLIC_KEY` varchar(200) DEFAULT NULL," +
                                          "  `LICENSE_INFO` varchar(2000) DEFAULT NULL," +
                                          "  `RUN_MODE` int DEFAULT '0'," +
                                          "  `UPDATED_DATE` datetime DEFAULT NULL," +
                                          "  PRIMARY KEY (`PROJECT_ID`)," +
                                          "  UNIQUE KEY `PROJECTS_ID_UNIQUE` (`PROJECT_ID`),UNIQUE KEY `PROJECTNAME_UNIQUE` (`PROJECT_NAME`)" +
                                          ") ENGINE=InnoDB";

                    await command.ExecuteNonQueryAsync();

                    // Each row pairs a PROJECT name with a HOST. There is no foreign key, so
                    // PROJECT is not checked against APIRUN_PROJECT.
                    command.CommandText = "CREATE TABLE IF NOT EXISTS `APIRUN_SYSTEM_MONITOR` ( " +
                        "`SM_ID` int NOT NULL AUTO_INCREMENT, " +
                        "`PROJECT` varchar(100) NOT NULL, " +
                        "`HOST` varchar(100) NOT NULL, " +
                        "`COMMENT` varchar(200) DEFAULT NULL, " +
                        "`CREATED_DATE` datetime NOT NULL," +
                            "`UPDATED_DATE` datetime DEFAULT NULL," +
                            "    PRIMARY KEY(`SM_ID`), UNIQUE KEY `SM_ID_UNIQUE` (`SM_ID`) ) ENGINE = InnoDB AUTO_INCREMENT=1 ";
                    await command.ExecuteNonQueryAsync();

                    // The QRTZ_ tables are created parent first: QRTZ_JOB_DETAILS before
                    // QRTZ_TRIGGERS, and QRTZ_TRIGGERS before the trigger tables whose foreign
                    // keys reference it. With foreign key checks on, InnoDB rejects a foreign key
                    // that points at a table that does not exist yet, so reordering these
                    // statements would make creation fail.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_JOB_DETAILS(SCHED_NAME VARCHAR(120) NOT NULL,JOB_GROUP VARCHAR(200) NOT NULL,DESCRIPTION VARCHAR(250) NULL,JOB_CLASS_NAME VARCHAR(250) NOT NULL,IS_DURABLE BOOLEAN NOT NULL,IS_NONCONCURRENT BOOLEAN NOT NULL,IS_UPDATE_DATA BOOLEAN NOT NULL,REQUESTS_RECOVERY BOOLEAN NOT NULL,JOB_DATA BLOB NULL,JOB_NAME VARCHAR(200) NOT NULL,PRIMARY KEY (SCHED_NAME,JOB_NAME,JOB_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    // The foreign key requires each trigger row to match an existing job row on
                    // (SCHED_NAME, JOB_NAME, JOB_GROUP). Fire, start and end times are stored as
                    // BIGINT numbers.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,JOB_NAME VARCHAR(200) NOT NULL,JOB_GROUP VARCHAR(200) NOT NULL,DESCRIPTION VARCHAR(250) NULL,NEXT_FIRE_TIME BIGINT(19) NULL,PREV_FIRE_TIME BIGINT(19) NULL,PRIORITY INTEGER NULL,TRIGGER_STATE VARCHAR(16) NOT NULL,TRIGGER_TYPE VARCHAR(8) NOT NULL,START_TIME BIGINT(19) NOT NULL,END_TIME BIGINT(19) NULL,CALENDAR_NAME VARCHAR(200) NULL,MISFIRE_INSTR SMALLINT(2) NULL,JOB_DATA BLOB NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,JOB_NAME,JOB_GROUP)REFERENCES QRTZ_JOB_DETAILS(SCHED_NAME,JOB_NAME,JOB_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    // This table and the cron, simple-property and blob trigger tables below each
                    // use QRTZ_TRIGGERS' three-column key as both primary key and foreign key.
                    // Each therefore holds at most one row per trigger, and that trigger row must
                    // exist first.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_SIMPLE_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,REPEAT_COUNT BIGINT(7) NOT NULL,REPEAT_INTERVAL BIGINT(12) NOT NULL,TIMES_TRIGGERED BIGINT(10) NOT NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();


                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_CRON_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,CRON_EXPRESSION VARCHAR(120) NOT NULL,TIME_ZONE_ID VARCHAR(80),PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();


                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_SIMPROP_TRIGGERS ( 
                          SCHED_NAME VARCHAR(120) NOT NULL,
                          TRIGGER_NAME VARCHAR(200) NOT NULL,
                          TRIGGER_GROUP VARCHAR(200) NOT NULL,
                          STR_PROP_1 VARCHAR(512) NULL,
                          STR_PROP_2 VARCHAR(512) NULL,
                          STR_PROP_3 VARCHAR(512) NULL,
                          INT_PROP_1 INT NULL,
                          INT_PROP_2 INT NULL,
                          LONG_PROP_1 BIGINT NULL,
                          LONG_PROP_2 BIGINT NULL,
                          DEC_PROP_1 NUMERIC(13,4) NULL,
                          DEC_PROP_2 NUMERIC(13,4) NULL,
                          BOOL_PROP_1 BOOLEAN NULL,
                          BOOL_PROP_2 BOOLEAN NULL,
                          TIME_ZONE_ID VARCHAR(80) NULL,
                          PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),
                   FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP) REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_BLOB_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,BLOB_DATA BLOB NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP),INDEX (SCHED_NAME,TRIGGER_NAME, TRIGGER_GROUP),FOREIGN KEY (SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)REFERENCES QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    // Calendars, paused trigger groups, fired triggers, scheduler state and locks
                    // declare no foreign keys, so their order among themselves does not matter.
                    // They only need to exist before the index statements that name them.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_CALENDARS (SCHED_NAME VARCHAR(120) NOT NULL,CALENDAR_NAME VARCHAR(200) NOT NULL,CALENDAR BLOB NOT NULL,PRIMARY KEY (SCHED_NAME,CALENDAR_NAME))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_PAUSED_TRIGGER_GRPS (SCHED_NAME VARCHAR(120) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,PRIMARY KEY (SCHED_NAME,TRIGGER_GROUP))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    // Fired-trigger rows are keyed by scheduler name and ENTRY_ID. JOB_NAME and
                    // JOB_GROUP are nullable here and carry no foreign key to QRTZ_JOB_DETAILS.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_FIRED_TRIGGERS (SCHED_NAME VARCHAR(120) NOT NULL,ENTRY_ID VARCHAR(140) NOT NULL,TRIGGER_NAME VARCHAR(200) NOT NULL,TRIGGER_GROUP VARCHAR(200) NOT NULL,INSTANCE_NAME VARCHAR(200) NOT NULL,FIRED_TIME BIGINT(19) NOT NULL,SCHED_TIME BIGINT(19) NOT NULL,PRIORITY INTEGER NOT NULL,STATE VARCHAR(16) NOT NULL,JOB_NAME VARCHAR(200) NULL,JOB_GROUP VARCHAR(200) NULL,IS_NONCONCURRENT BOOLEAN NULL,REQUESTS_RECOVERY BOOLEAN NULL,PRIMARY KEY (SCHED_NAME,ENTRY_ID))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    // Each scheduler instance has one row per (SCHED_NAME, INSTANCE_NAME), holding
                    // its last check-in time and interval as BIGINT numbers.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_SCHEDULER_STATE (SCHED_NAME VARCHAR(120) NOT NULL,INSTANCE_NAME VARCHAR(200) NOT NULL,LAST_CHECKIN_TIME BIGINT(19) NOT NULL,CHECKIN_INTERVAL BIGINT(19) NOT NULL,PRIMARY KEY (SCHED_NAME,INSTANCE_NAME))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    // One row per named lock within a scheduler name. LOCK_NAME is limited to 40
                    // characters.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS QRTZ_LOCKS (SCHED_NAME VARCHAR(120) NOT NULL,LOCK_NAME VARCHAR(40) NOT NULL,PRIMARY KEY (SCHED_NAME,LOCK_NAME))ENGINE=InnoDB";
                    await command.ExecuteNonQueryAsync();

                    // The CREATE INDEX statements have no IF NOT EXISTS. On a database where these
                    // indexes already exist, the first one raises a duplicate key name
                    // MySqlException, even though every CREATE TABLE above succeeded. The rest of
                    // this branch is then skipped and the error reaches the handler.
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_J_REQ_RECOVERY ON QRTZ_JOB_DETAILS(SCHED_NAME,REQUESTS_RECOVERY)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_J_GRP ON QRTZ_JOB_DETAILS(SCHED_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();
                    // Every index here starts with SCHED_NAME, like every key in this schema. Each
                    // one therefore serves lookups scoped to one scheduler name plus the listed
                    // columns, using the leftmost-prefix rule.
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_J ON QRTZ_TRIGGERS(SCHED_NAME,JOB_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_JG ON QRTZ_TRIGGERS(SCHED_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_C ON QRTZ_TRIGGERS(SCHED_NAME,CALENDAR_NAME)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_G ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_GROUP)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_STATE ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_N_STATE ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_N_G_STATE ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_GROUP,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_NEXT_FIRE_TIME ON QRTZ_TRIGGERS(SCHED_NAME,NEXT_FIRE_TIME)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_NFT_ST ON QRTZ_TRIGGERS(SCHED_NAME,TRIGGER_STATE,NEXT_FIRE_TIME)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_NFT_MISFIRE ON QRTZ_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_NFT_ST_MISFIRE ON QRTZ_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_T_NFT_ST_MISFIRE_GRP ON QRTZ_TRIGGERS(SCHED_NAME,MISFIRE_INSTR,NEXT_FIRE_TIME,TRIGGER_GROUP,TRIGGER_STATE)";
                    await command.ExecuteNonQueryAsync();
                    // These indexes on QRTZ_FIRED_TRIGGERS cover lookups by instance, by job and
                    // by trigger within one scheduler name. They must follow that table's creation
                    // above.
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_FT_TRIG_INST_NAME ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,INSTANCE_NAME)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_FT_INST_JOB_REQ_RCVRY ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,INSTANCE_NAME,REQUESTS_RECOVERY)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_FT_J_G ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,JOB_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_FT_JG ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,JOB_GROUP)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_FT_T_G ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,TRIGGER_NAME,TRIGGER_GROUP)";
                    await command.ExecuteNonQueryAsync();
                    command.CommandText = @"CREATE INDEX IDX_QRTZ_FT_TG ON QRTZ_FIRED_TRIGGERS(SCHED_NAME,TRIGGER_GROUP)";
                    await command.ExecuteNonQueryAsync();
                }
                
                
                
                // Reached only after every statement of the chosen branch ran without error. A
                // branch that was not matched commits an empty transaction.
                myTrans.Commit();

            }
            catch (MySqlException ex)
            {
                // CommandText is replaced just before each execute, so at this point it still
                // holds the statement that failed, and the log names the exact DDL that broke.
                _logger.Error("CreateTable Error : " + ex.Message+" "+command.CommandText);
                myTrans.Rollback();
                throw;
            }
            finally
            {
                await CloseConnection();
            }

            // As in CreateSchema, success always yields true and failure is reported only by the
            // rethrown exception.
            return true;

        }



        /// <summary>
        /// Get Project Name List
        /// </summary>
        public async Task<List<string>> GetActiveProjectList(string customer)
        {
            _logger.Debug("GetActiveProjectList : Started");
            List<string> projectList = new List<string>();


            // Opened outside the try, following the same pattern as the other query methods.
            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();
                // The table is named as SYSMON.APIRUN_PROJECT, so the query works whatever
                // database the connection string selects, as long as that schema exists. This is
                // the table defined by the sysmon branch of CreateTable.
                command.CommandText = "SELECT PROJECT_NAME FROM SYSMON.APIRUN_PROJECT " +
                                        " WHERE ACTIVE = 'Y'";

                // A null or empty customer adds no filter, so every active project is returned.
                // Otherwise the value is bound as the @customer parameter: with customer A the
                // text becomes WHERE ACTIVE = 'Y' AND CUSTOMER = @customer, with @customer set to
                // A.
                if(!string.IsNullOrEmpty(customer))
                {
                    command.CommandText += " AND CUSTOMER = @customer";
                    command.Parameters.AddWithValue("@customer", customer);
                }

                _logger.Debug("GetActiveProjectList statement :" + command.CommandText);

                using var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync())
                {
                    // PROJECT_NAME is NOT NULL in the table definition, so each row yields a real
                    // name. Because the column is unique, the list holds no duplicates.
                    projectList.Add(mdr["PROJECT_NAME"].ToString());
                }
                await mdr.CloseAsync();

                _logger.Debug("GetActiveProjectList : Ended");
                return projectList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetActiveProjectList Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }

        }

        /// <summary>
        /// Record set return.
        /// </summary>
        public async Task<DataTable> Dt(string statement)
        {


            // The table is created before the connection opens, so a failed open throws before the
            // adapter is built.
            DataTable dt = new DataTable();

            await OpenConnection();

            // The statement text is passed through unchanged, so callers supply complete SQL. The
            // adapter runs it on the already-open shared Connection.
            MySqlDataAdapter adapter = new MySqlDataAdapter(statement, Connection);

            try
            {

                dt.Reset();
                // FillAsync creates the columns from the result set and loads every row into
                // memory before returning, so the table stays usable after the finally closes the
                // connection. A statement that produces no result set leaves the table with no
                // columns or rows.
                await adapter.FillAsync(dt);
                return dt;

            }
            catch (Exception ex)
            {
                // Unlike most handlers in this class, this one catches every exception type, so
                // non-MySql failures are also logged before being rethrown.
                _logger.Error("Dt Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                // Because Dt closes the shared connection here, a caller that opened the
                // connection itself finds it closed once Dt returns. The caller's next query
                // reopens it through OpenConnection.
                await CloseConnection();
            }



        }

        /// <summary>
        /// Record set return.
        /// </summary>
        public DataTable DtSync(string statement)
        {


            // Blocking twin of Dt for callers that cannot await. It has the same open-fill-close
            // order and the same catch-all logging.
            DataTable dt = new DataTable();

            // Uses the synchronous open and close pair so no thread waits on an async call.
            OpenConnectionSync();

            MySqlDataAdapter adapter = new MySqlDataAdapter(statement, Connection);

            try
            {

                dt.Reset();
                // Fill loads all rows before the finally runs, so the returned table does not
                // depend on the connection staying open.
                adapter.Fill(dt);
                return dt;

            }
            catch (Exception ex)
            {
                _logger.Error("Dt Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                // Closes the shared connection even if the caller had opened it, as Dt does.
                CloseConnectionSync();
            }



        }



        /// <summary>
        /// NonQuery
        /// </summary>
        public async Task<int> NonQueryAsync(string statement)
        {

            // Runs the caller's statement as given, outside any explicit transaction.
            await OpenConnection();

            // The using declaration disposes the command when the method exits, after the finally
            // has closed the connection.
            using var cmd = new MySqlCommand(statement, Connection);

            try
            {

                // Returns the affected row count reported by the server for INSERT, UPDATE or
                // DELETE. Statements that touch no rows, such as DDL, report 0.
                var r = await cmd.ExecuteNonQueryAsync();

                return r;


            }
            catch (MySqlException ex)
            {

                // Logs with a structured template carrying the message and the full statement
                // text. The stack trace is not included, unlike most other handlers here.
                _logger.Error("NonQuery Error : {message}\r\n{statement}", ex.Message, statement);
                throw;
            }
            finally
            {
                await CloseConnection();
            }

        }

        /// <summary>
        /// Count
        /// </summary>
        public async Task<int> Count(string statement)
        {

            // The statement is expected to return a single value in its first column, as a SELECT
            // COUNT(*) does.
            await OpenConnection();

            using var cmd = new MySqlCommand(statement, Connection);
            try
            {
                // ExecuteScalarAsync reads only the first column of the first row. Any further
                // rows or columns are ignored.
                var count = await cmd.ExecuteScalarAsync();
                // A null scalar, returned when no row comes back, becomes an empty string. A
                // database NULL arrives as DBNull, whose ToString also gives an empty string.
                var sbCount = count == null ? "" : count.ToString();

                // A scalar of 42 becomes "42" and then 42. An empty string or a decimal such as
                // "3.5" makes int.Parse throw FormatException, and a value above int.MaxValue
                // throws OverflowException. Neither is a MySqlException, so both propagate
                // unlogged, although the finally still closes the connection.
                return int.Parse(sbCount);
            }
            catch (MySqlException ex)
            {

                // Only database errors reach this log line. Parse failures from the line above
                // bypass it.
                _logger.Error("Count Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }

        }

        /// <summary>
        /// Returns the server's VERSION() text, the value the version-taking methods below expect.
        /// MariaDB servers include "MariaDB" in this text, which is what those methods test for.
        /// </summary>
        public async Task<string> GetMySqlVersionAsync()
        {
            _logger.Debug("GetMySqlVersion : Started");
            // Stays empty if the query returns no row, so an empty string is returned in that
            // case.
            string version = string.Empty;

            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();
                command.CommandText = "SELECT VERSION() AS version";

                _logger.Debug("GetMySqlVersion statement :" + command.CommandText);

                using var mdr = await command.ExecuteReaderAsync();
                // VERSION() yields a single row, so the loop assigns once. With more rows, the
                // last one would win.
                while (await mdr.ReadAsync())
                {
                    version = mdr["version"].ToString();
                }
                await mdr.CloseAsync();

                _logger.Debug("GetMySqlVersion : Ended");
                return version;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetMySqlVersion Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }


        /// <summary>
        /// GetMySqlExecPlanAsync
        /// </summary>
        public async Task<List<MySqlExecPlan>> GetMySqlExecPlanAsync(string version, string statement)
        {

            List<MySqlExecPlan> execPlanList = new List<MySqlExecPlan>();


            // Opened here, so Dt's own OpenConnection finds the connection already open. Dt then
            // closes it on return, and the finally below closes it a second time, which is
            // harmless on a closed connection.
            await OpenConnection();
            try
            {

                // EXPLAIN is prefixed to the caller's text, so the statement must be one EXPLAIN
                // accepts, such as SELECT, INSERT, UPDATE, DELETE or REPLACE. Each row of the
                // traditional tabular plan becomes one MySqlExecPlan.
                string cmd_str = "explain " + statement;
                _logger.Debug("GetMySqlExecPlanAsync statement :" + cmd_str);

                var dt = await Dt(cmd_str);
                // A plan with no rows returns an empty list rather than null.
                if (dt.Rows.Count > 0 && dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        MySqlExecPlan execplan = new MySqlExecPlan();
                        execplan.Id = dr["id"].ToString();
                        execplan.SelectType = dr["select_type"].ToString();
                        execplan.Table = dr["table"].ToString();
                        // A plain MariaDB EXPLAIN returns no partitions or filtered column, and
                        // DataRow's string indexer throws ArgumentException for a missing column.
                        // Those two fields are therefore set to empty for MariaDB instead of being
                        // read. The test is a case-sensitive substring match on version, which
                        // must not be null once rows exist.
                        if (version.Contains("MariaDB"))
                        {
                            execplan.Partitions = string.Empty;
                        }
                        else
                        {
                            execplan.Partitions = dr["partitions"].ToString();
                        }

                        execplan.Type = dr["type"].ToString();
                        execplan.PossibleKeys = dr["possible_keys"].ToString();
                        execplan.Key = dr["key"].ToString();
                        execplan.KeyLen = dr["key_len"].ToString();
                        execplan.Ref = dr["ref"].ToString();
                        // Every value is kept as text. A NULL column, such as key when no index is
                        // chosen, becomes an empty string through DBNull's ToString.
                        execplan.Rows = dr["rows"].ToString();

                        // Second use of the same MariaDB test, this time for the filtered column.
                        if (version.Contains("MariaDB")) 
                        {
                            execplan.Filtered = string.Empty;
                        }
                        else 
                        {
                            execplan.Filtered = dr["filtered"].ToString();
                        }
                        // Looked up as "Extra" with a capital E, matching the column name EXPLAIN
                        // produces. DataTable lookups fall back to a case-insensitive match
                        // anyway.
                        execplan.Extra = dr["Extra"].ToString();

                        execPlanList.Add(execplan);

                    }

                }
               


                _logger.Debug("GetMySqlExecPlanAsync : Ended");
                return execPlanList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetMySqlExecPlanAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetMySqlExecPlanTreeAsync
        /// </summary>
        public async Task<List<MySqlExecPlan>> GetMySqlExecPlanTreeAsync(string version, string statement)
        {

            List<MySqlExecPlan> execPlanList = new List<MySqlExecPlan>();


            // Opened here for the same reason as in GetMySqlExecPlanAsync: Dt finds it open,
            // closes it when it returns, and the finally closes it again.
            await OpenConnection();
            try
            {

                // FORMAT=TREE output is a single EXPLAIN column of text, not the tabular columns
                // read below.
                string cmd_str = "explain format=tree " + statement;
                _logger.Debug("GetMySqlExecPlanTreeAsync statement :" + cmd_str);

                var dt = await Dt(cmd_str);
                if (dt.Rows.Count > 0 && dt != null)
                {
                    // The column count is fixed for the whole result, so every row takes the same
                    // path below. MySQL returns the tree as a single row, so the list then holds
                    // one entry whose only filled field is Extra.
                    foreach (DataRow dr in dt.Rows)
                    {
                        MySqlExecPlan execplan = new MySqlExecPlan();
                        // A single EXPLAIN column holds the plan as text; it is kept in Extra.
                        if (dt.Columns.Count == 1)
                        {
                            execplan.Extra = dr[0].ToString();
                            execPlanList.Add(execplan);
                            continue;
                        }
                        // Reached only when the result has more than one column. The row is then
                        // mapped exactly as in GetMySqlExecPlanAsync, including the MariaDB
                        // handling of partitions and filtered.
                        execplan.Id = dr["id"].ToString();
                        execplan.SelectType = dr["select_type"].ToString();
                        execplan.Table = dr["table"].ToString();
                        if (version.Contains("MariaDB"))
                        {
                            execplan.Partitions = string.Empty;
                        }
                        else
                        {
                            execplan.Partitions = dr["partitions"].ToString();
                        }

                        execplan.Type = dr["type"].ToString();
                        execplan.PossibleKeys = dr["possible_keys"].ToString();
                        execplan.Key = dr["key"].ToString();
                        execplan.KeyLen = dr["key_len"].ToString();
                        execplan.Ref = dr["ref"].ToString();
                        execplan.Rows = dr["rows"].ToString();

                        if (version.Contains("MariaDB"))
                        {
                            execplan.Filtered = string.Empty;
                        }
                        else
                        {
                            execplan.Filtered = dr["filtered"].ToString();
                        }
                        execplan.Extra = dr["Extra"].ToString();

                        execPlanList.Add(execplan);

                    }

                }

                _logger.Debug("GetMySqlExecPlanTreeAsync : Ended");
                return execPlanList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetMySqlExecPlanTreeAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }



        /// <summary>
        /// GetMySqlExecPlanAnalyzeAsync
        /// </summary>
        public async Task<List<MySqlExecPlan>> GetMySqlExecPlanAnalyzeAsync(string version, string statement)
        {

            List<MySqlExecPlan> execPlanList = new List<MySqlExecPlan>();


            // Opened before Dt for the same reason as in the other plan methods. Dt closes it on
            // return and the finally closes it again.
            await OpenConnection();
            try
            {

                // EXPLAIN ANALYZE runs the statement and reports measured timings. The call
                // therefore takes at least as long as the statement itself, and its cost is the
                // statement's real cost.
                string cmd_str = "explain analyze " + statement;
                _logger.Debug("GetMySqlExecPlanAnalyzeAsync statement :" + cmd_str);

                var dt = await Dt(cmd_str);
                if (dt.Rows.Count > 0 && dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        MySqlExecPlan execplan = new MySqlExecPlan();
                        // A single EXPLAIN column holds the plan as text; it is kept in Extra.
                        if (dt.Columns.Count == 1)
                        {
                            execplan.Extra = dr[0].ToString();
                            execPlanList.Add(execplan);
                            continue;
                        }
                        // Reached only when the result has more than one column, and mapped as in
                        // GetMySqlExecPlanAsync.
                        execplan.Id = dr["id"].ToString();
                        execplan.SelectType = dr["select_type"].ToString();
                        execplan.Table = dr["table"].ToString();
                        if (version.Contains("MariaDB"))
                        {
                            execplan.Partitions = string.Empty;
                        }
                        else
                        {
                            execplan.Partitions = dr["partitions"].ToString();
                        }

                        execplan.Type = dr["type"].ToString();
                        execplan.PossibleKeys = dr["possible_keys"].ToString();
                        execplan.Key = dr["key"].ToString();
                        execplan.KeyLen = dr["key_len"].ToString();
                        execplan.Ref = dr["ref"].ToString();
                        execplan.Rows = dr["rows"].ToString();

                        if (version.Contains("MariaDB"))
                        {
                            execplan.Filtered = string.Empty;
                        }
                        else
                        {
                            execplan.Filtered = dr["filtered"].ToString();
                        }
                        execplan.Extra = dr["Extra"].ToString();

                        execPlanList.Add(execplan);

                    }

                }

                _logger.Debug("GetMySqlExecPlanAnalyzeAsync : Ended");
                return execPlanList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetMySqlExecPlanAnalyzeAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetMySqlGlobalStatusAsync
        /// </summary>
        public async Task<MySqlMetric> GetMySqlGlobalStatusAsync(string version)
        {
            _logger.Debug("GetMySqlGlobalStatusAsync : Started");

            MySqlMetric mySqlMetric = new MySqlMetric();

            await OpenConnection();
            try
            {
                // MariaDB exposes global_status in information_schema and MySQL in
                // performance_schema. Both have the VARIABLE_NAME and VARIABLE_VALUE columns read
                // here.
                string schema = version.Contains("MariaDB") ? "information_schema" : "performance_schema";


                // ORDER BY FIELD sorts rows by the position of VARIABLE_NAME in its argument list.
                // That list has the same order as the IN list, so the row index below identifies
                // each variable without reading VARIABLE_NAME.
                string cmd_str = "SELECT VARIABLE_VALUE " +
                                    " FROM " + schema + ".global_status " +
                                    " WHERE VARIABLE_NAME IN ('Aborted_connects','Connections','Innodb_buffer_pool_read_requests','Innodb_buffer_pool_reads','Innodb_pages_read','Innodb_pages_written','Innodb_dblwr_writes','Innodb_buffer_pool_pages_flushed','Max_used_Connections','Queries','Questions','Slow_queries','Threads_connected','Uptime')" +
                                    " ORDER BY FIELD(VARIABLE_NAME, 'Aborted_connects','Connections','Innodb_buffer_pool_read_requests','Innodb_buffer_pool_reads','Innodb_pages_read','Innodb_pages_written','Innodb_dblwr_writes','Innodb_buffer_pool_pages_flushed','Max_used_Connections','Queries','Questions','Slow_queries','Threads_connected','Uptime')";


                _logger.Debug("GetMySqlGlobalStatusAsync statement :" + cmd_str);

                // Dt closes the shared connection on return, and the next Dt call reopens it.
                var dt = await Dt(cmd_str);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Row i maps to the i-th name in the list: 0 is Aborted_connects, 8 is
                    // Max_used_Connections and 13 is Uptime. The mapping assumes all fourteen
                    // names came back. If one were absent, every later value would land in the
                    // field before its own, and the last field would stay unset.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (i == 0)
                        {
                            mySqlMetric.AbortedConnects = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 1)
                        {
                            mySqlMetric.Connections = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 2)
                        {
                            mySqlMetric.Innodb_buffer_pool_read_requests = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 3)
                        {
                            mySqlMetric.Innodb_buffer_pool_reads = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 4)
                        {
                            mySqlMetric.Innodb_page_read = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 5)
                        {
                            mySqlMetric.Innodb_pages_written = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 6)
                        {
                            mySqlMetric.Innodb_dblwr_writes = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 7)
                        {
                            mySqlMetric.Innodb_buffer_pool_pages_flushed = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 8)
                        {
                            mySqlMetric.MaxUsedConnections = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 9)
                        {
                            mySqlMetric.Queries = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 10)
                        {
                            mySqlMetric.Question = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 11)
                        {
                            mySqlMetric.SlowQueries = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 12)
                        {
                            mySqlMetric.ThreadsConnected = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                        else if (i == 13)
                        {
                            mySqlMetric.UpTime = dt.Rows[i]["VARIABLE_VALUE"].ToString();
                        }
                    }
                }

                // SHOW VARIABLES returns Variable_name and Value columns. The LIKE pattern has no
                // wildcard, so it matches only the max_connections row.
                cmd_str = "SHOW Variables like 'max_connections'";

                _logger.Debug("GetGlobalStatus maxConnections statement :" + cmd_str);

                // Rows[0] is that single row. The using block disposes the DataTable once the
                // value has been copied out.
                using (var dtMax = await Dt(cmd_str))
                {
                    mySqlMetric.MaxConnections = dtMax.Rows[0]["Value"].ToString();
                }

                // Runs on this same instance, so it reopens the connection Dt just closed and
                // closes it again. LockHolderCount is the number of rows in sys.innodb_lock_waits,
                // so a session blocking two waiters counts twice.
                var lockList = await GetInnoDbLockWaitsAsync();
                mySqlMetric.LockHolderCount = lockList.Count.ToString();
           


                _logger.Debug("GetMySqlGlobalStatusAsync : Ended");
                return mySqlMetric;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetMySqlGlobalStatusAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetMySqlProcessListAsync
        /// </summary>
        public async Task<List<MySqlProcessList>> GetMySqlProcessListAsync(string version)
        {

            _logger.Debug("GetMySqlProcessListAsync : Started");

            List<MySqlProcessList> processListList = new List<MySqlProcessList>();

            // Opened once here. Only one of the two branches below runs, and neither calls another
            // method that would close the connection early.
            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();

                // The MariaDB query leaves out THREAD_OS_ID and names the threads table in lower
                // case. ThreadOsId is therefore filled only on the MySQL path and stays unset for
                // MariaDB.
                if (version.Contains("MariaDB"))
                {
                    // Joins each foreground thread to its current wait event, so threads with no
                    // row in events_waits_current are not listed, and those with a null
                    // PROCESSLIST_STATE are filtered out. TIMER_WAIT is in picoseconds, so
                    // dividing by 10^12 gives seconds: 2,500,000,000,000 becomes 2.5. The
                    // longest-running threads come first, ordered by PROCESSLIST_TIME.
                    command.CommandText = @"SELECT     th.THREAD_ID,    PROCESSLIST_USER,    PROCESSLIST_HOST,    PROCESSLIST_DB,    PROCESSLIST_TIME,    PROCESSLIST_STATE,    PROCESSLIST_INFO,    EVENT_NAME,    TIMER_WAIT/1000000000000 AS Avg_Wait_Time
FROM performance_schema.threads th
JOIN performance_schema.events_waits_current wc
  ON th.thread_id = wc.thread_id
WHERE TYPE <> 'BACKGROUND' AND PROCESSLIST_STATE is not null 
ORDER BY PROCESSLIST_TIME DESC";
                    _logger.Debug("GetMySqlProcessListAsync statement :" + command.CommandText);

                    // The reader is declared inside this branch, so it is disposed when the branch
                    // ends, before the debug log and the return.
                    using var mdr = await command.ExecuteReaderAsync();
                    while (await mdr.ReadAsync())
                    {
                        MySqlProcessList processList = new MySqlProcessList();
                        processList.Id = mdr["THREAD_ID"].ToString();
                        processList.User = mdr["PROCESSLIST_USER"].ToString();
                        processList.Host = mdr["PROCESSLIST_HOST"].ToString();
                        processList.Db = mdr["PROCESSLIST_DB"].ToString();
                        processList.Time = mdr["PROCESSLIST_TIME"].ToString();
                        processList.State = mdr["PROCESSLIST_STATE"].ToString();
                        processList.Info = mdr["PROCESSLIST_INFO"].ToString();
                        processList.EventName = mdr["EVENT_NAME"].ToString();
                        processList.AvgWaitTime = mdr["Avg_Wait_Time"].ToString();
                        processListList.Add(processList);
                    }
                    await mdr.CloseAsync();
                }
                else
                {
                    // Same columns, join and filters as the MariaDB query, plus THREAD_OS_ID.
                    command.CommandText = @"SELECT 	th.THREAD_ID,
	PROCESSLIST_USER,
	PROCESSLIST_HOST,
	PROCESSLIST_DB,
	PROCESSLIST_TIME,
	PROCESSLIST_STATE,
	PROCESSLIST_INFO,
    THREAD_OS_ID,
   	EVENT_NAME,
       TIMER_WAIT/1000000000000 AS Avg_Wait_Time
FROM performance_schema.THREADS th
JOIN performance_schema.events_waits_current wc
  ON th.thread_id = wc.thread_id
WHERE TYPE <> 'BACKGROUND' AND PROCESSLIST_STATE is not null 
ORDER BY PROCESSLIST_TIME DESC";
                    _logger.Debug("GetMySqlProcessListAsync statement :" + command.CommandText);

                    using var mdr = await command.ExecuteReaderAsync();
                    while (await mdr.ReadAsync())
                    {
                        MySqlProcessList processList = new MySqlProcessList();
                        processList.Id = mdr["THREAD_ID"].ToString();
                        processList.User = mdr["PROCESSLIST_USER"].ToString();
                        processList.Host = mdr["PROCESSLIST_HOST"].ToString();
                        processList.Db = mdr["PROCESSLIST_DB"].ToString();
                        processList.Time = mdr["PROCESSLIST_TIME"].ToString();
                        processList.State = mdr["PROCESSLIST_STATE"].ToString();
                        processList.Info = mdr["PROCESSLIST_INFO"].ToString();
                        // Read only on this path, because the MariaDB query has no such column and
                        // the reader would throw for it.
                        processList.ThreadOsId = mdr["THREAD_OS_ID"].ToString();
                        processList.EventName = mdr["EVENT_NAME"].ToString();
                        processList.AvgWaitTime = mdr["Avg_Wait_Time"].ToString();
                        processListList.Add(processList);
                    }
                    await mdr.CloseAsync();
                }
                


                _logger.Debug("GetMySqlProcessListAsync : Ended");
                return processListList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetProcessList Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetMySqlTimeZoneListAsync
        /// </summary>
        public async Task<List<MySqlTimeZone>> GetMySqlTimeZoneListAsync()
        {

            _logger.Debug("GetMySqlTimeZoneListAsync : Started");

            List<MySqlTimeZone> mySqlTimeZoneList = new List<MySqlTimeZone>();

            await OpenConnection();
            try
            {

                // The command is disposed by its using block before the finally closes the
                // connection.
                using (MySqlCommand command = Connection.CreateCommand())
                {
                    // Returns one row holding the global, session and operating-system time-zone
                    // settings. A global or session value of SYSTEM means the server follows the
                    // zone reported in sys.
                    command.CommandText = "SELECT @@global.time_zone As gbl, @@session.time_zone As ses,@@system_time_zone  As sys";
                    _logger.Debug("GetMySqlTimeZoneListAsync statement :" + command.CommandText);

                    using var mdr = await command.ExecuteReaderAsync();
                    // The query yields exactly one row, so the list normally has one element.
                    while (await mdr.ReadAsync())
                    {
                        MySqlTimeZone timeZone = new MySqlTimeZone();
                        timeZone.Global = mdr["gbl"].ToString();
                        timeZone.Session = mdr["ses"].ToString();
                        timeZone.System = mdr["sys"].ToString();

                        mySqlTimeZoneList.Add(timeZone);
                    }
                    await mdr.CloseAsync();
                }


                _logger.Debug("GetMySqlTimeZoneListAsync : Ended");
                return mySqlTimeZoneList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetMySqlTimeZoneListAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetEventStatementSummaryByDigestAsync
        /// </summary>
        public async Task<List<EventStatementSummaryByDigest>> GetEventStatementSummaryByDigestAsync(string version, string startTime, string endTime)
        {

            _logger.Debug("GetEventStatementSummaryByDigestAsync : Started");

            List<EventStatementSummaryByDigest> eventStatementSummaryByDigestsList = new List<EventStatementSummaryByDigest>();

            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();

                // MariaDB uses DIGEST_TEXT, the normalized statement with literals replaced, while
                // MySQL uses QUERY_SAMPLE_TEXT, one real statement seen for that digest. Both are
                // aliased as query, so the mapping below reads a single column name on either
                // path.
                if (version.Contains("MariaDB"))
                {
                    // Timers are in picoseconds: SUM and MAX are divided by 10^12 and shown as
                    // hh:mm:ss by SEC_TO_TIME, while AVG divided by 10^9 gives milliseconds, so
                    // 3,000,000,000 becomes 3. full_scan is '*' when any execution used no index
                    // or no good index. ratio is a digest's share of the total wait over every
                    // digest in the window, taken before LIMIT 20 applies, so the 20 ratios need
                    // not add up to 100. For example, 30 out of 120 gives 25.
                    command.CommandText = "SELECT SCHEMA_NAME as schema_name, " +
                            " DIGEST_TEXT AS query," +
                            " IF(SUM_NO_GOOD_INDEX_USED > 0 OR SUM_NO_INDEX_USED > 0, '*', '') AS full_scan," +
                            " COUNT_STAR AS exec_count," +
                            " SUM_ERRORS AS err_count," +
                            " SUM_WARNINGS AS warn_count," +
                            " SEC_TO_TIME(SUM_TIMER_WAIT/1000000000000) AS exec_time_total," +
                            " SEC_TO_TIME(MAX_TIMER_WAIT/1000000000000) AS exec_time_max," +
                            " (AVG_TIMER_WAIT/1000000000) AS exec_time_avg_ms," +
                            " SUM_ROWS_SENT AS rows_sent," +
                            " ROUND(SUM_ROWS_SENT / COUNT_STAR) AS rows_sent_avg," +
                            " SUM_ROWS_EXAMINED AS rows_scanned," +
                            " DIGEST AS digest" +
                            ", ROUND(SUM_TIMER_WAIT/SUM(SUM_TIMER_WAIT)  OVER () *100,0) AS ratio " +
                            "     FROM performance_schema.events_statements_summary_by_digest AS b" +
                            "     WHERE LAST_SEEN BETWEEN @startTime" +
                            " AND @endTime" +
                            "     ORDER BY  (AVG_TIMER_WAIT/1000000000)" +
                            " DESC LIMIT 20";
                }
                else
                {
                    // Same columns, window and ordering as the MariaDB query. Only the query text
                    // column and the missing table alias differ.
                    command.CommandText = "SELECT SCHEMA_NAME as schema_name, " +
                            " QUERY_SAMPLE_TEXT as query, " +
                            " IF(SUM_NO_GOOD_INDEX_USED > 0 OR SUM_NO_INDEX_USED > 0, '*', '') AS full_scan," +
                            " COUNT_STAR AS exec_count," +
                            " SUM_ERRORS AS err_count," +
                            " SUM_WARNINGS AS warn_count," +
                            " SEC_TO_TIME(SUM_TIMER_WAIT/1000000000000) AS exec_time_total," +
                            " SEC_TO_TIME(MAX_TIMER_WAIT/1000000000000) AS exec_time_max," +
                            " (AVG_TIMER_WAIT/1000000000) AS exec_time_avg_ms," +
                            " SUM_ROWS_SENT AS rows_sent," +
                            " ROUND(SUM_ROWS_SENT / COUNT_STAR) AS rows_sent_avg," +
                            " SUM_ROWS_EXAMINED AS rows_scanned," +
                            " DIGEST AS digest" +
                            ", ROUND(SUM_TIMER_WAIT/SUM(SUM_TIMER_WAIT)  OVER () *100,0) AS ratio " +
                            "     FROM performance_schema.events_statements_summary_by_digest" +
                            "     WHERE LAST_SEEN BETWEEN @startTime" +
                            " AND @endTime" +
                            "     ORDER BY  (AVG_TIMER_WAIT/1000000000)" +
                            " DESC LIMIT 20";
                }

                // Both bounds are bound as strings and compared with LAST_SEEN, so they need a
                // form the server converts to DATETIME, such as yyyy-MM-dd HH:mm:ss. BETWEEN
                // includes both ends.
                command.Parameters.AddWithValue("@startTime", startTime);
                command.Parameters.AddWithValue("@endTime", endTime);

                // Rows arrive slowest-average first and at most 20 of them, the order the list
                // keeps.
                using var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync())
                {
                    EventStatementSummaryByDigest eventStatementSummaryDigest = new EventStatementSummaryByDigest();
                    // NULL values, such as SCHEMA_NAME for statements run with no default schema
                    // or rows_sent_avg when COUNT_STAR is 0, come back as empty strings.
                    eventStatementSummaryDigest.SchemaName = mdr["schema_name"].ToString();
                    eventStatementSummaryDigest.Query = mdr["query"].ToString();
                    eventStatementSummaryDigest.FullScan = mdr["full_scan"].ToString();
                    eventStatementSummaryDigest.ExecCount = mdr["exec_count"].ToString();
                    eventStatementSummaryDigest.ErrCount = mdr["err_count"].ToString();
                    eventStatementSummaryDigest.WarnCount = mdr["warn_count"].ToString();
                    eventStatementSummaryDigest.ExecTimeTotal = mdr["exec_time_total"].ToString();
                    eventStatementSummaryDigest.ExecTimeMax = mdr["exec_time_max"].ToString();
                    eventStatementSummaryDigest.ExecTimeAvgMs = mdr["exec_time_avg_ms"].ToString();
                    eventStatementSummaryDigest.RowSent = mdr["rows_sent"].ToString();
                    eventStatementSummaryDigest.RowSentAvg = mdr["rows_sent_avg"].ToString();
                    eventStatementSummaryDigest.RowsScanned = mdr["rows_scanned"].ToString();
                    eventStatementSummaryDigest.Ratio = mdr["ratio"].ToString();

                    eventStatementSummaryByDigestsList.Add(eventStatementSummaryDigest);
                }
                await mdr.CloseAsync();



                _logger.Debug("GetEventStatementSummaryByDigestAsync : Ended");
                return eventStatementSummaryByDigestsList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetEventStatementSummaryByDigestAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetMySqlConnectionListAsync
        /// </summary>
        public async Task<List<MySqlConnectionInfo>> GetMySqlConnectionListAsync()
        {
            _logger.Debug("GetMySqlConnectionListAsync : Started");

            List<MySqlConnectionInfo> userList = new List<MySqlConnectionInfo>();

            await OpenConnection();
            try
            {

                using (MySqlCommand command = Connection.CreateCommand())
                {
                    // SHOW PROCESSLIST without FULL cuts Info to its first 100 characters. Without
                    // the PROCESS privilege, it lists only the account's own sessions.
                    command.CommandText = "show processlist";

                    _logger.Debug("GetMySqlConnectionListAsync statement :" + command.CommandText);

                    // The reader is opened with the synchronous ExecuteReader and then read with
                    // ReadAsync. The nested using blocks dispose the reader and the command before
                    // the finally closes the connection.
                    using (var mdr = command.ExecuteReader())
                    {
                        while (await mdr.ReadAsync())
                        {
                            MySqlConnectionInfo mySqlConnectionInfo = new MySqlConnectionInfo();
                            mySqlConnectionInfo.Id = mdr["Id"].ToString();
                            mySqlConnectionInfo.User = mdr["User"].ToString();
                            mySqlConnectionInfo.Host = mdr["Host"].ToString();
                            mySqlConnectionInfo.Db = mdr["db"].ToString();
                            mySqlConnectionInfo.Command = mdr["Command"].ToString();
                            mySqlConnectionInfo.Time = mdr["Time"].ToString();
                            mySqlConnectionInfo.State = mdr["State"].ToString();
                            mySqlConnectionInfo.Info = mdr["Info"].ToString();

                            userList.Add(mySqlConnectionInfo);
                        }
                        await mdr.CloseAsync();
                    }
                }

                _logger.Debug("GetMySqlConnectionListAsync : Ended");
                return userList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetMySqlConnectionListAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }
        /// <summary>
        /// GetEventStatementsHistoryAsync
        /// </summary>
        public async Task<List<EventStatementsHistory>> GetEventStatementsHistoryAsync()
        {
            _logger.Debug("GetEventStatementsHistoryAsync : Started");

            List<EventStatementsHistory> eventStatementsHistoriesList = new List<EventStatementsHistory>();

            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();

                // Combines the current, recent and long history tables with UNION ALL, so a
                // statement present in more than one of them appears once per table, and the gb
                // column labels the source. Ping, commit, rollback and SET statements and rows
                // without digest text are excluded, and the outer filter drops statements starting
                // with SELECT 1 FROM. Rows sort by execution time, longest first, with TIMER_END
                // breaking ties, and at most 40 are kept.
                command.CommandText = "SELECT * FROM( SELECT "+
                "        '1.current' gb, " +
                "                CURRENT_SCHEMA, " +
                "                LOCK_TIME, " +
                "                EVENT_NAME, " +
                "                SQL_TEXT, " +
                "                SEC_TO_TIME(TIMER_WAIT / 1000000000000) AS EXECUTION_TIME, " +
                "                TIMER_END " +
                "                FROM performance_schema.events_statements_current " +
                "                WHERE EVENT_NAME NOT IN ('statement/com/Ping','statement/sql/commit','statement/sql/rollback','statement/sql/set_option') " +
                "                 AND digest_text IS NOT NULL   UNION ALL SELECT       '2.history' gb, " +
                "                CURRENT_SCHEMA, " +
                "                LOCK_TIME, " +
                "                EVENT_NAME, " +
                "                SQL_TEXT, " +
                "                SEC_TO_TIME(TIMER_WAIT / 1000000000000) AS EXECUTION_TIME, " +
                "                TIMER_END " +
                "                  FROM performance_schema.events_statements_history " +
                "                  WHERE EVENT_NAME NOT IN ('statement/com/Ping','statement/sql/commit','statement/sql/rollback','statement/sql/set_option') " +
                "                 AND digest_text IS NOT NULL   UNION  ALL  SELECT       '3.history_long' gb, " +
                "                 CURRENT_SCHEMA, " +
                "                LOCK_TIME, " +
                "                EVENT_NAME, " +
                "                SQL_TEXT, " +
                "                SEC_TO_TIME(TIMER_WAIT / 1000000000000) AS EXECUTION_TIME, " +
                "                TIMER_END " +
                "                  FROM performance_schema.events_statements_history_long " +
                "                WHERE EVENT_NAME NOT IN ('statement/com/Ping','statement/sql/commit','statement/sql/rollback','statement/sql/set_option') " +
                "                 AND digest_text IS NOT NULL " +
                "                  ) A " +
                "   WHERE sql_text not like 'SELECT 1 FROM%'  " +
                "   ORDER BY  EXECUTION_TIME DESC, A.TIMER_END DESC LIMIT 40";


                _logger.Debug("GetEventStatementsHistoryAsync statement :" + command.CommandText);

                using var mdr = await command.ExecuteReaderAsync();
                // Rows are added in the query's order, so the list starts with the slowest
                // statements.
                while (await mdr.ReadAsync())
                {
                    EventStatementsHistory eventStatementsHistory= new EventStatementsHistory();
                    eventStatementsHistory.CurrentSchema = mdr["CURRENT_SCHEMA"].ToString();
                    // LOCK_TIME is copied as the raw number, without the SEC_TO_TIME conversion
                    // applied to EXECUTION_TIME.
                    eventStatementsHistory.LockTime = mdr["LOCK_TIME"].ToString();
                    eventStatementsHistory.EventName = mdr["EVENT_NAME"].ToString();
                    eventStatementsHistory.SqlText = mdr["SQL_TEXT"].ToString();
                    eventStatementsHistory.ExecutionTime = mdr["EXECUTION_TIME"].ToString();
                    eventStatementsHistoriesList.Add(eventStatementsHistory);
                }
                await mdr.CloseAsync();


                _logger.Debug("GetEventStatementsHistoryAsync : Ended");
                return eventStatementsHistoriesList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetEventStatementsHistoryAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetInnoDbLockWaitsAsync
        /// </summary>
        public async Task<List<InnoDbLockWait>> GetInnoDbLockWaitsAsync()
        {

            _logger.Debug("GetInnoDbLockWaitsAsync : Started");

            List<InnoDbLockWait> modelList = new List<InnoDbLockWait>();

            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();

                // sys.innodb_lock_waits has one row per waiting lock, paired with the transaction
                // and process blocking it. The sys schema must exist on the server; GetSchemaList
                // excludes it from its own list.
                command.CommandText = "SELECT waiting_trx_id, waiting_pid, waiting_query, wait_age_secs, blocking_trx_id, blocking_pid, blocking_query " +
                                      " FROM sys.innodb_lock_waits";

                _logger.Debug("GetInnoDbLockWaitsAsync statement :" + command.CommandText);

                using var mdr = await command.ExecuteReaderAsync();
                // An empty result, meaning no lock waits, yields an empty list.
                // GetMySqlGlobalStatusAsync then reports a count of 0.
                while (await mdr.ReadAsync())
                {
                    InnoDbLockWait innoDbLockWaits = new InnoDbLockWait();
                    innoDbLockWaits.WaitingTrxId = mdr["waiting_trx_id"].ToString();
                    innoDbLockWaits.WaitingPid = mdr["waiting_pid"].ToString();
                    innoDbLockWaits.WaitingQuery = mdr["waiting_query"].ToString();
                    innoDbLockWaits.WaitAgeSecs = mdr["wait_age_secs"].ToString();
                    innoDbLockWaits.BlockingTrxId = mdr["blocking_trx_id"].ToString();
                    innoDbLockWaits.BlockingPid = mdr["blocking_pid"].ToString();
                    innoDbLockWaits.BlocingQuery = mdr["blocking_query"].ToString();
                    modelList.Add(innoDbLockWaits);
                }
                await mdr.CloseAsync();

                _logger.Debug("GetInnoDbLockWaitsAsync : Ended");
                return modelList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetInnoDbLockWaitsAsync Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetHotIOStatistics
        /// </summary>
        public async Task<List<HotIOStatistics>> GetHotIOStatistics()
        {

            _logger.Debug("GetHotIoStatistics : Started");

            List<HotIOStatistics> hotIOStatisticsList = new List<HotIOStatistics>();

            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();

                // Unions the per-index and per-table I/O wait summaries. The per-table side sets
                // INDEX_NAME to NULL, so a table appears both in its index rows and as a
                // whole-table row. UNION drops rows that are identical in every column. Only
                // objects with at least one read or write are kept, and the 10 with the largest
                // combined read and write timer come first. Timer sums are divided by 1e9, so
                // 5,000,000,000 becomes 5.
                command.CommandText = @"SELECT 
    `io`.`OBJECT_NAME` AS `Table_Name`,
    `io`.`INDEX_NAME` AS `Index_Name`,
    `io`.`COUNT_READ` AS `Read_Count`,
    (`io`.`SUM_TIMER_READ` / 1e9) AS `Read_Time_seconds`,
    `io`.`COUNT_WRITE` AS `Write_Count`,
    (`io`.`SUM_TIMER_WRITE` / 1e9) AS `Write_Time_seconds`
FROM
    (SELECT 
        `OBJECT_NAME` AS `OBJECT_NAME`,
        `INDEX_NAME`,
        `SUM_TIMER_READ`,
        `COUNT_READ`,
        `SUM_TIMER_WRITE`,
        `COUNT_WRITE`
    FROM `performance_schema`.`table_io_waits_summary_by_index_usage`
    UNION
    SELECT 
        `OBJECT_NAME` AS `OBJECT_NAME`,
        NULL AS `INDEX_NAME`,
        `SUM_TIMER_READ`,
        `COUNT_READ`,
        `SUM_TIMER_WRITE`,
        `COUNT_WRITE`
    FROM
        `performance_schema`.`table_io_waits_summary_by_table`
   ) AS `io`
WHERE `io`.`COUNT_READ` + `io`.`COUNT_WRITE` > 0
ORDER BY (`io`.`SUM_TIMER_READ` + `io`.`SUM_TIMER_WRITE`) DESC LIMIT 10";

                _logger.Debug("GetHotIoStatistics statement :" + command.CommandText);

                using var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync())
                {
                    HotIOStatistics hotIOStatistics = new HotIOStatistics();
                    hotIOStatistics.TableName = mdr["Table_Name"].ToString();
                    // A NULL Index_Name, which comes from the whole-table rows, becomes an empty
                    // string.
                    hotIOStatistics.IndexName = mdr["Index_Name"].ToString();
                    hotIOStatistics.ReadCount = mdr["Read_Count"].ToString();
                    hotIOStatistics.ReadTimeSeconds = mdr["Read_Time_seconds"].ToString();
                    hotIOStatistics.WriteCount = mdr["Write_Count"].ToString();
                    hotIOStatistics.WriteTimeSeconds = mdr["Write_Time_seconds"].ToString();
                    hotIOStatisticsList.Add(hotIOStatistics);
                }
                await mdr.CloseAsync();

                _logger.Debug("GetHotIOStatistics : Ended");
                return hotIOStatisticsList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetHotIOStatistics Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        /// <summary>
        /// GetGlobalWaitEventStatistics
        /// </summary>
        public async Task<List<GlobalWaitEventStatistics>> GetGlobalWaitEventStatistics()
        {

            _logger.Debug("GetGlobalWaitEventStatistics : Started");

            List<GlobalWaitEventStatistics> globalWaitEventStatisticsList = new List<GlobalWaitEventStatistics>();

            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();

                // Lists the 10 wait events with the largest total wait time accumulated in the
                // summary table. Each timer is divided by 10^12, turning picoseconds into seconds,
                // so 7,200,000,000,000 becomes 7.2. Events that have never been waited on, with
                // COUNT_STAR of 0, are excluded.
                command.CommandText = @"SELECT 
    EVENT_NAME,
    COUNT_STAR AS `Total_Waits`,
    SUM_TIMER_WAIT/1000000000000 AS `Total_Wait_Time`,
    MAX_TIMER_WAIT/1000000000000 AS `Max_Wait_Time`,
    AVG_TIMER_WAIT/1000000000000 AS `Avg_Wait_Time`
FROM performance_schema.events_waits_summary_global_by_event_name
WHERE COUNT_STAR > 0
ORDER BY `Total_Wait_Time` DESC LIMIT 10";

                _logger.Debug("GetGlobalWaitEventStatistics statement :" + command.CommandText);

                using var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync())
                {
                    GlobalWaitEventStatistics globalWaitEventStatistics = new GlobalWaitEventStatistics();
                    globalWaitEventStatistics.EventName = mdr["EVENT_NAME"].ToString();
                    globalWaitEventStatistics.TotalWaits = mdr["Total_Waits"].ToString();
                    globalWaitEventStatistics.TotalWaitTime = mdr["Total_Wait_Time"].ToString();
                    globalWaitEventStatistics.MaxWaitTime = mdr["Max_Wait_Time"].ToString();
                    globalWaitEventStatistics.AvgWaitTime = mdr["Avg_Wait_Time"].ToString();
                    globalWaitEventStatisticsList.Add(globalWaitEventStatistics);
                }
                await mdr.CloseAsync();

                _logger.Debug("GetGlobalWaitEventStatistics : Ended");
                return globalWaitEventStatisticsList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetGlobalWaitEventStatistics Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }
        /// <summary>
        /// GetDBUsageStatistics
        /// </summary>
        public async Task<List<DBUsageStatistics>> GetDBUsageStatistics()
        {

            _logger.Debug("GetDBUsageStatistics : Started");

            List<DBUsageStatistics> dBUsageStatisticsList = new List<DBUsageStatistics>();

            await OpenConnection();
            try
            {

                MySqlCommand command = Connection.CreateCommand();

                // Groups every table visible in information_schema.TABLES, across all schemas, by
                // storage engine. Row counts are shown in millions and sizes in GiB with suffixes:
                // 2,500,000 rows becomes 2.50M, and a data_length sum of 3,221,225,472 bytes
                // becomes 3.00G. index_frac is index bytes over data bytes and is NULL when data
                // is 0. InnoDB row counts are estimates.
                command.CommandText = @"SELECT engine, count(*) AS table_count,
concat(round(sum(table_rows)/1000000,2),'M') AS table_rows,
concat(round(sum(data_length)/(1024*1024*1024),2),'G') AS total_data, 
concat(round(sum(index_length)/(1024*1024*1024),2),'G') AS total_index, 
concat(round(sum(data_length+index_length)/(1024*1024*1024),2),'G') AS total_size, 
round(sum(index_length)/sum(data_length),2) AS index_frac
  FROM information_schema.TABLES    
  GROUP BY engine ";

                _logger.Debug("GetDBUsageStatistics statement :" + command.CommandText);

                using var mdr = await command.ExecuteReaderAsync();
                while (await mdr.ReadAsync())
                {
                    DBUsageStatistics dBUsageStatistics = new DBUsageStatistics();
                    // Views have a NULL engine and form their own group, so that group's Engine
                    // reads back as an empty string.
                    dBUsageStatistics.Engine = mdr["engine"].ToString();
                    dBUsageStatistics.TableCount = mdr["table_count"].ToString();
                    dBUsageStatistics.TableRows = mdr["table_rows"].ToString();
                    dBUsageStatistics.TotalData = mdr["total_data"].ToString();
                    dBUsageStatistics.TotalIndex = mdr["total_index"].ToString();
                    dBUsageStatistics.TotalSize = mdr["total_size"].ToString();
                    dBUsageStatistics.IndexFrac = mdr["index_frac"].ToString();
                    dBUsageStatisticsList.Add(dBUsageStatistics);
                }
                await mdr.CloseAsync();

                _logger.Debug("GetDBUsageStatistics : Ended");
                return dBUsageStatisticsList;

            }
            catch (MySqlException ex)
            {
                _logger.Error("GetDBUsageStatistics Error : " + (ex.InnerException?.Message ?? ex.Message + "\r\n" + ex.StackTrace));
                throw;
            }
            finally
            {
                await CloseConnection();
            }
        }

        public void Dispose()
        {
            // Dispose(true) does the work, following the standard dispose pattern so a subclass
            // can override Dispose(bool).
            Dispose(true);
            // Tells the runtime that no finalizer needs to run for this object afterward.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Repeated calls return at once after the first. The first disposes Connection, which also
        /// closes it.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (IsDisposed)
            {
                return;
            }

            // Null-conditional because Connection stays null when Initialize skipped creation.
            Connection?.Dispose();

            // Set only after the connection's Dispose returns, so if that call throws, a later
            // Dispose tries again.
            IsDisposed = true;
        }

    }
}
