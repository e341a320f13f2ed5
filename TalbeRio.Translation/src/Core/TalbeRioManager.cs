/*
 * Persists translation jobs, job items, language jobs, archived items and property settings in
 * EPiServer Dynamic Data Store, and places translated content into EPiServer projects. Most
 * database methods get a store by name from GetDBMethods.getStore, filter it with LINQ, then
 * change rows and Save or Delete them. They log exceptions and return a fallback value instead of
 * throwing. Job items and archive items point to their job by workId, while language jobs point to
 * it by the job's guid as a string. GetTranslationLangJob creates language jobs with a project
 * name that SavePageInEpiProject later looks up to find or create the matching EPiServer project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.IO.Compression;
using EPiServer.Core;
using EPiServer;
using EPiServer.DataAbstraction;
using EPiServer.Data.Dynamic;
using System.Security.Cryptography;
using EPiServer.ServiceLocation;
using EPiServer.Logging;
using System.Web;
using EPiServer.Core.Html.StringParsing;
using EPiServer.Web;
using TalbeRio.Connect.RestClient;
using EPiServer.Data;
using System.Net.Mail;
using TalbeRio.Translation.Repositories;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Common;
using EPiServer.Approvals.ContentApprovals;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        /*************************************************************
        Methods for work with  TalbeRio database
        *************************************************************/
        #region Database methods

        public static string deleteBySubId(string subId)
        {
            // Default result. It is kept when no job matches, because the counting branch only
            // runs for a non-empty list.
            string ret = "INFO: TalbeRioJobs with SubmissionId " + subId +" was NOT deleted";
            log(2, "Deleting projects with SubmissionId " + subId, "deleteBySubId()");
            try
            {
                // Int64.Parse throws on non-numeric input such as "abc". The catch below turns
                // that into an "ERROR: ..." string instead of letting it propagate.
                long idLong = Int64.Parse(subId);
                DynamicDataStore items = GetDBMethods.getStore("TalbeRioJobItem");
                DynamicDataStore langjobs = GetDBMethods.getStore("TalbeRioLangJob");
                DynamicDataStore archive = GetDBMethods.getStore("GLProjectItem");
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJob");
                // Several jobs can share one submission id. Each matching job is removed along
                // with its dependent rows in the other three stores.
                List<TalbeRioJob> jobs = store.Items<TalbeRioJob>().Where(items => items.submissionId == idLong).ToList();
                if(jobs !=null && jobs.Count >0)
                {
                    int count = 0;
                    foreach(TalbeRioJob project in jobs)
                    {
                        // Dependent rows go before the job itself. Job items and archive items are
                        // matched on the job's workId.
                        List<TalbeRioJobItem> jItems = items.Items<TalbeRioJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                        if (jItems != null)
                        {
                            foreach (TalbeRioJobItem jit in jItems)
                            {
                                items.Delete(jit);
                            }
                        }
                        List<ArchiveTranslationJobItem> aitems = archive.Items<ArchiveTranslationJobItem>().Where(items => items.workId.Equals(project.workId)).ToList();
                        if (aitems != null)
                        {
                            foreach (ArchiveTranslationJobItem ait in aitems)
                            {
                                archive.Delete(ait);
                            }
                        }
                        // Language jobs hold the job's guid as a string in TalbeRioJobId, so the
                        // guid is converted before the comparison.
                        string projectGuid = project.guid.ToString();
                        List<TalbeRioLanguageJob> ljitems = langjobs.Items<TalbeRioLanguageJob>().Where(items => items.TalbeRioJobId.Equals(projectGuid)).ToList();
                        if (ljitems != null)
                        {
                            foreach (TalbeRioLanguageJob ljit in ljitems)
                            {
                                langjobs.Delete(ljit);
                            }
                        }
                        // The job row is deleted only after its items, archive items and language
                        // jobs are gone.
                        store.Delete(project);
                        log(2, "Deleted project " + project.JobName, "deleteBySubId(" + subId + ")");
                        count++;
                    }
                    if(count>0)
                    {
                        // For example, two jobs under submission 123 give "2 submissions were
                        // deleted".
                        ret = count.ToString() + " submissions were deleted";
                    }
                    else
                    {
                        ret = "No submissions with SubmissionId '" + subId +"' deleted";
                    }
                }
                log(ret);
            }
            catch (Exception e)
            {
                ret = "ERROR: " + e.Message;
                log(3, ret, "deleteBySubId", e, null);
            }
            return ret;
        }
        public static string deleteItem(string guidStr)
        {
            string ret = "INFO: Item with id " + guidStr + " was NOT deleted";
            log(2, "Deleting project item with id  " + guidStr, "deleteItem()");
            try
            {
                // Guid.Parse throws on a malformed id. The catch reports it as error text and
                // deletes nothing.
                Guid guid = Guid.Parse(guidStr);
                DynamicDataStore items = GetDBMethods.getStore("TalbeRioJobItem");
                // Only the first item with this guid is deleted.
                TalbeRioJobItem jItem= items.Items<TalbeRioJobItem>().Where(items => items.guid.Equals(guid)).ToList().FirstOrDefault();
                if(jItem!=null)
                {
                    items.Delete(jItem);
                    ret = "Item with id " + guidStr + " deleted";
                }
                log(ret);
            }
            catch (Exception e)
            {
                ret = "ERROR: " + e.Message;
                log(3, ret, "deleteItem", e, null);
            }
            return ret;
        }
        public static TalbeRioJob getProjectByWorkId(Guid workId)
        {
            DynamicDataStore store = GetDBMethods.getStore("TalbeRioJob");
            // Returns null when no job has this workId. Callers such as updateAutoPublish check
            // for that.
            TalbeRioJob project = store.Items<TalbeRioJob>().Where(items => items.workId.Equals(workId)).ToList().FirstOrDefault();
            return project;
        }
        public static List<TalbeRioJobItemWithData> getExistingItems(List<string> languages, string sourceLanguage)
        {
            // Builds one entry per distinct pageLink, with one langMap row for each stored item of
            // that page.
            List<TalbeRioJobItemWithData> ret = new List<TalbeRioJobItemWithData>();
            List<string> langs = new List<string>();
            foreach (string lang in languages)
            {
                langs.Add(lang);
            }
            try
            {
                // Keeps only items with status below 5 whose projectLanguage is among the
                // requested languages.
                foreach (TalbeRioJobItem itemData in GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(items => items.status < 5 && langs.Contains(items.projectLanguage)).ToList())
                {
                    // Linear search over the entries built so far. For example, items for page
                    // "12_5" in "de" and "fr" give one entry with two langMap rows.
                    TalbeRioJobItemWithData item = ret.Find(p => p.pageLink.Equals(itemData.pageLink));
                    if (item == null)
                    {
                        item = new TalbeRioJobItemWithData();
                        item.pageLink = itemData.pageLink;
                        try
                        {
                            // Removes the version part, so "12_5" becomes "12". If parsing fails,
                            // baseLink stays unset but the entry is still added.
                            item.baseLink = ContentReference.Parse(itemData.pageLink).ToReferenceWithoutVersion().ToString();
                        }
                        catch (Exception)
                        {
                            log(3, "problem parsing " + itemData.pageLink, "getExistingItems");
                        }
                        ret.Add(item);
                    }
                    // Each language row carries the stored item's guid as Id and is marked
                    // checked.
                    TranslationLanguageMap l = new TranslationLanguageMap { Id = itemData.guid, pageLink = item.pageLink.ToString(), workId = item.workId, localeId = itemData.projectLanguage, isChecked = 1 };
                    item.langMap.Add(l);
                }
            }
            catch (Exception e)
            {
                log(3, "Exception getting existing items", "getExistingItems()", e, null);
            }
            return ret;

        }
        /// <summary>
        /// Upsert keyed on propertyId plus contentTypeId. On a match only the translatable flag is
        /// changed. All rows are loaded into memory to search.
        /// </summary>
        public static bool addOrUpdatePageProperty(PageProperty newProp)
        {
            try
            {
                DynamicDataStore store = GetDBMethods.getStore("GLPropertyConfig");
                foreach (PageProperty p in store.Items<PageProperty>().Select(items => items).ToList())
                {
                    if (p.propertyId == newProp.propertyId && p.contentTypeId == newProp.contentTypeId)
                    {
                        p.translatable = newProp.translatable;
                        store.Save(p);
                        return true;
                    }
                }
                // No existing row matched, so newProp is stored as a new row.
                store.Save(newProp);
                return true;
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as false.
                log(4, "addOrUpdatePageProperty(" + newProp.asString() + ")", e);
            }
            return false;
        }
        public static bool updateAutoPublish(Guid id, PostTranslationAction postAction)
        {
            bool ret = false;
            // Resolves the item by its guid, then its job by workId. Returns false if either is
            // missing.
            TalbeRioJobItem ji = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(items => items.guid.Equals(id)).ToList().FirstOrDefault();
            TalbeRioJob job = ji != null ? getProjectByWorkId(ji.workId) : null;
            if (job != null)
            {
                // Keeps the rest of the serialized project settings and replaces only
                // PostTranslationAction. A null project starts from empty settings.
                TranslationProjectSerialized tp = job.getTranslationProject() ?? new TranslationProjectSerialized();
                tp.PostTranslationAction = postAction.ToString();
                job.epiProjectJson = JsonConvert.SerializeObject(tp);
                // addProject logs its own exceptions instead of throwing, so true here means the
                // job was found and a save was attempted.
                addProject(job);
                ret = true;
            }
            return ret;
        }
        public static bool cancelTargetByRemoteId(string remoteId, string pdLang)
        {
            bool ret = false;
            // The remote language code is mapped to the EPiServer language before items are
            // matched.
            string epiLanguage = getEPiLanguage(pdLang);
            try
            {
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                // Items that are already cancelled are excluded, so their cancelDate is not
                // overwritten. Calling remoteId.Equals tolerates items whose remoteId is null.
                List<TalbeRioJobItem> items = store.Items<TalbeRioJobItem>().Where(items => remoteId.Equals(items.remoteId) && items.status != (int)TranslationStatus.Cancelled && items.projectLanguage.Equals(epiLanguage)).ToList();
                foreach (TalbeRioJobItem item in items)
                {
                    if (item != null)
                    {
                        item.status = (int)TranslationStatus.Cancelled;
                        item.cancelDate = System.DateTime.Now;
                        store.Save(item);
                        // True once at least one item has been cancelled.
                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                log(4, "cancelTargetByRemoteId(" + remoteId + ")", e);
            }
            return ret;
        }
        public static List<TalbeRioJobItem> getPagesByPageLinkAndBaseLink(string page_link)
        {
            List<TalbeRioJobItem> ret = new List<TalbeRioJobItem>();
            try
            {
                // Parse throws on an invalid link. The catch then returns the empty list.
                ContentReference page_ref = ContentReference.Parse(page_link);
                string baseLink = page_ref.ToReferenceWithoutVersion().ToString();
                // Matches the exact link, any link starting with it plus "_" (so "12" matches
                // "12_7"), or any item with the same versionless baseLink. For "12_5" that base is
                // "12".
                ret = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(items => items.pageLink.StartsWith(page_link + "_") || items.pageLink.Equals(page_link) || items.baseLink.Equals(baseLink)).ToList();
            }
            catch (Exception e)
            {
                log(4, "getPagesByPageLink(" + page_link + ")", e);
            }
            return ret;
        }
        public static List<TalbeRioJobItem> getPagesByParentLink(string parentLink)
        {
            List<TalbeRioJobItem> ret = new List<TalbeRioJobItem>();
            try
            {
                ContentReference ref_parent = ContentReference.Parse(parentLink);
                string parent_base = ref_parent.ToReferenceWithoutVersion().ToString();
                // Compared against the parent without version, so a versioned parentLink argument
                // still finds items saved with the base form.
                ret = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(items => parent_base.Equals(items.parentLink)).ToList();
            }
            catch (Exception e)
            {
                log(3, "getPagesByParentLink(" + parentLink + ")", e);
            }
            return ret;
        }
        public static List<TalbeRioJobItem> getPagesByPageLink(string page_link)
        {
            List<TalbeRioJobItem> ret = new List<TalbeRioJobItem>();
            try
            {
                // Same prefix and exact matching as above but without the baseLink check. There is
                // no parse step, so any string is accepted.
                ret = GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(items => items.pageLink.StartsWith(page_link + "_") || items.pageLink.Equals(page_link)).ToList();
            }
            catch (Exception e)
            {
                log(4, "getPagesByPageLink(" + page_link + ")", e);
            }
            return ret;
        }
        public static void setPublished(string epi_version, string user)
        {
            try
            {
                DynamicDataStore store = GetDBMethods.getStore("TalbeRioJobItem");
                if (store != null)
                {
                    // Every item created from this EPiServer version string is marked Published,
                    // with the user and the current time.
                    List<TalbeRioJobItem> items = store.Items<TalbeRioJobItem>().Where(items => items.epiVersion.Equals(epi_version)).ToList();

                    foreach (TalbeRioJobItem item in items)
                    {
                        item.status = (int)TranslationStatus.Published;
                        item.lastModifiedBy = user;
                        item.importDate = System.DateTime.Now;
                        store.Save(item);
                        log(1, "Updated '" + item.pageName + "' status to 'Published' by '" + user + "'", "setPublished");
                    }
                }

            }
            catch (Exception e)
            {
                log(4, "setPublished(" + epi_version + "," + user +")", e);
            }
        }

        public static void addProject(TalbeRioJob project)
        {
           
            try
            {
                // The using block disposes the store once the save completes.
                using (DynamicDataStore store = GetDBMethods.getStore("TalbeRioJob"))
                {
                    // Timestamp is refreshed on every save, including updates from
                    // updateAutoPublish.
                    project.lastModifiedDate = System.DateTime.Now;
                    store.Save(project);
                }
            }
            catch (Exception e)
            {
                log(4, "Exception saving project " + project.asString(), "addProject()", e, null);
            }
        }
        public static List<PageProperty> getConfiguredPageProperties()
        {
            List<PageProperty> ret = new List<PageProperty>();
            try
            {
                // Identity Select: returns every configured property row, or an empty list after
                // an error.
                ret = GetDBMethods.getStore("GLPropertyConfig").Items<PageProperty>().Select(items => items).ToList();
            }
            catch (Exception e)
            {
                log(4, "getConfiguredPageProperties()", e);
            }
            return ret;
        }
        
        #endregion
        #region Private methods


        private static IEnumerable<TalbeRioLanguageJob> GetTranslationLangJob(TalbeRioJob job, List<TalbeRioJobItemWithData> itemsToCreate)
        {
            // Collects the distinct target locales across all items. Items in de,fr and de,es
            // yield three language jobs: de, fr and es.
            IEnumerable<string> itemLangs = itemsToCreate.SelectMany(i =>
            {
                return i.langMap.Select(l => l.localeId);
            }).Distinct();

            foreach (var itemLang in itemLangs)
            {
                // EpiProjectName has the form "[JobName] [de]". SavePageInEpiProject searches for
                // EPiServer projects by exactly this name.
                var translationProject = new TalbeRioLanguageJob()
                {
                    guid = Guid.NewGuid(),
                    EPiServerId = Guid.NewGuid(),
                    workId = job.workId,
                    EpiProjectName = $"[{job.JobName}] [{itemLang}]",
                    EpiProjectURL = "",
                    SourceLocale = job.SourceLocale,
                    TargetLocale = itemLang,
                    TalbeRioJobId = job.guid.ToString()
                };
                // Lazy iterator: fresh guids are generated on each enumeration, so enumerating
                // twice produces different language jobs.
                yield return translationProject;
            }
        }

        private static void SavePageInEpiProject(TalbeRioJob translationProject, TalbeRioJobItem iData, ContentData newPage)
        {
            var langJobs = GetDBMethods.getStore("TalbeRioLangJob").Items<TalbeRioLanguageJob>()
                .Where(j => j.TalbeRioJobId == translationProject.guid.ToString())
                .ToList();

            // First throws InvalidOperationException when the item's LanguageJobId matches none of
            // the job's language jobs, and nothing here catches it.
            var matched = langJobs.First(j => j.guid.ToString() == iData.LanguageJobId);

            var projectRepo = ServiceLocator.Current.GetInstance<ProjectRepository>();
            // The EPiServer project is found by name and created on first use, so all pages of one
            // language job share a project.
            var epiProject = projectRepo.List().FirstOrDefault(p => p.Name == matched.EpiProjectName);
            if (epiProject == null)
            {
                epiProject = new Project { Name = matched.EpiProjectName };
                projectRepo.Save(epiProject);
            }
            ProjectItem epiProjectItem = new ProjectItem(epiProject.ID, (IContent)newPage);
            // Adds the content to the project before the content itself is saved below.
            projectRepo.SaveItems(new[] { epiProjectItem });

            var cr = ServiceLocator.Current.GetInstance<IContentRepository>();
            var tr = ServiceLocator.Current.GetInstance<ITranslationProjectRepository>();
            // Records the EPiServer project ID against the language job for this job guid and
            // language.
            tr.UpdateTalbeRioLanguageJob(epiProject.ID, Guid.Parse(matched.TalbeRioJobId),  iData.projectLanguage);
            
            // With an enabled approval sequence the content is saved checked out (still a draft).
            // Otherwise it is checked in, ready for approval or publishing. NoAccess skips access
            // checks for the save.
            if (IsApprovalSequenceEnabled(newPage))
            {
                cr.Save((IContent)newPage, EPiServer.DataAccess.SaveAction.CheckOut, EPiServer.Security.AccessLevel.NoAccess);
            }
            else
            {
                cr.Save((IContent)newPage, EPiServer.DataAccess.SaveAction.CheckIn, EPiServer.Security.AccessLevel.NoAccess);
            }
        }

        

        private static bool IsApprovalSequenceEnabled(ContentData newPage)
        {
            var definitionRepo = ServiceLocator.Current.GetInstance<EPiServer.Approvals.IApprovalDefinitionRepository>();
            EPiServer.Core.IContent content = (EPiServer.Core.IContent)newPage;
            // New content has no ContentLink yet, so the approval definition is resolved from its
            // parent.
            var rootRef = EPiServer.Core.ContentReference.IsNullOrEmpty(content.ContentLink)
                ? content.ParentLink
                : content.ContentLink;
            // Blocks synchronously on the async resolve by reading Result.
            var resolved = definitionRepo.ResolveAsync(rootRef).Result;

            // Reports true only when a definition was found and it is enabled.
            return resolved.Definition != null && resolved.Definition.IsEnabled;
        }

        public static IEnumerable<string> SearchVisitorGroups(string name)
        {
            EPiServer.Personalization.VisitorGroups.IVisitorGroupRepository repository = ServiceLocator.Current.GetInstance<EPiServer.Personalization.VisitorGroups.IVisitorGroupRepository>();

            // An empty or null name returns the names of all visitor groups flagged
            // IsSecurityRole. Otherwise the names must also contain the text, using case-sensitive
            // string.Contains.
            if (string.IsNullOrEmpty(name))
            {
                return repository.List().AsQueryable().Where(x => x.IsSecurityRole == true).Select(visitorGroup => visitorGroup.Name);
            }

            //Or search by query
            return repository.List().AsQueryable().Where(x => x.IsSecurityRole == true && x.Name.Contains(name)).Select(visitorGroup => visitorGroup.Name);
        }

        #endregion
    }
}
