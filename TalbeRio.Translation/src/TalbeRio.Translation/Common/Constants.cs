/*
 * Shares log level numbers, wizard row statuses, content kind names, view state keys and setting
 * names as constants. Several level names repeat one value, so comparisons may use any of them;
 * the GLSetting strings are the names settings are stored under, so editing one changes which
 * stored setting the code reads.
 */
using System.Collections.Generic;

namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// The const values are compiled into every caller, so changing one needs the calling
    /// assemblies rebuilt.
    /// </summary>
    public class Constants
    {
        // log levels, as Manager.log reads them (1 = debug ... 5 = fatal)
        public const int LOG_DEBUG = 1;
        /// <summary>
        /// LOG_*, LOGLEVEL_* and the bare DEBUG, WARN and ERROR names agree level by level (debug
        /// 1, info 2, warn 3, error 4), so they are interchangeable; fatal 5 is LogLevel.FATAL.
        /// </summary>
        public const int LOG_INFO = 2;
        public const int LOG_WARN = 3;
        public const int LOG_ERROR = 4;
        /// <summary>
        /// The LOGLEVEL_ set has no error entry; use ERROR or LOG_ERROR for 4.
        /// </summary>
        public const int LOGLEVEL_DEBUG = 1;
        public const int LOGLEVEL_INFO = 2;
        public const int LOGLEVEL_WARN = 3;
        public const int DEBUG = 1;
        /// <summary>
        /// The bare names have no INFO partner; info is LOG_INFO or LOGLEVEL_INFO.
        /// </summary>
        public const int WARN = 3;
        public const int ERROR = 4;

        // job item status of a wizard row (TranslationStatus.Created / TranslationStatus.NoSend)
        public const int JOB_STATUS_READY = 0;
        /// <summary>
        /// Rows are compared by these numbers, so each must equal the TranslationStatus value named
        /// in the comment above.
        /// </summary>
        public const int JOB_STATUS_NON_TRANSLATABLE = 11;

        // content kinds
        public const string CONTENT_PAGE = "Page";
        public const string CONTENT_BLOCK = "Block";
        public const string CONTENT_NODE = "Node";
        public const string CONTENT_PRODUCT = "Product";
        /// <summary>
        /// Also holds Media, which has no CONTENT_ constant; entries must match the CONTENT_
        /// strings exactly, since ordinary string comparison is case-sensitive. readonly fixes only
        /// the list reference, so its entries can still change at run time.
        /// </summary>
        public static readonly List<string> TYPES_ALL = new List<string> { "Page", "Block", "Media", "Product", "Node" };

        // view state keys
        public const string VIEWSTATSESSIONID = "sessionId";
        /// <summary>
        /// Each key names one ViewState slot; two constants with the same text would share a slot.
        /// </summary>
        public const string VIEWSTATISPAGELOADED = "isPageLoaded";
        public const string VIEWSTATISFILELOADED = "isFileLoaded";

        // scheduler requests (GLSetting names)
        public const string SCHEDULER_MANUAL = "schedulerManual";
        /// <summary>
        /// These sit among the GLSetting names, so none of them may repeat a GLSETTING_ string.
        /// </summary>
        public const string SCHEDULER_JOBS = "schedulerJobs";
        public const string SCHEDULER_SEND_PROJECT = "schedulerSendProject";
        public const string SCHEDULER_SEND_TYPE = "schedulerSendType";

        // GLSetting names
        public const string GLSETTING_AUTOPUBLISH = "autoPublish";
        /// <summary>
        /// The autoSub prefix keeps these apart from general keys for the same choice, such as
        /// autoSubDue beside defaultDueDate and autoSubUnchanged beside inclUnchanged.
        /// </summary>
        public const string GLSETTING_AUTOSUB_CAS = "autoSubCas";
        public const string GLSETTING_AUTOSUB_DEPTH = "autoSubDepth";
        public const string GLSETTING_AUTOSUB_DUE = "autoSubDue";
        public const string GLSETTING_AUTOSUB_ENABLED = "autoSubEnabled";
        public const string GLSETTING_AUTOSUB_POST_ACTION = "autoSubPostAction";
        public const string GLSETTING_AUTOSUB_PREFIX = "autoSubPrefix";
        public const string GLSETTING_AUTOSUB_PROJECT = "autoSubProject";
        public const string GLSETTING_AUTOSUB_REFS = "autoSubRefs";
        public const string GLSETTING_AUTOSUB_SOURCE = "autoSubSource";
        public const string GLSETTING_AUTOSUB_TARGET = "autoSubTarget";
        public const string GLSETTING_AUTOSUB_UNCHANGED = "autoSubUnchanged";
        public const string GLSETTING_BASIC_AUTH_PASS = "basicAuthPass";
        public const string GLSETTING_BASIC_AUTH_USER = "basicAuthUser";
        /// <summary>
        /// CANCEL_IF_RESEND and NOT_CANCEL_IF_RESEND are separate keys with separate stored values.
        /// </summary>
        public const string GLSETTING_CANCEL_IF_RESEND = "cancelIfResend";
        public const string GLSETTING_COPY_FALLBACK = "copyFallback";
        public const string GLSETTING_COPY_PROPS_FROM = "copyPropsFrom";
        public const string GLSETTING_DEPTH_OF_REF = "depthOfRef";
        public const string GLSETTING_DISABLE_WIZARD_TREE = "disableTree";
        public const string GLSETTING_DISABLE_WIZARD_TREE_COM = "disableTreeCom";
        public const string GLSETTING_DIS_COPY_CA = "disableCopyCa";
        public const string GLSETTING_DUE_DATE = "defaultDueDate";
        /// <summary>
        /// Include and exclude switches for expired and unchanged content use separate keys, such
        /// as excludeExpiredSource here and inclExpired for GLSETTING_INCL_EXPIRED_SOURCE, so
        /// setting one leaves the other untouched.
        /// </summary>
        public const string GLSETTING_EXCL_EXPIRED = "excludeExpired";
        public const string GLSETTING_EXCL_EXPIRED_SOURCE = "excludeExpiredSource";
        public const string GLSETTING_EXCL_EXPIRED_TARGET = "excludeExpiredTarget";
        public const string GLSETTING_EXCL_EXP_CHILD = "excludeExpiredChild";
        public const string GLSETTING_EXCL_EXP_REFS = "excludeExpiredRefs";
        public const string GLSETTING_EXCL_UNCHANGED = "excludeUnchanged";
        public const string GLSETTING_EXPORT_ERRORS = "exportErrors";
        public const string GLSETTING_GCC_LOGGING = "gccLogging";
        public const string GLSETTING_GROUP_BLOCKS = "groupBlocks";
        public const string GLSETTING_GROUP_PARENT_BLOCKS = "groupParentBlocks";
        public const string GLSETTING_HANDLE_PUBLISHED = "handlePublished";
        public const string GLSETTING_HIDE_NT_CONTENTS = "hideNonTransContents";
        public const string GLSETTING_INCL_CHILD = "includeChild";
        /// <summary>
        /// The stored name is inclExpired, not inclExpiredSource; code that builds keys by hand
        /// must use this exact text.
        /// </summary>
        public const string GLSETTING_INCL_EXPIRED_SOURCE = "inclExpired";
        public const string GLSETTING_INCL_EXPIRED_TARGET = "inclExpiredTarget";
        public const string GLSETTING_INCL_PROD_VARS = "includeProdVars";
        public const string GLSETTING_INCL_REFERENCES = "includeReferences";
        public const string GLSETTING_INCL_REF_BLOCKS = "includeRefBlocks";
        public const string GLSETTING_INCL_REF_MEDIA = "includeRefMedia";
        public const string GLSETTING_INCL_REF_NODES = "includeRefNodes";
        public const string GLSETTING_INCL_REF_PAGES = "includeRefPages";
        public const string GLSETTING_INCL_REF_PRODUCTS = "includeRefProducts";
        public const string GLSETTING_INCL_REF_TYPES = "includeRefTypes";
        public const string GLSETTING_INCL_UNCHANGED = "inclUnchanged";
        public const string GLSETTING_JOB_LOCALE_AS_DEFAULT = "jobLocaleAsDefault";
        /// <summary>
        /// lastLogSize and lastLogSort are distinct keys that differ in one letter, so a slip in
        /// the text reads the wrong setting.
        /// </summary>
        public const string GLSETTING_LAST_LOG_SIZE = "lastLogSize";
        public const string GLSETTING_LAST_LOG_SORT = "lastLogSort";
        public const string GLSETTING_LOG_FORMAT = "logFormat";
        public const string GLSETTING_LOG_LOCATION = "logLocation";
        public const string GLSETTING_MAX_PER_SUB = "maxPerSub";
        public const string GLSETTING_NE_CONTENT = "nonExistContent";
        public const string GLSETTING_NOT_CANCEL_IF_RESEND = "notCancelIfResend";
        public const string GLSETTING_NT_CONTENTS = "nonTransContents";
        public const string GLSETTING_NT_CREATE = "nonTransCreate";
        public const string GLSETTING_POSTTRANSLATIONACTION = "postTranslationAction";
        /// <summary>
        /// The key text is cachedProjects, unlike the constant's name.
        /// </summary>
        public const string GLSETTING_PROJECTS = "cachedProjects";
        public const string GLSETTING_PSS_API = "pssApiKey";
        public const string GLSETTING_PSS_CLEANUP = "pssCleanup";
        public const string GLSETTING_PSS_CONNECTOR_ID = "pssConnectorId";
        public const string GLSETTING_PSS_ENABLED = "pssEnabled";
        public const string GLSETTING_PSS_LOG_LEVEL = "pssLogLevel";
        public const string GLSETTING_PSS_ORIGIN = "pssOrigin";
        public const string GLSETTING_PSS_URL = "pssUrl";
        public const string GLSETTING_REF_CA = "refContentArea";
        public const string GLSETTING_REF_LINKS = "refLinks";
        public const string GLSETTING_REF_REF = "refReferences";
        public const string GLSETTING_REF_STATUS = "refStatus";
        public const string GLSETTING_RETRIEVE_TYPE = "retrieveType";
        public const string GLSETTING_RUN_EXCL_ANALYSIS = "runExclutionAnalysis";
        public const string GLSETTING_SEND_SUCCESS_MAILS = "sendSuccessMails";
        public const string GLSETTING_SIMPLE_ADDRESS = "simpleAddress";
        public const string GLSETTING_SUBMIT_TYPE = "submitType";
        public const string GLSETTING_TICKET_NOT_FOUND = "ticketNotFound";
        public const string GLSETTING_USERAGENT_AS_IDENTIFIER = "userAgentAsIdentifier";
        public const string GLSETTING_USER_AGENT = "userAgent";
        public const string GLSETTING_WHAT_TO_COPY = "whatToCopy";
        public const string GLSETTING_WIZARD_STEP_REFRESH_INTERVAL = "wizardStepRefreshInterval";
        public const string GLSETTING_XHTML_IMPORT = "xhtmlImport";
    }
}
