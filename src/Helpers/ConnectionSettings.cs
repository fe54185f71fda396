/*
 * Holds two named string settings with no defaults or checks.
 */
namespace AIAgentServer.Helpers;

public class ConnectionSettings
{
	public string Systemdb { get; set; }
	public string Garvilio { get; set; }
}
