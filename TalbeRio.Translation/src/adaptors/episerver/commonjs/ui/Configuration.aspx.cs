/*
 * Admin page for editing the EPiServer translation adaptor's settings. On the first request
 * Page_Load detects Commerce and then fills every tab through BindValues, BindSettings, BindLangs
 * and BindGrid. Each tab's save handler checks the form input and writes it either to the
 * configuration object (Manager.updateConfiguration) or to name/value settings
 * (Manager.addOrUpdateGLSettings). It then calls setSaved, which reloads the form from storage and
 * puts the message on that tab's label. The static fields projects and props are shared by every
 * request in the application. pageTypeChanged must fill props before chkTranslate_changed can
 * update a property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.DataAbstraction;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.SpecializedProperties;
using System.IO;
using System.Text.RegularExpressions;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.Common;
using Newtonsoft.Json;
using TalbeRio.Translation.Common.Database;
using EPiServer.Data.Dynamic;
using EPiServer.Scheduler;
using EPiServer.DataAnnotations;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Configuration;
using TalbeRio.Connect;
using TalbeRio.Connect.Config;
using System.Security.AccessControl;
using EPiServer.ServiceLocation;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System.Text;
using System.Collections;
using Project = TalbeRio.Connect.Model.Project;
using System.Drawing;
using System.IO.Packaging;
using System.IO.Compression;

namespace TalbeRio.Translation.ui
{
    /// <summary>
    /// Registers the page as a GuiPlugIn in the EPiServer admin configuration menu. It is offered
    /// only to users with FullAccess, and EPiServer serves the markup from the views/ui folder of
    /// the module.
    /// </summary>
    [GuiPlugIn(DisplayName = "TalbeRio Config",
               Description = "Adaptor configuration area",
               Area = PlugInArea.AdminConfigMenu,
               RequiredAccess = AccessLevel.FullAccess,
               UrlFromModuleFolder = "views/ui/Configuration.aspx")]
    public class Configuration : System.Web.UI.Page
    {
        /// <summary>
        /// Plain public field with three uses: the placeholder of the user-agent box, the user
        /// agent shown when no user-agent setting is stored, and the suffix of the startup log
        /// line.
        /// </summary>
        public string versionLabel = "GLEPI11.9.1";
        /// <summary>
        /// Set to true by Page_Load on a first request that finds Commerce, and read by BindValues
        /// to decide whether to bind the Commerce tab. It is static and nothing here sets it back
        /// to false, so once true it stays true for the life of the application domain.
        /// </summary>
        private static bool commerceInstalled = false;
        /// <summary>
        /// Property rows for the content type picked in pageTypeList, rebuilt by each
        /// pageTypeChanged call. chkTranslate_changed searches this list for the row whose checkbox
        /// changed. Because the field is static, the last list built by any request is the one it
        /// uses.
        /// </summary>
        private static List<PageProperty> props;

        /// <summary>
        /// btnCleanDB_Click runs a clean-up only when cleanPassword holds this prefix followed
        /// directly by the stored connection password. The comparison is exact and case-sensitive.
        /// </summary>
        private const string PASSWORD_PREFIX = "CLEAN_";

        // the string to show for a password that the user doesn't have to re-enter.
        private const string PASSWORD_PLACEHOLDER = "******";

        /// <summary>
        /// Static cache of the remote project list. BindValues sets it to null and then reloads it
        /// on every call, and bindCommerce reads it afterwards. It stays null when no client is
        /// available or the fetch throws.
        /// </summary>
        private static List<Project> projects;

        /// <summary>
        /// Upper limit, in bytes, of the buffer CopyStream allocates. Smaller inputs get a buffer
        /// exactly their own length.
        /// </summary>
        private const long BUFFER_SIZE = 4096;

        /// <summary>
        /// Controls declared in the .aspx markup. ASP.NET assigns each protected field to the
        /// control whose ID matches the field name, so renaming a field without renaming the
        /// control in the markup leaves the field null.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected UpdateProgress updateProgress;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab3;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab4;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab5;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab6;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab7;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab9;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab10;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab11;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab12;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab13;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab14;
        protected System.Web.UI.HtmlControls.HtmlGenericControl actionTab15;
        /// <summary>
        /// Holds the number of the active tab as text. Page_Load sets "1", setSaved sets the tab of
        /// the handler that saved, and refreshLog acts only while it reads "15".
        /// </summary>
        protected TextBox curpage;
        protected UpdatePanel UpdatePanel1;
        protected Label lblStatus1;
        protected Label lblErrorStatus1;
        protected TextBox txtURL;
        protected TextBox txtUsername;
        protected TextBox txtPassword;
        protected TextBox basicAuthUser;
        protected TextBox basicAuthPassword;
        protected TextBox txtPrefix;
        protected TextBox txtFileFormat;
        protected Label msgFileFormatIncorrect;
        protected TextBox txtMaxPerSub;
        protected CompareValidator CompareValidator2;
        protected TextBox txtMaxTargets;
        protected CompareValidator maxTargetsCV;
        protected TextBox txtUserAgent;
        protected CheckBox userAgentIdentifier;
        protected Button btnSave1;
        protected GridView GridView2;
        protected Button btnDelete2;
        protected DropDownList lstSource;
        protected DropDownList lstTargets;
        protected CheckBox chkAvSource;
        protected CheckBox chkAvTarget;
        protected TextBox txtEmailReviewers;
        protected Button btnAdd2;
        protected UpdatePanel UpdatePanel3;
        protected Label lblStatus3;
        protected TextBox txtSchedulerUser;
        protected TextBox txtGrantedRoles;
        protected DropDownList lstSubmitType;
        protected DropDownList lstRetrieveType;
        protected DropDownList lstTicketNotFound;
        protected CheckBox chkKeepOnUninstall;
        protected CheckBox chkAllowCancel;
        protected CheckBox chkHandlePublished;
        protected DropDownList lstLogLevel;
        protected TextBox txtArchiveDate;
        /// <summary>
        /// Hidden twin of txtArchiveDate. btnArchive_Click reads this one, so the value to pass
        /// must be written here, not only into the visible box.
        /// </summary>
        protected TextBox txtArchiveDateHidden;
        protected Button btnArchive;
        protected UpdatePanel UpdatePanel2;
        protected Button btnDwnlLog;
        protected Label logNameDownload;
        protected Button btnDumpDb;
        protected TextBox txtLog;
        protected Button btnSave3;
        protected DropDownList pageTypeList;
        protected GridView pagePropsGrid;
        protected Button syncButton;
        protected UpdatePanel UpdatePanel5;
        protected Label lblStatus5;
        protected DropDownList lstCommProject;
        protected DropDownList lstCommFileFormat;
        protected Label Label2;
        protected Button btnSave5;
        protected UpdatePanel UpdatePanel6;
        protected Label lblStatus6;
        protected Label lblErorrStatus6;
        protected Label lblProjects;
        protected Label lblProjectItems;
        protected Label lblItemDatas;
        protected RadioButton cleanType1;
        protected RadioButton cleanType2;
        protected RadioButton cleanTypeHistory;
        protected RadioButton cleanTypeOld;
        protected TextBox cleanOldDate;
        /// <summary>
        /// Hidden date box read by the older-than clean-up. It is parsed with the "M/d/yyyy"
        /// pattern.
        /// </summary>
        protected TextBox cleanOldDateHidden;
        protected RadioButton cleanType3;
        protected TextBox cleanDate;
        /// <summary>
        /// Hidden date box read by the after-date clean-up, also parsed with "M/d/yyyy".
        /// </summary>
        protected TextBox cleanDateHidden;
        protected RadioButton cleanByStatus;
        protected DropDownList lstCleanSubStatuses;
        protected RadioButton cleanBySubId;
        protected TextBox cleanSubId;
        protected RadioButton cleanType4;
        protected TextBox cleanProjectId;
        protected RadioButton cleanType5;
        protected TextBox cleanItemId;
        /// <summary>
        /// Must hold PASSWORD_PREFIX followed by the stored connection password before any clean-up
        /// option runs.
        /// </summary>
        protected TextBox cleanPassword;
        protected Button btnRemap;
        protected Button btnClearDB;
        protected UpdatePanel UpdatePanel7;
        protected Label lblStatus7;
        protected Label lblErorrStatus7;
        protected TextBox txtSmtpHost;
        protected TextBox txtSmtpPort;
        protected CompareValidator CompareValidator1;
        protected TextBox txtSmtpLogin;
        protected TextBox txtSmtpPass;
        protected CheckBox chkEnableSSL;
        protected TextBox txtMailRecepients;
        protected CheckBox chkSendError;
        protected CheckBox chkSendSuccess;
        protected Button btnTestEmail;
        protected Button btnSave7;
        protected UpdatePanel UpdatePanel9;
        protected Label lblStatus9;
        protected Label lblErorrStatus9;
        protected DropDownList lstCmsProject;
        protected DropDownList lstDefSource;
        protected CheckBox jobLocaleAsDefault;
        protected TextBox txtDefDueDate;
        /// <summary>
        /// Hidden due-date box that btnSave9_Click validates and stores. BindSettings writes the
        /// stored value into both this box and txtDefDueDate.
        /// </summary>
        protected TextBox txtDefDueDateHidden;
        protected Label lblDefDueDateError;
        protected CheckBox chkIncludeChild;
        protected CheckBox chkExcludeExpiredChild;
        protected CheckBox chkIncludeRefBlocks;
        protected CheckBox chkIncludeRefPages;
        protected CheckBox chkIncludeRefProducts;
        protected CheckBox chkIncludeRefNodes;
        protected CheckBox chkIncludeRefMedia;
        protected CheckBox chkExcludeExpiredRefs;
        protected TextBox txtRefDepth;
        protected Label chkProdVarsLbl;
        protected CheckBox chkProdVars;
        protected CheckBox chkInclUnchanged;
        protected CheckBox chkInclExpiredSource;
        protected CheckBox chkInclExpiredTarget;
        protected CheckBox chkNotCancelIfResend;
        protected DropDownList ddlPostTranslationAction;
        protected CheckBox chkDisableTree;
        protected CheckBox chkDisableTreeCom;
        protected Label Label1;
        protected ListBox lstNTSource;
        protected Button Button1;
        protected Button Button2;
        protected Button Button4;
        protected Button Button5;
        protected ListBox lstNTTarget;
        protected CheckBox chkHideNTTargets;
        protected Button btnSave9;
        protected UpdatePanel UpdatePanel10;
        protected Label lblStatus10;
        protected Label lblErorrStatus10;
        protected CheckBox chkSchedSend;
        protected CheckBox chkSchedRetrieve;
        protected CheckBox chkSchedCancel;
        protected Button btnSave10;
        protected UpdatePanel UpdatePanel11;
        protected Label lblStatus11;
        protected Label lblErrorStatus11;
        protected TextBox txtExclude;
        protected DropDownList lstRefStatus;
        protected CheckBox chkGroupBlocks;
        protected CheckBox chkGroupParentBlocks;
        protected DropDownList lstExportErrors;
        protected DropDownList lstNTCreate;
        protected DropDownList lstCopyProps;
        protected DropDownList lstCopyUrl;
        protected DropDownList lstSimpleAddress;
        protected DropDownList lstCopyFallback;
        protected DropDownList lstWhatToCopy;
        protected DropDownList lstNEContent;
        protected DropDownList lstSaveStatus;
        protected DropDownList lstXhtmlImport;
        protected Button btnSave11;
        protected UpdatePanel UpdatePanel12;
        protected Label lblStatus12;
        protected Label lblErrorStatus12;
        protected TextBox txtDashboardPaging;
        protected Button btnSave12;
        protected UpdatePanel UpdatePanel13;
        protected Label lblStatus13;
        protected Label lblErrorStatus13;
        protected TextBox txtPssUrl;
        protected TextBox txtPssApiKey;
        protected TextBox txtPssConnector;
        protected CheckBox chkPssAllow;
        protected CheckBox chkPssCleanup;
        protected CheckBox chkGccLogging;
        protected TextBox txtGccOrigin;
        protected DropDownList lstGccLogLevel;
        protected Button btnSave13;
        protected UpdatePanel UpdatePanel4;
        protected Label lblStatus14;
        protected Label lblErrorStatus14;
        /// <summary>
        /// Hidden field that BindValues fills with JSON mapping each project ticket to its source
        /// locales and their target locales. The page's client script reads it to limit the
        /// auto-submission targets.
        /// </summary>
        protected HiddenField txtAutoProjectLangs;
        /// <summary>
        /// Hidden field that BindLangs fills with the serialized language mapping. The existing
        /// comment there ties it to the client function disableAutoSub().
        /// </summary>
        protected HiddenField txtAutoLangMap;
        protected CheckBox chkAutoSubEnabled;
        protected DropDownList lstAutoSubProject;
        protected DropDownList lstAutoSubSource;
        protected ListBox lstAutoSubTarget;
        protected TextBox txtAutoSubDue;
        /// <summary>
        /// Hidden auto-submission due date. btnSave14_Click validates and stores this one, not the
        /// visible txtAutoSubDue.
        /// </summary>
        protected TextBox txtAutoSubDueHidden;
        protected Label txtAutoSubDueIncorrect;
        protected TextBox txtAutoSubPrefix;
        protected CheckBox chkAutoSubRefBlocks;
        protected CheckBox chkAutoSubRefPages;
        protected CheckBox chkAutoSubRefProduct;
        protected CheckBox chkAutoSubRefNodes;
        protected CheckBox chkAutoSubRefMedia;
        protected TextBox txtAutoSubRefDepth;
        protected CheckBox chkAutoSubUnchanged;
        protected DropDownList lstAutoSubPostTrans;
        protected Button btnSave14;
        protected UpdatePanel UpdatePanel8;
        protected Label lblStatus15;
        protected Label lblErrorStatus15;
        protected TextBox txtLastLogSize;
        protected DropDownList lstLogSort;
        protected Button btnSave15;
        /// <summary>
        /// btnSave15_Click turns this timer on and off. While it runs on tab 15, refreshLog rebinds
        /// GridView1 with the latest log messages.
        /// </summary>
        protected System.Web.UI.Timer LogTimer;
        protected GridView GridView1;

        /// <summary>
        /// Runs on every request. The placeholder is set each time, while the full binding and
        /// statistics run only on the first request, not on postbacks. On postbacks the controls
        /// keep their values through view state, and the event handlers rebind as needed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set outside the IsPostBack check so the placeholder is present on postbacks as well.
            txtUserAgent.Attributes.Add("placeholder", versionLabel);
            // if first time to page
            if (!IsPostBack)
            {
                string message = "Starting config page... " + versionLabel;
                // Reading the assembly file's timestamp can fail, for example when Location is
                // empty. The empty catch then leaves the message without the LastWrite part, and
                // the startup line is still logged.
                try
                {
                    FileInfo dll = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    message += ". LastWrite:" + dll.LastWriteTime.ToString();
                }
                catch (Exception) {}
                Manager.log((int)LogLevel.INFO, message, "PageLoad");

                // set which page of multi-view must be activated
                curpage.Text = "1";

                // Must run before BindValues, because BindValues reads commerceInstalled to decide
                // whether to call bindCommerce and whether to show the product and node reference
                // checkboxes.
                if (Manager.isCommerceInstalled())
                {
                    commerceInstalled = true;
                }
                else
                {
                    // Without Commerce, tab 5 (Commerce project and file format) is hidden.
                    actionTab5.Visible = false;
                    // Hiding this label is wrapped in its own empty catch so that a failure here
                    // cannot stop the bindings that follow.
                    try
                    {
                        chkProdVarsLbl.Visible = false;
                    }
                    catch (Exception) {}
                }

                // Order matters. BindValues adds the items of ddlPostTranslationAction, and
                // BindSettings then selects one of them with FindByValue, which would find nothing
                // if the list were still empty. BindLangs and BindGrid depend on neither, so they
                // follow.
                BindValues();
                BindSettings();
                BindLangs();
                BindGrid();
                // The paging setting is read by a literal name, not a Constants field. An empty or
                // whitespace value shows 50 in the box, but nothing is written back; the stored
                // value stays empty until btnSave12_Click saves.
                string pageSize = Manager.getGLSettingValue("TalbeRioJobPaging");
                txtDashboardPaging.Text = (!string.IsNullOrWhiteSpace(pageSize)) ? pageSize : (50).ToString();

                // Everything from here to the statistics shares one catch. Any failure is logged
                // at DEBUG, and the later steps in the block are skipped.
                try
                {
                    // get current page types
                    var contentTypeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();
                    List<ListItem> pageTypes = new List<ListItem>();
                    // Only content types that have at least one property definition are offered in
                    // pageTypeList. The item text is the type name followed by its group name in
                    // square brackets when it has one, and the value is the numeric content type
                    // ID as text.
                    foreach (ContentType ct in contentTypeRepository.List())
                    {
                        if (ct.PropertyDefinitions != null && ct.PropertyDefinitions.Count > 0)
                        {
                            pageTypes.Add(new ListItem(ct.Name + (string.IsNullOrWhiteSpace(ct.GroupName) ? "" : " [" + ct.GroupName + "]"), ct.ID + ""));
                        }
                    }
                    // pageTypes is never null at this point, so the check amounts to "not empty".
                    // The empty first item is inserted after DataBind so that the list starts with
                    // no type chosen.
                    if (pageTypes != null && pageTypes.Count > 0)
                    {
                        pageTypes = pageTypes.OrderBy(p => p.Text).ToList();
                        pageTypeList.DataTextField = "Text";
                        pageTypeList.DataValueField = "Value";
                        pageTypeList.DataSource = pageTypes;
                        pageTypeList.DataBind();
                        pageTypeList.Items.Insert(0, new ListItem("", ""));
                    }

                    // The setting holds a comma-separated list of content type IDs, the types
                    // moved to the right-hand non-translatable list on tab 9.
                    var allVals = Manager.getGLSettingValue(Constants.GLSETTING_NT_CONTENTS);
                    List<ListItem> pgsInSelected = new List<ListItem>();
                    if (allVals != null)
                    {
                        // Empty entries, such as the one produced by a leading comma, are dropped
                        // by RemoveEmptyEntries. A non-numeric entry makes int.Parse throw and
                        // jumps to the DEBUG catch, so both lists and the statistics stay unbound.
                        // IDs that match no content type are silently left out.
                        foreach (var id in allVals.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            foreach (ContentType ct in contentTypeRepository.List())
                            {
                                // Linear search through the whole repository list for each stored
                                // ID, stopping at the first match.
                                if (ct.ID == int.Parse(id))
                                {
                                    pgsInSelected.Add(new ListItem(ct.Name + (string.IsNullOrWhiteSpace(ct.GroupName) ? "" : " [" + ct.GroupName + "]"), id));
                                    break;
                                }
                            }
                        }
                    }
                    if (pgsInSelected != null && pgsInSelected.Count > 0)
                    {
                        pgsInSelected = pgsInSelected.OrderBy(p => p.Text).ToList();
                    }
                    // The right-hand list shows the stored non-translatable types sorted by
                    // display text.
                    lstNTTarget.DataSource = pgsInSelected;
                    lstNTTarget.DataTextField = "Text";
                    lstNTTarget.DataValueField = "Value";
                    lstNTTarget.DataBind();

                    // The left-hand list takes every content type, including those without
                    // properties, that is not already on the right. ListItem.Equals compares both
                    // Text and Value, so an item counts as selected only when its display text and
                    // ID both match.
                    var NTSourceContents = new List<ListItem>();
                    foreach (ContentType ct in contentTypeRepository.List())
                    {
                        var li = new ListItem(ct.Name + (string.IsNullOrWhiteSpace(ct.GroupName) ? "" : " [" + ct.GroupName + "]"), ct.ID + "");
                        if (!pgsInSelected.Contains(li))
                        {
                            NTSourceContents.Add(li);
                        }
                    }
                    if (NTSourceContents != null && NTSourceContents.Count > 0)
                    {
                        NTSourceContents = NTSourceContents.OrderBy(p => p.Text).ToList();
                    }
                    lstNTSource.DataSource = NTSourceContents;
                    lstNTSource.DataTextField = "Text";
                    lstNTSource.DataValueField = "Value";
                    lstNTSource.DataBind();

                    // The store names are literal strings and must match the names GetDBMethods
                    // uses when it creates the stores.
                    var jobStore = GetDBMethods.getStore("TalbeRioJob");
                    var projectItemsStore = GetDBMethods.getStore("TalbeRioJobItem");

                    // display Projects & Items statistics
                    lblProjects.Text = "Projects:" + jobStore.Items().Count();
                    // "History" counts only items whose status is Imported, ImportError, Archived
                    // or Published. The first number counts every item in the store.
                    lblItemDatas.Text = "TalbeRioJob itemdatas:" +
                        projectItemsStore.Items().Count() + " (History:" + projectItemsStore.Items<TalbeRioJobItem>()
                            .Where(its => its.status == (int)TranslationStatus.Imported || its.status == (int)TranslationStatus.ImportError || its.status == (int)TranslationStatus.Archived || its.status == (int)TranslationStatus.Published).Count() + ")";

                    // Writes the three statistic label texts to the log at DEBUG.
                    Manager.log((int)LogLevel.DEBUG, lblProjects.Text + ";" + lblProjectItems.Text + lblItemDatas.Text, "Configuration");
                }
                catch (Exception ex)
                {
                    // Logged at DEBUG only, so a failure here gives no visible message on the
                    // page.
                    Manager.log((int)LogLevel.DEBUG, "Configuration.Page_Load.GetPageTypes()", ex);
                }
            }
        }

        /// <summary>
        /// Fills the Commerce tab's project and file-format lists from the static projects cache
        /// and restores the stored choices. It is called only from BindValues, only when
        /// commerceInstalled is true, and after projects has been reloaded. When the cache is empty
        /// it leaves both lists as they were and logs a warning.
        /// </summary>
        private void bindCommerce(GLConfiguration config)
        {
            // Makes tab 5 visible again even if an earlier Page_Load had hidden it.
            actionTab5.Visible = true;

            if (projects != null && projects.Count > 0)
            {
                // Both lists are cleared first because setSaved calls BindValues after every save,
                // and appending again would duplicate the items.
                lstCommProject.Items.Clear();
                lstCommFileFormat.Items.Clear();
                var commerceFileFormats = new List<string>();
                foreach (Project project in projects)
                {
                    // Project names are the visible text and tickets are the values.
                    // config.commerceProject is therefore compared against tickets.
                    lstCommProject.Items.Add(new ListItem(project.name, project.ticket));

                    if (project.fileFormats != null)
                    {
                        foreach (string ffp in project.fileFormats)
                        {
                            commerceFileFormats.Add(ffp);
                        }
                    }
                }
                // The stored ticket is selected only if it is present in the list. Setting
                // SelectedValue to a value missing from a filled DropDownList throws
                // ArgumentOutOfRangeException. With no match the first item stays selected.
                string commerceProjectName = config.commerceProject;
                if (commerceProjectName != null)
                {
                    foreach (ListItem pr in lstCommProject.Items)
                    {
                        if (pr.Value.Equals(commerceProjectName))
                        {
                            lstCommProject.SelectedValue = commerceProjectName;
                            break;
                        }
                    }
                }
                // File formats from all projects are merged into one list. Distinct keeps the
                // order in which formats first appear: formats ["XML","HTML"] and ["XML","JSON"]
                // give XML, HTML, JSON.
                commerceFileFormats = commerceFileFormats.Distinct().ToList();
                lstCommFileFormat.Enabled = true;
                foreach (var name in commerceFileFormats)
                {
                    lstCommFileFormat.Items.Add(new ListItem(name));
                }
                // A stored format that no project offers is not selected, so the first format
                // shows instead.
                if (config.commerceFileFormat != null)
                {
                    foreach (ListItem ff in lstCommFileFormat.Items)
                    {
                        if (ff.Value.Equals(config.commerceFileFormat))
                        {
                            lstCommFileFormat.SelectedValue = config.commerceFileFormat;
                            break;
                        }
                    }
                }
            }
            else
            {
                // No projects are cached, either because the fetch in BindValues failed or
                // returned nothing, so both lists are left untouched.
                Manager.log((int)LogLevel.WARN, "No TalbeRio projects found", "bindCommerce()");
            }
        }

        /// <summary>
        /// Copies every stored name/value setting onto its control. Defaults are set first so that
        /// settings missing from storage keep them. Names not recognised by the chain are ignored.
        /// At the end it runs both due-date checks to set the error labels.
        /// </summary>
        private void BindSettings()
        {
            // Loads the whole settings list once; each setting row is then matched by name against
            // the chain of constants below.
            var settings = Manager.getGLSettings();
            // take care of the default checked values
            chkPssCleanup.Checked = true;
            // Defaults for settings that may never have been saved. Those not listed, such as
            // chkIncludeChild, keep whatever state the markup or earlier binding gave them.
            chkGccLogging.Checked = false;
            chkExcludeExpiredChild.Checked = true;     //GLSETTING_EXCL_EXP_CHILD
            chkExcludeExpiredRefs.Checked = true;     //GLSETTING_EXCL_EXP_REFS
            txtAutoSubRefDepth.Text = "1"; //GLSETTING_AUTOSUB_DEPTH
            chkAutoSubEnabled.Checked = false;
            chkAutoSubUnchanged.Checked = false;       //GLSETTING_AUTOSUB_UNCHANGED
            chkGroupBlocks.Checked = true;
            chkGroupParentBlocks.Checked = true;
            // If the same name appeared twice in the list, the later row would win for that
            // control.
            foreach (var setting in settings)
            {
                // Although declared nullable, _bool is never null, which keeps the (bool) casts
                // below from throwing. It is true only for "1" or "true" in any letter case; "0",
                // "yes", an empty string and null all give false.
                bool? _bool = (setting.value != null && setting.value.Equals("1", StringComparison.CurrentCultureIgnoreCase) ||
                    (setting.value != null && setting.value.Equals("true", StringComparison.CurrentCultureIgnoreCase)));
                // Needs the items added by BindValues. A stored value that is not one of them
                // falls back to NONE.
                if (Constants.GLSETTING_POSTTRANSLATIONACTION.Equals(setting.name))
                {
                    var val = setting.value;
                    if (ddlPostTranslationAction.Items.FindByValue(val) != null)
                    {
                        ddlPostTranslationAction.SelectedValue = val;
                    }
                    else
                    {
                        ddlPostTranslationAction.SelectedValue = PostTranslationAction.NONE.ToString();
                    }
                }
                else if (Constants.GLSETTING_NOT_CANCEL_IF_RESEND.Equals(setting.name))
                {
                    chkNotCancelIfResend.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_INCL_PROD_VARS.Equals(setting.name))
                {
                    chkProdVars.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_INCL_EXPIRED_SOURCE.Equals(setting.name))
                {
                    chkInclExpiredSource.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_INCL_EXPIRED_TARGET.Equals(setting.name))
                {
                    chkInclExpiredTarget.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_INCL_UNCHANGED.Equals(setting.name))
                {
                    chkInclUnchanged.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_DISABLE_WIZARD_TREE.Equals(setting.name))
                {
                    chkDisableTree.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_DISABLE_WIZARD_TREE_COM.Equals(setting.name))
                {
                    chkDisableTreeCom.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_HIDE_NT_CONTENTS.Equals(setting.name))
                {
                    chkHideNTTargets.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_INCL_CHILD.Equals(setting.name))
                {
                    chkIncludeChild.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_EXCL_EXP_CHILD.Equals(setting.name))
                {
                    chkExcludeExpiredChild.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_EXCL_EXP_REFS.Equals(setting.name))
                {
                    chkExcludeExpiredRefs.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_JOB_LOCALE_AS_DEFAULT.Equals(setting.name))
                {
                    jobLocaleAsDefault.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_LAST_LOG_SIZE.Equals(setting.name))
                {
                    txtLastLogSize.Text = setting.value;
                }
                else if (Constants.GLSETTING_INCL_REF_TYPES.Equals(setting.name)) // page/block/product/node/media
                {
                    if (!string.IsNullOrWhiteSpace(setting.value))
                    {
                        // Tokens are compared case-sensitively, and all five boxes are set from
                        // the same list: "Page,Media" checks pages and media and unchecks blocks,
                        // products and nodes. A blank value leaves all five boxes unchanged.
                        var allValues = setting.value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        chkIncludeRefPages.Checked = allValues.Contains("Page");
                        chkIncludeRefBlocks.Checked = allValues.Contains("Block");
                        chkIncludeRefMedia.Checked = allValues.Contains("Media");
                        chkIncludeRefProducts.Checked = allValues.Contains("Product");
                        chkIncludeRefNodes.Checked = allValues.Contains("Node");
                    }
                }
                else if (Constants.GLSETTING_DEPTH_OF_REF.Equals(setting.name))
                {
                    txtRefDepth.Text = setting.value;
                }
                else if (Constants.GLSETTING_AUTOSUB_REFS.Equals(setting.name)) // page/block/product/node/media
                {
                    if (!string.IsNullOrWhiteSpace(setting.value))
                    {
                        // Same parsing as the wizard reference types, applied to the
                        // auto-submission checkboxes. The value is written by btnSave14_Click in
                        // the order Page, Block, Media, Product, Node.
                        var allValues = setting.value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        chkAutoSubRefPages.Checked = allValues.Contains("Page");
                        chkAutoSubRefBlocks.Checked = allValues.Contains("Block");
                        chkAutoSubRefMedia.Checked = allValues.Contains("Media");
                        chkAutoSubRefProduct.Checked = allValues.Contains("Product");
                        chkAutoSubRefNodes.Checked = allValues.Contains("Node");
                    }
                }
                else if (Constants.GLSETTING_AUTOSUB_DUE.Equals(setting.name))
                {
                    // Written into both boxes because the save handler validates and stores the
                    // hidden one, while the visible one is what the user sees and what
                    // txtAutoSubDueDate_TextChanged checks.
                    txtAutoSubDue.Text = setting.value;
                    txtAutoSubDueHidden.Text = setting.value;
                }
                else if (Constants.GLSETTING_AUTOSUB_DEPTH.Equals(setting.name))
                {
                    txtAutoSubRefDepth.Text = setting.value;
                }
                else if (Constants.GLSETTING_AUTOSUB_ENABLED.Equals(setting.name))
                {
                    chkAutoSubEnabled.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_AUTOSUB_UNCHANGED.Equals(setting.name))
                {
                    chkAutoSubUnchanged.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_AUTOSUB_PREFIX.Equals(setting.name))
                {
                    txtAutoSubPrefix.Text = setting.value;
                }
                else if (Constants.GLSETTING_SEND_SUCCESS_MAILS.Equals(setting.name))
                {
                    chkSendSuccess.Checked = (bool)_bool;
                }
                else if (Constants.GLSETTING_DUE_DATE.Equals(setting.name))
                {
                    txtDefDueDate.Text = setting.value;
                    txtDefDueDateHidden.Text = setting.value;
                }
                else if (!Constants.GLSETTING_RUN_EXCL_ANALYSIS.Equals(setting.name))
                {
                    // Reached only when the name is not GLSETTING_RUN_EXCL_ANALYSIS, so that
                    // setting is skipped and the remaining names are matched in this inner chain.
                    if (Constants.GLSETTING_PSS_ENABLED.Equals(setting.name))
                    {
                        chkPssAllow.Checked = (bool)_bool;
                    }
                    else if (Constants.GLSETTING_PSS_CLEANUP.Equals(setting.name))
                    {
                        chkPssCleanup.Checked = (bool)_bool;
                    }
                    else if (Constants.GLSETTING_GCC_LOGGING.Equals(setting.name))
                    {
                        chkGccLogging.Checked = (bool)_bool;
                    }
                    else if (Constants.GLSETTING_PSS_ORIGIN.Equals(setting.name))
                    {
                        // The stored origin for GCC logging. btnSave13_Click requires it only when
                        // GCC logging is enabled.
                        txtGccOrigin.Text = setting.value;
                    }
                    else if (Constants.GLSETTING_PSS_URL.Equals(setting.name))
                    {
                        txtPssUrl.Text = setting.value;
                    }
                    else if (Constants.GLSETTING_PSS_API.Equals(setting.name))
                    {
                        txtPssApiKey.Text = setting.value;
                    }
                    else if (Constants.GLSETTING_PSS_CONNECTOR_ID.Equals(setting.name))
                    {
                        txtPssConnector.Text = setting.value;
                    }
                    else if (Constants.GLSETTING_GROUP_BLOCKS.Equals(setting.name))
                    {
                        chkGroupBlocks.Checked = (bool)_bool;
                    }
                    else if (Constants.GLSETTING_GROUP_PARENT_BLOCKS.Equals(setting.name))
                    {
                        chkGroupParentBlocks.Checked = (bool)_bool;
                    }
                }
            }
            // The handlers are called directly with null arguments, which neither uses. They show
            // or hide the due-date error labels for the values just loaded.
            txtDefDueDate_TextChanged(null, null);
            txtAutoSubDueDate_TextChanged(null, null);
        }

        /// <summary>
        /// Fills the connection, mail and option controls from the configuration object and
        /// settings. The option lists are rebuilt each time with fixed items, and the stored value
        /// is selected. For some lists a missing or unknown value selects a default that is also
        /// saved back. It then reloads the project list into the static cache and builds the
        /// project language JSON. Everything runs in one try, so an exception stops the remaining
        /// bindings and is logged at ERROR.
        /// </summary>
        private void BindValues()
        {
            // A failure anywhere below leaves the later controls in whatever state they had before
            // this call.
            try
            {
                // onClick JavaScript (JQuery) to confirm deletion of listed locale maps.
                btnDelete2.Attributes.Add("onclick", "return confirmDelete(this)");

                // onClick JavaScript (JQuery) to confirm clean up of TalbeRio Database.
                btnClearDB.Attributes.Add("onclick", "return confirmCleanDB(this)");

                // bind save settings
                chkAutoSubEnabled.Attributes.Add("onchange", "disableAutoSub()");
                // Both lists call the client function disableTargetLanguage() on change, so the
                // allowed targets update without a postback.
                lstAutoSubSource.Attributes.Add("onchange", "disableTargetLanguage()");
                lstAutoSubProject.Attributes.Add("onchange", "disableTargetLanguage()");

                // Display current configuration
                var config = Core.Manager.getConfiguration();
                config = Core.Manager.getConfiguration();
                // The settings list is read once and passed to the getGLSettingValue calls below,
                // which look values up in it.
                var settings = Core.Manager.getGLSettings();
                txtURL.Text = config.pdurl;
                txtUsername.Text = config.username;
                // Passwords never leave the server. A password-mode TextBox does not render its
                // Text, so the placeholder is written as the value attribute. When the form is
                // posted back unchanged, the get*Password helpers turn the placeholder back into
                // the stored secret.
                txtPassword.Attributes.Add("value", PASSWORD_PLACEHOLDER);
                txtPssApiKey.Attributes.Add("value", PASSWORD_PLACEHOLDER);
                basicAuthPassword.Attributes.Add("value", PASSWORD_PLACEHOLDER);
                // Only the basic-auth user name is shown; its password uses the placeholder like
                // the others.
                basicAuthUser.Text = Manager.getGLSettingValue(Constants.GLSETTING_BASIC_AUTH_USER, settings);
                txtPrefix.Text = config.submissionPrefix;
                txtFileFormat.Text = config.fileFormat;
                txtMaxTargets.Text = config.maxTargets;
                txtSchedulerUser.Text = config.scheduleruser;
                txtGrantedRoles.Text = config.grantedRoles2;
                txtExclude.Text = config.propertyImportExcludes;
                txtSmtpHost.Text = config.mailServer;
                // mailPort is numeric in the configuration and is shown as text.
                txtSmtpPort.Text = config.mailPort.ToString();
                txtSmtpLogin.Text = config.mailLogin;
                txtSmtpPass.Attributes.Add("value", PASSWORD_PLACEHOLDER);
                chkEnableSSL.Checked = config.mailSSL;
                chkSendError.Checked = config.mailSendErrors;
                txtMailRecepients.Text = config.mailRecepients;

                // keepOnUninstall is stored as the text "1" or "0", and any value other than "1"
                // leaves the box unchecked. A null value would throw here and end the binding in
                // the catch.
                if (config.keepOnUninstall.Equals("1"))
                {
                    chkKeepOnUninstall.Checked = true;
                }
                else
                {
                    chkKeepOnUninstall.Checked = false;
                }

                // The opposite default to keepOnUninstall: only "0" clears the box, and any other
                // text, including an empty string, leaves cancelling allowed.
                if (config.allowCancel.Equals("0"))
                {
                    chkAllowCancel.Checked = false;
                }
                else
                {
                    chkAllowCancel.Checked = true;
                }

                // The values 0–2 are stored as text. The stored value is assigned without a check,
                // so a value outside 0–2 throws and stops the rest of BindValues.
                lstNTCreate.Items.Clear();
                lstNTCreate.Items.Add(new ListItem("Cancel it", 0 + ""));
                lstNTCreate.Items.Add(new ListItem("Create copy from source", 1 + ""));
                lstNTCreate.Items.Add(new ListItem("Create copy from latest target", 2 + ""));
                lstNTCreate.SelectedValue = Manager.getGLSettingValue(Constants.GLSETTING_NT_CREATE, settings);

                // When the setting is missing or unknown, "fail" is selected and also written to
                // the settings, so later readers find an explicit value.
                lstExportErrors.Items.Clear();
                lstExportErrors.Items.Add(new ListItem("Fail submission", "fail"));
                lstExportErrors.Items.Add(new ListItem("Ignore errors and start submission", "skipall"));
                string exportMode = Manager.getGLSettingValue(Constants.GLSETTING_EXPORT_ERRORS, settings);
                if (exportMode != null && lstExportErrors.Items.FindByValue(exportMode) != null)
                {
                    lstExportErrors.SelectedValue = exportMode;
                }
                else
                {
                    lstExportErrors.SelectedValue = "fail";
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_EXPORT_ERRORS, "fail");
                }

                // Same default-and-save pattern: a missing or unknown reference status becomes
                // "latest" and is stored.
                lstRefStatus.Items.Clear();
                lstRefStatus.Items.Add(new ListItem("Published", "published"));
                lstRefStatus.Items.Add(new ListItem("Latest", "latest"));
                string refVersion = Manager.getGLSettingValue(Constants.GLSETTING_REF_STATUS, settings);
                if (refVersion != null && lstRefStatus.Items.FindByValue(refVersion) != null)
                {
                    lstRefStatus.SelectedValue = refVersion;
                }
                else
                {
                    lstRefStatus.SelectedValue = "latest";
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_REF_STATUS, "latest");
                }

                // The values are not in numeric order: "0" means Ignore and sits last. A missing
                // or unknown value selects and stores "1".
                lstNEContent.Items.Clear();
                lstNEContent.Items.Add(new ListItem("Use latest source", "1"));
                lstNEContent.Items.Add(new ListItem("Use latest target", "2"));
                lstNEContent.Items.Add(new ListItem("Cancel it", "3"));
                lstNEContent.Items.Add(new ListItem("Ignore", "0"));
                string neContent = Manager.getGLSettingValue(Constants.GLSETTING_NE_CONTENT, settings);
                if (neContent != null && lstNEContent.Items.FindByValue(neContent) != null)
                {
                    lstNEContent.SelectedValue = neContent;
                }
                else
                {
                    lstNEContent.SelectedValue = "1";
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_NE_CONTENT, "1");
                }

                // config.logLevel is held in Manager's stored form and converted back to a name
                // here. new ListItem(name) has the same Text and Value, and Contains uses
                // ListItem.Equals on both, so it matches these items, whose text equals their
                // value. An unknown name selects INFO without saving it.
                lstLogLevel.Items.Clear();
                lstLogLevel.Items.Add(new ListItem("DEBUG", "DEBUG"));
                lstLogLevel.Items.Add(new ListItem("INFO", "INFO"));
                lstLogLevel.Items.Add(new ListItem("WARN", "WARN"));
                lstLogLevel.Items.Add(new ListItem("ERROR", "ERROR"));
                lstLogLevel.Items.Add(new ListItem("FATAL", "FATAL"));
                if (config.logLevel != null)
                {
                    var existingValue = Manager.convertLogLevel(config.logLevel);
                    if (lstLogLevel.Items.Contains(new ListItem(existingValue)))
                    {
                        lstLogLevel.SelectedValue = existingValue;
                    }
                    else
                    {
                        lstLogLevel.SelectedValue = "INFO";
                    }
                }
                else
                {
                    lstLogLevel.SelectedValue = "INFO";
                }

                lstGccLogLevel.Items.Clear();
                lstGccLogLevel.Items.Add(new ListItem("DEBUG", "DEBUG"));
                lstGccLogLevel.Items.Add(new ListItem("INFO", "INFO"));
                lstGccLogLevel.Items.Add(new ListItem("WARN", "WARN"));
                lstGccLogLevel.Items.Add(new ListItem("ERROR", "ERROR"));
                lstGccLogLevel.Items.Add(new ListItem("FATAL", "FATAL"));
                // Unlike the main log level, a missing GCC level is both selected as INFO and
                // stored in Manager's converted form. A stored but unrecognised level selects INFO
                // without being saved.
                string gccLog = Manager.getGLSettingValue(Constants.GLSETTING_PSS_LOG_LEVEL, settings);
                if (gccLog != null)
                {
                    gccLog = Manager.convertLogLevel(gccLog);
                    if (lstGccLogLevel.Items.Contains(new ListItem(gccLog)))
                    {
                        lstGccLogLevel.SelectedValue = gccLog;
                    }
                    else
                    {
                        lstGccLogLevel.SelectedValue = "INFO";
                    }
                }
                else
                {
                    lstGccLogLevel.SelectedValue = "INFO";
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_LOG_LEVEL, Manager.convertLogLevel("INFO"));
                }

                // The stored retrieve type is assigned directly. A value other than documents, all
                // or submissions throws and ends the binding.
                lstRetrieveType.Items.Clear();
                lstRetrieveType.Items.Add(new ListItem("Documents", "documents"));
                lstRetrieveType.Items.Add(new ListItem("Projects", "all"));
                lstRetrieveType.Items.Add(new ListItem("Submissions", "submissions"));
                lstRetrieveType.SelectedValue = Manager.getGLSettingValue(Constants.GLSETTING_RETRIEVE_TYPE, settings);

                // An empty or whitespace value shows "Immediately" without saving it. Any other
                // value must be one of the two items or the assignment throws.
                lstSubmitType.Items.Clear();
                lstSubmitType.Items.Add(new ListItem("Immediately", "Immediately"));
                lstSubmitType.Items.Add(new ListItem("As per Scheduled time", "Scheduled"));
                string submitType = Manager.getGLSettingValue(Constants.GLSETTING_SUBMIT_TYPE, settings);
                if (string.IsNullOrWhiteSpace(submitType))
                {
                    lstSubmitType.SelectedValue = "Immediately";
                }
                else
                {
                    lstSubmitType.SelectedValue = submitType;
                }

                // A missing or unrecognised value shows "skip", and nothing is written back.
                lstTicketNotFound.Items.Clear();
                lstTicketNotFound.Items.Add(new ListItem("Skip", "skip"));
                lstTicketNotFound.Items.Add(new ListItem("Cancel target", "cancel"));
                lstTicketNotFound.Items.Add(new ListItem("Send confirmation", "confirm"));
                lstTicketNotFound.Items.Add(new ListItem("Import", "import"));
                string ticketNotFound = Manager.getGLSettingValue(Constants.GLSETTING_TICKET_NOT_FOUND, settings);
                if (ticketNotFound != null)
                {
                    if (lstTicketNotFound.Items.FindByValue(ticketNotFound) != null)
                    {
                        lstTicketNotFound.SelectedValue = ticketNotFound;
                    }
                    else
                    {
                        lstTicketNotFound.SelectedValue = "skip";
                    }
                }
                else
                {
                    lstTicketNotFound.SelectedValue = "skip";
                }

                // The save status comes from the configuration object, not the settings, and must
                // be draft, primarydraft or ready.
                lstSaveStatus.Items.Clear();
                lstSaveStatus.Items.Add(new ListItem("Not Ready (Draft)", "draft"));
                lstSaveStatus.Items.Add(new ListItem("Primary Draft", "primarydraft"));
                lstSaveStatus.Items.Add(new ListItem("Ready to Publish", "ready"));
                lstSaveStatus.SelectedValue = config.saveStatus;

                lstXhtmlImport.Items.Clear();
                lstXhtmlImport.Items.Add(new ListItem("Skip", "xhtmlSkip"));
                lstXhtmlImport.Items.Add(new ListItem("Use source structure", "xhtmlSource"));
                string xhtmlImport = Manager.getGLSettingValue(Constants.GLSETTING_XHTML_IMPORT, settings);
                // Both a missing value and "xhtmlIgnore" are shown as "xhtmlSkip". The next save
                // through btnSave11_Click stores the shown value in place of "xhtmlIgnore".
                if (xhtmlImport == null || "xhtmlIgnore".Equals(xhtmlImport)) // default is Skip
                {
                    xhtmlImport = "xhtmlSkip";
                }
                if (xhtmlImport != null)
                {
                    // Any value other than the two list values also falls back to "xhtmlSkip".
                    if (lstXhtmlImport.Items.FindByValue(xhtmlImport) != null)
                    {
                        lstXhtmlImport.SelectedValue = xhtmlImport;
                    }
                    else
                    {
                        lstXhtmlImport.SelectedValue = "xhtmlSkip";
                    }
                }
                else
                {
                    lstXhtmlImport.SelectedValue = "xhtmlSkip";
                }

                // copyUrl is an integer in the configuration. Appending it to "" gives the list
                // value, so it must be 0–3 or the assignment throws.
                lstCopyUrl.Items.Clear();
                lstCopyUrl.Items.Add(new ListItem("Dont copy",      0 + ""));
                lstCopyUrl.Items.Add(new ListItem("From source",    1 + ""));
                lstCopyUrl.Items.Add(new ListItem("From latest target", 2 + ""));
                lstCopyUrl.Items.Add(new ListItem("From published target", 3 + ""));
                lstCopyUrl.SelectedValue = config.copyUrl + "";

                // A missing or unknown fallback shows "source" (copy from source), and nothing is
                // written back.
                lstCopyFallback.Items.Clear();
                lstCopyFallback.Items.Add(new ListItem("Dont copy", "none"));
                lstCopyFallback.Items.Add(new ListItem("Copy from source", "source"));
                string copyFallback = Manager.getGLSettingValue(Constants.GLSETTING_COPY_FALLBACK, settings);
                if (copyFallback != null)
                {
                    if (lstCopyFallback.Items.FindByValue(copyFallback) != null)
                    {
                        lstCopyFallback.SelectedValue = copyFallback;
                    }
                    else
                    {
                        lstCopyFallback.SelectedValue = "source";
                    }
                }
                else
                {
                    lstCopyFallback.SelectedValue = "source";
                }

                // A missing or unknown value shows "3", copy from the published target.
                lstSimpleAddress.Items.Clear();
                lstSimpleAddress.Items.Add(new ListItem("Dont copy", 0 + ""));
                lstSimpleAddress.Items.Add(new ListItem("From source", 1 + ""));
                lstSimpleAddress.Items.Add(new ListItem("From latest target", 2 + ""));
                lstSimpleAddress.Items.Add(new ListItem("From published target", 3 + ""));
                string copyNames = Manager.getGLSettingValue(Constants.GLSETTING_SIMPLE_ADDRESS, settings);
                if (copyNames != null)
                {
                    if (lstSimpleAddress.Items.FindByValue(copyNames) != null)
                    {
                        lstSimpleAddress.SelectedValue = copyNames;
                    }
                    else
                    {
                        lstSimpleAddress.SelectedValue = 3 + "";
                    }
                }
                else
                {
                    lstSimpleAddress.SelectedValue = 3 + "";
                }

                // The stored value is assigned directly and must be "0", "1" or "2".
                lstCopyProps.Items.Clear();
                lstCopyProps.Items.Add(new ListItem("Source", 0 + ""));
                lstCopyProps.Items.Add(new ListItem("Published Target", 1 + ""));
                lstCopyProps.Items.Add(new ListItem("Latest Target", 2 + ""));
                lstCopyProps.SelectedValue = Manager.getGLSettingValue(Constants.GLSETTING_COPY_PROPS_FROM, settings);

                // A missing or unknown value shows "all".
                lstWhatToCopy.Items.Clear();
                lstWhatToCopy.Items.Add(new ListItem("All properties", "all"));
                lstWhatToCopy.Items.Add(new ListItem("All except excluded from translation", "exceptnotrans"));
                lstWhatToCopy.Items.Add(new ListItem("Don't copy", "none"));
                string whatToCopy = Manager.getGLSettingValue(Constants.GLSETTING_WHAT_TO_COPY, settings);
                if (whatToCopy != null)
                {
                    if (lstWhatToCopy.Items.FindByValue(whatToCopy) != null)
                    {
                        lstWhatToCopy.SelectedValue = whatToCopy;
                    }
                    else
                    {
                        lstWhatToCopy.SelectedValue = "all";
                    }
                }
                else
                {
                    lstWhatToCopy.SelectedValue = "all";
                }

                // Both text and value are the TranslationStatus enum names. btnCleanDB_Click
                // passes the selected name to Manager.deleteByStatus.
                lstCleanSubStatuses.Items.Clear();
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.Created.ToString(), TranslationStatus.Created.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.WaitingToSend.ToString(), TranslationStatus.WaitingToSend.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.Sent.ToString(), TranslationStatus.Sent.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.ReadyForImport.ToString(), TranslationStatus.ReadyForImport.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.Imported.ToString(), TranslationStatus.Imported.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.Published.ToString(), TranslationStatus.Published.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.ToCancel.ToString(), TranslationStatus.ToCancel.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.Cancelled.ToString(), TranslationStatus.Cancelled.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.Archived.ToString(), TranslationStatus.Archived.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.Error.ToString(), TranslationStatus.Error.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.ExportError.ToString(), TranslationStatus.ExportError.ToString()));
                lstCleanSubStatuses.Items.Add(new ListItem(TranslationStatus.ImportError.ToString(), TranslationStatus.ImportError.ToString()));

                // The same three actions are also offered for auto-submission below. Both lists
                // fall back to NONE when the stored value is missing or unknown. BindSettings
                // later selects this list again by the same rule.
                ddlPostTranslationAction.Items.Clear();
                ddlPostTranslationAction.Items.Add(new ListItem("None", PostTranslationAction.NONE.ToString()));
                ddlPostTranslationAction.Items.Add(new ListItem("Auto Publish", PostTranslationAction.AUTO_PUBLISH.ToString()));
                ddlPostTranslationAction.Items.Add(new ListItem("Create EPiServer Project For Approval", PostTranslationAction.PROJECT_APPROVAL.ToString()));
                var val2 = Manager.getGLSettingValue(Constants.GLSETTING_POSTTRANSLATIONACTION, settings);
                if (ddlPostTranslationAction.Items.FindByValue(val2) != null)
                {
                    ddlPostTranslationAction.SelectedValue = val2;
                }
                else
                {
                    ddlPostTranslationAction.SelectedValue = PostTranslationAction.NONE.ToString();
                }

                lstAutoSubPostTrans.Items.Clear();
                lstAutoSubPostTrans.Items.Add(new ListItem("None", PostTranslationAction.NONE.ToString()));
                lstAutoSubPostTrans.Items.Add(new ListItem("Auto Publish", PostTranslationAction.AUTO_PUBLISH.ToString()));
                lstAutoSubPostTrans.Items.Add(new ListItem("Create EPiServer Project For Approval", PostTranslationAction.PROJECT_APPROVAL.ToString()));
                val2 = Manager.getGLSettingValue(Constants.GLSETTING_AUTOSUB_POST_ACTION, settings);
                if (lstAutoSubPostTrans.Items.FindByValue(val2) != null)
                {
                    lstAutoSubPostTrans.SelectedValue = val2;
                }
                else
                {
                    lstAutoSubPostTrans.SelectedValue = PostTranslationAction.NONE.ToString();
                }

                // FindByValue returns null for a null or unknown setting, so those cases show
                // "newestBottom".
                lstLogSort.Items.Clear();
                lstLogSort.Items.Add(new ListItem("Newest on top", "newestTop"));
                lstLogSort.Items.Add(new ListItem("Newest on bottom", "newestBottom"));
                string logSort = Manager.getGLSettingValue(Constants.GLSETTING_LAST_LOG_SORT, settings);
                if (lstLogSort.Items.FindByValue(logSort) != null)
                {
                    lstLogSort.SelectedValue = logSort;
                }
                else
                {
                    lstLogSort.SelectedValue = "newestBottom";
                }

                // The client comes from the stored configuration. With a null client, projects
                // stays null and the "No projects" error below is logged.
                GLExchange myPdClient = Manager.getPDWSClient();
                // Cleared before the fetch so that a failed fetch cannot leave a list from an
                // earlier request in the shared static field.
                projects = null; // remove any old copy
                if (myPdClient != null)
                {
                    try
                    {
                        // Get all projects as full projects (languages and file formats)
                        projects = myPdClient.getProjects().ToList();
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and projects stays null, so the project lists
                        // keep their earlier items.
                        Manager.log((int)LogLevel.ERROR, "Exception getting projects", "BindValues()", ex);
                    }
                }
                // Both project lists are cleared and refilled only when the fetch succeeded with
                // at least one project.
                if (projects != null && projects.Count > 0)
                {
                    lstAutoSubProject.Items.Clear();
                    lstCmsProject.Items.Clear();
                    // Maps project ticket to source locale to target locales. A project with
                    // directions en-US→de-DE and en-US→fr-FR becomes
                    // {"ticket":{"en-US":["de-DE","fr-FR"]}}. Dictionary.Add throws on a repeated
                    // ticket, which would end in the catch.
                    Dictionary<string, Dictionary<string, List<string>>> projectDir =
                        new Dictionary<string, Dictionary<string, List<string>>>();
                    foreach (Project project in projects)
                    {
                        lstCmsProject.Items.Add(new ListItem(project.name, project.ticket));
                        lstAutoSubProject.Items.Add(new ListItem(project.name, project.ticket));
                        var lds = new Dictionary<string, List<string>>();
                        // Directions are grouped by source: each new source locale gets an empty
                        // list, and targets are appended in the order the project lists them,
                        // repeats included.
                        foreach (var ld in project.languageDirections)
                        {
                            if (!lds.ContainsKey(ld.sourceLanguage))
                            {
                                lds.Add(ld.sourceLanguage, new List<string>());
                            }
                            lds[ld.sourceLanguage].Add(ld.targetLanguage);
                        }
                        projectDir.Add(project.ticket, lds);
                    }

                    // used for limited auto sub target languages on project selection
                    txtAutoProjectLangs.Value = JsonConvert.SerializeObject(projectDir);

                    // Bind Project
                    var cmsProject = config.cmsProject;
                    // The stored ticket is selected only if a fetched project has it; otherwise
                    // the first project stays selected.
                    var asProject = Manager.getGLSettingValue(Constants.GLSETTING_AUTOSUB_PROJECT, settings);
                    foreach (ListItem pr in lstCmsProject.Items)
                    {
                        if (pr.Value.Equals(cmsProject))
                        {
                            lstCmsProject.SelectedValue = cmsProject;
                            break;
                        }
                    }
                    foreach (ListItem pr in lstAutoSubProject.Items)
                    {
                        if (pr.Value.Equals(asProject))
                        {
                            lstAutoSubProject.SelectedValue = asProject;
                            break;
                        }
                    }
                }
                else
                {
                    Manager.log((int)LogLevel.ERROR, "No TalbeRio projects found", "BindValues()");
                }
                // Shows or hides the Commerce-only reference checkboxes (product and node) on both
                // the wizard and auto-submission tabs.
                if (commerceInstalled)
                {
                    bindCommerce(config);
                    chkIncludeRefProducts.Visible = true;
                    chkIncludeRefNodes.Visible = true;
                    chkAutoSubRefProduct.Visible = true;
                    chkAutoSubRefNodes.Visible = true;
                }
                else
                {
                    chkIncludeRefProducts.Visible = false;
                    chkIncludeRefNodes.Visible = false;
                    chkAutoSubRefProduct.Visible = false;
                    chkAutoSubRefNodes.Visible = false;
                }

                // Get user-agent string
                var userAgent = Manager.getGLSettingValue(Constants.GLSETTING_USER_AGENT, settings);
                // With no stored user agent the box shows versionLabel, which is then stored as
                // text on the next btnSave1_Click.
                txtUserAgent.Text = String.IsNullOrWhiteSpace(userAgent) ? versionLabel : userAgent;
                var val4 = Manager.getGLSettingValue(Constants.GLSETTING_MAX_PER_SUB, settings);
                // A missing or blank value shows an empty box.
                txtMaxPerSub.Text = String.IsNullOrWhiteSpace(val4) ? "" : val4;
                var val3 = Manager.getGLSettingValue(Constants.GLSETTING_USERAGENT_AS_IDENTIFIER, settings);
                // Checked for "1" exactly or "true" in any letter case.
                userAgentIdentifier.Checked = "1".Equals(val3) || "true".Equals(val3, StringComparison.CurrentCultureIgnoreCase);
                var val5 = Manager.getGLSettingValue(Constants.GLSETTING_HANDLE_PUBLISHED, settings);
                // A setting that has never been saved (null) counts as checked. Only a stored
                // value other than "1" or "true" clears the box.
                chkHandlePublished.Checked = (val5 == null || "1".Equals(val5) || "true".Equals(val5, StringComparison.CurrentCultureIgnoreCase));
            }
            catch (Exception ex)
            {
                // Logged at ERROR. The controls bound before the failure keep their new values.
                Manager.log((int)LogLevel.ERROR, "BindValues()", ex);
            }
        }

        /// <summary>
        /// Fills every language list. The default and auto-submission sources come from the
        /// configured source languages. The mapping source list lists languages not yet mapped. The
        /// mapping target list lists the known languages used by any project direction, plus extra
        /// entries for locales it does not know. The auto-submission targets come from the target
        /// mapping. It restores stored selections and refreshes the mapping JSON. It is called on
        /// first load, after a connection test and after each mapping change.
        /// </summary>
        private void BindLangs()
        {
            try
            {
                // Source languages configured in the mapping. With null, the two source lists keep
                // their earlier items.
                var sourceSiteLangs = Manager.getSourceLanguages();
                if (sourceSiteLangs != null)
                {
                    // Each LangPair is bound with its Name as the visible text and its Locale as
                    // the value.
                    var osl = new List<LangPair>();
                    foreach (var l in sourceSiteLangs)
                    {
                        osl.Add(new LangPair(l.EPiLanguage, l.EPiLanguageLocale) );
                    }
                    lstDefSource.DataSource = osl;
                    lstDefSource.DataTextField = "Name";
                    lstDefSource.DataValueField = "Locale";
                    lstDefSource.DataBind();
                    lstAutoSubSource.DataSource = osl;
                    lstAutoSubSource.DataTextField = "Name";
                    lstAutoSubSource.DataValueField = "Locale";
                    lstAutoSubSource.DataBind();
                }
                // The stored default source is selected only if the list contains it; otherwise
                // the first item stays selected.
                var theSource = Manager.getConfiguration().defaultSource;
                if (theSource != null && lstDefSource.Items.Count > 0)
                {
                    foreach (ListItem pr in lstDefSource.Items)
                    {
                        if (pr.Value.Equals(theSource))
                        {
                            lstDefSource.SelectedValue = theSource;
                            break;
                        }
                    }
                }
                // This overload reads the setting without the preloaded list.
                var autoSource = Manager.getGLSettingValue(Constants.GLSETTING_AUTOSUB_SOURCE);
                if (autoSource != null && lstAutoSubSource.Items.Count > 0)
                {
                    foreach (ListItem pr in lstAutoSubSource.Items)
                    {
                        if (pr.Value.Equals(autoSource))
                        {
                            lstAutoSubSource.SelectedValue = autoSource;
                            break;
                        }
                    }
                }

                // Languages pass through Manager.removeConfiguredLanguages before binding, so the
                // mapping source list leaves out what that method removes.
                lstSource.DataSource = Manager.removeConfiguredLanguages(EPLangUtil.GetLanaguagesWithLocale());
                lstSource.DataTextField = "Name";
                lstSource.DataValueField = "Locale";
                lstSource.DataBind();

                // targets are languages that are allowed in PD projects (language directions)
                LangPair[] configuredTargets = Manager.getLanguagesList();
                // This local projects hides the static field. It comes from
                // ITalbeRioProjectRepository, not from the cache BindValues fills.
                var projects = ServiceLocator.Current.GetInstance<TalbeRio.Translation.Repositories.ITalbeRioProjectRepository>().GetProjects();
                if (projects != null && projects.Count() > 0)
                {
                    // Both source and target locales of every direction are collected, so a locale
                    // used only as a source still counts as an allowed target.
                    HashSet<string> allowedLocales = new HashSet<string>();
                    foreach (var pr in projects)
                    {
                        foreach (var ld in pr.LanguageDirections)
                        {
                            allowedLocales.Add(ld.SourceLanguage);
                            allowedLocales.Add(ld.TargetLanguage);
                        }
                    }
                    // Keeps only languages whose locale appears in some project direction. With no
                    // projects the filter is skipped and all languages stay.
                    configuredTargets = configuredTargets.Where(l => allowedLocales.Contains(l.Locale)).ToArray();
                    // validate
                    try
                    {
                        // Adds entries only when more locales are allowed than were matched.
                        // Example: directions use en-US, de-DE and xx-YY, and the language list
                        // knows only the first two, so 3 > 2 and xx-YY is appended.
                        if (allowedLocales.Count() > configuredTargets.Length)
                        {
                            Manager.log((int)LogLevel.DEBUG, "LanguageDirections contains " + allowedLocales.Count() + " locales but only " + configuredTargets.Length+ " configured", "BindLangs()");
                            var allLocales = configuredTargets.ToList();
                            var pdLangs = Manager.getLanguagesList();
                            foreach (var locale in allowedLocales)
                            {
                                // Linear search of the full language list per locale. Only locales
                                // that list lacks are appended, as a three-argument LangPair built
                                // from an empty string and the locale twice.
                                var found = pdLangs.Where(l => l.Locale.Equals(locale)).FirstOrDefault();
                                if (found == null)
                                {
                                    allLocales.Add(new LangPair("", locale, locale));
                                }
                            }
                            configuredTargets = allLocales.ToArray();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here keeps the filtered list from above and logs the allowed
                        // locales at WARN.
                        Manager.log((int)LogLevel.WARN, "Exception adding missing LanguageDirection locale from list:"+String.Join(",",allowedLocales.ToArray()), "BindLangs", ex);
                    }
                }
                // Bound whether or not the repository returned projects.
                lstTargets.DataSource = configuredTargets;
                lstTargets.DataTextField = "Name";
                lstTargets.DataValueField = "Locale";
                lstTargets.DataBind();

                // Auto-submission targets are the configured target languages. With no mapping the
                // list is bound empty.
                List<LangMap> langMap = Manager.getTargetLanguages();
                var osl2 = new List<LangPair>();
                if (langMap != null && langMap.Count > 0)
                {
                    foreach (var l in langMap)
                    {
                        osl2.Add(new LangPair(l.EPiLanguage, l.EPiLanguageLocale));
                    }
                }
                lstAutoSubTarget.DataSource = osl2;
                lstAutoSubTarget.DataTextField = "Name";
                lstAutoSubTarget.DataValueField = "Locale";
                lstAutoSubTarget.DataBind();
                // serialize map for source -> target languages (used by disableAutoSub())
                txtAutoLangMap.Value = JsonConvert.SerializeObject(Manager.getLanguageMapping());

                // The stored targets are a comma-separated list of locales, written by
                // btnSave14_Click. Each list item whose value matches exactly is selected, and
                // earlier selections are not cleared.
                var autoTarget = Manager.getGLSettingValue(Constants.GLSETTING_AUTOSUB_TARGET);
                if (!String.IsNullOrWhiteSpace(autoTarget))
                {
                    var targets = autoTarget.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < lstAutoSubTarget.Items.Count; i++)
                    {
                        if (targets.Contains(lstAutoSubTarget.Items[i].Value))
                        {
                            lstAutoSubTarget.Items[i].Selected = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged at ERROR. Lists bound before the failure keep their new contents.
                Manager.log((int)LogLevel.ERROR, "BindLangs()", ex);
            }
        }

        /// <summary>
        /// Binds the language mapping to GridView2. The delete button shows only when the grid has
        /// at least one row.
        /// </summary>
        private void BindGrid()
        {
            try
            {
                // Bind language mapping to grid
                GridView2.DataSource = Core.Manager.getLanguageMapping();
                GridView2.DataBind();

                // An empty mapping yields no data keys, so there is nothing to delete and the
                // button is hidden.
                if (GridView2.DataKeys.Count < 1)
                {
                    btnDelete2.Visible = false;
                }
                else
                {
                    btnDelete2.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "BindGrid()", ex);
            }
        }

        #region Events

        /// <summary>
        /// Collects the page properties again through Manager.collectPageProperties. It then calls
        /// pageTypeChanged directly to rebuild props and the grid for the content type still
        /// selected.
        /// </summary>
        protected void btnSync_Click(object sender, EventArgs e)
        {
            Manager.collectPageProperties();
            // after sync, repopulate the grid
            pageTypeChanged(null, null);
        }

        // translatable checkbox for each page property
        protected void chkTranslate_changed(object sender, EventArgs e)
        {
            try
            {
                // Keeps the postback on tab 4.
                curpage.Text = "4";
                // put changes in property level translatable
                CheckBox chk = sender as CheckBox;
                // The checkbox sits inside a grid row; the row's data key is parsed as the integer
                // property ID.
                GridViewRow row = chk.NamingContainer as GridViewRow;
                int id = int.Parse(pagePropsGrid.DataKeys[row.RowIndex].Value.ToString());
                // loop through list to get pageProperty object and update it
                foreach (PageProperty pp in props)
                {
                    // Needs the static props list from an earlier pageTypeChanged call. If props
                    // is null the loop throws, the catch logs it at DEBUG, and the change is not
                    // saved.
                    if (pp.propertyId == id)
                    {
                        // The first row with this ID is updated and saved through
                        // Manager.addOrUpdatePageProperty, and the loop stops.
                        pp.translatable = chk.Checked;
                        Manager.addOrUpdatePageProperty(pp);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "chkTranslate()", ex);
            }
        }

        // Displays currently configured translatable properties for selected page type
        protected void pageTypeChanged(Object sender2, EventArgs e2)
        {
            // Rebuilds props for the content type picked in pageTypeList and binds it to
            // pagePropsGrid. Plain string properties keep their definition IDs. Generated rows get
            // IDs from fixed bases: 200000 for link collections, 100000 for item properties of
            // list containers, 110000 for nested properties. Each gets a counter times 1000 plus
            // the definition ID. Stored rows override the default translatable flag. Errors are
            // logged at DEBUG.
            try
            {
                // Keeps the postback on tab 4.
                curpage.Text = "4";
                var contentTypeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();
                // A new list replaces the shared static one, so a change event posted after this
                // call updates rows of this type.
                props = new List<PageProperty>();
                // The empty first item matches no content type ID, which leaves props empty and
                // the grid bound with no rows.
                String pageTypeId = pageTypeList.SelectedValue;
                // Stored property rows, loaded once and searched below for each generated row.
                var dbProps = Core.Manager.getConfiguredPageProperties();
                foreach (ContentType ct in contentTypeRepository.List())
                {
                    // ModelType can be null. The null-conditional then leaves modelProperties
                    // null, and every prevent flag for this type stays false.
                    PropertyInfo[] modelProperties = ct.ModelType?.GetProperties();
                    // Only the selected type is processed; the break at the end of this block
                    // stops the scan.
                    if (ct.ID.ToString().Equals(pageTypeId))
                    {
                        // Shared by every link collection of the type and raised once per Title or
                        // Text row. The generated IDs therefore depend on the order of the
                        // property definitions.
                        var blockCounter = 0;
                        // Add page properties to datasource
                        foreach (PropertyDefinition pd in ct.PropertyDefinitions)
                        {
                            // The prevent flag is true when the model class has a property of the
                            // same name carrying PreventTranslationAttribute.
                            PropertyInfo mp = modelProperties?.FirstOrDefault(p => p.Name == pd.Name);
                            bool isPreventProperty = mp != null && mp.GetCustomAttributes().Any(a => a is PreventTranslationAttribute);
                            // Matches any property type name containing "String" or "string". A
                            // type name such as XhtmlString takes this branch too.
                            if (pd.Type.Name.IndexOf("String") >= 0 || pd.Type.Name.IndexOf("string") >= 0)
                            {
                                // By default a row is translatable exactly when the definition is
                                // language-specific.
                                PageProperty pp = new PageProperty();
                                pp.localized = pd.LanguageSpecific;
                                pp.contentTypeId = ct.ID;
                                pp.propertyId = pd.ID;
                                pp.name = pd.Name;
                                pp.type = pd.Type.Name;
                                pp.translatable = pd.LanguageSpecific;
                                pp.prevent = isPreventProperty;
                                pp.displayName = pd.TranslateDisplayName();
                                // Stored rows are matched on property ID and content type ID. The
                                // stored flag is combined with LanguageSpecific, so a definition
                                // that is not language-specific can never become translatable.
                                foreach (PageProperty prop in dbProps)
                                {
                                    if (prop.propertyId == pp.propertyId && prop.contentTypeId == pp.contentTypeId)
                                    {
                                        pp.translatable = prop.translatable && pd.LanguageSpecific;
                                        pp.stringLength = prop.stringLength;
                                        break;
                                    }
                                }
                                props.Add(pp);
                            }
                            else if (pd.Type.DefinitionType.Equals(typeof(PropertyLinkCollection))) //links
                            {
                                // A link collection yields two rows, Title and Text. Example:
                                // definition ID 37 as the first link collection gives 200037 for
                                // Title and 201037 for Text, and the next link collection starts
                                // at 202000 plus its own ID.
                                PageProperty pp = new PageProperty();
                                pp.localized = pd.LanguageSpecific;
                                pp.contentTypeId = ct.ID;
                                pp.propertyId = 200000 + 1000 * blockCounter + pd.ID;
                                blockCounter++;
                                pp.name = pd.Name + "@" + "Title";
                                pp.type = pd.Type.Name;
                                pp.translatable = pd.LanguageSpecific;
                                pp.prevent = isPreventProperty;
                                pp.displayName = pd.TranslateDisplayName() + "->Title";
                                foreach (PageProperty prop in dbProps)
                                {
                                    if (prop.propertyId == pp.propertyId && prop.contentTypeId == pp.contentTypeId)
                                    {
                                        pp.translatable = prop.translatable && pd.LanguageSpecific;
                                        pp.stringLength = prop.stringLength;
                                        break;
                                    }
                                }
                                props.Add(pp);
                                // Text row: same construction, one counter step after Title.
                                pp = new PageProperty();
                                pp.localized = pd.LanguageSpecific;
                                pp.contentTypeId = ct.ID;
                                pp.propertyId = 200000 + 1000 * blockCounter + pd.ID;
                                blockCounter++;
                                pp.name = pd.Name + "@" + "Text";
                                pp.type = pd.Type.Name;
                                pp.translatable = pd.LanguageSpecific;
                                pp.prevent = isPreventProperty;
                                pp.displayName = pd.TranslateDisplayName() + "->Text";
                                foreach (PageProperty prop in dbProps)
                                {
                                    if (prop.propertyId == pp.propertyId && prop.contentTypeId == pp.contentTypeId)
                                    {
                                        pp.translatable = prop.translatable && pd.LanguageSpecific;
                                        pp.stringLength = prop.stringLength;
                                        break;
                                    }
                                }
                                props.Add(pp);
                            }
                            else // containers
                            {
                                // Remaining types are treated as containers. Failures are caught
                                // here, and the loop continues with the next definition.
                                try
                                {
                                    var commerceBase = pd.Type.DefinitionType.BaseType;
                                    // Walks up the chain of generic base types, keeping the last
                                    // generic type before a non-generic base, or the top one if
                                    // the chain ends.
                                    if (commerceBase.IsGenericType)
                                    {
                                        for (var gType = commerceBase; gType.IsGenericType; gType = gType.BaseType)
                                        {
                                            commerceBase = gType;
                                            if (gType.BaseType == null)
                                            {
                                                break;
                                            }
                                        }

                                        // The first type argument of the generic type found is
                                        // taken as the item class whose properties become rows.
                                        if (commerceBase.IsGenericType || commerceBase.GetGenericTypeDefinition() == typeof(EPiServer.Core.PropertyList<>))
                                        {
                                            Type customType = commerceBase.GetGenericArguments()[0]; // load CommerceItem class
                                            // Lists of content references have no text to
                                            // translate and are skipped.
                                            if (customType != typeof(EPiServer.Core.ContentReference))
                                            {
                                                // Item property rows get ID 100000 + 1000 × counter
                                                // + definition ID. The third such row of definition
                                                // 12 gets 102012.
                                                var blockCounter2 = 0;
                                                var pis = customType.GetRuntimeProperties(); // load CommerceItem properties
                                                foreach (var pi in pis)
                                                {
                                                    // CultureSpecificAttribute on the item property
                                                    // makes the row localized and translatable by
                                                    // default. PreventTranslationAttribute sets the
                                                    // prevent flag.
                                                    var isCommerceCultureSpecific = (EPiServer.DataAnnotations.CultureSpecificAttribute)Attribute.GetCustomAttribute(pi, typeof(EPiServer.DataAnnotations.CultureSpecificAttribute));
                                                    var isPreventAttr = (PreventTranslationAttribute)Attribute.GetCustomAttribute(pi, typeof(PreventTranslationAttribute));
                                                    // Same substring test on the CLR type name as for
                                                    // definitions, so String properties match.
                                                    if (pi.PropertyType.Name.IndexOf("String") >= 0 || pi.PropertyType.Name.IndexOf("string") >= 0)
                                                    {
                                                        PageProperty ppChild = new PageProperty();
                                                        ppChild.localized = isCommerceCultureSpecific != null;
                                                        ppChild.contentTypeId = ct.ID;
                                                        ppChild.propertyId = 100000 + 1000 * blockCounter2 + pd.ID;
                                                        blockCounter2++;
                                                        ppChild.name = pd.Name + "@" + pi.Name;
                                                        ppChild.type = pi.PropertyType.Name;
                                                        ppChild.translatable = isCommerceCultureSpecific != null;
                                                        ppChild.prevent = isPreventAttr != null;
                                                        ppChild.displayName = pd.TranslateDisplayName() + "->" + pi.Name;
                                                        // StringLengthAttribute takes precedence over
                                                        // MaxLengthAttribute when both are present. A stored
                                                        // row's stringLength then overrides either.
                                                        if (Attribute.IsDefined(pi, typeof(System.ComponentModel.DataAnnotations.StringLengthAttribute)))
                                                        {
                                                            var propAttribute =
                                                                Attribute.GetCustomAttribute(pi, typeof(System.ComponentModel.DataAnnotations.StringLengthAttribute)) as System.ComponentModel.DataAnnotations.StringLengthAttribute;
                                                            if (propAttribute != null)
                                                            {
                                                                ppChild.stringLength = propAttribute.MaximumLength.ToString();
                                                            }
                                                        }
                                                        else if (Attribute.IsDefined(pi, typeof(System.ComponentModel.DataAnnotations.MaxLengthAttribute)))
                                                        {
                                                            var propAttribute =
                                                                Attribute.GetCustomAttribute(pi, typeof(System.ComponentModel.DataAnnotations.MaxLengthAttribute)) as System.ComponentModel.DataAnnotations.MaxLengthAttribute;
                                                            if (propAttribute != null)
                                                            {
                                                                ppChild.stringLength = propAttribute.Length.ToString();
                                                            }
                                                        }
                                                        // Matched on the composed name and the content type,
                                                        // not on the generated ID, so stored flags follow
                                                        // the property even if the counter changes. The
                                                        // stored flag is used as is, without combining it
                                                        // with LanguageSpecific.
                                                        foreach (PageProperty prop in dbProps)
                                                        {
                                                            if (prop.name == ppChild.name && prop.contentTypeId == ppChild.contentTypeId)
                                                            {
                                                                ppChild.translatable = prop.translatable;
                                                                ppChild.stringLength = prop.stringLength;
                                                                break;
                                                            }
                                                        }
                                                        props.Add(ppChild);
                                                    }
                                                    else if (pi.PropertyType.Equals(typeof(IList<string>)))
                                                    {
                                                        // Only properties typed exactly IList<string> take
                                                        // this branch. The row's type is recorded as
                                                        // "List<string>".
                                                        var isPreventAttrAsList = (PreventTranslationAttribute)Attribute.GetCustomAttribute(pi, typeof(PreventTranslationAttribute));
                                                        PageProperty ppChild = new PageProperty();
                                                        ppChild.localized = isCommerceCultureSpecific != null;
                                                        ppChild.contentTypeId = ct.ID;
                                                        ppChild.propertyId = 100000 + 1000 * blockCounter2 + pd.ID;
                                                        blockCounter2++;
                                                        ppChild.name = pd.Name + "@" + pi.Name;
                                                        ppChild.type = "List<string>";
                                                        ppChild.translatable = isCommerceCultureSpecific != null;
                                                        ppChild.prevent = isPreventAttrAsList != null;
                                                        ppChild.displayName = pd.TranslateDisplayName() + "->" + pi.Name;
                                                        foreach (PageProperty prop in dbProps)
                                                        {
                                                            if (prop.name == ppChild.name && prop.contentTypeId == ppChild.contentTypeId)
                                                            {
                                                                ppChild.translatable = prop.translatable;
                                                                ppChild.stringLength = prop.stringLength;
                                                                break;
                                                            }
                                                        }
                                                        props.Add(ppChild);
                                                    }
                                                    else if (pi.PropertyType.Equals(typeof(LinkItemCollection)))
                                                    {
                                                        // A LinkItemCollection item property gives a Title
                                                        // and a Text row. These are matched by generated ID
                                                        // and combined with the definition's
                                                        // LanguageSpecific, like top-level link collections.
                                                        PageProperty ppChild = new PageProperty();
                                                        ppChild.localized = isCommerceCultureSpecific != null;
                                                        ppChild.contentTypeId = ct.ID;
                                                        ppChild.propertyId = 100000 + 1000 * blockCounter2 + pd.ID;
                                                        blockCounter2++;
                                                        ppChild.name = pd.Name + "@" + pi.Name + "@" + "Title";
                                                        ppChild.type = "PropertyLinkCollection";
                                                        ppChild.translatable = isCommerceCultureSpecific != null;
                                                        ppChild.prevent = isPreventAttr != null;
                                                        ppChild.displayName = pd.TranslateDisplayName() + "->" + pi.Name + "->Title";
                                                        foreach (PageProperty prop in dbProps)
                                                        {
                                                            if (prop.propertyId == ppChild.propertyId && prop.contentTypeId == ppChild.contentTypeId)
                                                            {
                                                                ppChild.translatable = prop.translatable && pd.LanguageSpecific;
                                                                ppChild.stringLength = prop.stringLength;
                                                                break;
                                                            }
                                                        }
                                                        props.Add(ppChild);
                                                        ppChild = new PageProperty();
                                                        ppChild.localized = isCommerceCultureSpecific != null;
                                                        ppChild.contentTypeId = ct.ID;
                                                        ppChild.propertyId = 100000 + 1000 * blockCounter2 + pd.ID;
                                                        blockCounter2++;
                                                        ppChild.name = pd.Name + "@" + pi.Name + "@" + "Text";
                                                        ppChild.type = "PropertyLinkCollection";
                                                        ppChild.translatable = isCommerceCultureSpecific != null;
                                                        ppChild.prevent = isPreventAttr != null;
                                                        ppChild.displayName = pd.TranslateDisplayName() + "->" + pi.Name + "->Text";
                                                        foreach (PageProperty prop in dbProps)
                                                        {
                                                            if (prop.propertyId == ppChild.propertyId && prop.contentTypeId == ppChild.contentTypeId)
                                                            {
                                                                ppChild.translatable = prop.translatable && pd.LanguageSpecific;
                                                                ppChild.stringLength = prop.stringLength;
                                                                break;
                                                            }
                                                        }
                                                        props.Add(ppChild);
                                                    }
                                                    else // after text, list - we know its complex type
                                                    {
                                                        // this is a commerce complex type!
                                                        try
                                                        {
                                                            // Any other item property type is searched one level
                                                            // deeper. The same generic walk picks the nested
                                                            // item class.
                                                            var complx = pi.PropertyType;
                                                            if (complx.IsGenericType)
                                                            {
                                                                for (var gType = complx; gType.IsGenericType; gType = gType.BaseType)
                                                                {
                                                                    complx = gType;
                                                                    if (gType.BaseType == null)
                                                                    {
                                                                        break;
                                                                    }
                                                                }

                                                                if (complx.IsGenericType || complx.GetGenericTypeDefinition() == typeof(EPiServer.Core.PropertyList<>))
                                                                {
                                                                    Type customType2 = complx.GetGenericArguments()[0]; // load CommerceItem class
                                                                    if (customType2 != typeof(EPiServer.Core.ContentReference))
                                                                    {
                                                                        // Nested rows get ID 110000 + 1000 × counter +
                                                                        // definition ID. The counter restarts for each item
                                                                        // property that reaches this point.
                                                                        var blockCounter3 = 0;
                                                                        var pis2 = customType2.GetRuntimeProperties(); // load CommerceItem properties
                                                                        foreach (var pi2 in pis2)
                                                                        {
                                                                            var isCommerceCultureSpecificInner = (EPiServer.DataAnnotations.CultureSpecificAttribute)Attribute.GetCustomAttribute(pi2, typeof(EPiServer.DataAnnotations.CultureSpecificAttribute));
                                                                            if (pi2.PropertyType.Name.IndexOf("String") >= 0 || pi2.PropertyType.Name.IndexOf("string") >= 0)
                                                                            {
                                                                                var isPreventAttrInner = (PreventTranslationAttribute)Attribute.GetCustomAttribute(pi2, typeof(PreventTranslationAttribute));

                                                                                PageProperty ppChild = new PageProperty();
                                                                                // For nested strings, localized follows the outer
                                                                                // item property's CultureSpecific attribute, while
                                                                                // the default translatable flag follows the inner
                                                                                // property's.
                                                                                ppChild.localized = isCommerceCultureSpecific != null;
                                                                                ppChild.contentTypeId = ct.ID;
                                                                                ppChild.propertyId = 110000 + 1000 * blockCounter3 + pd.ID; // marker for block properties
                                                                                blockCounter3++;
                                                                                // Three-part name: definition "Items", item property
                                                                                // "Details" and nested property "Caption" give
                                                                                // "Items@Details@Caption". Stored rows are matched
                                                                                // on this name.
                                                                                ppChild.name = pd.Name + "@" + pi.Name + "@" + pi2.Name; // name will be: block->property
                                                                                ppChild.type = pi2.PropertyType.Name;
                                                                                ppChild.translatable = isCommerceCultureSpecificInner != null;
                                                                                ppChild.prevent = isPreventAttrInner != null;
                                                                                ppChild.displayName = pd.TranslateDisplayName() + "->" + pi.Name + "->" + pi2.Name;
                                                                                if (Attribute.IsDefined(pi2, typeof(System.ComponentModel.DataAnnotations.StringLengthAttribute)))
                                                                                {
                                                                                    var propAttribute =
                                                                                        Attribute.GetCustomAttribute(pi2, typeof(System.ComponentModel.DataAnnotations.StringLengthAttribute)) as System.ComponentModel.DataAnnotations.StringLengthAttribute;
                                                                                    if (propAttribute != null)
                                                                                    {
                                                                                        ppChild.stringLength = propAttribute.MaximumLength.ToString();
                                                                                    }
                                                                                }
                                                                                else if (Attribute.IsDefined(pi2, typeof(System.ComponentModel.DataAnnotations.MaxLengthAttribute)))
                                                                                {
                                                                                    var propAttribute =
                                                                                        Attribute.GetCustomAttribute(pi2, typeof(System.ComponentModel.DataAnnotations.MaxLengthAttribute)) as System.ComponentModel.DataAnnotations.MaxLengthAttribute;
                                                                                    if (propAttribute != null)
                                                                                    {
                                                                                        ppChild.stringLength = propAttribute.Length.ToString();
                                                                                    }
                                                                                }
                                                                                foreach (PageProperty prop in dbProps)
                                                                                {
                                                                                    if (prop.name == ppChild.name && prop.contentTypeId == ppChild.contentTypeId)
                                                                                    {
                                                                                        ppChild.translatable = prop.translatable;
                                                                                        ppChild.stringLength = prop.stringLength;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                                props.Add(ppChild);
                                                                            }
                                                                            else if (pi2.PropertyType.Equals(typeof(IList<string>)))
                                                                            {
                                                                                var isPreventAttrInner = (PreventTranslationAttribute)Attribute.GetCustomAttribute(pi2, typeof(PreventTranslationAttribute));

                                                                                PageProperty ppChild = new PageProperty();
                                                                                ppChild.localized = isCommerceCultureSpecificInner != null;
                                                                                ppChild.contentTypeId = ct.ID;
                                                                                ppChild.propertyId = 110000 + 1000 * blockCounter3 + pd.ID; // marker for block properties
                                                                                blockCounter3++;
                                                                                ppChild.name = pd.Name + "@" + pi.Name + "@" + pi2.Name; // name will be: block->property
                                                                                ppChild.type = "List<string>";
                                                                                ppChild.translatable = isCommerceCultureSpecific != null;
                                                                                ppChild.prevent = isPreventAttrInner != null; // individual prop has prevent attribute
                                                                                ppChild.displayName = pd.TranslateDisplayName() + "->" + pi.Name + "->" + pi2.Name;
                                                                                foreach (PageProperty prop in dbProps)
                                                                                {
                                                                                    if (prop.name == ppChild.name && prop.contentTypeId == ppChild.contentTypeId)
                                                                                    {
                                                                                        ppChild.translatable = prop.translatable;
                                                                                        ppChild.stringLength = prop.stringLength;
                                                                                        break;
                                                                                    }
                                                                                }
                                                                                props.Add(ppChild);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // A nested failure is logged with the one-argument
                                                            // overload, and the loop moves on to the next item
                                                            // property.
                                                            Manager.log("ex:" + ex);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure for this container is logged, and the loop moves
                                    // on to the next definition.
                                    Manager.log("ex:" + ex);
                                }
                            }
                        }
                        // Types whose runtime class is named PageType get a synthetic "PageName"
                        // row, and those named BlockType a "glblockName" row. Both use ID 0 and
                        // are translatable unless a stored row for ID 0 says otherwise. Other
                        // content types get neither.
                        if (ct.GetType().Name.Equals("PageType"))
                        {
                            PageProperty pp = new PageProperty();
                            pp.localized = true;
                            pp.contentTypeId = ct.ID;
                            pp.propertyId = 0;
                            pp.name = "PageName";
                            pp.type = "String";
                            pp.translatable = true;
                            pp.displayName = "Page Name";
                            foreach (PageProperty prop in dbProps)
                            {
                                if (prop.propertyId == pp.propertyId && prop.contentTypeId == pp.contentTypeId)
                                {
                                    pp.translatable = prop.translatable;
                                    break;
                                }
                            }
                            props.Add(pp);
                        }
                        else if (ct.GetType().Name.Equals("BlockType"))
                        {
                            PageProperty pp = new PageProperty();
                            pp.localized = true;
                            pp.contentTypeId = ct.ID;
                            pp.propertyId = 0;
                            pp.name = "glblockName";
                            pp.type = "String";
                            pp.translatable = true;
                            pp.displayName = "Block Name";
                            foreach (PageProperty prop in dbProps)
                            {
                                if (prop.propertyId == pp.propertyId && prop.contentTypeId == pp.contentTypeId)
                                {
                                    pp.translatable = prop.translatable;
                                    break;
                                }
                            }
                            props.Add(pp);

                        }
                        // Stops after the selected content type; no other type is examined.
                        break;
                    }
                }
                // The grid gets a new list holding the same PageProperty objects, so changes made
                // through props are to the objects the grid was bound from.
                pagePropsGrid.DataSource = new List<PageProperty>(props);
                pagePropsGrid.DataBind();
            }
            catch (Exception ex11)
            {
                // Logged at DEBUG only; the grid keeps its previous rows.
                Manager.log((int)LogLevel.DEBUG, "pageTypeChanged()", ex11);
            }
        }

        /// <summary>
        /// Clears only the tab 1 and tab 3 status labels when another tab is picked.
        /// </summary>
        protected void menuTabs_MenuItemClick(object sender, MenuEventArgs e)
        {
            lblStatus1.Text = "";
            lblStatus3.Text = "";
        }

        /// <summary>
        /// Common ending of the save handlers. It rebinds BindValues and BindSettings from storage,
        /// so fields that failed validation show the stored values again, and BindValues fetches
        /// projects again. It clears the status labels, stores id in curpage, and puts message on
        /// that tab's label. Tabs 3 and 5 use their status label. For the others, "ERROR:" or
        /// "INFO:" goes to the error label, everything else to the status label.
        /// </summary>
        protected void setSaved(int id, string message)
        {
            // Runs before the labels are set, so any message BindValues or BindSettings logs comes
            // before the new status is shown.
            BindValues();
            BindSettings();
            lblStatus1.Text = "";
            lblStatus3.Text = "";
            lblStatus5.Text = "";
            lblStatus6.Text = "";
            lblStatus7.Text = ""; // success
            lblStatus9.Text = "";
            lblStatus10.Text = "";
            lblStatus11.Text = "";
            lblStatus12.Text = "";
            lblStatus13.Text = "";
            lblStatus14.Text = "";
            lblErrorStatus1.Text = ""; // error label
            lblErorrStatus6.Text = "";
            lblErorrStatus7.Text = ""; // error label
            lblErorrStatus9.Text = "";
            lblErorrStatus10.Text = "";
            lblErrorStatus11.Text = "";
            lblErrorStatus12.Text = "";
            lblErrorStatus13.Text = "";
            lblErrorStatus14.Text = "";
            // Ids 2, 4 and 8 are not handled below, so for those only the tab number changes.
            curpage.Text = id + "";
            if (id == 3) lblStatus3.Text = message;
            else if (id == 5) lblStatus5.Text = message;
            else if (id == 6 || id == 7 || id == 1 || id == 9 || id == 10 || id == 11 || id == 12 || id == 13 || id == 14 || id == 15)
            {
                // Example: setSaved(7, "ERROR: SMTP Host is required") goes to lblErorrStatus7,
                // while setSaved(7, "Changes saved") goes to lblStatus7. Messages that carry red
                // text without the prefix go to the status label.
                if (message.StartsWith("ERROR:") || message.StartsWith("INFO:"))
                {
                    if (id == 6) lblErorrStatus6.Text = message;
                    else if (id == 7) lblErorrStatus7.Text = message;
                    else if (id == 1) lblErrorStatus1.Text = message;
                    else if (id == 9) lblErorrStatus9.Text = message;
                    else if (id == 10) lblErorrStatus10.Text = message;
                    else if (id == 11) lblErrorStatus11.Text = message;
                    else if (id == 12) lblErrorStatus12.Text = message;
                    else if (id == 13) lblErrorStatus13.Text = message;
                    else if (id == 14) lblErrorStatus14.Text = message;
                    else if (id == 15) lblErrorStatus15.Text = message;
                }
                else
                {
                    if (id == 6) lblStatus6.Text = message;
                    else if (id == 7) lblStatus7.Text = message;
                    else if (id == 1) lblStatus1.Text = message;
                    else if (id == 9) lblStatus9.Text = message;
                    else if (id == 10) lblStatus10.Text = message;
                    else if (id == 11) lblStatus11.Text = message;
                    else if (id == 12) lblStatus12.Text = message;
                    else if (id == 13) lblStatus13.Text = message;
                    else if (id == 14) lblStatus14.Text = message;
                    else if (id == 15) lblStatus15.Text = message;
                }
            }
        }

        /// <summary>
        /// Wraps text in a red font element. The labels render it as HTML, which is how failure
        /// text reaches the status labels without the ERROR prefix.
        /// </summary>
        private string wrapInRed(string message)
        {
            return "<font color=\"red\">" + message + "</font>";
        }

        /// <summary>
        /// An empty box or one still holding the placeholder returns the stored connection
        /// password, so saving without retyping keeps it. Anything else returns the typed text.
        /// </summary>
        private string getPassword()
        {
            if (String.IsNullOrEmpty(txtPassword.Text) || txtPassword.Text.Equals(PASSWORD_PLACEHOLDER))
            {
                return Manager.getConfiguration().password;
            }
            return txtPassword.Text;
        }

        /// <summary>
        /// Same rule for the basic-auth password, falling back to the stored setting.
        /// </summary>
        private string getAuthPassword()
        {
            if (String.IsNullOrEmpty(basicAuthPassword.Text) || basicAuthPassword.Text.Equals(PASSWORD_PLACEHOLDER))
            {
                return Manager.getGLSettingValue(Constants.GLSETTING_BASIC_AUTH_PASS);
            }
            return basicAuthPassword.Text;
        }

        /// <summary>
        /// Same rule for the GCC API key, falling back to the stored setting value.
        /// </summary>
        private string getPssPassword()
        {
            if (String.IsNullOrEmpty(txtPssApiKey.Text) || txtPssApiKey.Text.Equals(PASSWORD_PLACEHOLDER))
            {
                var config = Manager.getConfiguration();
                return Manager.getGLSettingValue(Constants.GLSETTING_PSS_API);
            }
            return txtPssApiKey.Text;
        }

        /// <summary>
        /// Same rule for the SMTP password, falling back to the stored mailPassword.
        /// </summary>
        private string getSmtpPassword()
        {
            if (String.IsNullOrEmpty(txtSmtpPass.Text) || txtSmtpPass.Text.Equals(PASSWORD_PLACEHOLDER))
            {
                return Manager.getConfiguration().mailPassword;
            }
            return txtSmtpPass.Text;
        }

        /// <summary>
        /// Builds a one-off client from the URL and user name in the form, plus the password from
        /// getPassword, and fetches the projects. It caches them as a setting and rebinds the
        /// language lists. It then checks that some project offers the classifier in txtFileFormat,
        /// compared exactly. It returns a success text or a red failure text; the caller prefixes
        /// "Changes saved.".
        /// </summary>
        private string testConnection()
        {
            try
            {
                // Manager.getUserAgent is read after btnSave1_Click has stored the user-agent
                // setting, so the test uses the value just saved.
                ProjectDirectorConfig config = new ProjectDirectorConfig { url = txtURL.Text, username = txtUsername.Text, password = getPassword(), userAgent = Manager.getUserAgent() };
                var pdClient = new GLExchange(config);
                var projs = pdClient.getProjects().ToList();
                // The fetched projects replace the cached projects setting before the language
                // lists are rebound.
                CacheTalbeRioProjects(projs, pdClient);
                BindLangs();

                // check classifier, check if actually finds a match. if so, great! its supported.
                try
                {
                    bool supported = false;
                    // An empty classifier leaves supported false and returns "Classifier not
                    // supported".
                    if (txtFileFormat.Text.Length > 0)
                    {
                        foreach (Project fp in projs)
                        {
                            foreach (string ffp in fp.fileFormats)
                            {
                                if (ffp.Equals(txtFileFormat.Text))
                                {
                                    supported = true;
                                    break;
                                }
                            }
                            if (supported)
                            {
                                break;
                            }
                        }
                    }
                    // A project whose fileFormats is null makes the loop throw, which gives
                    // "Classifier incorrect" instead.
                    if (!supported)
                    {
                        return wrapInRed("Classifier not supported");
                    }
                }
                catch (Exception ex)
                {
                    Manager.log((int)LogLevel.DEBUG, "validateClassifier()", ex);
                    return wrapInRed("Classifier incorrect");
                }
                return "TalbeRio Configuration is correct";
            }
            catch (Exception ex)
            {
                // Failures are classified by exception type name and message text. A type named
                // EndpointNotFoundException means a wrong URL. A message containing "login" in any
                // case means wrong credentials. Anything else is logged at FATAL.
                if (ex.GetType().Name.Equals("EndpointNotFoundException"))
                {
                    Manager.log((int)LogLevel.ERROR, "Endpoint '" + txtURL.Text + "' not found", "testConnection()");
                    return wrapInRed("Url incorrect");
                }
                if (ex.Message.ToLower().IndexOf("login") >= 0)
                {
                    Manager.log((int)LogLevel.ERROR, "Incorrect login '" + txtUsername.Text + "'", "testConnection()");
                    return wrapInRed("Incorrect login information");
                }
                Manager.log((int)LogLevel.FATAL, "Error testing connection", "testConnection()", ex);
                return wrapInRed("No PD connection");
            }
        }

        /// <summary>
        /// Wraps each fetched project in a GLProject, which carries its custom attributes. The list
        /// is serialized to JSON and stored under GLSETTING_PROJECTS, replacing the previous value.
        /// </summary>
        private void CacheTalbeRioProjects(List<Project> projects, GLExchange pdClient)
        {
            List<GLProject> glProjects = new List<GLProject>();
            foreach (Project fproject in projects)
            {
                // the project carries its custom attributes
                GLProject proj = new GLProject(fproject);
                glProjects.Add(proj);
            }
            string serializedProjects = JsonConvert.SerializeObject(glProjects);
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PROJECTS, serializedProjects);
        }

        protected void btnArchive_Click(Object sender, EventArgs e)
        {
            // Manager.Archive receives the hidden date text, and its result is shown on tab 3. An
            // exception is only logged, so the page shows no message.
            try
            {
                // cancel the translation on the hidden date in the future,
                // and archive the ones at the hidden date in the past.
                string result = Manager.Archive(txtArchiveDateHidden.Text);
                setSaved(3, result);
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "btnArchive()", ex);
            }
        }

        /// <summary>
        /// Renders earlier days in gray and unselectable. Today stays selectable because only dates
        /// before today's date are disabled.
        /// </summary>
        protected void calDueDateDayRender(Object sender, DayRenderEventArgs e)
        {
            if (e.Day.Date < DateTime.Now.Date)
            {
                // disable click (selection)
                e.Day.IsSelectable = false;
                // give the cell an appropriate format
                e.Cell.ForeColor = System.Drawing.Color.Gray;
            }
        }

        /// <summary>
        /// Saves tab 1. Each required field is checked. Only the first missing field sets the
        /// message, but valid fields are still copied, and updateConfiguration runs even when the
        /// message is set. So a blank URL with a valid user name saves the user name, leaves the
        /// URL unchanged and skips the connection test.
        /// </summary>
        protected void btnSave1_Click(Object sender, EventArgs e)
        {
            var message = "";
            try
            {
                // The configuration object is only persisted by updateConfiguration below. The
                // basic-auth settings, however, are written as soon as they are checked.
                var configuration = Core.Manager.getConfiguration();

                // validate
                if (txtURL.Text.Trim().Length < 1)
                {
                    message = "ERROR: TalbeRio Url is required";
                }
                else
                {
                    configuration.pdurl = txtURL.Text;
                }
                if (txtUsername.Text.Trim().Length < 1)
                {
                    if (String.IsNullOrWhiteSpace(message)) message = "ERROR: User Id is required";
                }
                else
                {
                    configuration.username = txtUsername.Text;
                }
                // A password box posted back unchanged still holds the placeholder, which passes
                // this check; getPassword then keeps the stored password.
                if (txtPassword.Text.Trim().Length < 1)
                {
                    if (String.IsNullOrWhiteSpace(message)) message = "ERROR: Password is required";
                }
                else
                {
                    configuration.password = getPassword();
                }
                if (txtFileFormat.Text.Trim().Length < 1)
                {
                    if (String.IsNullOrWhiteSpace(message)) message = "ERROR: Classifier is required";
                }
                else
                {
                    configuration.fileFormat = txtFileFormat.Text;
                }
                if (txtMaxTargets.Text.Trim().Length < 1)
                {
                    if (String.IsNullOrWhiteSpace(message)) message = "ERROR: MaxTargets value is required";
                }
                else
                {
                    try
                    {
                        // Parsed only to validate; the text is stored. Negative numbers pass. A
                        // non-integer returns at once with nothing from the configuration object
                        // saved, though basic-auth settings already written stay written.
                        int.Parse(txtMaxTargets.Text.Trim());
                    }
                    catch (Exception)
                    {
                        setSaved(1, "ERROR: Configuration not saved. Batch size value " + txtMaxTargets.Text.Trim() + " is incorrect");
                        return;
                    }
                    // Stored as the original text, not the parsed number.
                    configuration.maxTargets = txtMaxTargets.Text;
                }
                if (basicAuthUser.Text.Trim().Length < 1)
                {
                    if (String.IsNullOrWhiteSpace(message)) message = "ERROR: Basic Auth Username is required";
                }
                else
                {
                    // Written immediately, independent of the configuration object updated below.
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_BASIC_AUTH_USER, basicAuthUser.Text);
                }
                if (basicAuthPassword.Text.Trim().Length < 1)
                {
                    if (String.IsNullOrWhiteSpace(message)) message = "ERROR: Basic Auth Password is required";
                }
                else
                {
                    // getAuthPassword keeps the stored password when the box still holds the
                    // placeholder.
                    Manager.addOrUpdateGLSettings(Constants.GLSETTING_BASIC_AUTH_PASS, getAuthPassword());
                }

                // The prefix may be empty; it is saved without a check.
                configuration.submissionPrefix = txtPrefix.Text;
                Core.Manager.updateConfiguration(configuration);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_MAX_PER_SUB, txtMaxPerSub.Text);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_USER_AGENT, txtUserAgent.Text);
                // Stored through the boolean overload, where the other handlers often write "1" or
                // "0" themselves.
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_USERAGENT_AS_IDENTIFIER, userAgentIdentifier.Checked);

            }
            catch (Exception ex)
            {
                // Any exception is logged at DEBUG and shown as a generic error, and the
                // connection test is skipped.
                Manager.log((int)LogLevel.DEBUG, "btnSave1()", ex);
                setSaved(1, "ERROR: Configuration not saved");
                return;
            }
            if (String.IsNullOrWhiteSpace(message))
            {
                // The connection test runs only when every check passed.
                message = "Changes saved. " + testConnection();
            }
            setSaved(1, message);
        }

        /// <summary>
        /// Saves tab 3 (general settings). The two checkboxes are stored as "1"/"0" text in the
        /// configuration object. The log level is converted to Manager's stored form and also
        /// applied at once through setLogLevel. Retrieve type, submit type, ticket-not-found
        /// handling and published handling go to the settings.
        /// </summary>
        protected void btnSave3_Click(Object sender, EventArgs e)
        {
            try
            {
                string mysetting = "0";
                if (chkKeepOnUninstall.Checked)
                {
                    mysetting = "1";
                }
                var config2 = Core.Manager.getConfiguration();

                string cancel = "1";
                if (!chkAllowCancel.Checked)
                {
                    cancel = "0";
                }
                config2.allowCancel = cancel;
                config2.scheduleruser = txtSchedulerUser.Text;
                config2.grantedRoles2 = txtGrantedRoles.Text;
                // The selected name is stored converted, and BindValues converts it back when it
                // fills the list.
                config2.logLevel = Manager.convertLogLevel(lstLogLevel.SelectedValue);
                config2.keepOnUninstall = mysetting;
                Core.Manager.updateConfiguration(config2);
                Core.Manager.setLogLevel(config2.logLevel);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_RETRIEVE_TYPE, lstRetrieveType.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_SUBMIT_TYPE, lstSubmitType.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_TICKET_NOT_FOUND, lstTicketNotFound.SelectedValue);
                // Stored as "1"/"0". BindValues treats a missing value as checked.
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_HANDLE_PUBLISHED, chkHandlePublished.Checked ? "1": "0");
                setSaved(3, "Changes saved");
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave3()", ex);
                setSaved(3, "ERROR: Configuration not saved");
            }
        }

        /// <summary>
        /// Saves tab 5. The selected Commerce file format and project ticket go into the
        /// configuration object. An exception is only logged and no status message is shown.
        /// </summary>
        protected void btnSave5_Click(Object sender, EventArgs e)
        {
            try
            {
                var configuration = Core.Manager.getConfiguration();
                // If the lists are empty, SelectedValue is an empty string, and that is saved.
                configuration.commerceFileFormat = lstCommFileFormat.SelectedValue;
                configuration.commerceProject = lstCommProject.SelectedValue;
                Core.Manager.updateConfiguration(configuration);
                setSaved(5, "Changes saved");
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave5()", ex);
            }
        }

        /// <summary>
        /// Saves tab 7 (mail). Host, port and recipients are required, each missing one returning
        /// before anything is saved. A non-integer port also returns. The SMTP password keeps its
        /// stored value when the box holds the placeholder.
        /// </summary>
        protected void btnSave7_Click(object sender, EventArgs e)
        {
            try
            {
                var configuration = Core.Manager.getConfiguration();
                if (txtSmtpHost.Text.Trim().Length < 1)
                {
                    setSaved(7, "ERROR: SMTP Host is required");
                    return;
                }
                if (txtSmtpPort.Text.Trim().Length < 1)
                {
                    setSaved(7, "ERROR: SMTP Port is required");
                    return;
                }
                if (txtMailRecepients.Text.Trim().Length < 1)
                {
                    setSaved(7, "ERROR: Recipients are required");
                    return;
                }

                configuration.mailServer = txtSmtpHost.Text.Trim();
                try
                {
                    configuration.mailPort = int.Parse(txtSmtpPort.Text.Trim());
                }
                catch (Exception)
                {
                    setSaved(7, "ERROR: problem parsing Smtp port '" + txtSmtpPort.Text + "'");
                    return;
                }
                configuration.mailLogin = txtSmtpLogin.Text.Trim();
                configuration.mailPassword = getSmtpPassword();
                configuration.mailRecepients = txtMailRecepients.Text;
                configuration.mailSendErrors = chkSendError.Checked;
                configuration.mailSSL = chkEnableSSL.Checked;

                Core.Manager.updateConfiguration(configuration);
                // The success-mail flag is a separate setting, not part of the configuration
                // object.
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_SEND_SUCCESS_MAILS, chkSendSuccess.Checked);
                setSaved(7, "Changes saved");
            }
            catch (Exception ex)
            {
                // Logged at DEBUG only; no status message is shown.
                Manager.log((int)LogLevel.DEBUG, "btnSave7()", ex);
            }
        }

        /// <summary>
        /// Saves tab 9 (wizard defaults) in three steps, each with its own try. Settings come
        /// first, then the project and default source, then the non-translatable list. A failure
        /// stops the later steps, but earlier steps stay saved.
        /// </summary>
        protected void btnSave9_Click(object sender, EventArgs e)
        {
            // Validates the hidden due date. An empty value is allowed; see isDueDateCorrect for
            // the accepted forms.
            if (!isDueDateCorrect(txtDefDueDateHidden.Text, true))
            {
                Manager.log((int)LogLevel.DEBUG, "DueDate '" + txtDefDueDateHidden.Text + "' is incorrect", "Save9()");
                setSaved(9, "ERROR: Default Due Date is incorrect");
                return;
            }

            // A blank depth is accepted and stored as "0". A negative number or non-integer is
            // rejected before anything is written.
            var val = txtRefDepth.Text;
            if (!String.IsNullOrWhiteSpace(val))
            {
                try
                {
                    if (int.Parse(val) < 0)
                    {
                        throw new Exception();
                    }
                }
                catch (Exception)
                {
                    Manager.log((int)LogLevel.ERROR, "Depth '" + val + "' is incorrect", "Save9()");
                    setSaved(9, "ERROR: Reference depth must be positive integer");
                    return;
                }
            }

            try
            {
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_POSTTRANSLATIONACTION, ddlPostTranslationAction.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_NOT_CANCEL_IF_RESEND, chkNotCancelIfResend.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_INCL_CHILD, chkIncludeChild.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_JOB_LOCALE_AS_DEFAULT, jobLocaleAsDefault.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_INCL_PROD_VARS, chkProdVars.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_EXCL_EXP_CHILD, chkExcludeExpiredChild.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_EXCL_EXP_REFS, chkExcludeExpiredRefs.Checked);
                // Joined in the order Page, Block, Media, Product, Node, the tokens BindSettings
                // looks for. No box checked stores an empty string.
                var allIncludedRefs = new List<string>();
                if (chkIncludeRefPages.Checked)
                {
                    allIncludedRefs.Add("Page");
                }
                if (chkIncludeRefBlocks.Checked)
                {
                    allIncludedRefs.Add("Block");
                }
                if (chkIncludeRefMedia.Checked)
                {
                    allIncludedRefs.Add("Media");
                }
                if (chkIncludeRefProducts.Checked)
                {
                    allIncludedRefs.Add("Product");
                }
                if (chkIncludeRefNodes.Checked)
                {
                    allIncludedRefs.Add("Node");
                }
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_INCL_REF_TYPES, String.Join(",", allIncludedRefs));
                if (String.IsNullOrWhiteSpace(val))
                {
                    val = "0";
                }
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_DEPTH_OF_REF, val);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_DISABLE_WIZARD_TREE, chkDisableTree.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_DISABLE_WIZARD_TREE_COM, chkDisableTreeCom.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_HIDE_NT_CONTENTS, chkHideNTTargets.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_INCL_UNCHANGED, chkInclUnchanged.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_INCL_EXPIRED_SOURCE, chkInclExpiredSource.Checked);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_INCL_EXPIRED_TARGET, chkInclExpiredTarget.Checked);
                // Stores the hidden due-date text, which may be empty.
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_DUE_DATE, txtDefDueDateHidden.Text);
            }
            catch (Exception exg)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave9GLSettings()", exg);
                setSaved(9, "ERROR: Problem saving GLSettings");
                return;
            }

            // The project ticket and default source go to the configuration object, not the
            // settings.
            try
            {
                var configuration = Core.Manager.getConfiguration();
                configuration.cmsProject = lstCmsProject.SelectedValue;
                configuration.defaultSource = lstDefSource.SelectedValue;
                Core.Manager.updateConfiguration(configuration);
            }
            catch (Exception wiz)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave9OtherSettings()", wiz);
                setSaved(9, "ERROR: Problem saving wizard settings");
                return;
            }

            try
            {
                // Each ID is preceded by a comma: IDs 3 and 7 give ",3,7", and an empty list gives
                // "". Page_Load splits with RemoveEmptyEntries, so the leading comma does no harm.
                StringBuilder all = new StringBuilder();
                foreach (ListItem si in lstNTTarget.Items)
                {
                    all.Append("," + si.Value);
                }
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_NT_CONTENTS, all.ToString());
                setSaved(9, "Changes saved");
            }
            catch (Exception nt)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave9NT()", nt);
                setSaved(9, "ERROR: Problem saving non-translatables");
            }
        }

        /// <summary>
        /// Stores which scheduled tasks to run and starts the adaptor's scheduled job at once. The
        /// three boxes give one flag each in screen order: send and cancel without retrieve give
        /// "101". A fourth "0" is appended before saving, so the stored value is "1010".
        /// </summary>
        protected void btnSave10_Click(object sender, EventArgs e)
        {
            // make a string with binary values the same order as on UI.

            try
            {
                String val = "";
                if (chkSchedSend.Checked)
                {
                    val += "1";
                }
                else
                {
                    val += "0";
                }
                if (chkSchedRetrieve.Checked)
                {
                    val += "1";
                }
                else
                {
                    val += "0";
                }
                if (chkSchedCancel.Checked)
                {
                    val += "1";
                }
                else
                {
                    val += "0";
                }
                // All three unchecked is rejected, and nothing is written.
                if (val.Equals("000"))
                {
                    setSaved(10, "ERROR: Please select at least one task");
                }
                else
                {
                    val += "0";
                    // SCHEDULER_MANUAL and the flag string are written before the job is started.
                    Core.Manager.addOrUpdateGLSettings(Constants.SCHEDULER_MANUAL, "1");
                    Core.Manager.addOrUpdateGLSettings(Constants.SCHEDULER_JOBS, val);
                    // start job immediately
                    var jobrepr = ServiceLocator.Current.GetInstance<EPiServer.DataAbstraction.IScheduledJobRepository>();
                    String message = "Job started";
                    // The job is found by its assembly name, compared case-insensitively, and by
                    // the full type name of Service.ScheduledJob. The status message changes only
                    // when that job is already running.
                    foreach (EPiServer.DataAbstraction.ScheduledJob t in jobrepr.List())
                    {
                        if (t.AssemblyName.Equals("TalbeRio.Translation", StringComparison.CurrentCultureIgnoreCase) && t.TypeName == typeof(Service.ScheduledJob).FullName)
                        {
                            if (t.IsRunning)
                            {
                                message = "Job is already running";
                            }
                            else
                            {
                                var jobx = ServiceLocator.Current.GetInstance<EPiServer.Scheduler.IScheduledJobExecutor>();
                                // StartAsync is not awaited, so the message is shown without
                                // waiting for the job. Only the first matching job that is not
                                // running is started.
                                jobx.StartAsync(t);
                                Manager.log((int)LogLevel.DEBUG, "manual start. jobs:" + val, "ManualJobStart");
                                break;
                            }
                        }
                    }

                    setSaved(10, message);
                }
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave10Sched()", ex);
                setSaved(10, "ERROR: Problem starting Scheduler");
            }
        }

        /// <summary>
        /// Saves tab 11 (import and copy options). Save status, URL copy mode and exclusions go to
        /// the configuration object. The other lists and the two grouping checkboxes go to the
        /// settings as their selected values or "1"/"0".
        /// </summary>
        protected void btnSave11_Click(object sender, EventArgs e)
        {
            try
            {
                var configuration = Core.Manager.getConfiguration();
                configuration.propertyImportExcludes = txtExclude.Text;
                configuration.includeUnpublished = "1";  // only latest now
                configuration.saveStatus = lstSaveStatus.SelectedValue;
                // List values are always "0"–"3", so the parse succeeds.
                configuration.copyUrl = int.Parse(lstCopyUrl.SelectedValue);
                Core.Manager.updateConfiguration(configuration);

                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_NT_CREATE, lstNTCreate.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_NE_CONTENT, lstNEContent.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_COPY_FALLBACK, lstCopyFallback.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_COPY_PROPS_FROM, lstCopyProps.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_WHAT_TO_COPY, lstWhatToCopy.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_XHTML_IMPORT, lstXhtmlImport.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_EXPORT_ERRORS, lstExportErrors.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_REF_STATUS, lstRefStatus.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_SIMPLE_ADDRESS, lstSimpleAddress.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_GROUP_BLOCKS, chkGroupBlocks.Checked ? "1" : "0");
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_GROUP_PARENT_BLOCKS, chkGroupParentBlocks.Checked ? "1" : "0");
                setSaved(11, "Changes saved");
            }
            catch (Exception ex2)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave11()", ex2);
                setSaved(11, "ERROR: Configuration not saved");
            }
        }

        /// <summary>
        /// Saves the dashboard page size. A blank box is stored as empty, which Page_Load then
        /// shows as 50. Any integer, including zero or a negative one, is accepted.
        /// </summary>
        protected void btnSave12_Click(object sender, EventArgs e)
        {
            if (txtDashboardPaging.Text.Trim().Length != 0)
            {
                try
                {
                    int.Parse(txtDashboardPaging.Text.Trim());
                }
                catch (Exception w) {
                    Manager.log((int)LogLevel.WARN, "btnSave12_Click()", w);
                    setSaved(12, "ERROR: Value " + txtDashboardPaging.Text.Trim() + " is incorrect. Must be integer");
                    return;
                }
            }
            try
            {
                // Stored by a literal name, the same name Page_Load reads.
                Core.Manager.addOrUpdateGLSettings("TalbeRioJobPaging", txtDashboardPaging.Text.Trim());
                setSaved(12, "Changes saved");
            }
            catch (Exception ex2)
            {
                Manager.log((int)LogLevel.WARN, "btnSave12_Click()", ex2);
                setSaved(12, "ERROR: Problem saving Scheduler configuration");
            }
        }

        /// <summary>
        /// Saves tab 13 (GCC). URL, API key and connector are required when either the PSS option
        /// or GCC logging is on, and the origin only when logging is on. After saving, logging is
        /// reset and the connection is checked.
        /// </summary>
        protected void btnSave13_Click(object sender, EventArgs e)
        {
            try
            {
                //validate ...
                if (chkPssAllow.Checked || chkGccLogging.Checked)
                {
                    // A key box still holding the placeholder counts as filled, and getPssPassword
                    // then stores the existing key again.
                    if (string.IsNullOrWhiteSpace(txtPssUrl.Text))
                    {
                        setSaved(13, "ERROR: GCC Url is required"); return;
                    }
                    if (string.IsNullOrWhiteSpace(txtPssApiKey.Text))
                    {
                        setSaved(13, "ERROR: GCC Api Key is required"); return;
                    }
                    if (string.IsNullOrWhiteSpace(txtPssConnector.Text))
                    {
                        setSaved(13, "ERROR: GCC Connector Id is required"); return;
                    }
                }
                if (chkGccLogging.Checked)
                {
                    if (string.IsNullOrWhiteSpace(txtGccOrigin.Text))
                    {
                        setSaved(13, "ERROR: GCC Logger Origin is required");
                        return;
                    }
                }
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_ENABLED, chkPssAllow.Checked ? "1" : "0");
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_CLEANUP, chkPssCleanup.Checked ? "1" : "0");
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_GCC_LOGGING, chkGccLogging.Checked ? "1" : "0");
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_URL, txtPssUrl.Text);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_API, getPssPassword());
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_CONNECTOR_ID, txtPssConnector.Text);
                // Stored in Manager's converted form, which BindValues converts back for display.
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_LOG_LEVEL, Manager.convertLogLevel(lstGccLogLevel.SelectedValue));
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_ORIGIN, txtGccOrigin.Text);
                // Called after all settings are written so the logging reset picks up the new
                // values.
                Manager.resetLogging();
                // CheckPssConnection returning false leaves just "Changes saved. ". An exception
                // appends red text with its message. Neither starts with "ERROR:", so setSaved
                // shows both on the status label.
                string message = "Changes saved. ";
                try
                {
                    if (Manager.CheckPssConnection())
                    {
                        message += "Connection is correct";
                    }
                }
                catch (Exception ex)
                {
                    message += wrapInRed("Configuration incorrect. " + ex.Message);
                    Manager.log((int)LogLevel.ERROR, "GCC connection failed", ex);
                }
                setSaved(13, message);
            }
            catch (Exception ex2)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave13()", ex2);
                setSaved(13, "ERROR: Configuration not saved");
            }
        }

        /// <summary>
        /// Saves tab 14 (auto-submission). Due date, depth and target checks apply only when
        /// auto-submission is enabled. When it is disabled, even an invalid depth is stored as
        /// typed. Selected targets are stored as a comma list, for example "de-DE,fr-FR", which
        /// BindLangs splits to restore the selection.
        /// </summary>
        protected void btnSave14_Click(object sender, EventArgs e)
        {
            try
            {
                // allowEmpty is false here, so an enabled auto-submission needs a due date.
                if (!isDueDateCorrect(txtAutoSubDueHidden.Text, false) && chkAutoSubEnabled.Checked)
                {
                    Manager.log((int)LogLevel.DEBUG, "DueDate '" + txtAutoSubDueHidden.Text + "' is incorrect", "Save14()");
                    setSaved(14, "ERROR: Default Due Date is incorrect");
                    return;
                }

                var val = txtAutoSubRefDepth.Text;
                if (!String.IsNullOrWhiteSpace(val))
                {
                    try
                    {
                        if (int.Parse(val) < 0)
                        {
                            throw new Exception();
                        }
                    }
                    catch (Exception)
                    {
                        // When auto-submission is disabled, an invalid depth is ignored and stored
                        // as typed below.
                        if (chkAutoSubEnabled.Checked)
                        {
                            Manager.log((int)LogLevel.ERROR, "Depth '" + val + "' is incorrect", "Save14()");
                            setSaved(14, "ERROR: Reference depth must be positive integer");
                            return;
                        }
                    }
                }

                var autoSubTargets = new List<string>();
                foreach (ListItem li in lstAutoSubTarget.Items)
                {
                    if (li.Selected)
                    {
                        autoSubTargets.Add(li.Value);
                    }
                }
                // Enabled without any target is rejected before anything is written.
                if (autoSubTargets.Count == 0 && chkAutoSubEnabled.Checked)
                {
                    setSaved(14, "ERROR: Select at least one target language");
                    return;
                }
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_ENABLED, chkAutoSubEnabled.Checked ? "1" : "0");
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_UNCHANGED, chkAutoSubUnchanged.Checked ? "1" : "0");
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_PROJECT, lstAutoSubProject.SelectedValue);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_SOURCE, lstAutoSubSource.SelectedValue);
                // Joined without spaces so that BindLangs' exact match finds each locale again.
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_TARGET, String.Join(",", autoSubTargets));
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_PREFIX, txtAutoSubPrefix.Text);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_DUE, txtAutoSubDueHidden.Text);
                var allIncludedRefs2 = new List<string>();
                if (chkAutoSubRefPages.Checked)
                {
                    allIncludedRefs2.Add("Page");
                }
                if (chkAutoSubRefBlocks.Checked)
                {
                    allIncludedRefs2.Add("Block");
                }
                if (chkAutoSubRefMedia.Checked)
                {
                    allIncludedRefs2.Add("Media");
                }
                if (chkAutoSubRefProduct.Checked)
                {
                    allIncludedRefs2.Add("Product");
                }
                if (chkAutoSubRefNodes.Checked)
                {
                    allIncludedRefs2.Add("Node");
                }
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_REFS, String.Join(",", allIncludedRefs2));
                if (String.IsNullOrWhiteSpace(val))
                {
                    val = "0";
                }
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_DEPTH, val);
                Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_AUTOSUB_POST_ACTION, lstAutoSubPostTrans.SelectedValue);
                var message = "Changes saved";
                setSaved(14, message);
            }
            catch (Exception ex2)
            {
                Manager.log((int)LogLevel.DEBUG, "btnSave13()", ex2);
                setSaved(14, "ERROR: Configuration not saved");
            }
        }

        /// <summary>
        /// Starts or stops watching the log on tab 15. A blank size box makes the button do
        /// nothing. Starting parses the size, stores size and sort order, fills Manager's
        /// last-message list, locks both inputs, turns the timer on and relabels the button.
        /// Stopping undoes the locks and the timer.
        /// </summary>
        protected void btnSave15_Click(Object sender, EventArgs e)
        {
            if (txtLastLogSize.Text.Trim().Length != 0)
            {
                try
                {
                    if (!LogTimer.Enabled)
                    {
                        // A non-integer size throws here, before anything is stored, and the catch
                        // shows the "must be integer" error.
                        int showit = int.Parse(txtLastLogSize.Text.Trim());
                        Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_LAST_LOG_SIZE, txtLastLogSize.Text.Trim());
                        Core.Manager.addOrUpdateGLSettings(Constants.GLSETTING_LAST_LOG_SORT, lstLogSort.SelectedValue);
                        Core.Manager.initLastLogMessages(showit, lstLogSort.SelectedValue);
                        // setSaved runs before the inputs are locked. It does not change Enabled,
                        // so the locks set after it remain in place.
                        setSaved(15, "Watching log ");
                        txtLastLogSize.Enabled = false;
                        lstLogSort.Enabled = false;
                        LogTimer.Enabled = true;
                        btnSave15.Text = "Stop Watching";
                    }
                    else
                    {
                        // Stopping needs no valid size, but the size box must not be blank or the
                        // handler does nothing.
                        setSaved(15, "Stopped Watching");
                        txtLastLogSize.Enabled = true;
                        lstLogSort.Enabled = true;
                        LogTimer.Enabled = false;
                        btnSave15.Text = "Start Watching Log";
                    }
                }
                catch (Exception ex2)
                {
                    Manager.log((int)LogLevel.WARN, "btnSave15_Click()", ex2);
                    setSaved(15, "ERROR: Value " + txtLastLogSize.Text.Trim() + " is incorrect. Must be integer");
                }
            }
        }

        /// <summary>
        /// Rebinds GridView1 with Manager's last log messages, but only while tab 15 is active, so
        /// timer postbacks from other tabs do nothing.
        /// </summary>
        protected void refreshLog(Object sender, EventArgs e)
        {
            if (curpage.Text == "15")
            {
                var msgs = Core.Manager.getLastLogMessages();
                GridView1.DataSource = msgs;
                GridView1.DataBind();
            }
        }

        /// <summary>
        /// Sends a test error mail through Manager.sendErrorMail using the form's SMTP values. The
        /// modified configuration object is not passed to updateConfiguration. Error sending is
        /// forced on for the test. Validation matches btnSave7_Click.
        /// </summary>
        protected void btnTestEmail_Click(object sender, EventArgs e)
        {
            try
            {
                if (txtSmtpHost.Text.Trim().Length < 1)
                {
                    setSaved(7, "ERROR: SMTP Host is required");
                    return;
                }
                if (txtSmtpPort.Text.Trim().Length < 1)
                {
                    setSaved(7, "ERROR: SMTP Port is required");
                    return;
                }
                if (txtMailRecepients.Text.Trim().Length < 1)
                {
                    setSaved(7, "ERROR: Recipients are required");
                    return;
                }
                GLConfiguration configuration = Core.Manager.getConfiguration();
                configuration.mailServer = txtSmtpHost.Text.Trim();
                try
                {
                    configuration.mailPort = int.Parse(txtSmtpPort.Text.Trim());
                }
                catch (Exception)
                {
                    setSaved(7, "ERROR: problem parsing Smtp port '" + txtSmtpPort.Text + "'");
                    return;
                }
                configuration.mailLogin = txtSmtpLogin.Text.Trim();
                configuration.mailPassword = getSmtpPassword();
                configuration.mailRecepients = txtMailRecepients.Text;
                configuration.mailSendErrors = true;
                configuration.mailSSL = chkEnableSSL.Checked;
                configuration.mailLastMessage = null; // otherwise may not send
                // send the test email.
                if (Core.Manager.sendErrorMail("Test email from TalbeRio adaptor", "", configuration))
                {
                    // sendErrorMail reports success as a boolean. False gives the "ERROR:" text,
                    // which goes to tab 7's error label.
                    setSaved(7, "Test email(s) sent");
                }
                else
                {
                    setSaved(7, "ERROR: Some problems occured while sending. Check log for more details");
                }
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "btnTestEmail()", ex);
            }
        }

        /// <summary>
        /// Calls Manager.dumpDB without a try. An exception propagates, and the success text is
        /// shown only when the call returns.
        /// </summary>
        protected void btnDump_Click(object sender, EventArgs e)
        {
            Manager.dumpDB();
            setSaved(3, "DB dump completed successfully");
        }

        /// <summary>
        /// Remaps the three dynamic data stores to their current CLR types (job, job item, language
        /// job) and commits each one. There is no try, so a failure leaves the later stores
        /// unchanged.
        /// </summary>
        protected void btnRemap_Click(object sender, EventArgs e)
        {
            DynamicDataStore store = GetDBMethods.getStore("TalbeRioJob");
            store.StoreDefinition.Remap(typeof(TalbeRioJob));
            store.StoreDefinition.CommitChanges();
            DynamicDataStore store2 = GetDBMethods.getStore("TalbeRioJobItem");
            store2.StoreDefinition.Remap(typeof(TalbeRioJobItem));
            store2.StoreDefinition.CommitChanges();
            DynamicDataStore store3 = GetDBMethods.getStore("TalbeRioLangJob");
            store3.StoreDefinition.Remap(typeof(TalbeRioLanguageJob));
            store3.StoreDefinition.CommitChanges();
            setSaved(6, "Done");
        }

        /// <summary>
        /// Deletes submission data according to the first checked option, in this order: all,
        /// active, after date, by job ID, by item ID, by status, by submission ID, older than,
        /// history. A wrong password skips all of them. The statistics are recomputed either way
        /// and shown on tab 6.
        /// </summary>
        protected void btnCleanDB_Click(object sender, EventArgs e)
        {
            GLConfiguration configuration = Core.Manager.getConfiguration();
            string message = "ERROR: Password incorrect";
            // The typed password must equal PASSWORD_PREFIX followed by the stored connection
            // password, compared exactly.
            if (cleanPassword.Text.Equals(PASSWORD_PREFIX + configuration.password))
            {
                message = "Password ok. Working";
                try
                {
                    // With the password right and no option checked, the message stays "Password
                    // ok. Working".
                    if (cleanType1.Checked)
                    {
                        // delete all submissions
                        message = Core.Manager.cleanAllSubmissions();
                    }
                    else if (cleanType2.Checked)
                    {
                        // delete active submissions
                        message = Core.Manager.cleanActiveSubmissions();
                    }
                    else if (cleanType3.Checked) // after date
                    {
                        DateTime toClean;
                        // Parsed with the fixed pattern "M/d/yyyy" and the current culture. Text
                        // in another form returns a parse error without deleting anything.
                        if (DateTime.TryParseExact(cleanDateHidden.Text, "M/d/yyyy"
                                                  , null
                                                  , System.Globalization.DateTimeStyles.None
                                                  , out toClean))
                        {
                            message = Core.Manager.cleanSubmissionsAfterDate(toClean);
                        }
                        else
                        {
                            message = "ERROR: Error parsing date " + cleanDateHidden.Text;
                        }
                    }
                    else if (cleanType4.Checked) // submission id
                    {
                        // IDs of five characters or fewer are rejected before
                        // Manager.deleteProject is called.
                        if (cleanProjectId.Text.Length > 5)
                        {
                            message = Core.Manager.deleteProject(cleanProjectId.Text);
                        }
                        else
                        {
                            message = "ERROR: TalbeRioJob Id '" + cleanProjectId.Text + "' is incorrect";
                        }
                    }
                    else if (cleanType5.Checked) // item id
                    {
                        // Same length rule for item IDs.
                        if (cleanItemId.Text.Length > 5)
                        {
                            message = Core.Manager.deleteItem(cleanItemId.Text);
                        }
                        else
                        {
                            message = "ERROR: Item ID '" + cleanItemId.Text + "' is incorrect";
                        }
                    }
                    else if (cleanByStatus.Checked) // status
                    {
                        // The status list always has items, so this is normally non-empty.
                        if (lstCleanSubStatuses.SelectedValue.Length > 0)
                        {
                            message = Core.Manager.deleteByStatus(lstCleanSubStatuses.SelectedValue);
                        }
                        else
                        {
                            message = "ERROR: Please select submission status";
                        }
                    }
                    else if (cleanBySubId.Checked)
                    {
                        if (cleanSubId.Text.Length > 0)
                        {
                            message = Core.Manager.deleteBySubId(cleanSubId.Text);
                        }
                        else
                        {
                            message = "ERROR: Please specify SubmissionID";
                        }
                    }
                    else if (cleanTypeOld.Checked) // older than
                    {
                        DateTime toClean;
                        // Same date pattern as the after-date option.
                        if (DateTime.TryParseExact(cleanOldDateHidden.Text, "M/d/yyyy"
                                                  , null
                                                  , System.Globalization.DateTimeStyles.None
                                                  , out toClean))
                        {
                            // The day before the chosen one is passed on, so picking day D hands
                            // Manager.cleanSubmissionsBeforeDate the day D − 1.
                            toClean = toClean.AddDays(-1);
                            message = Core.Manager.cleanSubmissionsBeforeDate(toClean);
                        }
                        else
                        {
                            message = "ERROR: Error parsing date " + cleanOldDateHidden.Text;
                        }
                    }
                    else if (cleanTypeHistory.Checked)
                    {
                        message = Core.Manager.cleanHistorySubmissions();
                    }
                }
                catch (Exception ex)
                {
                    // A failing clean-up becomes an "ERROR:" message and still falls through to
                    // the statistics below.
                    message = "ERROR: Exception: "+ex.Message;
                    Manager.log((int)LogLevel.ERROR, "btnCleanDB_Click()", ex);
                }
            }
            try
            {
                // Here the first label counts the language-job store and says "Jobs:", whereas
                // Page_Load counts the job store and says "Projects:".
                var jobStore = GetDBMethods.getStore("TalbeRioLangJob");
                var projectItemsStore = GetDBMethods.getStore("TalbeRioJobItem");
                lblProjects.Text = "Jobs:" +  jobStore.Items().Count();
                lblItemDatas.Text = "Items:" +
                    projectItemsStore.Items().Count() + " (History:"+projectItemsStore.Items<TalbeRioJobItem>()
                        .Where(items => items.status == (int)TranslationStatus.Imported || items.status == (int)TranslationStatus.ImportError ||
                            items.status == (int)TranslationStatus.Archived || items.status == (int)TranslationStatus.Published).Count()+")";
                // setSaved rebinds the other tabs as usual; the two statistic labels are not
                // touched by it.
                setSaved(6, message);
            }
            catch (Exception ex)
            {
                message = "ERROR: Exception: " + ex.Message;
                Manager.log((int)LogLevel.ERROR, "btnCleanDB_Click()", ex);
            }
        }

        /// <summary>
        /// Adds one file to a System.IO.Packaging package, creating the package if the path does
        /// not exist. The part name is the file name at the package root, and an existing part with
        /// that name is replaced. The part has an empty content type and SuperFast compression.
        /// Disposing the package writes it to disk.
        /// </summary>
        private static void AddFileToZip(string zipFilename, string fileToAdd)
        {
            using (Package zip = System.IO.Packaging.Package.Open(zipFilename, FileMode.OpenOrCreate))
            {
                // Only the file name is kept, so files with the same name from different folders
                // replace each other.
                var destFilename = ".\\" + Path.GetFileName(fileToAdd);
                Uri uri = PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));
                if (zip.PartExists(uri))
                {
                    zip.DeletePart(uri);
                }
                // The part is created after any old one is deleted, since CreatePart throws when
                // the part already exists.
                PackagePart part = zip.CreatePart(uri, "", CompressionOption.SuperFast);
                using (FileStream fileStream = new FileStream(fileToAdd, FileMode.Open, FileAccess.Read))
                {
                    using (Stream dest = part.GetStream())
                    {
                        CopyStream(fileStream, dest);
                    }
                }
            }
        }

        /// <summary>
        /// Copies input to output in chunks until Read returns 0. The input must support Length, so
        /// it must be seekable.
        /// </summary>
        private static void CopyStream(System.IO.Stream inputStream, System.IO.Stream outputStream)
        {
            // The buffer is the smaller of the input length and BUFFER_SIZE: a 1000-byte file gets
            // a 1000-byte buffer, a 10000-byte file 4096 bytes. An empty input gets a zero-length
            // buffer, and the loop ends at once.
            long bufferSize = inputStream.Length < BUFFER_SIZE ? inputStream.Length : BUFFER_SIZE;
            byte[] buffer = new byte[bufferSize];
            int bytesRead = 0;
            long bytesWritten = 0;
            while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                outputStream.Write(buffer, 0, bytesRead);
                bytesWritten += bufferSize;
            }
        }

        /// <summary>
        /// Adds a mapping from the selected source language to the selected target through
        /// Manager.addToLangMap. The two checkbox states are passed as bool text, "True" or
        /// "False", along with the reviewer e-mail text. It then rebinds the grid and the language
        /// lists so the new mapping shows. Errors are logged at DEBUG.
        /// </summary>
        protected void btnAdd2_Click(Object sender, EventArgs e)
        {
            try
            {
                // Keeps the postback on tab 2.
                curpage.Text = "2";
                Manager.addToLangMap(lstSource.SelectedItem, lstTargets.SelectedItem, chkAvSource.Checked + "", chkAvTarget.Checked + "", txtEmailReviewers.Text);

                BindGrid();
                BindLangs();
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "btnAdd()", ex);
            }
        }

        /// <summary>
        /// Deletes every grid row whose chkDelete box is checked, using the row's data key, which
        /// must be a Guid or the cast throws. It then rebinds the grid and the language lists.
        /// </summary>
        protected void btnDelete2_Click(Object sender, EventArgs e)
        {
            try
            {
                curpage.Text = "2";
                // Row i and DataKeys[i] come from the same binding, so the indexes line up.
                // Deleting does not shift them, because the grid is rebound only after the loop.
                for (int i = 0; i < GridView2.Rows.Count; i++)
                {
                    CheckBox cb = (CheckBox)GridView2.Rows[i].Cells[0].FindControl("chkDelete");
                    if (cb.Checked)
                    {
                        Core.Manager.deleteFromLanguageMap((Guid)GridView2.DataKeys[i].Value);
                    }
                }
                BindGrid();
                BindLangs();
            }
            catch (Exception ex)
            {
                Manager.log((int)LogLevel.DEBUG, "btnDelete()", ex);
            }
        }

        /// <summary>
        /// Moves every type from the left non-translatable list to the right one by copying the
        /// items, then clears the left list. Nothing is stored until btnSave9_Click saves the
        /// right-hand list.
        /// </summary>
        protected void btnNTSA_Click(object sender, EventArgs e)
        {
            var count = lstNTSource.Items.Count;
            if (count != 0)
            {
                for (var i = 0; i < count; i++)
                {
                    var item = new ListItem();
                    item.Text = lstNTSource.Items[i].Text;
                    item.Value = lstNTSource.Items[i].Value;
                    lstNTTarget.Items.Add(item);
                }
                lstNTSource.Items.Clear();
                // Selects the first right-hand item, which exists because at least one item was
                // just added.
                lstNTTarget.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Moves every type back from the right list to the left one; nothing is stored until
        /// btnSave9_Click.
        /// </summary>
        protected void btnNTRA_Click(object sender, EventArgs e)
        {
            var count = lstNTTarget.Items.Count;
            if (count != 0)
            {
                for (var i = 0; i < count; i++)
                {
                    var item = new ListItem();
                    item.Text = lstNTTarget.Items[i].Text;
                    item.Value = lstNTTarget.Items[i].Value;
                    lstNTSource.Items.Add(item);
                }
                lstNTTarget.Items.Clear();
            }
        }

        /// <summary>
        /// Moves the selected right-hand types back to the left list. They are collected in a
        /// temporary ListBox first, since removing items while enumerating the list would throw.
        /// The moved items keep Selected = true.
        /// </summary>
        protected void btnNTRS_Click(object sender, EventArgs e)
        {
            var removeItem = new ListBox();
            foreach (ListItem item in lstNTTarget.Items)
            {
                if (item.Selected)
                {
                    lstNTSource.Items.Add(item);
                    removeItem.Items.Add(item);
                }
            }
            foreach (ListItem item in removeItem.Items)
            {
                lstNTTarget.Items.Remove(item);
            }
            // select first item (scrolling)
            if (lstNTTarget.Items.Count > 0)
            {
                // Reselecting the first remaining item keeps the list scrolled to the top.
                lstNTTarget.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Moves the selected left-hand types to the right list, using the same two-pass approach
        /// as btnNTRS_Click.
        /// </summary>
        protected void btnNTSS_Click(object sender, EventArgs e)
        {
            var removeItem = new ListBox();
            foreach (ListItem item in lstNTSource.Items)
            {
                if (item.Selected)
                {
                    lstNTTarget.Items.Add(item);
                    removeItem.Items.Add(item);
                }
            }
            foreach (ListItem item in removeItem.Items)
            {
                lstNTSource.Items.Remove(item);
            }
        }

        /// <summary>
        /// Returns true for a date in "M/d/yyyy" form that is not before now, for a relative value,
        /// or for an empty value when allowEmpty is set. A parsed date has time zero, so today's
        /// date is already before now and is rejected, while tomorrow passes. A relative value is
        /// "+", optional digits, then one of d, m or h in either case: "+5d", "+12H" and "+d" pass,
        /// "5d" fails.
        /// </summary>
        private bool isDueDateCorrect(string toValidate, bool allowEmpty = true)
        {
            DateTime result;
            string str = toValidate;
            // The date is parsed from the untrimmed text, while the relative pattern below is
            // tested on the trimmed text.
            if (DateTime.TryParseExact(toValidate, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out result))
            {
                if (result < DateTime.Now)
                {
                    return false;
                }
                return true;
            }
            else 
            {
                // Blank text returns allowEmpty directly, without the pattern test.
                if (String.IsNullOrWhiteSpace(str))
                {
                    return allowEmpty;
                }
                System.Text.RegularExpressions.Regex rex = new Regex(@"^[\+]{1}[0-9]*[dmhDMH]{1}$");
                if (rex.IsMatch(str.Trim()))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Checks the visible default due date, allowing empty, and shows the error label when it
        /// fails. BindSettings calls it directly with null arguments.
        /// </summary>
        protected void txtDefDueDate_TextChanged(object sender, EventArgs e)
        {
            if (isDueDateCorrect(txtDefDueDate.Text, true))
            {
                lblDefDueDateError.Visible = false;
            }
            else
            {
                lblDefDueDateError.Visible = true;
            }
        }

        /// <summary>
        /// Checks the visible auto-submission due date with empty allowed. btnSave14_Click is
        /// stricter and rejects an empty date when auto-submission is enabled.
        /// </summary>
        protected void txtAutoSubDueDate_TextChanged(object sender, EventArgs e)
        {
            if (isDueDateCorrect(txtAutoSubDue.Text, true))
            {
                txtAutoSubDueIncorrect.Visible = false;
            }
            else
            {
                txtAutoSubDueIncorrect.Visible = true;
            }
        }
        #endregion
    }
}
