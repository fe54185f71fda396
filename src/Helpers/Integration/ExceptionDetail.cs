using System.Text.Json.Serialization;

namespace AIAgentServer.Helpers.Integration;

public class ExceptionDetail
{
    /// <summary>
    /// "class" is a C# keyword, so the JSON name is mapped onto className for both Newtonsoft
    /// (reading Whatap) and System.Text.Json (writing the API answer).
    /// </summary>
    [JsonPropertyName("class")]
    [Newtonsoft.Json.JsonProperty("class")]
    public string className { get; set; }
    public string errorSnapId { get; set; }
    public int count { get; set; }
    public int serviceHash { get; set; }
    public int classHash { get; set; }
    /// <summary>
    /// These lists start with a single 0, and okindNames starts empty, so when the JSON omits them
    /// callers see one zero entry rather than null.
    /// </summary>
    public List<int> onodes { get; set; } = new List<int> { 0 };
    public List<string> onodesNames { get; set; }
    public List<int> okinds { get; set; } = new List<int> { 0 };
    public List<int> oids { get; set; } = new List<int> { 0 };
    public List<string> okindNames { get; set; } = new List<string>();
    public string service { get; set; }
    public string snapSeq { get; set; }
    public long time { get; set; }
    public string msg { get; set; }
    public List<string> onames { get; set; }
}
