/*
 * Holds one recent log entry (its text, timestamp and level name) as stored by Manager's ring
 * buffer and returned by getLastLogMessages.
 */
using System;

namespace TalbeRio.Translation.Core
{
    public class LogMessage
    {
        public LogMessage(string message, DateTime date, string level){
            Message = message;
            Date = date;
            Level = level;
        }
        public string Message { get; set; }
        public DateTime Date { get; set; }

        public string Level { get; set; }
    }
}
