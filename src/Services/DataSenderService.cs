using Gartatro.Rm.DataCollector.Interfaces;

namespace Gartatro.Rm.DataCollector.Services
{
    /// <summary>
    /// Hands the CSV files of a folder to each registered sender
    /// </summary>
    public class DataSenderService(IEnumerable<IDataSender> dataSenders) : IDataSenderService
    {
        public Task ProcessAndSendAsync(string folderPath, CancellationToken cancellationToken)
        {
            var csvFilePaths = Directory.GetFiles(folderPath, "*.csv").ToList();
            return Task.WhenAll(dataSenders.Select(dataSender => dataSender.SendDataAsync(csvFilePaths, cancellationToken)));
        }
    }
}
