/*
 * Collects info, warning and error messages in the order they are added. Counts are computed by
 * scanning all entries on each access. ValidationEventHandler lets schema validation feed the log
 * directly by mapping each event's severity to an entry type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Schema;

namespace GAEBXmlChecker
{
    public class Log
    {
        public List<LogEntry> Entries
        { get { return this._Entries; } }

        public int ErrorCount
        {
            // Recounted on every read, so it always matches the current entries.
            get { return this.Count(LogEntryType.Error); }
        }

        public int WarningCount
        {
            get { return this.Count(LogEntryType.Warning); }
        }

        public int InfoCount
        {
            get { return this.Count(LogEntryType.Info); }
        }

        private List<LogEntry> _Entries = new List<LogEntry>();

        /// <summary>
        /// Emits one line per entry in insertion order; info lines carry no prefix, while warnings
        /// and errors get the German labels "Warnung: " and "Fehler: ".
        /// </summary>
        public string GetAsString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (LogEntry entry in this._Entries)
            {
                switch (entry.EntryType)
                {
                    case LogEntryType.Info:
                        sb.AppendLine(entry.Message);
                        break;

                    case LogEntryType.Warning:
                        sb.AppendLine("Warnung: " + entry.Message);
                        break;

                    case LogEntryType.Error:
                        sb.AppendLine("Fehler: " + entry.Message);
                        break;
                }
            }

            return sb.ToString();
        }

        internal void Clear()
        {
            this.Entries.Clear();
        }

        internal void AddError(string message)
        {
            this.Entries.Add(new LogEntry(LogEntryType.Error, message));
        }

        internal void AddWarning(string message)
        {
            this.Entries.Add(new LogEntry(LogEntryType.Warning, message));
        }

        internal void AddInfo(string message)
        {
            this.Entries.Add(new LogEntry(LogEntryType.Info, message));
        }

        /// <summary>
        /// Severities other than Error and Warning fall through to info, so no event is dropped.
        /// </summary>
        internal void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Error)
                this.AddError(e.Message);
            else if (e.Severity == XmlSeverityType.Warning)
                this.AddWarning(e.Message);
            else
                this.AddInfo(e.Message);
        }

        private int Count(LogEntryType logEntryType)
        {
            int result = 0;

            foreach (LogEntry entry in this._Entries)
                if (entry.EntryType == logEntryType) result++;

            return result;
        }
    }
}
