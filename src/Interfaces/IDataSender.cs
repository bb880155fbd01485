/*
 * Contract for asynchronously sending a list of CSV file paths, with cancellation.
 */
namespace Gartatro.Rm.DataCollector.Interfaces
{
    public interface IDataSender
    {
        Task SendDataAsync(List<string> csvFilePaths, CancellationToken cancellationToken);
    }
}
