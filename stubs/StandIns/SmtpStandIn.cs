// Stand-in for the SMTP server EmailService sends through (the served SmtpServer package does the
// protocol): it offers STARTTLS with the PEM certificate StandIns:CertFile/KeyFile, accepts AUTH
// only for StandIns:SmtpUser with StandIns:SmtpPassword, and writes each mail it accepts, attachments
// included, to StandIns:MailFolder as a .eml file.
using System.Buffers;
using System.Security.Cryptography.X509Certificates;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace StandIns;

public class SmtpStandIn : BackgroundService
{
    private readonly IConfiguration _settings;
    private readonly int _port;

    public SmtpStandIn(IConfiguration settings, int port)
    {
        _settings = settings;
        _port = port;
    }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        var certificate = X509Certificate2.CreateFromPemFile(_settings["CertFile"]!, _settings["KeyFile"]);
        // Exported and loaded again so that SslStream can use the private key on every platform.
        certificate = X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);

        var options = new SmtpServerOptionsBuilder()
            .ServerName("localhost")
            .Endpoint(e => e.Endpoint(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, _port))
                .Certificate(certificate)
                .AllowUnsecureAuthentication(false)
                .AuthenticationRequired(true))
            .Build();

        var services = new SmtpServer.ComponentModel.ServiceProvider();
        services.Add(new DelegatingUserAuthenticator((user, password) =>
            user == _settings["SmtpUser"] && password == _settings["SmtpPassword"]));
        services.Add(new FolderMessageStore(_settings["MailFolder"] ?? "mail"));

        return new SmtpServer.SmtpServer(options, services).StartAsync(stoppingToken);
    }

    private class FolderMessageStore : MessageStore
    {
        private readonly string _folder;

        public FolderMessageStore(string folder) => _folder = folder;

        public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
            ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            Directory.CreateDirectory(_folder);
            var path = Path.Combine(_folder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml");
            await File.WriteAllBytesAsync(path, buffer.ToArray(), cancellationToken);
            return SmtpResponse.Ok;
        }
    }
}
