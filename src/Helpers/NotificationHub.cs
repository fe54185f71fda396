/*
 * SignalR hub with no members of its own, keeping only base Hub behavior.
 */
using Microsoft.AspNetCore.SignalR;

namespace AIAgentServer.Helpers;

public class NotificationHub : Hub
{
}
