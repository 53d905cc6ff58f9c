/*
 * Appends a stopwatch's elapsed milliseconds to a log message; a null stopwatch reports 0ms.
 */
using System.Diagnostics;

namespace EntityServices
{
    public static class LogLineUtil
    {
        public static string Timing(string message, ref Stopwatch sw)
        {
            var elapsed = sw?.ElapsedMilliseconds ?? 0;
            return $"{message} Elapsed: {elapsed}ms";
        }
    }
}
