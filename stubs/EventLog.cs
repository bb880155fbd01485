// Stand-in for the Windows event log, built in off Windows only: writes each entry to the console.
namespace System.Diagnostics
{
    public class EventLog
    {
        public string Source { get; set; }

        public void WriteEntry(string message, EventLogEntryType type) => Console.WriteLine($"{type}: {message}");
    }
}
