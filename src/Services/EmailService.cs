/*
 * Builds HTML MIME messages, with an optional file attachment, and sends them over SMTP with
 * STARTTLS using the sender address and password from app settings. SendEmailAsync needs a request
 * context that carries a project name, and it sends only when that user's option enables email.
 * SendAdminEmailAsync needs no request and checks the app-level email switch instead. Both log and
 * rethrow any failure, so callers see it.
 */
using AIAgentServer.Helpers;
using AIAgentServer.Helpers.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using MimeKit;

namespace AIAgentServer.Services
{
    public class EmailService : IEmailService
    {
        private readonly AppSettings _appSettings;
        private readonly ISystemService _systemService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ILogger<EmailService> _logger;
        private readonly IUserOption _userOption;

        public EmailService(
            IOptions<AppSettings> appSettings, ISystemService systemService, IHttpContextAccessor httpContextAccessor, ILogger<EmailService> logger,
            IUserOption userOption)
        {
            _appSettings = appSettings.Value;
            _systemService = systemService;
            _httpContextAccessor = httpContextAccessor;
            _logger = logger;
            _userOption = userOption;
        }

        /// <summary>
        /// 메일 발송 공통 루틴
        /// </summary>
        /// <param name="to"></param>
        /// <param name="subject"></param>
        /// <param name="html"></param>
        /// <param name="attachment"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task SendEmailAsync(string to, string subject, string html, string attachment = null, CancellationToken ct = default)
        {
            // 이메일 발송
            var email = new MimeMessage();
            email.From.Add(MailboxAddress.Parse(_appSettings.EmailFrom));
            email.To.Add(MailboxAddress.Parse(to));
            email.Subject = subject;
            email.Body = new TextPart(MimeKit.Text.TextFormat.Html) { Text = html };

            // A null or empty attachment keeps a plain HTML body. Otherwise the attachment is read
            // from the given file path and the message becomes multipart.
            if (string.IsNullOrEmpty(attachment))
            {
                email.Body = new TextPart(MimeKit.Text.TextFormat.Html) { Text = html };
            }
            else
            {
                var builder = new BodyBuilder();
                builder.HtmlBody = html;
                await builder.Attachments.AddAsync(attachment);
                email.Body = builder.ToMessageBody();
            }

            try
            {
                // 정보베이스에 COMM_EMAIL_USE_YN 이 있는 경우 해당값으로 사용여부 판단
                if (_httpContextAccessor.HttpContext.Items.ContainsKey("projectName"))
                {
                    // When the option is anything but Y, the method returns without sending and
                    // without an error.
                    if (_userOption.EmailEnabled == "Y")
                    {
                        using var smtp = new MailKit.Net.Smtp.SmtpClient();
                        // A one-minute timeout applies to each SMTP operation; a server slower than
                        // that causes a failure that is then rethrown.
                        smtp.Timeout = 1000 * 60;

                        // The port setting is parsed here, so a non-numeric value fails with a
                        // format error that the catch logs and rethrows.
                        await smtp.ConnectAsync(_appSettings.SmtpHost, int.Parse(_appSettings.SmtpPort), MailKit.Security.SecureSocketOptions.StartTls, ct);
                        await smtp.AuthenticateAsync(_appSettings.EmailFrom, _appSettings.EmailPassword, ct);
                        await smtp.SendAsync(email, ct);
                        // Passing true sends QUIT before the connection closes.
                        await smtp.DisconnectAsync(true, ct);
                    }
                }
                else
                {
                    // With no project name in the request, the method fails before the email
                    // switch is checked, and the catch below logs this too.
                    throw new NotFoundException("로그인 정보가 없습니다.");
                }
            }
            catch (Exception ex)
            {
                // Logs only the inner exception's message when there is one, and otherwise the
                // message with the stack trace; throw keeps the original stack for the caller.
                this._logger.LogError($"SendEmailAsync Error : {ex.InnerException?.Message ?? (ex.Message+"\r\n"+ ex.StackTrace)}");

                throw;
            }
        }

        /// <summary>
        /// 관리자 메일 발송 공통 루틴
        /// </summary>
        /// <param name="to"></param>
        /// <param name="subject"></param>
        /// <param name="html"></param>
        /// <param name="attachment"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task SendAdminEmailAsync(string to, string subject, string html, string attachment = null, CancellationToken ct = default)
        {
            // 이메일 발송
            var email = new MimeMessage();
            email.From.Add(MailboxAddress.Parse(_appSettings.EmailFrom));
            email.To.Add(MailboxAddress.Parse(to));
            email.Subject = subject;
            if (string.IsNullOrEmpty(attachment))
            {
                email.Body = new TextPart(MimeKit.Text.TextFormat.Html) { Text = html };
            }
            else
            {
                var builder = new BodyBuilder();
                builder.HtmlBody = html;
                await builder.Attachments.AddAsync(attachment);
                email.Body = builder.ToMessageBody();
            }

            try
            {
                // The switch comes from app settings, not from the user option, so admin mail does
                // not depend on the request or login.
                if (_appSettings.EmailEnabled == "Y")
                {
                    using (var smtp = new MailKit.Net.Smtp.SmtpClient())
                    {
                        smtp.Timeout = 1000 * 60;

                        await smtp.ConnectAsync(_appSettings.SmtpHost, int.Parse(_appSettings.SmtpPort), MailKit.Security.SecureSocketOptions.StartTls, ct);
                        await smtp.AuthenticateAsync(_appSettings.EmailFrom, _appSettings.EmailPassword, ct);
                        await smtp.SendAsync(email, ct);
                        await smtp.DisconnectAsync(true, ct);
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the same logging rule as SendEmailAsync, and the exception is rethrown
                // unchanged.
                this._logger.LogError($"SendAdminEmailAsync Error : {ex.InnerException?.Message ?? (ex.Message + "\r\n" + ex.StackTrace)}");
                throw;
            }
        }
    }
}
