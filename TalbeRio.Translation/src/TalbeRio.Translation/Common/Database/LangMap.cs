using System;

namespace TalbeRio.Translation.Common
{
    /// <summary>
    /// Maps a CMS language to a Project Director language; stored in the store GLLanguageMap.
    /// </summary>
    public class LangMap
    {
        public Guid Id { get; set; }
        public string EPiLanguage { get; set; }
        public string EPiLanguageLocale { get; set; }
        public string PDLanguage { get; set; }
        public string PDLanguageLocale { get; set; }
        // "true" or "false"
        public string isSource { get; set; }
        // "true" or "false"
        public string isTarget { get; set; }
        public string Reviewers { get; set; }

        /// <summary>
        /// Log line. Null parts print as empty text, and Reviewers is written as stored, so any
        /// separators of its own can mix with these.
        /// </summary>
        public string asString()
        {
            return "id:" + Id.ToString() + ";EPiLanguage:" + EPiLanguage + ";EPiLanguageLocale:" + EPiLanguageLocale
                + ";PDLanguage:" + PDLanguage + ";PDLanguageLocale:" + PDLanguageLocale
                + ";isSource:" + isSource + ";isTarget:" + isTarget + ";reviewers:" + Reviewers;
        }
    }
}
