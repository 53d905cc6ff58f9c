/*
 * Process-wide file logger reached through Instance. Trace and info calls are checked by Allows
 * against the caller's level setting, while exception calls skip that check. Every entry ends in
 * Write, which stamps the time and appends it under a shared lock.
 */
using System;
using System.IO;
using System.Text;
using RT2_5.Models.Interfaces;
using RT2_5.Models.Unmapped;

namespace EntityServices.Services
{
    // Writes the program's log: one file a day under the Logs folder of the current directory.
    public class LoggingService : ILoggingService
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so racing first calls still share one instance.
        /// </summary>
        private static readonly Lazy<LoggingService> lazy = new Lazy<LoggingService>(() => new LoggingService());
        private static readonly object _fileLock = new object();

        public static LoggingService Instance
        {
            get { return lazy.Value; }
        }

        private LoggingService()
        {
        }

        /// <summary>
        /// Written only when the setting is TRACE; INFO, ERROR, null or unknown settings drop it.
        /// </summary>
        public void LogTrace(string message, string loggingLevel)
        {
            if (Allows(loggingLevel, 0))
            {
                Write("TRACE", null, message);
            }
        }

        public void LogTrace(string category, string message, string loggingLevel)
        {
            if (Allows(loggingLevel, 0))
            {
                Write("TRACE", category, message);
            }
        }

        /// <summary>
        /// Dropped only when the setting is ERROR; null, empty or unrecognised settings count as
        /// INFO and let it through.
        /// </summary>
        public void LogInfo(string message, string loggingLevel)
        {
            if (Allows(loggingLevel, 1))
            {
                Write("INFO", null, message);
            }
        }

        public void LogException(Exception ex)
        {
            Write("ERROR", null, Describe(ex));
        }

        public void LogException(Exception ex, ExCoreInfo exCoreInfo)
        {
            LogException(ex, exCoreInfo, false, null);
        }

        // sendEmail: the caller asks for the exception to be mailed on. This program has no mail
        // settings, so such entries are marked [email] in the log for whoever reads it.
        public void LogException(Exception ex, ExCoreInfo exCoreInfo, bool sendEmail)
        {
            LogException(ex, exCoreInfo, sendEmail, null);
        }

        public void LogException(Exception ex, ExCoreInfo exCoreInfo, bool sendEmail, string methodName)
        {
            // A blank ProductVersion leaves a trailing space, which Trim removes. Null Company,
            // Workstation or Employee print as empty names, and a null exCoreInfo gives no context
            // at all.
            var context = exCoreInfo == null
                ? string.Empty
                : $"{exCoreInfo.ProgramName} {exCoreInfo.ProductVersion}".Trim() +
                  $"; Company: {exCoreInfo.Company?.CompanyName}; " +
                  $"Workstation: {exCoreInfo.Workstation?.WorkstationName}; User: {exCoreInfo.Employee?.UserName}";
            if (!string.IsNullOrEmpty(methodName))
            {
                context += $"; Method: {methodName}";
            }

            // With no context and no method name, the first line ends after the level tags and the
            // exception begins on the next line.
            Write("ERROR", sendEmail ? "email" : null, context + Environment.NewLine + Describe(ex));
        }

        /// <summary>
        /// Puts company, workstation and user first, then subject and body on their own lines when
        /// non-empty, then the exception; written at every setting.
        /// </summary>
        public void LogException(Exception ex, string loggingLevel, string companyName, string workstationName,
            string userName, bool sendEmail, string subject, string body, string emailTo, string emailCc)
        {
            var text = new StringBuilder();
            text.Append($"Company: {companyName}; Workstation: {workstationName}; User: {userName}");
            if (!string.IsNullOrEmpty(subject))
            {
                text.Append(Environment.NewLine).Append(subject);
            }

            if (!string.IsNullOrEmpty(body))
            {
                text.Append(Environment.NewLine).Append(body);
            }

            text.Append(Environment.NewLine).Append(Describe(ex));
            Write("ERROR", sendEmail ? "email" : null, text.ToString());
        }

        // Levels: TRACE (0) < INFO (1) < ERROR (2); an entry is written when its level is at or above the setting.
        private static bool Allows(string loggingLevel, int entryLevel)
        {
            int setting;
            // Case and surrounding spaces are ignored, so " trace " means 0; INFO, null and any
            // other text mean 1.
            switch ((loggingLevel ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "TRACE":
                    setting = 0;
                    break;
                case "ERROR":
                    setting = 2;
                    break;
                default:
                    setting = 1;
                    break;
            }

            // Example: setting ERROR (2) rejects an INFO entry since 1 < 2, while setting TRACE
            // (0) accepts both.
            return entryLevel >= setting;
        }

        private static string Describe(Exception ex)
        {
            var text = new StringBuilder();
            // Lists the outermost exception first, and each later one starts with "Inner: ". A
            // stack trace follows only for exceptions that were thrown, and a null exception gives
            // an empty string.
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e != ex)
                {
                    text.Append(Environment.NewLine).Append("Inner: ");
                }

                text.Append(e.GetType().FullName).Append(": ").Append(e.Message);
                if (!string.IsNullOrEmpty(e.StackTrace))
                {
                    text.Append(Environment.NewLine).Append(e.StackTrace);
                }
            }

            return text.ToString();
        }

        private static void Write(string level, string category, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}]" +
                       (string.IsNullOrEmpty(category) ? string.Empty : $" [{category}]") + $" {message}";
            // Only IO and access failures are swallowed, losing that entry; other exception types
            // still reach the caller.
            try
            {
                lock (_fileLock)
                {
                    var folder = Path.Combine(Environment.CurrentDirectory, "Logs");
                    Directory.CreateDirectory(folder);
                    // The local date names the file, so entries after midnight go to a new one; a
                    // missing file is created.
                    File.AppendAllText(Path.Combine(folder, $"{DateTime.Today:yyyy-MM-dd}-Log.txt"),
                        line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
