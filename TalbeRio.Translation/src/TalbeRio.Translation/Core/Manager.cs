/*
 * Reads and writes translation-job data for an Episerver site: it parses locale settings from
 * translation projects, walks the content tree, loads content versions and records job items,
 * language jobs and target languages in Dynamic Data Store stores. addProjectLanguagesAndItems is
 * the main write path; it ends or replaces earlier job items for a page, saves each language job
 * once, adds a waiting job item per checked language through addPageLanguageStatus and records
 * each distinct target language through addProjectTargetLanguage. Content lookups go through the
 * service locator, and optional commerce features go through an ICommerceAdapter that may not be
 * registered. Most methods catch exceptions, log them through Manager.log and return null, an
 * empty list or a partial result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Web;
using EPiServer;
using EPiServer.Core;
using System.Security.Claims;
using EPiServer.DataAbstraction;
using EPiServer.DataAbstraction.RuntimeModel;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using EPiServer.Data.Dynamic;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.ui;
using Microsoft.Extensions.DependencyInjection;
using EPiServer.ServiceLocation;

namespace TalbeRio.Translation.Core
{
    public partial class Manager
    {
        /// <summary>
        /// Log levels rise in severity from 1 (debug) to 5 (fatal); the methods below pass these to
        /// Manager.log.
        /// </summary>
        public const int LEVEL_DEBUG = 1;
        public const int LEVEL_INFO = 2;
        public const int LEVEL_WARN = 3;
        public const int LEVEL_ERROR = 4;
        public const int LEVEL_FATAL = 5;

        /// <summary>
        /// Returns the locale code before the first colon of SourceLocale, for example "en:English"
        /// gives "en"; a null project or Locale gives null.
        /// </summary>
        public static string getLocaleSource(TranslationProject project)
        {
            if (null == project)
                return null;
            if (project.Locale == null)
                return null;
            // A null, empty or whitespace SourceLocale is returned unchanged instead of being
            // split.
            if (!string.IsNullOrWhiteSpace(project.Locale.SourceLocale))
                return project.Locale.SourceLocale.Split(':')[0];
            return project.Locale.SourceLocale;
        }

        /// <summary>
        /// Turns a comma-separated TargetLocales list into the same list with each entry cut at its
        /// first colon, for example "de:German,fr" gives "de,fr".
        /// </summary>
        public static string getLocaleTargets(TranslationProject project)
        {
            if (null == project)
                return null;
            if (project.Locale == null)
                return null;
            // A null or blank value is returned as it is, so callers can get null, an empty string
            // or whitespace back.
            if (string.IsNullOrWhiteSpace(project.Locale.TargetLocales))
                return project.Locale.TargetLocales;
            string[] langs = project.Locale.TargetLocales.Split(',');
            List<string> langsList = new List<string>();
            foreach (string l in langs)
            {
                // IndexOf must be greater than zero, so an entry that starts with a colon, such as
                // ":x", is kept whole.
                langsList.Add(l.IndexOf(":") > 0 ? l.Split(':')[0] : l);
            }
            return string.Join(",", langsList);
        }

        /// <summary>
        /// ProjectTicket holds JSON for a GLProject; only its Ticket value is returned.
        /// </summary>
        public static string getLocaleProjectTicket(TranslationProject project)
        {
            if (null == project)
                return null;
            if (project.Locale == null)
                return null;
            if (string.IsNullOrWhiteSpace(project.Locale.ProjectTicket))
                return project.Locale.ProjectTicket;

            GLProject glp = (GLProject)JsonConvert.DeserializeObject(project.Locale.ProjectTicket, typeof(GLProject));
            return glp.Ticket;
        }

        /// <summary>
        /// Compares with the current culture, ignoring case; a null item throws, while null entries
        /// in the list just fail to match.
        /// </summary>
        public static bool containsIgnoreCase(List<string> list, string item)
        {
            foreach(string l in list)
            {
                if (item.Equals(l, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a path of content names from the root down to the given content by walking
        /// ParentLink upward, putting Path.PathSeparator before each name.
        /// </summary>
        public static string getPagePath(ContentReference reference)
        {
            IContentRepository contentLoader = ServiceLocator.Current.GetInstance<IContentRepository>();
            IContent content = contentLoader.Get<IContent>(reference);

            // For content B under A under root R the result is sep+R+sep+A+sep+B, with the name of
            // the starting content last.
            String path = Path.PathSeparator + content.Name;
            try
            {
                // The walk stops when ParentLink is null or prints as an empty string; any load
                // failure is logged as a warning and the path built so far is returned.
                while (content.ParentLink != null && content.ParentLink.ToString().Length > 0)
                {
                    content = contentLoader.Get<IContent>(content.ParentLink);
                    path = Path.PathSeparator + content.Name + path;
                }
            }
            catch (Exception e)
            {
                Manager.log(LEVEL_WARN, "Exception while getting page path", "getPagePath()", e);
            }
            return path;
        }

        /// <summary>
        /// Saves a PageProperty record in the GLPropertyConfig store for each string-typed property
        /// of every content type, keeping any record that already exists for the same content type
        /// and property.
        /// </summary>
        public static void collectPageProperties()
        {
            Manager.log(LEVEL_INFO, "Collecting page properties", "collectPageProperties()");
            try
            {            
                IContentTypeRepository typeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();
                ContentTypeModelRepository typeModelRepository = ServiceLocator.Current.GetInstance<ContentTypeModelRepository>();
                DynamicDataStore store = GetDBMethods.getStore("GLPropertyConfig");
                foreach (ContentType typeModel in typeRepository.List())
                {
                    if (typeModel != null && typeModel.PropertyDefinitions.Count > 0)
                    {
                        foreach (PropertyDefinition pd in typeModel.PropertyDefinitions)
                        {
                            try
                            {
                                // Only types whose name contains "String" or "string" are
                                // considered; the check is on the type name text, not on the CLR
                                // type.
                                if (pd.Type.Name.IndexOf("String") >= 0 || pd.Type.Name.IndexOf("string") >= 0)
                                {
                                    String strlength = null;
                                    PropertyDefinitionModel pm = typeModelRepository.GetPropertyModel(typeModel.ID, pd);
                                    try
                                    {
                                        // The maximum length comes from StringLengthAttribute
                                        // first and from MaxLengthAttribute only when the first
                                        // gives null; if reading either throws, the property is
                                        // skipped.
                                        strlength = pm.Attributes.GetSingleAttribute<StringLengthAttribute>()?.MaximumLength.ToString();

                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                    if (strlength == null)
                                    {
                                        try
                                        {
                                            strlength = pm.Attributes.GetSingleAttribute<MaxLengthAttribute>()?.Length.ToString();

                                        }
                                        catch (Exception)
                                        {
                                            continue;
                                        }
                                    }
                                    // A property is stored when it has a length limit or is not
                                    // language-specific; a language-specific string with no length
                                    // attribute is skipped.
                                    if (strlength != null || !pd.LanguageSpecific)
                                    {
                                        PageProperty pp = new PageProperty();
                                        // An existing record is reused so earlier settings such as
                                        // translatable stay as they are; only stringLength is
                                        // refreshed before saving.
                                        PageProperty pModel = store.Items<PageProperty>().Where(items => items.contentTypeId == typeModel.ID && items.propertyId == pd.ID).FirstOrDefault();
                                        if (pModel != null)
                                        {
                                            pp = pModel;
                                        }
                                        else
                                        {
                                            // New records start as translatable, with a display
                                            // name from TranslateDisplayName.
                                            pp.localized = pd.LanguageSpecific;
                                            pp.contentTypeId = typeModel.ID;
                                            pp.propertyId = pd.ID;
                                            pp.name = pd.Name;
                                            pp.type = pd.Type.Name;
                                            pp.translatable = true;
                                            pp.displayName = pd.TranslateDisplayName();
                                        }
                                        pp.stringLength = strlength;
                                        store.Save(pp);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure on one property is logged at debug level and the loop
                                // goes on with the next property.
                                Manager.log(LEVEL_DEBUG, "Exception checking property " + pd.Name, "collectPageProperties()", e);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Manager.log(LEVEL_DEBUG, "Exception collecting page properties", "collectPageProperties()", e);
            }
        }

        /// <summary>
        /// Loads content in a language, choosing the version by refStatus: "published" loads the
        /// published version, and any other value loads the first version that List returns, or the
        /// reference as given when none is listed.
        /// </summary>
        public static IContent getContentVersion(ContentReference contentReference, string language, string refStatus) {
            IContent versionOfContent = null;
            try
            {
                // Versions are looked up on the reference without its work ID, so any version
                // number on the input is ignored when searching.
                ContentReference contentWithoutVersion = contentReference.ToReferenceWithoutVersion();
                if ("published".Equals(refStatus))
                {
                    ContentVersion pcv = ServiceLocator.Current.GetInstance<IContentVersionRepository>().LoadPublished(contentWithoutVersion, language);
                    if (pcv != null)
                    {
                        // If no published version exists in this language, versionOfContent stays
                        // null and the fallback step below runs.
                        versionOfContent = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(pcv.ContentLink, new LanguageSelector(language));
                    }
                }
                else if ("latest".Equals(refStatus))
                {
                    ContentVersion fcv = null;
                    // Only the first item of the listing is used; the loop breaks after one
                    // element.
                    foreach (ContentVersion c in ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(contentWithoutVersion, language))
                    {
                        fcv = c;
                        break;
                    }
                    if(null == fcv)
                    {
                        versionOfContent = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(contentReference, new LanguageSelector(language));
                    }
                    else
                    {
                        versionOfContent = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(fcv.ContentLink, new LanguageSelector(language));
                    }
                }
                else
                {
                    // Because "published" is handled above, this branch behaves like "latest":
                    // first listed version, else the reference as given.
                    ContentVersion cv = "published".Equals(refStatus) ? ServiceLocator.Current.GetInstance<IContentVersionRepository>().LoadPublished(contentWithoutVersion, language) : null;
                    if (cv == null)
                    {
                        foreach (ContentVersion c in ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(contentWithoutVersion, language))
                        {
                            cv = c;
                            break;
                        }
                    }
                    if (cv == null)
                    {
                        versionOfContent = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(contentReference, new LanguageSelector(language));
                    }
                    else
                    {
                        versionOfContent = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(cv.ContentLink, new LanguageSelector(language));
                    }
                }
                // When nothing was found, the language's configured fallback is tried; only the
                // first entry of LanguageBranchFallback is used, through a recursive call with the
                // same refStatus.
                if (null == versionOfContent)
                {
                    IEnumerable<ContentLanguageSetting> ccLang = ContentLanguageSettingsHandler.Instance.Get(contentReference);
                    if (null != ccLang && ccLang.Count() > 0)
                    {
                        foreach ( ContentLanguageSetting l in ccLang)
                        {
                            if(l.LanguageBranch.Equals(language) && null != l.LanguageBranchFallback && l.LanguageBranchFallback.Length > 0)
                            {
                                return getContentVersion(contentReference, l.LanguageBranchFallback[0], refStatus);
                            }
                        }
                    }
                }
            }
            catch (Exception e0)
            {
                // Any failure, including content missing in the language, is logged at debug level
                // and whatever was loaded so far (usually null) is returned.
                Manager.log(LEVEL_DEBUG, "Content " + contentReference +" not found in language " + language, "getContentVersion()", e0);
            }
            return versionOfContent;
        }
      
        /// <summary>
        /// Records the chosen pages and languages of a job: ends earlier job items for the same
        /// page and language, saves each language job, creates new job items waiting to be sent,
        /// and records each distinct target language.
        /// </summary>
        public static void addProjectLanguagesAndItems(TalbeRioJob project, List<TalbeRioJobItemWithData> projectItems, List<TalbeRioJobItemWithData> existingItems, TranslationProjectSerialized tp)
        {
            try
            {
                // GetTranslationLangJob must yield a language job for every checked locale,
                // because First below throws when one is missing; that exception is caught per
                // item, so the item's remaining languages are skipped and logged.
                List<TalbeRioLanguageJob> langJobs = GetTranslationLangJob(project, projectItems).ToList();
                List<string> savedLangJobs = new List<string>();

                DynamicDataStore committedLangJobStore = GetDBMethods.getStore("TalbeRioLangJob");
                DynamicDataStore jobItemStore = GetDBMethods.getStore("TalbeRioJobItem");
                // Targets are collected here and written after the loop, so each language is added
                // to the project once per call however many pages use it.
                HashSet<string> distinctTargets = new HashSet<string>();
                foreach (TalbeRioJobItemWithData pItemM in projectItems)
                {
                    try
                    {
                        // An existing item matches on pageLink; Find returns the first match, or
                        // null when the page is new to the job.
                        TalbeRioJobItemWithData matchingExistingItem = existingItems.Find(p => p.pageLink.Equals(pItemM.pageLink));
                        foreach (TranslationLanguageMap langMap in pItemM.langMap)
                        {
                            // Unavailable languages and languages not checked (isChecked == 0) are
                            // ignored.
                            if (langMap.isUnavailable || langMap.isChecked == 0)
                            {
                                continue;
                            }
                            if (null != matchingExistingItem)
                            {
                                // Each earlier job item for this page and locale is closed before
                                // a new one is added.
                                foreach (TranslationLanguageMap tlm in matchingExistingItem.langMap.FindAll(p => p.localeId.Equals(langMap.localeId)).ToList())
                                {
                                    TalbeRioJobItem glji = jobItemStore.Items<TalbeRioJobItem>().Where(items => items.guid.Equals(tlm.Id)).ToList().FirstOrDefault();
                                    if (null != glji)
                                    {
                                        // An item with a remoteId longer than two characters is
                                        // marked Skipped; others are marked Cancelled with the
                                        // current time as cancelDate.
                                        if (null != glji.remoteId && glji.remoteId.Length > 2)
                                        {
                                            glji.status = (int)TranslationStatus.Skipped;
                                            jobItemStore.Save(glji);
                                        }
                                        else
                                        {
                                            glji.status = (int)TranslationStatus.Cancelled;
                                            glji.cancelDate = DateTime.Now;
                                            jobItemStore.Save(glji);
                                        }
                                    }
                                }
                            }
                            TalbeRioLanguageJob committedLangJob = langJobs.First(l => l.TargetLocale.Equals(langMap.localeId));
                            // savedLangJobs makes each language job get its lastModifiedDate set
                            // and be saved only once per call, even when many pages share the
                            // locale.
                            if (!savedLangJobs.Contains(langMap.localeId))
                            {
                                committedLangJob.lastModifiedDate = DateTime.Now;
                                committedLangJobStore.Save(committedLangJob);
                                savedLangJobs.Add(langMap.localeId);
                            }
                            // PostTranslationAction is parsed from the serialized project's name,
                            // so a name that isn't an enum member throws and the item is logged;
                            // without tp the value 0 is used.
                            addPageLanguageStatus(committedLangJob, pItemM, langMap.localeId, TranslationStatus.WaitingToSend, tp != null ? (PostTranslationAction)Enum.Parse(typeof(PostTranslationAction), tp.PostTranslationAction) : 0, project.JobName);
                            distinctTargets.Add(langMap.localeId);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one page is logged and the next page is still processed.
                        Manager.log(LEVEL_ERROR, "Exception saving item " + pItemM.asString(), "addProjectLanguagesAndItems(" + project.asString() + ")", e);
                    }
                }
                foreach (string targetLanguage in distinctTargets)
                {
                    addProjectTargetLanguage(project.guid, targetLanguage);
                }                
            }
            catch (Exception e0)
            {
                Manager.log(LEVEL_ERROR, "Exception saving project items", "addProjectLanguagesAndItems(" + project.asString() + ")", e0);
            }
        }

        /// <summary>
        /// Adds a ProjectLanguage row for the project and language only when none exists, so
        /// repeated calls do not create duplicates.
        /// </summary>
        private static void addProjectTargetLanguage(Guid projectId, string language)
        {
            try
            {
                using (DynamicDataStore committedLangJobStore = GetDBMethods.getStore("GLProjectLanguage"))
                {
                    List<ProjectLanguage> langs = committedLangJobStore.Items<ProjectLanguage>().Where(items => items.projectId.Equals(projectId) && items.targetLanguage.Equals(language)).ToList();
                    if (null == langs || langs.Count <= 0)
                    {
                        ProjectLanguage pl = new ProjectLanguage() { Id = Guid.NewGuid(), projectId = projectId, targetLanguage = language };
                        committedLangJobStore.Save(pl);
                    }
                } 
            }
            catch (Exception e)
            {
                Manager.log(Manager.LEVEL_ERROR, "Exception adding target language " + language + " for project " + projectId.ToString(), "addProjectTargetLanguage(" + projectId.ToString() + "," + language +")", e);
            }
        }

        /// <summary>
        /// Saves one new TalbeRioJobItem with new identity and guid values, copying page data from
        /// the item and linking it to the language job by its guid and workId.
        /// </summary>
        private static void addPageLanguageStatus(TalbeRioLanguageJob langJob, TalbeRioJobItemWithData item, string language, TranslationStatus newStatus, PostTranslationAction postAction, String subname)
        {
            try
            {
                using (DynamicDataStore committedTranslationsStore = GetDBMethods.getStore("TalbeRioJobItem"))
                {
                    // baseLink is stored next to pageLink in the shortened form that getBaseLink
                    // produces.
                    string baseLink = getBaseLink(item.pageLink);
                    TalbeRioJobItem cT = new TalbeRioJobItem() { EPiServerId = (EPiServer.Data.Identity)Guid.NewGuid(), guid = Guid.NewGuid(), LanguageJobId = langJob.guid.ToString(), projectLanguage = language, status = (int)newStatus, pageLink = item.pageLink, baseLink = baseLink, parentLink = item.parentLink, pageType = item.pageType, workId = langJob.workId, pageName = item.pageName, subname = subname };
                    committedTranslationsStore.Save(cT);
                }
            }
            catch (Exception e)
            {
                Manager.log(Manager.LEVEL_ERROR, "Exception adding language status. Item:" + item.pageName + "," + item.pageLink + "; language:" + language, "addPageLanguageStatus(" + item.Id.ToString() + "," + language + "," + newStatus.ToString() + ")", e);
            }
        }

        /// <summary>
        /// Keeps the part of pageLink before the first underscore and appends "__CatalogContent"
        /// when the last segment is CatalogContent.
        /// </summary>
        public static string getBaseLink(string pageLink)
        {
            if (null == pageLink)
                return pageLink;
            // Examples: "123_45" gives "123"; "123__CatalogContent" splits into "123", "" and
            // "CatalogContent" and gives "123__CatalogContent"; "123_45_CatalogContent" also gives
            // "123__CatalogContent".
            string[] pageLinkSplit = pageLink.Split('_');
            string tmp = pageLinkSplit[0];
            if (pageLinkSplit[pageLinkSplit.Length - 1].Equals("CatalogContent"))
                tmp += "__CatalogContent";
            return tmp;
        }

        /// <summary>
        /// Returns every job in the TalbeRioJob store, or an empty list after logging if loading
        /// fails.
        /// </summary>
        public static List<TalbeRioJob> GetProjects()
        {
            try
            {
                return GetDBMethods.getStore("TalbeRioJob").LoadAll<TalbeRioJob>().ToList();
            }
            catch (Exception e0)
            {
                Manager.log(LEVEL_ERROR, "GetProjects()", e0);
            }
            return new List<TalbeRioJob>();
        }

        /// <summary>
        /// Loads a TranslationProject by id text: an id with an underscore is parsed as a full
        /// content reference, and other ids are read as a number and resolved to the most recently
        /// saved version.
        /// </summary>
        public static TranslationProject GetTranslationProject(string id)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            ContentReference cr = null;
            TranslationProject tp = null;

            // Select maps each segment to a bool but Count counts all segments, so this is true
            // whenever the id contains an underscore.
            if (id.Split('_').Select(x => !String.IsNullOrEmpty(x)).ToList().Count > 1)
            {
                cr = new ContentReference(id);
                tp = contentRepository.Get<TranslationProject>(cr);
            }
            else
            {
                int idInt = 0;
                // A value that doesn't parse leaves idInt at 0, so content ID 0 is used.
                Int32.TryParse(id, out idInt);
                cr = new ContentReference(idInt);

                string latestVersionOfPage = null;
                IContentVersionRepository repository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
                DateTime latest = DateTime.MinValue;
                // Picks the version with the latest Saved time; with equal times the first one
                // listed is kept, since only a strictly later time replaces it.
                foreach (ContentVersion cv in repository.List(cr))
                {
                    if (cv != null)
                    {
                        if (latestVersionOfPage == null || latest < cv.Saved)
                        {
                            latestVersionOfPage = cv.ContentLink.ToString();
                            latest = cv.Saved;
                        }
                    }
                }
                if (null != latestVersionOfPage)
                {
                    ContentReference latestVersion = ContentReference.Parse(latestVersionOfPage);
                    tp = contentRepository.Get<TranslationProject>(latestVersion);
                }
                else
                {
                    tp = contentRepository.Get<TranslationProject>(cr);
                }
            }
            return tp;
        }

        /// <summary>
        /// Returns the job with the given guid after setting defaults: a due date before the year
        /// threshold becomes the default DateTime, and a ticket or job name shorter than two
        /// characters becomes an empty string.
        /// </summary>
        public static TalbeRioJob GetTranslationProject2(Guid projectId)
        {
            try
            {
                TalbeRioJob ret = GetDBMethods.getStore("TalbeRioJob").Items<TalbeRioJob>().Where(items => projectId.Equals(items.guid)).ToList().FirstOrDefault();
                if(ret.DueDate.Year < 2015)
                    ret.DueDate = new DateTime();
                if (null == ret.ProjectTicket || ret.ProjectTicket.Length < 2)
                    ret.ProjectTicket = "";
                if (null == ret.JobName || ret.JobName.Length < 2)
                    ret.JobName = "";
                return ret;
            }
            catch (Exception e1)
            {
                Manager.log(LEVEL_ERROR, "GetTranslationProject(" + projectId.ToString() + ")", e1);
            }
            return null;
        }

        /// <summary>
        /// Reports commerce as installed only when an ICommerceAdapter is registered and its
        /// IsInstalled returns the string "1"; any other value, a null or an exception gives false.
        /// </summary>
        public static bool isCommerceInstalled()
        {
            try {
                bool installed = true;
                ServiceLocator.Current.TryGetExistingInstance<ICommerceAdapter>(out ICommerceAdapter ca);
                if (null == ca)
                {
                    installed = false;
                }
                else
                {
                    try
                    {
                        object ret = ca.IsInstalled();
                        if (null == ret || ret as string != "1")
                        {
                            installed = false;
                        }
                    }
                    catch (Exception e)
                    {
                        Manager.log(Manager.LEVEL_DEBUG, "Commerce not available. " + e.Message, "isCommerceInstalled");
                        installed = false;
                    }
                }
                return installed;
            }
            catch (Exception e1)
            {
                Manager.log(Manager.LEVEL_DEBUG, "No commerce", e1);
                return false;
            }
        }

        /// <summary>
        /// Returns null when no commerce adapter is registered; if the adapter call throws, the
        /// empty list made before the call is returned instead.
        /// </summary>
        public static List<TranslatableProperty> getCommerceProperties(string pageLink, string pageType, string sourceLanguage)
        {
            ServiceLocator.Current.TryGetExistingInstance<ICommerceAdapter>(out ICommerceAdapter ca);
            if (null == ca)
            {
                return null;
            }
            List<TranslatableProperty> ret = new List<TranslatableProperty>();
            try
            {
                // The as-cast gives null when the adapter returns something other than a List of
                // TranslatableProperty.
                ret = ca.GetProperties(pageLink, pageType, sourceLanguage) as List<TranslatableProperty>;
            }
            catch (Exception e4)
            {
                Manager.log(Manager.LEVEL_DEBUG, "getCommerceProperties()", e4);
            }
            return ret;
        }

        /// <summary>
        /// Asks the adapter for child references as strings between currentLevel and maxLevel;
        /// gives null without an adapter and an empty list when the call throws.
        /// </summary>
        public static List<string> getCommerceChilds(ContentReference contentLink, int currentLevel, int maxLevel)
        {
            ServiceLocator.Current.TryGetExistingInstance<ICommerceAdapter>(out ICommerceAdapter ca);
            if (null == ca)
            {
                return null;
            }
            List<string> ret = new List<string>();
            try
            {
                ret = ca.GetChilds(contentLink.ToString(), currentLevel, maxLevel);
            }
            catch (Exception e)
            {
                Manager.log(Manager.LEVEL_DEBUG, "getCommerceProperties()", e);
            }
            return ret;
        }

        /// <summary>
        /// Unlike the two methods above, returns an empty list rather than null when no adapter is
        /// registered.
        /// </summary>
        public static List<string> getVariations(ContentReference contentLink)
        {
            ServiceLocator.Current.TryGetExistingInstance<ICommerceAdapter>(out ICommerceAdapter ca);
            if (null == ca)
            {
                return new List<string>();
            }
            List<string> ret = new List<string>();
            try
            {
                ret = ca.GetVariations(contentLink.ToString());
            }
            catch (Exception e)
            {
                Manager.log(Manager.LEVEL_DEBUG, "getVariations()", e);
            }
            return ret;
        }

        /// <summary>
        /// Adds the IDs of each child and of its parent to gridPages2, going deeper while
        /// currentLevel is below dashboardLevel.
        /// </summary>
        private static void getSubPagesWithLanguage(ContentReference parent, int dashboardLevel, int currentLevel, LanguageSelector language)
        {
            IEnumerable<IContent> children = ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<IContent>(parent, language);
            foreach (IContent c in children)
            {
                gridPages2.Add(c.ContentLink.ToReferenceWithoutVersion().ID.ToString());
                gridPages2.Add(c.ParentLink.ToReferenceWithoutVersion().ID.ToString());
            }
            // With currentLevel 1 and dashboardLevel 2, children and grandchildren are added and
            // the recursion stops at the next level.
            if (currentLevel < dashboardLevel)
            {
                foreach (IContent c in children)
                {
                    getSubPagesWithLanguage(c.ContentLink.ToReferenceWithoutVersion(), dashboardLevel, currentLevel + 1, language);
                }
            }
        }

        /// <summary>
        /// Same as getSubPagesWithLanguage but with no depth limit, so the whole subtree under
        /// parent is added.
        /// </summary>
        private static void getAllSubPagesWithLanguage(ContentReference parent, LanguageSelector language)
        {
            IEnumerable<IContent> children = ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<IContent>(parent, language);
            foreach (IContent c in children)
            {
                gridPages2.Add(c.ContentLink.ToReferenceWithoutVersion().ID.ToString());
                gridPages2.Add(c.ParentLink.ToReferenceWithoutVersion().ID.ToString());
                // Catalog content also gets an ID with "__CatalogContent" added, the same form
                // that getBaseLink produces for catalog links.
                if (c.ContentLink.ToString().IndexOf("CatalogContent") > 0)
                {
                    gridPages2.Add(c.ContentLink.ToReferenceWithoutVersion().ID.ToString() + "__CatalogContent");
                }
            }
            foreach (IContent c in children)
            {
                getAllSubPagesWithLanguage(c.ContentLink.ToReferenceWithoutVersion(), language);
            }
        }
    }
}
