// Stand-in for EPiServer.Logging(.Compatibility), EPiServer.Approvals and visitor groups: log lines go to the
// console's error stream; the site defines no approval sequences and no visitor groups.
using System;

namespace EPiServer.Logging
{
    public enum Level { Information, Error, Debug, Warning, Critical }

    public interface ILogger
    {
        void Log(Level level, string message, Exception exception);
    }

    internal class ConsoleLogger : ILogger
    {
        private readonly string _name;

        public ConsoleLogger(string name) => _name = name;

        /// <summary>
        /// Every level is written, Debug included, with no threshold such as a configured log
        /// provider would apply.
        /// </summary>
        public void Log(Level level, string message, Exception exception) =>
            Console.Error.WriteLine(DateTime.Now.ToString("s") + " " + level + " " + _name + ": " + message + (exception == null ? "" : " " + exception));
    }

    public static class LoggerExtensions
    {
        public static void Log(this ILogger logger, Level level, string message, params object[] args) =>
            logger.Log(level, args == null || args.Length == 0 ? message : string.Format(message, args), (Exception)null);

        public static void Debug(this ILogger logger, string message, Exception exception = null) => logger.Log(Level.Debug, message, exception);

        public static void Information(this ILogger logger, string message, Exception exception = null) => logger.Log(Level.Information, message, exception);

        public static void Warning(this ILogger logger, string message, Exception exception = null) => logger.Log(Level.Warning, message, exception);

        public static void Error(this ILogger logger, string message, Exception exception = null) => logger.Log(Level.Error, message, exception);

        public static void Critical(this ILogger logger, string message, Exception exception = null) => logger.Log(Level.Critical, message, exception);
    }

    public static class LogManager
    {
        public static ILogger GetLogger(Type type) => new ConsoleLogger(type.FullName);
    }
}

namespace EPiServer.Logging.Compatibility
{
    public interface ILog
    {
        void Info(object message);
        void Error(object message, Exception exception);
    }

    public static class LogManager
    {
        public static ILog GetLogger(string name) => new Log(new ConsoleLogger(name));

        private class Log : ILog
        {
            private readonly ILogger _logger;

            public Log(ILogger logger) => _logger = logger;

            public void Info(object message) => _logger.Log(Level.Information, message?.ToString(), null);

            public void Error(object message, Exception exception) => _logger.Log(Level.Error, message?.ToString(), exception);
        }
    }
}

namespace EPiServer.Approvals
{
    public class ApprovalDefinition
    {
        public bool IsEnabled { get; set; }
    }

    public class ApprovalDefinitionResolveResult
    {
        public ApprovalDefinition Definition { get; set; }
    }

    /// <summary>No approval sequences are defined on the site.</summary>
    public interface IApprovalDefinitionRepository { }

    internal class ApprovalDefinitionRepository : IApprovalDefinitionRepository { }
}

namespace EPiServer.Approvals.ContentApprovals
{
    public static class ContentApprovalDefinitionRepositoryExtensions
    {
        /// <summary>
        /// The Definition of the result is always null, for every content link, rather than a
        /// definition resolved for the content.
        /// </summary>
        public static System.Threading.Tasks.Task<ApprovalDefinitionResolveResult> ResolveAsync(this IApprovalDefinitionRepository repository, Core.ContentReference contentLink) =>
            System.Threading.Tasks.Task.FromResult(new ApprovalDefinitionResolveResult());
    }
}

namespace EPiServer.Personalization.VisitorGroups
{
    public class VisitorGroup
    {
        public string Name { get; set; }
        public bool IsSecurityRole { get; set; }
    }

    /// <summary>No visitor groups are defined on the site.</summary>
    public interface IVisitorGroupRepository
    {
        System.Collections.Generic.IEnumerable<VisitorGroup> List();
    }

    internal class VisitorGroupRepository : IVisitorGroupRepository
    {
        public System.Collections.Generic.IEnumerable<VisitorGroup> List() => new VisitorGroup[0];
    }
}
