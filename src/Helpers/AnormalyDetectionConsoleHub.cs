using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;


namespace AIAgentServer.Helpers;

/// <summary>
/// Broadcasts anomaly results to every connected dashboard client.
/// </summary>
public class AnormalyDetectionConsoleHub : Hub
{
    /// <summary>
    /// Static so the map is shared by all hub instances; a new connection under the same username
    /// replaces the older id.
    /// </summary>
    private static ConcurrentDictionary<string, string> userConnections = new ConcurrentDictionary<string, string>();

    public override Task OnConnectedAsync()
    {
        var username = Context.GetHttpContext().Request.Query["username"];
        userConnections[username] = Context.ConnectionId;

        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        var username = Context.GetHttpContext().Request.Query["username"];
        // Removes by username, so closing an old tab can drop a newer connection's entry.
        userConnections.TryRemove(username, out _);

        return base.OnDisconnectedAsync(exception);
    }

    /// <summary>
    /// Static so background code can push through IHubContext without a hub instance.
    /// </summary>
    public static async Task RunAnormalyDetectionAsync(IHubContext<AnormalyDetectionConsoleHub> hubContext, 
        string apmProjectConsole)
    {
        await hubContext.Clients.All.SendAsync("AbnormalyDetection", apmProjectConsole);
    }
}
