/*
 * Contract for asynchronously processing and sending what a folder path points to, with
 * cancellation.
 */
namespace Gartatro.Rm.DataCollector.Interfaces
{
    public interface IDataSenderService
    {
        Task ProcessAndSendAsync(string folderPath, CancellationToken cancellationToken);
    }
}
