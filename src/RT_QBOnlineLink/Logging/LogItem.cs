/*
 * Pairs a log file name with the text of one log entry.
 */
namespace RT_QBOnlineLink.Logging
{
    public class LogItem
    {
        /// <summary>
        /// Leaves both properties null until they are assigned.
        /// </summary>
        public LogItem() { }

        public LogItem(string fileName, string entry)
        {
            this.LogFileName = fileName;
            this.LogEntry = entry;
        }
         public string LogFileName { get; set; }
        public string LogEntry { get; set; }

    }
}
