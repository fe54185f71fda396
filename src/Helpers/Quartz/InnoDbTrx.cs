/*
 * Holds eight nullable string properties and no logic; every value, including ids, times and
 * weight, is kept as unparsed text that may be null.
 */
namespace AIAgentServer.Helpers.Quartz
{
    public class InnoDbTrx
    {
        public string? TrxId { get; set; }
        public string? TrxState { get; set; }
        public string? TrxStarted { get; set; }
        public string? TrxRequestedLockId { get; set; }
        public string? TrxWaitStarted { get; set; }
        public string? TrxWeight { get; set; }
        public string? TrxMySqlThreadId { get; set; }
        public string? TrxQuery { get; set; }
    }
}
