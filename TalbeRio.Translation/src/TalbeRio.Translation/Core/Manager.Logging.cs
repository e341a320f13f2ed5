/*
 * Logging, log archiving and error mail for Manager. Most log calls end in log(level, message,
 * source, e, data), which first passes the entry to logGcc for GCCLogger under its own threshold.
 * It then records the entry in a ring buffer read by getLastLogMessages, and writes it to the
 * shared file ILogger when the level reaches logLevel. The logger, both thresholds and the ring
 * buffer are static and built lazily from GL settings and the configuration; resetLogging clears
 * them so the next call rebuilds them. getLogsArchive zips the log files, and sendErrorMail mails
 * recipients while suppressing a repeat of the last body.
 */
using EPiServer.Core;
using EPiServer.Shell;
using EPiServer.Web;
using EPiServer.Web.Routing;
using EPiServer;
using TalbeRio.Translation.Common;
using TalbeRio.Connect;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Schema;
using Microsoft.Extensions.Logging;
namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {

        private static List<LangPair> sources = new List<LangPair>();
        /// <summary>
        /// Upper bound for CopyStream's buffer; streams shorter than this get a buffer of their own
        /// length.
        /// </summary>
        private const long BUFFER_SIZE = 4096;
        private static HashSet<string> gridPages2 = new HashSet<string>();
        /// <summary>
        /// Shared file logger, created by createLogger on first use and replaced only by a forced
        /// rebuild; every write uses ?. so a null logger drops output without error.
        /// </summary>
        public static ILogger? logger = null;
        /// <summary>
        /// Array form of getLanguagesListAsList.
        /// </summary>
        public static LangPair[] getLanguagesList()
        {
            return getLanguagesListAsList().ToArray<LangPair>();
        }

        /// <summary>
        /// This method is used to convert log levels between numbers and string values
        /// </summary>
        /// <param name="input">log level might be string or number</param>
        /// <returns>opposite log level</returns>
        public static string convertLogLevel(string input){
            // Null or empty input yields the numeric default "2" (INFO), whichever form the caller
            // expected.
            if (string.IsNullOrEmpty(input)){
                return "2";
            }
            // Numbers 1–5 map to names and names back to numbers; matching is exact and
            // case-sensitive, so "info" or " 2" reach the unknown case below.
            if (input.Equals("1")){
                return "DEBUG";
            }
            if (input.Equals("2")){
                return "INFO";
            }
            if (input.Equals("3")){
                return "WARN";
            }
            if (input.Equals("4")){
                return "ERROR";
            }
            if (input.Equals("5")){
                return "FATAL";
            }
            if (input.Equals("DEBUG")){
                return "1";
            }
            if (input.Equals("INFO")){
                return "2";
            }
            if (input.Equals("WARN")){
                return "3";
            }
            if (input.Equals("ERROR")){
                return "4";
            }
            if (input.Equals("FATAL")){
                return "5";
            }
            // Unknown input is logged as a warning and mapped to "2"; e.g. "7" and "Warning" both
            // return "2".
            log(3, "Problem converting log level.", "convertLogLevel("+input+")");
            return "2";
        }

        /// <summary>
        /// File logger threshold on the 1 (DEBUG) to 5 (FATAL) scale; -1 means not yet loaded, so
        /// the next log call reads it from the configuration.
        /// </summary>
        private static int logLevel = -1;
        /// <summary>
        /// GCC forwarding threshold; -1 means not yet computed, and 10 turns forwarding off because
        /// no level reaches it.
        /// </summary>
        private static int logLevelGcc = -1;
        /// <summary>
        /// Origin tag sent with each GCCLogger entry, resolved lazily in logGcc.
        /// </summary>
        private static string logGccOrigin = "";
        public static void setLogLevel(string levelStr)
        {
            // Int32.Parse throws on text such as "INFO"; numbers outside 1–5 are ignored and the
            // previous threshold stays.
            int level = Int32.Parse(levelStr);
            if (level > 0 && level < 6){
                logLevel = level;
            }
        }

        /// <summary>
        /// Writes straight to the file logger at Information, skipping the logLevel threshold, the
        /// ring buffer and GCC forwarding.
        /// </summary>
        public static void log(string message){
            createLogger();
            logger?.LogInformation(message);
        }

        /// <summary>
        /// Writes at Debug directly, bypassing logLevel, the ring buffer and GCC; the file sink
        /// accepts Debug and above.
        /// </summary>
        public static void logGccDebug(string message, Exception e = null)
        {
            createLogger();
            logger?.LogDebug(e, message);
        }
        /// <summary>
        /// Exception-only form: the text given as source becomes the source tag and the message is
        /// empty.
        /// </summary>
        public static void log(int level, string source, Exception e)
        {
            log(level, "", source, e, null);
        }

        public static void log(int level, string message, string source)
        {
            log(level, message, source, null);
        }

        public static void log(int level, string message, string source, string data)
        {
            log(level, message, source, null, data);
        }

        /// <summary>
        /// LogLevel values cast straight onto this scale: Debug 1, Information 2, Warning 3, Error
        /// 4, Critical 5; Trace casts to 0, which matches no case in the level switch and so never
        /// reaches the file logger.
        /// </summary>
        public static void log(Microsoft.Extensions.Logging.LogLevel level, string message, string source)
        {
            log((int)level, message, source);
        }

        public static void log(Microsoft.Extensions.Logging.LogLevel level, string source, Exception e)
        {
            log((int)level, source, e);
        }

        public static void log(Microsoft.Extensions.Logging.LogLevel level, string message, string source, Exception e)
        {
            log((int)level, message, source, e);
        }

        /// <summary>
        /// Formats "[source] message" and writes at Error with no threshold, ring buffer or GCC
        /// step; addLastMessage relies on this so its own failure cannot recurse into the buffer.
        /// </summary>
        public static void logError(string message, string source)
        {
            createLogger();
            logger?.LogError("["+source+"] "+message);
        }
        
        public static void logError(string message, Exception e)
        {
            createLogger();
            logger?.LogError(e, message);
        }

        public static void logInfo(string message, string source)
        {
            createLogger();
            logger?.LogInformation("["+source+"] "+message);
        }

        /// <summary>
        /// Ring buffer of recent entries; length 1 with index 0 marks it as uninitialized, which
        /// makes addLastMessage size it from GL settings.
        /// </summary>
        private static LogMessage[] lastMessagesArr = new LogMessage [1];
        /// <summary>
        /// Next slot to write, which is also the oldest entry once the buffer has wrapped.
        /// </summary>
        private static int lastMessagesIndex = 0;
        /// <summary>
        /// Serializes writes to the ring buffer in addLastMessage.
        /// </summary>
        private static readonly object lastMessagesLock = new object();

        /// <summary>
        /// True when the sort setting asks for newest entries first.
        /// </summary>
        private static bool reverseLog = false;

        private static void addLastMessage(string message, string level){
            lock (lastMessagesLock){
            try{
                // First call only: read the size (default 200; any value under 2, including
                // unparsable text where TryParse leaves 0, also falls back to 200) and the sort
                // order, allocate, and seed slot 0 with "Initialized".
                if ((lastMessagesArr.Length == 1) && (lastMessagesIndex == 0)){
                    int size = 200;
                    string sizeStr = getGLSettingValue(global::TalbeRio.Translation.Common.Constants.GLSETTING_LAST_LOG_SIZE);
                    string sort = getGLSettingValue(global::TalbeRio.Translation.Common.Constants.GLSETTING_LAST_LOG_SORT);
                    if (!string.IsNullOrWhiteSpace(sizeStr)){
                        Int32.TryParse(sizeStr, out size);
                    }
                    if (size < 2){
                        size = 200;
                    }
                    initLastLogMessages(size, sort);
                    lastMessagesArr[0] = new LogMessage("Initialized", DateTime.Now, "Info");
                    lastMessagesIndex = 1;
                }
                // With size 3: Initialized sits at 0; A goes to 1; B goes to 2 and the index wraps
                // to 0; C overwrites slot 0 and leaves the index at 1.
                lastMessagesArr[lastMessagesIndex] = new LogMessage(message, DateTime.Now, level);
                lastMessagesIndex++;
                if (lastMessagesIndex >= lastMessagesArr.Length){
                    lastMessagesIndex = 0;
                }
            } catch (Exception e){
                // Uses logError rather than log, since log would call back into this method.
                logError("Something wrong with watch log. "+e.Message, e);
            }
            }
        }

        /// <summary>
        /// A different size reallocates, dropping all entries and restarting at slot 0; the same
        /// size keeps them and only updates the sort order. Any sort value other than "newestTop"
        /// means oldest first.
        /// </summary>
        public static void initLastLogMessages(int size, string sort){
            if (size != lastMessagesArr.Length){
                lastMessagesArr = new LogMessage [size];
                lastMessagesIndex = 0;
            }
            reverseLog = "newestTop".Equals(sort);
        }
        
        /// <summary>
        /// Returns entries oldest first: slots from the write index to the end, then slots before
        /// it. Continuing the size-3 example at index 1, Skip(1) gives A, B and Take(1) gives C, so
        /// the list is A, B, C, reversed when reverseLog is set.
        /// </summary>
        public static List<LogMessage> getLastLogMessages(){
            try{
                List<LogMessage> messages = new List<LogMessage>();
                // Null or empty slots are filtered only from this older part, which is where
                // unfilled slots sit before the first wrap.
                messages.AddRange(lastMessagesArr.Skip(lastMessagesIndex).Where(m => m!=null && !String.IsNullOrEmpty(m.Message)).ToList());
                messages.AddRange(lastMessagesArr.Take(lastMessagesIndex));
                if (reverseLog){
                    messages.Reverse();
                }
                return messages;
            } catch(Exception e){
                // A failure comes back as a one-entry list instead of an exception.
                return new List<LogMessage>(){new LogMessage("Problem with watch log: "+e.Message, DateTime.Now, "ERROR")};
            }
        }

        /// <summary>
        /// Central sink that every numeric log overload reaches.
        /// </summary>
        public static void log(int level, string message, string source, Exception e, string data=null)
        {
            createLogger();
            // GCC forwarding runs first and applies its own threshold, independent of logLevel.
            logGcc(level, message, source, e, data);
            // Loads the threshold once: a blank value means 2, a number is used as is, a name such
            // as "WARN" is converted to 3, and if both parses fail the threshold is 0, so every
            // level 1–5 passes.
            if (logLevel == -1){
                try{
                    var logLevelStr = getConfiguration().logLevel;
                    if (string.IsNullOrWhiteSpace(logLevelStr)){
                        logLevelStr = "2";
                    }
                    logLevel = Int32.Parse(logLevelStr);
                } catch (Exception){
                    try{
                        logLevel = Int32.Parse(convertLogLevel(getConfiguration().logLevel));
                    } catch (Exception){
                        logLevel = 0;
                    }
                }
            }
            // Example: source "Sync", message "done", data "id=5" gives "[Sync] done id=5".
            string msg = "[" + source + "] " + message + (data==null?"":" "+data);
            // Every entry enters the ring buffer with its level name, whether or not it passes the
            // threshold below.
            addLastMessage(msg, convertLogLevel("" + level));
            if (level >= logLevel){
                // Levels 1–5 map to Debug, Information, Warning, Error and Critical; any other
                // number is written nowhere by this switch.
                switch(level){
                    case 1:
                        if (e != null)
                        logger?.LogDebug(e, msg);
                        else
                        logger?.LogDebug(msg);
                    break;
                    case 2:
                        if (e != null)
                        logger?.LogInformation(e, msg);
                        else
                        logger?.LogInformation(msg);
                    break;
                    case 3:
                        if (e != null)
                        logger?.LogWarning(e, msg);
                        else
                        logger?.LogWarning(msg);
                    break;
                    case 4:
                        if (e != null)
                        logger?.LogError(e, msg);
                        else
                        logger?.LogError(msg);
                    break;
                    case 5:
                        if (e != null)
                        logger?.LogCritical(e, msg);
                        else
                        logger?.LogCritical(msg);
                    break;
                }
            }
        }

        public static void logGcc(int level, string message, string source, Exception ex, string data)
        {
            // Computed once until resetLogging sets it back to -1; the origin is cleared too so it
            // is read again.
            if (logLevelGcc == -1)
            {
                logGccOrigin = null;
                
                var pssLogLevel = getGLSettingValue(Constants.GLSETTING_PSS_LOG_LEVEL);
                var enableGccLogging = getGLSettingValue(Constants.GLSETTING_GCC_LOGGING);
                // Forwarding is on only when the GCC logging setting is "1" or "true" in any
                // letter case; otherwise the threshold becomes 10, above every level.
                if (enableGccLogging != null && ("1".Equals(enableGccLogging,StringComparison.CurrentCultureIgnoreCase)||"true".Equals(enableGccLogging,StringComparison.CurrentCultureIgnoreCase)))
                {
                    try
                    {
                        if (string.IsNullOrWhiteSpace(pssLogLevel))
                        {
                            pssLogLevel = "2";
                        }
                        else
                        {
                            // convertLogLevel turns a name into a number but a number into a name,
                            // so "WARN" parses here directly, while "3" becomes "WARN", fails
                            // Int32.Parse, and is converted back to 3 in the catch.
                            pssLogLevel = convertLogLevel(pssLogLevel);
                        }
                        logLevelGcc = Int32.Parse(pssLogLevel);
logger?.LogInformation("setting gccLogLevel to "+logLevelGcc+" from value "+pssLogLevel);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            logLevelGcc = Int32.Parse(convertLogLevel(pssLogLevel));
                        }
                        catch (Exception pe)
                        {
                            // A value that neither form can parse turns forwarding off.
                            logLevelGcc = 10;
logger?.LogError("Problem converting gcc log level '"+pssLogLevel+"'", pe);
                        }
                    }
                }
                else{
logger?.LogInformation("GCC logging disabled");
                    logLevelGcc = 10;
                }
            }
            if (level >= logLevelGcc)
            {
                // A blank origin setting falls back to a fixed origin string.
                if (string.IsNullOrWhiteSpace(logGccOrigin))
                {
                    var opt = getGLSettingValue(Constants.GLSETTING_PSS_ORIGIN);
                    logGccOrigin = string.IsNullOrWhiteSpace(opt)?"EPiServerGLEPI12.1.3":opt;
                }
                // Sends the level as a name, with "Logger" passed as a fixed literal next to the
                // caller's source.
                GCCLogger.Log(convertLogLevel("" + level), message, "Logger", source, logGccOrigin, ex, data);
            }
        }

        /// <summary>
        /// Builds the logger only when none exists or force is set, so setting changes apply only
        /// after resetLogging. The file sink takes Debug and above, caps each file at 1 GiB
        /// (1024*1024*1024 bytes) and keeps 31 files; the output template comes from the log format
        /// setting when it is non-empty.
        /// </summary>
        public static void createLogger(bool force=false){
            if (logger == null || force){
                var settings = getGLSettings();
                var formatSetting = settings.Where(s => s.name.Equals(Constants.GLSETTING_LOG_FORMAT)).FirstOrDefault();
                var logFile = getLogLocation(settings);
                var format = "{Timestamp:o} [{Level:u3}] {Message} {NewLine}{Exception}";
                if (formatSetting != null && !String.IsNullOrEmpty(formatSetting.value)){
                    format = formatSetting.value;
                }
                logger = LoggerFactory.Create(builder => builder  
                .AddFile(logFile, Microsoft.Extensions.Logging.LogLevel.Debug, fileSizeLimitBytes: 1024*1024*1024, retainedFileCountLimit: 31, outputTemplate: format)).CreateLogger<TalbeRio.Translation.Core.Manager>();
            }
        }
        /// <summary>
        /// Rebuilds the logger and clears the GCC threshold and GCCLogger's initialized flag, so
        /// both are set up again on the next log call.
        /// </summary>
        public static void resetLogging(){
            createLogger(force:true);
            logLevelGcc = -1;
            GCCLogger.isInitialized = false;
            try{
                var logLevelStr = getConfiguration().logLevel;
                if (string.IsNullOrWhiteSpace(logLevelStr)){
                    logLevelStr = "2";
                } else {
                    // A level name such as "INFO" makes the Int32.Parse below throw, leaving
                    // logLevel at -1 so the next log call resolves the name itself.
                    convertLogLevel(logLevelStr);
                }
                logLevel = Int32.Parse(logLevelStr);
            } catch (Exception){
                logLevel = -1;
            }
        }

        

        /// <summary>
        /// Collects the log file and matching files beside it into a dated zip in the log folder
        /// and returns its bytes; an empty array means no files matched or something failed.
        /// </summary>
        public static byte[] getLogsArchive()
        {
            string logLocation = getLogLocation(getGLSettings());
            bool logPackaged = false;
            try
            {
                DirectoryInfo logDir = Directory.GetParent(logLocation);
                string logFile = Path.GetFileName(logLocation);
                // Splits at the last dot: "TalbeRio.log" gives name "TalbeRio", extension "log"
                // and pattern "TalbeRio*.log*", which matches any file in that folder with this
                // stem and extension.
                string logFileName = logFile.Substring(0, logFile.LastIndexOf("."));
                string logFileExt = logFile.Substring(logFile.LastIndexOf(".") + 1);
                // Named by today's date, so a second download on the same day reopens the same
                // archive and replaces entries that have the same names.
                string ZipFilePath = Path.Combine(logDir.FullName, $"TalbeRioLogs.({DateTime.Now.ToString("yyyyMMdd")}).zip");
                string pattern = logFileName + "*." + logFileExt + "*";
                log(TalbeRio.Translation.Common.Constants.LOG_DEBUG, "Log folder:" + logDir.FullName + "; Filter:" + pattern + "; Search option:TopDirectoryOnly", "DownloadLogs()");
                string[] logFiles = Directory.GetFiles(logDir.FullName, pattern, SearchOption.TopDirectoryOnly);
                if (logFiles.Length == 0)
                {
                    log(TalbeRio.Translation.Common.Constants.LOG_WARN, "No files found!", "DownloadLogs()");
                }
                else
                {
                    string name = $"TalbeRioLogs.({DateTime.Now.ToString("yyyyMMdd")}).zip";
                    log(TalbeRio.Translation.Common.Constants.LOG_INFO, $"Adding adaptor logs from {logDir.FullName} to {name}. Files to add:" + logFiles.Length.ToString(), "btnDwnlLog_Click()");
                    foreach (var logF in logFiles)
                    {
                        try
                        {
                            // The archive is reopened for each file; a file that cannot be added
                            // is logged and skipped, and the rest continue.
                            AddFileToZip(ZipFilePath, logF);
                        }
                        catch (Exception e)
                        {
                            log(TalbeRio.Translation.Common.Constants.LOG_WARN, $"Skipping file {logF}. {e.Message}", "DownloadLogs", e);
                        }
                    }
                    log(TalbeRio.Translation.Common.Constants.LOG_INFO, "Packaging logs to " + ZipFilePath + ":" + Path.GetFullPath(ZipFilePath) + " finished successfully", "btnDwnlLog_Click()");
                    if (!System.IO.File.Exists(ZipFilePath))
                    {
                        log(TalbeRio.Translation.Common.Constants.LOG_DEBUG, "ZipFilePath:" + ZipFilePath + ":" + Path.GetFullPath(ZipFilePath), "DownloadLogs()");
                    }
                    logPackaged = true;
                    // If this read throws, logPackaged is already true, so the catch logs nothing
                    // and an empty array is returned.
                    return File.ReadAllBytes(ZipFilePath);
                }
            }
            catch (Exception e1)
            {
                if (!logPackaged)
                {
                    log(TalbeRio.Translation.Common.Constants.LOG_DEBUG, e1.Message, "btnDwnlLog()");
                    log(TalbeRio.Translation.Common.Constants.LOG_DEBUG, e1.StackTrace, "btnDwnlLog()");
                }
            }
            return new byte[0];   
        }

        private static string getLogLocation(List<GLSetting> settings){
            // Default is TalbeRio.log in the process's current directory.
            string logLocation = Path.Combine(System.IO.Directory.GetCurrentDirectory(), "TalbeRio.log");
            var logFileName = settings.Where(s => s.name.Equals(Constants.GLSETTING_LOG_LOCATION)).FirstOrDefault();
            if (logFileName != null && !String.IsNullOrWhiteSpace(logFileName.value))
            {
                logLocation = logFileName.value;
                // A value not ending in .log, .txt or .dat is treated as a folder: "logs" becomes
                // "logs/TalbeRio.log".
                if (!logLocation.EndsWith(".log") && !logLocation.EndsWith(".txt") && !logLocation.EndsWith(".dat"))
                {
                    if (!logLocation.EndsWith("\\") && !logLocation.EndsWith("/"))
                    {
                        logLocation += "/";
                    }
                    logLocation += "TalbeRio.log";
                }
                // A single leading dot is replaced by the current directory: "./logs/TalbeRio.log"
                // becomes the current directory followed by "/logs/TalbeRio.log".
                if (logLocation.StartsWith(".") && !logLocation.StartsWith(".."))
                {
                    logLocation = Directory.GetCurrentDirectory() + logLocation.Substring(1);
                }
                // A leading ".." is replaced by the current directory cut at its last "/", its
                // parent; values starting with three or more dots are kept as given.
                if (logLocation.StartsWith("..") && !logLocation.StartsWith("..."))
                {
                    logLocation = Directory.GetCurrentDirectory().Substring(0, Directory.GetCurrentDirectory().LastIndexOf("/"))
                                    + logLocation.Substring(2);
                }
            }
            return logLocation;
        }

        /// <summary>
        /// Writes one file into the package under its bare file name, deleting any existing part
        /// with that name first so that re-adding replaces it.
        /// </summary>
        private static void AddFileToZip(string zipFilename, string fileToAdd)
        {
            using (Package zip = System.IO.Packaging.Package.Open(zipFilename, FileMode.OpenOrCreate))
            {
                String destFilename = Path.GetFileName(fileToAdd);
                Uri uri = PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));
                if (zip.PartExists(uri))
                {
                    zip.DeletePart(uri);
                }
                PackagePart part = zip.CreatePart(uri, "", CompressionOption.SuperFast);
                // FileShare.ReadWrite allows opening a file that another handle still has open for
                // writing.
                using (FileStream fileStream = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (Stream dest = part.GetStream())
                    {
                        CopyStream(fileStream, dest);
                    }
                }
            }
        }

        private static void CopyStream(Stream inputStream, Stream outputStream)
        {
            // The buffer matches the stream length when that is under 4096 bytes; a zero-length
            // stream gets an empty buffer, Read returns 0 at once and nothing is written.
            long bufferSize = inputStream.Length < BUFFER_SIZE ? inputStream.Length : BUFFER_SIZE;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = 0;
            long bytesWritten = 0;
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, bytesRead);
                bytesWritten += bufferSize;
            }
        }

        /// <summary>
        /// Disposing the BinaryWriter also closes outputStream.
        /// </summary>
        private static void CopyStream(byte[] data, Stream outputStream)
        {
            using (BinaryWriter writer = new BinaryWriter(outputStream))
            {
                writer.Write(data);
            }
        }

        /// <summary>
        /// Loads the configuration and delegates to the three-argument overload.
        /// </summary>
        public static bool sendErrorMail(string subject, string body)
        {
            var config = getConfiguration();
            return sendErrorMail(subject, body, config);            
        }

        /// <summary>
        /// This method sends email about problem in source plugin.
        /// </summary>
        /// <param name="subject">subject</param>
        /// <param name="body">email body</param>
        /// <param name="config">talberio configuration (we need no reload configuration from db) </param>
        /// <returns></returns>
        public static bool sendErrorMail(string subject, string body, GLConfiguration config)
        {
            bool success = true;
            try
            {
                // A body identical to the last one sent is skipped unless the subject starts with
                // "Test email"; this returns false, as does a missing mail server.
                if (!subject.StartsWith("Test email") && body.Equals(config.mailLastMessage))
                {
                    log(Constants.LOG_INFO, "Email with body '" + body + "' already sent", "sendErrorMail");
                    return false;
                }
                if (config.mailServer == null)
                {
                    return false;
                }
                using (var client = new SmtpClient())
                {
                    // Port 0 is passed when none is set, so MailKit picks its default port;
                    // SecureSocketOptions.Auto chooses SSL or STARTTLS from the port and server.
                    client.Connect(config.mailServer, (config.mailPort > 0 ? config.mailPort : 0), SecureSocketOptions.Auto);
                    // Authenticates only when both login and password are present.
                    if (!String.IsNullOrWhiteSpace(config.mailLogin) && !String.IsNullOrWhiteSpace(config.mailPassword))
                    {
                        client.Authenticate(config.mailLogin, config.mailPassword);
                    }
                    // Recipients are comma-separated and trimmed; each gets its own message, and a
                    // failure for one is logged and sets the result to false while the loop goes
                    // on.
                    foreach (string r in config.mailRecepients.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        try
                        {
                            log(Constants.LOG_DEBUG, "Sending mail to " + r.Trim(), "sendErrorMail()");
                            var message = new MimeMessage();
                            // Sender is a fixed notifications address at the current site's host
                            // when no login is set, the login itself when it contains "@", or
                            // login@host otherwise.
                            if (String.IsNullOrWhiteSpace(config.mailLogin))
                            {
                                message.From.Add(new MailboxAddress("notifications.example", "notifications@" + SiteDefinition.Current.SiteUrl.DnsSafeHost));
                            }
                            else
                            {
                                message.From.Add(new MailboxAddress(config.mailLogin, (config.mailLogin.Contains("@") ? config.mailLogin : config.mailLogin + "@" + SiteDefinition.Current.SiteUrl.DnsSafeHost)));
                            }
                            message.To.Add(new MailboxAddress(r.Trim(),r.Trim()));
                            var bodyBuilder = new BodyBuilder();
                            bodyBuilder.HtmlBody = body;
                            message.Body = bodyBuilder.ToMessageBody();
                            message.Subject = subject;
                            client.Send(message);
                        }
                        catch (Exception e)
                        {
                            log(Constants.LOG_ERROR, "Problem sending email.", "sendErrorMail("+config.mailServer+":"+config.mailPort+","+config.mailLogin+","+config.mailSSL+")", e);
                            success = false;
                        }
                    }
                    client.Disconnect(true);
                }
                // The body is recorded and saved even when some recipients failed, so the same
                // body is not sent again; a connect or setup failure jumps to the catch first and
                // leaves it unrecorded.
                config.mailLastMessage = body;
                updateConfiguration(config);
                        
            }
            catch (Exception e)
            {
                log(Constants.LOG_ERROR, "Exception preparing for email sending", "sendErrorMail", e);
                success = false;
            }
            return success;
        }
    }


}
