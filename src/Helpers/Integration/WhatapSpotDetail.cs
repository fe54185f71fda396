/*
 * Receives the APM spot answer that GetApmSpotDetail deserializes with Newtonsoft.Json; pcode is
 * the only number, and every other metric is kept as text.
 */
namespace AIAgentServer.Helpers.Integration;

public class WhatapSpotDetail
{
    public int pcode { get; set; }
    public string threadpool_active { get; set; }
    public string threadpool_queue { get; set; }
    public string dbconn_total { get; set; }
    public string dbconn_act { get; set; }
    public string dbconn_idle { get; set; }
    public string act_method { get; set; }
    public string act_sql { get; set; }
    public string act_httpc { get; set; }
    public string act_dbc { get; set; }
    public string act_socket { get; set; }
    public string apdex { get; set; }
    /// <summary>
    /// From here down each field starts as "0", so a property absent from the JSON reads "0"; the
    /// fields above stay null instead.
    /// </summary>
    public string act_agent { get; set; } = "0";
    public string inact_agent { get; set; } = "0";
    public string host { get; set; } = "0";
    public string cpucore { get; set; } = "0";
    public string txcount { get; set; } = "0";
    public string tps { get; set; } = "0";
    public string user { get; set; } = "0";
    public string actx { get; set; } = "0";
    public string rtime { get; set; } = "0";
    public string cpu { get; set; } = "0";
}
