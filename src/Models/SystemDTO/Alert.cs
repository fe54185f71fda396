/*
 * Data shapes for alerts: single alerts, per-entity-type counts by level, alert settings, search
 * filters and environment URLs. SystemRepository fills AlertSummary from grouped ALERT rows, so
 * its Normal, Warning, Critical and Total values hold counts written as strings.
 */
namespace AIAgentServer.Models.SystemDTO;

public class Alert
{
    public string? Id { get; set; }
    public string? UserName { get; set; }
    public string? Level { get; set; }
    public string? EntityType { get; set; }
    public string? EntityKey { get; set; }
    public string? Description { get; set; }
    public string? CreatedDate { get; set; }
    public string? ReadType { get; set; }
}

public class AlertSummary
{
    public string? ProjectName { get; set; }
    public string? UserName { get; set; }
    public string? EntityType { get; set; }
    public string? Normal { get; set; }
    public string? Warning { get; set; }
    public string? Critical { get; set; }
    /// <summary>
    /// Counts every row with a non-null level, so it can exceed Normal plus Warning plus Critical.
    /// </summary>
    public string? Total { get; set; }
}

public class AlertSetting
{
    public string? AlertType { get; set; }
    public string? AlertName { get; set; }
    public string? AlertEnabled { get; set; }
    public string? AlertDuration { get; set; }
    public string? AlertWarning { get; set; }
    public string? AlertCritical { get; set; }
    public string? AlertHostList { get; set; }
}

public class AlertSearchCriteria
{
    public string? Type { get; set; }
    public string? Level { get; set; }

    /// <summary>
    /// Ordering falls back to the ALERT_ID column when a caller sets none.
    /// </summary>
    public string? OrderBy { get; set; } = "ALERT_ID";
}

public class EnvironmentInfo
{
    public string? DevUrl { get; set; }

    public string? StgUrl { get; set; }

    public string? PrdUrl { get; set; }
}
