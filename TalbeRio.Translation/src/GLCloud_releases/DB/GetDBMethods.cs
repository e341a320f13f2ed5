/*
 * Looks up a set of Dynamic Data Store tables by name and creates any known one that is missing.
 * It seeds the single default configuration row and steps the stored schema and data forward to
 * CURRENT_DB_VERSION. upgradeDB runs a chain of version-numbered blocks under one lock. Each block
 * remaps store definitions or copies rows between stores, then records its new version through
 * setDBVersion, so a run that stops partway resumes after the last recorded step. The later copy
 * steps mark each moved source row with the text "migrated" in one of its own fields, so their
 * queries pass over rows already done. IsFileChanged and GetLanguagePageStatus are small helpers
 * that hand content checks to Manager.
 */
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Holds only static members; the state it works on lives in the data stores, apart from the
    /// shared lockObject.
    /// </summary>
    public class GetDBMethods
    {
        /// <summary>
        /// Version that upgradeDB brings the stored configuration up to. A new migration block
        /// needs this raised to its target version; otherwise upgradeDB skips every block once
        /// dbVersion reaches the old value, and the new block is never reached.
        /// </summary>
        public static readonly int CURRENT_DB_VERSION = 21;

        /// <summary>
        /// Shared by every call to upgradeDB, so threads of one process run the migration chain one
        /// at a time; a C# lock does not reach other processes using the same database.
        /// </summary>
        static object lockObject = new object();
        /// <summary>
        /// Returns Manager's answer for this page, session and language without change.
        /// </summary>
        public static bool GetLanguagePageStatus(string pageID, Guid sessionID, string language)
        {
            return Manager.GetLanguagePageStatus(pageID, sessionID, language);
        }

        /// <summary>
        /// Returns true when the page should be treated as changed for the locale. It builds the
        /// page's document, hashes its text and asks Manager whether that hash is unique for the
        /// locale and link.
        /// </summary>
        public static bool IsFileChanged(string pageLink, string locale, bool CheckDetection, string pageType)
        {
            // With detection switched off, every page counts as changed, so no document is built
            // or hashed.
            if (!CheckDetection)
            {
                return true;
            }

            // A temporary item that is never saved here; it carries only the link, the type and a
            // fixed name for building the document.
            TalbeRioJobItem jobItem = new TalbeRioJobItem();
            jobItem.pageLink = pageLink;
            jobItem.pageType = pageType;
            jobItem.pageName = "isPageChanged";

            var memoryStream = Manager.generateProjectItemDocument(locale, jobItem, true);

            // Without a document there is nothing to compare, so the page is reported as
            // unchanged.
            if (memoryStream == null)
            {
                return false;
            }


            // The stream's bytes are decoded as UTF-8 text before hashing, so the hash depends on
            // the document's characters.
            var binaryvalue = memoryStream.ToArray();
                               
            string md5HtmlCurrent = GeneralMethods.encryptString(System.Text.Encoding.UTF8.GetString(binaryvalue));


            // The result of CheckUniqueMD5 for this locale, link and computed hash is returned as
            // is.
            return Manager.CheckUniqueMD5(locale,pageLink, md5HtmlCurrent);
        }

        /// <summary>
        /// Writes the version to the default configuration row read fresh from GLConfig, not to any
        /// object a caller holds. upgradeDB therefore also sets config.dbVersion itself, so that
        /// its next version guard sees the new number.
        /// </summary>
        public static void setDBVersion(int version)
        {
            // Picks the row whose type is "default", the row createConfigStore seeds when it
            // creates the store.
            GLConfiguration config = getStore("GLConfig").Items<GLConfiguration>().Where(configuration => configuration.type == "default").FirstOrDefault();
            config.dbVersion = version;
            getStore("GLConfig").Save(config);

            Manager.log("DATABASE UPGRADED TO VERSION '" + version.ToString() + "'");
        }

        /// <summary>
        /// Takes the configuration the caller loaded and returns it with dbVersion advanced as far
        /// as the blocks succeeded. After a remap the returned object may be a new copy read from
        /// the store. From version 2 on, each block tests for one exact version, so a block that
        /// catches an error and leaves the version unchanged also stops every later block in the
        /// same call. The next call resumes at that block.
        /// </summary>
        public static GLConfiguration upgradeDB(GLConfiguration config)
        {
            lock (lockObject)
            {
                // When dbVersion already equals or exceeds CURRENT_DB_VERSION, nothing runs and
                // config comes back as passed in.
                if (config.dbVersion < CURRENT_DB_VERSION)
                {
                    Manager.log("Upgrading DB from version '" + config.dbVersion + "' to version '" + CURRENT_DB_VERSION + "'");

                    DynamicDataStore store = getStore("GLConfig");

                    // The configuration store is remapped only when its stored definition no
                    // longer matches the GLConfiguration type. This lets added properties get
                    // columns before any block reads or writes them.
                    if (!store.StoreDefinition.ValidateAgainstMappings(typeof(GLConfiguration), false))
                    {
                        store.StoreDefinition.Remap(typeof(GLConfiguration));
                        store.StoreDefinition.CommitChanges();
                        store.Refresh();
                        // Reread after Refresh so the row is loaded through the new mapping; the
                        // caller's object is replaced by this copy.
                        config = store.Items<GLConfiguration>().Where(configuration => configuration.type == "default").FirstOrDefault();

                        // Values the row lacks after the remap get defaults. A negative dbVersion
                        // becomes 0, so the version chain starts from the beginning, and a
                        // negative dashboardLevel, for example -1, becomes 3.
                        if (config.dbVersion < 0)
                        {
                            config.dbVersion = 0;
                        }

                        if (config.skipSummary == null)
                        {
                            config.skipSummary = "Never";
                        }

                        if (config.cmsProject == null)
                        {
                            config.cmsProject = "";
                        }

                        if (config.saveStatus == null)
                        {
                            config.saveStatus = "draft";
                        }
                        if (config.dashboardLevel < 0)
                        {
                            config.dashboardLevel = 3;
                        }

                        // The store is fetched again before saving the corrected row.
                        store = getStore("GLConfig");
                        store.Save(config);
                    }

                    // The only block guarded by "less than", so version 0 from a new configuration
                    // row, or a corrected negative one, enters here. It rebuilds the
                    // GLTranslationJob definition with indexes on workId, SourceLocale and
                    // JobName.
                    if (config.dbVersion < 1)
                    {
                        Manager.log("Migrating to version '1'");
                        store = getStore("GLTranslationJob");

                        StoreDefinitionParameters translationJobMapping = new StoreDefinitionParameters();
                        translationJobMapping.IndexNames.Add("workId");
                        translationJobMapping.IndexNames.Add("SourceLocale");
                        translationJobMapping.IndexNames.Add("JobName");

                        // Remap applies the new index list to the definition, and CommitChanges
                        // stores it; without the commit the remap is not kept.
                        store.StoreDefinition.Remap(typeof(TranslationJob), translationJobMapping);
                        store.StoreDefinition.CommitChanges();


                        // Each block sets the version both on the in-memory config, which drives
                        // the following guards, and in the store through setDBVersion. This
                        // pattern repeats in every later block.
                        config.dbVersion = 1;
                        setDBVersion(config.dbVersion);
                    }

                    // Versions 1 and 2 both move straight to 3, so no block writes version 2. This
                    // block remaps GLTranslationJobItem with an index on projectItemId alone.
                    if (config.dbVersion == 2 || config.dbVersion == 1)
                    {
                        Manager.log("Migrating to version '3'");
                        store = getStore("GLTranslationJobItem");

                        StoreDefinitionParameters translationJobItemMapping = new StoreDefinitionParameters();
                        translationJobItemMapping.IndexNames.Add("projectItemId");

                        store.StoreDefinition.Remap(typeof(TranslationJobItem), translationJobItemMapping);
                        store.StoreDefinition.CommitChanges();


                        config.dbVersion = 3;
                        setDBVersion(config.dbVersion);
                    }

                    // Each index block on GLTranslationJobItem passes the full list of index
                    // names, not only the new one. Here projectItemId is kept and pageLink is
                    // added.
                    if (config.dbVersion == 3)
                    {
                        Manager.log("Migrating to version '4'");

                        store = getStore("GLTranslationJobItem");

                        StoreDefinitionParameters translationJobItemMapping = new StoreDefinitionParameters();
                        translationJobItemMapping.IndexNames.Add("projectItemId");
                        translationJobItemMapping.IndexNames.Add("pageLink");

                        store.StoreDefinition.Remap(typeof(TranslationJobItem), translationJobItemMapping);
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 4;
                        setDBVersion(config.dbVersion);
                    }

                    // Adds pageType to the indexes, giving three names in total.
                    if (config.dbVersion == 4)
                    {
                        Manager.log("Migrating to version '5'");

                        store = getStore("GLTranslationJobItem");

                        StoreDefinitionParameters translationJobItemMapping = new StoreDefinitionParameters();
                        translationJobItemMapping.IndexNames.Add("projectItemId");
                        translationJobItemMapping.IndexNames.Add("pageLink");
                        translationJobItemMapping.IndexNames.Add("pageType");
                        store.StoreDefinition.Remap(typeof(TranslationJobItem), translationJobItemMapping);
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 5;
                        setDBVersion(config.dbVersion);
                    }

                    // Adds baseLink, giving four index names on GLTranslationJobItem.
                    if (config.dbVersion == 5)
                    {
                        Manager.log("Migrating to version '6'");

                        store = getStore("GLTranslationJobItem");

                        StoreDefinitionParameters translationJobItemMapping = new StoreDefinitionParameters();
                        translationJobItemMapping.IndexNames.Add("projectItemId");
                        translationJobItemMapping.IndexNames.Add("pageLink");
                        translationJobItemMapping.IndexNames.Add("pageType");
                        translationJobItemMapping.IndexNames.Add("baseLink");
                        store.StoreDefinition.Remap(typeof(TranslationJobItem), translationJobItemMapping);
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 6;
                        setDBVersion(config.dbVersion);
                    }

                    // Fills pageType, pageLink, parentLink, workId and pageName on
                    // GLTranslationJobItem rows that still lack a pageType. The values come from
                    // the archived GLProjectItem row whose Id equals the row's projectItemId.
                    if (config.dbVersion == 6)
                    {
                        Manager.log("Migrating to version '7'");
                        store = getStore("GLTranslationJobItem");
                        DynamicDataStore storeProject = getStore("GLProjectItem"); // Archive

                        // total counts filled rows over the whole run. emptySessions counts pages
                        // in which no row found an archive match.
                        int total = 0;
                        int PAGE_SIZE = 100;
                        int emptySessions = 0;
                        try
                        {
                            DynamicDataStore storeT = getStore("GLTranslationJobItem");
                            int skip = 0;
                            while (true)
                            {
                                int count = 0;
                                // Each page is the next 100 rows with no pageType, after skipping
                                // the rows counted in skip that earlier pages could not fill.
                                List<ObsolatedProjectItemData> items = storeT.Items<ObsolatedProjectItemData>().Where(items => items.pageType == null).Skip(skip).Take(PAGE_SIZE).ToList();

                                // An empty page means no unfilled rows are left past the offset,
                                // which ends the step normally.
                                if (items == null || items.Count <= 0)
                                {
                                    break;
                                }
                                foreach (ObsolatedProjectItemData itemData in items)
                                {
                                    // One archive lookup per row. Rows without a matching archive
                                    // entry are left as they are.
                                    ArchiveTranslationJobItem item = storeProject.Items<ArchiveTranslationJobItem>().Where(items => items.Id.Equals(itemData.projectItemId)).FirstOrDefault();

                                    if (item != null)
                                    {
                                        itemData.pageType = item.pageType;
                                        itemData.pageLink = item.pageLink;
                                        itemData.parentLink = item.parentLink;

                                        itemData.workId = item.workId;
                                        itemData.pageName = item.pageName;

                                        storeT.Save(itemData);

                                        total++;
                                        count++;

                                    }

                                }
                                // Rows filled in this page no longer match the null-pageType
                                // filter, so skip grows only by the rows still null. Example: 100
                                // fetched and 70 filled with a type means skip grows by 30, and
                                // the next query passes over exactly those 30.
                                skip += items.Count(i => i.pageType == null);
                                if (count == 0)
                                {
                                    emptySessions++;
                                }
                                // After six pages that filled nothing, the loop stops even if
                                // unfilled rows remain, and the step still counts as done.
                                if (emptySessions > 5)
                                {
                                    break;
                                }
                                Manager.log("Updated " + PAGE_SIZE.ToString() + " itemdatas");

                            }

                            // Version 7 is recorded only when the loop ends without an exception.
                            // The catch below leaves the version at 6 for the next call.
                            Manager.log("Total " + total.ToString() + " items updated");
                            config.dbVersion = 7;
                            setDBVersion(config.dbVersion);
                        }
                        catch (Exception ex)
                        {
                            Manager.log("Ex:" + ex.Message);
                        }

                    }


                    // Derives baseLink from pageLink for every GLTranslationJobItem row that has
                    // none.
                    if (config.dbVersion == 7)
                    {
                        Manager.log("Migrating to version '8'");
                        store = getStore("GLTranslationJobItem");
                        int PAGE_SIZE = 100;
                        int emptySessions = 0;

                        try
                        {
                            do
                            {
                                int count = 0;
                                // No offset is needed: every row in the page is given a non-null
                                // baseLink and saved, so it drops out of the next query.
                                List<TranslationJobItem> items = store.Items<TranslationJobItem>().Where(items => items.baseLink == null).Take(PAGE_SIZE).ToList();

                                if (items == null || items.Count <= 0)
                                {
                                    break;
                                }
                                foreach (TranslationJobItem job in items)
                                {
                                    // The part before the first underscore is kept, plus a
                                    // "__CatalogContent" suffix when the last part is
                                    // CatalogContent. Example: "42_7_CatalogContent" becomes
                                    // "42__CatalogContent", and "42_5" becomes "42".
                                    string[] parts2 = job.pageLink.Split('_');
                                    var baseLink = parts2[0];
                                    if (parts2[parts2.Length - 1].Equals("CatalogContent"))
                                    {
                                        baseLink += "__CatalogContent";

                                    }

                                    job.baseLink = baseLink;

                                    store.Save(job);
                                    count++;
                                }
                                // A page that reaches this point always holds rows, and each row
                                // raises count, so the loop ends through the break once no row
                                // lacks a baseLink.
                                if (count == 0)
                                {
                                    emptySessions++;
                                }

                            } while (emptySessions <= 5);

                            config.dbVersion = 8;
                            setDBVersion(config.dbVersion);
                        }
                        catch (Exception ex)
                        {
                            Manager.log("EX:" + ex.Message);
                        }

                    }

                    // Repeats the four-index remap of GLTranslationJobItem before moving to
                    // version 9.
                    if (config.dbVersion == 8)
                    {
                        Manager.log("Migrating to version '9'");

                        store = getStore("GLTranslationJobItem");

                        StoreDefinitionParameters translationJobItemMapping = new StoreDefinitionParameters();
                        translationJobItemMapping.IndexNames.Add("projectItemId");
                        translationJobItemMapping.IndexNames.Add("pageLink");
                        translationJobItemMapping.IndexNames.Add("pageType");
                        translationJobItemMapping.IndexNames.Add("baseLink");

                        store.StoreDefinition.Remap(typeof(TranslationJobItem), translationJobItemMapping);
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 9;
                        setDBVersion(config.dbVersion);
                    }

                    // Repeats the four-index remap again and then deletes the GLProjectItem store.
                    if (config.dbVersion == 9)
                    {
                        Manager.log("Migrating to version '10'");

                        store = getStore("GLTranslationJobItem");

                        StoreDefinitionParameters translationJobItemMapping = new StoreDefinitionParameters();
                        translationJobItemMapping.IndexNames.Add("projectItemId");
                        translationJobItemMapping.IndexNames.Add("pageLink");
                        translationJobItemMapping.IndexNames.Add("pageType");
                        translationJobItemMapping.IndexNames.Add("baseLink");

                        store.StoreDefinition.Remap(typeof(TranslationJobItem), translationJobItemMapping);
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 10;
                        setDBVersion(config.dbVersion);

                        // Runs only after version 10 is recorded, and after the step to 7, which
                        // read its archive rows from this store.
                        DynamicDataStoreFactory.Instance.DeleteStore("GLProjectItem", true);
                    }

                    // Makes the TranslationJobItem and TranslationJob definitions match their
                    // types, then copies hashes from GLProjectItemData legacy rows into
                    // GLChangeHistory.
                    if (config.dbVersion == 10)
                    {
                        Manager.log("Migrating to version '11'");

                        store = getStore("GLTranslationJobItem");
                        DynamicDataStore storeHistory = getStore("GLChangeHistory");
                        DynamicDataStore storeProject = getStore("GLTranslationJob");

                        // Remaps only when the stored definition differs from the type; Refresh
                        // then reloads the store's view of it.
                        if (!store.StoreDefinition.ValidateAgainstMappings(typeof(TranslationJobItem), false))
                        {
                            store.StoreDefinition.Remap(typeof(TranslationJobItem));
                            store.StoreDefinition.CommitChanges();
                            store.Refresh();
                        }

                        if (!storeProject.StoreDefinition.ValidateAgainstMappings(typeof(TranslationJob), false))
                        {
                            storeProject.StoreDefinition.Remap(typeof(TranslationJob));
                            storeProject.StoreDefinition.CommitChanges();
                            storeProject.Refresh();
                        }

                        // getStore has no create branch for "GLProjectItemData", so this is null
                        // when that store does not exist, and the copy is skipped.
                        DynamicDataStore storeOld = getStore("GLProjectItemData");
                        if (storeOld != null)
                        {
                            // Only legacy rows that carry a sourceMD5 produce history entries.
                            List<ObsolatedProjectItemData> superLegacies = storeOld.Items<ObsolatedProjectItemData>().Where(item => item.sourceMD5 != null).ToList();

                            if (superLegacies != null && superLegacies.Count > 0)
                            {
                                foreach (ObsolatedProjectItemData superLegacy in superLegacies)
                                {
                                    // Each entry gets a new random TranslationJobItemId, the
                                    // project language as target locale, the page link as
                                    // SourceVersion and the legacy hash. SourceLocale stays null,
                                    // which the step to 21 treats as not yet moved.
                                    ChangeHistory history = new ChangeHistory()
                                    {
                                        TranslationJobItemId = Guid.NewGuid(),
                                        SourceLocale = null,
                                        TargetLocale = superLegacy.projectLanguage,
                                        SourceVersion = superLegacy.pageLink,
                                        MD5 = superLegacy.sourceMD5
                                    };
                                    storeHistory.Save(history);
                                }
                            }
                        }
                        config.dbVersion = 11;
                        setDBVersion(config.dbVersion);
                    }

                    // Remaps GLLanguageMap only when its definition no longer matches LangMap.
                    if (config.dbVersion == 11)
                    {
                        Manager.log("Migrating to version '12'");
                        store = getStore("GLLanguageMap");

                        if (!store.StoreDefinition.ValidateAgainstMappings(typeof(LangMap), false))
                        {
                            store.StoreDefinition.Remap(typeof(LangMap));
                            store.StoreDefinition.CommitChanges();
                            store.Refresh();
                        }
                        config.dbVersion = 12;
                        setDBVersion(config.dbVersion);

                    }

                    // Turns legacy GLProject rows and their GLProjectItemData rows into
                    // TranslationJob, TranslationLanguageJob and TranslationJobItem rows.
                    if (config.dbVersion == 12)
                    {
                        Manager.log("Migrating to version '13'");
                        
                        DynamicDataStore storeOldJobs = getStore("GLProjectItemData");
                        DynamicDataStore storeOldProjects = getStore("GLProject");
                        DynamicDataStore storeOldLanguages = getStore("GLProjectLanguage");
                        DynamicDataStore newStoreJobItems = getStore("GLTranslationJobItem");
                        DynamicDataStore newStoreJobs = getStore("GLTranslationJob");
                        DynamicDataStore newStoreLangaugeJob = getStore("GLTranslationLanguageJob");

                        // GLProject has no create branch in getStore either. If either legacy
                        // store is absent, nothing is converted, but version 13 is still recorded.
                        if (storeOldJobs != null && storeOldProjects != null)
                        {
                            // Statuses of 16 and above mark projects already handled; the finally
                            // block below adds 16 to each processed project.
                            List<ObsolatedGLProject> legacies = storeOldProjects.Items<ObsolatedGLProject>().Where(items => items.projectStatus < 16).ToList();

                            if (legacies != null && legacies.Count > 0)
                            {

                                foreach (ObsolatedGLProject legacyProject in legacies)
                                {
                                    try
                                    {
                                        // Legacy items belong to the project through a shared
                                        // workId, and items without a pageLink are skipped. A
                                        // project with no items creates no job, but the finally
                                        // block still marks it.
                                        List<ObsolatedProjectItemData> legacyJobData = storeOldJobs.Items<ObsolatedProjectItemData>().Where(item => item.workId.Equals(legacyProject.workId) && item.pageLink != null).ToList();
                                        if (legacyJobData != null && legacyJobData.Count > 0)
                                        {
                                            TranslationJob job = new TranslationJob();
                                            job.createdDate = legacyProject.createdDate;
                                            job.Creator = legacyProject.creator;
                                            job.DueDate = legacyProject.dueDate;
                                            job.ExcludeUnchanged = 0;
                                            job.IncludeExpiredTargets = 0;
                                            job.Instructions = legacyProject.instructions;
                                            job.JobName = legacyProject.projectName;
                                            job.pdProjectName = legacyProject.projectTicket;

                                            job.PostAction = legacyProject.autoPublish ? PostTranslationAction.AUTO_PUBLISH : PostTranslationAction.NONE;
                                            job.ProjectTicket = legacyProject.projectTicket;
                                            job.remoteId = legacyProject.remoteId;
                                            job.SourceLocale = legacyProject.sourceLanguage;
                                            // Status 1 maps to Created. Any other number is cast
                                            // to TranslationStatus as is, so it takes the enum
                                            // member that has the same numeric value.
                                            if (legacyProject.projectStatus == 1)
                                            {
                                                job.Status = TranslationStatus.Created;
                                            }
                                            else
                                            {
                                                job.Status = (TranslationStatus)legacyProject.projectStatus;
                                            }
                                            job.submissionId = 0;
                                            job.workflowId = null;
                                            job.workId = legacyProject.workId;
                                            // The new Id is assigned before saving, so the
                                            // language jobs and ProjectLanguage rows made below
                                            // can point at this job before the job itself is
                                            // saved.
                                            job.Id = Guid.NewGuid();


                                            // Target languages come from the GLProjectLanguage
                                            // rows whose projectId equals the legacy project's Id.
                                            foreach (String lang in storeOldLanguages.Items<ProjectLanguage>().Where(items => items.projectId.Equals(legacyProject.Id)).Select(items => items.targetLanguage).ToList())
                                            {
                                                try
                                                {

                                                    TranslationLanguageJob languageJob = new TranslationLanguageJob();
                                                    languageJob.EpiProjectId = 0;
                                                    // Example name: project "Spring" with language " de
                                                    // " gives "[Spring] [de]". The trim applies only to
                                                    // the name; the item filter and TargetLocale use the
                                                    // untrimmed value.
                                                    languageJob.EpiProjectName = "[" + legacyProject.projectName + "] [" + lang.Trim() + "]";
                                                    languageJob.EpiProjectURL = "";
                                                    languageJob.SourceLocale = legacyProject.sourceLanguage;

                                                    List<ObsolatedProjectItemData> languageJobData = legacyJobData.Where(items => items.projectLanguage.Equals(lang)).ToList();

                                                    // Item statuses are checked in priority order. Any
                                                    // item at 1 gives Created; otherwise any at 4 gives
                                                    // Sent; otherwise Imported. Example: statuses {4, 1,
                                                    // 5} give Created, {4, 5} give Sent, {5} or no items
                                                    // give Imported.
                                                    if (languageJobData.Where(items => items.status == 1).Count() > 0)
                                                    {
                                                        languageJob.Status = TranslationStatus.Created;
                                                    }
                                                    else if (languageJobData.Where(items => items.status == 4).Count() > 0)
                                                    {
                                                        languageJob.Status = TranslationStatus.Sent;
                                                    }
                                                    else
                                                    {
                                                        languageJob.Status = TranslationStatus.Imported;
                                                    }
                                                    languageJob.TargetLocale = lang;
                                                    languageJob.TranslationJobId = job.Id;
                                                    job.JobLanguages.Add(languageJob);

                                                    // The ExternalId of the identity that Save returns
                                                    // becomes the LanguageJobId of each item saved
                                                    // below.
                                                    Guid languageJobId = newStoreLangaugeJob.Save(languageJob).ExternalId;
                                                    // A ProjectLanguage row pointing at the new job id
                                                    // is written into the same legacy language store.
                                                    ProjectLanguage pl = new ProjectLanguage();
                                                    pl.projectId = job.Id;
                                                    pl.targetLanguage = lang;
                                                    storeOldLanguages.Save(pl);

                                                    foreach (ObsolatedProjectItemData jobData in languageJobData)
                                                    {
                                                        try
                                                        {
                                                            TranslationJobItem jobItem = new TranslationJobItem();
                                                            jobItem.baseLink = jobData.baseLink;
                                                            jobItem.cancelDate = jobData.cancelDate;
                                                            // ContentReference.Parse runs on the legacy
                                                            // pageLink. An exception here is caught for this
                                                            // item alone, logged at level 4, and the item is
                                                            // left out.
                                                            jobItem.ContentLink = ContentReference.Parse(jobData.pageLink);
                                                            jobItem.epiVersion = jobData.epiVersion;
                                                            jobItem.importDate = jobData.importDate;
                                                            jobItem.LanguageJobId = languageJobId;
                                                            jobItem.lastModifiedBy = jobData.lastModifiedBy;
                                                            jobItem.pageLink = jobData.pageLink;
                                                            jobItem.pageName = jobData.pageName;
                                                            jobItem.pageType = jobData.pageType;
                                                            jobItem.parentLink = jobData.parentLink;
                                                            jobItem.pdProjectName = jobData.pdProjectName;
                                                            jobItem.projectLanguage = jobData.projectLanguage;
                                                            jobItem.receivedDate = jobData.receivedDate;
                                                            jobItem.remoteId = jobData.remoteId;
                                                            jobItem.sentDate = jobData.sentDate;
                                                            jobItem.status = jobData.status;
                                                            jobItem.subname = jobData.subname;
                                                            jobItem.userAgent = jobData.userAgent;
                                                            jobItem.workId = jobData.workId;
                                                            newStoreJobItems.Save(jobItem);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            Manager.log(4, "Failed to migrate item (" + jobData.Id + ") in project (" + legacyProject.Id + ")", ex);
                                                            continue;
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    // A failing language is logged and skipped; the job
                                                    // is still saved with the languages that succeeded.
                                                    Manager.log(4, "Failed to migrate language (" + lang + ") in project (" + legacyProject.Id + ")", ex);
                                                    continue;
                                                }
                                            }

                                            // The job is saved only after all of its languages,
                                            // with each language added to its JobLanguages.
                                            Guid projectId = newStoreJobs.Save(job).ExternalId;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A project-level failure is logged. The continue does not
                                        // bypass the finally block, so the project is still
                                        // marked.
                                        Manager.log(4, "Failed to migrate project (" + legacyProject.Id + "). Setting to archived", ex);
                                        continue;
                                    }
                                    finally
                                    {
                                        // Runs whether the project was converted, had no items or
                                        // failed. Example: status 4 becomes 20, which the "below
                                        // 16" filter excludes on any rerun, and subtracting 16
                                        // gives back the old status.
                                        legacyProject.projectStatus = 16 + legacyProject.projectStatus;
                                        storeOldProjects.Save(legacyProject);
                                    }
                                }
                            }
                        }

                        // Errors are caught per project, language and item, so version 13 is
                        // recorded even when some of them failed.
                        config.dbVersion = 13;
                        setDBVersion(config.dbVersion);
                    }

                    // Remaps the job, job item and language job stores to their current type
                    // shapes. No index list is passed in this block.
                    if (config.dbVersion == 13)
                    {
                        Manager.log("Migrating to version '14'");
                        store = getStore("GLTranslationJob");
                        store.StoreDefinition.Remap(typeof(TranslationJob));
                        store.StoreDefinition.CommitChanges();

                        store = getStore("GLTranslationJobItem");
                        store.StoreDefinition.Remap(typeof(TranslationJobItem));
                        store.StoreDefinition.CommitChanges();

                        store = getStore("GLTranslationLanguageJob");
                        store.StoreDefinition.Remap(typeof(TranslationLanguageJob));
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 14;
                        setDBVersion(config.dbVersion);

                    }

                    // Versions 14 and 15 both move to 16 through one TranslationJob remap, so no
                    // block writes version 15.
                    if (config.dbVersion == 14 || config.dbVersion == 15)
                    {                       
                        Manager.log("Migrating to version '15' and '16'");
                        store = getStore("GLTranslationJob");
                        store.StoreDefinition.Remap(typeof(TranslationJob));
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 16;
                        setDBVersion(config.dbVersion);

                    }

                    // Remaps the same three stores as the step to 14, again against their current
                    // types.
                    if (config.dbVersion == 16)
                    {                     
                        Manager.log("Migrating to version '17'");
                        store = getStore("GLTranslationJob");
                        store.StoreDefinition.Remap(typeof(TranslationJob));
                        store.StoreDefinition.CommitChanges();

                        store = getStore("GLTranslationJobItem");
                        store.StoreDefinition.Remap(typeof(TranslationJobItem));
                        store.StoreDefinition.CommitChanges();

                        store = getStore("GLTranslationLanguageJob");
                        store.StoreDefinition.Remap(typeof(TranslationLanguageJob));
                        store.StoreDefinition.CommitChanges();

                        config.dbVersion = 17;
                        setDBVersion(config.dbVersion);
                    }

                    // Copies every GLTranslationJob row into the TalbeRioJob store. The old row's
                    // workflowId is set to "migrated" as its marker.
                    if (config.dbVersion == 17)
                    {
                        try
                        {
                            Manager.log("Migrating to version '18'. Moving data from GLTranslationJob to TalbeRioJob");
                            store = getStore("GLTranslationJob");
                            DynamicDataStore newStore = getStore("TalbeRioJob");

                            int PAGE_SIZE = 1000;
                            int emptySessions = 0;
                            do
                            {
                                int count = 0;
                                // Batches of up to 1000 rows without the marker. Because each
                                // handled row gets the marker, the next query returns the
                                // following batch, and a rerun after a failure resumes where it
                                // stopped.
                                List<TranslationJob> emptyJobs = store.Items<TranslationJob>().Where(items => items.workflowId == null || !items.workflowId.Equals("migrated")).Take(PAGE_SIZE).ToList();

                                if (emptyJobs == null || emptyJobs.Count <= 0)
                                {
                                    break;
                                }
                                foreach (TranslationJob job in emptyJobs)
                                {                                
                                    TalbeRioJob newJob = new TalbeRioJob();                                   
                                    newJob.createdDate = job.createdDate;
                                    newJob.Creator = job.Creator;
                                    newJob.DueDate = job.DueDate;
                                    newJob.epiProjectJson = job.epiProjectJson;
                                    // The new row gets a fresh EPiServerId, while guid keeps the
                                    // old Id. The step to 19 stores the old job Id in
                                    // TalbeRioJobId, and guid holds that same value here.
                                    newJob.EPiServerId = Guid.NewGuid();
                                    newJob.guid = job.Id;
                                    newJob.Instructions = job.Instructions;
                                    newJob.JobName = job.JobName;
                                    newJob.lastModifiedDate = job.lastModifiedDate;
                                    newJob.ProjectTicket = job.ProjectTicket;
                                    newJob.remoteId = job.remoteId;
                                    newJob.SourceLocale = job.SourceLocale;
                                    newJob.Status = job.Status;
                                    newJob.submissionId = job.submissionId;                                 
                                    newJob.workId = job.workId;
                                    
                                    // The new row is saved before the marker. A failure between
                                    // the two saves leaves the source row unmarked, so a rerun
                                    // copies it again.
                                    newStore.Save(newJob);
                                    job.workflowId = "migrated";
                                    store.Save(job);
                                    count++;
                                }
                                Manager.logInfo("Migrated " + PAGE_SIZE.ToString() + " items", "Migration()");
                                // As in the step to 8, a non-empty batch always raises count, so
                                // the loop ends through the break.
                                if (count == 0)
                                {
                                    emptySessions++;
                                }

                            } while (emptySessions <= 5);

                            config.dbVersion = 18;
                            setDBVersion(config.dbVersion);
                        }
                        catch (Exception ex)
                        {
                            // The version stays at 17, so the next upgradeDB call reruns this step
                            // and picks up only unmarked rows.
                            Manager.logError("EX migrating to 18:" + ex.Message + ". Run again to proceed with migration", ex);
                        }

                    }

                    // Copies GLTranslationLanguageJob rows into TalbeRioLangJob, using
                    // EpiProjectURL as the marker field.
                    if (config.dbVersion == 18)
                    {
                        try
                        {
                            Manager.log("Migrating to version '19'. Moving data from GLTranslationLanguageJob to TalbeRioLangJob");
                            store = getStore("GLTranslationLanguageJob");
                            DynamicDataStore newStore = getStore("TalbeRioLangJob");

                            int PAGE_SIZE = 1000;
                            int emptySessions = 0;
                            do
                            {
                                int count = 0;
                                List<TranslationLanguageJob> emptyJobs = store.Items<TranslationLanguageJob>().Where(items => items.EpiProjectURL == null || !items.EpiProjectURL.Equals("migrated")).Take(PAGE_SIZE).ToList();

                                if (emptyJobs == null || emptyJobs.Count <= 0)
                                {
                                    break;
                                }
                                foreach (TranslationLanguageJob job in emptyJobs)
                                {
                                    TalbeRioLanguageJob newJob = new TalbeRioLanguageJob();
                                    newJob.EpiProjectId = job.EpiProjectId ;
                                    newJob.EpiProjectName = job.EpiProjectName;
                                    // The URL is copied before the marker overwrites it below, so
                                    // the new row keeps the original value.
                                    newJob.EpiProjectURL = job.EpiProjectURL;
                                    newJob.EPiServerId = Guid.NewGuid();
                                    // The old job id is stored as a string; the step to 18 put the
                                    // same id in TalbeRioJob.guid.
                                    newJob.TalbeRioJobId = job.TranslationJobId.ToString();
                                    newJob.guid = job.Id;
                                    newJob.lastModifiedDate = job.lastModifiedDate;
                                    newJob.SourceLocale = job.SourceLocale;
                                    newJob.Status = job.Status;
                                    newJob.TargetLocale = job.TargetLocale;
                                   
                                    newStore.Save(newJob);
                                    job.EpiProjectURL = "migrated";
                                    store.Save(job);
                                    count++;
                                }
                                Manager.logInfo("Migrated " + PAGE_SIZE.ToString() + " items", "Migration()");
                                if (count == 0)
                                {
                                    emptySessions++;
                                }

                            } while (emptySessions <= 5);

                            config.dbVersion = 19;
                            setDBVersion(config.dbVersion);
                        }
                        catch (Exception ex)
                        {
                            // The version stays at 18; only unmarked language jobs are copied on
                            // the next call.
                            Manager.logError("EX migrating to 19 (langjobs):" + ex.Message + ". Run again to proceed with migration", ex);
                        }

                    }

                    // Copies GLTranslationJobItem rows into TalbeRioJobItem, using pdProjectName
                    // as the marker field. pdProjectName itself is not copied to the new item.
                    if (config.dbVersion == 19)
                    {
                        Manager.log("Migrating to version '20'. Moving data from GLTranslationJobItem to TalbeRioJobItem");
                        store = getStore("GLTranslationJobItem");
                        DynamicDataStore newStore = getStore("TalbeRioJobItem");

                        int PAGE_SIZE = 1500;
                        int emptySessions = 0;
                        try
                        {
                            do
                            {
                                int count = 0;
                                // Batches of up to 1500 unmarked rows, selected the same way as in
                                // the two steps before.
                                List<TranslationJobItem> emptyJobs = store.Items<TranslationJobItem>().Where(items => items.pdProjectName == null || !items.pdProjectName.Equals("migrated")).Take(PAGE_SIZE).ToList();

                                if (emptyJobs == null || emptyJobs.Count <= 0)
                                {
                                    break;
                                }
                                foreach (TranslationJobItem job in emptyJobs)
                                {
                                    TalbeRioJobItem newItem = new TalbeRioJobItem();
                                    newItem.baseLink = job.baseLink;
                                    newItem.cancelDate = job.cancelDate;
                                    newItem.epiVersion = job.epiVersion;
                                    newItem.error = job.error;
                                    newItem.EPiServerId = Guid.NewGuid();
                                    // guid keeps the old item Id, which the step to 21 uses to
                                    // match change history rows to items.
                                    newItem.guid = job.Id;
                                    newItem.importDate = job.importDate;
                                    // The language job link is stored as a string form of the old
                                    // Guid.
                                    newItem.LanguageJobId = job.LanguageJobId.ToString();
                                    newItem.lastModifiedBy = job.lastModifiedBy;
                                    newItem.pageLink = job.pageLink;
                                    newItem.pageName = job.pageName;
                                    newItem.pageType = job.pageType;
                                    newItem.parentLink = job.parentLink;
                                    newItem.projectLanguage = job.projectLanguage;
                                    newItem.receivedDate = job.receivedDate;
                                    newItem.remoteId = job.remoteId;
                                    newItem.sentDate = job.sentDate;
                                    newItem.status = job.status;
                                    newItem.subname = job.subname;
                                    newItem.userAgent = job.userAgent;
                                    newItem.workId = job.workId;

                                    newStore.Save(newItem);
                                    job.pdProjectName = "migrated";
                                    store.Save(job);
                                    count++;
                                }
                                Manager.logInfo("Migrated " + PAGE_SIZE.ToString() + " items", "Migration()");
                                if (count == 0)
                                {
                                    emptySessions++;
                                }

                            } while (emptySessions <= 5);

                            config.dbVersion = 20;
                            setDBVersion(config.dbVersion);
                        }
                        catch (Exception ex)
                        {
                            Manager.logError("EX migrating to 20 (jobitems):" + ex.Message + ". Run again to proceed with migration", ex);
                        }

                    }

                    // Copies each GLChangeHistory hash onto the TalbeRioJobItem whose guid equals
                    // the history row's TranslationJobItemId. SourceLocale serves as the marker
                    // field.
                    if (config.dbVersion == 20)
                    {
                        Manager.log("Migrating to version '21'. Moving change history");
                        store = getStore("GLChangeHistory");
                        DynamicDataStore newStore = getStore("TalbeRioJobItem");

                        int PAGE_SIZE = 1500;
                        int emptySessions = 0;
                        try
                        {
                            do
                            {
                                int count = 0;
                                List<ChangeHistory> emptyJobs = store.Items<ChangeHistory>().Where(items => items.SourceLocale == null || !items.SourceLocale.Equals("migrated")).Take(PAGE_SIZE).ToList();

                                if (emptyJobs == null || emptyJobs.Count <= 0)
                                {
                                    break;
                                }

                                // The batch's item ids are gathered so that one query fetches all
                                // matching job items, not one query per history row.
                                List<Guid> ids = emptyJobs.Select(item => item.TranslationJobItemId).ToList();

                                List<TalbeRioJobItem> origianlLinkJobItems = newStore.Items<TalbeRioJobItem>().Where(items => ids.Contains(items.guid)).ToList();

                                foreach(TalbeRioJobItem jobItem in origianlLinkJobItems)
                                {
                                    // When two history rows in a batch share an item id, the first
                                    // one in the batch supplies the hash.
                                    ChangeHistory target = emptyJobs.Where(item => item.TranslationJobItemId.Equals(jobItem.guid)).FirstOrDefault();
                                    if (target != null)
                                    {
                                        jobItem.Md5 = target.MD5;
                                        newStore.Save(jobItem);
                                    }
                                }

                                // Every history row in the batch is marked, including rows whose
                                // item was not found, so unmatched rows are not fetched again.
                                foreach (ChangeHistory job in emptyJobs)
                                {
                                   job.SourceLocale = "migrated";
                                    store.Save(job);
                                    count++;
                                }
                                Manager.logInfo("Migrated " + PAGE_SIZE.ToString() + " items", "Migration()");
                                if (count == 0)
                                {
                                    emptySessions++;
                                }

                            } while (emptySessions <= 5);

                            config.dbVersion = 21;
                            setDBVersion(config.dbVersion);
                        }
                        catch (Exception ex)
                        {
                            // The version stays at 20; on the next call only unmarked history rows
                            // are processed.
                            Manager.logError("EX migrating to 21 (changehistory):" + ex.Message + ". Run again to proceed with migration", ex);
                        }

                    }
                }
            }

            // Returns the configuration with the highest version reached, or unchanged when no
            // upgrade was needed.
            return config;
        }

        /// <summary>
        /// The argument is not read; the parameter is overwritten with the newly created GLConfig
        /// store.
        /// </summary>
        public static DynamicDataStore createConfigStore(DynamicDataStore store)
        {

            store = DynamicDataStoreFactory.Instance.CreateStore("GLConfig",
            typeof(GLConfiguration));

            // Seeds the row that setDBVersion and upgradeDB look up by type "default". Its
            // dbVersion of 0 sends a newly created store through every upgrade block on the next
            // upgradeDB call.
            GLConfiguration config = new GLConfiguration();
            config.pdurl = "";
            config.pushToPD = "1";
            config.defaultSource = "";
            config.fileFormat = "";
            config.includeUnpublished = "";
            config.logfile = "";
            config.logLevel = "2";
            config.maxTargets = "";
            config.password = "";
            config.propertyImportExcludes = "";
            config.scheduleruser = "";
            config.submissionPrefix = "";
            config.username = "";
            config.keepOnUninstall = "1";
            config.commerceFileFormat = "";
            config.commerceProject = "";
            config.cmsProject = "";
            config.skipSummary = "Never";
            config.type = "default";
            config.allowCancel = "1";
            config.saveStatus = "draft";
            config.grantedRoles2 = "";
            config.dbVersion = 0;
            // Written as 3, the same default upgradeDB applies to a negative dashboardLevel after
            // a remap.
            config.dashboardLevel = 3;

            // Saved at once, so a getStore("GLConfig") call on a new store returns a store that
            // already holds the default row.
            store.Save(config);
            return store;
        }

        /// <summary>
        /// Like the other create methods, this ignores its argument and returns a new store named
        /// for and mapped to one type.
        /// </summary>
        public static DynamicDataStore createLangMapStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLLanguageMap",
                typeof(LangMap));

            return store;
        }

        public static DynamicDataStore createProjectStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLTranslationJob",
                typeof(TranslationJob));

            return store;
        }

        public static DynamicDataStore createChangeHistoryStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLChangeHistory",
                typeof(ChangeHistory));

            return store;
        }

        /// <summary>
        /// Creates GLProjectItem, the archive store the step to 7 reads from and the step to 10
        /// deletes.
        /// </summary>
        public static DynamicDataStore createProjectItemStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLProjectItem",
                typeof(ArchiveTranslationJobItem)); //Archived

            return store;
        }

        /// <summary>
        /// The store named GLTranslationJobItem is mapped to TranslationJobItem, although the
        /// method name speaks of project item data.
        /// </summary>
        public static DynamicDataStore createProjectItemDataStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLTranslationJobItem",
                typeof(TranslationJobItem));

            return store;
        }      

        public static DynamicDataStore createTransLangMapStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLTranslationLanguageMap",
                typeof(TranslationLanguageMap));

            return store;
        }
        public static DynamicDataStore createTransLangJobStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLTranslationLanguageJob",
                typeof(TranslationLanguageJob));

            return store;
        }

        public static DynamicDataStore createProjectLanguageStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLProjectLanguage",
                typeof(ProjectLanguage));

            return store;
        }

        public static DynamicDataStore createPropertyConfigStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLPropertyConfig",
                typeof(PageProperty));

            return store;
        }

        public static DynamicDataStore createGLSettingStore(DynamicDataStore store)
        {
            store = DynamicDataStoreFactory.Instance.CreateStore("GLSetting",
                typeof(GLSetting));

            return store;
        }

        /// <summary>
        /// Looks the store up through the type's mapping, not by name, and never creates one.
        /// </summary>
        public static DynamicDataStore getStore(Type type)
        {
            return DynamicDataStoreFactory.Instance.GetStore(type);
        }

        /// <summary>
        /// Returns the named store. If the factory returns none and the name has a branch below, it
        /// creates the store with its mapped type; for GLConfig that includes the default row.
        /// </summary>
        public static DynamicDataStore getStore(String storeName)
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(storeName);
            // This branch runs only when the store is missing, so an existing store is returned
            // without any check against its type.
            if (store == null)
            {
                if (storeName.Equals("GLConfig"))
                {
                    store = createConfigStore(store);
                }
                else if (storeName.Equals("GLLanguageMap"))
                {
                    store = createLangMapStore(store);
                }
                else if (storeName.Equals("GLTranslationJob"))
                {
                    store = createProjectStore(store);
                }
                else if (storeName.Equals("GLChangeHistory"))
                {
                    store = createChangeHistoryStore(store);
                }
                else if (storeName.Equals("GLTranslationLanguageJob"))
                {
                    store = createTransLangJobStore(store);
                }                
                
                else if (storeName.Equals("GLProjectItem"))
                {
                    store = createProjectItemStore(store);
                }
                else if (storeName.Equals("GLTranslationJobItem"))
                {
                    store = createProjectItemDataStore(store);
                }

                else if (storeName.Equals("GLTranslationLanguageMap"))
                {
                    store = createTransLangMapStore(store);
                }
                else if (storeName.Equals("GLProjectLanguage"))
                {
                    store = createProjectLanguageStore(store);
                }
                else if (storeName.Equals("GLPropertyConfig"))
                {
                    store = createPropertyConfigStore(store);
                }
                else if (storeName.Equals("GLSetting"))
                {
                    store = createGLSettingStore(store);
                }
                else if (storeName.Equals("TalbeRioJob"))
                {
                    // The three TalbeRio stores are created inline, with no seeded rows, the first
                    // time a migration step asks for them.
                    store = DynamicDataStoreFactory.Instance.CreateStore("TalbeRioJob", typeof(TalbeRioJob));
                }
                else if (storeName.Equals("TalbeRioJobItem"))
                {
                    store = DynamicDataStoreFactory.Instance.CreateStore("TalbeRioJobItem", typeof(TalbeRioJobItem));
                }
                else if (storeName.Equals("TalbeRioLangJob"))
                {
                    store = DynamicDataStoreFactory.Instance.CreateStore("TalbeRioLangJob", typeof(TalbeRioLanguageJob));
                }
            }

            // Names without a branch, such as GLProjectItemData or GLProject, come back null when
            // the store does not exist, which is why upgradeDB tests those stores for null.
            return store;
        }
    }
}
