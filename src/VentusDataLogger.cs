/*
 * Talks to one PLC per instance. ReadModbusData opens a TCP connection, reads four registers and
 * maps them to named values plus a UTC timestamp. SaveDataAsCsv appends that dictionary as one row
 * to a file for that PLC and that day. The two properties pass the shared polling settings on to
 * the caller.
 */
using Gartatro.Rm.DataCollector.Interfaces;
using Gartatro.Rm.DataCollector.Models;
using System.Net.Sockets;

namespace Gartatro.Rm.DataCollector
{
    /// <summary>
    /// Polls one Ventus PLC over Modbus TCP and saves its readings as CSV rows
    /// </summary>
    public class VentusDataLogger(string plcIpAddress, ModbusSettings modbusSettings) : IVentusDataLogger
    {
        public int PollingFrequency => modbusSettings.PollingFrequency;

        public string CsvFilePath => modbusSettings.CsvFilePath;

        public Dictionary<string, string> ReadModbusData()
        {
            // A connection is opened and closed for every reading; an unreachable PLC makes this
            // line throw.
            using var stream = new TcpClient(plcIpAddress, modbusSettings.PlcPort).GetStream();

            // MBAP header for unit 1, then function 0x03 for registers 0 to 3
            stream.Write([0, 1, 0, 0, 0, 6, 1, 3, 0, 0, 0, 4]);
            // The reply holds 9 header bytes (7 of MBAP, the function code and the byte count)
            // plus 2 bytes per register; ReadExactly throws if the stream ends sooner.
            var response = new byte[17];
            stream.ReadExactly(response);

            var data = new Dictionary<string, string> { ["Timestamp"] = DateTime.UtcNow.ToString("o") };
            string[] names = ["WindSpeed", "WindDirection", "Temperature", "AirPressure"];
            for (int i = 0; i < names.Length; i++)
            {
                // Registers are big-endian: bytes 0x00 and 0x0B at offsets 9 and 10 give WindSpeed
                // 11.
                data[names[i]] = (response[9 + 2 * i] << 8 | response[10 + 2 * i]).ToString();
            }

            return data;
        }

        public void SaveDataAsCsv(Dictionary<string, string> data)
        {
            // The name joins the PLC address and the UTC date, so a new file starts at UTC
            // midnight.
            var filePath = Path.Combine(Directory.CreateDirectory(CsvFilePath).FullName, $"{plcIpAddress}_{DateTime.UtcNow:yyyy-MM-dd}.csv");
            // The header is written only when the file is new, so the column order follows the
            // dictionary's keys, Timestamp first.
            var header = File.Exists(filePath) ? "" : string.Join(",", data.Keys) + "\n";
            File.AppendAllText(filePath, header + string.Join(",", data.Values) + "\n");
        }
    }
}
