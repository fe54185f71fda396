/*
 * Holds one server's name and CPU usage text, built by GetServerCpuUsage.
 */
namespace AIAgentServer.Helpers.Integration
{
    public class CpuValue
    {
        public string Server { get; set; }
        public string CpuUsage { get; set; }
    }
}
