/*
 * Delivers CSV files to a Service Bus queue in one send call, one message per file, with the
 * file's bytes as the body and its file name as Subject.
 */
using Azure.Messaging.ServiceBus;
using Gartatro.Rm.DataCollector.Interfaces;
using Gartatro.Rm.DataCollector.Models;

namespace Gartatro.Rm.DataCollector.Services
{
    /// <summary>
    /// Sends each file as one message to the Azure Service Bus queue
    /// </summary>
    public class AzureBusSender(AzureBusSettings azureBusSettings) : IDataSender
    {
        public async Task SendDataAsync(List<string> csvFilePaths, CancellationToken cancellationToken)
        {
            // A new client is created and disposed on every call, so no connection is kept between
            // sends.
            await using var client = new ServiceBusClient(azureBusSettings.ConnectionString);
            // The Subject carries the bare file name, which is what the receiving side uses to
            // name the stored file.
            await client.CreateSender(azureBusSettings.QueueName).SendMessagesAsync(csvFilePaths.Select(path => new ServiceBusMessage(File.ReadAllBytes(path)) { Subject = Path.GetFileName(path) }), cancellationToken);
        }
    }
}
