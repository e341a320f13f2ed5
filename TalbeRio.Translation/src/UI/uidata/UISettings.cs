/*
 * Turns a list of stored name/value settings into typed properties for the UI. The constructor
 * keeps the list and pulls each property out by name through three lookup helpers: raw strings,
 * comma-split lists, and booleans that are true only for "1" or "true". Several flags are derived
 * rather than stored: the reference-type booleans come from substring checks on one string setting
 * each. Two settings get fallback values when blank. With a null list nothing is read, so every
 * property keeps its type default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;

namespace TalbeRio.Translation.uidata
{
    public class UISettings
    {
        /// <summary>
        /// Read only by the lookup helpers; the constructor sets it before any helper runs.
        /// </summary>
        private List<GLSetting> dbsettings;
        public bool jobLocaleAsDefault { get; set; }

        public bool includeChild { get; set; }

        public string includeRefTypes { get; set; }

        public bool excludeExpiredChild { get; set; }

        public bool excludeExpiredRefs { get; set; }

        /// <summary>
        /// Settings such as depthOfRef, maxPerSub and defaultDueDate are kept as raw strings; this
        /// class does no numeric parsing or range check on them.
        /// </summary>
        public string depthOfRef { get; set; }

        public bool includeProdVars { get; set; }



        public bool inclUnchanged { get; set; }

        public bool disableTree { get; set; }

        public bool disableTreeCom { get; set; }

        public bool inclExpired { get; set; }
        public bool inclExpiredTarget { get; set; }

        public string postTranslationAction { get; set; }

        public bool notCancelIfResend { get; set; }

        public string defaultDueDate { get; set; }

        public List<string> nonTransContents { get; set; }
        /// <summary>
        /// The constructor does not fill this; only nonTransContents is read from the settings, so
        /// this stays null unless assigned elsewhere.
        /// </summary>
        public string nonTransContentStr { get; set; }

        public string nonTransCreate { get; set; }

        public string nonExistContent { get; set; }

        public string copyPropsFrom { get; set; }

        public string whatToCopy { get; set; }

        public string userAgent { get; set; }

        public bool userAgentAsIdentifier { get; set; }

        public string retrieveType { get; set; }

        public string submitType { get; set; }

        public string ticketNotFound { get; set; }

        public bool sendSuccessMails { get; set; }

        public string runExclutionAnalysis { get; set; }

        public string cachedProjects { get; set; }

        public bool pssEnabled { get; set; }

        public string pssUrl { get; set; }

        public string pssUsername { get; set; }

        public string pssApiKey { get; set; }

        public string pssConnectorId { get; set; }

        public string pssOrigin { get; set; }
        public string pssLogLevel { get; set; }
        public bool gccLogging { get; set; }

        public bool pssCleanup { get; set; }

        public string maxPerSub { get; set; }

        public string xhtmlImport { get; set; }
        public string exportErrors { get; set; }

        public string refStatus { get; set; }

        public bool handlePublished { get; set; }

        public string simpleAddress { get; set; }

        public string copyFallback { get; set; }

        public bool autoSubEnabled { get; set; }

        public bool autoSubUnchanged { get; set; }

        public string autoSubPostAction { get; set; }
        public string autoSubProject { get; set; }

        public string autoSubSource { get; set; }

        public List<string> autoSubTarget { get; set; }

        public string autoSubPrefix { get; set; }

        public string autoSubDue { get; set; }
        public string autoSubRefs { get; set; }
        public string autoSubDepth { get; set; }
        public bool autoSubRefsPage { get; set; }

        public bool autoSubRefsBlock { get; set; }

        public bool autoSubRefsMedia { get; set; }

        public bool autoSubRefsProduct { get; set; }

        public bool autoSubRefsNode { get; set; }

        public string autoSubCasJson { get; set; }

        public bool includeRefTypesBlock { get; set; }

        public bool includeRefTypesPage { get; set; }

        public bool includeRefTypesMedia { get; set; }

        public bool includeRefTypesNode { get; set; }

        public bool includeRefTypesProduct { get; set; }

        public string TalbeRioJobPaging { get; set; }

        public string logFormat { get; set; }

        public string logLocation { get; set; }
        public bool groupBlocks { get; set; }
        public bool groupParentBlocks { get; set; }
        public bool hideNonTransContents { get; set; }
        public string lastLogSize { get; set; }
        public string lastLogSort { get; set; }


        /// <summary>
        /// Settings are matched by exact, case-sensitive name. When a name appears more than once,
        /// List.Find returns the first match, so the earliest entry wins. Missing names give null
        /// for strings and lists and false for booleans.
        /// </summary>
        public UISettings(List<GLSetting> dbsettings)
        {
            // A null list skips every read, including the two fallbacks below, so autoSubCasJson
            // and lastLogSize also stay null in that case.
            if (dbsettings != null)
            {
                this.dbsettings = dbsettings;
                jobLocaleAsDefault = getBoolValue("jobLocaleAsDefault");
                autoSubDepth = getStringValue("autoSubDepth");
                autoSubDue = getStringValue("autoSubDue");
                autoSubEnabled = getBoolValue("autoSubEnabled");
                autoSubPostAction = getStringValue("autoSubPostAction");
                autoSubPrefix = getStringValue("autoSubPrefix");
                autoSubProject = getStringValue("autoSubProject");
                autoSubRefs = getStringValue("autoSubRefs");
                // Each ref-type flag is a substring test on the one autoSubRefs string. For
                // example, "Page,Media" sets autoSubRefsPage and autoSubRefsMedia and leaves
                // Block, Product and Node false; a missing setting makes all five false.
                autoSubRefsPage = autoSubRefs != null && autoSubRefs.Contains("Page");
                autoSubRefsBlock = autoSubRefs != null && autoSubRefs.Contains("Block");
                autoSubRefsMedia = autoSubRefs != null && autoSubRefs.Contains("Media");
                autoSubRefsProduct = autoSubRefs != null && autoSubRefs.Contains("Product");
                autoSubRefsNode = autoSubRefs != null && autoSubRefs.Contains("Node");
                autoSubSource = getStringValue("autoSubSource");
                // The target list comes from a comma split with no trimming, so "de,fr" gives [de,
                // fr] while "de, fr" keeps a leading space on the second item.
                autoSubTarget = getListValue("autoSubTarget");
                autoSubUnchanged = getBoolValue("autoSubUnchanged");
                autoSubCasJson = getStringValue(Constants.GLSETTING_AUTOSUB_CAS);
                // A missing or whitespace-only value becomes an empty JSON object, so whenever
                // settings exist this property holds valid JSON text rather than null or blank.
                if (string.IsNullOrWhiteSpace(autoSubCasJson))
                {
                    autoSubCasJson = "{}";
                }
                cachedProjects = getStringValue("cachedProjects");
                copyFallback = getStringValue("copyFallback");
                copyPropsFrom = getStringValue("copyPropsFrom");
                defaultDueDate = getStringValue("defaultDueDate");
                depthOfRef = getStringValue("depthOfRef");
                disableTree = getBoolValue("disableTree");
                disableTreeCom = getBoolValue("disableTreeCom");
                excludeExpiredChild = getBoolValue("excludeExpiredChild");
                excludeExpiredRefs = getBoolValue("excludeExpiredRefs");
                exportErrors = getStringValue("exportErrors");
                handlePublished = getBoolValue("handlePublished");
                inclExpired = getBoolValue("inclExpired");
                inclExpiredTarget = getBoolValue("inclExpiredTarget");
                includeChild = getBoolValue("includeChild");
                includeProdVars = getBoolValue("includeProdVars");
                includeRefTypes = getStringValue("includeRefTypes");
                // Uses the same substring scheme as the autoSubRefs flags, read from
                // includeRefTypes. Because Contains matches anywhere in the string, any value
                // holding "Block" at any position sets includeRefTypesBlock.
                includeRefTypesBlock = includeRefTypes != null && includeRefTypes.Contains("Block");
                includeRefTypesPage = includeRefTypes != null && includeRefTypes.Contains("Page");
                includeRefTypesMedia = includeRefTypes != null && includeRefTypes.Contains("Media");
                includeRefTypesProduct = includeRefTypes != null && includeRefTypes.Contains("Product");
                includeRefTypesNode = includeRefTypes != null && includeRefTypes.Contains("Node");
                inclUnchanged = getBoolValue("inclUnchanged");
                maxPerSub = getStringValue("maxPerSub");
                nonExistContent = getStringValue("nonExistContent");
                // Split on commas like autoSubTarget; an empty stored value yields a one-item list
                // holding an empty string, not an empty list.
                nonTransContents = getListValue(Constants.GLSETTING_NT_CONTENTS);
                nonTransCreate = getStringValue("nonTransCreate");
                notCancelIfResend = getBoolValue("notCancelIfResend");
                postTranslationAction = getStringValue("postTranslationAction");
                pssCleanup = getBoolValue("pssCleanup");
                pssConnectorId = getStringValue("pssConnectorId");
                pssEnabled = getBoolValue("pssEnabled");
                pssApiKey = getStringValue(Constants.GLSETTING_PSS_API);
                pssUrl = getStringValue("pssUrl");
                pssUsername = getStringValue("pssUsername");
                pssOrigin = getStringValue(Constants.GLSETTING_PSS_ORIGIN);
                pssLogLevel = getStringValue(Constants.GLSETTING_PSS_LOG_LEVEL);
                gccLogging = getBoolValue(Constants.GLSETTING_GCC_LOGGING);
                refStatus = getStringValue("refStatus");
                retrieveType = getStringValue("retrieveType");
                runExclutionAnalysis = getStringValue("runExclutionAnalysis");
                sendSuccessMails = getBoolValue("sendSuccessMails");
                simpleAddress = getStringValue("simpleAddress");
                submitType = getStringValue("submitType");
                ticketNotFound = getStringValue("ticketNotFound");
                userAgent = getStringValue("userAgent");
                userAgentAsIdentifier = getBoolValue("userAgentAsIdentifier");
                whatToCopy = getStringValue("whatToCopy");
                xhtmlImport = getStringValue("xhtmlImport");
                TalbeRioJobPaging = getStringValue("TalbeRioJobPaging");
                logFormat = getStringValue("logFormat");
                logLocation = getStringValue("logLocation");
                groupBlocks = getBoolValue(Constants.GLSETTING_GROUP_BLOCKS);
                groupParentBlocks = getBoolValue(Constants.GLSETTING_GROUP_PARENT_BLOCKS);
                hideNonTransContents = getBoolValue(Constants.GLSETTING_HIDE_NT_CONTENTS);
                lastLogSort = getStringValue(Constants.GLSETTING_LAST_LOG_SORT);
                lastLogSize = getStringValue(Constants.GLSETTING_LAST_LOG_SIZE);
                // A missing or blank lastLogSize falls back to "200"; any other stored text,
                // numeric or not, passes through unchanged.
                if (string.IsNullOrWhiteSpace(lastLogSize))
                {
                    lastLogSize = "200";
                }
            }
        }

        /// <summary>
        /// Returns the stored value of the first setting whose name matches exactly, or null when
        /// none matches; entries with a null name are skipped.
        /// </summary>
        private string getStringValue(string settingname, string defaultValue = null)
        {
            GLSetting value = dbsettings.Find(s => s.name != null && s.name.Equals(settingname));
            if (value != null)
            {
                return value.value;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the first matching setting's value split on commas, or null when no setting has
        /// that name.
        /// </summary>
        private List<string> getListValue(string settingname)
        {
            GLSetting value = dbsettings.Find(s => s.name.Equals(settingname));
            if (value != null)
            {
                return value.value.Split(',').ToList();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// True only when the stored value is "1" or "true" ignoring case, so "TRUE" gives true.
        /// "yes", "0", an empty or null value, and a missing setting all give false.
        /// </summary>
        private bool getBoolValue(string settingname)
        {
            GLSetting value = dbsettings.Find(s => s.name.Equals(settingname));
            if (value != null)
            {
                return "1".Equals(value.value, System.StringComparison.CurrentCultureIgnoreCase)
                || "true".Equals(value.value, System.StringComparison.CurrentCultureIgnoreCase);
            }
            else
            {
                return false;
            }
        }
    }
}
