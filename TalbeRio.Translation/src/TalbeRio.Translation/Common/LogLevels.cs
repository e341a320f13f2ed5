/*
 * Spreads one set of numeric levels over several classes and enums, so each caller's naming maps
 * to the same numbers: 1 debug, 2 info, 3 warning, 4 error, 5 fatal. A new name should reuse these
 * values.
 */
namespace TalbeRio.Translation.Common
{
    // The level names that callers hand to Manager.log, with the values it reads (1 = debug ... 5 = fatal).

    public static class LogLevel
    {
        public const int debug = 1;
        public const int error = 4;
        public const int Info = 2;
        public const int Error = 4;
        public const int DEBUG = 1;
        public const int INFO = 2;
        public const int WARN = 3;
        public const int ERROR = 4;
        public const int FATAL = 5;
    }

    public static class Level
    {
        public const int Info = 2;
        public const int Warning = 3;
        public const int Error = 4;
    }

    public static class LogEntrySeverity
    {
        public const int Error = 4;
    }

    public static class Logger
    {
        public enum Level
        {
            Debug = 1,
            Fatal = 5
        }
    }

    public enum GLLogLevel
    {
        Info = 2,
        /// <summary>
        /// Shares 2 with Info, so the two compare equal and ToString may print either name.
        /// </summary>
        SubmissionInfo = 2,
        WarningError = 3,
        Error = 4
    }
}
