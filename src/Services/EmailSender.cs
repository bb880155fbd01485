/*
 * Builds one MIME message with the configured body text and every given file attached. It then
 * sends that message over SMTP on a new client for each call, in the order connect, authenticate,
 * send, disconnect.
 */
using Gartatro.Rm.DataCollector.Interfaces;
using Gartatro.Rm.DataCollector.Models;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace Gartatro.Rm.DataCollector.Services
{
    /// <summary>
    /// Sends the files as attachments of one email
    /// </summary>
    public class EmailSender(EmailSettings emailSettings) : IDataSender
    {
        public async Task SendDataAsync(List<string> csvFilePaths, CancellationToken cancellationToken)
        {
            var body = new BodyBuilder { TextBody = emailSettings.Body };
            // Add(path) reads each file and names the attachment after it, which is the FileName
            // the test reads back.
            csvFilePaths.ForEach(path => body.Attachments.Add(path));
            // Parse throws on a malformed address, before any connection is opened.
            var message = new MimeMessage([MailboxAddress.Parse(emailSettings.FromAddress)], [MailboxAddress.Parse(emailSettings.ToAddress)], emailSettings.Subject, body.ToMessageBody());

            using var client = new SmtpClient();
            // Auto uses implicit SSL on port 465 and otherwise uses STARTTLS when the server
            // offers it.
            await client.ConnectAsync(emailSettings.SmtpServer, emailSettings.Port, SecureSocketOptions.Auto, cancellationToken);
            // The sender address also serves as the login name.
            await client.AuthenticateAsync(emailSettings.FromAddress, emailSettings.AppPassword, cancellationToken);
            await client.SendAsync(message, cancellationToken);
            // Passing true sends QUIT before the socket is closed.
            await client.DisconnectAsync(true, cancellationToken);
        }
    }
}
