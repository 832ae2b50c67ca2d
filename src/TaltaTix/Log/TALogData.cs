/*
 * Immutable record of one stored log entry: its sequence id, text, level and timestamp, all set
 * once by the constructor.
 */
using System;

namespace TaltaTix.Log
{
    public class TALogData
    {
        public TALogData(int id, string message, LogLevel level, DateTime time)
        {
            ID = id;
            Message = message;
            Level = level;
            Time = time;
        }

        public int ID { get; private set; }
        public string Message { get; private set; }
        public LogLevel Level { get; private set; }
        public DateTime Time { get; private set; }
    }
}
