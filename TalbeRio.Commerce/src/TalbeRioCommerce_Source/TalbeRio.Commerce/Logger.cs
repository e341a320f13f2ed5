/*
 * Filters log messages against a numeric threshold and forwards those that pass to the EPiServer
 * logger at the matching severity. The threshold comes from the DDS configuration. It is read
 * lazily on the first filtered call and cached in a static field. The overloads taking a level all
 * funnel into the four-argument log. log(String) writes straight at Information with no threshold
 * check.
 */
using System;

using TalbeRio.Translation.Common;
using EPiServer.Logging;

namespace TalbeRio.Commerce
{
	public class Logger
	{
		public const int LEVEL_DEBUG = 1;
	    public const int LEVEL_INFO = 2;
	    public const int LEVEL_WARN = 3;
	    public const int LEVEL_ERROR = 4;
	    public const int LEVEL_FATAL = 5;
		/// <summary>
		/// -1 means the threshold is not loaded yet. While loading fails, every level passes the
		/// check, since all levels are at least -1, and the load is retried on the next call.
		/// </summary>
		private static int logLevel = -1;
		public static EPiServer.Logging.ILogger logger = EPiServer.Logging.LogManager.GetLogger(typeof(Logger));

		private static bool isAllowed(int level){
            try { 
                if (logLevel == -1)
                {
                    String tmpLevel = TalbeRio.Commerce.DDSController.getConfiguration().logLevel;
                    // A missing or empty setting defaults to 2 (Info), so Debug messages are
                    // dropped.
                    if (tmpLevel == null || tmpLevel.Equals("")) { tmpLevel = "2"; }      
                    logLevel = Int32.Parse(tmpLevel);
                }
            } catch(Exception){}
			
			// A level passes when it is at or above the threshold; with a threshold of 3, only
			// Warn, Error and Fatal are written.
			if (level >= logLevel) { return true; }
			return false;
		}

		//---- helpers
		public static void log(String message){
			// This overload skips isAllowed, so it logs whatever the configured threshold is.
			logger.Information(message);
		}

		public static void log(int level, String message, String source){
			log(level, message, source, null);
		}

        public static void log(int level, String source, Exception e) {
            log(level, "", source, e);
        }

		public static void log(int level, String message, String source, Exception e){
			String msg = message;
			// Prefixes the source, giving text such as "GadgetLoad: User x has role y"; a null
			// source leaves the message alone.
			if (source != null) { msg = source + ": " + message; }
			if (isAllowed(level)){

				switch(level){
				case LEVEL_DEBUG: //debug
                    if (e != null) { logger.Debug(msg, e); }
				    else { logger.Debug(msg); }
                    break;
				case LEVEL_INFO: //info
                    if (e != null) { logger.Information(msg, e); }
                    else { logger.Information(msg); }
                    break;
				case LEVEL_WARN: //warn
                    if (e != null) { logger.Warning(msg, e); }
                    else { logger.Warning(msg); }
					break;
				case LEVEL_ERROR: //error
                    if (e != null) { logger.Error(msg, e); }
                    else { logger.Error(msg); }
					break;
				case LEVEL_FATAL: //fatal
                    if (e != null) { logger.Critical(msg, e); }
                    else { logger.Critical(msg); }
                    break;
				// Levels outside 1–5 that still pass the threshold are written as Information.
				default:
                    if (e != null) { logger.Information(msg, e); }
                    else { logger.Information(msg); }
                    break;
				}

			}
			
		}
	}
}
