/*
 * Holds the data types for monitored hosts and their collected usage, plus settings for projects,
 * tools, issue tracking and notification schedules. Host describes a server with its connection
 * credentials. HostUsage gathers one measurement of a host and embeds WebUsageSummary,
 * DbUsageSummary and ActiveSessionDetail, while HostUsageSummary flattens CPU, memory, disk and
 * network into display fields. Cluster types cover worker nodes, deployments, pods and containers.
 * HttpRoot down to Entry, Request and Response mirror the layout of an HTTP Archive log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AIAgentServer.Helpers.Integration;

namespace AIAgentServer.Models.SystemDTO
{
    /// <summary>
    /// 서버 정보
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Numeric-looking values such as Port, CpuNum and MemorySize are strings, so arithmetic on
        /// them needs parsing first. None of these fields has a default, so each is null until
        /// assigned.
        /// </summary>
        public string Type { get; set; }        //서버종류[Web|WAS|DB]
        public string HostName { get; set; }        //호스트명
        public string IpAddr { get; set; }        //서버 IP
        public string Alias { get; set; }   //서버 별명
        public string Port { get; set; }        //서버 SSH 포트
        public string UserName { get; set; }    //서버 ssh계정
        /// <summary>
        /// Password, DbPassword and KeyFile are ordinary string properties, so they travel with any
        /// serialized or logged copy of a Host like every other field.
        /// </summary>
        public string Password { get; set; }    //서버 ssh 패스워드

        public string DbUserName { get; set; }     //DB 사용자
        public string DbPassword { get; set; }     //DB 접속패스워드
        public string DbName { get; set; }     //대상 DB명(SID or instance명)

        public string KeyFile { get; set; }    //서버 key file

        public string OSVersion { get; set; }
        public string CpuNum { get; set; }
        public string MemorySize { get; set; }
        public string DiskInfo { get; set; }
        public string NetworkInfo { get; set; }
        public string ServicePort { get; set; }
        public string ServiceList { get; set; }
        public string SysCtlInfo { get; set; }
        /// <summary>
        /// Active is a string, not a bool, so the type puts no limit on its values.
        /// </summary>
        public string Active { get; set; }
    }



    /// <summary>
    /// 성능측정항목
    /// </summary>

    public class HostUsage
    {
        /// <summary>
        /// The three nested summaries are created with the object and are never null on a fresh
        /// HostUsage. The three lists below have no initializer and stay null until assigned.
        /// </summary>
        public WebUsageSummary WebUsageSummary { get; set; } = new WebUsageSummary();
        public DbUsageSummary DbUsageSummary { get; set; } = new DbUsageSummary();
        public ActiveSessionDetail ActiveSessionDetail { get; set; } = new ActiveSessionDetail();

        /// <summary>
        /// 서버 사용 요약
        /// </summary>
        public string ProjectName { get; set; }
        public string ExecDate { get; set; }
        public string Type { get; set; }     //서버종류[Web|WAS|DB]
        public string HostName { get; set; }        //호스트명
        public string IpAddr { get; set; }        //서버 IP
        public string Alias { get; set; }        //서버명

        public int User { get; set; }        //CPU 사용량
        /// <summary>
        /// Inside HostUsage the name System binds to this int property, so code added within the
        /// class must write global::System to reach the System namespace.
        /// </summary>
        public int System { get; set; }        //CPU 사용량
        public int Wait { get; set; }        //CPU 사용량

        /// <summary>
        /// Total sits beside User, System and Wait, but nothing here derives it from them, so
        /// whoever fills the object must keep them consistent.
        /// </summary>
        public int Total { get; set; }        //CPU 사용량

        public double OneMin { get; set; }        //로드어벨런스
        public double FiveMin { get; set; }        //로드어벨런스
        /// <summary>
        /// FiteenMin keeps this spelling, and serializers use the property name, so renaming it
        /// changes the serialized name.
        /// </summary>
        public double FiteenMin { get; set; }        //로드어벨런스
        public double MemoryUsage { get; set; }

        public List<HostDiskUtilization> DiskUtilizationList { get; set; }          //I/O 사용량
        public List<HostProcessDetail> hostProcessDetailList { get; set; }          //프로세스 정보
        public List<HostDiskFree> DiskFreeList { get; set; }          //디스크 사용량
        public string ServiceListStatus { get; set; }
        /// <summary>
        /// Rx and Tx are doubles, while HostUsageSummary reports network as the single string
        /// NetWorkUsage, so moving data between the two types needs formatting.
        /// </summary>
        public double Rx { get; set; }        //네트워크 수신
        public double Tx { get; set; }        //네트워크 송신
    }

    /// <summary>
    /// All three fields are nullable strings with no defaults. A HostUsage created without session
    /// data therefore holds an instance whose fields are all null.
    /// </summary>
    public class ActiveSessionDetail
    {
        public string? Comment { get; set; }
        public string? ActiveSession { get; set; }
        public string? ActiveSessionHistory { get; set; }

    }

    /// <summary>
    /// Carries string totals (CpuUsageTotal, MemoryUsageTotal) alongside their numeric parts. The
    /// two forms are set independently, and nothing here keeps them in agreement.
    /// </summary>
    public class HostUsageSummary
    {
        public string ProjectName { get; set; }
        public string Type { get; set; }        //서버종류[Web|WAS|DB]
        public string HostName { get; set; }        //호스트명
        public string IpAddr { get; set; }        //서버 IP
        public string Alias { get; set; }        //서버명
        public string ExecDate { get; set; }     //응답일시

        public string CpuUsageTotal { get; set; }
        public int Total { get; set; }        //CPU 사용량
        public int User { get; set; }        //CPU 사용량
        /// <summary>
        /// As in HostUsage, this System property hides the System namespace inside the class.
        /// </summary>
        public int System { get; set; }        //CPU 사용량
        public int Wait { get; set; }        //CPU 사용량
        public double OneMin { get; set; }        //로드어벨런스
        public double FiveMin { get; set; }        //로드어벨런스
        public double FiteenMin { get; set; }        //로드어벨런스

        public string MemoryUsageTotal { get; set; }
        public double MemoryUsage { get; set; }
        public string DiskUsage { get; set; }
        public string NetWorkUsage { get; set; }
        public string ServicePortStatus { get; set; }        //서비스 포트 상태
        public string Status { get; set; }        //서버 상태
    }

    /// <summary>
    /// Numeric fields default to 0, so an unfilled ratio or count reads as 0 rather than as
    /// missing. libraryHitRatio starts lowercase and serializes under that name.
    /// </summary>
    public class DbUsageSummary
    {
        public string ProjectName { get; set; }
        public string ExecDate { get; set; }
        public string Type { get; set; }
        public string HostName { get; set; }
        public string IpAddr { get; set; }
        public string Alias { get; set; }
        public double CpuUsage { get; set; }
        public double MemoryUsage { get; set; }
        public double QueryPerSecond { get; set; }
        public int ActiveConnection { get; set; }
        public int MaxConnection { get; set; }
        public double CacheHitRatio { get; set; }
        public double IndexHitRatio { get; set; }
        public double libraryHitRatio { get; set; }
        public int LockHolderCount { get; set; }
        public double SessionLogicalRead { get; set; }
        public double Iops { get; set; }
        public double BytesPerSecond { get; set; }
        public string Status { get; set; }
        public string ServiceList { get; set; }
    }

    /// <summary>
    /// The worker counts and the seven int counters at the end all default to 0. Nothing here
    /// checks that BusyWorker plus IdleWorker equals TotalWorker.
    /// </summary>
    public class WebUsageSummary
    {
        public string ProjectName { get; set; }
        public string ExecDate { get; set; }
        public string Type { get; set; }     //서버종류[Web|WAS|DB]
        public string HostName { get; set; }        //호스트명
        public string IpAddr { get; set; }        //서버 IP
        public string Alias { get; set; }        //서버명
        public int ConnectionTotal { get; set; }
        public double RequestPerSecond { get; set; }
        public int TotalWorker { get; set; }
        public int BusyWorker { get; set; }
        public int IdleWorker { get; set; }
        public double BytePerSecond { get; set; }
        public string Status { get; set; }
        public string ServiceList { get; set; }

        public int ActiveList { get; set; }
        public int AcceptList { get; set; }
        public int HandledList { get; set; }
        public int RequestList { get; set; }
        public int ReadingList { get; set; }
        public int WritingList { get; set; }
        public int WaitingList { get; set; }
    }


    /// <summary>
    /// Only ServerCpuUsageListHistoryList has a default, an empty list, so enumerating it needs no
    /// null check. The traffic and disk maxima and CpuDiff are strings, and Timestamp is
    /// DateTime.MinValue when unset.
    /// </summary>
    public class WhatApServerUsageSummary
    {
        public string ProjectCode { get; set; }
        public string Name { get; set; }
        public string Timezone { get; set; }
        public string RegionName { get; set; }
        public int Count { get; set; }
        public double AvgCpuUsage { get; set; }
        public double MaxCpuUsage { get; set; }
        public double MaxMemoryUsage { get; set; }
        public string MaxTrafficInUsage { get; set; }
        public string MaxTrafficOutUsage { get; set; }
        public string MaxUsedPercentUsage { get; set; }
        public string CpuDiff { get; set; }
        public DateTime Timestamp { get; set; }
        public List<ServerStatistics> ServerCpuUsageListHistoryList { get; set; } = new List<ServerStatistics>();
    }

    /// <summary>
    /// ThreadPoolQueueu keeps this spelling as its serialized name. Every connection count here,
    /// DbConnTotal included, is a double, and ApiToken travels with the object like any other
    /// field.
    /// </summary>
    public class WhatApApmUsageSummary
    {
        public string ExecDate { get; set; }
        public string ApiToken { get; set; }
        public string ProjectCode { get; set; }
        public string ProjectName { get; set; }
        public string ActiveAgent { get; set; }
        public string Host { get; set; }
        public double CpuUsage { get; set; }
        public int ActiveUser { get; set; }
        public double Tps { get; set; }
        public double Rt { get; set; }
        public double ThreadPoolActive { get; set; }
        public double ThreadPoolQueueu { get; set; }
        public double DbConnTotal { get; set; }
        public double DbConnActive { get; set; }
        public double DbConnIdle { get; set; }
        public double ExceptionCount { get; set; }
        public DateTime Timestamp { get; set; }

    }

    /// <summary>
    /// DeviceName starts as an empty string, while ExecDate has no default. Read, Write and
    /// BusyRate default to 0.
    /// </summary>
    public class HostDiskUtilization
    {
        public string DeviceName { get; set; } = string.Empty;
        public double Read { get; set; }
        public double Write { get; set; }
        public double BusyRate { get; set; }
        public string ExecDate { get; set; }
    }

    /// <summary>
    /// Every field, Pid and the usage figures included, is a string, so values keep the text form
    /// in which they were filled.
    /// </summary>
    public class HostProcessDetail
    {
        public string User { get; set; }
        public string Pid { get; set; }
        public string CpuUsage { get; set; }
        public string MemUsage { get; set; }
        public string Program { get; set; }
    }

    /// <summary>
    /// Usage is a string and must be parsed before any numeric comparison. Comment has no default.
    /// </summary>
    public class HostDiskFree
    {
        public string FileSystem { get; set; }
        public string Usage { get; set; }
        public string Mounted { get; set; }
        public string Comment { get; set; }
    }


    /// <summary>
    /// CpuCapacity and MemoryCapacity are strings, so any unit text stays attached to the number.
    /// </summary>
    public class WorkerNodeSpec
    {
        public string Name { get; set; }
        public string CpuCapacity { get; set; }
        public string MemoryCapacity { get; set; }
        public string OSVersion { get; set; }
    }

    /// <summary>
    /// WorkerNode 사용량 정보
    /// </summary>
    public class WorkerNodeUsage
    {
        /// <summary>
        /// Like the other cluster types, ExecDate and every figure here are text, not DateTime or
        /// numeric values.
        /// </summary>
        public string ExecDate { get; set; }
        public string Name { get; set; }
        public string CpuCore { get; set; }
        public string CpuUsage { get; set; }
        public string MemoryBytes { get; set; }
        public string MemoryUsage { get; set; }
    }

    /// <summary>
    /// Ready, UpToDate, Available and Age are strings, so counts and durations are held as text.
    /// </summary>
    public class DeploymentDetail
    {
        public string NameSpace { get; set; }
        public string Name { get; set; }
        public string Ready { get; set; }
        public string UpToDate { get; set; }
        public string Available { get; set; }
        public string Age { get; set; }
    }



    /// <summary>
    /// Pod 사용량 정보
    /// </summary>
    public class PodUsage
    {
        /// <summary>
        /// CPU and memory each pair a limit with a usage value, all as strings. Node is a plain
        /// string, not a reference to a WorkerNodeUsage object.
        /// </summary>
        public string ExecDate { get; set; }
        public string NameSpace { get; set; }
        public string Name { get; set; }
        public string CpuLimit { get; set; }
        public string CpuUsage { get; set; }
        public string MemoryLimit { get; set; }
        public string MemoryUsage { get; set; }
        public string Node { get; set; }
    }

    /// <summary>
    /// Adds MemoryUsageSize beside MemoryUsage and is identified by HostName and ContainerId rather
    /// than by namespace.
    /// </summary>
    public class ContainerUsage
    {
        public string ExecDate { get; set; }
        public string HostName { get; set; }
        public string ContainerId { get; set; }
        public string Name { get; set; }
        public string CpuLimit { get; set; }
        public string CpuUsage { get; set; }
        public string MemoryUsageSize { get; set; }
        public string MemoryLimit { get; set; }
        public string MemoryUsage { get; set; }
    }


    /// <summary>
    /// Cache, Timings and Creator have no members, so each serializes as an empty object {}.
    /// </summary>
    public class Cache
    {
    }

    public class Content
    {
        public int compression { get; set; }
        public string text { get; set; }
        public int size { get; set; }
        public string mimeType { get; set; }
    }

    public class Cookie
    {
        public string name { get; set; }
        public string value { get; set; }
        public bool secure { get; set; }
    }

    /// <summary>
    /// Request, Timings, Response and Cache are created eagerly, so a new Entry serializes with
    /// every nested object present rather than null.
    /// </summary>
    public class Entry
    {
        public DateTime startedDateTime { get; set; }
        public int time { get; set; }
        public string serverIPAddress { get; set; }
        public string connection { get; set; }
        public Request request { get; set; } = new Request();
        public Timings timings { get; set; } = new Timings();
        public Response response { get; set; } = new Response();
        public Cache cache { get; set; } = new Cache();
    }

    public class Timings
    {
    }

    public class Creator
    {
    }

    public class Header
    {
        public string type { get; set; }
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// pages is a list of object, so its items keep whatever runtime type was added. Both pages and
    /// entries start empty.
    /// </summary>
    public class Log
    {
        public string version { get; set; }
        public List<object> pages { get; set; } = new List<object>();
        public Creator creator { get; set; } = new Creator();
        public List<Entry> entries { get; set; } = new List<Entry>();
        public string comment { get; set; }
    }

    public class PostData
    {
        public string mimeType { get; set; }
        public string text { get; set; }
    }

    public class QueryString
    {
        public string name { get; set; }
        public string value { get; set; }
        /// <summary>
        /// Every new QueryString carries comment "string" and parameter "N" unless the caller
        /// overwrites them, so these values appear in serialized output by default.
        /// </summary>
        public string comment { get; set; } = "string";
        public string parameter { get; set; } = "N";
    }

    public class Request
    {
        public string method { get; set; }
        public string url { get; set; }
        public string httpVersion { get; set; }
        /// <summary>
        /// postData and the three lists are created with the request, unlike the nullable members
        /// of Response.
        /// </summary>
        public PostData postData { get; set; } = new PostData();
        public List<QueryString> queryString { get; set; } = new List<QueryString>();
        public List<Header> headers { get; set; } = new List<Header>();
        public List<Cookie> cookies { get; set; } = new List<Cookie>();
        public int headersSize { get; set; }
        public int bodySize { get; set; }
    }

    public class Response
    {
        public string statusText { get; set; }
        public string redirectURL { get; set; }
        public int status { get; set; }
        public string httpVersion { get; set; }
        /// <summary>
        /// cookies, content and headers are nullable with no defaults. A Response built without
        /// them serializes those keys as null unless the serializer skips nulls.
        /// </summary>
        public List<Cookie>? cookies { get; set; }
        public Content? content { get; set; }
        public List<Header>? headers { get; set; }
        public int headersSize { get; set; }
        public int bodySize { get; set; }
    }

    public class HttpRoot
    {
        /// <summary>
        /// Wraps a single log, matching the outer object of an HTTP Archive document; it is created
        /// eagerly, so it is never null on a new root.
        /// </summary>
        public Log log { get; set; } = new Log();
    }

    /// <summary>
    /// Jira연동 정보
    /// </summary>

    public class JiraSetting
    {
        public string JiraServer { get; set; }        //Jira연동 서버
        /// <summary>
        /// The port is an int, while the enabled flag below is a string, so the type does not limit
        /// that flag to true and false.
        /// </summary>
        public int JiraPort { get; set; }          //Jira연동 포트
        public string JiraProject { get; set; }        //Jira연동 프로젝트
        public string JiraIssueType { get; set; }        //Jira연동 발행티켓
        public string JiraMapping { get; set; }          //Jira 연동 매핑항목
        public string JiraUserName { get; set; }        //Jira연동 계정
        public string JiraPassword { get; set; }        //Jira연동 패드워드
        public string JiraEnabled { get; set; }        //Jira연동 활성화여부
    }

    public class NotificationSchedule
    {

        /// <summary>
        /// ReportName alone has a default, a fixed title, so every new schedule carries it. Cycle,
        /// Interval, Repeated and CronExpression are strings with no validation here.
        /// </summary>
        public string ReportName { get; set; } = "종합상황판";
        public string TestType { get; set; }
        public string Cycle { get; set; }
        public string Planned { get; set; }
        public string MailTo { get; set; }
        public string ScheduleStr { get; set; }
        public string Interval { get; set; }
        public string Repeated { get; set; }
        public string CronExpression { get; set; }
    }
     /// <summary>
     /// Six string fields with no defaults, so each stays null until assigned.
     /// </summary>
     public class ProjectSetting
     {
        public string Type { get; set; }
        public string TestType { get; set; }
        public string FtDefType { get; set; }
        public string PtDefType { get; set; }
        public string FtDetailType { get; set; }
        public string PtDetailType { get; set; }

    }

    /// <summary>
    /// Holds endpoints, tokens and the tool path as strings with no defaults, so a missing setting
    /// reads as null, not as an empty string.
    /// </summary>
    public class ToolSetting
    {
        public string TestTool { get; set; }
        public string InfluxDbUrl { get; set; }
        public string TestToolPath { get; set; }    
        public string TestToolOs { get; set; }
        public string WhatapUrl { get; set; }
        public string WhatapToken { get; set; }
        public string WhatapProjectCode { get; set; }
        public string Monitoring { get; set; }
        public string InfluxDbToken { get; set; }
        public string GrafanaUrl { get; set; }
    }

}
