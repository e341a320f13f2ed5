/*
 * Drives an ASP.NET Web Forms wizard that turns the EPiServer page or block held in the session
 * under "PageData" into a local translation project. Page_Load loads the configuration and the
 * remote project list, then bindLanguages fills the source and target language lists from the
 * chosen project's languageDirections. Entering the ProjectPages step runs StepChanged, which
 * walks the content through processContent, addContent, addBlocksToProject, processProps,
 * processContentArea and getSubPagesWithLanguage. The walk builds a list of ProjectItemWithData,
 * each holding one TranslationLanguageMap per target language. Load_Check, changePageStatus and
 * chk_CheckedChanged let the user toggle items and languages, and WizardFinished stores the
 * status-2 items as a project and can push it at once. State lives in session and view state
 * across postbacks, so each handler reads a list, changes it and writes it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using TalbeRio.Translation.Core;
using TalbeRio.Translation.Common;

using EPiServer;
using EPiServer.ApplicationModules;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Hosting;


using System.Text.RegularExpressions;

namespace TalbeRio.Translation  
{
    public partial class EditProject : System.Web.UI.Page
    {
        /// <summary>
        /// Work ID that tags every item and language entry built in this wizard run, kept in view
        /// state so it survives postbacks of this page. On a first request nothing is stored, so
        /// unboxing the null entry throws and the getter returns Guid.Empty. StepChanged assigns a
        /// fresh Guid the first time it sees that value, and Page_Load only rebuilds the checkbox
        /// table once an ID exists.
        /// </summary>
        private System.Guid SessionID
        {
            get
            {
                Guid sessionId = Guid.Empty;
                try {
                    sessionId = (Guid)this.ViewState[Constants.VIEWSTATSESSIONID];
                }catch(Exception){}
                return sessionId; 
            }
            set { this.ViewState[Constants.VIEWSTATSESSIONID] = value;}
        }
        /// <summary>
        /// Kept in view state as the string form of the bool; the getter reports true as soon as
        /// any string is stored under the key.
        /// </summary>
        private bool IsPageLoaded
        {
            get
            {
                if (this.ViewState[Constants.VIEWSTATISPAGELOADED] as string == null)
                    return false;
                else
                    return true;
            }
            set
            {
                this.ViewState[Constants.VIEWSTATISPAGELOADED] = value.ToString();
            }
        }
        private bool IsFileLoaded
        {
            get
            {
                if (this.ViewState[Constants.VIEWSTATISFILELOADED] as string == null)
                    return false;
                else
                    return true;
            }
            set
            {
                this.ViewState[Constants.VIEWSTATISFILELOADED] = value.ToString();
            }
        }

        public string userName = "";
        
        /// <summary>
        /// Configuration from Manager.getConfiguration. Page_Load caches it in the session on the
        /// first request, and later postbacks read it in setDefaultValues, bindLanguages and
        /// WizardFinished.
        /// </summary>
        private GLConfiguration _config
        {
            get { return (GLConfiguration)Session[configSession]; }
            set { Session[configSession] = value; }
        }

        /// <summary>
        /// Remote projects returned by the GLExchange client. Page_Load clears this at each fresh
        /// start and stores the list only when it has at least one entry; setDefaultValues and
        /// bindLanguages enumerate it.
        /// </summary>
        public TalbeRio.Connect.Model.Project[] projects
        {
            get { return (TalbeRio.Connect.Model.Project[])Session[projectsSession]; }
            set { Session[projectsSession] = value; }
        }

        /// <summary>
        /// Session keys for the wizard's shared state. WizardFinished removes the last three of
        /// these when a project is created, while config and projects stay in the session.
        /// </summary>
        private string configSession = "config";
        private string projectsSession = "projects";
        private string projectItemsSession = "projectItems";
        private string existingItemsSession = "existingItems";
        private string availableLanguagesSession = "availableLanguages";
        /// <summary>
        /// Locales from the configured source mappings in which the current content has a version,
        /// built by GetPageData or GetIContent. When the session entry is missing, the getter hands
        /// back a new empty list without storing it, so additions persist only after the setter is
        /// called. That is why those methods assign the list back.
        /// </summary>
        private List<String> availableLanguages2
        {
            get
            {
                if (Session[availableLanguagesSession] == null)
                    return new List<String>();
                else
                    return (List<String>)Session[availableLanguagesSession];
            }
            set
            {
                Session[availableLanguagesSession] = value;
            }
        }
        /// <summary>
        /// Items already in other submissions, loaded by Manager.getExistingItems in StepChanged
        /// when isCancelExisting is checked. addContent matches against this list by pageLink to
        /// set isExists on language entries. A missing session entry yields an unstored empty list,
        /// as with availableLanguages2.
        /// </summary>
        private List<ProjectItemWithData> existingItems2
        {
            get
            {
                if (Session[existingItemsSession] == null)
                    return new List<ProjectItemWithData>();
                else
                    return (List<ProjectItemWithData>)Session[existingItemsSession];
            }
            set
            {
                Session[existingItemsSession] = value;
            }
        }
        /// <summary>
        /// Working list of collected content, with one ProjectItemWithData per link and content
        /// type for each work ID. Handlers copy it into a local, pass it by ref through the
        /// collection and status methods, then write it back with the setter. Assigning a new list,
        /// as sourceChanged, includeChildren_changed and includeBlocks_changed do, makes the next
        /// StepChanged collect from scratch.
        /// </summary>
        private List<ProjectItemWithData> projectItems2
        {
            get
            {
                if (Session[projectItemsSession] == null)
                    return new List<ProjectItemWithData>();
                else
                    return (List<ProjectItemWithData>)Session[projectItemsSession];
            }
            set
            {
                Session[projectItemsSession] = value;
            }
        }

        /// <summary>
        /// Entry point for every request. The first request resets wizard state and runs the setup
        /// chain. Any failure in that chain jumps straight to the ProjectFiles step with the reason
        /// in Label3 and stops, so the later setup calls never run on a half-initialised page.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            // Wires the instructions box to the client-side isMaxLength function on each key
            // release.
            transInstruction.Attributes.Add("onkeyup", "return isMaxLength(this);");

            if (!IsPostBack)
            {
                
                Manager.log(Manager.LEVEL_INFO, "Starting New project wizard", "EditProject.Page_Load()");
                // Fresh lists for a new run, so items, existing items and languages from an
                // earlier run in the same session are not reused.
                projectItems2 = new List<ProjectItemWithData>();
                existingItems2 = new List<ProjectItemWithData>();
                availableLanguages2 = new List<string>();
                projects = null;
                
                try
                {
                    _config = Manager.getConfiguration();
                }
                catch (System.Exception ex)
                {
                    Manager.log(Manager.LEVEL_FATAL, "Error reading Configurations", "EdiProject.PageLoad", ex);
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Error reading Configuration";
                    return;
                }

                //Is current item page or block
                try
                {
                    // GetPageData returns null when the session object is not a PageData, because
                    // the failing cast is caught; this is how a block or other IContent is told
                    // apart from a page. For non-pages, the child-page, change-detection and
                    // expiry checkboxes are hidden.
                    if (GetPageData() == null)
                    {
                        isPage = false;
                        includeChildren.Visible = false;
                        CheckDetection.Visible = false;
                        excludeExpired.Visible = false;
                        // GetIContent also fills availableLanguages2, so the locales of the
                        // current content are known by the time bindLanguages runs.
                        if (GetIContent() == null)
                        {
                            Wizard1.MoveTo(ProjectFiles);
                            Label3.Text = "Not able to get current content. Try to reselect current content and reopen wizard";
                            Manager.log(Manager.LEVEL_ERROR, "Not able to get current content", "Page_Load()");
                            return;
                        }
                    }
                    else
                    {
                        isPage = true;
                    }
                }
                catch (System.Exception ex)
                {
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = ex.Message;
                    Manager.log(Manager.LEVEL_ERROR, ex.Message, "Page_Load()");
                    return;
                }
                // The default submission name joins the configured prefix with month, day, year,
                // hour and minute using underscores and no zero padding, so a time of 9:05 ends
                // the name with "_9_5".
                submissionName.Text = _config.submissionPrefix + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day + "_"
                                              + DateTime.Now.Year + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute;
                
                // Pre-fills the creator field with the signed-in user; WizardFinished stores this
                // field's text as the project's creator.
                txtUserName.Text = Context.User.Identity.Name;
                Manager.log(Manager.LEVEL_INFO, "Initial submission name: " + submissionName.Text + "; User:" + userName + "; ",
                "EditProject.Page_Load()"
                );

                // Client for the remote project service. A null result means Manager could not
                // build it from the configuration, so the wizard stops here.
                TalbeRio.Connect.GLExchange gex = Manager.getPDWSClient();
                if (gex == null)
                {

                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Not able to get user projects<br /> Configuration is incorrect";
                    return;

                }
                TalbeRio.Connect.Model.Project[] projs;
                try
                {
                    // An empty or null project list is treated as a failure, since projectsList
                    // and bindLanguages both need at least one project.
                    projs = gex.getProjects();
                    if (projs == null || projs.Length <= 0)
                    {
                        Wizard1.MoveTo(ProjectFiles);
                        Label3.Text = "Not able to get user projects<br /> The configured TalbeRio user does not have any projects associated or configuration is incorrect";
                        return;
                    }
                    projects = projs;
                }
                catch (Exception ex)
                {
                    // Turns the exception into a short reason for the user. An
                    // EndpointNotFoundException, matched by type name only, means the endpoint was
                    // not reached. A message containing "login" in any case reports an incorrect
                    // login. Anything else shows the raw message.
                    String errorType = "Configuration is incorrect";

                    if (ex.GetType().Name.Equals("EndpointNotFoundException"))
                    {
                        errorType = "Endpoint not found";
                    }
                    else if (ex.Message.ToLower().IndexOf("login") >= 0)
                    {
                        errorType = "Incorrect login";
                    }
                    else
                    {
                        errorType = ex.Message;
                    }
                    Manager.log(Manager.LEVEL_ERROR, "Not able to get user projects. " + errorType, "PageLoad");
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Not able to get user projects<br /> " + errorType;
                    return;

                }

                // The order matters: setDefaultValues fills projectsList and selects a project
                // before bindLanguages reads projectsList.SelectedValue to find that project's
                // language directions.
                setDefaultValues();

                bindLanguages();

            }
            else
            {
                // The per-language checkbox table is built in code, so on postbacks it must be
                // recreated with the same control IDs before control events are raised. Without
                // this, the CheckedChanged handlers of those checkboxes would not fire and their
                // posted state would be lost. The table exists only once StepChanged has assigned
                // a work ID.
                if (SessionID != Guid.Empty)
                {
                    if (Wizard1.ActiveStep == ProjectPages)
                        Load_Check();
                }
            }
        }

        /// <summary>
        /// Fills the first-step controls from the configuration and the GL settings store.
        /// Checkboxes without a matching setting keep whatever state they already have.
        /// </summary>
        private void setDefaultValues()
        {
            // Each remote project is listed by name, with its ticket as the value that
            // bindLanguages later matches on.
            foreach (TalbeRio.Connect.Model.Project p in projects)
            {
                projectsList.Items.Add(new ListItem(p.name, p.ticket));
            }

            // With no configured cmsProject the first remote project is selected; otherwise the
            // configured ticket is selected by value.
            if (string.IsNullOrEmpty(_config.cmsProject))
                projectsList.SelectedIndex = 0;
            else
                projectsList.SelectedValue = _config.cmsProject;


            skipSecondStep.Checked = false;

            // skipSummary decides whether the skip box appears. Null or "Never" hides it,
            // "Checked" shows it ticked, and any other value shows it unticked. When the box is
            // ticked, StepChanged finishes the wizard without showing the page list.
            if (_config.skipSummary == null || _config.skipSummary.Equals("Never"))
            {
                skipSecondStep.Visible = false;
            }
            else
            {
                skipSecondStep.Visible = true;
                if (_config.skipSummary.Equals("Checked"))
                {
                    skipSecondStep.Checked = true;
                }
            }

            List<GLSetting> settings = Manager.getGLSettings();
            foreach (GLSetting s in settings)
            {
                // A setting counts as on when its value is "1" or "true", ignoring case. Any other
                // value, including null, turns the matching checkbox off.
                Boolean isCheck = "1".Equals(s.value, StringComparison.CurrentCultureIgnoreCase) || "true".Equals(s.value, StringComparison.CurrentCultureIgnoreCase);

                // Each setting name maps to a single checkbox, and continue skips the remaining
                // comparisons; names not tested here are ignored.
                if (Constants.GLSETTING_AUTOPUBLISH.Equals(s.name))
                {
                    AutoPublish.Checked = isCheck;
                    continue;
                }
                if (Constants.GLSETTING_CANCEL_IF_RESEND.Equals(s.name))
                {
                    isCancelExisting.Checked = isCheck;
                    continue;
                }
                if (Constants.GLSETTING_DIS_COPY_CA.Equals(s.name))
                {
                    isSkipContentArea.Checked = isCheck;
                    continue;
                }
                if (Constants.GLSETTING_EXCL_EXPIRED.Equals(s.name))
                {
                    excludeExpired.Checked = isCheck;
                    continue;
                }
                if (Constants.GLSETTING_EXCL_UNCHANGED.Equals(s.name))
                {
                    CheckDetection.Checked = isCheck;
                    continue;
                }
                if (Constants.GLSETTING_INCL_CHILD.Equals(s.name))
                {
                    includeChildren.Checked = isCheck;
                    continue;
                }
                if (Constants.GLSETTING_INCL_REFERENCES.Equals(s.name))
                {
                    includeBlocks.Checked = isCheck;
                    continue;
                }
                // The due-date setting is either an absolute date in M/d/yyyy, copied as is, or a
                // relative offset that starts with a plus sign. Problems in either form are logged
                // as warnings and leave txtDate unchanged.
                if (Constants.GLSETTING_DUE_DATE.Equals(s.name)) {
                    try {
                        DateTime dt = DateTime.Now;
                        if (DateTime.TryParseExact(s.value, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out dt)){
                            txtDate.Text = s.value;
                        }else if (s.value.Trim().StartsWith("+")){
                            dt = DateTime.Now;
                            String v = s.value.Trim();
                            // The last character is the unit, and the characters between the plus
                            // sign and the unit are the amount. For "+12h" that gives type "h" and
                            // int.Parse("12"), so twelve hours are added to now. "m" means months,
                            // not minutes, and an unknown unit leaves the date at now.
                            String type = v.Substring(v.Length-1);
                            int val = int.Parse(v.Substring(1,v.Length-2));

                            if(type.Equals("d", StringComparison.CurrentCultureIgnoreCase)){
                                dt = dt.AddDays(val);
                            }else if(type.Equals("m", StringComparison.CurrentCultureIgnoreCase)){
                                dt = dt.AddMonths(val);
                            }else if(type.Equals("h", StringComparison.CurrentCultureIgnoreCase)){
                                dt = dt.AddHours(val);
                            }
                            // Written back in the same M/d/yyyy format that WizardFinished parses
                            // and calDate_SelectionChanged writes.
                            txtDate.Text = dt.ToString("M/d/yyyy");

                        }

                    } catch (System.Exception e) {
                        Manager.log(Manager.LEVEL_WARN, "Problem setting default dueDate", "WizardPageLoad()", e);
                    }
                };
            }
            
        }

        /// <summary>
        /// Rebuilds both language lists for the project selected in projectsList, then reloads the
        /// current content in the chosen source language. Called on first load and whenever the
        /// project or source language changes. A failure to match languages jumps to ProjectFiles
        /// with a message, and an unknown project ticket throws.
        /// </summary>
        private void bindLanguages()
        {
            // Only locales in which the current content exists, as filled by GetPageData or
            // GetIContent, can become source languages.
            List<String> langs = availableLanguages2;
            //Find project
            String pId = projectsList.SelectedValue;
            TalbeRio.Connect.Model.Project prj = null;
            // Projects are matched by ticket, the value each projectsList item was given in
            // setDefaultValues.
            foreach (TalbeRio.Connect.Model.Project p in projects)
            {
                if (p.ticket.Equals(pId))
                {
                    prj = p;
                    break;
                }
            }
            if (prj == null)
                throw new Exception("Project not found");

            //Source Languages
            List<TalbeRio.Translation.Common.LangMap> sources = Manager.getSourceLanguages();
            if (sources == null)
            {
                Manager.log(Manager.LEVEL_FATAL, "No source languages configured", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No source languages configured";
                return;
            }
            List<TalbeRio.Translation.Core.LangPair> langPairs = new List<LangPair>();
            // EPi , PD
            String matchedEpi = null, matchedPD = null;
            String defaultSourceValue = null;
            String defaultSourceMappedValue = null;

            // The previous source selection wins over the configured default, so a project change
            // keeps the user's source language when the new project supports it.
            if (!String.IsNullOrEmpty(lstSourceLanguage.SelectedValue))
                defaultSourceValue = lstSourceLanguage.SelectedValue;
            else
                defaultSourceValue = _config.defaultSource;

            // Each configured source mapping adds at most one entry: the first direction whose
            // sourceLanguage equals the mapping's PDLanguageLocale, ignoring case. The content
            // must also exist in the mapping's EPiLanguageLocale. The break stops a mapping being
            // added once per direction. Example: a mapping to "de-DE", with directions de-DE→fr-FR
            // and de-DE→it-IT, adds a single entry.
            foreach (TalbeRio.Translation.Common.LangMap lm in sources)
            {

                foreach (TalbeRio.Connect.Model.LanguageDirection ld in prj.languageDirections)
                {
                    if (ld.sourceLanguage.Equals(lm.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase)
                        && Manager.containsIgnoreCase(langs, lm.EPiLanguageLocale))
                    {
                        langPairs.Add(new LangPair(lm.EPiLanguage, lm.EPiLanguageLocale));

                        // The first match becomes the fallback default. defaultSourceMappedValue
                        // is set only when the preferred source locale is among the matches.
                        if (matchedEpi == null)
                        {
                            matchedEpi = lm.EPiLanguageLocale;
                            matchedPD = ld.sourceLanguage;
                        }//found
                        if (lm.EPiLanguageLocale.Equals(defaultSourceValue, StringComparison.CurrentCultureIgnoreCase))
                        {
                            defaultSourceMappedValue = ld.sourceLanguage;
                        }
                        break;
                    }
                }
            }
            if (langPairs == null || langPairs.Count <= 0)
            {
                Manager.log(Manager.LEVEL_FATAL, "No source languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No source languages found which match PD LanguageDirection";
                return;
            }

            // When this project does not support the preferred source, both the selected value and
            // its project-side locale fall back to the first match. This guarantees the target
            // search below has a non-null source to compare with.
            if (defaultSourceMappedValue == null)
            {
                defaultSourceValue = matchedEpi;
                defaultSourceMappedValue = matchedPD;
            }

            lstSourceLanguage.DataSource = langPairs;
            lstSourceLanguage.DataTextField = "Name";
            lstSourceLanguage.DataValueField = "Locale";
            lstSourceLanguage.DataBind();

            // The selection changes only when the chosen value is in the new list; otherwise the
            // list keeps its default selection.
            ListItem li = lstSourceLanguage.Items.FindByValue(defaultSourceValue);
            if (li != null)
                lstSourceLanguage.SelectedValue = defaultSourceValue;
            //Bind targets languages

            List<TalbeRio.Translation.Common.LangMap> targets = Manager.getTargetLanguages();
            if (targets == null)
            {
                Manager.log(Manager.LEVEL_FATAL, "No target languages configured", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No target languages configured";
                return;
            }

            // Target languages are the mappings that appear as the target of some direction
            // starting from the chosen source locale. For example, a project with de-DE→fr-FR and
            // en-US→es-ES offers only the French mapping when de-DE is the mapped source.
            List<TalbeRio.Translation.Core.LangPair> targetLangPairs = new List<LangPair>();
            foreach (TalbeRio.Translation.Common.LangMap lm in targets)
            {
                foreach (TalbeRio.Connect.Model.LanguageDirection ld in prj.languageDirections)
                {
                    if (ld.targetLanguage.Equals(lm.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase)
                        && defaultSourceMappedValue.Equals(ld.sourceLanguage, StringComparison.CurrentCultureIgnoreCase))
                    {
                        targetLangPairs.Add(new LangPair(lm.EPiLanguage, lm.EPiLanguageLocale));
                        break;
                    }
                }
            }
            if (targetLangPairs == null || targetLangPairs.Count <= 0)
            {
                Manager.log(Manager.LEVEL_FATAL, "No target languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No target languages found which match PD LanguageDirection";
                return;
            }else{
                
                //also update target langs list
                lstSource.DataSource = targetLangPairs;
                // lstSource is the pool of target languages still to choose from, and lstTarget
                // holds the chosen ones; the select and remove buttons move items between them.
                // Rebinding replaces the pool's items, while lstTarget keeps its entries across
                // project changes.
                lstSource.DataTextField = "Name";
                lstSource.DataValueField = "Locale";
                lstSource.DataBind();

                // The current source language is removed from both lists, so it is not offered as
                // a target.
                li = lstSource.Items.FindByValue(lstSourceLanguage.SelectedValue);
                if (li != null)
                    lstSource.Items.Remove(li);

                li = lstTarget.Items.FindByValue(lstSourceLanguage.SelectedValue);
                if (li != null)
                {
                    lstTarget.Items.Remove(li);
                }

                // Swaps the content held in the session for its version in the chosen source
                // language, which also updates the page title.
                if (isPage)
                    updatePageData(defaultSourceValue);
                else
                    updateIContent(defaultSourceValue);
            }
        }

        /// <summary>
        /// Creates one ProjectItemWithData for the given link and content type unless this work ID
        /// already has it, with a TranslationLanguageMap for each language currently in lstTarget.
        /// A failure for one target language drops only that language's entry. A failure outside
        /// that loop drops the whole item, and both kinds are logged as warnings.
        /// </summary>
        private void addContent(EPiServer.Core.PageReference pageLink, String contentType, String name, int indent, EPiServer.Core.PageReference parentLink, System.Guid sessionID, ref List<ProjectItemWithData> _projectItems, ref List<ProjectItemWithData> _existingItems)
        {
            

            try
            {
                // The content type is part of the match, so the same link may appear once as a
                // Page and once as a Block.
                ProjectItemWithData item = _projectItems.Find(
                    delegate(ProjectItemWithData pItem)
                    {
                        if (pItem.pageLink.Equals(pageLink.ToString()))
                        {
                            if (pItem.workId.Equals(sessionID))
                            {
                                return pItem.pageType.Equals(contentType);
                            }
                        }
                        return false;
                    });

                if (item == null)
                {
                    //find is page content type is nontranslatable
                        Boolean nt = true;
                        // nt starts true and turns false only when the content's ContentTypeID
                        // appears in the comma-separated GLSETTING_NT_CONTENTS setting. If loading
                        // the content or parsing that list throws, the warning is logged and nt
                        // keeps its value.
                        try{
                            IContentRepository _repo = ServiceLocator.Current.GetInstance<IContentRepository>();
                            IContent c = _repo.Get<IContent>(EPiServer.Core.ContentReference.Parse(pageLink.ToString()));

                            String nonTranslatbles = Manager.getGLSettingValue(Constants.GLSETTING_NT_CONTENTS);
                            if(nonTranslatbles!=null){
                                foreach( String nc in nonTranslatbles.Split( new Char[]{','}, StringSplitOptions.RemoveEmptyEntries)){
                                    if(c.ContentTypeID == int.Parse(nc)){
                                        nt = false;
                                        break;
                                    }
                                }
                            }
                        }catch(Exception ex){
                            Manager.log(Manager.LEVEL_WARN, "Problem checking is content non-translable.","addContent("+pageLink+","+name+")", ex);
                        }

                        

                        item = new ProjectItemWithData();

                        // The characters ; / : * ? " < > | & and ' in the name become spaces, so
                        // "A/B: C" is stored as "A B  C".
                        System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"[;\/:*?""<>|&']");
                        String pagename = reg.Replace(name, " ");

                        item.Id = Guid.NewGuid();
                        item.indent = indent;
                        item.pageLink = pageLink.ToString();
                        item.parentLink = parentLink.ToString();
                        item.pageName = pagename;
                        item.workId = sessionID;
                        item.createdDate = System.DateTime.Now;
                        // WizardFinished includes only items at status 2. Status 11 marks items
                        // that are listed but left out, and their languages start unchecked.
                        item.status = nt ? 2 : 11;
                        item.pageType = contentType;

                        foreach (ListItem target in lstTarget.Items)
                        {
                            try
                            {
                                // Language entries start checked only while nt is still true, and
                                // the checks below can only clear that flag.
                                int isChecked = nt ? 1 : 0;
                                
                                // With change detection on, a false result from
                                // GetDBMethods.IsFileChanged for this link and target language
                                // unchecks it. The last argument tells it whether the content is a
                                // page.
                                if(CheckDetection.Checked && !GetDBMethods.IsFileChanged(pageLink.ToString(), target.Value, sessionID, CheckDetection.Checked, contentType.Equals("Page"))){
                                    isChecked = 0;
                                }

                                // Expiry is read from the PageStopPublish property of the
                                // source-language version, and a stop-publish time before now
                                // unchecks the language. If the property or its value is missing,
                                // or the lookup throws, the flag stays as it is.
                                if (excludeExpired.Checked && isChecked == 1)
                                {
                                    try
                                    {
                                        IContent c1 = Manager.getContentVersion(EPiServer.Core.ContentReference.Parse(pageLink.ToString()), lstSourceLanguage.SelectedValue);
                                        if (c1.Property["PageStopPublish"] != null && c1.Property["PageStopPublish"].Value != null)
                                        {

                                            DateTime dt = (DateTime)c1.Property["PageStopPublish"].Value;
                                            if (dt < DateTime.Now)
                                            {
                                                Manager.log(Manager.LEVEL_INFO, c1.Name + " expired on " + dt.ToShortDateString() + " " + dt.ToShortTimeString(),
                                                    "AddContent2(" + pageLink + "," + contentType + "," + name + "," + sessionID + ")");
                                                isChecked = 0;
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Manager.log(Manager.LEVEL_WARN, "Exception while checking is page expired", "AddContent2(" + pageLink + "," + contentType + "," + name + "," + sessionID + ")", ex);
                                    }
                                    
                                }

                                // isExists marks a language that an existing item with the same
                                // pageLink already carries. Load_Check shows such languages with a
                                // red asterisk and a warning text.
                                Boolean isExists = false;
                                ProjectItemWithData existingItem = _existingItems.Find(
                                delegate(ProjectItemWithData p)
                                {
                                    return p.pageLink.Equals(item.pageLink);
                                });

                                if (existingItem != null)
                                {
                                    TranslationLanguageMap itmeExistingTranslation =
                                    existingItem.langMap.Find(delegate(TranslationLanguageMap p)
                                    {
                                        return p.localeId.Equals(target.Value);
                                    });
                                    if (itmeExistingTranslation != null)
                                        isExists = true;
                                }

                                // Each entry carries the work ID and link so it can be matched
                                // back to this run and item.
                                TranslationLanguageMap tlm = new TranslationLanguageMap
                                {
                                    Id = Guid.NewGuid(),
                                    pageLink = pageLink.ToString(),
                                    workId = sessionID,
                                    localeId = target.Value,
                                    isChecked = isChecked,
                                    isExists = isExists
                                };
                                item.langMap.Add(tlm);
                            }
                            catch (Exception e)
                            {
                                Manager.log(Manager.LEVEL_WARN, "AddContent(" + pageLink + "," + contentType + "," + name + "," + sessionID + ")", e);
                            }
                        }
                        // The item is added even when every language entry failed, leaving it with
                        // an empty langMap.
                        _projectItems.Add(item);

                   
                }
            }
            catch (Exception e)
            {
                Manager.log(Manager.LEVEL_WARN, "AddContent2(" + pageLink + "," + contentType + "," + name + "," + sessionID + ")", e);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
           
        }

        protected void Page_Prerender()
        {
        }

        /// <summary>
        /// Applies the status to the item with pageID, then recursively to its parent item in the
        /// list, until no parent is found. The parent is matched by ID alone, so parentLink "5"
        /// matches the links "5" and "5_12". An exception ends the walk with a warning.
        /// </summary>
        private void setParentsStatus(Guid sessionID, String pageID, int status, ref List<ProjectItemWithData> _projectItems)
        {
            try
            {

                
                // setPagesStatuses also checks or unchecks all of the item's languages, so
                // statuses and checkboxes move together.
                setPagesStatuses(sessionID, pageID, status, lstTarget, ref _projectItems);
                ProjectItemWithData projectItem = _projectItems.Find(
                delegate(ProjectItemWithData p)
                {
                    return p.pageLink.Equals(pageID);
                });
                ProjectItemWithData parentProjectItem = _projectItems.Find(
                delegate(ProjectItemWithData p)
                {

                    return p.pageLink.StartsWith(projectItem.parentLink + "_") || p.pageLink.Equals(projectItem.parentLink);
                }
                );
                if (parentProjectItem != null)
                {
                    setParentsStatus(sessionID, parentProjectItem.pageLink, status, ref _projectItems);
                }
            
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_WARN,"Exception updating parent status","setParentsStatus("+pageID+","+status+")",ex);
            }

        }

		/// <summary>
		/// Applies the status to every item whose parentLink equals pageID, then descends into each
		/// of their children. pageID must be the bare ID without a version part. That is why each
		/// child's link is cut at the first underscore before recursing, turning "42_7" into "42".
		/// </summary>
		private void setChildrenStatus(Guid sessionID, String pageID, int status, ref List<ProjectItemWithData> _projectItems)
        {
			try
            {
			    List<ProjectItemWithData> childrenProjectItems = _projectItems.FindAll(
			    delegate(ProjectItemWithData p)
			    {
			        return p.parentLink.Equals(pageID);
			    });
					
				
				foreach(ProjectItemWithData childrenProjectItem in childrenProjectItems){
					String newPageId = (childrenProjectItem.pageLink.Split(new Char[]{'_'}))[0];
					setPagesStatuses(sessionID, childrenProjectItem.pageLink, status, lstTarget, ref _projectItems);
					setChildrenStatus(sessionID, newPageId, status, ref _projectItems);
				}			
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_WARN,"Exception updating parent status","setParentsStatus("+pageID+","+status+")",ex);
            }

        }

        /// <summary>
        /// Enables the wizard's Finish button only while at least one language of at least one item
        /// is checked. The button is reached through the container the Wizard control creates for
        /// its finish navigation template.
        /// </summary>
        private void showHideFinish(Guid workId, List<ProjectItemWithData> _projectItems)
        {
            Boolean checkFinish = false;
            foreach (ProjectItemWithData item in _projectItems)
            {
                foreach (TranslationLanguageMap itemlang in item.langMap)
                {
                    if (itemlang.isChecked == 1)
                    {
                        checkFinish = true;
                        break;
                    }
                }
            }
            Button b = (Button)Wizard1.FindControl("FinishNavigationTemplateContainerID").FindControl("FinishButton");
            b.Enabled = checkFinish;
        }

        /// <summary>
        /// Sets the status on every item of this work ID with the given link, of any content type.
        /// It checks all their languages, except for statuses 0 and 11, which uncheck them all.
        /// </summary>
        private void setPagesStatuses(Guid sessionID, String pageID, int status, ListBox targets, ref List<ProjectItemWithData> _projectItems)
        {
            List<ProjectItemWithData> prjItmes = _projectItems.FindAll(
                delegate(ProjectItemWithData pItem)
                {
                    return pItem.workId.Equals(sessionID) && pItem.pageLink.Equals(pageID);
                });

            foreach (ProjectItemWithData prjItme in prjItmes)
            {
                prjItme.status = status;

                //Check/Uncheck Language checkboxes
                foreach (TranslationLanguageMap item in prjItme.langMap)
                {
                    if (status == 0 ||
                        status == 11)
                    {
                        item.isChecked = 0;

                    }
                    else
                    {
                        item.isChecked = 1;
                    }
                }

            }
        }

        /// <summary>
        /// Handler for the per-item checkbox in pagesToTranslate, whose CssClass carries the item's
        /// link. Toggling an item at status 2 sets it and its children to 11 and its parent chain
        /// to 2. Toggling any other status sets the item and its children to 2. The list, checkbox
        /// table and Finish button are then refreshed from the updated items.
        /// </summary>
        protected void changePageStatus(Object sender, EventArgs e)
        {

            List<ProjectItemWithData> _projectItems = projectItems2;

            Guid sessionId = SessionID;
            String selectedPageId = ((CheckBox)sender).CssClass.ToString();
            ProjectItemWithData projectItem = _projectItems.Find(
            delegate(ProjectItemWithData p)
            {
                return p.pageLink.Equals(selectedPageId);
            });
            int projectItemStatus = projectItem.status;

            if (projectItemStatus == 2)
            {
                setPagesStatuses(sessionId, selectedPageId, 11, lstTarget, ref _projectItems);
                ProjectItemWithData parentProjectItem = _projectItems.Find(
                delegate(ProjectItemWithData p)
                {
                    return p.pageLink.StartsWith(projectItem.parentLink + "_") || p.pageLink.Equals(projectItem.parentLink);
                }
                );
                if(parentProjectItem != null){
                    setParentsStatus(sessionId, parentProjectItem.pageLink, 2, ref _projectItems);
                }
				// Children are keyed by the bare ID, so the link is cut at the first underscore
				// first.
				setChildrenStatus(sessionId, (selectedPageId.Split(new Char[]{'_'}))[0], 11, ref _projectItems);
            }
            else
            {
                setPagesStatuses(sessionId, selectedPageId, 2, lstTarget, ref _projectItems);
                    
                setChildrenStatus(sessionId, (selectedPageId.Split(new Char[]{'_'}))[0], 2, ref _projectItems);
            }
            // Written back before rebinding so that Load_Check, which reads projectItems2, sees
            // the new statuses.
            projectItems2 = _projectItems;
            pagesToTranslate.DataSource = _projectItems;
            pagesToTranslate.DataBind();
            Load_Check();
            showHideFinish(sessionId, projectItems2);
        }

       

        /// <summary>
        /// Hands the stored project to ScheduledJob.doSendProject by its local ID.
        /// </summary>
        private void sendToPD(Guid projectId)
        {
            TalbeRio.Translation.Service.ScheduledJob.doSendProject(projectId);
        }

        /// <summary>
        /// Creates the local project from the first step's fields and the collected items, stores
        /// it through Manager, clears the wizard's session lists and can send the project on at
        /// once. StepChanged also calls it directly with null arguments when the summary step is
        /// skipped. On any exception the remaining steps do not run and Label3 reports the message.
        /// </summary>
        protected void WizardFinished(Object sender, EventArgs e)
        {
            try
            {
                Manager.log(Manager.LEVEL_INFO, "Wizard finished", "WizardFinished()");
                List<ProjectItemWithData> _projectItems = projectItems2;
                String createdBy = Context.User.Identity.Name;
                String pdProjectName = projectsList.SelectedItem.Text;
                String pdProjectID = projectsList.SelectedItem.Value;
                String strDate = txtDate.Text;

                // The due date is parsed as M/d/yyyy, falling back to now, and 20 hours are then
                // added. A parsed date at midnight therefore becomes 20:00 that day, and an
                // unparseable date becomes 20 hours from now.
                DateTime dt = DateTime.Now;
                if (!DateTime.TryParseExact(strDate, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out dt))
                    dt = DateTime.Now;
                dt = dt.AddHours(20);
                // projectStatus starts at 1, and workId ties the project to the items and language
                // entries built in this run.
                TalbeRio.Translation.Common.Project project = new TalbeRio.Translation.Common.Project
                {
                    Id = Guid.NewGuid(),
                    projectName = submissionName.Text,
                    projectStatus = 1,
                    workId = SessionID,
                    sourceLanguage = lstSourceLanguage.SelectedValue,
                    instructions = transInstruction.Text,
                    autoPublish = AutoPublish.Checked,
                    createdDate = DateTime.Now,
                    creator = txtUserName.Text,
                    dueDate = dt,
                    projectTicket = pdProjectID,
                    pdProjectName = pdProjectName,
                    skipContentArea = isSkipContentArea.Checked
                };
                // Only items at status 2 are passed on, together with the chosen target languages
                // and the existing items loaded in StepChanged.
                Manager.addProjectLanguagesAndItems(project, lstTarget,
                 _projectItems.FindAll(delegate(ProjectItemWithData i)
                {
                    return i.status == 2;
                })
                ,existingItems2);
                
                Manager.addProject(project);
                Manager.log(Manager.LEVEL_INFO, "Project created. LocalId:"+project.Id,"WizardFinished()");
                //Remove item from session
         
                Label3.Text = "Project is created";


                // Removing these keys means a later run sees empty lists from the getters.
                Session.Remove("CHECKED_ITEMS");
                Session.Remove(projectItemsSession);
                Session.Remove(existingItemsSession);
                Session.Remove(availableLanguagesSession);

                // pushToPD is compared with "1"; any other value leaves the project stored without
                // sending it here.
                if (_config.pushToPD.Equals("1"))
                {
                    Manager.log(Manager.LEVEL_INFO, "Submission will be pushed to PD immediately", "EdiProject.WizardFinished");
                    sendToPD(project.Id);
                }
                else
                {
                    Manager.log(Manager.LEVEL_INFO, "'Automatically Push Submissions to TalbeRio' is disabled", "EdiProject.WizardFinished");
                }
            }
            catch (System.Exception ex)
            {
                Manager.log(Manager.LEVEL_WARN, "Exception when finishing wizard", "WizardFinished()", ex);

                Label3.Text = "No project is created. " + ex.Message;
                return;
            }
        }

       
        
        /// <summary>
        /// Rebuilds the grid of per-language checkboxes in Panel1 from projectItems2: a header row
        /// of target locales, then one row per item with one checkbox per TranslationLanguageMap.
        /// langMap entries are created and synced in lstTarget order, so the columns line up with
        /// the header. Runs after each change and on every postback in the ProjectPages step, so
        /// the dynamic checkboxes exist for their events.
        /// </summary>
        protected void Load_Check()
        {
            Table tb = new Table();
            tb.BorderWidth = Unit.Pixel(0);
            tb.CellPadding = 0;
            tb.CellSpacing = 0;
            tb.Width = Unit.Percentage(100);
            tb.ID = "tb";

            TableCell tc = new TableCell();
            TableRow tr = new TableRow();
            
            // Each chosen target language adds a spacer cell and a bold label with its locale
            // value to the header, followed by one trailing spacer.
            foreach (ListItem item in lstTarget.Items)
            {
                 tc = new TableCell();
                 tc.Text = "&nbsp;";
                 tr.Cells.Add( tc);           
                TableCell tc1 = new TableCell();
                Label lbl = new Label();
                lbl.ID = "lbl" + item.Value;
                lbl.Text = item.Value;
                lbl.Font.Bold = true;
                tc1.CssClass = "EP-tableHeading";
                tr.Height = Unit.Pixel(22);
                tc1.Controls.Add(lbl);
                tr.Cells.Add(tc1);

                tb.Rows.Add(tr);
            }

            tc = new TableCell();
            tc.Text = "&nbsp;";
            tr.Cells.Add(tc);
            
            TableRow tr1 = new TableRow();
                
            List<ProjectItemWithData> _projectItems =  projectItems2;
            if (_projectItems == null)
            {
                Manager.log(Manager.LEVEL_DEBUG, "empty projectItems", "Load_check");
                return;
            }
            Boolean showAstHelpMessage = false;
            int counter = 0;

            // Used below to disable languages that the EPiServer language settings do not allow
            // for a given content item.
            IContentLanguageSettingsHandler accessControlList = ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>();

            Boolean isDisable = false;
            foreach (ProjectItemWithData item in _projectItems)
            {
                // counter makes a row only for items with at least one language entry; an item
                // with an empty langMap adds no row.
                counter = 0;
                foreach (TranslationLanguageMap itempage in item.langMap)
                {
                    if (counter == 0)
                    {
                        tr1 = new TableRow();
                        counter++;
                    }
                    CheckBox cb1 = new CheckBox();
                    // The ID packs locale, link and content type separated by dots, and
                    // chk_CheckedChanged splits it back in that order. For example, "de.42_7.Page"
                    // gives locale "de", link "42_7" and type "Page".
                    cb1.ID = itempage.localeId + "." + itempage.pageLink+"."+item.pageType;
                    cb1.CheckedChanged += new System.EventHandler(chk_CheckedChanged);
                    // AutoPostBack sends each click at once, so chk_CheckedChanged runs and the
                    // Finish button state follows every change.
                    cb1.AutoPostBack = true;
                    cb1.EnableViewState = true;
                    cb1.Checked = (itempage.isChecked == 1) ? true : false;




                    // Languages not allowed for the content are shown unticked and disabled. Their
                    // entry is also cleared so showHideFinish does not count it, and disableChkLbl
                    // then explains the disabled boxes.
                    if (!accessControlList.IsLanguageAllowed(EPiServer.Core.ContentReference.Parse(itempage.pageLink), itempage.localeId))
                    {
                        cb1.Checked = false;
                        cb1.Enabled = false;
                        itempage.isChecked = 0;
                        isDisable = true;
                    }

                    TableCell tc2 = new TableCell();
                    tc2.Height = Unit.Pixel(22);
                    tc2.Wrap = false;
                    tc2.Controls.Add(cb1);
                    if (itempage.isExists)
                    {
                        showAstHelpMessage = true;
                        Label exists = new Label();
                        exists.ForeColor = System.Drawing.Color.Red;
                        exists.Text = "*";

                        tc2.Controls.Add(exists);
                    }
                    tc = new TableCell();
                    tc.Text = "&nbsp;";
                    tr1.Cells.Add(tc);
                    tr1.Cells.Add(tc2);
                    
                }
                if (counter > 0)
                {
                    tb.Rows.Add(tr1);
                }
            }

            if (isDisable)
                disableChkLbl.Visible = true;
            else
                disableChkLbl.Visible = false;

            // Shades every row at an odd index, starting with the second row.
            for (int j = 0; j <= tb.Rows.Count - 1; j++)
            {
                if (j % 2 != 0)
                {
                    tb.Rows[j].BackColor = System.Drawing.Color.FromName("#ECEFF3");
                }
            }


            // Clearing first avoids a second table with the "tb" ID when Load_Check runs twice in
            // one request, as happens when Page_Load and then changePageStatus both call it.
            Panel1.Controls.Clear();
            Panel1.Controls.Add(tb);

            if (showAstHelpMessage == true)
            {
                existingLbl.Text = "* A submission for this page(s) and language combination(s) already exists, creating a new one will cancel the ongoing work. Uncheck the page(s) or language(s) to remove them from the current submission.";
            }
            else
            {
                existingLbl.Text = "";
            }
        }

		private void checkSubBlocks(EPiServer.Core.PageReference pageLink, Guid sessionID, int indent)
        {
			IContentRepository _repo = ServiceLocator.Current.GetInstance<IContentRepository>();
			IContent c = _repo.Get<EPiServer.Core.IContent>(EPiServer.Core.ContentReference.Parse(pageLink.ToString()));
			
			foreach (EPiServer.Core.PropertyData p in c.Property) {
			}
		}
		


        /// <summary>
        /// Adds each item of a content area as a Block under the owning content. Each item is
        /// loaded in the current source language, and failures are logged per item while the loop
        /// continues.
        /// </summary>
        private void processContentArea(EPiServer.Core.ContentArea area, EPiServer.Core.PageReference pageLink, System.Guid sessionID, int indent, ref List<ProjectItemWithData> _projectItems, ref List<ProjectItemWithData> _existingItems)
        {
            foreach (EPiServer.Core.ContentAreaItem item in area.Items)
            {
                try
                {
                    IContent cv = null;
                    try
                    {
                        cv = Manager.getContentVersion(item.ContentLink, lstSourceLanguage.SelectedValue);
                    }
                    catch (Exception)
                    {
                    }

                    // Only content without a PageLink property is added, so pages in a content
                    // area are not added here.
                    if (cv.Property["PageLink"] == null)
                    {
                        // The parent link is cut at the first underscore, so "12_345" becomes "12"
                        // and the block is related to the owner's ID rather than to a version.
                        String parentLink = "" + pageLink;
                        if (parentLink.IndexOf('_') > 0)
                        {
                            parentLink = parentLink.Substring(0, parentLink.IndexOf('_'));
                        }

                        processContent(cv.ContentLink.ToPageReference(), "Block", cv.Name, indent, PageReference.Parse(parentLink), sessionID, ref _projectItems, ref _existingItems);
                    }
                }
                catch (Exception e)
                {
                    Manager.log(Manager.LEVEL_ERROR, "addBlocksToProject(" + pageLink + "," + sessionID + ")", e);
                }
            }

        }

        /// <summary>
        /// Loads the content behind pageLink and scans its properties for blocks, content areas and
        /// reference lists; indent is the level given to anything found.
        /// </summary>
        private void addBlocksToProject(EPiServer.Core.PageReference pageLink, System.Guid sessionID, int indent, ref List<ProjectItemWithData> _projectItems, ref List<ProjectItemWithData> _existingItems)
        {
            IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            IContent c = repo.Get<IContent>(EPiServer.Core.ContentReference.Parse(pageLink.ToString()));

            processProps(c.Property, pageLink, sessionID, indent, ref _projectItems, ref _existingItems);
        }

        /// <summary>
        /// Walks the properties recursively and logs a failing property while still scanning the
        /// rest.
        /// </summary>
        private void processProps(EPiServer.Core.PropertyDataCollection props, EPiServer.Core.PageReference pageLink, System.Guid sessionID, int indent, ref List<ProjectItemWithData> _projectItems, ref List<ProjectItemWithData> _existingItems)
        {
            foreach (EPiServer.Core.PropertyData prop in props)
            {
                try
                {
                    // A Type of "Block" marks a block embedded as a property, so its own
                    // properties belong to the same owner link and are scanned with it.
                    if (prop.Type.ToString().Equals("Block"))
                    {
                        EPiServer.Core.ContentData cd = (EPiServer.Core.ContentData)prop.Value;
                        processProps(cd.Property, pageLink, sessionID, indent, ref _projectItems, ref _existingItems);
                    }

                    if (prop.PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea") && prop.Value != null)
                    {
                        processContentArea((EPiServer.Core.ContentArea)prop.Value, pageLink, sessionID, indent, ref _projectItems, ref _existingItems);
                    }

                    // A value that is a list of ContentReference adds each referenced item under
                    // pageLink. The type is left null so processContent detects it.
                    IList<EPiServer.Core.ContentReference> list = prop.Value as IList<EPiServer.Core.ContentReference>;
                    if (list != null)
                    {
                        IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();
                        foreach (EPiServer.Core.ContentReference item in list)
                        {
                            IContent c = repo.Get<IContent>(item);
                            processContent(item.ToPageReference(), null, c.Name, indent, pageLink, sessionID, ref _projectItems, ref _existingItems);
                        }
                    }
                }
                catch (Exception e)
                {
                    Manager.log(Manager.LEVEL_ERROR, "addBlocksToProject(" + pageLink + "," + sessionID + ")", e);
                }
            }
        }

        /// <summary>
        /// Central step of the collection walk. It resolves the content type when none is given.
        /// For content not yet collected under this work ID and type, it adds the item, then
        /// follows its blocks and references (includeBlocks) and its child pages (includeChildren)
        /// one indent level deeper. Content already collected ends that branch, so references
        /// leading back to it add nothing more.
        /// </summary>
        private void processContent(EPiServer.Core.PageReference pageLink, String contentType2, String name, int indent, EPiServer.Core.PageReference parentLink, System.Guid sessionID, ref List<ProjectItemWithData> _projectItems, ref List<ProjectItemWithData> _existingItems)
        {

            String contentType = contentType2;
            // A null type is resolved by asking DataFactory for a page at the link; a null result
            // or an exception makes it a Block.
            if (contentType == null)
            {
                try
                {
                    EPiServer.Core.PageData pd = DataFactory.Instance.GetPage(pageLink);
                    if (pd != null)
                        contentType = "Page";
                    else
                        contentType = "Block";
                }
                catch (Exception ex)
                {
                    contentType = "Block";
                }
            }
            ProjectItemWithData item = _projectItems.Find(
            delegate(ProjectItemWithData pItem)
            {
                if (pItem.pageLink.Equals(pageLink.ToString()))
                {
                    if (pItem.workId.Equals(sessionID))
                    {
                        return pItem.pageType.Equals(contentType);
                    }
                }
                return false;
            });

            if (item == null)
            {
                addContent(pageLink, contentType, name, indent, parentLink, sessionID, ref _projectItems, ref _existingItems);
                if (includeBlocks.Checked)
                {
                    addBlocksToProject(pageLink, sessionID, indent + 1, ref _projectItems, ref _existingItems);
                }

                if (includeChildren.Checked)
                {
                        getSubPagesWithLanguage(pageLink, new LanguageSelector(lstSourceLanguage.SelectedValue), indent + 1, sessionID, ref _projectItems, ref _existingItems);
                }
            }

        }

        

        /// <summary>
        /// Runs on every step change but only acts when entering ProjectPages. It loads existing
        /// items if requested, ensures a work ID and collects the content tree from the current
        /// page or block. It then either finishes at once or shows the list. Collected items
        /// accumulate across visits, and the check in processContent stops repeat visits from
        /// adding the same content twice. Errors jump to ProjectFiles.
        /// </summary>
        protected void StepChanged(Object sender, EventArgs e)
        {
            try
            {
                if (Wizard1.ActiveStep == ProjectPages)
                {
                    Manager.log(Manager.LEVEL_DEBUG, "Going to second step", "StepChanged()");
                    List<ProjectItemWithData> _projectItems = projectItems2;
                    // Reset on each visit, so isExists reflects the current target and source
                    // languages, or nothing when cancelling is off.
                    existingItems2 = new List<ProjectItemWithData>();

                    if (isCancelExisting.Checked)
                    {
                        existingItems2 = Manager.getExistingItems(lstTarget.Items, lstSourceLanguage.SelectedValue);
                    }
                    List<ProjectItemWithData> _existingItems = existingItems2;
                    Guid sessionID = SessionID;

                    if (sessionID == Guid.Empty)
                    {
                        sessionID = Guid.NewGuid();
                        SessionID = sessionID;
                    }

                    // A page starts at indent 1 with its own parent. For a block, the parent is
                    // taken from content that references it.
                    EPiServer.Core.PageData pd = GetPageData();
                    if (pd != null)
                    {
                        Manager.log(Manager.LEVEL_INFO, "processing PageData", "StepChanged()");
                        processContent(pd.ContentLink.ToPageReference(), "Page", pd.Name, 1, pd.ParentLink, sessionID, ref _projectItems, ref _existingItems);
                    }
                    else
                    {
                        IContent ic = GetIContent();
                        if (ic != null)
                        {
                            Manager.log(Manager.LEVEL_INFO, "processing BlockData", "StepChanged()");
                            String parent = ic.ParentLink.ToPageReference().ToString();
                            try
                            {
                                IContentRepository _repo = ServiceLocator.Current.GetInstance<IContentRepository>();

                                // When several items reference the block, the loop leaves the
                                // owner of the last reference in parent. If there are no
                                // references, or the lookup throws before any owner is read, the
                                // block's own ParentLink is used.
                                IEnumerable<ReferenceInformation> ref_inf = _repo.GetReferencesToContent(ic.ContentLink, true);
                                foreach (ReferenceInformation rinf in ref_inf)
                                {
                                    parent = _repo.Get<IContent>(rinf.OwnerID).ContentLink.ToPageReference().ToString();
                                }
                            }
                            catch (Exception ex) { }
                            processContent(ic.ContentLink.ToPageReference(), "Block", ic.Name, 1, PageReference.Parse(parent), sessionID, ref _projectItems, ref _existingItems);
                        }
                    }

                    // With the summary skipped, the project is created at once and the wizard
                    // moves to ProjectFiles, where Label3 shows the result.
                    if (skipSecondStep.Checked)
                    {
                        WizardFinished(null, null);
                        Wizard1.MoveTo(ProjectFiles);
                    }
                    else
                    {
                        pagesToTranslate.DataSource = _projectItems;
                        pagesToTranslate.DataBind();

                        Load_Check();

                        Manager.log(Manager.LEVEL_INFO, "Number of pages:" + _projectItems.Count, "StepChanged()");
                        showHideFinish(sessionID, _projectItems);
                    }

                    // Both lists are stored back after the walk, since the getters may have handed
                    // out lists not yet held in the session.
                    projectItems2 = _projectItems;
                    existingItems2 = _existingItems;
                }
            }
            catch (System.Exception ex)
            {
                Manager.log(Manager.LEVEL_ERROR, "Exception going to second step", "StepChanged()",ex);
                Label3.Text = "No project is created. Exception:" + ex.Message;
                Wizard1.MoveTo(ProjectFiles);
                return;
            }

        }

        /// <summary>
        /// Handler for the per-language checkboxes built in Load_Check. Checking a language also
        /// sets its item to status 2, so WizardFinished includes the item. Unchecking clears only
        /// that language and leaves the item status as it is. Errors are logged, and the Finish
        /// button state is still refreshed.
        /// </summary>
        private void chk_CheckedChanged(object sender, EventArgs e)
        {
            List<ProjectItemWithData> _projectItems = projectItems2;
            try
            {
                String chkID = ((CheckBox)sender).ID.ToString();
                bool chkStatus = ((CheckBox)sender).Checked;
                // Splits the ID built in Load_Check, so the three parts must not contain dots
                // themselves.
                String[] lst = chkID.Split(new char[] { '.' });
                String localeID = lst[0];
                String pageLink = lst[1];
                String pageType = lst[2];

                ProjectItemWithData pi = _projectItems.Find(
                    delegate(ProjectItemWithData pItem)
                    {
                        return pItem.workId.Equals(SessionID)
                            && pItem.pageType.Equals(pageType) &&
                            pItem.pageLink.Equals(pageLink);
                    });

                TranslationLanguageMap tlm = pi.langMap.Find(
                    delegate(TranslationLanguageMap item)
                    {
                        return item.localeId.Equals(localeID);
                    });

                if (tlm != null)
                {
                    if (chkStatus)
                    {
                        tlm.isChecked = 1;
                        pi.status = 2;
                    }
                    else
                    {
                        tlm.isChecked = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_WARN,"Exception updating page status","chk_CheckedChanged()",ex);
            }
            showHideFinish(SessionID, _projectItems);
            projectItems2 = _projectItems;
        }

        /// <summary>
        /// Adds each direct child of parent as a Page at the given indent, using the child's own
        /// parent link. processContent then descends further while includeChildren is checked. A
        /// failing child is logged, and its siblings are still processed.
        /// </summary>
        private void getSubPagesWithLanguage(PageReference parent, LanguageSelector langSelector, int indent, Guid sessionID, ref List<ProjectItemWithData> _projectItems, ref List<ProjectItemWithData> _existingItems)
        {
            IContentRepository _repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            IEnumerable<IContent> pages = _repo.GetChildren<IContent>(EPiServer.Core.ContentReference.Parse(parent.ToString()));
            foreach (var page in pages)
            {
                try
                {
                        processContent(page.ContentLink.ToPageReference(), "Page", page.Name, indent, page.ParentLink.ToPageReference(), sessionID, ref _projectItems, ref _existingItems);
                }
                catch (Exception e)
                {
                    Manager.log(Manager.LEVEL_WARN, "Exception in childs lookup", "getSubPagesWithLanguage(" + parent + "," + langSelector.LanguageBranch + ")", e);
                }
            }
        }


        /// <summary>
        /// Moves every remaining language from the pool to the chosen list, copying each into a new
        /// ListItem, then syncs the item language entries to the new selection.
        /// </summary>
        protected void btnSelecttarget_Click(object sender, EventArgs e)
        {
            
            List<ProjectItemWithData> _projectItems = projectItems2;
            int size2 = lstSource.Items.Count;
            if (size2 != 0)
            {
                for (int cnt2 = 0; cnt2 < size2; cnt2++)
                {
                    ListItem li = new ListItem();
                    li.Text = lstSource.Items[cnt2].Text;
                    li.Value = lstSource.Items[cnt2].Value;
                    lstTarget.Items.Add(li);

                }
                lstSource.Items.Clear();
                lstTarget.SelectedIndex = 0;

            }
            syncTargetLanguages(_projectItems);
            projectItems2 = _projectItems;
        }

        /// <summary>
        /// Moves all chosen languages back to the pool; after syncTargetLanguages, every item's
        /// langMap is empty.
        /// </summary>
        protected void btnRemovetarget_Click(object sender, EventArgs e)
        {
            List<ProjectItemWithData> _projectItems = projectItems2;
            int size2 = lstTarget.Items.Count;
            if (size2 != 0)
            {
                for (int cnt2 = 0; cnt2 < size2; cnt2++)
                {
                    ListItem li = new ListItem();
                    li.Text = lstTarget.Items[cnt2].Text;
                    li.Value = lstTarget.Items[cnt2].Value;
                    lstSource.Items.Add(li);
                }
                lstTarget.Items.Clear();

            }
            syncTargetLanguages(_projectItems);
            projectItems2 = _projectItems;
        }

        // Get projects defined for user
        protected void projectChanged(Object sender, EventArgs e)
        {
            bindLanguages();
        }

        protected void sourceChanged(Object sender, EventArgs e)
        {
            
            bindLanguages();
            projectItems2 = new List<ProjectItemWithData>();
        
        }

        /// <summary>
        /// Moves only the selected chosen languages back to the pool.
        /// </summary>
        protected void btnRemovesingletarget_Click(object sender, EventArgs e)
        {
            List<ProjectItemWithData> _projectItems = projectItems2;

            // Selected items are gathered in a scratch ListBox and removed afterwards, since
            // removing from lstTarget.Items while enumerating it would break the foreach.
            ListBox lt = new ListBox();
            foreach (ListItem lstLngtarget in lstTarget.Items)
            {
                if (lstLngtarget.Selected == true)
                {
                    lstSource.Items.Add(lstLngtarget);
                    lt.Items.Add(lstLngtarget);
                }

            }
            foreach (ListItem li in lt.Items)
            {
                lstTarget.Items.Remove(li);
            }
            if (lstTarget.Items.Count > 0)
            {
                lstTarget.SelectedIndex = 0;
            } syncTargetLanguages(_projectItems);
            projectItems2 = _projectItems;
        }

        /// <summary>
        /// Moves the selected pool languages into lstTarget, using the same scratch-list pattern as
        /// btnRemovesingletarget_Click, then syncs.
        /// </summary>
        protected void btnSelectsingletarget_Click(object sender, EventArgs e)
        {
            List<ProjectItemWithData> _projectItems = projectItems2;
            ListBox lt = new ListBox();
            foreach (ListItem lstLngtarget in lstSource.Items)
            {
                if (lstLngtarget.Selected == true)
                {
                    lstTarget.Items.Add(lstLngtarget);
                    lt.Items.Add(lstLngtarget);
                }
            }
            foreach (ListItem li in lt.Items)
            {
                lstSource.Items.Remove(li);
            }


            syncTargetLanguages(_projectItems); 
            //Update projectItems list
            projectItems2 = _projectItems;
        }

        /// <summary>
        /// Makes each item's langMap match lstTarget. Entries for kept locales are reused with
        /// their flags, new locales get a checked entry, and locales no longer chosen are dropped.
        /// Example: an item with entries de and fr, with targets now fr and it, ends with the old
        /// fr entry followed by a new checked it entry. A failure for one language is logged and
        /// skips only that language.
        /// </summary>
        private void syncTargetLanguages(List<ProjectItemWithData> _projectItems)
        {
            try
            {
                //target lang list
                foreach (ProjectItemWithData pageLanguages in _projectItems)
                {
                    List<TranslationLanguageMap> newLangMaps = new List<TranslationLanguageMap>();
                    foreach (ListItem target in lstTarget.Items)
                    {
                        try
                        {
                            Boolean isNew = false;
                            foreach (TranslationLanguageMap tlm in pageLanguages.langMap)
                            {
                                if (target.Value.Equals(tlm.localeId))
                                {
                                    newLangMaps.Add(tlm);
                                    isNew = true;
                                    break;
                                }
                            }
                            if (!isNew)
                            {
                                TranslationLanguageMap tlm = new TranslationLanguageMap
                                {
                                    Id = Guid.NewGuid(),
                                    pageLink = pageLanguages.pageLink,
                                    workId = SessionID,
                                    localeId = target.Value,
                                    isChecked = 1
                                };
                                newLangMaps.Add(tlm);
                            }
                        }
                        catch (Exception e)
                        {
                            Manager.log(Manager.LEVEL_WARN, "Exception updating page "+pageLanguages.displayName+" with lang "+target.Value,"syncTargetLanguages()",e);

                        }
                    }
                    pageLanguages.langMap = newLangMaps;

                }
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_WARN, "Exception synchronizing pages", "syncTargetLanguages()", ex);
            }
        }
        /// <summary>
        /// Changing whether children or blocks are followed discards the collected items, so the
        /// next entry to ProjectPages collects again with the new option.
        /// </summary>
        protected void includeChildren_changed(Object sender, EventArgs e)
        {
            projectItems2 = new List<ProjectItemWithData>();
        }

        protected void includeBlocks_changed(Object sender, EventArgs e)
        {
            projectItems2 = new List<ProjectItemWithData>();
        }

        

        /// <summary>
        /// Reads the language of the page held in the session; the session value must be a
        /// PageData.
        /// </summary>
        public String GetPageLanguageId()
        {
            return ((EPiServer.Core.PageData)Session["PageData"]).LanguageID.ToString();
        }

        private bool isPage = false;
        /// <summary>
        /// Row counter for GetRowColor; as a field of the page object, it restarts at zero each
        /// request.
        /// </summary>
        private int counter = 0;
        /// <summary>
        /// Uses the same M/d/yyyy format that WizardFinished parses.
        /// </summary>
        protected void calDate_SelectionChanged(object sender, EventArgs e)
        {
            
             txtDate.Text = calDate.SelectedDate.ToString("M/d/yyyy");
        }

        /// <summary>
        /// Registers a startup script that calls the client function popupCalendar, so the calendar
        /// popup is shown again after a month-navigation postback.
        /// </summary>
        public void KeepCalendarVisible(object sender,MonthChangedEventArgs e)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "myScript", "<script language=JavaScript>popupCalendar();</script>");
        }

		/// <summary>
		/// Days before today are greyed and cannot be selected, so the calendar cannot pick a past
		/// due date.
		/// </summary>
		protected void DayRender(Object sender, DayRenderEventArgs e)
        {
            if (e.Day.Date < DateTime.Now.Date)
            {
                e.Day.IsSelectable = false;
                e.Cell.ForeColor = System.Drawing.Color.Gray;
            }
        }

        /// <summary>
        /// Alternates row colours: the first call returns "#ECEFF3", the second "#FFF", and so on.
        /// </summary>
        protected string GetRowColor()
        {
            if (counter++ % 2 == 0)
            {
                return "#ECEFF3";
            }
            return "#FFF";
        }

        /// <summary>
        /// Returns the session's content as a PageData, or null when there is none or it is not a
        /// page; a failing cast is logged at debug level. When the language list is empty, it also
        /// records which configured source locales have a version of the page. It then stores the
        /// page back and sets the title.
        /// </summary>
        public EPiServer.Core.PageData GetPageData()
        {
            List<String> langs = availableLanguages2;
            EPiServer.Core.PageData p = null;
            try
            {
                p = (EPiServer.Core.PageData)Session["PageData"];
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_DEBUG, "not a PageData. " + ex.Message, "getpagedata");
                return p;
            }

            if (p == null)
                return p;

            EPiServer.Core.ContentReference c = p.ContentLink.ToReferenceWithoutVersion();
            

            // Each configured source locale is tried with Manager.getPageVersion. Locales with no
            // version, or whose lookup throws, are left out.
            if (langs == null || langs.Count == 0)
            {
                langs = new List<string>();
                List<TalbeRio.Translation.Common.LangMap> l = TalbeRio.Translation.Core.Manager.getSourceLanguages();
                foreach (TalbeRio.Translation.Common.LangMap lang in l)
                {
                    try
                    {
                            EPiServer.Core.PageData p1 = Manager.getPageVersion(c.ToPageReference(), lang.EPiLanguageLocale);
                            if (p1 != null)
                                langs.Add(lang.EPiLanguageLocale);
                        
                    }
                    catch (Exception) { }
                }
            }

            availableLanguages2 = langs;
            if (p != null) {
                 Session["PageData"]=p;
                 this.Page.Title = "Translation wizard - " + p.Name + "(" + p.ContentLink + ")";
            }
            return p;
        }

        /// <summary>
        /// Replaces the session's page with its version in epiLocale and retitles the wizard; a
        /// null result leaves the session unchanged.
        /// </summary>
        public void updatePageData(String epiLocale)
        {
            EPiServer.Core.PageData p = null;
            try
            {
                p = (EPiServer.Core.PageData)Session["PageData"];
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_ERROR,  "not a PageData. " + ex.Message, "getpagedata");
            }

            p = Manager.getPageVersion(p.ContentLink.ToReferenceWithoutVersion().ToPageReference(), epiLocale);
            if (p != null)
            {
                Session["PageData"] = p;
                this.Page.Title = "Translation wizard - " + p.Name + "(" + p.ContentLink + ")";
            }


        }

        /// <summary>
        /// Works like GetPageData for any IContent, such as a block. It returns null when the
        /// session holds nothing or a non-IContent value. Otherwise it records the available source
        /// locales through Manager.getContentVersion when the list is empty, and stores the content
        /// back.
        /// </summary>
        public IContent GetIContent()
        {
            List<String> langs = availableLanguages2;
            IContent c = null;
            try
            {
                c = (IContent)Session["PageData"];
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_DEBUG, "not a BlockData. " + ex.Message, "GetIContent");
                return c;
            }
            if (c == null)
            {
                Manager.log(Manager.LEVEL_DEBUG, "pd is null", "GetIContent");
                return c;
            }
            IContentVersionRepository _versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

            ContentVersion cVV = (ContentVersion)_versionRepository.Load(c.ContentLink);

            if (langs == null || langs.Count == 0)
            {
                langs = new List<string>();
                List<TalbeRio.Translation.Common.LangMap> l = TalbeRio.Translation.Core.Manager.getSourceLanguages();
                foreach (TalbeRio.Translation.Common.LangMap lang in l)
                {
                    try
                    {
                        IContent c1 = Manager.getContentVersion(c.ContentLink, lang.EPiLanguageLocale);
                        if (c1 != null)
                            langs.Add(lang.EPiLanguageLocale);

                    }
                    catch (Exception) { }
                }
            }

            availableLanguages2 = langs;
            if (c != null) {
                Session["PageData"]=c;
                this.Page.Title = "Translation wizard - " + c.Name + "(" + c.ContentLink + ")";
            }
            return c;
        }

        /// <summary>
        /// Replaces the session's content with its version in epiLocale, loaded through
        /// IContentRepository with a LanguageSelector, and retitles the wizard. A session value
        /// that is not an IContent is logged and nothing changes.
        /// </summary>
        public void updateIContent(String epiLocale)
        {
            IContent c = null;
            try
            {
                c = (IContent)Session["PageData"];
            }
            catch (Exception ex)
            {
                Manager.log(Manager.LEVEL_ERROR, "not a BlockData. " + ex.Message, "GetIContent");
                return;
            }
            IContentVersionRepository _versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            ContentVersion cVV = (ContentVersion)_versionRepository.Load(c.ContentLink);

            IContentRepository _repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            c = _repo.Get<IContent>(c.ContentLink, new LanguageSelector(epiLocale));
            if (c != null) {
                Session["PageData"]=c;
                this.Page.Title = "Translation wizard - " + c.Name + "(" + c.ContentLink + ")";
            }

        }
    }
}
