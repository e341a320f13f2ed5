/*
 * Drives a multi-step web wizard that turns one selected content item into a translation
 * submission. On the first request it creates a GUID work id, keeps it in the sessionWorkId
 * control, and uses it as the key into a static, lock-guarded dictionary of WizardData; later
 * postbacks and background delegates read and write that dictionary. Page_Load loads the
 * configuration, the selected content, the projects from the GLExchange client and the language
 * lists. Entering the second step starts a background walk over the root, its children, content
 * referencing it, variations and referenced content, filling projectItems3 and counters while a
 * timer postback polls until isFinished and then binds a grid of per-language checkboxes.
 * Finishing copies the grid state back, snapshots the form into WizardData and creates the job on
 * another background delegate, optionally pushing it through a ScheduledJob.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using TalbeRio.Translation.Core;
using System.Drawing;
using EPiServer.DataAbstraction;
using System.Text.RegularExpressions;
using EPiServer.ServiceLocation;
using System.Web.Security;
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.Web;
using EPiServer.SpecializedProperties;
using EPiServer.Security;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.uidata;
using TalbeRio.Translation.Service;
using log4net;
using System.Configuration;
using TalbeRio.Connect;
using TalbeRio.Connect.Model;
using System.Web.Configuration;
using MethodInvoker = System.Windows.Forms.MethodInvoker;
using Project = TalbeRio.Connect.Model.Project;

namespace TalbeRio.Translation.ui
{
    public partial class SubmissionWizard : System.Web.UI.Page
    {
        /*
         * this dictionary contains wizards for all users (per session)
         */
        private static Dictionary<String, WizardData> wizardDataDic = null;

        /// <summary>
        /// Guards every read and write of wizardDataDic. It is static because the dictionary is
        /// shared by all page instances and by the background delegates started in StepChanged and
        /// WizardFinished, which update the same entries while later requests read them.
        /// </summary>
        private static readonly object wizardDataLock = new object();

        /// <summary>
        /// Resolves the entry for this page's work id. It only finds this wizard's data after
        /// Page_Load has set sessionId, or after a postback has brought the id back in the
        /// sessionWorkId control.
        /// </summary>
        private WizardData getWizardData()
        {
            return getWizardData(sessionId);
        }

        /// <summary>
        /// Get-or-create. The dictionary is created on first use, and an unknown key gets a fresh
        /// WizardData. So a key that was expired or removed by cleanWizardData yields an empty
        /// wizard state rather than an error.
        /// </summary>
        private WizardData getWizardData(String guid)
        {
            lock (wizardDataLock)
            {
                if (wizardDataDic == null)
                {
                    wizardDataDic = new Dictionary<string, WizardData>();
                }

                if (!wizardDataDic.ContainsKey(guid))
                {
                    wizardDataDic.Add(guid, new WizardData());
                }
                return wizardDataDic[guid];
            }
        }

        /// <summary>
        /// Stores the given data under the current work id; the indexer adds the key if it is
        /// absent. This relies on getWizardData having created the dictionary earlier in the
        /// request.
        /// </summary>
        private void updateWizardData(WizardData data)
        {
            lock (wizardDataLock)
            {
                wizardDataDic[sessionId] = data;
            }
        }

        /// <summary>
        /// Drops the current wizard's entry. Dictionary.Remove returns false for a missing key
        /// instead of throwing, so calling it twice is harmless.
        /// </summary>
        private void cleanWizardData()
        {
            lock (wizardDataLock)
            {
                wizardDataDic.Remove(sessionId);
            }
        }

        /// <summary>
        /// Removes an entry by explicit key. Used by the expiry sweep in Page_Load to clear other
        /// users' stale wizards.
        /// </summary>
        private void cleanWizardData(String key)
        {
            lock (wizardDataLock)
            {
                wizardDataDic.Remove(key);
            }
        }

        /// <summary>
        /// The work id lives in a page control so it comes back with every postback of this page.
        /// Two browser windows that open the wizard get separate ids and therefore separate
        /// WizardData entries.
        /// </summary>
        private String sessionId { get { return sessionWorkId.Text; } set { sessionWorkId.Text = value; } }

        /// <summary>
        /// Static, so one array is shared by every user and request. Each new wizard load
        /// overwrites it, and setDefaultValues and bindLanguages read whatever was stored last.
        /// </summary>
        public static Project[] projects { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Added on every request because control attributes set here are rebuilt each time;
            // the client function limits the instructions box while typing.
            transInstruction.Attributes.Add("onkeyup", "return isMaxLength(this);");

            // First-request setup only: expire old wizards, create a work id, load configuration,
            // content and projects, then fill the defaults and language lists. Any failure shows a
            // message in Label3 on the ProjectFiles step and returns early, skipping the remaining
            // setup.
            if (!IsPostBack)
            {
                Manager.log(2, "Starting New project wizard", "EditProject.Page_Load()");

                //remove sessions older than 8 hours
                if (wizardDataDic != null)
                {
                    // Expired keys are collected first and removed afterwards, because removing
                    // entries while enumerating Keys throws InvalidOperationException.
                    List<String> expiredSessions = new List<string>();
                    lock (wizardDataLock)
                    {
                        foreach (String key in wizardDataDic.Keys)
                        {
                            // Example: a wizard created at 09:00 expires at 17:00; from 17:00 on,
                            // CompareTo returns a negative value and the key is swept on the next
                            // fresh wizard load.
                            DateTime expires = wizardDataDic[key].createTime.AddHours(8);
                            if (expires.CompareTo(DateTime.Now) < 0)
                            {
                                expiredSessions.Add(key);
                            }
                        }
                    }
                    foreach (String key in expiredSessions)
                    {
                        Manager.log(1, "Cleaning session " + key, "PageLoad");
                        // cleanWizardData takes the lock again for each key, so removal happens
                        // outside the loop that enumerated the dictionary.
                        cleanWizardData(key);
                    }
                }

                //create session
                Guid guid = Guid.NewGuid();
                // The id must stay a GUID string: createItem, processRoot and createSubmission
                // call Guid.Parse(sessionId) to set workId on items and on the job.
                sessionId = guid.ToString();

                //get wizard data and fill if empty
                WizardData data = getWizardData(sessionId);
                // Step-one state: no progress overlay, no polling timer, only the Next button, and
                // the source-language list locked until chkEnforce is checked.
                overlay.Visible = false;
                Timer1.Enabled = false;

                data.isFinished = false;
                StepNextButton.Visible = true;
                StepPreviousButton.Visible = false;
                FinishButton.Visible = false;
                lstSrcLang.Enabled = false;
                pushToPD.Visible = false;

                //Read parent's page link
                String pageLink = Request.Params["id"];

                //remove dummy number from editor
                if (pageLink.IndexOf(",") > 0)
                {
                    // Keeps everything before the last comma. For example "42_17,99" becomes
                    // "42_17". A comma at position 0 is not stripped because the test is > 0.
                    pageLink = pageLink.Substring(0, pageLink.LastIndexOf(","));
                }

                // selectedId is parsed later with ContentReference.Parse by GetIContent and
                // updateIContent, and updateIContent may replace it with a specific version link.
                data.selectedId = pageLink;

                try
                {
                    // The configuration is kept on WizardData so later steps and the background
                    // creation can read submissionPrefix, skipSummary, pushToPD, cmsProject and
                    // defaultSource.
                    data._config = Manager.getConfiguration();
                }
                catch (Exception ex)
                {
                    Manager.log(5, "Error reading Configurations", "EdiProject.PageLoad", ex);
                    // ProjectFiles is the step used to show Label3 messages, so every fatal setup
                    // error jumps there and ends the request.
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Error reading Configuration";
                    return;
                }

                try
                {
                    // Besides loading the content, GetIContent fills lstSourceContent and
                    // availableLanguages3 the first time. bindLanguages below depends on that list
                    // to decide which source languages to offer.
                    if (GetIContent(ref data) == null)
                    {
                        Wizard1.MoveTo(ProjectFiles);
                        Label3.Text = "Not able to get current content. Try to reselect current content and reopen wizard";
                        Manager.log(4, "Not able to get current content", "Page_Load()");
                        return;
                    }

                    // Breadcrumbs are built only after the content loaded, so a bad id surfaces as
                    // the message above instead of failing here.
                    breadCrumbs.Text = GenerateBreadCrumbs(pageLink);
                }
                catch (Exception ex)
                {
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = ex.Message;
                    Manager.log(4, ex.Message, "Page_Load()");
                    return;
                }

                // Built from the config prefix and the current local time with no zero padding.
                // For example, prefix "Sub" at 14:05 on day 9 of month 3 gives
                // "Sub_3_9_<year>_14_5".
                submissionName.Text = data._config.submissionPrefix + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Year + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute;
                txtUserName.Text = this.Context.User.Identity.Name;
                // Logs the initial name, user and work id, along with how many wizard entries are
                // currently held.
                Manager.log(2, "Initial submission name: " + submissionName.Text + "; User:" + txtUserName.Text + "; session:" + sessionId + "(" + wizardDataDic.Count + ")", "EditProject.Page_Load()");

                // A null client means the connection settings could not be turned into a client,
                // so there is nothing to list projects from.
                GLExchange api = Manager.getPDWSClient();
                if (api == null)
                {
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Not able to get user projects<br /> Configuration is incorrect";
                    return;
                }

                try
                {
                    // The static projects array is replaced only when the service returns at least
                    // one project; otherwise the wizard stops with a message.
                    Project[] prjs = api.getProjects();
                    if (prjs == null || prjs.Length == 0)
                    {
                        Wizard1.MoveTo(ProjectFiles);
                        Label3.Text = "Not able to get user projects<br /> The configured TalbeRio user does not have any projects associated or configuration is incorrect";
                        return;
                    }
                    projects = prjs;
                }
                catch (Exception ex)
                {
                    String msg = "";
                    // Errors are classified by exception type name and by the word "login" in the
                    // message. Anything else shows the raw exception message.
                    if (ex.GetType().Name.Equals("EndpointNotFoundException"))
                    {
                        msg = "Endpoint not found";
                    }
                    else if (ex.Message.ToLower().IndexOf("login") >= 0)
                    {
                        msg = "Incorrect login";
                    }
                    else
                    {
                        msg = ex.Message;
                    }

                    Manager.log(4, "Not able to get user projects. " + msg, "PageLoad");
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Not able to get user projects<br /> " + msg;
                    return;
                }

                // Must run after projects is set, because it fills the project list from that
                // array and selects the configured project.
                setDefaultValues(data);

                // The node, product and variation options only make sense when commerce is
                // installed, so they are hidden otherwise.
                if (!Manager.isCommerceInstalled())
                {
                    includeNodes.Visible = false;
                    includeProducts.Visible = false;
                    includeVariations.Visible = false;
                }

                //save data
                updateWizardData(data);

                // With true, bindLanguages also calls updateIContent for the chosen source
                // language, which can switch selectedId to a specific version of the content.
                bindLanguages(true);

            }
            else
            {
                // GridView columns are added in code by generateGrid and are not kept between
                // requests. Once collection has finished, every postback rebinds the grid so the
                // checkbox columns exist again and WizardFinished can read their posted values.
                WizardData data = getWizardData();
                if (data.isFinished)
                {
                    bindGrid(data);
                }
            }
        }

        /// <summary>
        /// Fills the step-one controls from the static projects, the configuration and the stored
        /// settings. The project list uses the ticket as value, which is what bindLanguages matches
        /// against.
        /// </summary>
        private void setDefaultValues(WizardData data)
        {
            foreach (Project p in projects)
            {
                projectsList.Items.Add(new ListItem(p.name, p.ticket));
            }
            if (String.IsNullOrEmpty(data._config.cmsProject))
            {
                projectsList.SelectedIndex = 0;
            }
            else
            {
                projectsList.SelectedValue = data._config.cmsProject;
            }

            
            skipSecondStep.Checked = false;
            // skipSummary rules: null or "Never" hides the quick-submit box; "Checked" shows it
            // pre-checked; any other value shows it unchecked.
            if (data._config.skipSummary == null || data._config.skipSummary.Equals("Never"))
            {
                skipSecondStep.Visible = false;
            }
            else
            {
                skipSecondStep.Visible = true;
                if (data._config.skipSummary.Equals("Checked"))
                {
                    skipSecondStep.Checked = true;
                }
            }

            // pushToPD is unchecked for null or "0". Any other value, including "1", checks it.
            if (data._config.pushToPD == null || data._config.pushToPD.Equals("0"))
            {
                pushToPD.Checked = false;
            }
            else
            {
                pushToPD.Checked = true;
            }
                        
            foreach (GLSetting setting in Manager.getGLSettings())
            {
                // A setting counts as true only for "1" or "true", compared case-insensitively;
                // every other value, including empty, is false.
                Boolean value = "1".Equals(setting.value, StringComparison.CurrentCultureIgnoreCase) ||
                        "true".Equals(setting.value, StringComparison.CurrentCultureIgnoreCase);

                // Each known setting name maps to one control and unknown names are ignored. If a
                // name appears more than once, the last value read wins.
                if (Constants.GLSETTING_NOT_CANCEL_IF_RESEND.Equals(setting.name))
                {
                    isCancelExisting.Checked = value;
                }
                else if (Constants.GLSETTING_INCL_EXPIRED_SOURCE.Equals(setting.name))
                {
                    excludeExpiredSource.Checked = value;
                }
                else if (Constants.GLSETTING_INCL_EXPIRED_TARGET.Equals(setting.name))
                {
                    excludeExpiredTarget.Checked = value;
                }
                else if (Constants.GLSETTING_INCL_UNCHANGED.Equals(setting.name))
                {
                    CheckDetection.Checked = value;
                }
                else if (Constants.GLSETTING_INCL_CHILD.Equals(setting.name))
                {
                    includeChildren.Checked = value;
                }
                else if (Constants.GLSETTING_INCL_PROD_VARS.Equals(setting.name))
                {
                    includeVariations.Checked = value;
                }
                else if (Constants.GLSETTING_DEPTH_OF_REF.Equals(setting.name))
                {
                    txtRefDepth.Text = setting.value;
                }
                else if (Constants.GLSETTING_DUE_DATE.Equals(setting.name))
                {
                    try
                    {
                        DateTime t;
                        // An absolute M/d/yyyy date is used only if it is not in the past. It
                        // parses to midnight, so today's date is already earlier than now and is
                        // not applied.
                        if (DateTime.TryParseExact(setting.value, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out t))
                        {
                            if (t >= DateTime.Now)
                            {
                                txtDate.Text = setting.value;
                            }
                        }
                        else if (setting.value.Trim().StartsWith("+"))
                        {
                            t = DateTime.Now;
                            String val = setting.value.Trim();
                            String type = val.Substring(val.Length - 1);
                            int length = int.Parse(val.Substring(1, val.Length - 2));
                            if (type.Equals("d", StringComparison.CurrentCultureIgnoreCase))
                            {
                                t = t.AddDays(length);
                            }
                            else if (type.Equals("m", StringComparison.CurrentCultureIgnoreCase))
                            {
                                t = t.AddMonths(length);
                            }
                            else if (type.Equals("h", StringComparison.CurrentCultureIgnoreCase))
                            {
                                t = t.AddHours(length);
                            }
                            // Only the date part is kept, so "+12h" late in the evening rolls over
                            // to tomorrow's date.
                            txtDate.Text = t.ToString("M/d/yyyy");
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.log(3, "Problem setting default DueDate", "WizardPageLoad()", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the source and target language lists for the selected project. A source
        /// language is offered when a configured source mapping matches one of the project's
        /// language directions and the content exists in that EPiServer locale. Targets are the
        /// project's directions that start from the chosen PD source locale.
        /// </summary>
        private void bindLanguages(Boolean updateContent)
        {
            WizardData data = getWizardData();
            /* available languages from mapping */

            String selectedProjectTicket = projectsList.SelectedValue;

            Project selectedProject = null;
            foreach (Project p in projects)
            {
                if (p.ticket.Equals(selectedProjectTicket))
                {
                    selectedProject = p;
                    break;
                }
            }

            if (selectedProject == null)
            {
                // The selected ticket must match one of the static projects loaded in Page_Load,
                // otherwise nothing can be offered.
                throw new Exception("TranslationJob not found");
            }

            List<LangMap> sourceLangs = Manager.getSourceLanguages();
            if (sourceLangs == null)
            {
                Manager.log(5, "No source languages configured", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No source languages configured";
                return;
            }

            /* bind available languages to dropdown list*/
            List<LangPair> langsSource = new List<LangPair>();
            String selectedSourceLang = null;
            String selectedCustomSourceLang = null;
            String firstCustomSourceLang = null;
            String firstPDSourceLang = null;

            // On the first call lstSrcLang is still empty, so the configured defaultSource decides
            // the preselection.
            if (!String.IsNullOrEmpty(lstSrcLang.SelectedValue))
            {
                selectedSourceLang = lstSrcLang.SelectedValue;
            }
            else
            {
                selectedSourceLang = data._config.defaultSource;
            }

            foreach (LangMap sLang in sourceLangs)
            {
                foreach (LanguageDirection ld in selectedProject.languageDirections)
                {
                    // Both tests are case-insensitive: the PD source locale against the mapping,
                    // and the EPiServer locale against the locales the content exists in.
                    if (ld.sourceLanguage.Equals(sLang.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase) &&
                        Manager.containsIgnoreCase(data.availableLanguages3 ,sLang.EPiLanguageLocale))
                    {
                        langsSource.Add(new LangPair(sLang.EPiLanguage, sLang.EPiLanguageLocale));

                        //save selected source language
                        //if page source is not set in target languages, force to use default
                        if (sLang.EPiLanguageLocale.Equals(selectedSourceLang, StringComparison.CurrentCultureIgnoreCase))
                        {
                            selectedCustomSourceLang = ld.sourceLanguage;
                        }

                        //save first source language
                        if (firstCustomSourceLang == null)
                        {
                            firstCustomSourceLang = sLang.EPiLanguageLocale;
                            firstPDSourceLang = ld.sourceLanguage;
                        }
                        // Stops at the first matching direction, so each source mapping is added
                        // at most once even when several directions share that source.
                        break;
                    }
                }
            }

            if (langsSource == null || langsSource.Count <= 0)
            {
                Manager.log(5, "No source languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No source languages found which match PD LanguageDirection";
                return;
            }

            // Fallback when the preferred locale is not offered. For example, with default "de"
            // unavailable and "en" matched first, "en" is selected together with its PD source
            // locale.
            if (selectedCustomSourceLang == null)
            {
                selectedSourceLang = firstCustomSourceLang;
                selectedCustomSourceLang = firstPDSourceLang;
            }

            // With enforce off, the content-version list is cut down to locales that are also
            // valid sources, so the content language and the source language can only be chosen
            // together. The Find here compares case-sensitively, unlike the matching above.
            if (!chkEnforce.Checked)
            {
                List<ListItem> toRemove = new List<ListItem>();

                foreach (ListItem sourceContent in lstSourceContent.Items)
                {
                    LangPair test = langsSource.Find(l => l.Locale.Equals(sourceContent.Value));
                    if (test == null)
                    {
                        toRemove.Add(sourceContent);
                    }
                }

                foreach (ListItem remove in toRemove)
                {
                    lstSourceContent.Items.Remove(remove);
                }
            }
            
            lstSrcLang.DataSource = langsSource;
            lstSrcLang.DataTextField = "Name";
            lstSrcLang.DataValueField = "Locale";
            lstSrcLang.DataBind();

            // Only updates the content-version selection when asked (Page_Load and chkEnforce).
            // Project or source changes keep the user's chosen version.
            if (updateContent)
            {
                if (lstSourceContent.Items.FindByValue(selectedSourceLang) != null)
                {
                    lstSourceContent.SelectedValue = selectedSourceLang;
                }
            }
            if (lstSrcLang.Items.FindByValue(selectedSourceLang) != null)
            {
                lstSrcLang.SelectedValue = selectedSourceLang;
            }


            /* get target language (desiredLanguageDirections) from mapping */
            List<LangMap> targetLangs = Manager.getTargetLanguages();
            if (targetLangs == null)
            {
                Manager.log(5, "No target languages configured", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No target languages configured";
                return;
            }
            List<LangPair> langsTarget = new List<LangPair>();
            // Example: a project with en→de, en→fr and de→fr directions and PD source "en" yields
            // de and fr as targets, if those have target mappings.
            foreach (LangMap tLang in targetLangs)
            {
                foreach (LanguageDirection ld in selectedProject.languageDirections)
                {
                    // selectedCustomSourceLang is set here because langsSource is non-empty, which
                    // means firstPDSourceLang was filled above.
                    if (ld.targetLanguage.Equals(tLang.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase) &&
                        selectedCustomSourceLang.Equals(ld.sourceLanguage, StringComparison.CurrentCultureIgnoreCase))
                    {
                        langsTarget.Add(new LangPair(tLang.EPiLanguage, tLang.EPiLanguageLocale));
                        break;
                    }
                }
            }
            if (langsTarget == null || langsTarget.Count <= 0)
            {
                Manager.log(5, "No target languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No target languages found which match PD LanguageDirection";
                return;
            }

            // Each bound item holds a "targetLang" checkbox that GoToSecondStep and StepChanged
            // read back to get the selected targets.
            targetLanguages.DataSource = langsTarget;
            targetLanguages.DataBind();

            if (updateContent)
            {
                updateIContent(selectedSourceLang);
            }
        }

        /// <summary>
        /// Adds one item to projectItems3 unless an item with the same link or base link, work id
        /// and type is already there. The new item is a copy with a per-target-language map whose
        /// checked state reflects non-translatable types, unchanged content, expiry and existing
        /// submissions. It then updates the type and origin counters shown by setStatusLbl.
        /// </summary>
        private void addContent(TalbeRioJobItemWithData newitem, Boolean isChild, ref WizardData data)
        {
            try
            {
                //process item if not added yet
                if (data.projectItems3.Find(pItem => (pItem.pageLink.Equals(newitem.pageLink) || pItem.baseLink.Equals(newitem.baseLink)) && pItem.workId.Equals(newitem.workId) && pItem.pageType.Equals(newitem.pageType)) == null)
                {
                    Boolean check = true;
                    try
                    {
                        IContentRepository contentRep = ServiceLocator.Current.GetInstance<IContentRepository>();
                        // Content that does not implement ILocalizable is skipped entirely: it is
                        // neither added nor counted.
                        var page = contentRep.Get<IContent>(ContentReference.Parse(newitem.pageLink));
                        if (page.GetType().GetInterface(typeof(ILocalizable).FullName) == null)
                        {
                            //don't translate blocks, only pages
                            return;
                        }

                        //uncheck if non translated item
                        String nonTranslable = Manager.getGLSettingValue(Constants.GLSETTING_NT_CONTENTS);
                        // The setting is a comma-separated list of content type ids; for example,
                        // "12,15" starts content of types 12 and 15 unchecked. A non-numeric entry
                        // throws and is logged, leaving the item checked.
                        if (nonTranslable != null)
                        {
                            foreach (String type in nonTranslable.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                if (page.ContentTypeID == int.Parse(type))
                                {
                                    check = false;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.log(3, "Problem checking is content non-translable.", "addContent(" + newitem.pageLink + "," + newitem.pageName + ")", ex);
                    }

                    if (!check)
                    {
                        Manager.log(1, "Unchecking " + newitem.pageName + " - in list of non-translatable", "addContent(" + newitem.pageLink + "," + newitem.pageName + ")");
                    }

                    TalbeRioJobItemWithData item = new TalbeRioJobItemWithData();

                    item.Id = newitem.Id;
                    item.indent = newitem.indent;
                    item.pageLink = newitem.pageLink;
                    item.parentType = newitem.parentType;
                    item.baseLink = newitem.baseLink;

                    //remove version information from parent link
                    item.parentLink = newitem.parentLink;
                    try
                    {
                        // Stores the parent without a version, so "42_17" becomes "42". If parsing
                        // fails, the original text is kept.
                        item.parentLink = ContentReference.Parse(item.parentLink).ToReferenceWithoutVersion().ToString();
                    }
                    catch (Exception)
                    { }

                    item.pageName = newitem.pageName;
                    item.workId = newitem.workId;
                    item.createdDate = DateTime.Now;
                    // The status decides inclusion: createSubmission takes only EItemCreated
                    // items. A non-translatable type therefore stays out of the job whatever its
                    // grid checkboxes say.
                    if (check)
                    {
                        item.status = (int)ETempItemStatus.EItemCreated;
                    }
                    else
                    {
                        item.status = (int)ETempItemStatus.EItemUnchanged;
                    }

                    item.pageType = newitem.pageType;

                    // One map entry per selected target language, so every item carries the same
                    // set of locales. generateGrid relies on this when it builds columns from the
                    // first item.
                    foreach (String target in data.selectedTargetLanguages)
                    {
                        Int32 ischeck = check ? 1 : 0;
                        Boolean isexist = false;
                        TranslationLanguageMap lang;

                        //check is file change only for checked
                        try
                        {
                            //check is source and target same
                            if (CheckDetection.Checked)
                            {
                                // When change detection is on and the content has not changed for
                                // this target, only this language starts unchecked.
                                if (!GetDBMethods.IsFileChanged(item.pageLink, target, CheckDetection.Checked, item.pageType))
                                {
                                    ischeck = 0;

                                    Manager.log(1, "Unchecking " + newitem.pageName + " - not changed", "addContent(" + newitem.pageLink + "," + newitem.pageName + ")");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Manager.log(3, "AddContent isChanged(" + item.pageLink + "," + item.pageType + "," + item.pageName + "," + item.workId + ")", ex);
                        }

                        //uncheck if source or target language expired
                        if (newitem.expiredLanguages.Contains(data.selectedSourceLanguage))
                        {
                            ischeck = 0;
                            Manager.log(1, "Unchecking " + newitem.pageName + " - source language " + data.selectedSourceLanguage + " expired", "addContent(" + newitem.pageLink + "," + newitem.pageName + ")");
                        }
                        else if (newitem.expiredLanguages.Contains(target))
                        {
                            ischeck = 0;
                            Manager.log(1, "Unchecking " + newitem.pageName + " - target language " + target + " expired", "addContent(" + newitem.pageLink + "," + newitem.pageName + ")");
                        }

                        //check is version exists
                        try
                        {
                            // existingItems3 is filled only when the cancel-existing option is on
                            // (collectItemsAsync). Otherwise StepChanged left it empty and
                            // isExists stays false.
                            TalbeRioJobItemWithData existing = data.existingItems3.Find(p => item.pageLink.Equals(p.pageLink) || item.pageLink.Equals(p.baseLink));
                            if (existing != null && existing.langMap.Find(p => p.localeId.Equals(target)) != null)
                            {
                                isexist = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Manager.log(3, "AddContent existing(" + item.pageLink + "," + item.pageType + "," + item.pageName + "," + item.workId + ")", ex);
                        }

                        lang = new TranslationLanguageMap
                        {
                            Id = Guid.NewGuid(),
                            pageLink = item.pageLink,
                            workId = item.workId,
                            localeId = target,
                            isChecked = ischeck,
                            isExists = isexist
                        };

                        item.langMap.Add(lang);
                    }

                    // Added after the map is complete, so the grid and counters never see a
                    // half-built item.
                    data.projectItems3.Add(item);

                    //store which node is added to be used in refersh status later
                    if ("Node".Equals(item.pageType))
                    {
                        data.countNodes++;
                    }
                    else if ("Product".Equals(item.pageType))
                    {
                        data.countProducts++;
                    }
                    else if ("Variation".Equals(item.pageType))
                    {
                        data.countVariations++;
                    }
                    else if ("Block".Equals(item.pageType))
                    {
                        data.countBlocks++;
                    }
                    else
                    {
                        data.countPages++;
                    }

                    // processRoot passes true for the root, children, referencing content and
                    // variations; addItem passes false for content found through references. So
                    // countChilds counts tree items and countRefs counts referenced ones.
                    if (isChild)
                    {
                        data.countChilds++;
                    }
                    else
                    {
                        data.countRefs++;
                    }

                    // Written back on every add so timer polls from other requests see the growing
                    // counts.
                    updateWizardData(data);
                }
            }
            catch (Exception ex)
            {
                Manager.log(3, "AddContent2(" + newitem.pageLink + "," + newitem.pageType + "," + newitem.pageName + "," + newitem.workId + ")", ex);
            }
        }

        /// <summary>
        /// Runs the scheduled job's send for the new project in the calling thread, so it finishes
        /// before createSubmission returns.
        /// </summary>
        private void sendToPD(Guid projectId)
        {
            TalbeRio.Translation.Service.ScheduledJob jobInstance = new TalbeRio.Translation.Service.ScheduledJob();
            jobInstance.doSendProject(projectId, 0, false, null);
        }


        /// <summary>
        /// Copies the step-one form values into WizardData so createSubmission can run from a
        /// background delegate without reading those fields. The post-translation action is always
        /// project approval.
        /// </summary>
        private void prepareSubmission(ref WizardData data)
        {
            data.selectedProjectName = projectsList.SelectedItem.Text;
            data.selectedProjectTicket = projectsList.SelectedItem.Value;
            data.selectedDueDate = txtDate.Text;
            data.selectedSubmissionname = submissionName.Text;
            data.selectedSourceLanguage = lstSrcLang.SelectedValue;
            data.selectedInstructions = transInstruction.Text;
            data.PostAction = PostTranslationAction.PROJECT_APPROVAL;
            data.selectedCreator = txtUserName.Text;
            data.selectedSkipCA = isSkipContentArea.Checked;
        }
        
        /// <summary>
        /// Creates and stores the job from the snapshot in WizardData, using only items whose
        /// status is EItemCreated. Afterwards it removes the wizard entry and optionally pushes the
        /// job at once.
        /// </summary>
        private void createSubmission(WizardData data)
        {
            String transDueDate = data.selectedDueDate;

            List<TalbeRioJobItemWithData> jobItems = data.projectItems3.FindAll(i => i.status == (int)ETempItemStatus.EItemCreated);

            Manager.log(1, "Started creating project. Items:" + jobItems.Count + ". " + sessionId, "WizardFinished()");

            DateTime date = DateTime.Now;
            // An M/d/yyyy text parses to midnight of that day and then becomes 20:00 of the same
            // day. Empty or unparsable text falls back to now plus 20 hours.
            if (!DateTime.TryParseExact(transDueDate, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out date))
            {
                date = DateTime.Now;
            }
            date = date.AddHours(20);

            TranslationProjectSerialized tp = new TranslationProjectSerialized() { PostTranslationAction = data.PostAction.ToString() };
            // workId is the wizard's GUID, the same value stamped on every collected item by
            // createItem.
            TalbeRioJob newproj = new TalbeRioJob()
            {
                guid = System.Guid.NewGuid(),
                JobName = data.selectedSubmissionname,
                workId = Guid.Parse(sessionId),
                SourceLocale = data.selectedSourceLanguage,
                Instructions = data.selectedInstructions,
                epiProjectJson = Newtonsoft.Json.JsonConvert.SerializeObject(tp),
                createdDate = DateTime.Now,
                Creator = data.selectedCreator,
                DueDate = date,
                ProjectTicket = data.selectedProjectTicket
            };

            // Without cancel-existing, an empty list is passed on, so items already in other
            // submissions are treated as new.
            if (!isCancelExisting.Checked)
            {
                data.existingItems3 = new List<TalbeRioJobItemWithData>();
            }

            // Languages and items are attached to the job object before it is stored by
            // addProject.
            Manager.addProjectLanguagesAndItems(newproj, jobItems, data.existingItems3, tp);
            Manager.addProject(newproj);

            Manager.log(2, "TranslationJob created. ProjectId:" + newproj.guid, "WizardFinished()");

            if (data._config == null)
            {
                data._config = Manager.getConfiguration();
            }

            Boolean forceSend = pushToPD.Checked;
            // The wizard entry is removed before the optional push. Later postbacks with this id
            // get a fresh empty WizardData from getWizardData.
            cleanWizardData();

            if (forceSend)
            {
                Manager.log(2, "Submission will be pushed to PD immediately", "EdiProject.WizardFinished");
                sendToPD(newproj.guid);
            }
            else
            {
                Manager.log(2, "'Automatically Push Submissions to TalbeRio' is disabled", "EdiProject.WizardFinished");
            }
        }

        /// <summary>
        /// Two paths. With quick submit, only a message is shown, because collectItemsAsync creates
        /// the submission itself once collection ends. Otherwise the grid checkboxes are copied
        /// into the item maps, the form is snapshotted, and creation starts in the background.
        /// </summary>
        protected void WizardFinished(object sender, EventArgs e)
        {
            try
            {
                Manager.log(2, "Wizard finished", "WizardFinished()");

                WizardData data = getWizardData();

                //check push settings first if quick submit is enabled
                if (skipSecondStep.Checked)
                {
                    if (data._config == null)
                    {
                        data._config = Manager.getConfiguration();
                    }

                    // The message follows the configuration value "1", not the pushToPD checkbox
                    // used by createSubmission.
                    if (data._config.pushToPD != null && data._config.pushToPD.Equals("1"))
                    {
                        Label3.Text = "TranslationJob is being created in background and will be pushed to PD. You can close this window";
                    }
                    else
                    {
                        Label3.Text = "TranslationJob is being created in background. You can close this window";
                    }
                    overlay.Visible = false;                    
                }
                else
                {

                    //apply data from grid if wizard is used
                    foreach (GridViewRow row in GridView1.Rows)
                    {
                        // The key is the item Id, registered through DataKeyNames in generateGrid,
                        // and is used to find the matching item in projectItems3.
                        Guid workId = Guid.Parse(GridView1.DataKeys[row.RowIndex].Value.ToString());

                        foreach (TranslationLanguageMap mapCell
                            in data.projectItems3.Find(i => i.Id.Equals(workId)).langMap)
                        {
                            // Checkbox IDs equal the locale ids because generateGrid names each
                            // language column's control after map.localeId.
                            CheckBox chk = row.FindControl(mapCell.localeId) as CheckBox;
                            mapCell.isChecked = chk.Checked ? 1 : 0;
                        }
                    }

                    //build list of targetLangs for saving
                    prepareSubmission(ref data);
                    // BeginInvoke runs createSubmission on a thread-pool thread, so this request
                    // returns at once and the label below is set before the job is stored.
                    new MethodInvoker(delegate
                    {
                        createSubmission(data);
                    }).BeginInvoke(null, null);

                    if (pushToPD.Checked)
                    {
                        Label3.Text = "TranslationJob is being saved in background and will be pushed to PD. You can close this window";
                    }
                    else
                    {
                        Label3.Text = "TranslationJob is being saved in background. You can close this window";
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.log(3, "Exception when finishing wizard", "WizardFinished()", ex);
                Label3.Text = "No project is created. " + ex.Message;
            }
        }

        /// <summary>
        /// Each content area entry is loaded in the source language; entries that fail to load are
        /// skipped. Added entries are recorded as "CA in &lt;link&gt;" and scanned for their own
        /// references one level deeper.
        /// </summary>
        private void processContentArea(ContentArea area, TalbeRioJobItemWithData item, ref WizardData data, int indent, int currentDepth, int maxDepth)
        {
            foreach (ContentAreaItem nr in area.Items)
            {
                try
                {
                    if (!String.IsNullOrWhiteSpace(nr.ContentLink.ToString()))
                    {
                        IContent newpage = null;
                        try
                        {
                            newpage = Manager.getContentVersion(nr.ContentLink, data.selectedSourceLanguage);
                        }
                        catch (Exception) { }

                        if (newpage != null)
                        {
                            TalbeRioJobItemWithData newitem = addItem(newpage.ContentLink, null, newpage.Name, indent, item, "CA in " + item.pageLink, ref data);
                            if (newitem != null)
                            {
                                addBlocksToProject(newitem, ref data, indent + 1, currentDepth + 1, maxDepth);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Manager.log(4, "addBlocksToProject(" + item.pageLink.ToString() + "," + sessionId + ")", ex);
                }
            }
        }

        /// <summary>
        /// Builds an item for referenced content and decides whether it joins the project. It
        /// returns null when the source is expired, when every target is expired (for example 3 of
        /// 3), when the content was already processed, or when its type is not enabled. "Variation"
        /// is not among the enabled types, so variations are never added through this path.
        /// </summary>
        private TalbeRioJobItemWithData addItem(ContentReference reference, String contentType2,
            String name, int indent, TalbeRioJobItemWithData item, String referenceType, ref WizardData data)
        {
            TalbeRioJobItemWithData newitem = createItem(reference, contentType2, name, indent, item, Guid.Parse(sessionId), referenceType, data);

            if (newitem.expiredLanguages.Contains(data.selectedSourceLanguage) ||
                    newitem.expiredLanguages.Count == data.selectedTargetLanguages.Count)
            {
                return null;
            }

            //to avoid loop check is item processed
            if (!data._processedItems.Contains(reference.ToString()) && !data._processedItems.Contains(reference.ToReferenceWithoutVersion().ToString()))
            {
                data._processedItems.Add(reference.ToString());
                data._processedItems.Add(reference.ToReferenceWithoutVersion().ToString());

                // The item is marked processed even when its type is not enabled, so it is not
                // looked up again.
                if ((newitem.pageType.Equals("Page") && includePages.Checked) ||
                        (newitem.pageType.Equals("Media") && includeMedia.Checked) ||
                        (newitem.pageType.Equals("Block") && includeBlocks.Checked) ||
                        (newitem.pageType.Equals("Node") && includeNodes.Checked) ||
                        (newitem.pageType.Equals("Product") && includeProducts.Checked))
                {
                    addContent(newitem, false, ref data);
                    return newitem;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans an item's properties for references while currentDepth is within maxDepth. Example
        /// with depth 1: the root's references are added at 0, their references are added at 1, and
        /// the scan at 2 stops. With depth 0, only the root's direct references are added.
        /// </summary>
        private void addBlocksToProject(TalbeRioJobItemWithData item, ref WizardData data, int indent, int currentDepth, int maxDepth)
        {
            if (currentDepth <= maxDepth)
            {
                IContentRepository repository = ServiceLocator.Current.GetInstance<IContentRepository>();
                // Loads the exact link stored on the item, which may include a version.
                IContent readPage = repository.Get<IContent>(ContentReference.Parse(item.pageLink.ToString()));
                processProps(readPage.Property, item, ref data, indent, currentDepth, maxDepth);
            }
        }

        /// <summary>
        /// Checks one property value against four shapes: a content reference, rich text, a link
        /// collection and a list of content references. The checks are independent ifs, so a value
        /// matching several shapes is handled by each.
        /// </summary>
        private void processProp(IContentRepository rep, Object value,
            TalbeRioJobItemWithData item, ref WizardData wdata, int indent, int currentDepth, int maxDepth)
        {
            //ContentReference
            if (value is ContentReference)
            {
                ContentReference selected = value as ContentReference;
                // An empty reference string is skipped. Found content is recorded as "CR in
                // <link>".
                if (selected != null && selected.ToString().Trim().Length > 0)
                {
                    IContent selectedPage = Manager.getContentVersion(selected, wdata.selectedSourceLanguage);
                    TalbeRioJobItemWithData newitem = addItem(selected, null, selectedPage.Name, indent, item, "CR in " + item.pageLink, ref wdata);
                    if (newitem != null)
                    {
                        addBlocksToProject(newitem, ref wdata, indent + 1, currentDepth + 1, maxDepth);
                    }
                }
            }

            //XhtmlString
            if (value is XhtmlString)
            {
                // Embedded content fragments are treated as references, and URL fragments as links
                // when they resolve to a permanent-link GUID.
                foreach (IStringFragment fr in (value as XhtmlString).Fragments)
                {
                    //internal fragment
                    if (fr is ContentFragment)
                    {
                        IContent selectedPage = Manager.getContentVersion((fr as ContentFragment).ContentLink, wdata.selectedSourceLanguage);
                        TalbeRioJobItemWithData newitem = addItem(selectedPage.ContentLink, null, selectedPage.Name, indent, item, "CR in " + item.pageLink, ref wdata);
                        if (newitem != null)
                        {
                            addBlocksToProject(newitem, ref wdata, indent + 1, currentDepth + 1, maxDepth);
                        }
                    }
                    else if (fr is UrlFragment)
                    {
                        IContent selectedPage = null;
                        try
                        {
                            Guid contentGuid = PermanentLinkUtility.GetGuid(fr.GetViewFormat());
                            // An empty GUID means the URL is not a permanent link to content, so
                            // it is only logged.
                            if (Guid.Empty.Equals(contentGuid))
                            {
                                Manager.log(3, "Problem getting guid from url " + fr.InternalFormat, "processProps(" + item.pageLink.ToString() + ")");
                            }
                            else
                            {
                                // Loads by GUID, then switches to the source-language version so
                                // names and links match the chosen source.
                                selectedPage = rep.Get<IContent>(contentGuid);
                                selectedPage = Manager.getContentVersion(selectedPage.ContentLink, wdata.selectedSourceLanguage);
                                if (selectedPage == null)
                                {
                                    Manager.log(3, "Problem getting content from guid " + contentGuid + " from url " + fr.InternalFormat + "", "processProps(" + item.pageLink.ToString() + ")");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Manager.log(3, "Problem getting content from url " + fr.InternalFormat, "processProps(" + item.pageLink.ToString() + ")", ex);
                        }

                        if (selectedPage != null)
                        {
                            TalbeRioJobItemWithData newitem = addItem(selectedPage.ContentLink, null, selectedPage.Name, indent, item, "Link in " + item.pageLink, ref wdata);
                            if (newitem != null)
                            {
                                addBlocksToProject(newitem, ref wdata, indent + 1, currentDepth + 1, maxDepth);
                            }
                        }
                    }
                }
            }

            //LinkItemCollection
            if (value is LinkItemCollection)
            {
                foreach (LinkItem nr in value as LinkItemCollection)
                {
                    // Each link's href is turned into a GUID and then a content reference. Links
                    // that resolve to nothing are ignored.
                    ContentReference reference = PermanentLinkUtility.FindContentReference(
                            PermanentLinkUtility.GetGuid(nr.Href));
                    if (reference != null)
                    {
                        IContent selectedPage = Manager.getContentVersion(reference, wdata.selectedSourceLanguage);
                        TalbeRioJobItemWithData newitem = addItem(selectedPage.ContentLink, null, selectedPage.Name, indent, item, "Link in " + item.pageLink, ref wdata);
                        if (newitem != null)
                        {
                            addBlocksToProject(newitem, ref wdata, indent + 1, currentDepth + 1, maxDepth);
                        }
                    }
                }
            }

            //MultipleImages
            IList<ContentReference> images = value as IList<ContentReference>;
            // Lists of content references are handled here, which is why processProps skips them
            // in its generic list pass.
            if (images != null)
            {
                foreach (ContentReference nr in images)
                {
                    IContent selectedPage = Manager.getContentVersion(nr, wdata.selectedSourceLanguage);
                    TalbeRioJobItemWithData newitem = addItem(selectedPage.ContentLink, null, selectedPage.Name, indent, item, "CR in " + item.pageLink, ref wdata);
                    if (newitem != null)
                    {
                        addBlocksToProject(newitem, ref wdata, indent + 1, currentDepth + 1, maxDepth);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every property of a content item. Block-typed properties are recursed at the same
        /// depth because their values belong to the same item; content areas go to
        /// processContentArea. Every value goes to processProp, and other lists have each element's
        /// public properties passed to processProp.
        /// </summary>
        private void processProps(PropertyDataCollection props, TalbeRioJobItemWithData item, ref WizardData wdata, int indent, int currentDepth, int maxDepth)
        {
            IContentRepository rep = ServiceLocator.Current.GetInstance<IContentRepository>();

            foreach (PropertyData prop in props)
            {
                try
                {
                    //no value, no need to process
                    if (prop.Value == null)
                    {
                        continue;
                    }

                    //first check is prop a block
                    if (prop.Type.ToString().Equals("Block"))
                    {
                        ContentData block = (ContentData)prop.Value;
                        // A nested block does not increase currentDepth, so references inside it
                        // are scanned as if they were on the item itself.
                        processProps(block.Property, item, ref wdata, indent, currentDepth, maxDepth);
                    }

                    //check does it have contentarea
                    if (prop.PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea") && prop.Value != null)
                    {
                        processContentArea(prop.Value as ContentArea, item, ref wdata, indent, currentDepth, maxDepth);
                    }

                    //check object
                    processProp(rep, prop.Value, item, ref wdata, indent, currentDepth, maxDepth);

                    //process collections
                    if ((prop.Value is System.Collections.IList) &&
                        (!(prop.Value is IList<ContentReference>)) &&
                        (!(prop.Value is String[])))
                    {
                        // Uses reflection over each element's public properties. A getter that
                        // throws is skipped silently, and empty values are not processed.
                        System.Collections.IList list = prop.Value as System.Collections.IList;
                        foreach (Object item2 in list)
                        {
                            //process all properties of particular item
                            System.Reflection.PropertyInfo[] properties = item2.GetType().GetProperties();
                            foreach (System.Reflection.PropertyInfo prop2 in properties)
                            {
                                try
                                {
                                    Object value = prop2.GetValue(item2);
                                    if (value == null || value.ToString().Trim().Equals(""))
                                    {
                                        continue;
                                    }
                                    processProp(rep, value, item, ref wdata, indent, currentDepth, maxDepth);
                                }
                                catch (Exception)
                                { }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failing property is logged and the rest of the item's properties are
                    // still processed.
                    Manager.log(4, "processProps(" + item.pageLink.ToString() + "," + prop.Name + "," + sessionId + ")", ex);
                }
            }
        }

        /// <summary>
        /// An explicit type is returned as given. Otherwise catalog content, recognised by the
        /// "_CatalogContent" link suffix, is classified by the text of its grandparent class name,
        /// defaulting to "Product". Other content becomes Page, Media or Block by its .NET type.
        /// </summary>
        private String getContentType(String contentType2, ContentReference pageLink) {
            String contentType = contentType2;
            if (contentType == null)
            {
                IContentRepository rep = ServiceLocator.Current.GetInstance<IContentRepository>();
                var page = rep.Get<IContent>(ContentReference.Parse(pageLink.ToString()));

                if (pageLink.ToString().EndsWith("_CatalogContent"))
                {
                    contentType = "Product";
                    // Concat of a Type gives its full name, so for a class that derives from a
                    // class deriving from VariationContent, the name contains "VariationContent"
                    // and the result is "Variation".
                    String basename = String.Concat(page.GetType().BaseType.BaseType);

                    if (basename.IndexOf("NodeContent") >= 0 || basename.IndexOf("CategoryContent") >= 0)
                    {
                        contentType = "Node";
                    }
                    else if (basename.IndexOf("ProductContent") >= 0)
                    {
                        contentType = "Product";
                    }
                    else if (basename.IndexOf("VariationContent") >= 0)
                    {
                        contentType = "Variation";
                    }
                }
                else
                {
                    try
                    {
                        if (page is PageData)
                        {
                            contentType = "Page";
                        }
                        else if (page is MediaData)
                        {
                            contentType = "Media";
                        }
                        else
                        {
                            contentType = "Block";
                        }                        
                    }
                    catch (Exception)
                    {
                        contentType = "Block";
                    }                    
                }
            }

            return contentType;
        }

        /// <summary>
        /// Builds an item without adding it anywhere; the caller decides whether to keep it.
        /// Expired languages combine the item's own with the parent's. The name has ; \ / : * ? "
        /// &lt; &gt; | &amp; ' replaced by spaces, so "A/B &amp; C" becomes "A B   C".
        /// </summary>
        private TalbeRioJobItemWithData createItem(ContentReference pageLink, String contentType2,
            String name, int indent, TalbeRioJobItemWithData parent, Guid sessionID, String refType, WizardData data)
        {
            TalbeRioJobItemWithData item = new TalbeRioJobItemWithData();

            //define expired languages
            //check is this page expired - expired pages are not sent
            item.expiredLanguages = setExpiredLanguages(pageLink, data);

            //default with inheritance
            if (parent != null)
            {
                // Inheritance: if the parent's source is expired, every descendant counts as
                // expired too and is filtered out by the callers.
                item.expiredLanguages.UnionWith(parent.expiredLanguages);
            }

            Regex regex = new Regex("[;\\/:*?\"<>|&']");
            String editedname = regex.Replace(name, " ");


            item.Id = Guid.NewGuid();
            item.indent = indent;
            item.pageLink = pageLink.ToString();
            item.parentType = refType;
            if (parent != null)
            {
                item.parentLink = parent.pageLink;
            }

            // baseLink is the unversioned link; dedup in addContent and the processed set compare
            // against it.
            item.baseLink = ContentReference.Parse(pageLink.ToString()).ToReferenceWithoutVersion().ToString();

            item.pageName = editedname;
            item.workId = sessionID;
            item.createdDate = DateTime.Now;
            item.pageType = getContentType(contentType2, pageLink);

            return item;
        }

        /// <summary>
        /// Returns the locales in which this content has passed its stop-publish date. The source
        /// is checked when excludeExpiredSource is on and each target when excludeExpiredTarget is
        /// on. PageStopPublish is preferred, and Epi_StopPublish is used only when the former is
        /// absent or empty.
        /// </summary>
        private HashSet<String> setExpiredLanguages(ContentReference pageLink, WizardData data)
        {
            HashSet<String> expiredLanguages = new HashSet<string>();

            //exclude from source langugage
            if (excludeExpiredSource.Checked)
            {
                try
                {
                    IContent versionsrc = Manager.getContentVersion(pageLink, data.selectedSourceLanguage);
                    if (versionsrc != null)
                    {
                        if (versionsrc.Property["PageStopPublish"] != null && versionsrc.Property["PageStopPublish"].Value != null)
                        {
                            DateTime stopdatesrc = (DateTime)versionsrc.Property["PageStopPublish"].Value;
                            // A stop date in the past marks the source locale expired for this
                            // content only. createItem adds the parent's expired set on top.
                            if (stopdatesrc < DateTime.Now)
                            {
                                Manager.log(2, "Source " + versionsrc.Name + " expired on " + stopdatesrc.ToShortDateString() + " " + stopdatesrc.ToShortTimeString(),
                                    "setExpiredLanguages(" + pageLink + ")");
                                expiredLanguages.Add(data.selectedSourceLanguage);
                            }
                        }
                        else if (versionsrc.Property["Epi_StopPublish"] != null && versionsrc.Property["Epi_StopPublish"].Value != null)
                        {
                            DateTime stopdatesrc = (DateTime)versionsrc.Property["Epi_StopPublish"].Value;
                            if (stopdatesrc < DateTime.Now)
                            {
                                Manager.log(2, "Source " + versionsrc.Name + " expired on " + stopdatesrc.ToShortDateString() + " " + stopdatesrc.ToShortTimeString(),
                                    "setExpiredLanguages(" + pageLink + ")");
                                expiredLanguages.Add(data.selectedSourceLanguage);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Manager.log(3, "Exception while checking is source page expired", "setExpiredLanguages(" + pageLink + ")", ex);
                }
            }

            //exclude from target langugage
            if (excludeExpiredTarget.Checked)
            {
                foreach (String lang in data.selectedTargetLanguages)
                {
                    try
                    {
                        // Each target is checked on its own, so a lookup error for one locale is
                        // logged without stopping the others.
                        IContent version = Manager.getContentVersion(pageLink, lang);
                        if (version != null)
                        {
                            if (version.Property["PageStopPublish"] != null && version.Property["PageStopPublish"].Value != null)
                            {
                                DateTime stopdate = (DateTime)version.Property["PageStopPublish"].Value;
                                if (stopdate < DateTime.Now)
                                {
                                    Manager.log(2, "Target " + version.Name + " in language " + lang + " expired on " + stopdate.ToShortDateString() + " " + stopdate.ToShortTimeString(),
                                        "setExpiredLanguages(" + pageLink + ")");
                                    expiredLanguages.Add(lang);
                                }
                            }
                            else if (version.Property["Epi_StopPublish"] != null && version.Property["Epi_StopPublish"].Value != null)
                            {
                                DateTime stopdate = (DateTime)version.Property["Epi_StopPublish"].Value;
                                if (stopdate < DateTime.Now)
                                {
                                    Manager.log(2, "Target " + version.Name + " in language " + lang + " expired on " + stopdate.ToShortDateString() + " " + stopdate.ToShortTimeString(),
                                        "setExpiredLanguages(" + pageLink + ")");
                                    expiredLanguages.Add(lang);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.log(3, "Exception while checking is target page expired", "setExpiredLanguages(" + pageLink + ")", ex);
                    }
                }
            }

            return expiredLanguages;
        }

        /// <summary>
        /// Collects everything for the selected content in a fixed order: the root, then its
        /// subtree if children are included, then content referencing it if parents are included.
        /// Each item is then followed by its variations if enabled. Finally each is added through
        /// addContent and scanned for references up to the configured depth.
        /// </summary>
        private void processRoot(ContentReference pageLink, String contentType2,
            String name, int indent, ContentReference parentLink, ref WizardData data)
        {
            List<TalbeRioJobItemWithData> items = new List<TalbeRioJobItemWithData>();
            TalbeRioJobItemWithData rootParent = createItem(pageLink, contentType2, name, indent, null, Guid.Parse(sessionId), "", data);
            // The root's parent is its actual tree parent, not another collected item.
            rootParent.parentLink = parentLink.ToString();

            items.Add(rootParent);
            // The root is marked processed so references back to it are not added again.
            data._processedItems.Add(pageLink.ToString());
            data._processedItems.Add(rootParent.baseLink);

            if (includeChildren.Checked && !rootParent.expiredLanguages.Contains(data.selectedSourceLanguage) && rootParent.expiredLanguages.Count < data.selectedTargetLanguages.Count)
            {
                items.AddRange(getChildItems(rootParent, indent, ref data));
            }

            updateWizardData(data);

            int depth = 0;
            String rawdepth = txtRefDepth.Text;
            try
            {
                // Examples: "3" gives depth 3, "-1" keeps 0 silently, and "abc" keeps 0 and logs
                // the message.
                int readDepth = int.Parse(rawdepth);
                if (readDepth >= 0)
                {
                    depth = readDepth;
                }
            }
            catch (Exception)
            {
                Manager.log(2, "Depth '" + rawdepth + "' is incorrect, using default '0'", "ProcessRoot");
            }

            if (includeParents.Checked)
            {
                // Content referencing the root is always shown at indent 2 and recorded as "Ref to
                // <root link>".
                items.AddRange(getParentPages(rootParent, 2, ref data));
            }

            updateWizardData(data);

            //only variations from root and from parents
            List<TalbeRioJobItemWithData> varparents = new List<TalbeRioJobItemWithData>();
            // Each item is followed directly by its variations, so variations appear right under
            // their parent in the grid. Expired items get no variations.
            if (includeVariations.Checked)
            {
                foreach (TalbeRioJobItemWithData item in items)
                {
                    varparents.Add(item);
                    if (!item.expiredLanguages.Contains(data.selectedSourceLanguage) && item.expiredLanguages.Count < data.selectedTargetLanguages.Count)
                    {
                        varparents.AddRange(addChildVariations(item, item.indent + 1, ref data));
                    }
                }
            }
            else
            {
                varparents.AddRange(items);
            }

            updateWizardData(data);

            foreach (TalbeRioJobItemWithData item in varparents)
            {
                // addContent still deduplicates, so anything already added through another path is
                // ignored here.
                addContent(item, true, ref data);

                //add blocks only from root and Variations
                if (!item.expiredLanguages.Contains(data.selectedSourceLanguage) &&
                        item.expiredLanguages.Count < data.selectedTargetLanguages.Count &&
                        chkIncludeRef.Checked)
                {
                    //add CA, links and props
                    if (includePages.Checked || includeBlocks.Checked || includeNodes.Checked || includeProducts.Checked || includeMedia.Checked)
                    {
                        // Every item in the list starts at depth 0, so each gets the full
                        // reference depth of its own.
                        addBlocksToProject(item, ref data, item.indent + 1, 0, depth);
                    }
                }                
            }
        }

        /// <summary>
        /// Gets the variation links of a catalog item, loads each in the source language, and keeps
        /// those not yet processed under the raw link or the unversioned link. The type is passed
        /// as "Variation" so no type lookup is done. An exception ends the loop but keeps the
        /// variations collected so far.
        /// </summary>
        private List<TalbeRioJobItemWithData> addChildVariations(TalbeRioJobItemWithData item, int indent, ref WizardData data)
        {
            List<TalbeRioJobItemWithData> subitems = new List<TalbeRioJobItemWithData>();

            try
            {
                List<String> variations = Manager.getVariations(ContentReference.Parse(item.pageLink));
                foreach (String variation in variations)
                {
                    IContent test = Manager.getContentVersion(ContentReference.Parse(variation), data.selectedSourceLanguage);

                    if (!data._processedItems.Contains(variation) && !data._processedItems.Contains(test.ContentLink.ToReferenceWithoutVersion().ToString()))
                    {
                        TalbeRioJobItemWithData newitem = createItem(
                                                                test.ContentLink,
                                                                "Variation",
                                                                test.Name,
                                                                indent,
                                                                item,
                                                                Guid.Parse(sessionId),
                                                                "Var of " + item.pageLink,
                                                                data);

                        subitems.Add(newitem);
                        data._processedItems.Add(variation);
                        data._processedItems.Add(newitem.baseLink);
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.log(3, "addChildVariations(" + item.pageLink + ")", ex);
            }

            return subitems;
        }

        //assign fields from parentPageItem to newly created item
        private List<TalbeRioJobItemWithData> getChildItems(TalbeRioJobItemWithData item, int indent, ref WizardData data)
        {
            // getSubPagesWithLanguage calls back into this method for every kept child, so the
            // whole subtree is collected depth-first with one more indent per level.
            return getSubPagesWithLanguage(item, data.selectedSourceLanguage, indent + 1, ref data);
        }

        /// <summary>
        /// Moves to the second step only when at least one target language is checked; otherwise
        /// the page stays on step one without a message.
        /// </summary>
        protected void GoToSecondStep(object sender, EventArgs e)
        {
            /* validate if languages are selected */

            List<String> targetLangs = new List<string>();

            for (int i = 0; i < targetLanguages.Items.Count; i++)
            {
                HtmlInputCheckBox check = targetLanguages.Items[i].FindControl("targetLang") as HtmlInputCheckBox;
                if (check != null && check.Checked)
                {
                    targetLangs.Add(check.Value);
                }
            }
            
            if (targetLangs.Count > 0)
            {
                StepNextButton.Visible = false;
                StepPreviousButton.Visible = true;
                FinishButton.Visible = true;
                Wizard1.MoveTo(ProjectPages);
            }
        }


        /// <summary>
        /// Restores the step-one buttons; the stored WizardData is kept until the second step is
        /// entered again and resets it.
        /// </summary>
        protected void GoToFirstStep(object sender, EventArgs e)
        {
            StepNextButton.Visible = true;
            StepPreviousButton.Visible = false;
            FinishButton.Visible = false;
            Wizard1.MoveTo(ProjectSetting);
        }


        /// <summary>
        /// Moves to the results step and calls WizardFinished directly. The grid rows still carry
        /// this postback's checkbox values, so WizardFinished can read them.
        /// </summary>
        protected void GoToFinish(object sender, EventArgs e)
        {
            StepNextButton.Visible = false;
            StepPreviousButton.Visible = false;
            FinishButton.Visible = false;
            submissionName.Enabled = false;
            Wizard1.MoveTo(ProjectFiles);
            WizardFinished(null, null);
        }

        /// <summary>
        /// On entering the item step, this resets the wizard data, records the source and target
        /// languages, starts the polling timer and starts collection on a background delegate. With
        /// quick submit, WizardFinished only shows a message and the submission is created by
        /// collectItemsAsync. Leaving the step stops the timer and restores the option visibility.
        /// </summary>
        protected void StepChanged(object sender, EventArgs e)
        {
            try
            {
                WizardData data = getWizardData();
                if (Wizard1.ActiveStep == ProjectPages)
                {
                    skipSecondStep.Visible = false;
                    pushToPD.Visible = true;

                    Manager.log(1, "Going to second step", "StepChanged()");
                    overlay.Visible = true;

                    // Collected items are cleared and isFinished is reset, so polling waits for
                    // the new run instead of showing stale results.
                    data.cleanUp();
                    data.existingItems3 = new List<TalbeRioJobItemWithData>();
                    data.isFinished = false;
                    // The source language comes from the content-version list, not from
                    // lstSrcLang. It is the EPiServer locale used for every getContentVersion
                    // lookup during collection.
                    data.selectedSourceLanguage = lstSourceContent.SelectedValue;

                    data.selectedTargetLanguages = new List<String>();
                    for (int i = 0; i < targetLanguages.Items.Count; i++)
                    {
                        HtmlInputCheckBox check = targetLanguages.Items[i].FindControl("targetLang") as HtmlInputCheckBox;
                        if (check != null && check.Checked)
                        {
                            data.selectedTargetLanguages.Add(check.Value);
                        }
                    }

                    //enable timer to update status from background worker
                    Timer1.Enabled = true;

                    // Collection runs on a thread-pool thread while this request returns. It keeps
                    // reading this page instance's include checkboxes and depth box, which hold
                    // the values posted in this request.
                    new MethodInvoker(delegate
                    {
                        collectItemsAsync(ref data);
                    }).BeginInvoke(null, null);

                    if (skipSecondStep.Checked)
                    {
                        WizardFinished(null, null);
                        Wizard1.MoveTo(ProjectFiles);
                    }
                    else
                    {
                        overlay.Visible = true;
                        setStatusLbl(data);
                    }
                }
                else
                {
                    // Any step other than the item step stops polling.
                    Timer1.Enabled = false;
                    if (Wizard1.ActiveStep == ProjectSetting)
                    {
                        if (data._config != null && data._config.skipSummary != null &&
                                !data._config.skipSummary.Equals("Never"))
                        {
                            skipSecondStep.Visible = true;
                        }
                        pushToPD.Visible = false;
                    }
                    else
                    {
                        skipSecondStep.Visible = false;
                        pushToPD.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.log(4, "Exception going to second step", "StepChanged()", ex);
                Label3.Text = "No project is created. Exception:" + ex.Message;
                Wizard1.MoveTo(ProjectFiles);
            }
        }

        /// <summary>
        /// Timer postback while collection runs: it keeps the overlay up until isFinished, then
        /// stops the timer and binds the grid. The status label is refreshed either way.
        /// </summary>
        protected void refreshSecondStep_Click(object sender, EventArgs e)
        {
            WizardData data = getWizardData();
            if (Wizard1.ActiveStep == ProjectPages)
            {
                if (!data.isFinished)
                {
                    overlay.Visible = true;
                }
                else
                {
                    overlay.Visible = false;
                    Timer1.Enabled = false;
                    bindGrid(data);
                }

                setStatusLbl(data);

                if (data.isFinished)
                {
                    Manager.log(1, "Processing finished. " + statusLbl.Text, "refreshSecondStep");
                }
            }
        }

        /// <summary>
        /// Runs the whole collection for one wizard. Existing submissions are loaded first, only
        /// when cancel-existing is on, so addContent can mark them. isFinished is set even when
        /// root processing throws, so polling always ends.
        /// </summary>
        private void collectItemsAsync(ref WizardData data)
        {
            if (isCancelExisting.Checked)
            {
                data.existingItems3 = Manager.getExistingItems(data.selectedTargetLanguages, data.selectedSourceLanguage);
            }

            IContent selectedPage = GetIContent(ref data);
            if (selectedPage != null)
            {
                try
                {
                    processRoot(selectedPage.ContentLink, null, selectedPage.Name, 1, selectedPage.ParentLink, ref data);
                }
                catch (Exception ex)
                {
                    Manager.log(4, "Error procssing root:" + ex.Message, "collectItems", ex);
                }
            }

            //notify other threads
            data.isFinished = true;
            updateWizardData(data);
            Manager.log(2, "Content processing finished", "collectItemsAsync");
            // the request has ended: the next Timer1 tick (refreshSecondStep_Click) stops the timer and shows the items

            //skip last step?
            if (skipSecondStep.Checked)
            {
                // With quick submit, the submission is created right after collection on this same
                // background thread.
                prepareSubmission(ref data);
                createSubmission(data);
            }
        }

        /// <summary>
        /// Builds two fixed columns (content and reference) plus one checkbox column per locale,
        /// taken from the first item only. Every item has one map entry per selected target, so the
        /// columns fit all rows. With no items, only the two fixed columns exist.
        /// </summary>
        private void generateGrid(WizardData data)
        {
            int i = 0;
            GridView1.Columns.Clear();
            // The Id key is what WizardFinished reads to find each row's item.
            GridView1.DataKeyNames = new String[] { "Id" };

            TemplateField typefield = new TemplateField();
            typefield.ShowHeader = true;
            typefield.HeaderText = "Content";
            typefield.ItemTemplate = new Common.GridViewTemplate(DataControlRowType.DataRow, "Content", "ContentName", "Label");
            GridView1.Columns.Insert(i++, typefield);

            TemplateField refield = new TemplateField();
            refield.ShowHeader = true;
            refield.HeaderText = "Reference";
            refield.ItemTemplate = new Common.GridViewTemplate(DataControlRowType.DataRow, "Reference", "parentType", "Label");
            GridView1.Columns.Insert(i++, refield);

            foreach (TalbeRioJobItemWithData itemphp in data.projectItems3)
            {
                foreach (TranslationLanguageMap map in itemphp.langMap)
                {
                    TemplateField field = new TemplateField();

                    field.ShowHeader = true;
                    field.HeaderTemplate = new Common.GridViewTemplate(DataControlRowType.Header, map.localeId, "", "Label");
                    field.ItemTemplate = new Common.GridViewTemplate(DataControlRowType.DataRow, map.localeId, map.localeId, "CheckBox");

                    GridView1.Columns.Insert(i++, field);
                }
                break;
            }
        }

        /// <summary>
        /// Clears the per-bind labels before rows are bound, because gv1_RowDataBound only ever
        /// sets them.
        /// </summary>
        private void bindGrid(WizardData data)
        {
            disableChkLbl.Visible = false;
            existingLbl.Text = "";

            setStatusLbl(data);

            generateGrid(data);
            GridView1.DataSource = data.projectItems3;
            GridView1.DataBind();
        }

        /// <summary>
        /// Example: 3 pages, 2 blocks, 4 tree items and 1 reference give "Items: 5 (Pages: 3,
        /// Blocks: 2). Childs: 4. Refs: 1". The trailing ", " is cut by removing the last two
        /// characters.
        /// </summary>
        private void setStatusLbl(WizardData data)
        {
            if (data.projectItems3 != null && data.projectItems3.Count > 0)
            {
                statusLbl.Text = "Items: " + (data.countNodes + data.countPages + data.countProducts + data.countVariations + data.countBlocks);

                String itemscount = "";
                if (data.countPages > 0)
                {
                    itemscount = itemscount + "Pages: " + data.countPages + ", ";
                }
                if (data.countBlocks > 0)
                {
                    itemscount = itemscount + "Blocks: " + data.countBlocks + ", ";
                }
                if (data.countNodes > 0)
                {
                    itemscount = itemscount + "Nodes: " + data.countNodes + ", ";
                }
                if (data.countProducts > 0)
                {
                    itemscount = itemscount + "Products: " + data.countProducts + ", ";
                }
                if (data.countVariations > 0)
                {
                    itemscount = itemscount + "Variations: " + data.countVariations + ", ";
                }

                if (itemscount.Length > 2)
                {
                    statusLbl.Text = statusLbl.Text + " (" + itemscount.Substring(0, itemscount.Length - 2) + ")";
                }
                statusLbl.Text = statusLbl.Text + ". Childs: " + data.countChilds + ". Refs: " + data.countRefs;

                statusLbl2.Text = "Please wait, collecting items ... <br>Total: " +
                        (data.countNodes + data.countPages + data.countProducts + data.countVariations + data.countBlocks) +
                        "<br>" +
                        (itemscount.Length > 2 ? itemscount.Substring(0, itemscount.Length - 2) : "Pages: 0") +
                        "<br>Childs: " + data.countChilds + ", Refs: " + data.countRefs;
            }
            else
            {
                // Most items put two keys into the processed set (versioned and unversioned), so
                // the count is halved: 10 entries show "Processed 5 items".
                statusLbl2.Text = "Please wait, iterating items ... <br>Processed " + (data._processedItems.Count / 2) + " items";
            }
        }

        /// <summary>
        /// Sets each language checkbox from its map. Languages not allowed for the content by its
        /// language settings are unchecked, disabled and set to 0 in the map. The row's parent
        /// checkbox is checked if any language is checked and enabled if any language is allowed.
        /// Existing submissions get a red asterisk when cancel-existing is on.
        /// </summary>
        protected void gv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                IContentLanguageSettingsHandler lstHandler = ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>();

                TalbeRioJobItemWithData row = e.Row.DataItem as TalbeRioJobItemWithData;
                Boolean layoutChkParent = false;
                Boolean layoutChkEnable = false;
                Boolean layoutChkParentExists = false;

                foreach (TranslationLanguageMap txt in row.langMap)
                {
                    CheckBox chk = e.Row.FindControl(txt.localeId) as CheckBox;
                    chk.Checked = txt.isChecked == 1;

                    if (!lstHandler.IsLanguageAllowed(ContentReference.Parse(txt.pageLink), txt.localeId))
                    {
                        chk.Checked = false;
                        chk.Enabled = false;
                        txt.isChecked = 0;
                        disableChkLbl.Visible = true;
                    }
                    else
                    {
                        layoutChkEnable = true;
                    }

                    layoutChkParent = layoutChkParent || chk.Checked;

                    if (txt.isExists && isCancelExisting.Checked)
                    {
                        layoutChkParentExists = true;
                        Label warn = new Label();
                        warn.ForeColor = Color.Red;
                        warn.Text = "*";
                        chk.Parent.Controls.Add(warn);
                    }

                }

                Label layoutContentName = e.Row.FindControl("ContentName") as Label;
                StringBuilder indent = new StringBuilder("");
                // Three non-breaking spaces per level, so indent 2 renders six.
                for (int i = 0; i < row.indent; i++)
                {
                    indent.Append("&nbsp;&nbsp;&nbsp;");
                }
                Label indentLabel = new Label();
                indentLabel.Text = indent.ToString();

                Label contentName = new Label();
                contentName.Text = row.displayName;

                Label childArrow = new Label();
                childArrow.Text = "&darr;";
                childArrow.CssClass = "checkChilds";
                childArrow.ToolTip = "Check/Uncheck all childs";

                //Checkbox header
                CheckBox parent = new CheckBox();
                parent.ID = "chkpage";
                // Encodes the item's link, parent link, base link and indent as class names with
                // prefixes pl, pa, bl and i, so rows can be related by class on the client.
                parent.CssClass = "chkpage pl" + row.pageLink + " pa" + row.parentLink + " bl" + row.baseLink + " i" + row.indent;
                parent.Checked = layoutChkParent;
                parent.Enabled = layoutChkEnable;

                //Controls add order indent arrows checkbox text
                layoutContentName.Controls.Add(indentLabel);
                layoutContentName.Controls.Add(childArrow);
                layoutContentName.Controls.Add(parent);
                layoutContentName.Controls.Add(contentName);

                Label parentType = e.Row.FindControl("parentType") as Label;
                String nameref = row.parentType;
                String parname = "";
                // The part after the last space names the referring item: "CA in 42_17" gives
                // "42_17". A reference type without a space, such as the root's empty one, leaves
                // it empty.
                if (nameref.IndexOf(' ') >= 0)
                {
                    parname = nameref.Substring(nameref.LastIndexOf(' '));
                    parname = parname.Trim();
                }
                parentType.Text = nameref;

                // IndexOf == 0 tests the prefix written by the item creators: "CR in", "Link in",
                // "CA in", "Child of", "Var of" and "Ref to".
                if (nameref.IndexOf("CR") == 0)
                {
                    parentType.ToolTip = "Referenced in " + parname;
                }
                else if (nameref.IndexOf("Link") == 0)
                {
                    parentType.ToolTip = "Link in " + parname;
                }
                else if (nameref.IndexOf("CA") == 0)
                {
                    parentType.ToolTip = "Referenced in ContentArea in " + parname;
                }
                else if (nameref.IndexOf("Child") == 0)
                {
                    parentType.ToolTip = "Child of " + parname + " in tree structure";
                }
                else if (nameref.IndexOf("Var") == 0)
                {
                    parentType.ToolTip = "Variation of " + parname;
                }
                else if (nameref.IndexOf("Ref") == 0)
                {
                    parentType.ToolTip = parname + " has reference to current content";
                }


                if (isCancelExisting.Checked)
                {
                    if (layoutChkParentExists)
                    {
                        existingLbl.Text = "* A submission for this page(s) and language combination(s) already exists, creating a new one will cancel the ongoing work. Uncheck the page(s) or language(s) to remove them from the current submission.";
                    }
                }
                else
                {
                    existingLbl.Text = "";
                }
            }
        }

        /// <summary>
        /// Returns content that references the given item, as reported by the repository. Each
        /// entry is wrapped in an item recorded as "Ref to &lt;link&gt;" and kept only if its
        /// source and at least one target are not expired.
        /// </summary>
        private List<TalbeRioJobItemWithData> getParentPages(TalbeRioJobItemWithData parent, int indent, ref WizardData data)
        {
            List<TalbeRioJobItemWithData> items = new List<TalbeRioJobItemWithData>();

            IContentRepository rep = ServiceLocator.Current.GetInstance<IContentRepository>();

            IEnumerable<ReferenceInformation> refs = rep.GetReferencesToContent(ContentReference.Parse(parent.pageLink),false);

            foreach (ReferenceInformation reference in refs)
            {
                TalbeRioJobItemWithData newitem = createItem(reference.OwnerID, null, reference.OwnerName, indent, parent, Guid.Parse(sessionId), "Ref to " + parent.pageLink, data);

                //check for source or any target language is expired
                if (!newitem.expiredLanguages.Contains(data.selectedSourceLanguage) &&
                        newitem.expiredLanguages.Count < data.selectedTargetLanguages.Count)
                {
                    items.Add(newitem);
                    data._processedItems.Add(newitem.pageLink);
                    data._processedItems.Add(newitem.baseLink);

                    items.Add(newitem);
                }
            }

            return items;
        }

        /// <summary>
        /// Collects the children in the given language, each mapped to its source-language version,
        /// and recurses through getChildItems. A child whose lookup fails is logged and skipped
        /// together with its subtree. Children whose source is expired or whose targets are all
        /// expired are dropped with their subtree.
        /// </summary>
        private List<TalbeRioJobItemWithData> getSubPagesWithLanguage(TalbeRioJobItemWithData parent, String language, int indent, ref WizardData data)
        {
            List<TalbeRioJobItemWithData> items = new List<TalbeRioJobItemWithData>();

            IContentRepository rep = ServiceLocator.Current.GetInstance<IContentRepository>();

            foreach (IContent page in
                rep.GetChildren<IContent>(ContentReference.Parse(parent.pageLink),
                    new LanguageSelector(language)))
            {
                try
                {
                    IContent version = Manager.getContentVersion(page.ContentLink, data.selectedSourceLanguage);
                    TalbeRioJobItemWithData newitem = createItem(version.ContentLink,
                                                                                null,
                                                                                version.Name,
                                                                                indent,
                                                                                parent,
                                                                                Guid.Parse(sessionId),
                                                                                "Child of " + parent.pageLink,
                                                                                data);

                    // language here is the source language passed by getChildItems, so this is the
                    // same source-expiry rule used elsewhere.
                    if (!newitem.expiredLanguages.Contains(language) && newitem.expiredLanguages.Count < data.selectedTargetLanguages.Count)
                    {
                        items.Add(newitem);
                        data._processedItems.Add(version.ContentLink.ToString());
                        data._processedItems.Add(newitem.baseLink);

                        items.AddRange(getChildItems(newitem, indent, ref data));
                    }
                }
                catch (Exception ex)
                {
                    Manager.log(3, "Exception in childs lookup", "getSubPagesWithLanguage(" + parent + "," + language + ")", ex);
                }
            }

            return items;
        }

        /// <summary>
        /// A project change only rebuilds the language lists; the selected content version is kept.
        /// </summary>
        protected void projectChanged(object sender, EventArgs e)
        {
            bindLanguages(false);
        }

        protected void sourceContentChanged(object sender, EventArgs e)
        {
            // Switches the content to the chosen locale's version, then keeps the source list in
            // step when that locale is offered there.
            updateIContent(lstSourceContent.SelectedValue);
            if (lstSrcLang.Items.FindByValue(lstSourceContent.SelectedValue) != null)
            {
                lstSrcLang.SelectedValue = lstSourceContent.SelectedValue;
                bindLanguages(false);
            }

            //remove existing items if page/version is changed
            WizardData data = getWizardData();
            // Items collected for the previous version or language no longer apply, so they are
            // dropped.
            data.cleanUp();
            updateWizardData(data);
        }

        protected void sourceLangChanged(object sender, EventArgs e)
        {
            bindLanguages(false);

            //remove existing items if page/version is changed
            WizardData data = getWizardData();
            data.cleanUp();
            updateWizardData(data);
        }

        //when include block is changed - remove stored items
        protected void includeBlocks_changed(object sender, EventArgs e)
        {
            //remove existing items if nodes are included
            WizardData data = getWizardData();
            // Changing the include option makes earlier results stale, so collected items are
            // dropped.
            data.cleanUp();
            updateWizardData(data);
        }

        /// <summary>
        /// Loads the content named by selectedId and, only while availableLanguages3 is empty,
        /// rebuilds the content-version list. It tries each configured source locale and keeps
        /// those whose lookup succeeds. A locale whose lookup throws, including when no content
        /// comes back and the name cannot be read, is left out.
        /// </summary>
        public IContent GetIContent(ref WizardData wdata)
        {
            IContentRepository repository = ServiceLocator.Current.GetInstance<IContentRepository>();

            var pd = repository.Get<IContent>(ContentReference.Parse(wdata.selectedId)) as IContent;
            if (pd == null)
            {
                Manager.log(1, "pd is null", "GetIContent");
                return null;
            }
            wdata.contentReference = pd.ContentLink.ToString();

            if (wdata.availableLanguages3 == null || wdata.availableLanguages3.Count == 0)
            {
                wdata.availableLanguages3 = new List<string>();
                lstSourceContent.Items.Clear();
                foreach (LangMap pair in Manager.getSourceLanguages())
                {
                    try
                    {
                        IContent page = Manager.getContentVersion(pd.ContentLink, pair.EPiLanguageLocale);
                        lstSourceContent.Items.Add(new ListItem(page.Name + ", " + page.ContentLink + " (" + pair.EPiLanguageLocale + ")", pair.EPiLanguageLocale));
                        wdata.availableLanguages3.Add(pair.EPiLanguageLocale);
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            // The title and heading show the loaded version's name and link.
            Page.Title = "Translation wizard - " + pd.Name + "(" + pd.ContentLink + ")";

            newPageLabel.Text = "New submission for '" + pd.Name + "'";

            return pd;
        }

        /// <summary>
        /// Picks which version of the content the wizard works on for the given locale. If the
        /// current selectedId is among the listed versions, it is kept. Otherwise the last
        /// published version listed wins, and failing that the last version listed. selectedId is
        /// then replaced, so later GetIContent calls use that version.
        /// </summary>
        public void updateIContent(String epiLocale)
        {
            WizardData wdata = getWizardData();
            IContent pd = null;
            IContentRepository repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            try
            {
                pd = repository.Get<IContent>(ContentReference.Parse(wdata.selectedId)) as IContent;
            }
            catch (Exception e)
            {
                Manager.log(4, "not a BlockData. " + e.Message, "GetIContent");
                return;
            }

            String version = null;
            String selectedversion = null;

            IContentVersionRepository rep = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

            //make sure root page is page and not page version
            IEnumerable<ContentVersion> versions = rep.List(pd.ContentLink.ToReferenceWithoutVersion(), epiLocale);
            // Walks all versions in the locale, remembering the last published one and the last
            // one seen; a match with the current link ends the search immediately.
            foreach (ContentVersion ver in versions)
            {
                if (ver != null)
                {
                    if (ver.Status == VersionStatus.Published)
                    {
                        selectedversion = ver.ContentLink.ToString();
                    }

                    version = ver.ContentLink.ToString();

                    //prefer selected version
                    if (pd.ContentLink.ToString().Equals(version))
                    {
                        selectedversion = version;
                        break;
                    }
                }
            }

            if (selectedversion != null)
            {
                pd = repository.Get<IContent>(ContentReference.Parse(selectedversion));
            }
            else
            {
                pd = repository.Get<IContent>(ContentReference.Parse(version));
            }

            // Both fields now point at the chosen version, which processRoot later uses as the
            // root through GetIContent.
            wdata.contentReference = pd.ContentLink.ToString();
            wdata.selectedId = pd.ContentLink.ToString();

            if (pd != null)
            {
                Page.Title = "Translation wizard - " + pd.Name + "(" + pd.ContentLink + ")";
            }

            updateWizardData(wdata);
        }

        /// <summary>
        /// Walks parent links up to the site root page, which is excluded, and prepends each
        /// HTML-encoded name. For Home &gt; About &gt; Team starting at Team this gives
        /// "&lt;span&gt;Home&lt;/span&gt; &gt; &lt;span&gt;About&lt;/span&gt; &gt;
        /// &lt;span&gt;Team&lt;/span&gt;" after the last three characters, the trailing " &gt; ",
        /// are removed.
        /// </summary>
        private String GenerateBreadCrumbs(String pageLink)
        {
            IContentRepository repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            StringBuilder breads = new StringBuilder();
            var page = repository.Get<IContent>(ContentReference.Parse(pageLink));
            

            while (page !=null && !page.ContentLink.CompareToIgnoreWorkID(ContentReference.RootPage))
            {
                breads.Insert(0, "<span>" + System.Web.HttpUtility.HtmlEncode(page.Name) + "</span> > ");

                if (page.ParentLink != null)
                {
                    page = repository.Get<IContent>(page.ParentLink);
                }
                else
                {
                    break;
                }
            }

            if (breads.Length > 3)
            {
                breads.Remove(breads.Length - 3, 3);
            }

            return breads.ToString();

        }

        protected void calDate_SelectionChanged(object sender, EventArgs e)
        {
            // Uses the same M/d/yyyy format that setDefaultValues and createSubmission parse.
            txtDate.Text = calDate.SelectedDate.ToString("M/d/yyyy");
        }

        public void KeepCalendarVisible(object sender, MonthChangedEventArgs e)
        {
            // Registers a startup script so the popup calendar opens again after the month-change
            // postback redraws the page.
            ClientScript.RegisterStartupScript(
                    this.GetType(),
                    "myScript", "<script language=JavaScript>popupCalendar();</script>");
        }

        protected void DayRender(object sender, DayRenderEventArgs e)
        {
            // Compares dates only, so today stays selectable and earlier days are greyed out.
            if (e.Day.Date < DateTime.Now.Date)
            {
                e.Day.IsSelectable = false;
                e.Cell.ForeColor = System.Drawing.Color.Gray;
            }
        }

        protected String GetRowColor()
        {
            // Alternates row colours starting with the first one. The counter lives on the page
            // instance, so it restarts with every request.
            if (counter++ % 2 == 0)
                return "#ECEFF3";
            else
                return "#FFF";
        }

        /// <summary>
        /// Shared by every GetRowColor call during one request.
        /// </summary>
        private int counter = 0;

        /// <summary>
        /// Enforce lets the user pick the source language directly instead of deriving it from the
        /// content version. Clearing availableLanguages3 makes GetIContent rebuild the version
        /// list. bindLanguages(true) then trims that list when enforce is off and reselects the
        /// content version.
        /// </summary>
        protected void chkEnforce_CheckedChanged(object sender, EventArgs e)
        {
            WizardData data = getWizardData();
            if (chkEnforce.Checked)
            {
                lstSrcLang.Enabled = true;
            }
            else
            {
                lstSrcLang.Enabled = false;
            }

            data.availableLanguages3 = new List<string>();
            IContent pd = GetIContent(ref data);
            bindLanguages(true);
            updateWizardData(data);
        }

    }
}
