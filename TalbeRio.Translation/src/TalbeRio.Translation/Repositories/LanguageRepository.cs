/*
 * Builds language lists from the mappings held by Manager: the source set, the target set, or the
 * full mapping. Each method copies every mapping entry into a ProjectLanguageDetail. When the
 * configuration is null or yields no entries, the method logs a critical entry. None of the
 * methods throws on missing configuration; callers get a list, possibly empty.
 */
using TalbeRio.Translation.Core;
using TalbeRio.Translation.ui;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Mail;

namespace TalbeRio.Translation.Repositories
{
    public class LanguageRepository : ILanguageRepository
    {
        public IEnumerable<ProjectLanguageDetail> GetSourceLanguages()
        {
            var result = new List<ProjectLanguageDetail>();
            var sourceLanguages = Manager.getSourceLanguages();
            // A null configuration returns the empty list at once, so callers never receive null.
            if (sourceLanguages == null)
            {
                Manager.log(Microsoft.Extensions.Logging.LogLevel.Critical, "No source languages configured", "EdiProject.Bind languages");
                return result;
            }

            foreach (Common.LangMap lang in sourceLanguages)
            {
                // Arguments map EPiLanguage to Name, EPiLanguageLocale to Locale and
                // PDLanguageLocale to TalbeRioLocale. The selection factories join the last two as
                // "Locale:TalbeRioLocale".
                result.Add(new ProjectLanguageDetail(lang.EPiLanguage, lang.EPiLanguageLocale, lang.PDLanguageLocale));
            }

            // This branch is reached when the configuration exists but holds no mappings. The
            // empty list is still returned, only with a different log message.
            if (result == null || result.Count <= 0)
            {
                Manager.log(Microsoft.Extensions.Logging.LogLevel.Critical, "No source languages found which match PD LanguageDirection",
                    "EdiProject.Bind languages");
                return result;
            }

            return result;
        }

        public IEnumerable<ProjectLanguageDetail> GetAllLanguages()
        {
            var result = new List<ProjectLanguageDetail>();
            // Reads the whole mapping rather than a source or target subset, so languages on both
            // sides appear, one entry per mapping.
            var sourceLanguages = Manager.getLanguageMapping();
            if (sourceLanguages == null)
            {
                Manager.log(Microsoft.Extensions.Logging.LogLevel.Critical, "No languages configured", "EdiProject.Bind languages");
                return result;
            }
            foreach (Common.LangMap lang in sourceLanguages)
            {
                result.Add(new ProjectLanguageDetail(lang.EPiLanguage, lang.EPiLanguageLocale, lang.PDLanguageLocale));
            }

            if (result == null || result.Count <= 0)
            {
                Manager.log(Microsoft.Extensions.Logging.LogLevel.Critical, "No languages found which match PD LanguageDirection",
                    "EdiProject.Bind languages");
                return result;
            }
            return result;
        }
        public IEnumerable<ProjectLanguageDetail> GetTargetLanguages()
        {
            var result = new List<ProjectLanguageDetail>();
            var targetLanguages = Manager.getTargetLanguages();
            if (targetLanguages == null)
            {
                Manager.log(Microsoft.Extensions.Logging.LogLevel.Critical, "No target languages configured", "EdiProject.Bind languages");
                return result;
            }
            foreach (var lang in targetLanguages)
            {
                result.Add(new ProjectLanguageDetail(lang.EPiLanguage, lang.EPiLanguageLocale, lang.PDLanguageLocale));
            }

            if (result == null || result.Count <= 0)
            {
                Manager.log(Microsoft.Extensions.Logging.LogLevel.Critical, "No target languages found which match PD LanguageDirection",
                    "EdiProject.Bind languages");
                return result;
            }
            return result;
        }

    }

    /// <summary>
    /// Carries one language as a display name plus a locale on each side. All three strings are
    /// stored as given, null included.
    /// </summary>
    public class ProjectLanguageDetail
    {
        public string Name { get; set; }
        public string Locale { get; set; }
        public string TalbeRioLocale { get; set; }

        public ProjectLanguageDetail(string name, string locale, string talbeRioLocale)
        {
            Name = name;
            Locale = locale;
            TalbeRioLocale = talbeRioLocale;
        }
    }
}
