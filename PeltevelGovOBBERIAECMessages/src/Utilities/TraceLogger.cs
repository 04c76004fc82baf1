using System;
using System.Diagnostics;
using System.Globalization;

namespace Peltevel.Gov.OBBERIA.EC.Utilities
{
    /// <summary>
    /// Writes the log to the console, one line a call.
    /// </summary>
    public sealed class TraceLogger
    {
        private TraceLogger() { }

        /// <summary>
        /// Writes the time, the event type, the log type and the message on one line.
        /// </summary>
        /// <param name="message">Text to log</param>
        /// <param name="eventType">Severity of the entry</param>
        /// <param name="logType">Category of the entry</param>
        public static void Log(string message, TraceEventType eventType, LogType logType)
        {
            Console.WriteLine(string.Format(CultureInfo.CurrentCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}", DateTime.Now, eventType, logType, message));
        }
    }
}
