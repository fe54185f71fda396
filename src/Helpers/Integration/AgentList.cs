/*
 * Holds agent entries as untyped objects, and one agent's host name.
 */
namespace AIAgentServer.Helpers.Integration
{
    public class AgentList
    {
        public List<object> Data { get; set; } = new List<object>();
    }

    public class AgentSpot
    {
        public string Host { get; set; }
    }
}
