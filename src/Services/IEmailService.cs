/*
 * Contract for sending HTML email, with a separate admin path. Each method takes an optional
 * attachment path that may be null and a cancellation token.
 */
using System.Net.Mail;
using System.Threading;
using MailKit;
using MailKit.Net.Smtp;
using MimeKit;
using Microsoft.AspNetCore.Hosting;
using AIAgentServer.Helpers;

namespace AIAgentServer.Services;

public interface IEmailService
{
    Task SendEmailAsync(string to, string subject, string html, string? attachment = null, CancellationToken ct = default);

    Task SendAdminEmailAsync(string to, string subject, string html, string? attachment = null, CancellationToken ct = default);
}
