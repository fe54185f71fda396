/*
 * Plain holder of seven nullable string properties with no logic, so every value stays as text
 * that may be null and nothing converts or checks it.
 */
namespace AIAgentServer.Helpers.Quartz
{
    public class DBUsageStatistics
    {
        public string? Engine { get; set; }
        public string? TableCount { get; set; }
        public string? TableRows { get; set; }
        public string? TotalData { get; set; }
        public string? TotalIndex { get; set; }
        public string? TotalSize { get; set; }
        public string? IndexFrac { get; set; }
    }
}
