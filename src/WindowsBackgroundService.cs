/*
 * Runs a hosted loop that, until cancelled, asks each Ventus logger to read Modbus data and save
 * it as CSV, then writes an event log entry. Once the UTC date moves past the last send date, it
 * passes the current logger's CSV path to the data sender service. The wait between cycles comes
 * from the first logger's polling frequency. Cancellation ends the loop quietly; any other
 * exception is written to the event log and ends the process.
 */
using Gartatro.Rm.DataCollector.Interfaces;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Gartatro.Rm.DataCollector
{
    /// <summary>
    /// Service for windows
    /// </summary>
    /// <param name="ventusDataLoggers">Configuration</param>
    /// <param name="logger">Logger instance</param>
    /// <param name="eventLog">Event log</param>
    /// <param name="dataSenderService">file sender service</param>
    /// <exception cref="ArgumentNullException">If the data loggers, the logger or the event log is null</exception>
    public sealed class WindowsBackgroundService(
        IEnumerable<VentusDataLogger> ventusDataLoggers,
        ILogger<WindowsBackgroundService> logger,
        EventLog eventLog,
        IDataSenderService dataSenderService) : BackgroundService
    {
        /// <summary>
        /// Dividing this by the polling frequency gives the delay between cycles.
        /// </summary>
        private const int MinuteInMiliSeconds = 60000;

        private readonly IEnumerable<VentusDataLogger> _ventusDataLoggers = ventusDataLoggers ?? throw new ArgumentNullException(nameof(ventusDataLoggers));

        private readonly ILogger<WindowsBackgroundService> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

        private readonly EventLog _eventLog = eventLog ?? throw new ArgumentNullException(nameof(eventLog));

        /// <summary>
        /// This starts at construction time, so the first send happens after the first UTC
        /// midnight, not at startup.
        /// </summary>
        private DateTime _lastEmailSentDate = DateTime.UtcNow;

        private IDataSenderService _dataSenderService = dataSenderService;

        /// <inheritdoc/>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                // With no loggers this stays 1, giving one cycle per minute.
                int pollingFrequency = 1;
                foreach (var ventusDataLogger in _ventusDataLoggers)
                {
                    pollingFrequency = ventusDataLogger.PollingFrequency;
                    // Only the first logger's frequency is used, and it paces every logger. For
                    // example, 4 gives 60000/4 = 15000 ms; 0 throws DivideByZeroException and
                    // exits through the outer catch.
                    break;
                }

                while (!stoppingToken.IsCancellationRequested)
                {
                    foreach (var ventusDataLogger in _ventusDataLoggers)
                    {
                        var data = ventusDataLogger.ReadModbusData();

                        ventusDataLogger.SaveDataAsCsv(data);

                        _eventLog.WriteEntry("Ventus data has been saved.", EventLogEntryType.Information);

                        //Attempt to send Email Once a day
                        if (DateTime.UtcNow.Date > _lastEmailSentDate.Date)
                        {
                            try
                            {
                                await _dataSenderService.ProcessAndSendAsync(
                                    ventusDataLogger.CsvFilePath,
                                    stoppingToken);

                                _logger.LogInformation($"Starting data processing cycle at: {DateTimeOffset.Now}");

                                _eventLog.WriteEntry("Collected data has sent to Welnebex servers.", EventLogEntryType.Information);
                            }
                            catch (Exception ex)
                            {
                                // This also catches a cancelled send; the loop then continues
                                // until the cancelled delay below stops it.
                                _logger.LogError(ex, "Error during processing cycle.");
                            }

                            // This is set even when sending failed, so the next attempt waits for
                            // the next UTC day.
                            _lastEmailSentDate = DateTime.UtcNow;
                        }
                    }
                    await Task.Delay(MinuteInMiliSeconds / pollingFrequency, stoppingToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                var errorMessage = $"An error occurred: {ex.Message}\nStack Trace: {ex.StackTrace}";
                _eventLog.WriteEntry(errorMessage, EventLogEntryType.Error);

                // This terminates the whole process with exit code 1, not just this loop.
                Environment.Exit(1);
            }
        }
    }
}
