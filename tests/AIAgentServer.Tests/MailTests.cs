/*
 * Tests the admin-mail endpoint end to end. The app sends over SMTP, and the delivered messages
 * are read back as .eml files from the environment's mail folder and matched by subject. Each test
 * adds a random suffix to its subject, so messages from other tests or runs in the same folder are
 * never matched. One test puts a TCP relay with a delayed greeting between the app and the mail
 * server to show the send still completes.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using MimeKit;
using Xunit;

namespace AIAgentServer.Tests;

[Collection("app")]
public class MailTests
{
    private const string Route = "/api/v1/util/send-admin-email";
    private readonly TestEnvironment _env;

    public MailTests(TestEnvironment env) => _env = env;

    /// <summary>
    /// Wraps one text file in a multipart form under the field name formFile.
    /// </summary>
    private static MultipartFormDataContent Attachment(string name, string text) => TestEnvironment.Form("formFile", (name, text));

    private MimeMessage Received(string subject)
    {
        // Returns null, not an exception, while the folder doesn't exist yet; FirstOrDefault also
        // gives null when no message has the subject. Both cases let a test expect that no mail
        // arrived.
        if (!Directory.Exists(_env.MailFolder)) return null;
        return Directory.GetFiles(_env.MailFolder, "*.eml").Select(f => MimeMessage.Load(f)).FirstOrDefault(m => m.Subject == subject);
    }

    [Fact]
    public async Task SendAdminEmail_DeliversTwoMails_OneWithItsAttachment()
    {
        var client = _env.App.CreateClient();
        var plain = "plain " + Guid.NewGuid().ToString("N")[..6];
        var attached = "report " + Guid.NewGuid().ToString("N")[..6];

        // The first PUT sends no body at all; the second carries the attachment form. Both must
        // answer 204 No Content.
        var first = await client.PutAsync($"{Route}?to=ops@localhost&subject={plain}&html=<p>hello ops</p>", null);
        var second = await client.PutAsync($"{Route}?to=ops@localhost&subject={attached}&html=<p>see the report</p>", Attachment("report.txt", "cpu went up"));

        Assert.Equal(HttpStatusCode.NoContent, first.StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, second.StatusCode);
        var mail = Received(plain);
        Assert.Equal("aiagent@localhost", mail.From.Mailboxes.Single().Address);
        Assert.Contains("hello ops", mail.HtmlBody);
        var withAttachment = Received(attached);
        var part = Assert.Single(withAttachment.Attachments.OfType<MimePart>());
        Assert.Equal("report.txt", part.FileName);
        // Open decodes the part's transfer encoding, so the original attachment text is read back.
        using var content = new StreamReader(part.Content.Open());
        Assert.Equal("cpu went up", content.ReadToEnd());
    }

    [Fact]
    public async Task SendAdminEmail_RefusesAMissingFieldAndAnAttachmentOutsideItsFolder()
    {
        var client = _env.App.CreateClient();
        var missing = await client.PutAsync($"{Route}?to=&subject=s&html=h", null);
        // An empty recipient and a file name containing ../ are both refused with 400.
        var escaping = await client.PutAsync($"{Route}?to=ops@localhost&subject=s&html=h", Attachment("../escape.txt", "x"));

        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, escaping.StatusCode);
    }

    [Fact]
    public async Task SendAdminEmail_WaitsForAMailServerThatAnswersAfterASecond()
    {
        // A relay in front of the SMTP stand-in that lets the greeting wait 1.5 seconds.
        var relay = new TcpListener(IPAddress.Loopback, 0);
        relay.Start();
        // The relay forwards to the SMTP port the shared app was configured with, read from the
        // same environment variable.
        var smtpPort = int.Parse(Environment.GetEnvironmentVariable("AppSettings__SmtpPort"));
        // The relay accepts one client and waits 1.5 seconds before connecting onward, so the app
        // gets no greeting during that time. It then copies bytes both ways until either direction
        // ends.
        var relaying = Task.Run(async () =>
        {
            using var client = await relay.AcceptTcpClientAsync();
            await Task.Delay(1500);
            using var server = new TcpClient();
            await server.ConnectAsync(IPAddress.Loopback, smtpPort);
            await Task.WhenAny(client.GetStream().CopyToAsync(server.GetStream()), server.GetStream().CopyToAsync(client.GetStream()));
        });
        // A second app is pointed at the relay's port, which the system picked because the
        // listener was bound to port 0.
        await using var app = await _env.StartAsync(new Dictionary<string, string>
        {
            ["AppSettings__SmtpHost"] = "127.0.0.1", ["AppSettings__SmtpPort"] = ((IPEndPoint)relay.LocalEndpoint).Port.ToString()
        });
        var subject = "slow " + Guid.NewGuid().ToString("N")[..6];

        var response = await app.CreateClient().PutAsync($"{Route}?to=ops@localhost&subject={subject}&html=<p>late</p>", null);
        // The listener is stopped only after the response, so it stays open for the whole send.
        relay.Stop();

        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        Assert.NotNull(Received(subject));
    }

    [Fact]
    public async Task SendAdminEmail_WithEmailDisabled_SendsNothing()
    {
        // With EmailEnabled set to N the endpoint still answers 204, but no message with the
        // subject reaches the folder.
        await using var app = await _env.StartAsync(new Dictionary<string, string> { ["AppSettings__EmailEnabled"] = "N" });
        var client = app.CreateClient();
        var subject = "disabled " + Guid.NewGuid().ToString("N")[..6];

        var response = await client.PutAsync($"{Route}?to=ops@localhost&subject={subject}&html=h", null);

        Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        Assert.Null(Received(subject));
    }
}
