/*
 * Collects, for a translation project, the pages, blocks, media and catalog entries it references.
 * For each item and target language it decides whether the item is offered and checked, and it
 * turns the chosen items into translation jobs. A static dictionary keyed by the version-less
 * project reference holds one SubmissionData per project. Its Status is 0 when constructed or
 * failed, 1 while the tree builds and 2 when ready. ConstructSubmissionBase must create the entry
 * before BuildContentTree or CheckContentTree runs. The walk runs BuildPage or BuildCommerceTree,
 * then ProcessProps, then ProcessProp or ProcessContentArea, then ProcessRef, which recurses into
 * ProcessProps; every item found passes through createItem and AddContent.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.DataAbstraction;
using EPiServer.Scheduler;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.Core.DataModels;
using TalbeRio.Translation.PropertyHandlers;
using TalbeRio.Translation.WebAPI.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using EPiServer.ServiceLocation;
using EPiServer.Data;
using EPiServer.Security;

namespace TalbeRio.Translation.Repositories
{
    /// <summary>
    /// Instances keep only services, timing counters and a settings snapshot. All submission state
    /// lives in the static submissions dictionary, so a submission constructed through one instance
    /// is visible to every other instance.
    /// </summary>
    public class TranslationProjectRepository : ITranslationProjectRepository
    {
        private readonly IContentLoader _contentLoader;
        private readonly IContentRepository _contentRepository;
        private readonly IPropertyHanderRepository propertyHandlerRepository;

        /// <summary>
        /// Snapshot of the stored settings, taken once in the constructor. GetSetting reads only
        /// this copy, so values changed later are not seen by it. The other methods read settings
        /// fresh through Manager.getGLSettingValue.
        /// </summary>
        private List<GLSetting> _settings;
        private readonly ILanguageRepository _languageRepository;

        /// <summary>
        /// Milliseconds spent in AddContent (new items only) and in createItem, summed over every
        /// call on this instance and reported when BuildContentTree finishes. They are never reset,
        /// so a second build on the same instance reports running totals.
        /// </summary>
        private long msAddContent;
        private long msCreateItem;

        /// <summary>
        /// Times BuildContentTree. It is an instance field that is started and stopped per build
        /// without a reset, so its elapsed value also accumulates across builds.
        /// </summary>
        private Stopwatch stopWatchCV = new Stopwatch();

        /// <summary>
        /// Tells BuildPage how to register a page. STANDALONE_PAGE adds it to data.Pages and
        /// SelectedCount, and REF_PAGE adds it to data.ReferencedPages and ReferencedCount.
        /// SUB_PAGE adds it to no list, because GetSubPagesWithLanguage has already attached the
        /// node under its parent.
        /// </summary>
        public enum RefType
        {
            STANDALONE_PAGE,
            SUB_PAGE,
            REF_PAGE
        }

        /// <summary>
        /// One SubmissionData per project, keyed by the version-less reference string, so "123_45"
        /// and "123" share the entry "123". The dictionary is created lazily by
        /// ConstructSubmissionBase, UpdateSubmissionBase or CreateJob; CheckContentTree and
        /// BuildContentTree expect the entry to exist already. Entries are removed when
        /// createSubmission creates jobs or when UpdateSubmissionBase replaces them.
        /// </summary>
        private static Dictionary<string, SubmissionData> submissions;

        /// <summary>
        /// Stores the services and reads the settings snapshot, so each new instance sees the
        /// settings as stored at the moment it is created.
        /// </summary>
        public TranslationProjectRepository(
            IContentLoader contentLoader, 
            ILanguageRepository languageRepository, 
            IContentRepository contentRepository,
            IPropertyHanderRepository propertyHandlerRepository)
        {
            this._languageRepository = languageRepository;
            _contentLoader = contentLoader;
            _contentRepository = contentRepository;
            this.propertyHandlerRepository = propertyHandlerRepository;

            _settings = Manager.getGLSettings();
        }

        /// <summary>
        /// Get configuration paramater with specified name
        /// </summary>
        /// <typeparam name="T">>The type of return value to be converted to</typeparam>
        /// <param name="memberName">Configuration member name</param>
        /// <param name="defaultValue">Value if returned value is null</param>
        /// <returns></returns>
        private T GetSetting<T>(
            string memberName,
            dynamic defaultValue = null)
        {
            // Looks the setting up by exact, case-sensitive name; a missing setting leaves result
            // null.
            var result = _settings.FirstOrDefault(x => x.name.Equals(memberName))?.value;

            // Boolean settings are stored as flags. A missing entry reads as true and a trimmed
            // "1" as true; anything else, including the text "true", reads as false.
            if (typeof(T).Equals(typeof(bool)))
            {
                if (result == null)
                    result = "true";
                else
                    result = result.Trim() == "1" ? "true" : "false";
            }

            // A missing value with a default, or a value equal to the type's default text, yields
            // the default instead. For an int setting a stored "0" counts as unset: with
            // defaultValue 5, both a missing entry and "0" return 5. For bool the comparison text
            // is "False", which the lowercase flag produced above never equals, so bools always
            // take the converted flag.
            if (result == null && defaultValue != null ||
                 result != null && result.Equals(default(T).ToString()))
                return (T)Convert.ChangeType(defaultValue, typeof(T));

            // Convert.ChangeType throws when the text cannot be parsed as T, for example "abc" for
            // int.
            return (T)Convert.ChangeType(result, typeof(T));
        }

        /// <summary>
        /// Builds the project JSON for the wizard. It decides whether the content tree should load,
        /// choosing the setting by whether all references are CMS pages and blocks, and it lists
        /// the target and source locales with display names.
        /// </summary>
        public TranslationProjectJson GetTranslationProjectInfo(string id)
        {
            var contentLink = new ContentReference(id);
            TranslationProject prj = Manager.GetTranslationProject(id);

            List<ContentReference> itemDatas = new List<ContentReference>();

            if (prj.ReferenceList != null)
            {
                // add assets from project.ReferenceList
                itemDatas.AddRange(prj.ReferenceList.Items.Select(x => x.ContentLink));
            }
            // The custom references are a JSON array of CustomProjectReference. The text is parsed
            // only when it contains "name" in any letter case, so an empty value or "[]" is
            // skipped without parsing.
            if (!string.IsNullOrWhiteSpace(prj.CustomReferences) && prj.CustomReferences.ToLower().Contains("name"))
            {
                // add assets from CustomReferences
                try
                {
                    ((List<CustomProjectReference>)JsonConvert.DeserializeObject(prj.CustomReferences, typeof(List<CustomProjectReference>))).ForEach(r =>
                    {
                        itemDatas.Add(ContentReference.Parse(r.ContentReference));
                    });
                }
                catch (Exception)
                {
                    // A malformed custom reference list is logged and skipped. Entries parsed
                    // before the failure, and references already taken from ReferenceList, still
                    // count.
                    Manager.log(3, $"Failed to read custom references from {prj.CustomReferences}. Skipping", $"{nameof(GetTranslationProjectInfo)}({id})");
                }
            }

            // Stays true for an empty list. It ignores references whose source-locale version is
            // missing or whose type carries PreventTranslationAttribute. A single other
            // translatable item, such as media or a catalog entry, makes it false.
            bool isCmsContentOnly = true;
            foreach (ContentReference itemReference in itemDatas)
            {

                IContent contentVersion = Manager.getContentVersion(itemReference, Manager.getLocaleSource(prj), "any");
                if (contentVersion != null && !this.propertyHandlerRepository.IsAttributeExist(contentVersion.GetOriginalType(), typeof(PreventTranslationAttribute)))
                {
                    if (!(contentVersion is PageData) && !(contentVersion is BlockData))
                    {
                        isCmsContentOnly = false;
                    }
                }
            }

            TranslationProjectJson res = prj.ToProjectJson();

            if (isCmsContentOnly)
            {
                // Each of the two settings disables the tree when it is "true" in any letter case
                // or "1"; an empty or other value leaves LoadTree true. Example: "True" gives
                // false, "yes" gives true.
                string disableWizardTree = Manager.getGLSettingValue(Common.Constants.GLSETTING_DISABLE_WIZARD_TREE);

                res.LoadTree = string.IsNullOrWhiteSpace(disableWizardTree) ||
                    !(disableWizardTree.Equals("true", StringComparison.CurrentCultureIgnoreCase) || disableWizardTree.Equals("1"));
            }
            else
            {
                // When any translatable reference is neither a page nor a block,
                // GLSETTING_DISABLE_WIZARD_TREE_COM is read instead, with the same rules.
                string disableWizardTree = Manager.getGLSettingValue(Common.Constants.GLSETTING_DISABLE_WIZARD_TREE_COM);

                res.LoadTree = string.IsNullOrWhiteSpace(disableWizardTree) ||
                    !(disableWizardTree.Equals("true", StringComparison.CurrentCultureIgnoreCase) || disableWizardTree.Equals("1"));
            }


            // prepare all target locales, 
            // take from prj.Locale.Locale and prj.locale.CustomAttributes
            IEnumerable<ProjectLanguageDetail> defaultLocales = _languageRepository.GetAllLanguages();
            // Targets come from the project's comma-separated locale list. Entries are used as
            // split, without trimming, so "de, fr" yields "de" and " fr", and " fr" matches no
            // language below.
            List<string> targetLocales = new List<string>();
            if (!string.IsNullOrEmpty(Manager.getLocaleTargets(prj)))
            {
                var targets = Manager.getLocaleTargets(prj).Split(',');
                if (targets.Any()) targetLocales.AddRange(targets);
                else targetLocales.Add(Manager.getLocaleTargets(prj));
            }

            // Only languages known to the language repository, present in the target list and
            // different from the source appear, so Enabled is always true here. Unknown codes in
            // the target list are dropped silently.
            res.TargetLocales = defaultLocales
                .Where(l => targetLocales.Contains(l.Locale) && l.Locale != Manager.getLocaleSource(prj))
                .Select(l => new ProjectLocaleJson { Code = l.Locale, Field = "TargetLocales", Name = l.Name, Enabled = targetLocales.Contains(l.Locale) })
                .ToArray();
            // If the source locale is not among the known languages, its code doubles as its
            // display name.
            var sl = defaultLocales.FirstOrDefault(x => x.Locale == Manager.getLocaleSource(prj));
            res.SourceLocale = new ProjectLocaleJson
            {
                Name = sl != null ? sl.Name : Manager.getLocaleSource(prj),
                Code = Manager.getLocaleSource(prj),
                Field = "SourceLocale"
            };

            return res;
        }

        /// <summary>
        /// Adds the children of parent, read in locale, as nodes under parentJson and walks each
        /// one. The child's references go through ProcessProps and its own children through
        /// BuildPage, so this method and BuildPage together recurse over the whole subtree.
        /// </summary>
        private void GetSubPagesWithLanguage(
            TalbeRioJobItemWithData parentItem,
            ContentReference parent,
            ref ContentTreeJson parentJson,
            ref SubmissionData data,
            int maxRefDepth,
            string locale,
            string refStatus,
            IContent refContent = null)
        {
            // Children are listed with a LanguageSelector for locale, then each one is reloaded
            // through Manager.getContentVersion with status "any".
            var items = _contentLoader.GetChildren<IContent>(parent, new LanguageSelector(locale));
            foreach (var item in items)
            {
                try
                {
                    var content = Manager.getContentVersion(item.ContentLink, locale, "any");
                    // A child already in ProcessedItems was reached by another path and is skipped
                    // entirely, which also stops the walk from looping.
                    if (content != null && !data.ProcessedItems.Contains(content.ContentLink.ToString()))
                    {
                        // When LookTheSame reports that parentJson already represents this id, the
                        // child is neither marked processed nor attached here; BuildPage below
                        // then marks it.
                        if (!parentJson.LookTheSame(content.ContentLink.ToString()))
                        {
                            data.ProcessedItems.Add(content.ContentLink.ToString());
                        }
                        // createItem gets no parent job item here, so the child's job item has no
                        // parentLink.
                        var job_item = createItem(content, null, content.Name, null, data.CurrentSession, data);
                        job_item = AddContent(job_item, false, ref data, content);

                        // A null job item means AddContent failed and logged the error; the child
                        // is then left out of the tree.
                        if (job_item != null)
                        {
                            var childJson = new ContentTreeJson
                            {
                                Id = content.ContentLink.ToString(),
                                Name = content.Name,
                                Selectable = !job_item.isDisabled,
                                IsExpired = job_item.isExpired,
                                Selected = job_item.isSelected,
                                SelectedStatus = job_item.statusDetail,
                                IsExpanded = true,
                                ContentType = "Page"
                            };

                            if (!parentJson.LookTheSame(content.ContentLink.ToString()))
                            {
                                parentJson.ReferencedContents.Add(childJson);
                                data.SelectedCount++;
                            }
                            // References of the child start at depth 0 with the full maxRefDepth
                            // budget, however deep the child sits in the page tree.
                            ProcessProps(content.Property, content.GetOriginalType().GetProperties(), job_item, ref childJson, ref data, maxRefDepth, 0, locale, refStatus, refContent);
                            // The child is usually in ProcessedItems by now, so BuildPage skips
                            // registration and property scanning and only descends into
                            // grandchildren when child items are included.
                            BuildPage(content, job_item, ref childJson, ref data, maxRefDepth, locale, refStatus, RefType.SUB_PAGE, refContent);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing child is logged and the loop continues with its siblings.
                    Manager.log(3, "Exception in childs lookup", $"getSubPagesWithLanguage({parent}," + locale + ")", ex);
                }
            }
        }
        
        /// <summary>
        /// Returns the tree stored for the project without rebuilding it. The result reflects
        /// whatever the stored SubmissionData holds at that moment.
        /// </summary>
        public ProjectContentTreeJson CheckContentTree(string projectId)
        {
            // The key is version-less, so callers may pass a versioned or a plain project id.
            var key = ContentReference.Parse(projectId).ToReferenceWithoutVersion().ToString();
            if (!(submissions.ContainsKey(key)))
            {
                // An entry must first have been created by ConstructSubmissionBase or
                // UpdateSubmissionBase.
                throw new Exception("Unexpectedly no submissionBase for id " + projectId);
            }
            SubmissionData data = submissions[key];
            
            Manager.log(1, $"Checking tree", 
                $"BuildContentTree({data.CurrentSession.ToString()},{data.TranslationProjectId},{data.Status.ToString()})");

            return data.CurrentProject.ToProjectContentTreeJson(data);
        }

        /// <summary>
        /// Fills the stored SubmissionData for the project with tree nodes and job items, starting
        /// from the project's references. Status is 1 while it runs and 2 on success; when an
        /// exception escapes, Status becomes 0 and the exception is rethrown.
        /// </summary>
        public void BuildContentTree(string projectId)
        {
            var key = ContentReference.Parse(projectId).ToReferenceWithoutVersion().ToString();
            if (!(submissions.ContainsKey(key)))
            {
                throw new Exception("Unexpectedly no submissionBase for id " + projectId);
            }
            SubmissionData data = submissions[key];
            
            // Status 1 is the value CreateJob waits on before submitting.
            data.Status = 1;

            try
            {
            Manager.log(1, $"Start building tree", 
                $"BuildContentTree({data.CurrentSession.ToString()},{data.TranslationProjectId},{submissions[key].Status.ToString()})");



            stopWatchCV.Start();

            var contentVersionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

            // check for destination project type
            TranslationProject trProj = null;
            var itemDatas2 = new List<ContentReference>();

            var refStatus = Manager.getGLSettingValue(Common.Constants.GLSETTING_REF_STATUS);

            var refs = new List<ContentReference>();
            ContentVersion ourVersion = null;
            // Without a ContentLink the submission is ad hoc: its single reference is
            // ReferencedContent, and the reference depth comes from the data model.
            if (data.CurrentProject.ContentLink == null)
            {
                refs.Add(ContentReference.Parse(data.CurrentProject.ReferencedContent));
            }
            else
            {
                trProj = _contentLoader.Get<TranslationProject>(ContentReference.Parse(data.CurrentProject.ContentLink));
                // A project with no references at all is marked ready at once. refs then stays
                // empty, the loop below does nothing, and the final Status is still 2.
                if (trProj.ReferenceList == null || !trProj.ReferenceList.Items.Any())
                {
                    if (string.IsNullOrWhiteSpace(trProj.CustomReferences) || !trProj.CustomReferences.ToLower().Contains("name"))
                    {
                        data.Status = 2;
                        submissions[key] = data;
                    }
                }

                if (trProj.ReferenceList != null)
                {
                    // add assets from project.ReferenceList
                    itemDatas2.AddRange(trProj.ReferenceList.Items.Select(x => x.ContentLink));
                }
                // Unlike GetTranslationProjectInfo, a parse error here is not caught and ends the
                // build with Status 0.
                if (!string.IsNullOrWhiteSpace(trProj.CustomReferences) && trProj.CustomReferences.ToLower().Contains("name"))
                {
                    // add assets from CustomReferences
                    ((List<CustomProjectReference>)JsonConvert.DeserializeObject(trProj.CustomReferences, typeof(List<CustomProjectReference>))).ForEach(r =>
                    {
                        itemDatas2.Add(ContentReference.Parse(r.ContentReference));
                    });
                }

                // The project's own version supplies the language branch used to resolve
                // references and, later, the locale of the walk.
                ourVersion = contentVersionRepository.Load(ContentReference.Parse(data.CurrentProject.ContentLink));
                foreach (var itemLink in itemDatas2)
                {
                    if (itemLink != null)
                    {
                        // A link that carries a version (its text differs from its version-less
                        // form) is taken as is. A plain link resolves to the published version in
                        // the project's language branch, else to the first listed version in that
                        // branch, else stays unchanged. Example: "57_120" stays; "57" becomes
                        // "57_130" if that is the published version.
                        if (!itemLink.ToString().Equals(itemLink.ToReferenceWithoutVersion().ToString()))
                        {
                            refs.Add(itemLink);
                        }
                        else
                        {
                            var theV = contentVersionRepository.LoadPublished(itemLink, ourVersion.LanguageBranch);
                            if (theV == null)
                            {
                                foreach (var ver in ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(itemLink, ourVersion.LanguageBranch))
                                {
                                    theV = ver;
                                    break;
                                }
                            }

                            if (theV != null)
                            {
                                refs.Add(theV.ContentLink);
                            }
                            else
                            {
                                refs.Add(itemLink);
                            }
                        }
                    }
                }
            }

            // Depth budget for following references. ProcessRef and ProcessContentArea subtract
            // one per level, so 0 follows no references and 2 follows references of references.
            int maxRefDepth = trProj != null ? trProj.ReferenceDepth : data.CurrentProject.RefDepth;

            foreach (var r in refs)
            {
                var refContent = _contentLoader.Get<IContent>(r);
                // References whose type is marked PreventTranslationAttribute are skipped together
                // with their descendants and their references.
                if (refContent != null && (!propertyHandlerRepository.IsAttributeExist(refContent.GetOriginalType(), typeof(PreventTranslationAttribute))))
                {
                    // Version record of the reference itself, used only to compare its language
                    // with the job's source language.
                    var fallbackContent = contentVersionRepository.Load(r);

                    // Pages, blocks, media, and any content for which no commerce type is returned
                    // take the CMS path; only content with a commerce type takes the catalog path.
                    var isRealProject = refContent is PageData || refContent is BlockData || refContent is MediaData;
                    if (!isRealProject)
                    {
                        isRealProject = string.IsNullOrWhiteSpace(Manager.GetCommerceContentType(refContent.ContentLink.ToString()));
                    }
                    if ((refContent is PageData || refContent is BlockData) || isRealProject)
                    {
                        isRealProject = true;
                        // Anything that is not a page, media included, gets a node labelled
                        // "Block" here and ends in data.Blocks through BuildPage.
                        string type = refContent is PageData ? "Page" : "Block";
                        var job_item_App = createItem(refContent, type, refContent.Name, null, data.CurrentSession, data);
                        job_item_App = AddContent(job_item_App, false, ref data, refContent);
                        var refJson_App = new ContentTreeJson
                        {
                            Id = refContent.ContentLink.ToString(),
                            Name = refContent.Name,
                            Selectable = !job_item_App.isDisabled,
                            ContentType = type,
                            IsExpired = job_item_App.isExpired,
                            IsExpanded = true,
                            Selected = job_item_App.isSelected,
                            SelectedStatus = job_item_App.statusDetail
                        };
                        // A reference stored in a language other than the job's source stays in
                        // the tree but is unchecked, with the reason shown as its status.
                        if (fallbackContent != null)
                        {
                            var contentLang = fallbackContent.LanguageBranch;
                            if (contentLang != null && !contentLang.Equals(data.selectedSourceLanguage))
                            {
                                Manager.log(3, "Incorrect source content language for ref '" + r + "'", "BuildContentTree");
                                refJson_App.Selected = false;
                                refJson_App.SelectedStatus = "Content locale does not match job locale";
                            }
                        }

                        // The walk uses the project's language branch when there is a project,
                        // else the job's source language.
                        BuildPage(refContent, job_item_App, ref refJson_App, ref data, maxRefDepth, ourVersion != null ? ourVersion.LanguageBranch : data.selectedSourceLanguage, refStatus, RefType.STANDALONE_PAGE, refContent);
                    }

                    if (!isRealProject)
                    {
                        // apply custom build
                        string commerceType = Manager.GetCommerceContentType(refContent.ContentLink.ToString());

                        // Both the versioned and the version-less id are checked, so a catalog
                        // entry already reached through another reference is not added twice.
                        if (!data.ProcessedItems.Contains(refContent.ContentLink.ToString()) && !data.ProcessedItems.Contains(refContent.ContentLink.ToReferenceWithoutVersion().ToString()))
                        {
                            ContentTreeJson commerceTree = null;
                            // When commerceType is empty, the node becomes a selectable but
                            // unchecked "CatalogRoot" with no job item, and its children are still
                            // walked.
                            if (!string.IsNullOrEmpty(commerceType))
                            {
                                var job_item_Commerce = createItem(refContent, commerceType, refContent.Name, null, data.CurrentSession, data);
                                job_item_Commerce = AddContent(job_item_Commerce, false, ref data, refContent);
                                commerceTree = new ContentTreeJson
                                {
                                    Id = refContent.ContentLink.ToString(),
                                    IsExpired = job_item_Commerce.isExpired,
                                    Name = refContent.Name,
                                    Selectable = !job_item_Commerce.isDisabled,
                                    Selected = job_item_Commerce.isSelected,
                                    IsExpanded = true,
                                    SelectedStatus = job_item_Commerce.statusDetail,
                                    ContentType = commerceType
                                };

                                if (fallbackContent != null)
                                {
                                    var contentLang = fallbackContent.LanguageBranch;
                                    if (contentLang != null && !contentLang.Equals(data.selectedSourceLanguage))
                                    {
                                        Manager.log(3, "Incorrect source content language for ref '" + r + "'", "BuildContentTree");
                                        commerceTree.Selected = false;
                                        commerceTree.SelectedStatus = "Content locale does not match job locale";
                                    }
                                }
                            }
                            else
                            {
                                commerceTree = new ContentTreeJson
                                {
                                    Id = refContent.ContentLink.ToString(),
                                    IsExpired = false,
                                    IsExpanded = true,
                                    Name = refContent.Name,
                                    Selectable = true,
                                    Selected = false,
                                    SelectedStatus = "Not translatable",
                                    ContentType = "CatalogRoot"
                                };
                            }
                            // Starts the catalog walk at depth 0 with no parent job item. The
                            // locale is the reference's own language, falling back to the job's
                            // source language.
                            BuildCommerceTree(refContent, null, ref commerceTree, ref data, 0, maxRefDepth, fallbackContent != null ? fallbackContent.LanguageBranch : data.selectedSourceLanguage, refStatus, null);
                        }
                    }
                }
            }

            // On success the stored entry is marked ready for createSubmission.
            data.Status = 2;
            submissions[key] = data;
            }
            catch (Exception)
            {
                // Any failure stores Status 0 before the exception propagates; CreateJob returns
                // null for an entry in that state.
                data.Status = 0;
                submissions[key] = data;
                throw;
            }

            stopWatchCV.Stop();
            // The logged totals include earlier builds on this instance, because the counters are
            // not reset.
            Manager.log(2, $"Finished building tree. TIMING: createItem:{msCreateItem.ToString()}; addContent:{msAddContent.ToString()}; total:{stopWatchCV.ElapsedMilliseconds.ToString()}", $"BuildContentTree({projectId})");
        }

        /// <summary>
        /// Summarises a language map's check state. It returns 0 when the list is null or empty or
        /// nothing is checked, 2 when every entry is checked, and 1 otherwise. Example: three
        /// entries with isChecked 1, 0, 1 give 1.
        /// </summary>
        private int isAllUnchecked(List<TranslationLanguageMap> items)
        {
            if (items == null || items.Count <= 0)
                return 0;
            var checkedCount = items.Where(i => i.isChecked == 1).Count();
            if (checkedCount == 0)
            {
                return 0;
            }
            else if (checkedCount == items.Count)
            {
                return 2;
            }
            return 1;
        }
                
        /// <summary>
        /// Walks a catalog entry: optionally its catalog children (recursing into each) and its
        /// variations, then registers the entry in data.Commerce and follows its references.
        /// Children are attached under commerceJson before the entry is appended, so the stored
        /// node already holds its subtree.
        /// </summary>
        private void BuildCommerceTree(
            IContent contentItem,
            TalbeRioJobItemWithData item,
            ref ContentTreeJson commerceJson,
            ref SubmissionData data,
            int currentDepth,
            int maxRefDepth,
            string locale,
            string refStatus,
            IContent refContent = null)
        {
                

            // A type marked PreventTranslationAttribute ends the walk for this entry and
            // everything below it.
            if (this.propertyHandlerRepository.IsAttributeExist(contentItem.GetOriginalType(), typeof(PreventTranslationAttribute)))
            {
                return;
            }

            if (data.CurrentProject.IncludeChildItems)
            {
                // Children of an expired entry are skipped only when the project excludes expired
                // children.
                if (!commerceJson.IsExpired || !data.CurrentProject.ExcludeExpiredChilds)
                {
                    var CULiRL = Manager.getCommerceChilds(contentItem.ContentLink, currentDepth, 10000);
                    if (CULiRL.Any())
                    {
                        foreach (var x in CULiRL)
                        {
                            try
                            {
                                var child = Manager.getContentVersion(new ContentReference(x), locale, "any");
                                // Each child is loaded in the walk's locale with any status;
                                // missing or already processed children are skipped.
                                if (child != null && !data.ProcessedItems.Contains(child.ContentLink.ToString()))
                                {
                                    // we might have a Node, Product or Variant 
                                    var productType = Manager.GetCommerceContentType(child.ContentLink.ToString());
                                    
                                    var job_item_comm_child = createItem(child, productType, child.Name, null, data.CurrentSession, data);
                                    job_item_comm_child = AddContent(job_item_comm_child, false, ref data, child);
                                    var parentJson = new ContentTreeJson
                                    {
                                        Id = child.ContentLink.ToString(),                                        
                                        Name = child.Name,                                        
                                        Selectable = !job_item_comm_child.isDisabled,
                                        IsExpired = job_item_comm_child.isExpired,
                                        IsExpanded = true,
                                        Selected = job_item_comm_child.isSelected,
                                        SelectedStatus = job_item_comm_child.statusDetail,
                                        ContentType = productType,
                                    };
                                    // Only a child not already represented by commerceJson is
                                    // marked processed, attached and counted. Its references are
                                    // followed with the parent's job item as owner and the current
                                    // entry as the reference root.
                                    if (!commerceJson.LookTheSame(parentJson))
                                    {
                                        data.ProcessedItems.Add(child.ContentLink.ToString());
                                        commerceJson.ReferencedContents.Add(parentJson);
                                        data.SelectedCount++;

                                        ProcessProps(child.Property, child.GetOriginalType().GetProperties(), item, ref parentJson, ref data, maxRefDepth, currentDepth, locale, refStatus, contentItem);
                                    }
                                    // Parent JSON contains children!!!
                                    BuildCommerceTree(child, job_item_comm_child, ref parentJson, ref data, currentDepth, maxRefDepth, locale, refStatus, child);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing child is logged and its siblings are still walked.
                                Manager.log(3, "Exception in childs lookup", "getSubPagesWithLanguage(" + commerceJson?.ToString() + "," + locale + ")", ex);
                            }
                        }
                    }
                }
            }
            
            if (data.CurrentProject.IncludeProductVariations)
            {
                // Variations of an expired entry are skipped only when the project excludes
                // expired references.
                if (!commerceJson.IsExpired || !data.CurrentProject.ExcludeExpiredReferences)
                {
                    ProcessVariations(contentItem, locale, refStatus, ref data, ref commerceJson, item, currentDepth, maxRefDepth);
                }
            }

            

            // Registers each entry once across all paths. The root of a walk normally lands here,
            // while children attached above are already processed and skipped.
            if (!data.ProcessedItems.Contains(contentItem.ContentLink.ToString()) && !data.ProcessedItems.Contains(contentItem.ContentLink.ToReferenceWithoutVersion().ToString()))
            {
                data.ProcessedItems.Add(contentItem.ContentLink.ToString());
                data.Commerce.Add(commerceJson);
                data.SelectedCount++;
                
                // References of the entry are followed with the owning job item passed in, which
                // is null for the root of a walk.
                ProcessProps(contentItem.Property, contentItem.GetOriginalType().GetProperties(), item, ref commerceJson, ref data, maxRefDepth, currentDepth, locale, refStatus, refContent);
            }

            
        }

        /// <summary>
        /// Adds the variations of a catalog entry as nodes under commerceJson and follows their
        /// references one level deeper than the entry. Only children whose commerce type is exactly
        /// "Variation" are taken; other results of Manager.getVariations are ignored.
        /// </summary>
        private void ProcessVariations(IContent contentItem, string locale, string refStatus, 
            ref SubmissionData data,
            ref ContentTreeJson commerceJson,
            TalbeRioJobItemWithData item,
            int currentDepth,
            int maxRefDepth)
        {
            foreach (var y in Manager.getVariations(contentItem.ContentLink))
            {
                try
                {
                    var variant_child = Manager.getContentVersion(new ContentReference(y), locale, "any");
                    if (variant_child != null && !data.ProcessedItems.Contains(variant_child.ContentLink.ToString()))
                    {
                        var productType = Manager.GetCommerceContentType(variant_child.ContentLink.ToString());
                        if (productType != null && productType.Equals("Variation"))
                        {
                            // The parent's job item is passed, so the variation's job item records
                            // the parent's pageLink as its parentLink.
                            var job_item_comm_var = createItem(variant_child, productType, contentItem.Name, item, data.CurrentSession, data);
                            job_item_comm_var = AddContent(job_item_comm_var, false, ref data, variant_child);
                            var variantJson = new ContentTreeJson
                            {
                                Id = variant_child.ContentLink.ToString(),
                                Name = variant_child.Name,
                                Selectable = !job_item_comm_var.isDisabled,
                                IsExpired = job_item_comm_var.isExpired,
                                IsExpanded = true,
                                Selected = job_item_comm_var.isSelected,
                                SelectedStatus = job_item_comm_var.statusDetail,
                                ContentType = productType
                            };
                            // As in BuildCommerceTree, only variations not already represented by
                            // commerceJson are marked processed, attached and counted.
                            if (!commerceJson.LookTheSame(variantJson))
                            {
                                data.ProcessedItems.Add(variant_child.ContentLink.ToString());
                                commerceJson.ReferencedContents.Add(variantJson);
                                data.SelectedCount++;

                                ProcessProps(variant_child.Property, variant_child.GetOriginalType().GetProperties(), item, ref commerceJson, ref data, maxRefDepth, currentDepth + 1, locale, refStatus, contentItem);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failing variation is logged and the rest are still handled.
                    Manager.log(3, "Exception in variants lookup", "BuildCommerceTree(" + commerceJson?.ToString() + "," + locale + ")", ex);
                }
            }
        }

        /// <summary>
        /// Called when we are browsing through our content to find references and decide whether to exclude those or not
        /// </summary>
        /// <param name="newitem"></param>
        /// <param name="isChild"></param>
        /// <param name="data"></param>
        /// <param name="refContent"></param>
        /// <returns></returns>
        private TalbeRioJobItemWithData AddContent(
            TalbeRioJobItemWithData newitem, 
            bool isChild,
            ref SubmissionData data,
            IContent refContent)
        {
            // Time is measured only for newly created items. The early return for an existing item
            // and the failure path add nothing to msAddContent.
            var sw = new Stopwatch();
            sw.Start();

            try
            {
                // Deduplicates within the submission. An item with the same pageLink or
                // version-less baseLink, the same session workId and the same pageType is returned
                // as is, so content reached along several paths shares one job item and one
                // language map.
                TalbeRioJobItemWithData item = data.SubmissionItems.Find((pItem) =>
                    (pItem.pageLink.Equals(newitem.pageLink) || pItem.baseLink.Equals(newitem.baseLink)) &&
                    pItem.workId.Equals(newitem.workId) && pItem.pageType.Equals(newitem.pageType));

                if (item == null)
                {
                    // A new item copies the identity fields from newitem; callers use this copy
                    // from here on, not newitem.
                    item = new TalbeRioJobItemWithData();
                    item.Id = newitem.Id;
                    item.pageLink = newitem.pageLink;
                    item.baseLink = newitem.baseLink;
                    item.parentType = newitem.parentType;
                    item.parentLink = newitem.parentLink;
                    try
                    {
                        // parentLink is stored version-less. A null or unparsable value keeps the
                        // copied text, because the exception is swallowed.
                        item.parentLink = ContentReference.Parse(item.parentLink).ToReferenceWithoutVersion().ToString();
                    }
                    catch (Exception ex) { }
                    item.pageName = newitem.pageName;
                    item.workId = newitem.workId;
                    item.createdDate = DateTime.Now;
                    item.pageType = newitem.pageType;
                    item.parentContentType = newitem.parentContentType;
                    item.parentPageLink = newitem.parentPageLink;
                    item.expiredLanguages = newitem.expiredLanguages;

                    item.isSelected = true;
                    item.isDisabled = false;

                    // Loads the content again by pageLink. A failure here or later ends in the
                    // catch below, and the method returns null.
                    IContent content = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(item.pageLink));
                    // Content whose runtime type does not implement ILocalizable cannot have
                    // language versions, so it is shown disabled and unchecked.
                    if (content.GetType().GetInterface(typeof(ILocalizable).FullName) == null)
                    {
                        item.isDisabled = true;
                        item.statusDetail = "Not localizable";
                        item.isSelected = false;
                        Manager.log(1, "Doesn't implement ILocalizable", "AddContent2(" + newitem.pageLink + "," + newitem.pageType + "," + newitem.pageName + "," + newitem.workId + ")");
                    }

                    // GLSETTING_NT_CONTENTS is a comma-separated list of content type IDs whose
                    // items start unchecked but stay selectable. When GLSETTING_HIDE_NT_CONTENTS
                    // is "true" or "1", the status text becomes "hidden". A non-numeric entry
                    // makes int.Parse throw, which sends the call to the catch, and the method
                    // returns null.
                    string contentSettings = Manager.getGLSettingValue(Common.Constants.GLSETTING_NT_CONTENTS);
                    string res = Manager.getGLSettingValue(Common.Constants.GLSETTING_HIDE_NT_CONTENTS);
                    if (contentSettings != null)
                    {
                        string[] arr = contentSettings.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string s in arr)
                        {
                            if (content.ContentTypeID == int.Parse(s)) 
                            {
                                item.isSelected = false;
                                item.statusDetail = "Unchecked by configuration";
                                Manager.log(1, "Unchecking by configuration", "AddContent2(" + newitem.pageLink + "," + newitem.pageType + "," + newitem.pageName + "," + newitem.workId + "," + res + ")");

                                if (res != null && (res.Equals("true", StringComparison.CurrentCultureIgnoreCase) || res.Equals("1")))
                                {
                                    item.statusDetail = "hidden";
                                }
                                break;
                            }
                        }
                    }

                    // The per-language checks run here and may clear isSelected or set isDisabled
                    // on item. They see the selection as it stands now, before the expiry rule
                    // below.
                    var m = getItemLanguageMap(ref item, newitem.expiredLanguages, data);

                    if (m == null)
                    {
                        item.status = 11;
                    }
                    else
                    {
                        // Status 2 marks the item as eligible; createSubmission submits only items
                        // with this status.
                        item.status = 2;
                    }
                    m.ForEach(i => i.workId = item.workId);
                    item.langMap = m;
                    // Catalog items are returned and shown but never stored in SubmissionItems, so
                    // they are never submitted and the search above never finds them.
                    if (item.pageType != "Catalog")
                        data.SubmissionItems.Add(item);

                    // Define expired or not
                    if (refContent != null)
                    {
                        // Expiry of the content passed in decides selection last. An expired item
                        // stays listed with isExpired set but is unchecked unless the project
                        // includes expired source content.
                        var isExpired = IsContentExpired(refContent);
                        item.isSelected = (item.isSelected && (!isExpired || data.CurrentProject.IncludeExpiredSource));
                        item.isExpired = isExpired;
                    }
                    sw.Stop();
                    msAddContent += sw.ElapsedMilliseconds;

                    return item;
                }
                else
                {
                    return item;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and yields null; GetSubPagesWithLanguage checks for that
                // case.
                Manager.log(3,
                    "AddContent2(" + newitem.pageLink + "," + newitem.pageType + "," + newitem.pageName + "," + newitem.workId + ")", ex);
            }

            return null;
        }

        private bool? isShouldBeChecked(string pageLink)
        {
            return true;
        }

        /// <summary>
        /// Builds one TranslationLanguageMap per selected target language, recording whether that
        /// language is checked, unavailable or already requested. It also updates item.isSelected,
        /// isDisabled and statusDetail from the outcome.
        /// </summary>
        private List<TranslationLanguageMap> getItemLanguageMap(ref TalbeRioJobItemWithData item,
            HashSet<string> expiredLanguages,
            SubmissionData data)
        {
            var map = new List<TranslationLanguageMap>();

            var languageSettingsHandler = ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>();

            var LanguagesNotAllowed = new List<string>();
            var isAnyChecked = false;

            var epiLangs = new List<string>();
            try
            {
                // These are the locales configured in the CMS. If the lookup fails or returns
                // none, this extra filter is not applied.
                epiLangs = EPLangUtil.GetLanaguagesWithLocale().Select(l => l.Locale).ToList();
            }
            catch (Exception ex) { }


            foreach (var target in data.selectedTargetLanguages)
            {
                bool isExists = false;
                bool isUnavailable = false;
                // Each language starts from the item's current selection, so an item already
                // unchecked by configuration, or as non-localizable, gets every language
                // unchecked.
                var check = item.isSelected;
                try
                {
                    // A language is unavailable when the content's language settings forbid it or,
                    // when the CMS locale list is known, when it is not in that list.
                    if (languageSettingsHandler.IsLanguageAllowed(ContentReference.Parse(item.pageLink), target) == false ||
                        (epiLangs.Count > 0 && !epiLangs.Contains(target)))
                    {
                        check = false;
                        isUnavailable = true;
                        LanguagesNotAllowed.Add(target);

                        Manager.log(1, $"Unchecking {item.pageName} - target language {target} is not enabled", "addContent()");
                    }
                    else if (item.pageType.Equals("Block"))
                    {
                        // Blocks are also checked against the language settings of the item's
                        // parentLink, when one is set.
                        if (!string.IsNullOrEmpty(item.parentLink) && languageSettingsHandler.IsLanguageAllowed(ContentReference.Parse(item.parentLink), target) == false)
                        {
                            check = false;
                            isUnavailable = true;
                            LanguagesNotAllowed.Add(target);

                            Manager.log(1, $"Unchecking {item.pageName} - target language {target} is not enabled", "addContent");
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                if (check && !isUnavailable)
                {
                    try
                    {
                        // Unchanged content is unchecked per language unless the project includes
                        // it. This does not mark the language unavailable; an error is logged and
                        // leaves the language checked.
                        if (!data.CurrentProject.IncludeUnchangedContent && (GetDBMethods.IsFileChanged(item.pageLink, target, !data.CurrentProject.IncludeUnchangedContent, item.pageType) == false))
                        {
                            check = false;
                            Manager.log(1, $"Unchecking {item.pageName} - not changed",
                            "addContent(" + data.CurrentProject.IncludeUnchangedContent + ")");
                        }
                    }
                    catch (Exception e)
                    {
                        Manager.log(3, "AddContent isChanged(" + item.pageLink + "," + item.pageType + "," + item.pageName + ")", e);
                    }

                }

                // expiredLanguages comes from setExpiredLanguages. If it holds the source
                // language, every target is unavailable; otherwise only the listed target
                // languages are.
                if (expiredLanguages != null)
                {
                    if (expiredLanguages.Contains(data.selectedSourceLanguage))
                    {
                        check = false;
                        isUnavailable = true;
                        Manager.log(1,
                        $"Unchecking {item.pageName} - source language {data.selectedSourceLanguage} expired",
                        "addContent(" + item.pageLink + "," + item.pageName + "," + isUnavailable + ")");
                    }
                    else
                    {
                        if (expiredLanguages.Contains(target))
                        {
                            check = false;
                            isUnavailable = true;
                            Manager.log(1,
                            $"Unchecking {item.pageName} - target language {target} expired",
                            "addContent(" + item.pageLink + "," + item.pageName + "," + isUnavailable + ")");
                        }
                    }
                }
                try
                {
                    string pageLink = item.pageLink;
                    // A previously sent item that matches by pageLink or baseLink and already has
                    // this target language marks the language as existing.
                    TalbeRioJobItemWithData existingItem = data.ExistingItems.Find((p) => pageLink.Equals(p.pageLink) || pageLink.Equals(p.baseLink));
                    if (existingItem != null && existingItem.langMap.Find((p) => p.localeId.Equals(target)) != null)
                    {
                        isExists = true;
                        Manager.log(1,
                        $"Unchecking {item.pageName} - duplicate request",
                        "addContent(" + data.CurrentProject.IncludeDuplicateRequest + ")");
                    }
                }
                catch (Exception e)
                {
                    Manager.log(3, "AddContent existing(" + item.pageLink + "," + item.pageType + "," + item.pageName + ")", e);
                }
                // Duplicates stay checked only if the project includes duplicate requests;
                // isExists is recorded either way. Example: a checked target "fr" that already
                // exists gets isChecked 0 unless IncludeDuplicateRequest is set.
                var ch = check && (data.CurrentProject.IncludeDuplicateRequest || !isExists);
                map.Add(new TranslationLanguageMap()
                {
                    Id = Guid.NewGuid(),
                    pageLink = item.pageLink,
                    localeId = target,
                    isChecked = ch ? 1 : 0,
                    isExists = isExists,
                    isUnavailable = isUnavailable
                });
                if (ch) isAnyChecked = true;
            }

            // An item with no checked language is unchecked as a whole.
            if (item.isSelected && !isAnyChecked) item.isSelected = false;

            // When every target is not allowed, the item is disabled; otherwise the forbidden
            // languages are appended to the status. Example: targets de, fr, ja with fr forbidden
            // and status "Unchecked by configuration" give "Unchecked by configuration. Not
            // allowed languages: fr".
            if (LanguagesNotAllowed.Count > 0)
            {
                if (LanguagesNotAllowed.Count == data.selectedTargetLanguages.Count)
                {
                    item.isDisabled = true;
                    if (string.IsNullOrEmpty(item.statusDetail))
                        item.statusDetail = "All target languages are not allowed";
                }
                else
                {
                    if (string.IsNullOrEmpty(item.statusDetail))
                        item.statusDetail = "";
                    else
                        item.statusDetail = item.statusDetail + ". ";
                    item.statusDetail = item.statusDetail + "Not allowed languages: " + string.Join(", ", LanguagesNotAllowed);
                }
            }
            return map;
        }

        /// <summary>
        /// method that tells if an item is expired - StopPublish
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private bool IsContentExpired(IContentData content)
        {
            // Content that does not implement IVersionable, or has no StopPublish, never counts as
            // expired. The comparison uses local time from DateTime.Now.
            bool retVal = false;
            var version = content as IVersionable;
            if (version != null)
            {
                if (version.StopPublish.HasValue)
                {
                    if (version.StopPublish.HasValue && version.StopPublish.Value < DateTime.Now)
                        retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// method that tells if an item is expired and provides date! - StopPublish
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private DateTime? GetExpiredDate(IContentData content)
        {
            // Returns the StopPublish date only when it lies in the past. A future or absent date
            // gives null, which setExpiredLanguages reads as not expired.
            var version = content as IVersionable;

            if (version != null)
            {
                if (version.StopPublish.HasValue)
                {
                    if (version.StopPublish.HasValue && version.StopPublish.Value < DateTime.Now)
                        return version.StopPublish.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// method that tells if an item is expired and exceeds the configuration - StopPublish
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private bool IsContentExpiredWithConfiguration(IContent contentItem, SubmissionData data, string contentType)
        {
            // Returns false at once when the project includes both expired source and expired
            // target content and does not exclude expired children.
            bool retVal = false;
            if (!data.CurrentProject.IncludeExpiredSource ||
                !data.CurrentProject.IncludeExpiredTarget ||
                data.CurrentProject.ExcludeExpiredChilds)
            {
                string contentLanguage = string.Empty;
                // Pages read the PageStopPublish property and, when that date is past, take the
                // page's own language. Other content uses IVersionable.StopPublish and assumes the
                // job's source language; errors there leave the content counted as not expired.
                if (contentType.Equals("Page"))
                {
                    var content = contentItem as PageData;

                    if (content.Property["PageStopPublish"] != null && content.Property["PageStopPublish"].Value != null && (DateTime)content.Property["PageStopPublish"].Value < DateTime.Now)
                        contentLanguage = content.Language.Name;
                }
                else
                {
                    try
                    {
                        var content = contentItem as IVersionable;
                        if (content.StopPublish.HasValue)
                        {
                            if (content.StopPublish.Value < DateTime.Now)
                                contentLanguage = data.selectedSourceLanguage;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }

                if (!string.IsNullOrEmpty(contentLanguage))
                {
                    bool isExpiredSource = false;
                    bool isExpiredTarget = false;
                    // Expired content counts against the source when its language equals the
                    // source language, ignoring case. It counts against the targets when it equals
                    // any entry of the comma-separated TargetLocales. Example: an expired "sv"
                    // page with source "en" and targets "sv,de" returns true only when expired
                    // targets are excluded.
                    if (!data.CurrentProject.IncludeExpiredSource || data.CurrentProject.ExcludeExpiredChilds || data.CurrentProject.ExcludeExpiredChilds)
                    {
                        isExpiredSource = string.Compare(contentLanguage, data.selectedSourceLanguage, true) == 0;
                    }
                    if (!data.CurrentProject.IncludeExpiredTarget)
                    {
                        isExpiredTarget = data.CurrentProject.TargetLocales.Split(new char[] { ',' }).Any(p => string.Compare(contentLanguage, p, true) == 0);
                    }

                    retVal = isExpiredSource || isExpiredTarget;

                }
            }

            return retVal;
        }

        private bool IsChildOfParentPage(IContent childConent, IContent parentContent)
        {
            bool retVal = false;
            if (childConent != null && parentContent != null)
            {
                // Compares only the numeric IDs of childConent's ancestors with the ID of
                // parentContent, so versions play no part. Either argument being null gives false.
                retVal = _contentLoader.GetAncestors(childConent.ContentLink).Select((IContent c) => c.ContentLink.ID).Any((Int32 ac) => ac == parentContent.ContentLink.ID);
            }

            return retVal;
        }

        /// <summary>
        /// Registers a page or block once, in the list that matches refType, and follows its
        /// references. It then walks its children when the project includes child items.
        /// </summary>
        private void BuildPage(IContent pageItem,
                        TalbeRioJobItemWithData item,
                        ref ContentTreeJson pageJson,
                        ref SubmissionData data,
                        int maxRefDepth,
                        string locale,
                        string refStatus,
                        RefType refType = RefType.STANDALONE_PAGE,
                        IContent refContent = null)
        {
            if (propertyHandlerRepository.IsAttributeExist(pageItem.GetOriginalType(), typeof(PreventTranslationAttribute)))
            {
                return;
            }

            // ProcessedItems holds versioned ids. Content already registered along another path is
            // not listed or scanned again, but its children are still walked below.
            if (!data.ProcessedItems.Contains(pageItem.ContentLink.ToString()))
            {
                data.ProcessedItems.Add(pageItem.ContentLink.ToString());
                if (pageItem is PageData)
                {
                    if (refType == RefType.STANDALONE_PAGE)
                    {
                        data.Pages.Add(pageJson);
                        data.SelectedCount++;
                    }
                    else if (refType == RefType.REF_PAGE)
                    {
                        data.ReferencedPages.Add(pageJson);
                        data.ReferencedCount++;
                    }
                }
                else 
                {
                    // Anything that is not PageData, media included, is copied into a
                    // ContentBaseJson labelled "Block" and counted as selected, whatever refType
                    // says.
                    var block = new ContentBaseJson(pageJson);
                    block.ContentType = "Block";
                    data.Blocks.Add(block);
                    data.SelectedCount++;
                }

                // References of a registered item start at depth 0, with the whole maxRefDepth
                // still available.
                var type = 0;

                ProcessProps(pageItem.Property, pageItem.GetOriginalType().GetProperties(), item, ref pageJson, ref data, maxRefDepth, type, locale, refStatus, refContent);
            }

            if (data.CurrentProject.IncludeChildItems)
            {
                // Children of expired content are skipped only when the project excludes expired
                // children.
                if (!item.isExpired || !data.CurrentProject.ExcludeExpiredChilds)
                {
                    GetSubPagesWithLanguage(item, pageItem.ContentLink, ref pageJson, ref data, maxRefDepth, locale, refStatus, refContent);
                }
            }
        }

        /// <summary>
        /// Classifies content for labels and filters. Catalog content, whose link ends in
        /// "_CatalogContent", becomes Product, Variation, Package, Bundle or Node; everything else
        /// becomes Page, Media or Block.
        /// </summary>
        private string getContentType(IContent content2)
        {
            string type = null;
            if (content2.ContentLink.ToString().EndsWith("_CatalogContent"))
            {
                type = "Product";
                // Matches by substring on the name of the type two levels above the runtime type,
                // checked in this order. Any other name, or no such type, falls back to "Node".
                var tps = content2.GetType().BaseType.BaseType?.ToString() ?? "";
                if (tps.IndexOf("ProductContent") >= 0)
                {
                    type = "Product";
                }
                else if (tps.IndexOf("VariationContent") >= 0)
                {
                    type = "Variation";
                }
                else if (tps.IndexOf("PackageContent") >= 0)
                {
                    type = "Package";
                }
                else if (tps.IndexOf("BundleContent") >= 0)
                {
                    type = "Bundle";
                }
                else if (tps.IndexOf("NodeContent") >= 0)
                {
                    type = "Node";
                }
                else
                {
                    type = "Node";
                }
            }
            else
            {
                try
                {
                    if (content2 is PageData)
                    {
                        type = "Page";
                    }
                    else if (content2 is MediaData)
                    {
                        type = "Media";
                    }
                    else
                    {
                        type = "Block";
                    }
                }
                catch (Exception ex)
                {
                    // Any error while checking classifies the content as a block.
                    type = "Block";
                }
            }
            return type;
        }

        private string getContentType(string contentType2, ContentReference pageLink)
        {
            // A given type is returned unchanged; null means the content is loaded by its link and
            // classified.
            return (contentType2 == null) ? this.getContentType((this._contentLoader.Get<IContent>(ContentReference.Parse(pageLink.ToString()))) as IContent) : contentType2;
        }

        /// <summary>
        /// Returns the languages in which this content counts as expired for the job. These are the
        /// source language when the source content has a past stop-publish date, and each target
        /// language whose published version has one. Each half runs only when the project excludes
        /// that kind of expired content.
        /// </summary>
        private HashSet<string> setExpiredLanguages(IContent content, SubmissionData data)
        {
            HashSet<string> set = new HashSet<string>();
            string lnk = ((content == null) ? "null" : content.ContentLink?.ToString() ?? "");
            if (!data.CurrentProject.IncludeExpiredSource)
            {
                try
                {
                    if (content != null)
                    {
                        DateTime dt;
                        // The first present value wins, in this order: PageStopPublish, then
                        // Epi_StopPublish, then, for blocks only, IVersionable.StopPublish. A
                        // later one is not consulted when an earlier property exists but holds a
                        // future date.
                        if ((content.Property["PageStopPublish"] != null) && (content.Property["PageStopPublish"].Value != null))
                        {
                            dt = ((DateTime)content.Property["PageStopPublish"].Value);
                            if (dt < DateTime.Now)
                            {
                                string res = "Source " + content.Name + " expired on " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
                                Manager.log(2, res, "setExpiredLanguages(" + lnk + ")");
                                set.Add(data.selectedSourceLanguage);
                            }
                        }
                        else if ((content.Property["Epi_StopPublish"] != null) && (content.Property["Epi_StopPublish"].Value != null))
                        {
                            dt = ((DateTime)content.Property["Epi_StopPublish"].Value);
                            if (dt < DateTime.Now)
                            {
                                string res = "Source " + content.Name + " expired on " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
                                Manager.log(2, res, "setExpiredLanguages(" + lnk + ")");
                                set.Add(data.selectedSourceLanguage);
                            }
                        }
                        else if (content is BlockData)
                        {
                            DateTime? dt2 = GetExpiredDate(content);
                            if (dt2.HasValue)
                            {
                                string res = "Source " + content.Name + " expired on " + dt2.Value.ToShortDateString() + " " + dt2.Value.ToShortTimeString();
                                Manager.log(2, res, "setExpiredLanguages(" + lnk + ")");
                                set.Add(data.selectedSourceLanguage);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Manager.log(3, "Exception while checking is source page expired", "setExpiredLanguages(" + lnk + ")", ex);
                }
            }
            if (!data.CurrentProject.IncludeExpiredTarget)
            {
                foreach (string lang in data.selectedTargetLanguages)
                {
                    try
                    {
                        // Only the published version in each target language is examined. A
                        // missing version adds nothing, and an error is logged for that language
                        // only.
                        IContent kid = Manager.getContentVersion(content.ContentLink, lang, "published");
                        if (kid != null)
                        {
                            DateTime dt;
                            if ((kid.Property["PageStopPublish"] != null) && (kid.Property["PageStopPublish"].Value != null))
                            {
                                dt = ((DateTime)kid.Property["PageStopPublish"].Value);
                                if (dt < DateTime.Now)
                                {
                                    string res = "Target " + kid.Name + " in language " + lang + " expired on " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
                                    Manager.log(2, res, "setExpiredLanguages(" + lnk + ")");
                                    set.Add(lang);
                                }
                            }
                            else if ((kid.Property["Epi_StopPublish"] != null) && (kid.Property["Epi_StopPublish"].Value != null))
                            {
                                dt = ((DateTime)kid.Property["Epi_StopPublish"].Value);
                                if (dt < DateTime.Now)
                                {
                                    string res = "Target " + kid.Name + " in language " + lang + " expired on " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
                                    Manager.log(2, res, "setExpiredLanguages(" + lnk + ")");
                                    set.Add(lang);
                                }
                            }
                            else if (kid is BlockData)
                            {
                                DateTime? dt2 = GetExpiredDate(kid);
                                if (dt2.HasValue)
                                {
                                    string res = "Target " + kid.Name + " in language " + lang + " expired on " + dt2.Value.ToShortDateString() + " " + dt2.Value.ToShortTimeString();
                                    Manager.log(2, res, "setExpiredLanguages(" + lnk + ")");
                                    set.Add(lang);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.log(3, "Exception while checking is target page expired", "setExpiredLanguages(" + ((content == null) ? "null" : content.ContentLink?.ToString() ?? "") + ")", ex);
                    }
                }
            }

            return set;
        }

        /// <summary>
        /// Method that creates new item
        /// </summary>
        /// <param name="content"></param>
        /// <param name="contentType"></param>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="sessionID"></param>
        /// <returns></returns>
        private TalbeRioJobItemWithData createItem(
                    IContent content,
                    string contentType2,
                    string name,
                    TalbeRioJobItemWithData parent,
                    Guid sessionID,
                    SubmissionData data,
                    ContentTreeJson parentJson = null)
        {
            // The elapsed time is added to msCreateItem, which BuildContentTree reports.
            var sw = new Stopwatch();
            sw.Start();

            // pageType is derived from the content itself by getContentType.
            var contentType = getContentType(content);

            var item = new TalbeRioJobItemWithData();

            // Expired languages are computed here, once per discovered item, and reach
            // getItemLanguageMap through AddContent.
            item.expiredLanguages = setExpiredLanguages(content, data);

            // Replaces each of ; / : * ? " < > | & and ' in the name with a space. Example: "Q&A:
            // Intro" becomes "Q A  Intro".
            var regxPattern = new Regex("[;\\/:*?\"<>|&']");
            var s = regxPattern.Replace(name, " ");
            // Every call makes a new Id; AddContent may discard this item in favour of an existing
            // one with the same link, session and type.
            item.Id = Guid.NewGuid();
            item.pageLink = content.ContentLink.ToString();
            if (parent != null)
            {
                item.parentLink = parent.pageLink;
            }
            // baseLink is the version-less id, which AddContent and getItemLanguageMap use to
            // match items whatever their version.
            item.baseLink = content.ContentLink.ToReferenceWithoutVersion().ToString();
            item.pageName = s;
            item.workId = sessionID;
            item.createdDate = DateTime.Now;
            item.pageType = contentType;

            // Parent node details are copied only when a parent node is passed, as ProcessRef
            // does.
            if (parentJson != null)
            {
                item.parentContentType = parentJson.ContentType;
                item.parentPageLink = parentJson.Id;
            }

            sw.Stop();
            msCreateItem += sw.ElapsedMilliseconds;

            return item;
        }

        /// <summary>
        /// Handles one referenced item. It resolves the item in the walk's locale and status,
        /// filters it by attribute, type and project settings, adds it as a node and job item, and
        /// recurses into its properties.
        /// </summary>
        private void ProcessRef(TranslateCollectionBaseAttribute attr,
            ContentReference reference,
            TalbeRioJobItemWithData item,
            ref ContentTreeJson pageJson,
            ref SubmissionData data,
            int refDepth,
            int currentDepth,
            string locale,
            string refStatus,
            IContent projectRefContent = null)
        {
            // Depth bookkeeping happens before any check: currentDepth counts levels for
            // placement, and refDepth is the remaining budget. Example: with a budget of 1,
            // ProcessRef handles a direct reference at refDepth 0; the nested ProcessProps call
            // passes 0, so the next ProcessRef stops at -1.
            currentDepth += 1;
            refDepth -= 1;

            if (refDepth < 0)
            {
                return;
            }

            // A null or empty reference, or one with no version in the requested status, is
            // ignored.
            if (reference != null && reference != ContentReference.EmptyReference)
            {
                IContent content2 = Manager.getContentVersion(reference, locale, refStatus);
                if (content2 != null)
                {
                    var type = content2.GetOriginalType();
                    // The attribute can restrict which content types this property may pull in;
                    // null means no restriction.
                    if(attr != null)
                    {
                        if (!attr.IsValid(type))
                            return;
                    }

                    if (this.propertyHandlerRepository.IsAttributeExist(content2.GetOriginalType(), typeof(PreventTranslationAttribute)))
                    {
                        return;
                    }

                    // Nothing is added unless the project includes referenced content, and each
                    // version is handled once per submission.
                    if (!data.ProcessedItems.Contains(content2.ContentLink.ToString()) && data.CurrentProject.IncludeReferencedContent)
                    {

                        if (content2 is PageData)
                        {
                            // Pages need "Page" among the project's reference types and must not
                            // already be represented by pageJson.
                            if (data.CurrentProject.RefContentType.Contains("Page") && !pageJson.LookTheSame(content2.ContentLink.ToString()))
                            {
                                data.ProcessedItems.Add(content2.ContentLink.ToString());
                                // The reference is owned by item, the content whose property
                                // pointed here, and the node records pageJson as its parent.
                                var aitem = createItem(content2, "Page", content2.Name, item, data.CurrentSession, data, parentJson: pageJson);
                                aitem = AddContent(aitem, false, ref data, content2);
                                var refJson = new ContentTreeJson
                                {
                                    Id = content2.ContentLink.ToString(),
                                    Name = content2.Name + (currentDepth > 1 ? "" : $" ({pageJson.Name})"),
                                    Selectable = !aitem.isDisabled,
                                    IsExpired = aitem.isExpired,
                                    IsExpanded = true,
                                    Selected = aitem.isSelected,
                                    SelectedStatus = aitem.statusDetail,
                                    ContentType = "Page"
                                };
                                // currentDepth is 1 for references found directly on a scanned
                                // item. Those go to data.ReferencedPages with the owner's name
                                // appended, such as "Contact (Home)". Deeper ones, reached through
                                // the nested scan at currentDepth + 1, nest under the owner's node
                                // without the suffix.
                                if (currentDepth > 1)
                                {
                                    pageJson.ReferencedContents.Add(refJson);
                                    data.ReferencedCount++;
                                }
                                else
                                {
                                    data.ReferencedPages.Add(refJson);
                                    data.ReferencedCount++;
                                }

                                ProcessProps(content2.Property, content2.GetOriginalType().GetProperties(), aitem, ref refJson, ref data, refDepth, currentDepth + 1, locale, refStatus,
                                    projectRefContent);
                                return;
                            }
                        }
                        else if (content2 is BlockData)
                        {
                            if (data.CurrentProject.RefContentType.Contains("Block") && !pageJson.LookTheSame(content2.ContentLink.ToString()))
                            {
                                data.ProcessedItems.Add(content2.ContentLink.ToString());
                                var aitem = createItem(content2, "Block", content2.Name, item, data.CurrentSession, data, pageJson);
                                aitem = AddContent(aitem, false, ref data, content2);
                                // Block nodes are built from a ContentBaseJson and, unlike page
                                // nodes, are not set to expanded.
                                var refJson = new ContentTreeJson(
                                                new ContentBaseJson()
                                                {
                                                    Id = content2.ContentLink.ToString(),
                                                    Name = content2.Name + (currentDepth > 1 ? "" : $" ({pageJson.Name})"),
                                                    Selectable = !aitem.isDisabled,
                                                    IsExpired = aitem.isExpired,
                                                    Selected = aitem.isSelected,
                                                    SelectedStatus = aitem.statusDetail,
                                                    ContentType = "Block"
                                                }
                                            );
                                if (currentDepth > 1)
                                {
                                    pageJson.ReferencedContents.Add(refJson);
                                    data.ReferencedCount++;
                                }
                                else
                                {
                                    data.ReferencedPages.Add(refJson);
                                    data.ReferencedCount++;
                                }

                                ProcessProps(content2.Property, content2.GetOriginalType().GetProperties(), aitem, ref refJson, ref data, refDepth, currentDepth + 1, locale, refStatus,
                                    projectRefContent);
                                return;
                            }
                        }
                        else
                        {
                            // Content that is neither PageData nor BlockData, such as media or
                            // catalog entries, is classified by getContentType and checked against
                            // the project's reference types with the condition below.
                            var contentType = this.getContentType(null, content2.ContentLink);
                            if (contentType.Equals("Page") && data.CurrentProject.RefContentType.Contains("Page") ||
                                contentType.Equals("Media") && data.CurrentProject.RefContentType.Contains("Media") ||
                                contentType.Equals("Block") && data.CurrentProject.RefContentType.Contains("Block") ||
                                contentType.Equals("Node") && data.CurrentProject.RefContentType.Contains("Node") ||
                                (contentType.Equals("Package") || contentType.Equals("Bundle") || contentType.Equals("Product") && data.CurrentProject.RefContentType.Contains("Product")))
                            {
                                if (!pageJson.LookTheSame(content2.ContentLink.ToString()))
                                {
                                    data.ProcessedItems.Add(content2.ContentLink.ToString());
                                    var aitem = createItem(content2, contentType, content2.Name, item, data.CurrentSession, data, pageJson);
                                    aitem = AddContent(aitem, false, ref data, content2);
                                    var refJson = new ContentTreeJson
                                    {
                                        Id = content2.ContentLink.ToString(),
                                        Name = content2.Name + (currentDepth > 1 ? "" : $" ({pageJson.Name})"),
                                        Selectable = !aitem.isDisabled,
                                        IsExpired = aitem.isExpired,
                                        Selected = aitem.isSelected,
                                        SelectedStatus = aitem.statusDetail,
                                        ContentType = contentType
                                    };


                                    if (currentDepth > 1)
                                    {
                                        pageJson.ReferencedContents.Add(refJson);
                                        data.ReferencedCount++;
                                    }
                                    else
                                    {
                                        data.ReferencedPages.Add(refJson);
                                        data.ReferencedCount++;
                                    }

                                    // Referenced products also bring their variations when the
                                    // project includes them, unless the product is expired and
                                    // expired references are excluded.
                                    if (contentType.Equals("Product") && data.CurrentProject.IncludeProductVariations)
                                    {
                                        if (!refJson.IsExpired || !data.CurrentProject.ExcludeExpiredReferences)
                                        {
                                            ProcessVariations(content2, locale, refStatus, ref data, ref refJson, aitem, currentDepth, refDepth);
                                        }
                                    }

                                    ProcessProps(content2.Property, content2.GetOriginalType().GetProperties(), aitem, ref refJson, ref data, refDepth, currentDepth + 1, locale, refStatus,
                                        projectRefContent);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds content references inside one property value and passes each to ProcessRef. It
        /// covers plain ContentReference values, lists of references, LinkItemCollection links, and
        /// the embedded content and links of XhtmlString. References and embedded content use the
        /// TranslateReferences attribute; links use the TranslateLinks attribute.
        /// </summary>
        private void ProcessProp(
            PropertyInfo propInfo,
            object value,
            TalbeRioJobItemWithData item,
            ref ContentTreeJson pageJson,
            ref SubmissionData wdata,
            int refDepth,
            int currentDepth,
            string locale,
            string refStatus,
            IContent projectRefContent = null)
        {
            TranslateReferencesAttribute customAttributeRef = null;
            TranslateLinksAttribute customAttributeLink = null;

            if (propInfo != null)
            {
                // A PreventTranslationAttribute on the property stops all reference following from
                // it.
                if ((propertyHandlerRepository.GetTranslationAttributes(propInfo).FirstOrDefault(p => p is PreventTranslationAttribute)) is PreventTranslationAttribute)
                {
                    return;
                }
                //Logic to check attribute
                IEnumerable<ITranslationAttribute> customAttributes = this.propertyHandlerRepository.GetTranslationAttributes(propInfo);
                if (customAttributes != null)
                {
                     customAttributeRef = customAttributes.FirstOrDefault((ITranslationAttribute p) => p is TranslateReferencesAttribute) as TranslateReferencesAttribute;
                     customAttributeLink = customAttributes.FirstOrDefault((ITranslationAttribute p) => p is TranslateLinksAttribute) as TranslateLinksAttribute;
                }
            }

            // Without a property-level attribute, the global attribute registered for the value's
            // type applies. value must not be null here, which ProcessProps ensures by skipping
            // null values.
            if (customAttributeRef == null && this.propertyHandlerRepository != null)
            {
                customAttributeRef = (this.propertyHandlerRepository.GetGlobalAttributes(value.GetOriginalType()).FirstOrDefault(p => p is TranslateReferencesAttribute)) as TranslateReferencesAttribute;
            }
            if (customAttributeLink == null && this.propertyHandlerRepository != null)
            {
                customAttributeLink = (this.propertyHandlerRepository.GetGlobalAttributes(value.GetOriginalType()).FirstOrDefault(p => p is TranslateLinksAttribute)) as TranslateLinksAttribute;

            }

            if (value is ContentReference)
            {
                ContentReference reference = value as ContentReference;
                ProcessRef(customAttributeRef, reference, item, ref pageJson, ref wdata, refDepth, currentDepth, locale, refStatus, projectRefContent);
            }
            // Each list entry is first resolved in the walk's locale and status; entries without
            // such a version become null, and ProcessRef ignores them.
            IList<ContentReference> references = value as IList<ContentReference>;
            if (references != null)
            {
                foreach (ContentReference reference in references)
                {
                    IContent content = Manager.getContentVersion(reference, locale, refStatus);
                    ProcessRef(customAttributeRef, content?.ContentLink, item, ref pageJson, ref wdata, refDepth, currentDepth, locale, refStatus, projectRefContent);
                }
            }
            if (value is LinkItemCollection)
            {
                foreach (LinkItem item2 in (value as LinkItemCollection))
                {

                    // Link items are matched through the permanent-link GUID in Href; links that
                    // do not resolve to content are skipped.
                    ContentReference reference3 = PermanentLinkUtility.FindContentReference(PermanentLinkUtility.GetGuid(item2.Href));
                    if (reference3 != null)
                    {
                        IContent content3 = Manager.getContentVersion(reference3, locale, refStatus);
                        if (content3 != null)
                        {
                            ProcessRef(customAttributeLink, content3.ContentLink, item, ref pageJson, ref wdata, refDepth, currentDepth, locale, refStatus, projectRefContent);
                        }
                    }
                }
            }
            if (value is XhtmlString)
            {
                foreach (IStringFragment fragment in (value as XhtmlString).Fragments)
                {
                    // ContentFragment is content embedded in rich text and is handled with the
                    // references attribute. UrlFragment is a link in the markup and is handled
                    // with the links attribute.
                    if (fragment is ContentFragment)
                    {
                        var c = Manager.getContentVersion((fragment as ContentFragment).ContentLink, locale, refStatus);
                        if (c != null)
                        {
                            ProcessRef(customAttributeRef, c.ContentLink, item, ref pageJson, ref wdata, refDepth, currentDepth, locale, refStatus, projectRefContent);
                        }
                    }
                    else if (fragment is UrlFragment)
                    {
                        IContent content4 = null;
                        try
                        {
                            // An empty GUID means the URL is not a permanent content link. Lookup
                            // errors are ignored, and the link is then skipped.
                            Guid guid = PermanentLinkUtility.GetGuid(fragment.GetViewFormat());
                            if (!Guid.Empty.Equals(guid))
                            {
                                content4 = ServiceLocator.Current.GetInstance<IContentLoader>().Get<IContent>(guid);
                                if (content4 != null)
                                {
                                    content4 = Manager.getContentVersion(content4.ContentLink, locale, refStatus);
                                }
                            }
                        }
                        catch (Exception) { }

                        if (content4 != null)
                        {
                            ProcessRef(customAttributeLink, content4.ContentLink, item, ref pageJson, ref wdata, refDepth, currentDepth, locale, refStatus, projectRefContent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the items of a ContentArea as referenced nodes, filtered by the property's
        /// TranslateReferences attribute, and scans each item added. ProcessProps calls it only
        /// when such an attribute was found.
        /// </summary>
        private void ProcessContentArea(ContentArea area, TalbeRioJobItemWithData item,
            ref ContentTreeJson pageJson, ref SubmissionData data, TranslateReferencesAttribute attr, IContent refContent,
            int refDepth, int currentDepth, string locale, string refStatus)
        {

            // Uses the same depth bookkeeping as ProcessRef, so the area itself takes one level of
            // the budget.
            currentDepth += 1;
            refDepth -= 1;

            if (refDepth < 0)
            {
                return;
            }
            foreach (ContentAreaItem area_item in area.Items)
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(area_item.ContentLink.ToString()))
                    {
                        IContent content = null;
                        try
                        {
                            // An item that cannot be loaded is skipped, and so is one with no
                            // version in the requested status.
                            content = Manager.getContentVersion(area_item.ContentLink, locale, refStatus);
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }

                        if (content != null)
                        {
                            // check type
                            if (attr!=null && !attr.IsValid(content.GetOriginalType()))
                            {
                                continue;
                            }

                            if (this.propertyHandlerRepository.IsAttributeExist(content.GetOriginalType(), typeof(PreventTranslationAttribute)))
                            {
                                continue;
                            }

                            var contentType = this.getContentType(null, content.ContentLink);
                            if (contentType.Equals("Page") && data.CurrentProject.RefContentType.Contains("Page") ||
                                contentType.Equals("Media") && data.CurrentProject.RefContentType.Contains("Media") ||
                                contentType.Equals("Block") && data.CurrentProject.RefContentType.Contains("Block") ||
                                contentType.Equals("Node") && data.CurrentProject.RefContentType.Contains("Node") ||
                                (contentType.Equals("Package") || contentType.Equals("Bundle") || contentType.Equals("Product") && data.CurrentProject.RefContentType.Contains("Product")))
                            {
                                // createItem and AddContent run before the processed check. An
                                // item handled elsewhere still gets its existing job item back
                                // from AddContent, but it is not listed twice.
                                var job_item = createItem(content, contentType, content.Name, item, data.CurrentSession, data);
                                job_item = AddContent(job_item, false, ref data, content);

                                if (content is PageData)
                                {
                                    if (data.CurrentProject.RefContentType.Contains("Page"))
                                    {
                                        var refJson = new ContentTreeJson
                                        {
                                            Id = content.ContentLink.ToString(),
                                            Name = content.Name + (currentDepth > 1 ? "" : $" ({pageJson.Name})"),
                                            Selectable = !job_item.isDisabled,
                                            IsExpired = job_item.isExpired,
                                            IsExpanded = true,
                                            Selected = job_item.isSelected,
                                            SelectedStatus = job_item.statusDetail,
                                            ContentType = "Page"
                                        };

                                        // A page that is a descendant of the reference root is
                                        // left out when child items are included, because the
                                        // child walk will list it anyway.
                                        if (!data.ProcessedItems.Contains(content.ContentLink.ToString()) && (!IsChildOfParentPage(content, refContent) || !data.CurrentProject.IncludeChildItems))
                                        {
                                            data.ProcessedItems.Add(content.ContentLink.ToString());
                                            if (currentDepth > 1)
                                            {
                                                pageJson.ReferencedContents.Add(refJson);
                                                data.ReferencedCount++;
                                            }
                                            else
                                            {
                                                data.ReferencedPages.Add(refJson);
                                                data.ReferencedCount++;
                                            }

                                            // Nested scans pass item, the area's owner, rather
                                            // than job_item, so deeper references are attributed
                                            // to the owner.
                                            ProcessProps(content.Property, content.GetOriginalType().GetProperties(), item, ref refJson, ref data, refDepth, currentDepth + 1, locale, refStatus, refContent);
                                        }
                                    }
                                }
                                else if (content is BlockData)
                                {
                                    if (data.CurrentProject.RefContentType.Contains("Block"))
                                    {
                                        // Blocks skip the descendant test and only need to be
                                        // unprocessed.
                                        if (!data.ProcessedItems.Contains(content.ContentLink.ToString()))
                                        {
                                            data.ProcessedItems.Add(content.ContentLink.ToString());
                                            var refJson = new ContentTreeJson
                                            {
                                                Id = content.ContentLink.ToString(),
                                                Name = content.Name + (currentDepth > 1 ? "" : $" ({pageJson.Name})"),
                                                Selectable = !job_item.isDisabled,
                                                Selected = job_item.isSelected,
                                                SelectedStatus = job_item.statusDetail,
                                                IsExpired = job_item.isExpired,
                                                IsExpanded = true,
                                                ContentType = "Block"
                                            };

                                            if (currentDepth > 1)
                                            {
                                                pageJson.ReferencedContents.Add(refJson);
                                                data.ReferencedCount++;
                                            }
                                            else
                                            {
                                                data.ReferencedPages.Add(refJson);
                                                data.ReferencedCount++;
                                            }

                                            ProcessProps(content.Property, content.GetOriginalType().GetProperties(), item, ref refJson, ref data, refDepth, currentDepth + 1, locale, refStatus, refContent);
                                        }
                                    }
                                }
                                else if (job_item.pageType.Equals("Page") && data.CurrentProject.RefContentType.Contains("Page") ||
                                    job_item.pageType.Equals("Media") && data.CurrentProject.RefContentType.Contains("Media") ||
                                    job_item.pageType.Equals("Block") && data.CurrentProject.RefContentType.Contains("Block") ||
                                    job_item.pageType.Equals("Node") && data.CurrentProject.RefContentType.Contains("Node") ||
                                    (job_item.pageType.Equals("Package") ||
                                    job_item.pageType.Equals("Bundle") ||
                                    job_item.pageType.Equals("Product") && data.CurrentProject.RefContentType.Contains("Product")))
                                {
                                    // The remaining kinds, such as media and catalog entries, are
                                    // labelled by the job item's pageType. They follow the page
                                    // rules: they must be unprocessed, and not a descendant of the
                                    // root when children are included.
                                    var refJson = new ContentTreeJson
                                    {
                                        Id = content.ContentLink.ToString(),
                                        Name = content.Name + (currentDepth > 1 ? "" : $" ({pageJson.Name})"),
                                        Selectable = !job_item.isDisabled,
                                        Selected = job_item.isSelected,
                                        SelectedStatus = job_item.statusDetail,
                                        IsExpired = job_item.isExpired,
                                        IsExpanded = true,
                                        ContentType = job_item.pageType
                                    };

                                    if (!data.ProcessedItems.Contains(content.ContentLink.ToString()))
                                    {
                                        if (!IsChildOfParentPage(content, refContent) || !data.CurrentProject.IncludeChildItems)
                                        {
                                            data.ProcessedItems.Add(content.ContentLink.ToString());
                                            if (currentDepth > 1)
                                            {
                                                pageJson.ReferencedContents.Add(refJson);
                                                data.ReferencedCount++;
                                            }
                                            else
                                            {
                                                data.ReferencedPages.Add(refJson);
                                                data.ReferencedCount++;
                                            }

                                            // Products also bring their variations when the
                                            // project includes them, unless the product is expired
                                            // and expired references are excluded.
                                            if (job_item.pageType.Equals("Product") && data.CurrentProject.IncludeProductVariations)
                                            {
                                                if (!refJson.IsExpired || !data.CurrentProject.ExcludeExpiredReferences)
                                                {
                                                    ProcessVariations(content, locale, refStatus, ref data, ref refJson, job_item, currentDepth, refDepth
                                                        );
                                                }
                                            }

                                            ProcessProps(content.Property, content.GetOriginalType().GetProperties(), item, ref refJson, ref data, refDepth, currentDepth + 1, locale, refStatus, refContent);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An error for one area item is logged at level 4, and the rest of the area is
                    // still processed.
                    Manager.log(4,
                        "BuildPage(" + area_item.ContentLink.ToString() + "," + data.CurrentSession.ToString() + ")", ex);
                }
            }
        }


        /// <summary>
        /// Scans every property of a content item for references, provided the project includes
        /// referenced content and the owning node is not expired or expired references are allowed.
        /// It recurses into local block properties and hands ContentArea properties to
        /// ProcessContentArea. Every value goes to ProcessProp, and so do the public members of
        /// each element of other lists.
        /// </summary>
        private void ProcessProps(
            PropertyDataCollection epiProperties,
            PropertyInfo[] nativeProps,
            TalbeRioJobItemWithData translationJobItem,
            ref ContentTreeJson pageJson,
            ref SubmissionData data,
            int refDepth,
            int currentDepth,
            string locale,
            string refStatus,
            IContent projectRefContent = null)
        {
            if ((data.CurrentProject.IncludeReferencedContent && (!pageJson.IsExpired || !data.CurrentProject.ExcludeExpiredReferences)))
            {
                foreach (var propData in epiProperties)
                {
                    // nativeProps is matched by name to find the CLR property that carries
                    // translation attributes. Properties without one leave propertyInfo null and
                    // rely on global attributes.
                    PropertyInfo propertyInfo = nativeProps.FirstOrDefault(p => p.Name == propData.Name);
                    try
                    {
                        if (propData.Value != null)
                        {
                            // Structural links, meaning parent links, the item's own link and the
                            // variant reference, are skipped so the walk does not follow the
                            // content back to itself or up the tree. Any name containing
                            // "ParentLink" is excluded, not only the exact name.
                            if ((propData.Name.Contains("ParentLink") || propData.Name.Equals("PageLink") ||
                                propData.Name.Equals("VariantsReference") || propData.Name.Equals("ContentLink")))
                            {
                                continue;
                            }

                            // A local block property is scanned as part of the owning item, with
                            // the same depth and node, because it is stored inside the owner.
                            if (propData.Type.ToString().Equals("Block"))
                            {
                                var ads = (ContentData)propData.Value;
                                ProcessProps(ads.Property, ads.GetOriginalType().GetProperties(), translationJobItem, ref pageJson, ref data, refDepth, currentDepth, locale, refStatus, projectRefContent);
                            }

                            if (propData.PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea"))
                            {
                                TranslateReferencesAttribute customAttribute = null;
                                if (propertyInfo != null)
                                {
                                    // continue here also skips the ProcessProp call below, so
                                    // nothing in a prevented ContentArea is followed.
                                    if ((this.propertyHandlerRepository.GetTranslationAttributes(propertyInfo).FirstOrDefault(p => p is PreventTranslationAttribute)) is PreventTranslationAttribute)
                                    {
                                        continue;
                                    }

                                    customAttribute = this.propertyHandlerRepository.GetTranslationAttributes(propertyInfo).FirstOrDefault(p => p is TranslateReferencesAttribute) as TranslateReferencesAttribute;
                                }
                                else
                                {
                                    // Without a CLR property, the global attribute for the
                                    // ContentArea type decides. An area with no attribute at all
                                    // is not expanded.
                                    customAttribute = (this.propertyHandlerRepository.GetGlobalAttributes(propData.PropertyValueType).FirstOrDefault(p => p is TranslateReferencesAttribute)) as TranslateReferencesAttribute;
                                }
                                if (customAttribute != null && propData.Value != null)
                                    ProcessContentArea((ContentArea)propData.Value, translationJobItem, ref pageJson, ref data, customAttribute, projectRefContent, refDepth, currentDepth, locale, refStatus);
                            }

                            ProcessProp(propertyInfo, propData.Value, translationJobItem, ref pageJson, ref data, refDepth, currentDepth, locale, refStatus, projectRefContent);

                            // Other lists, such as property lists, are scanned element by element
                            // through reflection. String arrays are skipped, and reference lists
                            // have already been handled by ProcessProp.
                            if (propData.Value is System.Collections.IList && !(propData.Value is IList<ContentReference>))
                            {
                                if (propData.Value is string[])
                                {
                                    continue;
                                }

                                var andsd = propData.Value as System.Collections.IList;

                                foreach (var ph in andsd)
                                {
                                    var properties = ph.GetType().GetProperties();
                                    foreach (PropertyInfo property in properties)
                                    {
                                        try
                                        {
                                            object value = property.GetValue(ph);

                                            // Null and blank values are skipped, and errors
                                            // reading one member are ignored.
                                            if (value == null || value.ToString().Trim().Equals(""))
                                            {
                                                continue;
                                            }

                                            ProcessProp(property, value, translationJobItem, ref pageJson, ref data, refDepth, currentDepth, locale, refStatus, projectRefContent);
                                        }
                                        catch (Exception ex) { }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing property is logged at level 4, and the remaining properties
                        // are still scanned.
                        Manager.log(4, "ProcessProps(" + translationJobItem?.pageLink + "," + propData.Name + "," + data.CurrentSession.ToString() + ")", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the post-translation action on the project and publishes it; AccessLevel.NoAccess
        /// means the save requires no access rights of the current user. An id that yields no
        /// project changes nothing. The cached submission is left as is; createSubmission reloads
        /// the project before use.
        /// </summary>
        public void UpdatePostAction(string id, string postAction)
        {
            var p = Manager.GetTranslationProject(id);
            if (p != null)
            {
                var pageToUpdate = p.CreateWritableClone() as TranslationProject;
                pageToUpdate.PostTranslationAction = postAction;
                _contentRepository.Save(pageToUpdate, EPiServer.DataAccess.SaveAction.Publish, AccessLevel.NoAccess);
            }
        }

        /// <summary>
        /// Replaces the project model in data with the latest stored project before submitting. Ad
        /// hoc submissions without a ContentLink are returned unchanged.
        /// </summary>
        private SubmissionData ReloadTranslationProject(SubmissionData data)
        {
            if (data.CurrentProject.ContentLink == null)
                return data;

            // Exclusions set on the in-memory model, as CreateJob copies them from the caller's
            // data, are kept when the stored project has none. Otherwise the stored exclusions
            // win.
            var oldExcluded = data.CurrentProject.ExcludeItems;
            var prj = _contentLoader.Get<TranslationProject>(ContentReference.Parse(data.CurrentProject.ContentLink));
            data.Project = new TranslationProjectSerialized(prj);
            data.CurrentProject = prj.ToDataModel();
            data.CurrentProject.CreatedBy = (prj as IChangeTrackable).CreatedBy;
            if (string.IsNullOrEmpty(data.CurrentProject.ExcludeItems))
                data.CurrentProject.ExcludeItems = oldExcluded;
            return data;
        }

        /// <summary>
        /// Sets one project field by name, saves and publishes the project, then discards the
        /// cached submission. A new one is built from the saved version, with a new session and an
        /// empty tree.
        /// </summary>
        public SubmissionData UpdateSetting(JobSettingJson jobSetting, string contentLink)
        {
            var translationProject = _contentLoader.Get<ContentData>(ContentReference.Parse(contentLink)).CreateWritableClone() as TranslationProject;

            translationProject[jobSetting.Field] = jobSetting.Value;

            ContentReference project = _contentRepository.Save(translationProject);
            _contentRepository.Publish(translationProject, AccessLevel.NoAccess);

            return UpdateSubmissionBase(project.ToString());
        }

        /// <summary>
        /// Applies several settings in one save. Fields listed in TYPES_ALL toggle membership in
        /// the comma-separated RefContentTypes.ReferenceTypes list instead of being written
        /// directly; all other fields go through the indexer. Unlike UpdateSetting, it saves
        /// without calling Publish.
        /// </summary>
        public SubmissionData UpdateSettings(
            JobSettingJson[] jobSettings,
            string contentLink)
        {
            if (jobSettings == null)
            {
                throw new ArgumentNullException(nameof(jobSettings));
            }

            var translationProject =
                _contentLoader.Get<ContentData>(ContentReference.Parse(contentLink)).CreateWritableClone() as TranslationProject;

            var types = (string.IsNullOrWhiteSpace(translationProject.RefContentTypes.ReferenceTypes)) ? new List<string>() : translationProject.RefContentTypes.ReferenceTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            foreach (var settingValue in jobSettings)
            {
                if (Common.Constants.TYPES_ALL.Contains(settingValue.Field))
                {
                    // "true" in any letter case adds the type once; any other value, null
                    // included, removes it. Example: "Page,Block" with Media=true and Block=false
                    // becomes "Page,Media".
                    if ((settingValue.Value?.ToString() ?? "").Equals("true", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!types.Contains(settingValue.Field))
                        {
                            types.Add(settingValue.Field);
                        }
                    }
                    else
                    {
                        if (types.Contains(settingValue.Field))
                        {
                            types.Remove(settingValue.Field);
                        }
                    }
                }
                else
                {
                    translationProject[settingValue.Field] = settingValue.Value;
                }
            }
            // The type list is written back once, after all settings have been applied.
            translationProject.RefContentTypes.ReferenceTypes = string.Join(",", types);


            var project = _contentRepository.Save(translationProject);

            // Like UpdateSetting, this replaces the cached submission with a fresh one.
            return UpdateSubmissionBase(project.ToString());
        }

        /// <summary>
        /// Submits a project according to the Status of the SubmissionData passed in. Status 3
        /// returns an empty list, 2 submits data as is, and 1 waits for the build running
        /// elsewhere. Any other value registers data, builds its tree synchronously and submits
        /// only the checked items. Any exception is logged and gives null.
        /// </summary>
        public List<TalbeRioJob> CreateJob(ref SubmissionData data)
        {
            try {
                var projectId = ContentReference.Parse(data.TranslationProjectId).ToReferenceWithoutVersion().ToString();
                if (data.Status == 3)
                {
                    Manager.log(3, "SUBMISSION with ID " + projectId + " is already being sent", "CreateJob(" + data.TranslationProjectId + ")");
                    return new List<TalbeRioJob>();
                }

                if (data.Status == 2)
                {
                    return createSubmission(data);
                }
                if (data.Status == 1)
                {
                    if (!(submissions.ContainsKey(projectId))) { Manager.log(3, "NO SUBMISSION WITH ID " + projectId, "CreateJob(" + data.TranslationProjectId + ")"); }
                    SubmissionData curr = submissions[projectId];
                    // Polls every five seconds while the stored entry reports Status 1; there is
                    // no time limit, so this call blocks for as long as that lasts.
                    while (curr.Status == 1)
                    {
                        Thread.Sleep(5000);
                        Manager.log(1, "Waiting for items to be collected for sub " + curr.CurrentProject.Name, "CreateJob(" + data.TranslationProjectId + ")");
                    }

                    // An entry left at Status 0 by a failed build gives null.
                    if (curr.Status != 2) { return null; }
                    // The caller's exclusions, chosen while the tree was being built, are copied
                    // onto the stored entry before it is submitted.
                    curr.CurrentProject.ExcludeItems = data.CurrentProject.ExcludeItems;
                    return createSubmission(curr);
                }
                else
                {
                    // The caller's data replaces any stored entry for the project before the
                    // build.
                    if (submissions == null) { submissions = new Dictionary<string, SubmissionData>(); }
                    submissions[projectId] = data;
                    BuildContentTree(projectId);
                    // autoSub makes createSubmission keep only the items still selected.
                    return createSubmission(data, autoSub: true);
                }
            }
            catch (Exception e)
            {
                Manager.log(3, "Error when trying to createSubmission", e);
                return null;
            }
        }


        /// <summary>
        /// Forces a fresh SubmissionData: any stored entry for the project, with its tree and
        /// session, is dropped first.
        /// </summary>
        public SubmissionData UpdateSubmissionBase(string projectId)
        {
            if (submissions == null)
            {
                submissions = new Dictionary<string, SubmissionData>();
            }
            var key = ContentReference.Parse(projectId).ToReferenceWithoutVersion().ToString();
            if (submissions.ContainsKey(key))
            {
                submissions.Remove(key);
            }
            return ConstructSubmissionBase(projectId);
        }

        /// <summary>
        /// Returns the stored entry for the project if one exists. Otherwise it creates and stores
        /// one with Status 0, a new session Guid, and the source locale and split target locales
        /// taken from the project.
        /// </summary>
        public SubmissionData ConstructSubmissionBase(string projectId)
        {
            if (submissions == null)
            {
                submissions = new Dictionary<string, SubmissionData>();
            }
            var key = ContentReference.Parse(projectId).ToReferenceWithoutVersion().ToString();

            // An existing entry is returned as is, whatever its Status, so repeated calls share
            // one tree and session.
            if (submissions.ContainsKey(key))
            {
                return submissions[key];
            }

            var translationProject = Manager.GetTranslationProject(projectId);
            TranslationProjectDataModel projectToReturn = null;
            if (translationProject != null)
            {
                projectToReturn = translationProject.ToDataModel();
                projectToReturn.CreatedBy = (translationProject as IChangeTrackable).CreatedBy;
            }
            else
            {
                Manager.log(3, "Translation project " + projectId + " is null",
                    "CreateSubmission(" + projectId + ")");
            }

            // Target locales are split on commas without trimming.
            var targetLocales = new List<string>();
            if (projectToReturn != null && !string.IsNullOrEmpty(projectToReturn.TargetLocales))
            {
                var targets = projectToReturn.TargetLocales.Split(',');
                if (targets.Any()) targetLocales.AddRange(targets);
                else targetLocales.Add(projectToReturn.TargetLocales);
            }

            var submissionToSend = new SubmissionData
            {
                TranslationProjectId = projectId,
                selectedSourceLanguage = projectToReturn.SourceLocale,
                selectedTargetLanguages = targetLocales,
                CurrentProject = projectToReturn,
                CurrentSession = Guid.NewGuid(),
                Status = 0,
                CustomAttributes = translationProject.Locale.CustomAttributes
            };
            // The whole new entry is logged as JSON.
            Manager.log(JsonConvert.SerializeObject(submissionToSend));

            // Previously requested items are loaded only when duplicates are excluded;
            // getItemLanguageMap compares against them.
            if (!projectToReturn.IncludeDuplicateRequest)
            {
                submissionToSend.ExistingItems = Manager.getExistingItems(targetLocales, projectToReturn.SourceLocale);
            }

            submissions.Add(key, submissionToSend);

            return submissionToSend;

        }


        /// <summary>
        /// Turns the collected items into one or more TalbeRioJob records and stores them with
        /// status Sending, then removes the cached submission. It either starts the sending
        /// scheduled job at once or leaves sending to the job's schedule.
        /// </summary>
        private List<TalbeRioJob> createSubmission(
            SubmissionData data, bool autoSub = false)
        {
            data = this.ReloadTranslationProject(data);
            // Excluded items are matched by their versioned pageLink.
            var excludedItems = data.CurrentProject.GetExcludedItems();
            var items = new List<TalbeRioJobItemWithData>(data.SubmissionItems.Where(x => !excludedItems.Contains(x.pageLink)));
            // Only items with status 2 that are not disabled are sent. Without autoSub, unchecked
            // items are still included, so the user's choice arrives through the exclusion list.
            items = items.FindAll((i) => i.status == 2 && !i.isDisabled);
            if (autoSub)
            {
                items = items.FindAll((i) => i.isSelected);
            }

            Manager.log(1, "Started creating project. Items:" + items.Count.ToString(), "createSubmission()");
            // When there is nothing to send, the result is null rather than an empty list, and the
            // cached submission stays in place.
            if (items.Count == 0)
            {
                Manager.log(3, $"Nothing to submit", "createSubmission(" + data.CurrentProject.Name + ")");
                return null;
            }

            DateTime dueDate = data.CurrentProject.DueDate;
            // The due date is set 20 hours later than the project's DueDate.
            dueDate = dueDate.AddHours(20);
            var config = Manager.getConfiguration();
            // The prefix is the configured submissionPrefix plus "_", unless the project has its
            // own prefix, which is used as written with no separator.
            string prefix = (config != null && !string.IsNullOrEmpty(config.submissionPrefix)) ? config.submissionPrefix + "_" : "";
            if (!string.IsNullOrWhiteSpace(data.CurrentProject.SubmissionPrefix))
            {
                prefix = data.CurrentProject.SubmissionPrefix;
            }
            if (!string.IsNullOrEmpty(data.CurrentProject.PostTranslationAction))
            {
                // The parsed value is discarded. An action name that is not in
                // PostTranslationAction throws here, before any job is created, and CreateJob then
                // returns null.
                Enum.Parse(typeof(Common.PostTranslationAction), data.CurrentProject.PostTranslationAction);
            }

            var sMaxPerSub = Manager.getGLSettingValue(Common.Constants.GLSETTING_MAX_PER_SUB);
            // Items per job come from GLSETTING_MAX_PER_SUB, or default to 4999. Example: 10,500
            // items give Ceiling(10500 / 4999) = 3 jobs of 4999, 4999 and 502 items, named
            // "Prefix_Name", "Prefix_Name-1" and "Prefix_Name-2".
            var maxPerSub = !string.IsNullOrEmpty(sMaxPerSub) ? int.Parse(sMaxPerSub) : 4999;
            int jobsCount = (int)Math.Ceiling((double)items.Count / (double)maxPerSub);
            Manager.log(1, "Projects to create:" + jobsCount + "(" + items.Count + "/" + maxPerSub + ")", "createSubmission()");
            List<TalbeRioJob> jobList = new List<TalbeRioJob>();
            for (int jobSn = 0; jobSn < jobsCount; jobSn++)
            {
                var subItems = items.Skip(jobSn * maxPerSub).Take(maxPerSub).ToList();
                Manager.log(1, "Creating " + prefix + data.CurrentProject.Name + ((jobSn > 0) ? "-" + jobSn.ToString() : ""), "createSubmission()");

                // Every job gets fresh Guids for its identity, guid and workId, independent of the
                // submission session.
                TalbeRioJob job = new TalbeRioJob()
                {
                    EPiServerId = (Identity)Guid.NewGuid(),
                    guid = Guid.NewGuid(),
                    JobName = prefix + data.CurrentProject.Name + ((jobSn > 0) ? "-" + jobSn.ToString() : ""),
                    workId = Guid.NewGuid(),
                    SourceLocale = data.selectedSourceLanguage,
                    Instructions = data.CurrentProject.Instructions != null ? data.CurrentProject.Instructions : string.Empty,
                    createdDate = DateTime.Now,
                    Creator = data.CurrentProject.CreatedBy,
                    DueDate = dueDate,
                    ProjectTicket = data.CurrentProject.ProjectTicket,
                    epiProjectJson = data.Project != null ? JsonConvert.SerializeObject(data.Project) : null
                };

                // Languages and items are attached before the job is stored with status Sending.
                Manager.addProjectLanguagesAndItems(job, subItems, data.ExistingItems, data.Project);
                job.Status = Common.TranslationStatus.Sending;
                Manager.addProject(job);

                jobList.Add(job);
                var key = ContentReference.Parse(data.TranslationProjectId).ToReferenceWithoutVersion().ToString();
                // The cached entry is removed after each job; removals after the first do nothing.
                submissions.Remove(key);
            }

            var submTp = Manager.getGLSettingValue(Common.Constants.GLSETTING_SUBMIT_TYPE);
            // A missing submit-type setting counts as "Immediately".
            if (submTp == null || submTp.Equals("Immediately"))
            {
                List<string> ids = jobList.Select(g => g.guid.ToString()).ToList();
                // The scheduler settings, including the comma-separated guids of the new jobs in
                // SCHEDULER_SEND_PROJECT, are written before any scheduled job is started.
                Manager.addOrUpdateGLSettings(Common.Constants.SCHEDULER_MANUAL, "1");
                Manager.addOrUpdateGLSettings(Common.Constants.SCHEDULER_JOBS, "1001");

                Manager.addOrUpdateGLSettings(Common.Constants.SCHEDULER_SEND_TYPE, 0.ToString() );
                Manager.addOrUpdateGLSettings(Common.Constants.SCHEDULER_SEND_PROJECT, string.Join(",", ids));

                foreach (var s in ServiceLocator.Current.GetInstance<IScheduledJobRepository>().List())
                {
                    // Scheduled jobs from the TalbeRio.Translation assembly are started in list
                    // order. The loop ends at the first one already running; that job and later
                    // ones stay unstarted, and the ids are only logged.
                    if (s.AssemblyName.Equals("TalbeRio.Translation", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (s.IsRunning)
                        {
                            Manager.log(3, "Not able to send. Scheduled job is running. Ids:" + string.Join(",", ids), "createSubmission");
                            break;
                        }
                        ServiceLocator.Current.GetInstance<IScheduledJobExecutor>().StartAsync(s);
                        Manager.log(1, "Started job for send. jobs:" + string.Join(",", ids), "createSubmission");
                    }
                }
            } else
            {
                Manager.log(2, "Submission will be sent by scheduled job", "createSubmission");
            }
            return jobList;
        }

        /// <summary>
        /// Converts the model back to a TranslationProject, sets ExcludeItems and publishes without
        /// an access check. Exceptions propagate unchanged.
        /// </summary>
        public void UpdateExcludeItems(TranslationProjectDataModel project, string excludeItems)
        {
            try
            {
                var pageData = project.ToPageData();
                var pageToUpdate = pageData.CreateWritableClone() as TranslationProject;
                pageToUpdate.ExcludeItems = excludeItems;
                _contentRepository.Save(pageToUpdate, EPiServer.DataAccess.SaveAction.Publish, AccessLevel.NoAccess);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when Manager.getPDWSClient returns a client and the project loads in
        /// its master language.
        /// </summary>
        public bool CheckTalbeRioConnection(string projectId)
        {
            bool retVal = false;
            if (Manager.getPDWSClient() != null)
            {
                ContentReference selectedNodeContentReference = new ContentReference(projectId);
                retVal = _contentLoader.Get<TranslationProject>(selectedNodeContentReference, LanguageSelector.MasterLanguage()) != null;
            }

            return retVal;
        }

        /// <summary>
        /// Marks the job item for this content, in the content's language, with status 10, the
        /// value the string overload logs as "Published". Returns false for content that is missing
        /// or not ILocalizable, or when no item matches.
        /// </summary>
        public bool UpdateTalbeRioJobItemStatus(ContentReference contentReference)
        {
            var content = this._contentRepository.Get<IContent>(contentReference);
            if (content == null || !(content is ILocalizable))
            {
                return false;
            }
            using (var store = GetDBMethods.getStore("TalbeRioJobItem"))
            {
                // Matches baseLink against the bare numeric ID, and projectLanguage against the
                // two-letter ISO name of the content's language, so "de-DE" content matches items
                // with projectLanguage "de". Only the first match is updated.
                string contentRefString = contentReference.ID.ToString();
                var item = store.Items<Common.Database.TalbeRioJobItem>().Where(x => x.baseLink == contentRefString && x.projectLanguage == ((ILocalizable)content).Language.TwoLetterISOLanguageName).ToList().FirstOrDefault();
                if (item != null)
                {
                    item.status = 10;
                    store.Save(item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Marks every job item with this epiVersion as status 10 and records the user and the
        /// import time. Returns true even when nothing matched; a store error is logged and gives
        /// false.
        /// </summary>
        public bool UpdateTalbeRioJobItemStatus(string epi_version, string user)
        {
            try
            {

                using (var store = GetDBMethods.getStore("TalbeRioJobItem"))
                {
                    var items = store.Find<Common.Database.TalbeRioJobItem>("epiVersion", epi_version);
                    foreach (Common.Database.TalbeRioJobItem item in items)
                    {
                        item.status = 10;
                        item.lastModifiedBy = user;
                        item.importDate = DateTime.Now;
                        store.Save(item);
                        Manager.log(1, "Updated '" + item.pageName + "' status to 'Published' by '" + user + "'", "setPublished");
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                Manager.log(1, "UpdateTalbeRioJobItemStatus(" + epi_version + "," + user + ")", e);
                return false;
            }
        }

        /// <summary>
        /// Links the language job for this translation job and target locale to epiProjectId.
        /// Returns false when no such record exists.
        /// </summary>
        public bool UpdateTalbeRioLanguageJob(int epiProjectId, Guid tranJobId, string targetLocale)
        {
            using (var store = GetDBMethods.getStore("TalbeRioLangJob"))
            {
                var item = store.Items<Common.Database.TalbeRioLanguageJob>().Where(x => x.TalbeRioJobId == tranJobId.ToString() && x.TargetLocale == targetLocale).ToList().FirstOrDefault();
                if (item != null)
                {
                    item.EpiProjectId = epiProjectId;
                    item.lastModifiedDate = DateTime.Now;
                    var res = store.Save(item);
                    return res != Identity.NewIdentity();
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Sets the status and modification time on the job with this guid. Returns false when no
        /// job matches.
        /// </summary>
        public bool UpdateTalbeRioJobStatus(Guid jobId, Common.TranslationStatus status)
        {
            using (var store = GetDBMethods.getStore("TalbeRioJob"))
            {
                var item = store.Items<TalbeRioJob>().Where(x => x.guid == jobId).ToList().FirstOrDefault();
                if (item != null)
                {
                    item.Status = status;
                    item.lastModifiedDate = DateTime.Now;
                    store.Save(item);
                    return true;
                }
            }
            return false;
        }
    }
}
