/*
 * Holds init-only Modbus polling settings; the address list and CSV path default to empty rather
 * than null.
 */
namespace Gartatro.Rm.DataCollector.Models
{
    /// <summary>
    /// Modbus settings
    /// </summary>
    public class ModbusSettings
    { 
        public List<string> PlcIpAddresses { get; init; } = [];
        public int PlcPort { get; init; }
        public int PollingFrequency { get; init; }
        public string CsvFilePath { get; init; } = string.Empty;
    }
}
