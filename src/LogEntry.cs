/*
 * Defines immutable log records that pair a severity level with a message, both fixed at
 * construction.
 */
namespace GAEBXmlChecker
{
    /// <summary>
    /// Explicit values keep each level's number stable if members are reordered.
    /// </summary>
    public enum LogEntryType
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }

    public class LogEntry
    {
        private LogEntryType _EntryType;
        private string _Message;

        public LogEntry(LogEntryType entryType, string message)
        {
            _EntryType = entryType;
            _Message = message;
        }

        public LogEntryType EntryType { get { return _EntryType; } }
        public string Message { get { return _Message; } }
    }
}
