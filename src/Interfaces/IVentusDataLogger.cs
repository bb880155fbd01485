namespace Gartatro.Rm.DataCollector.Interfaces
{
    /// <summary>
    /// Represents an interface for collecting and saving Ventus data from Modbus PLCs.
    /// </summary>
    public interface IVentusDataLogger
    {
        /// <summary>
        /// Reads Modbus data from the Ventus sensor.
        /// </summary>
        /// <returns>A dictionary containing Modbus sensor data.</returns>
        Dictionary<string, string> ReadModbusData();

        /// <summary>
        /// Saves the given Modbus data as a CSV file.
        /// </summary>
        /// <param name="data">A dictionary containing Modbus sensor data.</param>
        void SaveDataAsCsv(Dictionary<string, string> data);
    }
}
