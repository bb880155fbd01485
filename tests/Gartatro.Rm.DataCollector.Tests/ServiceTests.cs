/*
 * Runs end-to-end tests of the built service and of the senders against local helper processes
 * (Python PLC and SMTP scripts and the Service Bus script), using a fresh temp folder. Start
 * launches a process and blocks until its output has shown a given text a given number of times.
 * Dispose kills every started process together with its children.
 */
using Gartatro.Rm.DataCollector.Services;
using MimeKit;
using System.Diagnostics;
using Xunit;

namespace Gartatro.Rm.DataCollector.Tests
{
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        private readonly List<Process> _processes = [];

        [Fact]
        public void PollsEachPlcIntoItsCsvFileAndExitsWithAnErrorEntryOnceAPlcIsUnreachable()
        {
            // The trailing numbers are the register values this PLC serves; the second PLC's
            // values end in 2, so the regex below can tell the two files apart.
            Start("/usr/bin/python3", "../../../../../stubs/ventus_plc.py 127.0.0.1 1502 11 21 31 41");
            Start("/usr/bin/python3", "../../../../../stubs/ventus_plc.py 127.0.0.2 1502 12 22 32 42");
            // The test waits for four save messages before reading the files, and the regex then
            // requires at least two rows in each file.
            var service = Start("dotnet", $"Gartatro.Rm.DataCollector.dll --ModbusSettings:PlcPort=1502 --ModbusSettings:CsvFilePath={_folder}", "Information: Ventus data has been saved.", 4);

            foreach (var plc in new[] { 1, 2 })
            {
                // The header must appear exactly once, followed by two or more rows ending in that
                // PLC's values; the doubled braces escape the quantifier inside the interpolated
                // string.
                Assert.Matches($"^Timestamp,WindSpeed,WindDirection,Temperature,AirPressure\n(.+,1{plc},2{plc},3{plc},4{plc}\n){{2,}}$",
                    File.ReadAllText($"{_folder}/127.0.0.{plc}_{DateTime.UtcNow:yyyy-MM-dd}.csv"));
            }

            // Killing the first PLC makes its next read fail, and the test expects the service to
            // log an error and exit with code 1.
            _processes[0].Kill();
            service.WaitForExit();
            Assert.Equal(1, service.ExitCode);
            Assert.Contains("Error: An error occurred", service.StandardOutput.ReadToEnd());
        }

        [Fact]
        public async Task DeliversOnlyTheCsvFilesByEmailAndToServiceBus()
        {
            var csvFiles = new Dictionary<string, string> { ["a.csv"] = "1", ["b.csv"] = "2" };
            // c.txt is written but kept out of csvFiles, so both comparisons below prove that
            // files other than CSV files are skipped.
            foreach (var (name, content) in csvFiles.Append(new("c.txt", "3")))
            {
                File.WriteAllText($"{_folder}/{name}", content);
            }

            Start("/usr/bin/python3", $"../../../../../stubs/smtp_server.py 127.0.0.1 2525 {_folder}/mail");
            Start("dotnet", $"run ../../../../../stubs/ServiceBus.cs -- {_folder}/bus");
            var emailSender = new EmailSender(new() { SmtpServer = "127.0.0.1", Port = 2525, FromAddress = "a@b", AppPassword = "c", ToAddress = "d@e", Subject = "f", Body = "g" });
            // UseDevelopmentEmulator lets the client use plain AMQP to the local listener on port
            // 5672.
            var azureBusSender = new AzureBusSender(new() { ConnectionString = "Endpoint=sb://127.0.0.1;SharedAccessKeyName=a;SharedAccessKey=b;UseDevelopmentEmulator=true", QueueName = "c" });

            await new DataSenderService([emailSender, azureBusSender]).ProcessAndSendAsync(_folder, default);

            // Single also checks that exactly one mail arrived.
            var mail = MimeMessage.Load(Directory.GetFiles($"{_folder}/mail/new").Single());
            Assert.Equal(("f", "g"), (mail.Subject, mail.TextBody.TrimEnd()));
            Assert.Equal(csvFiles, mail.Attachments.Cast<MimePart>().ToDictionary(part => part.FileName, part => new StreamReader(part.Content.Open()).ReadToEnd()));
            Assert.Equal(csvFiles, Directory.GetFiles($"{_folder}/bus").ToDictionary(Path.GetFileName, File.ReadAllText));
        }

        /// <summary>
        /// Kill(true) also ends child processes, such as the program that dotnet run starts.
        /// </summary>
        public void Dispose() => _processes.ForEach(process => process.Kill(true));

        private Process Start(string fileName, string arguments, string text = "listening", int count = 1)
        {
            _processes.Add(Process.Start(new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true }));
            while (count > 0)
            {
                // Counts the output lines that contain the text; if the process exits first,
                // ReadLine returns null and this line throws instead of looping forever.
                count -= _processes[^1].StandardOutput.ReadLine().Contains(text) ? 1 : 0;
            }

            return _processes[^1];
        }
    }
}
