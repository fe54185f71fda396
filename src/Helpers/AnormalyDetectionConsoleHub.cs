/*
 * Tracks one SignalR connection id per "username" query value and pushes anomaly console text to
 * clients. Connect stores or overwrites the entry and disconnect removes it. The static broadcast
 * goes through an injected hub context and reaches every client, not one user.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;


namespace AIAgentServer.Helpers;

public class AnormalyDetectionConsoleHub : Hub
{
    /// <summary>
    /// Static because hub instances are short-lived; the map is shared by all connections, and the
    /// last connection for a username wins.
    /// </summary>
    private static ConcurrentDictionary<string, string> userConnections = new ConcurrentDictionary<string, string>();

    public override Task OnConnectedAsync()
    {
        var username = Context.GetHttpContext().Request.Query["username"].ToString();
        userConnections[username] = Context.ConnectionId;

        return base.OnConnectedAsync();
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        var username = Context.GetHttpContext().Request.Query["username"].ToString();
        // Removes the entry only while it still holds this connection, so a newer tab's entry stays.
        userConnections.TryRemove(new KeyValuePair<string, string>(username, Context.ConnectionId));

        return base.OnDisconnectedAsync(exception);
    }

    /// <summary>
    /// Static so code outside a hub call can send with IHubContext.
    /// </summary>
    public static async Task RunAnormalyDetectionAsync(IHubContext<AnormalyDetectionConsoleHub> hubContext, 
        string apmProjectConsole)
    {
        await hubContext.Clients.All.SendAsync("AbnormalyDetection", apmProjectConsole);
    }
}
