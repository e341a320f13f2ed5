using System;
using System.Collections.Generic;
using TalbeRio.Connect.RestClient;
using TalbeRio.Connect.RestClient.Model;
using System.Threading;
using log4net.Core;
using EPiServer.Logging.Compatibility;
namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Buffers log entries in memory and uploads them in batches through GCExchange. A batch goes
    /// out when the buffer reaches the message limit, or from a background thread once the upload
    /// interval has passed.
    /// </summary>
    public class GCCLogger
    {
        /// <summary>
        /// List where messages are bufferd before they are uploaded.
        /// </summary>
        static List<LogEntry> messages;
        private static readonly object messagesLock = new object();
        static private GCExchange xchange;

        internal static bool isInitialized = false;
        public const string DEFAULT_ORIGIN = "EPiServerGLEPI11.8.2";
        public const int DEFAULT_MESSAGE_LIMIT = 100;
        public const int DEFAULT_UPLOAD_INTERVAL = 120;
        private static string Origin;
        private static int MessageLimit;
        private static int UploadInterval;
        private static Thread thread;
        private static DateTime lastUploadTime;
        private static readonly ILog Logger = LogManager.GetLogger(nameof(GCCLogger));
        /// <summary>
        /// Gets the origin of the client for TalbeRio sessions.
        /// </summary>
        /// <returns>
        /// Origin
        /// </returns>
        private static string GetOrigin() 
        {
            if (String.IsNullOrWhiteSpace(Origin)) 
            {
                return DEFAULT_ORIGIN;
            }
            return Origin;
        }

        /// <summary>
        /// A limit or interval of zero or below counts as unset, and the defaults of 100 messages
        /// and 120 seconds apply.
        /// </summary>
        private static int GetMessageLimit()
        {
            if (MessageLimit <= 0)
            {
                return DEFAULT_MESSAGE_LIMIT;
            }
            return MessageLimit;
        }

        private static int GetUploadInterval()
        {
            if (UploadInterval <= 0)
            {
                return DEFAULT_UPLOAD_INTERVAL;
            }
            return UploadInterval;
        }
        /// <summary>
        /// Generaters LogEntry from loggingEvents
        /// </summary>
        /// <param name="loggingEvent">Event from log4net</param>
        /// <param name="o">Origin</param>
        /// <param name="ML">MessageLimit for batch</param>
        /// <param name="UI">UploadInterval</param>
        public static void Log(LoggingEvent loggingEvent, string o, int ML, int UI) 
        {
            // Once initialization has run and produced no exchange, entries are dropped. Before
            // the first upload attempt, they are still buffered.
            if (isInitialized && xchange == null) 
            {
                return;
            }
            // Every call overwrites the shared origin, limit and interval, so the most recent
            // caller's values apply to the whole buffer.
            Origin = o;
            MessageLimit = ML;
            UploadInterval = UI;
            LogEntry entry = new LogEntry(
                loggingEvent.Level.Name,
                DateTime.Now,
                loggingEvent.RenderedMessage,
                GetOrigin());
            entry.className = loggingEvent.LoggerName;
            if (loggingEvent.LocationInformation != null)
            {
                if (loggingEvent.LocationInformation.MethodName != null)
                {
                    entry.method = loggingEvent.LocationInformation.MethodName;
                }
                if (loggingEvent.LocationInformation.ClassName != null)
                {
                    entry.className = loggingEvent.LocationInformation.ClassName;
                }
            }
            // The event's own timestamp replaces the DateTime.Now passed to the constructor.
            entry.timestamp = loggingEvent.TimeStamp;
            addMessage(entry);
        }
        /// <summary>
        /// Generates a LogEntry from a message of Manager.log
        /// </summary>
        /// <param name="level">DEBUG, INFO, WARN, ERROR or FATAL</param>
        public static void Log(string level, string message, string loggerName, string source, string o, Exception ex, string data)
        {
            if (isInitialized && xchange == null)
            {
                return;
            }
            Origin = o;
            LogEntry entry = new LogEntry(
                "FATAL".Equals(level) ? "error" : level,
                DateTime.Now,
                message + (data == null ? "" : " " + data),
                GetOrigin());
            entry.className = loggerName;
            entry.method = source;
            if (ex != null)
            {
                entry.errorDetails = ex.Message;
                entry.stacktrace = ex.StackTrace;
            }
            addMessage(entry);
        }
        /// <summary>
        /// Adds message to messages and uploads them when the
        /// message limit is reached.
        /// </summary>
        /// <param name="entry">Log entry</param>
        static void addMessage(LogEntry entry) 
        {              
            lock (messagesLock)
            {
            if (messages == null)
                messages = new List<LogEntry>();
            // Each new entry moves lastUploadTime forward, so the timed upload happens only after
            // a full interval with no new entries.
            lastUploadTime = DateTime.Now;
            // The watcher thread is started on the first entry and restarted if it has ended.
            if (thread == null || !thread.IsAlive)
            {
                thread = new Thread(AutoUpload);
                thread.Start();
            }
            
            messages.Add(entry);
            if (messages.Count >= GetMessageLimit())
            {
                // Called while messagesLock is held. uploadInThread takes the same lock again,
                // which works because Monitor locks are reentrant on the same thread.
                uploadInThread();
            }
            }
        }
        /// <summary>
        /// Tries to get GCExchange instance. If it can't be obtained this method returns null
        /// </summary>
        /// <returns></returns>
        static GCExchange GetGCExchange() 
        {
            // The exchange is requested only once. If it comes back null, isInitialized stays true
            // and later Log calls are dropped.
            if (xchange == null && !isInitialized) 
            {
                xchange = Manager.GetGCExchange();
                isInitialized = true;
            }
            return xchange;
        }
        /// <summary>
        /// Uploads collected log entries to GC in new thread
        /// and resets pending messages.
        /// </summary>
        static private void uploadInThread() 
        {
            List<LogEntry> toUpload;
            lock (messagesLock)
            {
                // The buffer is copied and replaced under the lock, so entries added during the
                // upload go into the new list.
                toUpload = new List<LogEntry>(messages);
                messages = new List<LogEntry>();
            }
            // The upload runs on its own thread, so callers of Log do not wait on the network.
            Thread uploadThread = new Thread(
                () => 
                {
                    upload(toUpload);
                }
            );
            uploadThread.Start();           
        }
        static private void upload(List<LogEntry> toUpload)
        {
            try
            {
                GCExchange xchange = GetGCExchange();
                if (xchange != null)
                {
                    xchange.addLog(toUpload);
                    lastUploadTime = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                // Errors go to the local log only. The batch already taken from the buffer is not
                // put back.
                Logger.Error("Error uploading messages", e);
            }
        }
        /// <summary>
        /// Polls every 30 seconds. Example: with the default 120-second interval, buffered entries
        /// go out between 120 and 150 seconds after the last one was added.
        /// </summary>
        static public void AutoUpload()
        {
            while (true)
            {
                //More than the upload interval since last upload and there are messages => upload event
                if (messages != null && DateTime.Now > lastUploadTime.AddSeconds(GetUploadInterval())
                    && messages.Count > 0)
                {
                    Logger.Info("Autoupload messages");
                    uploadInThread();
                }
                else if (messages?.Count == 0)
                {
                    //Log might not have been written since last upload time check
                    lastUploadTime = DateTime.Now;
                }
                Thread.Sleep(30 * 1000);
            }
        }
    }
}
