/*
 * Keeps the latest connection id per "username" query value and broadcasts monitoring summaries to
 * every client. Connect stores or overwrites the entry. Disconnect removes it only while it still
 * holds the closing connection.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR;
using AIAgentServer.Models.SystemDTO;

namespace AIAgentServer.Helpers;

public class ServerSummaryChartHub : Hub
{
    /// <summary>
    /// Static so every short-lived hub instance shares one map; a second tab with the same username
    /// replaces the first entry.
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
        // Removes the entry only while it still holds this connection, so a newer tab's entry
        // stays.
        userConnections.TryRemove(new KeyValuePair<string, string>(username, Context.ConnectionId));

        return base.OnDisconnectedAsync(exception);
    }

    public static async Task GetRealTimeMonitoringSummaryAsync(IHubContext<ServerSummaryChartHub> hubContext, 
        List<WhatApServerUsageSummary> whatApServerUsageSummary, 
        List<WhatApApmUsageSummary> whatApApmUsageSummary,
        List<AlertSummary> alertSummary)
    {
        // The three lists go as separate positional arguments, so a client handler must take them
        // in this order.
        await hubContext.Clients.All.SendAsync("ServerSummaryMonitoring",
            whatApServerUsageSummary,
            whatApApmUsageSummary,
            alertSummary);
    }
}
