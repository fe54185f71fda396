/*
 * Holds seven nullable string properties and no logic, pairing a waiting side and a blocking side
 * that each have trx id, pid and query text.
 */
namespace AIAgentServer.Helpers.Quartz
{
    public class InnoDbLockWait
    {
        public string? WaitingTrxId { get; set; }
        public string? WaitingPid { get; set; }
        public string? WaitingQuery { get; set; }
        public string? WaitAgeSecs { get; set; }
        public string? BlockingTrxId { get; set; }
        public string? BlockingPid { get; set; }
        public string? BlocingQuery { get; set; }
    }
}
