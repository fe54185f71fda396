/*
 * Posts a JSON body of channel and text to the configured URL with a bearer token, through one
 * HttpClient shared by every instance.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace AIAgentServer.Helpers;

/// <summary>
/// Posts a text to a Slack channel through chat.postMessage with a bot token.
/// </summary>
public class SlackNotifier
{
    private static readonly HttpClient HttpClient = new HttpClient();
    private readonly string _token;
    private readonly string _url;

    public SlackNotifier(string token, string url = "https://slack.com/api/chat.postMessage")
    {
        _token = token;
        _url = url;
    }

    public async Task SendMessageAsync(string text, string channel)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, _url)
        {
            Content = JsonContent.Create(new { channel, text })
        };
        // The token is set per request, so instances with different tokens can share the one
        // static client.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
        using var response = await HttpClient.SendAsync(request);
        // A non-success HTTP status throws HttpRequestException; the response body is not read.
        response.EnsureSuccessStatusCode();
    }
}
