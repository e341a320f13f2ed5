/*
 * Runs a three-step EPiServer wizard that turns the content of one EPiServer project into a
 * translation job. Page_Load loads configuration, the remote project list and default settings,
 * and bindLanguages fills the source and target language lists. On entering the second step,
 * StepChanged walks each project item in the source language with processContent, which follows
 * blocks, content areas, reference lists and embedded content, and addContent records one row per
 * content item with a checkbox per target locale. WizardFinished reads those checkboxes back,
 * builds the job and stores it through Manager. The collected rows live in a static per-wizard
 * store keyed by a GUID kept in view state, so each postback sees the same lists.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Connect;
using TalbeRio.Connect.Model;
using TalbeRio.Translation.Service;
using System.Globalization;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using System.Linq;
using EPiServer.Core.Html;
using EPiServer.Core.Html.StringParsing;
using EPiServer.SpecializedProperties;
using System.Collections.ObjectModel;
using System.Text;

namespace TalbeRio.Translation.ui
{
    public partial class TranslateProject : System.Web.UI.Page
    {
        /*
         * the state of every open wizard, kept between its postbacks under the wizard's SessionID (in its view state)
         */
        private static readonly Dictionary<Guid, WizardData> wizardDataDic = new Dictionary<Guid, WizardData>();
        /// <summary>
        /// Returns the state object for this wizard's SessionID and creates an empty one on first
        /// access. The lock only covers the lookup and insert; the returned object is then used
        /// outside it. Because the key comes from view state, each open wizard page has its own
        /// entry while they all share one static dictionary.
        /// </summary>
        private WizardData data
        {
            get
            {
                lock (wizardDataDic)
                {
                    WizardData d;
                    if (!wizardDataDic.TryGetValue(SessionID, out d))
                    {
                        wizardDataDic[SessionID] = d = new WizardData();
                    }
                    return d;
                }
            }
        }
        /// <summary>
        /// These properties hold no data of their own and read and write through to the shared
        /// WizardData entry, so values set on one request survive to the next postback of the same
        /// wizard.
        /// </summary>
        private GLConfiguration _config { get { return data._config; } set { data._config = value; } }
        private TalbeRio.Connect.Model.Project[] projects { get { return data.projects; } set { data.projects = value; } }
        private String projectId { get { return data.selectedId; } set { data.selectedId = value; } }
        /// <summary>
        /// Guid.Empty is returned until Page_Load or StepChanged stores a key, so state read before
        /// that point lands under the Guid.Empty entry.
        /// </summary>
        private Guid SessionID { get { return ViewState["SessionID"] == null ? Guid.Empty : (Guid)ViewState["SessionID"]; } set { ViewState["SessionID"] = value; } }
        /// <summary>
        /// Per-request field, so GetRowColor restarts at the first colour on every request.
        /// </summary>
        private int counter = 0;
        private List<string> availableLanguages3 { get { return data.availableLanguages3; } set { data.availableLanguages3 = value; } }
        private List<TalbeRioJobItemWithData> existingItems3 { get { return data.existingItems3; } set { data.existingItems3 = value; } }
        private List<TalbeRioJobItemWithData> projectItems3 { get { return data.projectItems3; } set { data.projectItems3 = value; } }
        private List<String> _processedItems { get { return data._processedItems; } set { data._processedItems = value; } }
        private string userName = "";


        protected void Page_Load(object sender, EventArgs e)
        {
            // Adds a client-side key-up handler named isMaxLength to the instructions box; that
            // function is not defined in this class.
            transInstruction.Attributes.Add("onkeyup", "return isMaxLength(this);");

            // On the first request everything is set up from scratch. Each failure below moves the
            // wizard to its last step, shows the message in Label3 and returns, so
            // setDefaultValues and bindLanguages run only when configuration, the project, the
            // client and the remote project list have all loaded.
            if (!IsPostBack)
            {
                Manager.log(Constants.LOGLEVEL_INFO, "Starting New project wizard", "EditProject.Page_Load()");
                lock (wizardDataDic)
                {
                    // Drops every wizard state created more than 8 hours ago. The keys are copied
                    // with ToList first so the dictionary is not changed while it is being
                    // enumerated.
                    foreach (Guid key in wizardDataDic.Keys.Where(k => wizardDataDic[k].createTime.AddHours(8) < DateTime.Now).ToList())
                    {
                        wizardDataDic.Remove(key);
                    }
                }
                // A new key per first request means reloading the page starts a fresh wizard
                // instead of reusing old lists.
                SessionID = Guid.NewGuid();
                projectItems3 = new List<TalbeRioJobItemWithData>();
                _processedItems = new List<String>();
                existingItems3 = new List<TalbeRioJobItemWithData>();
                availableLanguages3 = new List<string>();
                projects = null;
                projectId = Request.Params["id"];

                // Keeps only the text before the first comma, so an id of "12,34" becomes "12". A
                // comma at position 0 is not trimmed, because the test is greater than 0.
                if (projectId.IndexOf(",") > 0)
                {
                    projectId = projectId.Substring(0, projectId.IndexOf(","));
                }

                try
                {
                    _config = Manager.getConfiguration();
                }
                catch (Exception ew)
                {
                    Manager.log(5, "Error reading Configurations", "EdiProject.PageLoad", ew);
                    this.Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Error reading Configuration";
                    return;
                }

                try
                {
                    // Besides loading the project, GetProject fills availableLanguages3, which
                    // bindLanguages needs in order to offer any source language.
                    GetProject();
                }
                catch (Exception e2)
                {
                    this.Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = e2.Message;
                    Manager.log(4, e2.Message, "Page_Load()");
                    return;
                }

                // Builds the default name from the configured prefix and the current month, day,
                // year, hour and minute, each unpadded. For example, hour 9 and minute 5 end the
                // name in "_9_5".
                submissionName.Text = _config.submissionPrefix + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + "_" + DateTime.Now.Year + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute;
                txtUserName.Text = Context.User.Identity.Name;
                Manager.log(Constants.LOGLEVEL_INFO, "Initial submission name: " + submissionName.Text + "; User:" + userName + "; ", "EditProject.Page_Load()");
                GLExchange client = Manager.getPDWSClient();
                if (client == null)
                {
                    this.Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Not able to get user projects<br /> Configuration is incorrect";
                    return;
                }

                try
                {
                    TalbeRio.Connect.Model.Project[] tmp = client.getProjects();
                    if (tmp == null || tmp.Length == 0)
                    {
                        this.Wizard1.MoveTo(ProjectFiles);
                        Label3.Text = "Not able to get user projects<br /> The configured TalbeRio user does not have any projects associated or configuration is incorrect";
                        return;
                    }

                    projects = tmp;
                }
                catch (Exception e2)
                {
                    // Turns the failure into a short message: a WCF EndpointNotFoundException
                    // (matched by type name) becomes "Endpoint not found", any message containing
                    // "login" in any case becomes "Incorrect login", and anything else shows the
                    // raw message.
                    String msg = null;
                    if (e2.GetType().Name.Equals("EndpointNotFoundException"))
                        msg = "Endpoint not found";
                    else if (e2.Message.ToLower().IndexOf("login") >= 0)
                        msg = "Incorrect login";
                    else
                        msg = e2.Message;

                    Manager.log(4, "Not able to get user projects. " + msg, "PageLoad");
                    this.Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Not able to get user projects<br /> " + msg;
                    return;
                }
                setDefaultValues();
                bindLanguages();
            }
            else
            {
                // On every postback the grid's columns and rows are rebuilt from projectItems3, so
                // the per-locale checkboxes that WizardFinished and the other handlers look up by
                // locale ID exist again.
                bindGrid();
            }
        }

        /// <summary>
        /// Fills the project list with name and ticket pairs, sets the skip-summary checkbox and
        /// applies the stored settings to the option checkboxes and the due date.
        /// </summary>
        private void setDefaultValues()
        {
            foreach (TalbeRio.Connect.Model.Project p in projects)
            {
                projectsList.Items.Add(new ListItem(p.name, p.ticket));
            }

            // With no configured project the first entry is selected; otherwise the configured
            // ticket is selected by value.
            if (String.IsNullOrEmpty(_config.cmsProject))
            {
                projectsList.SelectedIndex = 0;
            }
            else
            {
                projectsList.SelectedValue = _config.cmsProject;
            }

            skipSecondStep.Checked = false;
            // A null skipSummary or "Never" hides the checkbox, "Checked" shows it ticked, and any
            // other value shows it unticked.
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

            var settings = Manager.getGLSettings();
            foreach (GLSetting setting in settings)
            {
                // Only "1" or "true", in any case, counts as true; any other value, including
                // null, unchecks the mapped checkbox.
                Boolean val = "1".Equals(setting.value, StringComparison.CurrentCultureIgnoreCase) || "true".Equals(setting.value, StringComparison.CurrentCultureIgnoreCase);
                // Each known setting name drives exactly one checkbox, and the due-date setting
                // fills txtDate. Unknown names are ignored.
                if (Constants.GLSETTING_NOT_CANCEL_IF_RESEND.Equals(setting.name))
                {
                    isCancelExisting.Checked = val;

                }
                else if (Constants.GLSETTING_INCL_EXPIRED_SOURCE.Equals(setting.name))
                {
                    excludeExpired.Checked = val;
                }
                else if (Constants.GLSETTING_INCL_UNCHANGED.Equals(setting.name))
                {
                    CheckDetection.Checked = val;
                }
                else if (Constants.GLSETTING_DUE_DATE.Equals(setting.name))
                {
                    try
                    {
                        DateTime date;
                        // A value in exact M/d/yyyy form is shown as it is. Otherwise a relative
                        // value such as "+3d" is read as sign, number and unit letter.
                        if (DateTime.TryParseExact(setting.value, "M/d/yyyy", null, DateTimeStyles.None, out date))
                        {
                            txtDate.Text = setting.value;
                        }
                        else if (setting.value.Trim().StartsWith("+"))
                        {
                            date = DateTime.Now;
                            var str = setting.value.Trim();
                            var end = str.Substring(str.Length - 1);
                            // The number is the text between the leading "+" and the last
                            // character. For "+3d" the length is 3, so Substring(1, 1) gives "3"
                            // and three days are added. "m" adds months and "h" adds hours; any
                            // other letter leaves today's date.
                            var val2 = int.Parse(str.Substring(1, str.Length - 2));
                            if (end.Equals("d", StringComparison.CurrentCultureIgnoreCase))
                            {
                                date = date.AddDays(val2);
                            }
                            else if (end.Equals("m", StringComparison.CurrentCultureIgnoreCase))
                            {
                                date = date.AddMonths(val2);
                            }
                            else if (end.Equals("h", StringComparison.CurrentCultureIgnoreCase))
                            {
                                date = date.AddHours(val2);
                            }
                            // Only the date part is shown, so an hour offset matters only when it
                            // crosses midnight.
                            txtDate.Text = date.ToString("M/d/yyyy");
                        }
                    }
                    catch (Exception e)
                    {
                        // A malformed number or other parse failure is only logged, leaving the
                        // due date box as it was.
                        Manager.log(Constants.LOGLEVEL_WARN, "Problem setting default DueDate", "WizardPageLoad()", e);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the source-language dropdown and the available target list from the selected
        /// remote project's language directions. It is called again whenever the project or source
        /// language changes.
        /// </summary>
        private void bindLanguages()
        {
            // find languages connected to selected project
            String projectTicket = projectsList.SelectedValue;
            TalbeRio.Connect.Model.Project prj = null;
            foreach (TalbeRio.Connect.Model.Project p in projects)
            {
                if (p.ticket.Equals(projectTicket))
                {
                    prj = p;
                    break;
                }
            }

            if (prj == null)
            {
                // This exception is not caught here; Page_Load has no handler around this call, so
                // the error goes to the page.
                throw new Exception("TranslationJob not found");
            }


            List<LangMap> tmp = Manager.getSourceLanguages();
            if (tmp == null)
            {

                Manager.log(5, "No source languages configured", "EdiProject.Bind languages");
                this.Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No source languages configured";
                return;
            }

            List<LangPair> list = new List<LangPair>();
            String selected = null;
            string preferred = null;
            string firstOptionLanguageCode = null;
            string firstOptionLanguague = null;

            // The current dropdown choice wins over the configured default, so a rebind after a
            // postback keeps what the user picked if it is still offered.
            if (!String.IsNullOrEmpty(lstSourceLanguage.SelectedValue))
            {
                preferred = lstSourceLanguage.SelectedValue;
            }
            else
            {
                preferred = this._config.defaultSource;
            }

            // A configured source mapping is offered only if some direction of the project has its
            // remote locale as source and the EPiServer locale occurs among the project's item
            // languages. The break adds each mapping at most once.
            foreach (LangMap pair in tmp)
            {
                foreach (LanguageDirection d in prj.languageDirections)
                {
                    if (d.sourceLanguage.Equals(pair.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase) && Manager.containsIgnoreCase(availableLanguages3, pair.EPiLanguageLocale))
                    {
                        list.Add(new LangPair(pair.EPiLanguage, pair.EPiLanguageLocale));
                        if (pair.EPiLanguageLocale.Equals(preferred, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // selected holds the remote source locale, while preferred holds the
                            // EPiServer locale; the target filter below uses the remote one.
                            selected = d.sourceLanguage;
                        }
                        if (firstOptionLanguageCode == null)
                        {
                            firstOptionLanguageCode = pair.EPiLanguageLocale;
                            firstOptionLanguague = d.sourceLanguage;
                        }
                        break;
                    }
                }
            }

            if (list == null || list.Count <= 0)
            {
                Manager.log(5, "No source languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                this.Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No source languages found which match PD LanguageDirection";
                return;
            }

            // When the preferred locale is not offered, the first matching option becomes both the
            // dropdown value and the source used to filter targets.
            if (selected == null)
            {
                preferred = firstOptionLanguageCode;
                selected = firstOptionLanguague;
            }

            lstSourceLanguage.DataSource = list;
            lstSourceLanguage.DataTextField = "Name";
            lstSourceLanguage.DataValueField = "Locale";
            lstSourceLanguage.DataBind();
            if (lstSourceLanguage.Items.FindByValue(preferred) != null)
            {
                lstSourceLanguage.SelectedValue = preferred;
            }

            List<LangMap> langs = Manager.getTargetLanguages();
            if (langs == null)
            {

                Manager.log(5, "No target languages configured", "EdiProject.Bind languages");
                this.Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No target languages configured";
                return;
            }

            List<LangPair> pairs = new List<LangPair>();
            foreach (LangMap pair in langs)
            {
                foreach (LanguageDirection d in prj.languageDirections)
                {
                    // A target mapping is offered only when the project has a direction from the
                    // chosen source to that mapping's remote locale.
                    if (d.targetLanguage.Equals(pair.PDLanguageLocale, StringComparison.CurrentCultureIgnoreCase) && selected.Equals(d.sourceLanguage, StringComparison.CurrentCultureIgnoreCase))
                    {
                        pairs.Add(new LangPair(pair.EPiLanguage, pair.EPiLanguageLocale));
                        break;
                    }
                }
            }

            if (pairs == null || pairs.Count <= 0)
            {
                Manager.log(5, "No target languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                this.Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "No target languages found which match PD LanguageDirection";
                return;
            }

            lstSource.DataSource = pairs;
            lstSource.DataTextField = "Name";
            lstSource.DataValueField = "Locale";
            lstSource.DataBind();

            // The chosen source locale is removed from both lists so it cannot also be a target.
            // lstTarget is not rebound here, so targets moved earlier stay selected across a
            // rebind.
            ListItem itemToRemove = lstSource.Items.FindByValue(lstSourceLanguage.SelectedValue);
            if (itemToRemove != null)
            {
                lstSource.Items.Remove(itemToRemove);
            }
            ListItem itemToRemove2 = lstTarget.Items.FindByValue(lstSourceLanguage.SelectedValue);
            if (itemToRemove2 != null)
            {
                lstTarget.Items.Remove(itemToRemove2);
            }
        }

        /// <summary>
        /// Adds one grid row for a content item, unless a row with the same link, wizard key and
        /// content type already exists. It keeps one language map entry per current target locale,
        /// whose isChecked value starts as 1 or 0 from the translatability, change and expiry
        /// checks below.
        /// </summary>
        private void addContent(PageReference pageLink, string contentType, string name2, int indent, string parentLink, Guid sessionID)
        {
            String name = name2;
            try
            {
                TalbeRioJobItemWithData prjItm = projectItems3.Find(delegate (TalbeRioJobItemWithData pItem)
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
                if (prjItm == null)
                {
                    Boolean ntc = true;
                    String newName;
                    try
                    {

                        // Content whose runtime type does not implement ILocalizable gets no row
                        // at all.
                        IContent content = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(pageLink.ToString()));

                        if (content.GetType().GetInterface(typeof(ILocalizable).FullName) == null)
                        {
                            return;
                        }

                        if (name == null)
                        {
                            name = content.Name;
                        }
                        // check non-translatable here
                        string nt = Manager.getGLSettingValue(Constants.GLSETTING_NT_CONTENTS);
                        if (nt != null)
                        {
                            string[] cts = nt.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string ctid in cts)
                            {
                                if (content.ContentTypeID == int.Parse(ctid))
                                {
                                    ntc = false;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ctEx)
                    {
                        Manager.log(Constants.LOGLEVEL_WARN, "Problem checking is content non-translable.", "addContent(" + pageLink + "," + name + ")", ctEx);
                    }
                    TalbeRioJobItemWithData item = new TalbeRioJobItemWithData();

                    // Replaces each of ; / : * ? " < > | & and ' with a space, so "News: Q&A"
                    // becomes "News  Q A". The backslash is not in the set.
                    Regex r = new Regex("[;\\/:*?\"<>|&']");
                    newName = r.Replace(name, " ");

                    item.Id = Guid.NewGuid();
                    item.indent = indent;
                    item.pageLink = pageLink.ToString();
                    // baseLink drops the version part, so a link "12_345" gives "12". It is later
                    // used to match existing items stored without a version.
                    item.baseLink = ContentReference.Parse(pageLink.ToString()).ToReferenceWithoutVersion().ToString();
                    item.parentLink = parentLink;
                    item.pageName = newName;
                    item.workId = sessionID;
                    item.createdDate = System.DateTime.Now;
                    item.status = ntc ? Constants.JOB_STATUS_READY : Constants.JOB_STATUS_NON_TRANSLATABLE;
                    item.pageType = contentType;
                    foreach (ListItem target in lstTarget.Items)
                    {
                        try
                        {
                            int ischecked = ntc ? 1 : 0;
                            // With change detection on, a locale is unchecked when
                            // Core.GetDBMethods.IsFileChanged returns false for this link, locale
                            // and type.
                            if (CheckDetection.Checked && (!Core.GetDBMethods.IsFileChanged(pageLink.ToString(), target.Value, CheckDetection.Checked, contentType)))
                            {
                                ischecked = 0;
                            }

                            // With expired content excluded, a still-checked locale is unchecked
                            // when the source-language version has a PageStopPublish value earlier
                            // than now. A failure while reading it is logged and leaves the box
                            // checked.
                            if (excludeExpired.Checked && ischecked == 1)
                            {
                                try
                                {
                                    IContent content = Manager.getContentVersion(ContentReference.Parse(pageLink.ToString()), lstSourceLanguage.SelectedValue);

                                    if (content != null && (content).Property["PageStopPublish"] != null && (content).Property["PageStopPublish"].Value != null)
                                    {
                                        DateTime stopPub = (DateTime)(content).Property["PageStopPublish"].Value;
                                        if (stopPub < DateTime.Now)
                                        {
                                            Manager.log(Constants.LOGLEVEL_INFO, content.Name + " expired on " + stopPub.ToShortDateString() + " " + stopPub.ToShortTimeString(), "AddContent2(" + pageLink.ToString() + "," + contentType + "," + name + "," + sessionID + ")");
                                            ischecked = 0;
                                        }
                                    }
                                }
                                catch (Exception e3)
                                {
                                    Manager.log(Constants.LOGLEVEL_WARN, "Exception while checking is page expired", "AddContent2(" + pageLink.ToString() + "," + contentType + "," + name + "," + sessionID + ")", e3);
                                }
                            }

                            Boolean existing = false;
                            // An existing submission is matched by this item's versioned link
                            // against either the existing item's link or its unversioned baseLink.
                            // Only a locale that existing item already carries sets isExists,
                            // which later draws the red star.
                            TalbeRioJobItemWithData projItem = existingItems3.Find(p => (item.pageLink.Equals(p.pageLink) || item.pageLink.Equals(p.baseLink)));

                            if (projItem != null && (projItem.langMap.Find(p => p.localeId.Equals(target.Value))) != null)
                            {
                                existing = true;
                            }
                            TranslationLanguageMap tlm = new TranslationLanguageMap()
                            {
                                Id = Guid.NewGuid(),
                                pageLink = pageLink.ToString(),
                                workId = sessionID,
                                localeId = target.Value,
                                isChecked = ischecked,
                                isExists = existing
                            };

                            item.langMap.Add(tlm);
                        }
                        catch (Exception e)
                        {
                            Manager.log(Constants.LOGLEVEL_WARN, "AddContent(" + pageLink.ToString() + "," + contentType + "," + name + "," + sessionID + ")", e);
                        }
                    }

                    projectItems3.Add(item);
                }
            }
            catch (Exception e2)
            {
                Manager.log(Constants.LOGLEVEL_WARN, "AddContent2(" + pageLink.ToString() + "," + contentType + "," + name + "," + sessionID + ")", e2);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// Enables the Finish button only while at least one locale of at least one row is checked.
        /// The button is found by the control IDs that Wizard uses for its finish navigation
        /// template.
        /// </summary>
        private void showHideFinish()
        {
            bool show = false;
            foreach (TalbeRioJobItemWithData item in projectItems3)
            {
                foreach (TranslationLanguageMap map in item.langMap)
                {
                    if (map.isChecked == 1)
                    {
                        show = true;
                        break;
                    }
                }
                if (show)
                {
                    break;
                }
            }
            Button b = (Button)Wizard1.FindControl("FinishNavigationTemplateContainerID").FindControl("FinishButton");
            b.Enabled = show;
        }

        private void sendToPD(Guid projectId)
        {
            TalbeRio.Translation.Service.ScheduledJob sendJob = new TalbeRio.Translation.Service.ScheduledJob();
            // Runs the send step of ScheduledJob right away for the new job instead of leaving it
            // for a scheduled run.
            sendJob.doSendProject(projectId, 0, false, null);
        }

        /// <summary>
        /// Builds and stores the translation job. It is also called directly from StepChanged with
        /// null arguments when the summary step is skipped.
        /// </summary>
        protected void WizardFinished(object sender, EventArgs e)
        {
            try
            {
                Manager.log(Constants.LOGLEVEL_INFO, "Wizard finished", "WizardFinished()");

                // Copies each row's checkbox state back into the matching item's language map.
                // Rows are matched through the Id data key, and each checkbox's control ID is its
                // locale ID as set in generateGrid.
                foreach (GridViewRow row1 in GridView1.Rows)
                {
                    Guid itemId = Guid.Parse(GridView1.DataKeys[row1.RowIndex].Value.ToString());

                    TalbeRioJobItemWithData dataItem = projectItems3.Find(i => i.Id.Equals(itemId));

                    foreach (TranslationLanguageMap item in dataItem.langMap)
                    {
                        CheckBox cb = row1.FindControl(item.localeId) as CheckBox;
                        item.isChecked = cb.Checked ? 1 : 0;

                    }
                }

                String pdProjName = projectsList.SelectedItem.Text;
                String projectTicket = projectsList.SelectedItem.Value;
                DateTime dueDate;
                // An unreadable date falls back to now. Adding 20 hours then moves a parsed date
                // from midnight to 20:00 on that day.
                if (!DateTime.TryParseExact(txtDate.Text, "M/d/yyyy", null, DateTimeStyles.None, out dueDate))
                    dueDate = DateTime.Now;
                dueDate = dueDate.AddHours(20);
                Guid pId = Guid.NewGuid();

                // The post-translation action is enum value 1 when AutoPublish is ticked and 0
                // otherwise, stored as the enum name inside serialized JSON.
                TranslationProjectSerialized tp = new TranslationProjectSerialized() { PostTranslationAction = (AutoPublish.Checked ? (PostTranslationAction)1 : (PostTranslationAction)0).ToString() };
                TalbeRioJob project = new TalbeRioJob()
                {
                    guid = pId,
                    JobName = submissionName.Text,
                    workId = SessionID,
                    SourceLocale = lstSourceLanguage.SelectedValue,
                    Instructions = transInstruction.Text,
                    epiProjectJson = Newtonsoft.Json.JsonConvert.SerializeObject(tp),
                    createdDate = System.DateTime.Now,
                    Creator = txtUserName.Text,
                    DueDate = dueDate,
                    ProjectTicket = projectTicket
                };
                // With cancelling off, an empty list is passed, so Manager is given no existing
                // items.
                if (!isCancelExisting.Checked)
                {
                    existingItems3 = new List<TalbeRioJobItemWithData>();
                }
                // Only items whose status is ready are passed on, so non-translatable rows never
                // reach the job even if shown.
                Manager.addProjectLanguagesAndItems(project, projectItems3.FindAll(i => i.status == Constants.JOB_STATUS_READY), existingItems3, tp);
                Manager.addProject(project);
                Manager.log(Constants.LOGLEVEL_INFO, "TranslationJob created. LocalId:" + project.guid, "WizardFinished()");
                Label3.Text = "TranslationJob is created";
                // Only the exact string "1" pushes the job immediately; any other value leaves it
                // stored for later sending.
                if (_config.pushToPD.Equals("1"))
                {
                    Manager.log(Constants.LOGLEVEL_INFO, "Submission will be pushed to PD immediately", "EdiProject.WizardFinished");
                    sendToPD(project.guid);
                }
                else
                {
                    Manager.log(Constants.LOGLEVEL_INFO, "'Automatically Push Submissions to TalbeRio' is disabled", "EdiProject.WizardFinished");
                }
            }
            catch (Exception e2)
            {
                Manager.log(Constants.LOGLEVEL_WARN, "Exception when finishing wizard", "WizardFinished()", e2);
                Label3.Text = "No project is created. " + e2.Message;
            }
        }

        /// <summary>
        /// Follows each item of a content area into processContent at the same indent, using the
        /// source-language version of the item. Missing content is logged and skipped, and an
        /// exception on one item does not stop the rest.
        /// </summary>
        private void processContentArea(ContentArea area, PageReference pageLink, Guid sessionID, int indent)
        {
            foreach (ContentAreaItem item in area.Items)
            {
                try
                {
                    IContent content = Manager.getContentVersion(item.ContentLink, lstSourceLanguage.SelectedValue);
                    if (content == null)
                    {
                        Manager.log(Constants.LOGLEVEL_WARN, "Problem finding referenced content (" + item.ContentLink + "," + pageLink + "," + sessionID + ")", "processContentArea");
                        continue;
                    }
                    String parent = pageLink.ToString();
                    // The parent link passed down loses its version part, so "45_678" becomes
                    // "45", matching how baseLink is written.
                    if (parent.IndexOf('_') > 0)
                    {
                        parent = parent.Substring(0, parent.IndexOf('_'));
                    }
                    processContent(content.ContentLink.ToPageReference(), null, content.Name, indent, parent, sessionID);
                }
                catch (Exception e)
                {
                    Manager.log(4, "addBlocksToProject(" + pageLink.ToString() + "," + sessionID + ")", e);
                }
            }
        }

        /// <summary>
        /// Loads the content at pageLink and scans its properties for referenced content. indent is
        /// already one level deeper than the content being scanned.
        /// </summary>
        private void addBlocksToProject(PageReference pageLink, Guid sessionID, int indent)
        {
            IContent page = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(pageLink.ToString()));
            processProps(page.Property, pageLink, sessionID, indent);
        }

        /// <summary>
        /// Recursively scans properties for referenced content. Inside the loop, data is the
        /// PropertyData being read and not the wizard state property of the same name.
        /// </summary>
        private void processProps(PropertyDataCollection props, PageReference pageLink, Guid sessionID, int indent)
        {
            IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            foreach (PropertyData data in props)
            {
                try
                {
                    if (data.Value != null)
                    {
                        // A block property's nested properties are scanned with the same link and
                        // indent, so content found inside a block counts as referenced by the
                        // owning item.
                        if (data.Type.ToString().Equals("Block"))
                        {
                            ContentData block = (ContentData)data.Value;
                            processProps(block.Property, pageLink, sessionID, indent);

                        }
                        if (data.PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea"))
                        {
                            processContentArea((ContentArea)data.Value, pageLink, sessionID, indent);
                        }
                        // Any property whose value is a list of content references has each entry
                        // followed, with the owning item as parent.
                        var localizable = data.Value as IList<ContentReference>;
                        if (localizable != null)
                        {
                            foreach (ContentReference d in localizable)
                            {
                                var cont = repo.Get<IContent>(d);
                                processContent(d.ToPageReference(), null, cont.Name, indent, pageLink.ToString(), sessionID);
                            }
                        }
                        // Content embedded in rich text appears as ContentFragment entries among
                        // the string fragments; each is followed like a reference.
                        if (data is PropertyXhtmlString)
                        {
                            // map pages (embedded in content)
                            Collection<IStringFragment> frags = (data as PropertyXhtmlString).XhtmlString.Fragments;
                            foreach (IStringFragment item in frags)
                            {
                                if (item is ContentFragment)
                                {
                                    ContentFragment cf = item as ContentFragment;
                                    IContent content = repo.Get<IContent>(cf.ContentLink);
                                    processContent(cf.ContentLink.ToPageReference(), null, content.Name, indent, pageLink.ToString(), sessionID);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Manager.log(4, "addBlocksToProject(" + pageLink.ToString() + "," + sessionID + ")", e);
                }
            }
        }

        /// <summary>
        /// Classifies one content item, records it when wanted and then follows what it references.
        /// It is the recursive step shared by StepChanged, processProps and processContentArea.
        /// </summary>
        private void processContent(PageReference pageLink, string contentType2, string name, int indent, string parentLink, Guid sessionID)
        {
            string contentType = contentType2;
            if (contentType == null)
            {
                // Catalog links end in "_CatalogContent". The grandparent type name of the loaded
                // object decides node versus product, and product is the default when neither name
                // is found.
                if (pageLink.ToString().EndsWith("_CatalogContent"))
                {

                    contentType = Constants.CONTENT_PRODUCT;
                    string tn = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(pageLink.ToString())).GetType().BaseType.BaseType.ToString();
                    if (tn.IndexOf("NodeContent") > 0 || tn.IndexOf("CategoryContent") > 0)
                    {
                        contentType = Constants.CONTENT_NODE;
                    }
                    else if (tn.IndexOf("ProductContent") > 0)
                    {
                        contentType = Constants.CONTENT_PRODUCT;
                    }
                }
                else
                {

                    try
                    {
                        // Content that GetPage returns as a page counts as a page. A null result
                        // or any exception makes it a block.
                        PageData pageData = DataFactory.Instance.GetPage(pageLink);
                        if (pageData != null)
                        {
                            contentType = Constants.CONTENT_PAGE;
                        }
                        else
                        {
                            contentType = Constants.CONTENT_BLOCK;
                        }
                    }
                    catch (Exception)
                    {
                        contentType = Constants.CONTENT_BLOCK;
                    }
                }
            }

            TalbeRioJobItemWithData prjItm = projectItems3.Find(delegate (TalbeRioJobItemWithData pItem)
            {
                if (pItem.pageLink.Equals(pageLink.ToString()))
                {
                    if (pItem.workId.Equals(sessionID) && pItem.pageType.Equals(contentType))
                    {
                        return true;
                    }
                }
                return false;
            });

            if (prjItm != null)
                return;

            // Every link is recorded before it is followed, so content that references itself or
            // forms a cycle is visited only once per collection run. sourceChanged and
            // includeBlocks_changed clear this list.
            if (_processedItems.Contains(pageLink.ToString()))
            {
                return;
            }
            _processedItems.Add(pageLink.ToString());

            // Items placed directly in the project (indent 1) are always added. Referenced items
            // are added only when the checkbox for their content type is ticked.
            if (indent == 1
                    || (contentType.Equals(Constants.CONTENT_PAGE) && includePages.Checked)
                || (contentType.Equals(Constants.CONTENT_BLOCK) && includeBlocks.Checked)
                || (contentType.Equals(Constants.CONTENT_NODE) && includeNodes.Checked)
                || (contentType.Equals(Constants.CONTENT_PRODUCT) && includeProducts.Checked))
            {
                addContent(pageLink, contentType, name, indent, parentLink, sessionID);
            }

            // blocks
            if (includePages.Checked || includeBlocks.Checked || includeNodes.Checked || includeProducts.Checked)
            {
                addBlocksToProject(pageLink, sessionID, indent + 1);
            }

        }
        /// <summary>
        /// Runs after the active step changes; work happens only when the second step becomes
        /// active. Any exception sends the wizard to the last step with the message.
        /// </summary>
        protected void StepChanged(object sender, EventArgs e)
        {

            try
            {
                if (this.Wizard1.ActiveStep == ProjectPages)
                {
                    Manager.log(Constants.LOGLEVEL_DEBUG, "Going to second step", "StepChanged()");

                    // clear existing items in case if user change the options
                    existingItems3 = new List<TalbeRioJobItemWithData>();
                    // Target locales are taken from every item in lstTarget, not only the
                    // highlighted ones.
                    List<string> selLang = new List<string>();
                    foreach (ListItem item in lstTarget.Items)
                    {
                        selLang.Add(item.Value);
                    }

                    // find existing items matched with selected locale
                    // cancel items

                    if (isCancelExisting.Checked)
                    {
                        // Without cancelling existing work the list stays empty, so no row gets
                        // isExists or the red star.
                        existingItems3 = Manager.getExistingItems(selLang, lstSourceLanguage.SelectedValue);
                    }

                    // A missing key is created here so the items collected below still share one
                    // wizard entry.
                    Guid sessionID = SessionID;
                    if (sessionID == Guid.Empty)
                    {
                        sessionID = Guid.NewGuid();
                        SessionID = sessionID;
                    }

                    EPiServer.DataAbstraction.Project epiProject = GetProject();

                    // Only project items in the selected source language are walked, each as a
                    // top-level item whose parent link is "p" followed by the project ID.
                    foreach (EPiServer.DataAbstraction.ProjectItem projectItem in ServiceLocator.Current.GetInstance<EPiServer.DataAbstraction.ProjectRepository>().ListItems(epiProject.ID))
                    {
                        // get source language items
                        if (projectItem.Language.Name.Equals(lstSourceLanguage.SelectedValue))
                        {
                            processContent(projectItem.ContentLink.ToPageReference(), null, null, 1, "p" + epiProject.ID, sessionID);
                        }
                    }

                    // Skipping the summary finishes immediately with the default checkbox states
                    // and jumps to the last step.
                    if (skipSecondStep.Checked)
                    {
                        WizardFinished(null, null);
                        this.Wizard1.MoveTo(ProjectFiles);
                    }
                    else
                    {
                        bindGrid();
                        Manager.log(Constants.LOGLEVEL_INFO, "Number of pages:" + projectItems3.Count, "StepChanged()");
                        showHideFinish();
                    }
                }

            }
            catch (Exception e2)
            {
                Manager.log(4, "Exception going to second step", "StepChanged()", e2);
                Label3.Text = "No project is created. Exception:" + e2.Message;
                this.Wizard1.MoveTo(ProjectFiles);
            }
        }

        /// <summary>
        /// Rebuilds the grid columns: a content column, then one checkbox column per locale, taken
        /// from the first item's map alone because of the break. syncTargetLanguages keeps every
        /// item's map in the same locale order, so one item is enough to shape all rows.
        /// </summary>
        private void generateGrid()
        {
            int index = 0;
            this.GridView1.Columns.Clear();
            GridView1.DataKeyNames = new string[] { "Id" };
            TemplateField field = new TemplateField
            {
                ShowHeader = true,
                HeaderText = "Content",
                ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "Content", "ContentName", "Label")
            };
            GridView1.Columns.Insert(index++, field);
            foreach (TalbeRioJobItemWithData item1 in projectItems3)
            {
                foreach (TranslationLanguageMap map in item1.langMap)
                {
                    TemplateField field1 = new TemplateField
                    {
                        ShowHeader = true,
                        HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, map.localeId, "", "Label"),
                        ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, map.localeId, map.localeId, "CheckBox")
                    };
                    GridView1.Columns.Insert(index++, field1);
                }
                break;
            }
        }

        private void bindGrid()
        {
            generateGrid();
            GridView1.DataSource = projectItems3;
            GridView1.DataBind();
            showHideFinish();
        }

        /// <summary>
        /// Sets each row's locale checkboxes from the stored state and assembles the content cell.
        /// </summary>
        protected void gv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                IContentLanguageSettingsHandler langSet = ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>();
                TalbeRioJobItemWithData item2 = e.Row.DataItem as TalbeRioJobItemWithData;
                var langEn = false;
                bool singleExist = false;
                foreach (TranslationLanguageMap item3 in item2.langMap)
                {
                    CheckBox cb = e.Row.FindControl(item3.localeId) as CheckBox;
                    cb.Checked = item3.isChecked == 1;
                    // A locale the language settings do not allow for this content is unchecked,
                    // disabled and set to 0 in the stored map as well, so WizardFinished cannot
                    // send it.
                    if (!langSet.IsLanguageAllowed(ContentReference.Parse(item3.pageLink), item3.localeId))
                    {
                        cb.Checked = false;
                        cb.Enabled = false;
                        item3.isChecked = 0;
                        disableChkLbl.Visible = true;
                    }
                    else
                    {
                        langEn = true;
                    }
                    // Existing work is starred only while cancelling is on, matching whether
                    // isExists could have been set.
                    if (item3.isExists && isCancelExisting.Checked)
                    {
                        singleExist = true;
                        Label star = new Label();
                        star.ForeColor = System.Drawing.Color.Red;
                        star.Text = "*";
                        cb.Parent.Controls.Add(star);
                    }
                }
                Label lbl = e.Row.FindControl("ContentName") as Label;
                StringBuilder sb = new StringBuilder("");
                // Each indent level adds three non-breaking spaces, so a row at indent 2 starts
                // with six.
                for (int i = 0; i < item2.indent; i++)
                {
                    sb.Append("&nbsp;&nbsp;&nbsp;");
                }

                Label lblind = new Label();
                lblind.Text = sb.ToString();

                Label lblnam = new Label();
                lblnam.Text = item2.displayName;

                Label lblch = new Label();
                lblch.Text = "&darr;";
                lblch.CssClass = "checkChilds";

                CheckBox pg = new CheckBox();
                pg.ID = "chkpage";
                // The row checkbox carries the item's link, parent link and base link as class
                // names, for example "chkpage pl12_345 pap7 bl12" for a top-level item of project
                // 7. It is checked only when at least one locale is allowed.
                pg.CssClass = "chkpage pl" + item2.pageLink + " pa" + item2.parentLink + " bl" + item2.baseLink;

                pg.Checked = langEn;
                if (!langEn)
                {
                    pg.Enabled = false;
                }

                lbl.Controls.Add(lblind);
                lbl.Controls.Add(lblch);
                lbl.Controls.Add(pg);

                lbl.Controls.Add(lblnam);
                // The notice is set by any row with existing work and is not cleared by later
                // rows, so one starred row keeps it shown.
                if (isCancelExisting.Checked)
                {
                    if (singleExist)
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
        /// Moves all offered locales into the target list as new items, then realigns each row's
        /// locale map.
        /// </summary>
        protected void btnSelecttarget_Click(object sender, EventArgs e)
        {
            int a = lstSource.Items.Count;
            if (a != 0)
            {
                for (Int32 i = 0; i < a; i++)
                {
                    ListItem it1 = new ListItem();
                    it1.Text = lstSource.Items[i].Text;
                    it1.Value = lstSource.Items[i].Value;
                    lstTarget.Items.Add(it1);
                }
                lstSource.Items.Clear();
                // Highlights the first target so a later single removal has a selection.
                lstTarget.SelectedIndex = 0;
            }
            syncTargetLanguages();
        }

        /// <summary>
        /// Moves all targets back to the offered list; syncTargetLanguages then leaves every item
        /// with an empty map.
        /// </summary>
        protected void btnRemovetarget_Click(object sender, EventArgs e)
        {
            int a = lstTarget.Items.Count;
            if (a != 0)
            {
                for (Int32 i = 0; i < a; i++)
                {
                    ListItem it1 = new ListItem();
                    it1.Text = lstTarget.Items[i].Text;
                    it1.Value = lstTarget.Items[i].Value;
                    lstSource.Items.Add(it1);
                }
                lstTarget.Items.Clear();
            }
            syncTargetLanguages();
        }

        /// <summary>
        /// Rebinds the languages for the newly chosen project; rows already collected are kept.
        /// </summary>
        protected void projectChanged(object sender, EventArgs e)
        {
            bindLanguages();
        }

        /// <summary>
        /// A new source language invalidates the collected rows and the visited list, so the next
        /// visit to step two collects again from scratch.
        /// </summary>
        protected void sourceChanged(object sender, EventArgs e)
        {
            bindLanguages();
            projectItems3 = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<String>();
        }

        protected void btnRemovesingletarget_Click(object sender, EventArgs e)
        {
            // Selected items are first gathered in a spare ListBox and removed afterwards, because
            // removing them while iterating lstTarget.Items would change the collection being
            // enumerated.
            ListBox lstbx = new ListBox();
            foreach (ListItem item in lstTarget.Items)
            {
                if (item.Selected == true)
                {
                    lstSource.Items.Add(item);
                    lstbx.Items.Add(item);
                }
            }
            foreach (ListItem item1 in lstbx.Items)
            {
                lstTarget.Items.Remove(item1);
            }
            if (lstTarget.Items.Count > 0)
            {
                lstTarget.SelectedIndex = 0;
            }

            syncTargetLanguages();
        }

        protected void btnSelectsingletarget_Click(object sender, EventArgs e)
        {
            ListBox lstbx1 = new ListBox();
            foreach (ListItem item in lstSource.Items)
            {
                if (item.Selected == true)
                {
                    lstTarget.Items.Add(item);
                    lstbx1.Items.Add(item);
                }
            }
            foreach (ListItem item1 in lstbx1.Items)
            {
                lstSource.Items.Remove(item1);
            }

            syncTargetLanguages();
        }

        /// <summary>
        /// Rebuilds each item's locale map in lstTarget order. Entries for locales still targeted
        /// are kept with their checked state, new locales start checked, and removed locales are
        /// dropped. For example, a map of de and fr with targets fr and es becomes fr (kept) and es
        /// (new, checked).
        /// </summary>
        private void syncTargetLanguages()
        {
            try
            {
                foreach (TalbeRioJobItemWithData item in projectItems3)
                {
                    List<TranslationLanguageMap> newMap = new List<TranslationLanguageMap>();
                    foreach (ListItem itemNew in lstTarget.Items)
                    {
                        try
                        {
                            Boolean existing = false;
                            foreach (TranslationLanguageMap itemOld in item.langMap)
                            {
                                if (itemNew.Value.Equals(itemOld.localeId))
                                {
                                    newMap.Add(itemOld);
                                    existing = true;
                                    break;
                                }
                            }
                            // New entries are checked even for items marked non-translatable;
                            // addContent is not rerun here.
                            if (!existing)
                            {
                                TranslationLanguageMap tlm = new TranslationLanguageMap()
                                {
                                    Id = Guid.NewGuid(),
                                    pageLink = item.pageLink,
                                    workId = SessionID,
                                    localeId = itemNew.Value,
                                    isChecked = 1
                                };
                                newMap.Add(tlm);
                            }
                        }
                        catch (Exception e)
                        {
                            Manager.log(Constants.LOGLEVEL_WARN, "Exception updating page " + item.displayName + " with lang " + itemNew.Value, "syncTargetLanguages()", e);
                        }
                    }
                    item.langMap = newMap;
                }

            }
            catch (Exception e2)
            {
                Manager.log(Constants.LOGLEVEL_WARN, "Exception synchronizing pages", "syncTargetLanguages()", e2);
            }
        }

        /// <summary>
        /// Changing an include option invalidates the collected rows and the visited list for the
        /// same reason as a source change.
        /// </summary>
        protected void includeBlocks_changed(object sender, EventArgs e)
        {
            projectItems3 = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<String>();
        }

        /// <summary>
        /// Returns the EPiServer project named by projectId, or null when the id is missing, not an
        /// integer or cannot be loaded.
        /// </summary>
        public EPiServer.DataAbstraction.Project GetProject()
        {
            EPiServer.DataAbstraction.Project p = null;
            if (projectId == null)
            {
                return null;
            }

            Int32 pid;
            try
            {
                pid = Int32.Parse(projectId);
            }
            catch (Exception e1)
            {
                Manager.log(4, "Problem parsing projectId '" + projectId + "'", e1);
                return null;
            }

            try
            {
                ProjectRepository repo = ServiceLocator.Current.GetInstance<ProjectRepository>();
                p = repo.Get(pid);
                // availableLanguages3 is filled once: the configured source locales that occur
                // among the languages of the project's items. Later calls keep that list as it is.
                if (availableLanguages3 == null || availableLanguages3.Count == 0)
                {
                    var projectItems = repo.ListItems(pid);
                    List<String> langs = new List<String>();
                    foreach (EPiServer.DataAbstraction.ProjectItem pi in projectItems)
                    {
                        langs.Add(pi.Language.Name);
                    }
                    availableLanguages3 = new List<String>();
                    foreach (LangMap lang in Manager.getSourceLanguages())
                    {
                        if (langs.Contains(lang.EPiLanguageLocale))
                        {
                            availableLanguages3.Add(lang.EPiLanguageLocale);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Manager.log(4, "Problem getting epiproject by id " + pid + "(" + projectId + ")", e);
                return null;
            }

            // Shows the project's name and ID in the browser title.
            if (p != null)
            {
                this.Page.Title = "Translation project wizard - " + p.Name + "(" + p.ID + ")";
            }

            return p;
        }

        protected void calDate_SelectionChanged(object sender, EventArgs e)
        {
            // Uses the same M/d/yyyy pattern that WizardFinished parses, so a picked date is read
            // back exactly.
            txtDate.Text = calDate.SelectedDate.ToString("M/d/yyyy");
        }
        public void KeepCalendarVisible(object sender, MonthChangedEventArgs e)
        {
            // Registers a startup script that calls popupCalendar, a client function not defined
            // here, on the postback caused by month navigation.
            ClientScript.RegisterStartupScript(this.GetType(), "myScript", "<script language=JavaScript>popupCalendar();</script>");
        }

        protected void DayRender(object sender, DayRenderEventArgs e)
        {
            // Days before today are greyed and cannot be picked; today itself stays selectable.
            if (e.Day.Date < DateTime.Now.Date)
            {
                e.Day.IsSelectable = false;
                e.Cell.ForeColor = System.Drawing.Color.Gray;
            }

        }

        protected string GetRowColor()
        {
            // Alternates between two colours on each call, starting with the first on every
            // request because counter is reset per page instance.
            if ((counter++ % 2) == 0)
            {
                return "#ECEFF3";
            }
            return "#FFF";
        }
    }
}
