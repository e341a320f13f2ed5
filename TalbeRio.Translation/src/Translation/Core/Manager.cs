/*
 * Reads and writes translation data held in named dynamic data stores: project target languages,
 * job status, configuration and the map between CMS locales and remote translation locales. Each
 * method opens its store by name through GetDBMethods.getStore and queries it with LINQ, so
 * results reflect the store contents at call time. updateProjectStatus stamps a job with a remote
 * ticket and submission id, saves the stored copy, and then pushes the status to each linked
 * per-language job. The language-map helpers convert locales in either direction and filter
 * entries by string flags.
 */
using EPiServer.Data.Dynamic;
using TalbeRio.Connect;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        /// <summary>
        /// Collects the target locale of every ProjectLanguage row with this project id. On any
        /// exception it logs and returns an empty list, so a failure looks the same as a project
        /// with no languages.
        /// </summary>
        public static List<string> GetProjectTargetLanguages(Guid projectID)
        {
            try
            {
                return GetDBMethods.getStore("GLProjectLanguage")
                           .Items<ProjectLanguage>().Where(items => items.projectId.Equals(projectID))
                           .Select(items => items.targetLanguage)
                           .ToList();
            }
            catch (Exception ex)
            {
                log(LogLevel.error, "GetProjectTargetLanguages(" + projectID.ToString() + ")", ex);
            }

            return new List<string>();
        }

        public static void updateProjectStatus(TalbeRioJob job,
                                               TranslationStatus status,
                                               string submissionTicket,
                                               GLExchange pdClient)
        {
            // A negative status leaves the status unchanged on both the passed job and the stored
            // record, so a caller can record just a ticket.
            if (status >= 0)
            {
                job.Status = status;
            }

            long submissionId = 0;
            if (!string.IsNullOrEmpty(submissionTicket))
            {
                job.remoteId = submissionTicket;
                // Only at Sent or later is the remote client asked for the numeric submission id;
                // otherwise submissionId stays 0, which the check further down reads as "keep the
                // stored value".
                if (status >= TranslationStatus.Sent)
                {
                    submissionId = pdClient.getSubmissionId(submissionTicket);
                }
            }

            using (DynamicDataStore store = GetDBMethods.getStore("TalbeRioJob"))
            {
                // The job must already exist in the store under its guid. The stored copy is what
                // gets saved, so only the fields copied onto it below persist.
                var existingJob = store.Items<TalbeRioJob>().Where(item => item.guid.Equals(job.guid)).ToList().FirstOrDefault();

                if (status >= 0)
                {
                    existingJob.Status = job.Status;
                }

                // This copy is unconditional, so without a ticket the stored remoteId is still
                // replaced by whatever the passed job holds.
                existingJob.remoteId = job.remoteId;
                existingJob.lastModifiedDate = DateTime.Now;
                if (submissionId > 0)
                {
                    existingJob.submissionId = submissionId;
                    job.submissionId = submissionId;
                }
                store.Save(existingJob);
            }

            // Runs after the parent job is saved. Each language job whose TalbeRioJobId equals the
            // job guid as a string gets the new status and a notification, passing job.Creator.
            if (status >= TranslationStatus.Sent)
            {
                using (DynamicDataStore langStore = GetDBMethods.getStore("TalbeRioLangJob"))
                {
                    var tranLangJobs = langStore.Items<TalbeRioLanguageJob>()
                                          .Where(x => x.TalbeRioJobId.Equals(job.guid.ToString()));
                    foreach (var tranLangJob in tranLangJobs)
                    {
                        TranslationDashboardRepository.UpdateTranLangJobStatusAndPushNotification(tranLangJob, job.Status, job.Creator);
                    }
                }
            }
        }

        public static void updateConfiguration(GLConfiguration newConfig)
        {
            // Saves the object as given; nothing is loaded or merged from an existing row here.
            GetDBMethods.getStore("GLConfig").Save(newConfig);
        }

        public static void deleteFromLanguageMap(Guid id)
        {
            DynamicDataStore store = GetDBMethods.getStore("GLLanguageMap");
            // An id with no matching entry is ignored.
            LangMap existing = store.Items<LangMap>().Where(items => items.Id.Equals(id)).FirstOrDefault();
            if (existing != null)
            {
                store.Delete(existing);
            }
        }

        /// <summary>
        /// <para>
        /// isMapLanguage: if false, the function returns PD lang for the PD Lang Map 
        /// languages and the Epi lang for the Epi lang map languages, if true the PD 
        /// lang always returns PD lang. When comparing to PD data, this should be
        /// true and only the PD lang should be returned.</para>
        /// </summary>
        /// <param name="epiLanguages">List of epi langs</param>
        /// <param name="isMapLanguage">Means PD language</param>
        /// <returns>List of PD languages</returns>
        public static List<string> getPDLanguages(List<string> epiLanguages, bool isMapLanguage)
        {
            // Example: with epiLanguages ["en","fr"] and only en mapped to "en-US", true gives
            // ["en-US"] and false gives ["en"]; "fr" is dropped in both cases because it has no
            // mapping.
            var pdLanguages = new List<string>();
            var langMapEntries = getLanguageMapping();

            foreach (string epiLang in epiLanguages)
            {
                string pdLanguage = langMapEntries.Find(item => item.EPiLanguageLocale.Equals(epiLang))?.PDLanguageLocale;
                // Skips a mapped PD locale that is empty or a single character, so its CMS
                // language is treated as unmapped.
                if (pdLanguage != null && pdLanguage.Length > 1)
                {
                    if (isMapLanguage)
                    {
                        pdLanguages.Add(pdLanguage);
                    }
                    else
                    {
                        pdLanguages.Add(epiLang);
                    }
                }
            }
            return pdLanguages;
        }

        public static string getPDLanguage(string epiLanguage)
        {
            var pdLang = GetDBMethods.getStore("GLLanguageMap")
                .Items<LangMap>()
                .Where(langMap => langMap.EPiLanguageLocale == epiLanguage).FirstOrDefault();

            if (pdLang == null)
            {
                // An unmapped locale passes through unchanged, whereas getEPiLanguage returns an
                // empty string when no entry matches.
                return epiLanguage; // doesn't exist in map
            }

            return pdLang.PDLanguageLocale;
        }

        public static string getEPiLanguage(string pdLanguage)
        {
            var pdLang = GetDBMethods.getStore("GLLanguageMap")
                .Items<LangMap>()
                .Where(langMap => langMap.PDLanguageLocale == pdLanguage).FirstOrDefault();

            if (pdLang == null)
            {
                return "";
            }

            return pdLang.EPiLanguageLocale;
        }

        public static List<LangMap> getLanguageMapping()
        {
            var store = GetDBMethods.getStore("GLLanguageMap");
            // Loads every map row into memory; getPDLanguages then searches this list with Find,
            // which takes the first match.
            return store.LoadAll<LangMap>().ToList();
        }

        /// <summary>
        /// Returns the CMS languages that have no map entry yet, in input order, using an exact,
        /// case-sensitive locale match.
        /// </summary>
        public static LangPair[] removeConfiguredLanguages(LangPair[] EPiLanguages)
        {
            var result = new List<LangPair>();
            var store = GetDBMethods.getStore("GLLanguageMap");
            var langMapEntries = store.LoadAll<LangMap>().ToList();

            // Loop through each EPi Language
            for (int x = 0; x < EPiLanguages.Length; x++)
            {
                bool found = false;

                // Loop through the list of language maps, looking for EPi Language.
                foreach (LangMap range in langMapEntries)
                {
                    if (range.EPiLanguageLocale.Equals(EPiLanguages[x].Locale))
                    {
                        // Found mapping entry for the current EPi Language
                        found = true;
                        break; // skip EPi Language
                    }
                }

                if (!found)
                {
                    result.Add(EPiLanguages[x]);
                }
            }

            return result.ToArray();
        }

        public static List<LangMap> getSourceLanguages()
        {
            var store = GetDBMethods.getStore("GLLanguageMap");
            // using "true" == langMapEntry.isSource.ToLower() because of pre existing rows, where we have new rows we can do langMapEntry.isSource==true
            List<LangMap> sources = store.Items<LangMap>().Where(langMapEntry => "true" == langMapEntry.isSource.ToLower()).ToList();

            if (sources.Count > 0)
            {
                return sources;
            }

            log(LogLevel.debug, "No source languages found in language map2", "getSourceLanguages()");
            return new List<LangMap>();
        }

        public static List<LangMap> getTargetLanguages()
        {
            var store = GetDBMethods.getStore("GLLanguageMap");
            // Uses the same case-insensitive "true" test on isTarget. When nothing matches, it
            // logs at debug level and returns an empty list.
            List<LangMap> sources = store.Items<LangMap>().Where(langMapEntry => langMapEntry.isTarget.ToLower() == "true").ToList();

            if (sources.Count > 0)
            {
                return sources;
            }

            log(LogLevel.debug, "No source languages found in language map", "getSourceLanguages()");
            return new List<LangMap>();
        }

        public static void addToLangMap(ListItem selectedItem, ListItem targetItem, string source, string target, string reviewers)
        {
            // Uses each list item's display text as the language name and its value as the locale.
            addToLangMap(selectedItem.Text, selectedItem.Value, targetItem.Text, targetItem.Value, source, target, reviewers);
        }

        public static void addToLangMap(string selectedItemText, string selectedItemValue, string targetItemText, string targetItemValue,
            string source, string target, string reviewers)
        {
            var store = GetDBMethods.getStore("GLLanguageMap");
            // Every call adds a new row with a fresh Guid and does not check for an existing entry
            // with the same locale. With such duplicates, getPDLanguage and getEPiLanguage return
            // whichever row the query yields first. The source and target flags are stored as
            // strings, which getSourceLanguages and getTargetLanguages compare to "true".
            var newRowEntry = new LangMap()
            {
                Id = Guid.NewGuid(),
                EPiLanguage = selectedItemText,
                EPiLanguageLocale = selectedItemValue,
                PDLanguage = targetItemText,
                PDLanguageLocale = targetItemValue,
                isSource = source,
                isTarget = target,
                Reviewers = reviewers
            };
            store.Save(newRowEntry);
        }
    }
}
