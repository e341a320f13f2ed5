/*
 * Serves a REST store that checks translation projects before submission and runs item-level
 * actions on them. A GET with a plain id loads the project and runs its checks in a fixed order:
 * due date, locale settings, target languages, items, then mandatory custom attributes. The first
 * failure comes back as a body with status 400. An id of the form contentId:projectId:action, or a
 * POST carrying those three values, goes to handleAction instead, which adds content to existing
 * or new projects, removes custom references, reports or runs auto-submission, or builds a
 * translation project from a CMS project. Content is tracked either in the ReferenceList content
 * area or in CustomReferences, a JSON list of name and reference pairs, and edits are made on
 * writable clones before saving. Get and CreateNewTranslationProject share one step: when the
 * matching entry from the injected project repository offers exactly one target language for the
 * project's source language, that target is filled in.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using EPiServer.DataAbstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalbeRio.Translation.Core.Jobs;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.Core.DataModels;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.ui;
using Microsoft.AspNetCore.Mvc;

using System.Net;

namespace TalbeRio.Translation.RestStore
{
    /// <summary>
    /// Registered as the "translateproject" REST store. The authorize attribute takes "create", and
    /// response caching is switched off so every validation or action call reaches the server.
    /// </summary>
    [RestStore("translateproject")]
    [TalbeRioAuthorize("create")]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class TranslateProjectStore : RestControllerBase
    {
        /// <summary>
        /// Repository of the CMS's own projects; only the translateProject action reads from it, to
        /// get a project's name and its item list.
        /// </summary>
        private readonly ProjectRepository projectRepository;
        /// <summary>
        /// Used for every save of a translation project in this class. Each save passes
        /// AccessLevel.NoAccess, so no access level is demanded of the current user.
        /// </summary>
        private readonly IContentRepository contentRepository;

        /// <summary>
        /// Resolved through Injected&lt;T&gt;.Service when first used. Its GetProjects list is
        /// matched against a project's ticket to find the language directions and custom attributes
        /// that apply.
        /// </summary>
        public Injected<Repositories.ITalbeRioProjectRepository> glProjectRepository { get; set; }

        public TranslateProjectStore(ProjectRepository projectRepository, IContentRepository contentRepository)
        {
            this.projectRepository = projectRepository;
            this.contentRepository = contentRepository;
        }

        /// <summary>
        /// Validates the project named by id, or dispatches an action when id holds a colon after
        /// its first character. If every check passes, the body carries status 200. Filling in an
        /// empty target locale list automatically saves the project as a side effect.
        /// </summary>
        [HttpGet]
        public ActionResult Get(string id)
        {
            Core.TranslationProject tp = null;

            // IndexOf > 0 means a colon at position 0 does not count as an action; an id such as
            // "42:17:addToJob" goes to handleAction.
            if (id.IndexOf(":") > 0)
            {
                return handleAction(id);
            }
            // Everything from the first "_-" onward is dropped before the lookup, so "1234_-x"
            // becomes "1234". A "_-" at position 0 is kept.
            if (id.IndexOf("_-") > 0)
            {
                id = id.Substring(0, id.IndexOf("_-"));
            }
            try
            {
                tp = TalbeRio.Translation.Core.Manager.GetTranslationProject(id);
            } catch (Exception e)
            {
                // Lookup failures are logged at level 4 and reported with the exception message.
                Core.Manager.log(4, "Error getting project with id [" + id + "]", e);
                return Rest(new { status = 400, message = "Error getting project with id [" + id + "]. " + e.Message, Id = id });
            }

            // Compared with the local current time including the time of day, so a due date set
            // earlier today already fails.
            if (tp.DueDate < System.DateTime.Now)
            {
                return Rest(new { status = 400, message = "Due Date should be greater than today", Id = id });
            }
            // A null Locale and an empty ProjectTicket give the same message, because either way
            // no project ticket has been chosen.
            if (tp.Locale == null)
            {
                return Rest(new { status = 400, message = "Please select TalbeRio Translation Project", Id = id });
            }
            if (string.IsNullOrEmpty(tp.Locale.ProjectTicket))
            {
                return Rest(new { status = 400, message = "Please select TalbeRio Translation Project", Id = id });
            }
            if (string.IsNullOrEmpty(tp.Locale.SourceLocale))
            {
                return Rest(new { status = 400, message = "Please select source language", Id = id });
            }
            // When no target is set, the code tries to pick the only valid one before failing.
            // Every path through this block either sets TargetLocales and reloads the project, or
            // returns an error.
            if (string.IsNullOrEmpty(tp.Locale.TargetLocales))
            {
                //message the default target if only one possible
                try
                {
                    // ProjectTicket holds a JSON-serialized GLProject. Its Ticket field is the key
                    // that selects the matching entry from GetProjects.
                    var glProjects = glProjectRepository.Service.GetProjects();
                    var ticket = tp.Locale.ProjectTicket;
                    if (!String.IsNullOrWhiteSpace(ticket))
                    {
                        var test = (GLProject)JsonConvert.DeserializeObject(ticket, typeof(GLProject));
                        ticket = test.Ticket;
                    }
                    GLProject prj =
                        glProjects
                        .Where(p => p.Ticket.Equals(ticket))
                        .FirstOrDefault();
                    var langMaps = Core.Manager.getSourceLanguages(); 
                    var targetLangMaps = Core.Manager.getTargetLanguages();
                    // SourceLocale holds an EPiLanguageLocale and a PDLanguageLocale joined by a
                    // colon (see CreateNewTranslationProject). Only the part before the first
                    // colon is used: "en:en-US" becomes "en", which is then looked up by
                    // EPiLanguageLocale.
                    var prSource = tp.Locale.SourceLocale;
                    if (!String.IsNullOrWhiteSpace(prSource)) {
                        prSource = prSource.Split(':')[0];
                    }
                    var source = langMaps.Where(s => s.EPiLanguageLocale.Equals(prSource)).FirstOrDefault();
                    if (prj != null && source != null)
                    {
                        // Candidate targets are the matched project's language directions whose
                        // source equals the mapped source locale, turned back into target map
                        // entries by PDLanguageLocale. Example: source "en-US" with directions to
                        // "de-DE" and "fr-FR" gives two candidates, so nothing is set and the call
                        // fails.
                        IEnumerable<string> pdTargetLangs = prj.LanguageDirections.Where(ld => ld.SourceLanguage.Equals(source.PDLanguageLocale)).Select(ld => ld.TargetLanguage);
                        var validTargetLangMaps = targetLangMaps.Where(tl => pdTargetLangs.Contains(tl.PDLanguageLocale)).ToList();
                        // Only a single candidate is applied automatically; zero or several leave
                        // the choice to the user and return an error.
                        if (validTargetLangMaps.Count == 1)
                        {
                            // Loaded content is read-only, so a writable clone is edited.
                            // ForceCurrentVersion writes into the current version rather than
                            // creating a new one, and the project is then reloaded by the saved
                            // reference so the later checks see what was stored.
                            tp = (Core.TranslationProject) tp.CreateWritableClone();
                            tp.Locale.TargetLocales = validTargetLangMaps[0].EPiLanguageLocale + ":" + validTargetLangMaps[0].PDLanguageLocale;
                            var projectRef = this.contentRepository.Save(tp, SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                            Core.Manager.log(1, "Auto-setting target locale to " + validTargetLangMaps[0].EPiLanguageLocale + " for project " + tp.Name + "(" + id + ")", "Store.Get()");

                            try
                            {
                                tp = TalbeRio.Translation.Core.Manager.GetTranslationProject(projectRef.ToString());
                            }
                            catch (Exception e)
                            {
                                Core.Manager.log(4, "Error getting project with id [" + projectRef + "]", e);
                                return Rest(new { status = 400, message = "Error getting project with id [" + projectRef + "]. " + e.Message, Id = id });
                            }
                        }
                        else
                        {
                            return Rest(new { status = 400, message = "Error: Please select at least one target language", Id = id });
                        }
                    }
                    else
                    {
                        return Rest(new { status = 400, message = "Error: Please select at least one target language", Id = id });
                    }
                } catch (Exception ex) { 
                    Core.Manager.log(3, "Error checking single-target-language.", "Store.GET(" + id + ")", ex, null);
                    return Rest(new { status = 400, message = "Error: Please select at least one target language", Id = id });
                }
            }
            try
            {
                // A project with no ReferenceList items is still accepted when CustomReferences is
                // non-blank and contains "name" in any case. A serialized CustomProjectReference
                // list carries its Name property key, so any non-empty list passes, while "[]"
                // fails.
                if (tp.ReferenceList == null || tp.ReferenceList.Items.Count() == 0)
                {
                    if (String.IsNullOrWhiteSpace(tp.CustomReferences) || !tp.CustomReferences.ToLower().Contains("name"))
                    {
                        return Rest(new { status = 400, message = "Please add items for translation", Id = id });
                    }
                }
                else
                {
                    // Duplicates are detected by ContentLink.ID alone, so two entries pointing to
                    // different versions of the same content, such as 42_100 and 42_101, count as
                    // duplicates.
                    var refList = new List<int>();
                    foreach (ContentAreaItem cai in tp.ReferenceList.Items)
                    {
                        if (refList.Contains(cai.ContentLink.ID))
                        {
                            return Rest(new { status = 400, message = "Duplicate items are not allowed in ReferenceList property", Id = id });
                        }
                        else
                        {
                            refList.Add(cai.ContentLink.ID);
                        }
                    }
                }
            } catch ( Exception e) { 
                Core.Manager.log(4, "Error checking project [" + id + "] references", e);
                return Rest(new { status = 400, message = "Error checking project references. " + e.Message, Id = id });
            }
            
            try
            {
                //check custom attributes
                IEnumerable<GLProject> glProjects = glProjectRepository.Service.GetProjects();
                var ticket = tp.Locale.ProjectTicket;
                if (!String.IsNullOrWhiteSpace(ticket))
                {
                    var test = (GLProject)JsonConvert.DeserializeObject(ticket, typeof(GLProject));
                    ticket = test.Ticket;
                }
                GLProject prj =
                    glProjects != null ? glProjects
                    .Where(p => p.Ticket.Equals(ticket))
                    .FirstOrDefault() : null;
                if (prj != null && prj.CustomAttributes != null && prj.CustomAttributes.Count > 0)
                {
                    List<GLCustomAttribute> mandatoryCAs = prj.CustomAttributes.Where(ca => ca.mandatory).ToList();
                    if (mandatoryCAs.Count > 0)
                    {
                        // A null or empty attribute string fails as soon as any attribute is
                        // mandatory, COMBO attributes included.
                        if (string.IsNullOrEmpty(tp.Locale.CustomAttributes))
                        {
                            return Rest(new { status = 400, message = "Please set required custom attributes", Id = id });
                        }

                        // Names are matched with case-sensitive string Equals. When the array
                        // deserializes to null, foundCA stays null for every attribute.
                        GLCustomAttribute[] custAttrs =
                            (GLCustomAttribute[])JsonConvert.DeserializeObject(tp.Locale.CustomAttributes, typeof(GLCustomAttribute[]));
                        foreach (GLCustomAttribute ca in mandatoryCAs)
                        {
                            GLCustomAttribute foundCA =
                                custAttrs != null ?
                                custAttrs.Where(i => i.name.Equals(ca.name)).FirstOrDefault() : null;
                            // Mandatory attributes other than COMBO (type compared
                            // case-insensitively) must be found by name and have a non-empty
                            // value. A mandatory COMBO that is missing or empty passes over this
                            // block. Example: a mandatory TEXT attribute absent from the array
                            // returns "is not set", while an absent mandatory COMBO is skipped.
                            if ( (custAttrs != null && foundCA != null && !string.IsNullOrEmpty(foundCA.value) ) ||
                                !ca.type.Equals("COMBO", StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (foundCA == null)
                                {
                                    return Rest(new { status = 400, message = "Required custom attribute '" + ca.name + "' is not set", Id = id });
                                }

                                if (string.IsNullOrEmpty(foundCA.value))
                                {
                                    return Rest(new { status = 400, message = "Required custom attribute '" + ca.name + "' value is empty", Id = id });
                                }
                            }                     
                        }
                    }
                }
            }
            catch (Exception e)
            {

                // Errors raised while validating attributes, such as malformed JSON, are logged at
                // level 4 and returned with the exception message.
                Core.Manager.log(4, "Error validating custom attributes for project [" + id + "]", e);
                return Rest(new { status = 400, message = "Error validating custom attributes for project [" + id + "]. " + e.Message, Id = id });
            }

            // Checked again on the reloaded project, since the block above may have replaced tp
            // with a fresh load.
            if (string.IsNullOrEmpty(tp.Locale.TargetLocales))
            {
                return Rest(new { status = 400, message = "Please select at least one target language", Id = id });
            }

            // The returned Id is the id after any "_-" suffix was removed.
            return Rest(new { status = 200, Id = id });
        }

        /// <summary>
        /// Expects id as contentId:projectId:action, with the parts taken by position, so an id
        /// with fewer than three parts throws before any action runs. Most branches catch
        /// exceptions and turn them into a body with status 400 and the exception message. Unknown
        /// actions fall through to the final branch.
        /// </summary>
        private ActionResult handleAction(string id)
        {
            string projectId = id.Split(':')[1];
            string contentId = id.Split(':')[0];
            string action = id.Split(':')[2];

            if (action != null && "addToJob".Equals(action))
            {
                try
                {
                    // Places the content in the ReferenceList or in CustomReferences depending on
                    // which version it names (see AddToJob). The reply names the project it ended
                    // up in.
                    var newTP = AddToJob(projectId, contentId);  
                    return Rest(new { message = "Item added to job " + newTP.Name, Id = id });
                }
                catch (Exception e)
                {
                    return Rest(new { status = 400, message = e.Message, Id = id });
                }
            }
            else if (action != null && "addToJobUi".Equals(action))
            {
                try
                {
                    // Replies with the project's updated custom reference list so the caller can
                    // redraw it.
                    var newTP = AddToJobUi(projectId, contentId);
                    return Rest(newTP);
                }
                catch (Exception e)
                {
                    return Rest(new { status = 400, message = e.Message, Id = id });
                }
            }
            else if (action != null && "removeFromJobUi".Equals(action))
            {
                try
                {
                    // The entry is found by exact string equality with contentId, so "42" does not
                    // match a stored "42_100". When found, the reduced list is saved into a
                    // writable clone. The remaining list is returned either way, and a blank
                    // CustomReferences yields an empty list with no save.
                    var tp = Core.Manager.GetTranslationProject(projectId);
                    List<TalbeRio.Translation.Core.CustomProjectReference> customRefs;
                    
                        if (!string.IsNullOrWhiteSpace(tp.CustomReferences))
                        {
                            customRefs = (List<TalbeRio.Translation.Core.CustomProjectReference>)JsonConvert.DeserializeObject(tp.CustomReferences, typeof(List<TalbeRio.Translation.Core.CustomProjectReference>));
                            var refExisting = customRefs.Find(delegate (TalbeRio.Translation.Core.CustomProjectReference x)
                            {
                                return x.ContentReference.Equals(contentId);
                            });
                            if (refExisting != null)
                            {
                                tp = (Core.TranslationProject)tp.CreateWritableClone(); 
                                customRefs.Remove(refExisting);
                                tp.CustomReferences = JsonConvert.SerializeObject(customRefs);
                                contentRepository.Save(tp, SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                                Core.Manager.log(2, "Item '" + contentId + "' removed from job " + tp.Name, "RemoveFromJob");
         
                            }
                            return Rest(customRefs);
                        }
                        else
                        {
                            List<TalbeRio.Translation.Core.CustomProjectReference> custAttrs = new List<TalbeRio.Translation.Core.CustomProjectReference>();
                            return Rest(custAttrs);
                        }
 
                }
                catch (Exception e)
                {

                    return Rest(new { status = 400, message = e.Message, Id = id });
                }
            }
            else if (action != null && "addToNewJob".Equals(action))
            {
                try
                {
                    // Always creates a fresh project; the reply carries its content link as a
                    // string.
                    var ppReference = AddToNewJob(contentId).ContentLink.ToString();
                    return Rest(new { result = ppReference, Id = id });
                }
                catch (Exception e)
                {
                    return Rest(new { status = 400, message = e.Message, Id = id });
                }
            }
            else if (action != null && "isEnabled".Equals(action))
            {
                // The setting counts as enabled for "1" or for "true" in any case; anything else,
                // including a missing value, gives "0".
                string enabled = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_ENABLED);
                string result =
                    (!String.IsNullOrEmpty(enabled) &&
                     ("1".Equals(enabled)  ||
                      "true".Equals(enabled, StringComparison.CurrentCultureIgnoreCase))) ? "1" : "0";

                return Rest(new { result = result, Id = id });
            }
            else if (action != null && "autoSubmit".Equals(action))
            {
                // Refuses unless the same setting is enabled, and only then queues the submission
                // for contentId.
                string enabled = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_ENABLED);
                if (String.IsNullOrWhiteSpace(enabled) || (!"1".Equals(enabled) &&
                                                           !"true".Equals(enabled, StringComparison.CurrentCultureIgnoreCase)))
                {
                    return Rest(new { status = 400, message = "AutoSubmission is not enabled", Id = id });
                }
                try
                {
                    autoSubmit(contentId);
                    var result = "111";
                    return Rest(new { result = result, Id = id });
                }
                catch (Exception e)
                {
                    return Rest(new { status = 400, message = e.Message, Id = id });
                }
            }
            else if (action != null && "translateProject".Equals(action))
            {
                // projectId must parse as an int for the CMS project lookup; a parse failure here
                // is not caught.
                var pRec = projectRepository.Get(Int32.Parse(projectId));

                var projectItems = projectRepository.ListItems(Int32.Parse(projectId)).Select(pi => pi.ContentLink);
                // An empty CMS project gets an HTTP 400 status result, not a body with a status
                // field as the other branches return.
                if (projectItems.Count() == 0)
                    return new EPiServer.Shell.Services.Rest.RestStatusCodeResult(HttpStatusCode.BadRequest, "Please add items for translation");

                string projectName = pRec.Name;
                // The new project is named after the CMS project. CreateNewTranslationProject may
                // already set its source locale from the job locale setting, which is why
                // locSource is read only after it returns.
                var tp = CreateNewTranslationProject(projectName, null);

                var repos = ServiceLocator.Current.GetInstance<IContentRepository>(); 
                var verRepos = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

                var customRefs = new List<TalbeRio.Translation.Core.CustomProjectReference>();
                string locSource = Core.Manager.getLocaleSource(tp);
                // Items rejected by getContentType, or whose loaded version's language branch
                // differs from the project source locale, are logged at level 3 and skipped
                // without stopping the job. No fallback check is made here. An item with no
                // version or no language branch is kept.
                foreach (ContentReference cr1 in projectItems)
                {
                    if (cr1 != null)
                    {
                        var content1 = repos.Get<IContent>(cr1);
                        var itemType = getContentType(content1);
                        if (itemType == null)
                        {
                            Core.Manager.log(3, "Item type of content " + cr1 + " is not allowed to be added to job", "CreateJobFromProject");
                            continue;
                        }
                        var inlangVer1 = verRepos.Load(cr1);
                        if (inlangVer1 != null)
                        {
                            string lbl = inlangVer1.LanguageBranch;
                            if (lbl != null)
                            {
                                //As load version for particular locale is not supported in this case. we have to compare locale before adding object to list.
                                if (!lbl.Equals(locSource))
                                {
                                    Core.Manager.log(3, "Content " + cr1 + " is not allowed to be added to job because entry locale '" + lbl + "' does not match job locale '" + locSource + "'", "CreateJobFromProject");
                                    continue;
                                }
                            }
                        }
                        customRefs.Add(new TalbeRio.Translation.Core.CustomProjectReference() { Name = content1.Name, ContentReference = cr1.ToString() });
                    }
                }
                // Accepted items are stored as CustomReferences rather than in the ReferenceList.
                // The project is published, and the reply carries the saved reference.
                tp.CustomReferences = JsonConvert.SerializeObject(customRefs);
                ContentReference ppReference = contentRepository.Save(tp, SaveAction.Publish, AccessLevel.NoAccess);
                return Rest(new { result = ppReference, Id = id });
            }
            else
            {
                // Unknown actions get a fixed result string with no status field.
                var result = "222";
                return Rest(new { result = result, Id = id });
            }


        }
        /// <summary>
        /// Builds a TranslationProjectDataModel and a TranslationProjectSerialized for one content
        /// item from the auto-submission settings and hands both to the background job manager. No
        /// translation project content is saved here. contentId must parse as a ContentReference.
        /// </summary>
        private void autoSubmit(string contentId)
        {
            var repos = ServiceLocator.Current.GetInstance<IContentRepository>();
            var content = repos.Get<IContent>(ContentReference.Parse(contentId));

            // Settings are fetched once and passed to each getGLSettingValue call below.
            var glSettings = Core.Manager.getGLSettings();
            var selectedSourceLanguage = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_SOURCE, glSettings);
            var selectedTargetLanguages = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_TARGET, glSettings);
            var selectedRefContentType = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_REFS, glSettings);

            var tp = new TranslationProjectDataModel {ContentLink = null};
            // The name is the content name, "_", MMdd, "_", HHmm, each part zero-padded. For
            // example, "Home" on March 5 at 09:07 gives "Home_0305_0907". AddToNewJob, AddToJob
            // and AddToJobUi build names the same way.
            tp.Name = content.Name + "_" +
                      (System.DateTime.Now.Month < 10 ? "0" : "") + System.DateTime.Now.Month +
                      (System.DateTime.Now.Day < 10 ? "0" : "") + System.DateTime.Now.Day + "_" +
                      (System.DateTime.Now.Hour < 10 ? "0" : "") + System.DateTime.Now.Hour +
                      (System.DateTime.Now.Minute < 10 ? "0" : "") + System.DateTime.Now.Minute;
            tp.SourceLocale = selectedSourceLanguage;
            tp.TargetLocales = selectedTargetLanguages;
            tp.ProjectTicket = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_PROJECT, glSettings);
            // The due date comes from GetDefaultDueDate applied to the configured due setting.
            tp.DueDate = Core.TranslationProject.GetDefaultDueDate(Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_DUE, glSettings));

            // Unchanged content is included when the setting is "1", or "true" in any case.
            tp.IncludeUnchangedContent =
                ("1".Equals(Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_UNCHANGED, glSettings)) ||
                 "true".Equals(Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_UNCHANGED, glSettings),
                     StringComparison.CurrentCultureIgnoreCase));
            // Referenced content is included whenever a reference content type is configured, and
            // that type string is passed on as is.
            tp.IncludeReferencedContent = !String.IsNullOrWhiteSpace(selectedRefContentType);
            tp.RefContentType = selectedRefContentType;
            tp.IncludeProductVariations = false;
            tp.IncludeExpiredSource = true;
            tp.IncludeExpiredTarget = true;
            tp.IncludeDuplicateRequest = true;
            tp.IncludeChildItems = false;
            tp.ExcludeExpiredChilds = true;
            tp.ExcludeExpiredReferences = true;
            tp.ExcludeItems = null;
            tp.Instructions = "";
            tp.PostTranslationAction = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_POST_ACTION, glSettings);

            tp.ReferencedContent = contentId;
            string selectedDepthStr = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_DEPTH, glSettings);
            int selectedDepth = 1;
            // TryParse sets its output to 0 on failure, so the default has to be restored. "3"
            // gives depth 3, while "" or a missing value gives 1.
            if (!int.TryParse(selectedDepthStr, out selectedDepth))
            {
                selectedDepth = 1;
            }

            tp.RefDepth = selectedDepth;
            tp.SubmissionPrefix = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_AUTOSUB_PREFIX, glSettings);

            // CreatedBy is the name of the current principal's identity.
            tp.CreatedBy = PrincipalInfo.CurrentPrincipal.Identity.Name;

            // The serialized project mirrors the data model's settings. Its custom references hold
            // only this one item, with contentId exactly as received.
            var project = new TalbeRio.Translation.Core.TranslationProjectSerialized();


            project.CustomAttributes = null;
            List<TalbeRio.Translation.Core.CustomProjectReference> customRefs = new List<TalbeRio.Translation.Core.CustomProjectReference>();
            customRefs.Add(new TalbeRio.Translation.Core.CustomProjectReference() { Name = content.Name, ContentReference = contentId });
            project.CustomReferences = JsonConvert.SerializeObject(customRefs);
            project.DueDate = tp.DueDate;
            project.ExcludeExpiredChilds = true;
            project.ExcludeExpiredReferences = true;
            project.ExcludeItems = null;
            project.IncludeChildItems = false;
            project.IncludeDuplicateRequest = true;
            project.IncludeExpiredSource = true;
            project.IncludeExpiredTarget = true;
            project.IncludeReferencedContent = tp.IncludeReferencedContent;
            project.PostTranslationAction = tp.PostTranslationAction;
            project.SourceLocale = tp.SourceLocale;
            project.TargetLocales = tp.TargetLocales;
            project.ReferenceDepth = tp.RefDepth;
            project.ProjectTicket = tp.ProjectTicket;
            project.IncludeUnchangedContent = tp.IncludeUnchangedContent;

            // A fresh Guid identifies this submission session.
            Guid submissionGuid = Guid.NewGuid();

            // TranslationProjectId is set to the submitted content's link, since no project
            // content exists for this submission. Targets are split on commas, so "de,fr" gives
            // ["de", "fr"]. The target setting has to be non-null for Split to run.
            var jobDetails = new TalbeRio.Translation.Core.SubmissionData { TranslationProjectId = content.ContentLink.ToString(),
                selectedSourceLanguage = selectedSourceLanguage,
                selectedTargetLanguages = selectedTargetLanguages.Split(',').ToList(),
                CurrentProject = tp,
                CurrentSession = submissionGuid,
                Status = 0, 
                Project = project,
                CustomAttributes = null
            };

            // Hands the submission to the background job manager resolved from the service
            // locator.
            ServiceLocator.Current.GetInstance<IBackgroundJobManager>().SendProjectItem(jobDetails);
        
        }

        /// <summary>
        /// Creates a dated project for one item, checks the item's locale against it, appends the
        /// item to CustomReferences and publishes the project. Throws when getContentType rejects
        /// the item, when the locale differs with no fallback allowing it, or when no version can
        /// be loaded.
        /// </summary>
        private TranslationProject AddToNewJob(string contentId)
        {
            var repos = ServiceLocator.Current.GetInstance<IContentRepository>();
            var itemAsRef = ContentReference.Parse(contentId);
            var versionlessRef = itemAsRef.ToReferenceWithoutVersion().ToString();
            var content = repos.Get<IContent>(ContentReference.Parse(contentId));
            var itemType = getContentType(content);
            if (itemType == null)
            {
                //Item type is not related to job
                throw new Exception("Item type is not allowed to be added to job");
            }

            string projectName = content.Name + "_" +
                (System.DateTime.Now.Month < 10 ? "0" : "") + System.DateTime.Now.Month +
                (System.DateTime.Now.Day < 10 ? "0" : "") + System.DateTime.Now.Day + "_" +
                (System.DateTime.Now.Hour < 10 ? "0" : "") + System.DateTime.Now.Hour +
                (System.DateTime.Now.Minute < 10 ? "0" : "") + System.DateTime.Now.Minute;
            var tp = CreateNewTranslationProject(projectName, null);

            var verRepos = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            ContentVersion itemVer = verRepos.Load(itemAsRef);
            if (itemVer != null)
            {
                string iLangBr = itemVer.LanguageBranch;
                if (iLangBr != null)
                {
                    // An item in another language branch is accepted only when the content's
                    // language settings for the project's source branch list the item's branch as
                    // a fallback. Example: source "en", item "sv", and settings for "en" with
                    // fallback ["sv"] means accepted; no settings at all means an exception.
                    if (!iLangBr.Equals(Core.Manager.getLocaleSource(tp)))
                    {

                        //As load version for particular locale is not supported in this case. we have to compare locale before loading content.
                        var enabledLanguageSettings = ContentLanguageSettingsHandler.Instance.Get(itemAsRef);
                        bool fallbackLocaleEnabled = false;
                        if (enabledLanguageSettings != null && enabledLanguageSettings.Count() > 0)
                        {
                            foreach (var language in enabledLanguageSettings)
                            {
                                if (language.LanguageBranch.Equals(Core.Manager.getLocaleSource(tp))
                                    && language.LanguageBranchFallback != null && language.LanguageBranchFallback.Length > 0
                                    && language.LanguageBranchFallback.Contains(iLangBr))
                                    fallbackLocaleEnabled = true;
                            }

                        }
                        if (!fallbackLocaleEnabled)
                        {
                            throw new Exception("You can only add contents with locale '" + Core.Manager.getLocaleSource(tp) + "'");
                        }
                    }
                }
                // Existing references are kept and the new item is appended after them, with
                // contentId stored as given.
                List<TalbeRio.Translation.Core.CustomProjectReference> customRefs = new List<TalbeRio.Translation.Core.CustomProjectReference>();
                if (!String.IsNullOrWhiteSpace(tp.CustomReferences))
                {
                    var currRefs = (List<TalbeRio.Translation.Core.CustomProjectReference>)JsonConvert.DeserializeObject(tp.CustomReferences, typeof(List<TalbeRio.Translation.Core.CustomProjectReference>));
                    customRefs.AddRange(currRefs);
                }
                customRefs.Add(new TalbeRio.Translation.Core.CustomProjectReference() { Name = content.Name, ContentReference = contentId });
                tp.CustomReferences = JsonConvert.SerializeObject(customRefs);
            }
            else
            {
                throw new Exception("Could not get content version of '" + contentId + "'");
            }

            // Published on top of the saved draft from CreateNewTranslationProject; the in-memory
            // tp is returned.
            ContentReference ppReference = contentRepository.Save(tp, SaveAction.Publish, AccessLevel.NoAccess);
            return tp;
        }

        private TalbeRio.Translation.Core.TranslationProject RemoveFromJob(string pid, string contentId)
        {
            //translation project exists
            TalbeRio.Translation.Core.TranslationProject tp;
            tp = TalbeRio.Translation.Core.Manager.GetTranslationProject(pid);

            List<Core.CustomProjectReference> customRefs = new List<Core.CustomProjectReference>();

            Core.Manager.log("tp1:" + tp.ContentLink?.ToString());
            if (!string.IsNullOrWhiteSpace(tp.CustomReferences))
            {
                //ref exists?
                var currRefs = (List<Core.CustomProjectReference>)JsonConvert.DeserializeObject(tp.CustomReferences, typeof(List<Core.CustomProjectReference>));
                var refExisting = currRefs.Find(delegate (Core.CustomProjectReference x)
                {
                    return x.ContentReference.Equals(contentId);
                });
                if (refExisting != null)
                {
                    tp = (Core.TranslationProject)tp.CreateWritableClone(); 
                    currRefs.Remove(refExisting);
                    tp.CustomReferences = JsonConvert.SerializeObject(currRefs);
                    contentRepository.Save(tp, SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                    Core.Manager.log(2, "Item '" + contentId + "' removed from job " + tp.Name, "RemoveFromJob");
                }
            }

            return tp;
        }
        /// <summary>
        /// Adds one item to the project pid, or to a new dated project when pid is blank, then
        /// publishes the project. The reference form decides where the item goes: a versioned
        /// reference that is not the published version in the project's source locale goes to
        /// CustomReferences; any other reference goes to the ReferenceList content area.
        /// </summary>
        private TranslationProject AddToJob(string pid, string contentId)
        {
            //translation project exists
            string projectId = pid;
            var itemAsRef = ContentReference.Parse(contentId);
            var versionlessRef = itemAsRef.ToReferenceWithoutVersion().ToString();
            var repos = ServiceLocator.Current.GetInstance<IContentRepository>();
            var content = repos.Get<IContent>(itemAsRef);
            var itemType = getContentType(content);
            if (itemType == null)
            {
                //Item type is not related to job
                throw new Exception("Item type is not allowed to be added to job");
            }
            TranslationProject tp;
            // A blank id creates and saves a new project, which is then reloaded by its ID like an
            // existing one.
            if (string.IsNullOrWhiteSpace(projectId))
            {
                string projectName = content.Name + "_" +
                (System.DateTime.Now.Month < 10 ? "0" : "") + System.DateTime.Now.Month +
                (System.DateTime.Now.Day < 10 ? "0" : "") + System.DateTime.Now.Day + "_" +
                (System.DateTime.Now.Hour < 10 ? "0" : "") + System.DateTime.Now.Hour +
                (System.DateTime.Now.Minute < 10 ? "0" : "") + System.DateTime.Now.Minute;
                var newTP = CreateNewTranslationProject(projectName, null);
                projectId = newTP.ContentLink.ID.ToString();
            }
            tp = TalbeRio.Translation.Core.Manager.GetTranslationProject(projectId);

            var verRepos = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            ContentVersion itemVer = verRepos.Load(itemAsRef);
            ContentVersion itemPubVer = verRepos.LoadPublished(itemAsRef, Core.Manager.getLocaleSource(tp));
            // Example: contentId "42" equals its versionless form and goes to the ReferenceList.
            // "42_100" goes there too when 42_100 is the published version in the source locale,
            // while a draft "42_101" goes to CustomReferences.
            if (!versionlessRef.Equals(contentId) && (itemPubVer == null || !(itemPubVer.ContentLink.ToString().Equals(contentId))))
            {
                if (itemVer != null)
                {
                    string iLangBr = itemVer.LanguageBranch;
                    if (iLangBr != null)
                    {
                        if (!iLangBr.Equals(Core.Manager.getLocaleSource(tp)))
                        {

                            //As load version for particular locale is not supported in this case. we have to compare locale before loading content.
                            var enabledLanguageSettings = ContentLanguageSettingsHandler.Instance.Get(itemAsRef);
                            bool fallbackLocaleEnabled = false;
                            if (enabledLanguageSettings != null && enabledLanguageSettings.Count() > 0)
                            {
                                foreach (var language in enabledLanguageSettings)
                                {
                                    if (language.LanguageBranch.Equals(Core.Manager.getLocaleSource(tp))
                                        && language.LanguageBranchFallback != null && language.LanguageBranchFallback.Length > 0
                                        && language.LanguageBranchFallback.Contains(iLangBr))
                                        fallbackLocaleEnabled = true;
                                }

                            }
                            if (!fallbackLocaleEnabled)
                            {
                                throw new Exception("You can only add contents with locale '" + Core.Manager.getLocaleSource(tp) + "'");
                            }
                        }
                    }
                    // Cloned before CustomReferences is rewritten, because the loaded project is
                    // read-only. The new item is appended to the existing references.
                    tp = (TranslationProject)tp.CreateWritableClone();
                    List<TalbeRio.Translation.Core.CustomProjectReference> customRefs = new List<TalbeRio.Translation.Core.CustomProjectReference>();
                    if (!String.IsNullOrWhiteSpace(tp.CustomReferences))
                    {
                        var currRefs = (List<TalbeRio.Translation.Core.CustomProjectReference>)JsonConvert.DeserializeObject(tp.CustomReferences, typeof(List<TalbeRio.Translation.Core.CustomProjectReference>));
                        customRefs.AddRange(currRefs);
                    }
                    customRefs.Add(new TalbeRio.Translation.Core.CustomProjectReference() { Name = content.Name, ContentReference = contentId });
                    tp.CustomReferences = JsonConvert.SerializeObject(customRefs);
                }
                else
                {
                    throw new Exception("Could not get content version of '" + contentId + "'");
                }
            }
            else
            {
                // A missing content area is created on a writable clone. Otherwise existing items
                // are compared without versions, so adding "42_101" when "42" is already listed
                // throws "Item already exists in job".
                if (tp.ReferenceList == null)
                {
                    tp = (TranslationProject)tp.CreateWritableClone();
                    tp.ReferenceList = new ContentArea();
                }
                else
                {
                    foreach (ContentAreaItem cai in tp.ReferenceList.Items)
                    {
                        if (versionlessRef.Equals(cai.ContentLink.ToReferenceWithoutVersion().ToString()))
                        {
                            throw new Exception("Item already exists in job");
                        }
                    }
                    tp = (TranslationProject) tp.CreateWritableClone();
                }

                // The item is stored with its reference as given, including any version part.
                tp.ReferenceList.Items.Add(new ContentAreaItem() { ContentLink = itemAsRef });
            }

            // Saved with Publish, unlike AddToJobUi, which saves with ForceCurrentVersion.
            contentRepository.Save(tp, SaveAction.Publish, AccessLevel.NoAccess);
            Core.Manager.log(2, "Item " + content.Name + "(" + contentId + ") added to job " + tp.Name, "AddToJob");

            return tp;
        }

        /// <summary>
        /// Always records the item in CustomReferences and saves with ForceCurrentVersion. Blank
        /// pid creates a new dated project first. Load failures are rethrown with a message asking
        /// the caller to check the reference.
        /// </summary>
        private object AddToJobUi(string pid, string contentId)
        {
            //translation project exists
            string projectId = pid;
            var itemAsRef = ContentReference.Parse(contentId);
            var versionlessRef = itemAsRef.ToReferenceWithoutVersion().ToString();

            Core.Manager.log("addToJobUI " + contentId + ":" + versionlessRef);
            var repos = ServiceLocator.Current.GetInstance<IContentRepository>();
            IContent content = null;
            // Wraps a failed content load in a new exception that repeats the original message, so
            // the reply tells the caller which reference was wrong.
            try
            {
                content = repos.Get<IContent>(itemAsRef);
            }
            catch (Exception e)
            {
                throw new Exception("Reference '" + contentId + "' not found, please check that the value is correct. " + e.Message);
            }
            if (content == null)
            {
                throw new Exception("Reference '" + contentId + "' not found, please check that the value is correct");
            }
            var itemType = getContentType(content);
            if (itemType == null)
            {
                //Item type is not related to job
                throw new Exception("Item type is not allowed to be added to job");
            }
            TranslationProject tp;
            if (string.IsNullOrWhiteSpace(projectId))
            {
                string projectName = content.Name + "_" +
                (System.DateTime.Now.Month < 10 ? "0" : "") + System.DateTime.Now.Month +
                (System.DateTime.Now.Day < 10 ? "0" : "") + System.DateTime.Now.Day + "_" +
                (System.DateTime.Now.Hour < 10 ? "0" : "") + System.DateTime.Now.Hour +
                (System.DateTime.Now.Minute < 10 ? "0" : "") + System.DateTime.Now.Minute;
                projectId = CreateNewTranslationProject(projectName, null).ContentLink.ID.ToString();
            }
            tp = TalbeRio.Translation.Core.Manager.GetTranslationProject(projectId);
            // The project's source locale is read once and reused for every comparison below.
            string projLocale =  TalbeRio.Translation.Core.Manager.getLocaleSource(tp);
            var verRepos = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            ContentVersion itemVer = verRepos.Load(itemAsRef);
            if (itemVer != null)
            {
                string iLangBr = itemVer.LanguageBranch;
                if (iLangBr != null)
                {
                    if (!iLangBr.Equals(projLocale))
                    {
                        //As load version for particular locale is not supported in this case. we have to compare locale before loading content.
                        var enabledLanguageSettings = ContentLanguageSettingsHandler.Instance.Get(itemAsRef);
                        bool fallbackLocaleEnabled = false;
                        if (enabledLanguageSettings != null && enabledLanguageSettings.Count() > 0)
                        {
                            foreach (var language in enabledLanguageSettings)
                            {
                                if (language.LanguageBranch.Equals(projLocale)
                                    && language.LanguageBranchFallback != null && language.LanguageBranchFallback.Length > 0
                                    && language.LanguageBranchFallback.Contains(iLangBr))
                                    fallbackLocaleEnabled = true;
                            }

                        }
                        if (!fallbackLocaleEnabled)
                        {
                            throw new Exception("You can only add contents with locale '" + projLocale + "'");
                        }
                    }
                }
                // If the stored references cannot be parsed, the problem is logged at level 2 and
                // they are dropped, so the saved list holds only the new item.
                List<TalbeRio.Translation.Core.CustomProjectReference> customRefs = new List<TalbeRio.Translation.Core.CustomProjectReference>();
                if (!string.IsNullOrWhiteSpace(tp.CustomReferences))
                {
                    try
                    {
                        var currRefs = (List<TalbeRio.Translation.Core.CustomProjectReference>)JsonConvert.DeserializeObject(tp.CustomReferences, typeof(List<TalbeRio.Translation.Core.CustomProjectReference>));
                        customRefs.AddRange(currRefs);
                    } catch (Exception) { 
                        Core.Manager.log(2, "Problem parsing customReference '" + tp.CustomReferences + "'. Ignoring", "AddToJob");
                    }
                }
                customRefs.Add(new TalbeRio.Translation.Core.CustomProjectReference() { Name = content.Name, ContentReference = contentId });
                tp = (Core.TranslationProject) tp.CreateWritableClone();
                tp.CustomReferences = JsonConvert.SerializeObject(customRefs);

                contentRepository.Save(tp, SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                Core.Manager.log(2, "Item " + content.Name + "(" + contentId + ") added to job " + tp.Name, "AddToJob");
                // This branch returns the list already serialized to a JSON string, while the
                // branch with no loaded version returns the list object itself.
                return JsonConvert.SerializeObject(customRefs);
            }
            else
            {
                // With no loadable version, the locale check is skipped and the item is appended
                // anyway.
                List<TalbeRio.Translation.Core.CustomProjectReference> customRefs = new List<TalbeRio.Translation.Core.CustomProjectReference>();
                if (!string.IsNullOrWhiteSpace(tp.CustomReferences))
                {
                    var currRefs = (List<TalbeRio.Translation.Core.CustomProjectReference>)JsonConvert.DeserializeObject(tp.CustomReferences, typeof(List<TalbeRio.Translation.Core.CustomProjectReference>));
                    customRefs.AddRange(currRefs);
                }
                customRefs.Add(new TalbeRio.Translation.Core.CustomProjectReference() { Name = content.Name, ContentReference = contentId });
                tp = (Core.TranslationProject) tp.CreateWritableClone();
                tp.CustomReferences = JsonConvert.SerializeObject(customRefs);

                contentRepository.Save(tp, SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                Core.Manager.log(2, "Item " + content.Name + "(" + contentId + ") added to job " + tp.Name, "AddToJob");
                return customRefs;
            }
        }
        /// <summary>
        /// Recombines the three values into the colon form handleAction expects, in the order
        /// content, project, action: projectId "17", contentId "42_100" and action "addToJob" give
        /// "42_100:17:addToJob".
        /// </summary>
        [HttpPost]
        public ActionResult Post(string projectId, string contentId, string action)
        {
            TalbeRio.Translation.Core.Manager.log(2, "Post to store:" + projectId + "," + contentId + "," + action, "TranslateProjectStorePost");
            return handleAction(contentId+":"+projectId+":"+action);
        }

        /// <summary>
        /// Creates and saves a translation project under TranslationRoot, then possibly saves it
        /// again with a source locale taken from its own language branch, and again with a single
        /// available target. Returns the writable clone, whose ContentLink was set by the first
        /// save.
        /// </summary>
        private TranslationProject CreateNewTranslationProject(string projectName, IEnumerable<ContentReference> projectItems)
        {
            // The default instance is read-only, so a writable clone is named and filled.
            // SaveAction.Default stores it without publishing.
            TranslationProject tp = this.contentRepository.GetDefault<TranslationProject>(TranslationProjectService.TranslationRoot).CreateWritableClone() as TranslationProject;
            tp.Name = projectName;
            if (projectItems != null)
            {
                foreach (ContentReference item in projectItems)
                {
                    if (tp.ReferenceList == null)
                    {
                        tp.ReferenceList = new ContentArea();
                    }
                    tp.ReferenceList.Items.Add(new ContentAreaItem() { ContentLink = item });
                }
            }
            // This first save supplies the content reference whose version is loaded below to
            // learn the project's language branch.
            ContentReference projectRef = contentRepository.Save(tp, SaveAction.Default, AccessLevel.NoAccess);

            var jlad = Core.Manager.getGLSettingValue(Common.Constants.GLSETTING_JOB_LOCALE_AS_DEFAULT);
            if (jlad != null)
            {
                // Only "true" or "1", in any case, applies the project's own language branch as
                // the source locale.
                if (jlad.Equals("true", StringComparison.CurrentCultureIgnoreCase) || jlad.Equals("1", StringComparison.CurrentCultureIgnoreCase))
                {
                    var verRepos = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
                    ContentVersion refVer = verRepos.Load(projectRef);
                    if (refVer != null)
                    {

                        string jobLocale = refVer.LanguageBranch;
                        if (jobLocale != null)
                        {
                            if (!jobLocale.Equals(Core.Manager.getLocaleSource(tp)))
                            {
                                var srcLangs = Core.Manager.getSourceLanguages();
                                // Maps the branch to its PDLanguageLocale, falling back to the
                                // branch itself. "sv" mapped to "sv-SE" gives "sv:sv-SE"; an
                                // unmapped "sv" gives "sv:sv".
                                string prj_src_lang = jobLocale;
                                if (srcLangs != null)
                                {
                                    prj_src_lang =
                                    srcLangs.Where(l => l.EPiLanguageLocale.Equals(jobLocale)).Select(l => l.PDLanguageLocale).FirstOrDefault();
                                }
                                prj_src_lang = string.IsNullOrWhiteSpace(prj_src_lang) ? jobLocale : prj_src_lang;

                                tp.Locale.SourceLocale = jobLocale+":"+ prj_src_lang;
                                contentRepository.Save(tp, SaveAction.Default, AccessLevel.NoAccess);
                            }
                        }
                    }
                }
            }

            // if only one target for source in project, set default to it .....
            // attempt anyway regardless of AS_SOURCE setting .....
            try
            {
                // Same single-target selection as in Get, done on the in-memory clone without a
                // reload. Any exception is logged at level 3 and the project is returned without a
                // default target.
                IEnumerable<GLProject> glProjects = glProjectRepository.Service.GetProjects();
                var ticket = tp.Locale.ProjectTicket;
                if (!String.IsNullOrWhiteSpace(ticket))
                {
                    var test = (GLProject)JsonConvert.DeserializeObject(ticket, typeof(GLProject));
                    ticket = test.Ticket;
                }
                GLProject prj =
                    glProjects
                    .Where(p => p.Ticket.Equals(ticket))
                    .FirstOrDefault();
                var langMaps = Core.Manager.getSourceLanguages();
                var targetLangMaps = Core.Manager.getTargetLanguages();
                var prSource = tp.Locale.SourceLocale;
                if (!String.IsNullOrWhiteSpace(prSource))
                {
                    prSource = prSource.Split(':')[0];
                }
                var source = langMaps.Where(s => s.EPiLanguageLocale.Equals(prSource)).FirstOrDefault();
                if (prj != null && source != null)
                {
                    IEnumerable<string> pdTargetLangs = prj.LanguageDirections.Where(ld => ld.SourceLanguage.Equals(source.PDLanguageLocale)).Select(ld => ld.TargetLanguage);
                    var validTargetLangMaps = targetLangMaps.Where(tl => pdTargetLangs.Contains(tl.PDLanguageLocale)).ToList();
                    if (validTargetLangMaps.Count == 1)
                    {
                        tp.Locale.TargetLocales = validTargetLangMaps[0].EPiLanguageLocale + ":" + validTargetLangMaps[0].PDLanguageLocale;
                        var projRef = this.contentRepository.Save(tp, SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                        Core.Manager.log(1, "Auto-setting target locale to " + validTargetLangMaps[0].EPiLanguageLocale + " for project " + tp.Name + "(" + projRef + ")", "Store.Get()");                    
                    }
                }
            }
            catch (Exception e)
            {
                Core.Manager.log(3, "Error checking single-target-language.", "Store.GET(" + projectName + ")", e, null);
            }

            return tp;
        }

        /// <summary>
        /// Returns null for TranslationProject and TranslationRoot content and "ok" for any other
        /// non-null content. All callers in this class only test the result for null.
        /// </summary>
        private string getContentType(IContent content2)
        {
            if (content2 != null)
            {
                // Is it a project item?
                if (content2 is TranslationProject || content2 is TranslationRoot)
                {
                    //Item cannot be added to job
                    return null;
                }
            }
            if (content2 != null)
            {
                return "ok";
            }
            // It is a catalog item
            if (content2.ContentLink.ToString().EndsWith("_CatalogContent"))
            {
                string contentType = content2.GetType().BaseType.BaseType != null ? content2.GetType().BaseType.BaseType.ToString() : "";
                if (contentType.IndexOf("ProductContent") >= 0)
                {
                    return "Product";
                }
                else if (contentType.IndexOf("VariationContent") >= 0)
                {
                    return "Variation";
                }
                else if (contentType.IndexOf("PackageContent") >= 0)
                {
                    return "Package";
                }
                else if (contentType.IndexOf("BundleContent") >= 0)
                {
                    return "Bundle";
                }
                else
                {
                    return "Node";
                }
            }
            try
            {
                // Or is it CMS page/media item?
                if (content2 is EPiServer.Core.PageData)
                {
                    return "Page";
                }
                else if (content2 is EPiServer.Core.MediaData)
                {
                    return "Media";
                }
                else if (content2 is EPiServer.Core.BlockData)
                {
                    return "Block";
                }
            }
            catch (Exception)
            {
                //Item type cannot be determined
                return null;
            }
            return null;
        }
    }
}
