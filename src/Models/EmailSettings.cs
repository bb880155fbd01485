/*
 * Holds init-only settings for sending reports by email, covering the SMTP server, addresses,
 * credentials, message text, a send time and a report folder.
 */
namespace Gartatro.Rm.DataCollector.Models
{
    /// <summary>
    /// Settings for emailing
    /// </summary>
    public class EmailSettings
    { 
        public string SmtpServer { get; init; }

        public int Port { get; init; }

        public string FromAddress { get; init; }

        public string AppPassword { get; init; }

        public string ToAddress { get; init; }

        public string Subject { get; init; }

        public TimeSpan SendTime { get; init; }

        public string Body { get; init; }

        public string ReportFolderPath { get; init; }

        /// <summary>
        /// Enable is false unless configuration sets it.
        /// </summary>
        public bool Enable { get; init; } = false;
    }
}
