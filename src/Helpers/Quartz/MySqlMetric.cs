/*
 * Plain data holders for MySQL monitoring results: server counters, status rows, user and time
 * zone settings, statement digests and history, table I/O, EXPLAIN rows, threads and connections.
 * None has behavior or validation, and every property is a string, so whoever fills or reads them
 * does any number or time conversion. A property that is never set stays null.
 */
namespace AIAgentServer.Helpers.Quartz
{
    /// <summary>
    /// Groups server status counters with the derived figures Iops and BytesPerSecond; nothing here
    /// computes those two, so they hold whatever the filler sets.
    /// </summary>
    public class MySqlMetric
    {
        public string AbortedConnects { get; set; }

        public string Connections { get; set; }

        public string MaxUsedConnections { get; set; }

        public string MaxConnections { get; set; }

        public string ThreadsConnected { get; set; }

        public string SlowQueries { get; set; }

        public string Question { get; set; }

        public string Queries { get; set; }

        public string UpTime { get; set; }

        public string Innodb_buffer_pool_read_requests { get; set; }

        public string Innodb_buffer_pool_reads { get; set; }

        public string Innodb_page_read { get; set; }

        public string Innodb_pages_written { get; set; }


        public string Innodb_dblwr_writes { get; set; }

        public string Innodb_buffer_pool_pages_flushed { get; set; }

        public string LockHolderCount { get; set; }

        public string Iops { get; set; }

        public string BytesPerSecond { get; set; }
    }

    /// <summary>
    /// One name and value pair, shaped like a row of SHOW STATUS or SHOW VARIABLES output.
    /// </summary>
    public class MySqlServerStatus {
        public string VariableName { get; set; }
        public string Value { get; set; }
    }

    public class MySqlUserInfo
    {
        public string User { get; set; }
        public string Host { get; set; }
    }

    /// <summary>
    /// Three time zone settings side by side, the global, session and system values, each kept as
    /// raw text.
    /// </summary>
    public class MySqlTimeZone {
        public string Global { get; set; }
        public string Session { get; set; }
        public string System { get; set; }
    }
    /// <summary>
    /// One statement digest with its counts, times and ratio. Counts like ExecCount and times like
    /// ExecTimeAvgMs are text, so sorting them needs parsing first.
    /// </summary>
    public class EventStatementSummaryByDigest {
        public string SchemaName { get; set; }
        public string Query { get; set; }
        public string FullScan { get; set; }
        public string ExecCount { get; set; }
        public string ErrCount { get; set; }
        public string WarnCount { get; set; }
        public string ExecTimeTotal { get; set; }
        public string ExecTimeMax { get; set; }
        public string ExecTimeAvgMs { get; set; }
        public string RowSent { get; set; }
        public string RowSentAvg { get; set; }
        public string RowsScanned { get; set; }
        public string Digest { get; set; }
        public string Ratio { get; set; }
    }
    /// <summary>
    /// One past statement; Gubun is kept as named and holds whatever label the filler assigns.
    /// </summary>
    public class EventStatementsHistory {
        public string Gubun { get; set; }
        public string CurrentSchema { get; set; }
        public string LockTime { get; set; }
        public string EventName { get; set; }
        public string SqlText { get; set; }
        public string ExecutionTime { get; set; }
    }

    /// <summary>
    /// Read and write counts and times for one table or index.
    /// </summary>
    public class HotIOStatistics
    {
        public string TableName { get; set; }
        public string IndexName { get; set; }
        public string ReadCount { get; set; }
        public string ReadTimeSeconds { get; set; }
        public string WriteCount { get; set; }
        public string WriteTimeSeconds { get; set; }
    }

    /// <summary>
    /// One row of an EXPLAIN plan, every column as text.
    /// </summary>
    public class MySqlExecPlan
    {
        public string Id { get; set; }
        public string SelectType { get; set; }
        public string Table { get; set; }
        public string Partitions { get; set; }
        public string Type { get; set; }
        public string PossibleKeys { get; set; }
        public string Key { get; set; }
        public string KeyLen { get; set; }
        public string Ref { get; set; }
        public string Rows { get; set; }
        public string Filtered { get; set; }
        public string Extra { get; set; }
    }

    /// <summary>
    /// One foreground thread with its current wait event.
    /// </summary>
    public class MySqlProcessList
    {
        public string Id { get; set; }
        public string User { get; set; }
        public string Host { get; set; }
        public string Db { get; set; }
        public string Time { get; set; }
        public string State { get; set; }
        public string Info { get; set; }
        /// <summary>
        /// ThreadOsId, EventName and AvgWaitTime add operating system thread and wait data to the
        /// process list columns above.
        /// </summary>
        public string ThreadOsId { get; set; }
        public string EventName { get; set; }
        public string AvgWaitTime { get; set; }
    }

    /// <summary>
    /// One row of SHOW PROCESSLIST.
    /// </summary>
    public class MySqlConnectionInfo
    {
        public string Id { get; set; }
        public string User { get; set; }
        public string Host { get; set; }
        public string Db { get; set; }
        public string Command { get; set; }
        public string Time { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Info holds the running statement text, if any.
        /// </summary>
        public string Info { get; set; }
    }
}
