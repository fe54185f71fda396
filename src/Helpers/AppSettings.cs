/*
 * Settings holder whose values are all strings; unset SMTP host and port fall back to Gmail's
 * server and port 587.
 */
namespace AIAgentServer.Helpers;
public class AppSettings {
    public string Admin { get; set; }
    public string DbmsType { get; set; }
 
    /// <summary>
    /// Kept as text rather than bool, so each reader must interpret the flag itself.
    /// </summary>
    public string EmailEnabled { get; set; }
    public string SupportEmail { get; set; }
    public string EmailFrom { get; set; } 
    public string EmailPassword { get; set; }
    public string SmtpHost { get; set; } = "smtp.gmail.com";
    /// <summary>
    /// A string, so it must be parsed before use as a port number.
    /// </summary>
    public string SmtpPort { get; set; } = "587";
    public string Secret { get; set; }
    public string ApdexKey { get; set; }
 
    public string JmeterServerPort { get; set; }
    public string ProxyPort { get; set; }
    public string DataFileCopy { get;set; }
 
    public string WhatapProjectCode { get; set; }

    public string AppiumServer { get; set; }	
}
