/*
 * Holds five nullable string properties and no logic, so every value stays as unparsed text that
 * may be null.
 */
namespace AIAgentServer.Helpers.Quartz
{
    public class GlobalWaitEventStatistics
    {
        public string? EventName { get; set; }
        public string? TotalWaits { get; set; }
        public string? TotalWaitTime { get; set; }
        public string? MaxWaitTime { get; set; }
        public string? AvgWaitTime { get; set; }
    }
}
