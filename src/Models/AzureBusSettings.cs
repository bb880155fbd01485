namespace Gartatro.Rm.DataCollector.Models
{
    /// <summary>
    /// Settings for Azure Bus
    /// </summary>
    public class AzureBusSettings
    {
        public string ConnectionString { get; init; }

        public string QueueName { get; init; }

        /// <summary>
        /// This stays off unless configuration sets it to true.
        /// </summary>
        public bool Enable { get; init; } = false;
    }
}
