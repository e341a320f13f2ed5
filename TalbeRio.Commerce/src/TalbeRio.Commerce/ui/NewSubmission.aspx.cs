/*
 * Builds a translation submission for one catalog entry or node through a multi-step wizard. On
 * the first request Page_Load loads the configuration, fetches the user's projects and binds the
 * source and target language lists. Entering the ProjectPages step walks the content's children,
 * variations and referenced content into _projectItems, and gives each item one
 * TranslationLanguageMap per chosen target locale. The grid shows each item with a checkbox per
 * locale, and WizardFinished copies those states back, saves the job through Manager and can send
 * it on at once. All wizard state sits in session entries, and any failure moves the wizard to the
 * ProjectFiles step with the message in Label3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Mediachase.Commerce.Catalog;
using System.Xml;
using TalbeRio.Connect;
using TalbeRio.Connect.Config;
using EPiServer;
using EPiServer.DataAbstraction;
using EPiServer.Core;
using System.Text;
using System.IO;
using EPiServer.Commerce.Catalog.Linking;
using Mediachase.Commerce.Catalog.Dto;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.ui;
using TalbeRio.Connect.Model;
using System.Text.RegularExpressions;

namespace TalbeRio.Commerce.ui
{
    using Constants = TalbeRio.Translation.Common.Constants;

    public partial class NewSubmission : System.Web.UI.Page
    {
        /// <summary>
        /// Each wizard field below wraps a session entry keyed "NewSubmission.&lt;name&gt;", so its
        /// value survives postbacks and is shared by every request for this page in the same
        /// session. Reference-type fields read as null until first assigned.
        /// </summary>
        private GLConfiguration _config { get { return (GLConfiguration)Session["NewSubmission._config"]; } set { Session["NewSubmission._config"] = value; } }
        /// <summary>
        /// Reads Guid.Empty when nothing is stored. The id becomes the workId of every item and
        /// language map created in this wizard run.
        /// </summary>
        private Guid _sessionId { get { return (Guid)(Session["NewSubmission._sessionId"] ?? Guid.Empty); } set { Session["NewSubmission._sessionId"] = value; } }
        /// <summary>
        /// The items of the submission being built, each with one language map per target locale.
        /// The grid, showHideFinish and WizardFinished all read this list.
        /// </summary>
        public List<TalbeRioJobItemWithData> _projectItems { get { return (List<TalbeRioJobItemWithData>)Session["NewSubmission._projectItems"]; } set { Session["NewSubmission._projectItems"] = value; } }
        /// <summary>
        /// Items that already have ongoing submissions, loaded from Manager only when
        /// isCancelExisting is checked. addContent marks a locale isExists when an entry here
        /// matches the item's pageLink or baseLink and has a map for that locale.
        /// </summary>
        public List<TalbeRioJobItemWithData> existingItems3 { get { return (List<TalbeRioJobItemWithData>)Session["NewSubmission.existingItems3"]; } set { Session["NewSubmission.existingItems3"] = value; } }
        /// <summary>
        /// Reference strings, in both versioned and unversioned form, already visited during the
        /// item walk. addItem consults this list so content reached by several paths is handled
        /// once and reference cycles end.
        /// </summary>
        private List<string> _processedItems { get { return (List<string>)Session["NewSubmission._processedItems"]; } set { Session["NewSubmission._processedItems"] = value; } }
        private IContent _currentContent { get { return (IContent)Session["NewSubmission._currentContent"]; } set { Session["NewSubmission._currentContent"] = value; } }
        /// <summary>
        /// Either "Product" or "Node", set in Page_Load from the catalog content type of the
        /// requested contentId.
        /// </summary>
        private string _contentType { get { return (string)Session["NewSubmission._contentType"]; } set { Session["NewSubmission._contentType"] = value; } }
        /// <summary>
        /// Locales allowed for _currentContent, from getEntryLanguages. bindLanguages keeps only
        /// mapped languages whose EPi locale appears here.
        /// </summary>
        private List<string> _entryLanguages { get { return (List<string>)Session["NewSubmission._entryLanguages"]; } set { Session["NewSubmission._entryLanguages"] = value; } }
        /// <summary>
        /// Projects fetched in Page_Load. bindLanguages looks up the selected ticket here to get
        /// its language directions.
        /// </summary>
        private TalbeRio.Connect.Model.Project[] projects { get { return (TalbeRio.Connect.Model.Project[])Session["NewSubmission.projects"]; } set { Session["NewSubmission.projects"] = value; } }
        /// <summary>
        /// The six counters feed the status line in bindGrid, and a missing session value reads as
        /// 0. For each item it adds, addContent raises one of the four type counts plus either
        /// countChilds or countRefs.
        /// </summary>
        private int countPages { get { return (int)(Session["NewSubmission.countPages"] ?? 0); } set { Session["NewSubmission.countPages"] = value; } }
        private int countBlocks { get { return (int)(Session["NewSubmission.countBlocks"] ?? 0); } set { Session["NewSubmission.countBlocks"] = value; } }
        private int countProducts { get { return (int)(Session["NewSubmission.countProducts"] ?? 0); } set { Session["NewSubmission.countProducts"] = value; } }
        private int countNodes { get { return (int)(Session["NewSubmission.countNodes"] ?? 0); } set { Session["NewSubmission.countNodes"] = value; } }
        private int countChilds { get { return (int)(Session["NewSubmission.countChilds"] ?? 0); } set { Session["NewSubmission.countChilds"] = value; } }
        private int countRefs { get { return (int)(Session["NewSubmission.countRefs"] ?? 0); } set { Session["NewSubmission.countRefs"] = value; } }
        /// <summary>
        /// A plain field, not kept in session, so the alternation in GetRowColor restarts at 0 on
        /// every request.
        /// </summary>
        private int counter;

        /// <summary>
        /// Runs on every request. The first GET initializes the whole wizard, while a postback only
        /// rebuilds the item grid from session.
        /// </summary>
        protected void Page_Load(object sender, EventArgs args)
        {
            // Guarantees a work id even on a postback whose session lost it. A first request
            // replaces the id again below.
            if (Guid.Empty.Equals(_sessionId))
                _sessionId = Guid.NewGuid();
            if (!IsPostBack)
            {
                try
                {
                    Logger.log(2, "Wizard started", "NewSubmission.Page_Load()");
                    ReferenceConverter reference = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<ReferenceConverter>();
                    // A fresh GET starts a new wizard run, so all session state is reset here
                    // rather than carried over from an earlier run in the same session.
                    _sessionId = Guid.NewGuid();
                    _projectItems = new List<TalbeRioJobItemWithData>();
                    existingItems3 = new List<TalbeRioJobItemWithData>();
                    _processedItems = new List<string>();
                    countPages = 0;
                    countBlocks = 0;
                    countProducts = 0;
                    countNodes = 0;
                    countChilds = 0;
                    countRefs = 0;
                    _config = DDSController.getConfiguration();
                    Logger.log(1, "Configuration: username:" + _config.username + "; commFileformat:" + _config.commerceFileFormat + "; pdurl:" + _config.pdurl + "; submissionPrefix:" + _config.submissionPrefix + "; project:" + _config.commerceProject, "NewSubmission.Page_Load()");

                    // Sets the default submission name: the prefix, month, day, year, hour and
                    // minute joined by underscores with no zero padding, so a run at 9:05 ends in
                    // "_9_5".
                    submissionName.Text = _config.submissionPrefix + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Hour + "_" + DateTime.Now.Minute;

                    String userName = Context.User.Identity.Name;
                    txtUserName.Text = userName;
                    // Only one trailing slash is trimmed, so a URL ending in "//" keeps one.
                    String url = _config.pdurl;
                    if (url.EndsWith("/"))
                        url = url.Remove(url.Length - 1);
                    ProjectDirectorConfig cfg = new ProjectDirectorConfig();
                    cfg.url = url;
                    cfg.username = _config.username;
                    cfg.password = _config.password;
                    // A user agent stored in the settings wins; otherwise Manager supplies one.
                    String userAgent = Manager.getGLSettingValue(Constants.GLSETTING_USER_AGENT);
                    if (String.IsNullOrEmpty(userAgent))
                        userAgent = Manager.getUserAgent();
                    cfg.userAgent = userAgent;
                    // A failure here is only logged. The null or empty check below turns it into
                    // the error step.
                    try
                    {
                        projects = new GLExchange(cfg).getProjects();
                    }
                    catch (Exception ex)
                    {
                        Logger.log(4, "Problem getting user projects", "NewSubmission.Page_Load()", ex);
                    }
                    // Without projects there are no language directions to build language lists
                    // from, so setup stops on the ProjectFiles step with a message.
                    if (projects == null || projects.Length == 0)
                    {
                        Wizard1.MoveTo(ProjectFiles);
                        Label3.Text = "Not able to get user projects<br /> The configured TalbeRio user does not have any projects associated or configuration is incorrect";
                        return;
                    }
                    Logger.log(1, projects.Length + " projects found", "NewSubmission.PageLoad()");
                    // The project whose ticket equals the configured commerceProject is
                    // preselected.
                    foreach (TalbeRio.Connect.Model.Project p in projects)
                    {
                        projectsList.Items.Add(new ListItem(p.name, p.ticket));
                        if (p.ticket.Equals(_config.commerceProject))
                            projectsList.SelectedValue = p.ticket;
                    }

                    // Only the part before the first comma is used, so "a,b" becomes "a". A comma
                    // at index 0 leaves the value unchanged.
                    String contentId = Request.Params["contentId"];
                    if (contentId.IndexOf(",") > 0)
                        contentId = contentId.Substring(0, contentId.IndexOf(","));
                    try
                    {
                        // Only catalog entries and nodes are accepted. Any other type throws into
                        // the catch below, which ends setup with an error message.
                        CatalogContentType contentType = reference.GetContentType(ContentReference.Parse(contentId));
                        if (CatalogContentType.CatalogEntry.Equals(contentType))
                        {
                            _contentType = "Product";
                        }
                        else if (CatalogContentType.CatalogNode.Equals(contentType))
                        {
                            _contentType = "Node";
                        }
                        else
                        {
                            throw new Exception("Content is not of type CatalogEntry or CatalogNode");
                        }
                        // _currentContent is loaded only after the type check passes, from the
                        // same trimmed contentId.
                        _currentContent = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(contentId));
                    }
                    catch (Exception)
                    {
                        Logger.log(4, "Problem parsing contentId '" + Request.Params["contentId"] + "'", "NewSubmission.PageLoad()");
                        Wizard1.MoveTo(ProjectFiles);
                        Label3.Text = "Not able to get selected contentId";
                        return;
                    }

                    Logger.log(2, "Selected content: " + _currentContent.Name + "(" + _currentContent.ContentLink.ToString() + "); Type:" + _contentType + "; CatalogId:" + _currentContent.Property["CatalogId"].Value, "NewSubmission.PageLoad()");
                    // Nodes can have children but not variations, and entries are the reverse. The
                    // variations option is shown only when the entry has at least one
                    // ProductVariation relation.
                    if (_contentType.Equals("Node"))
                    {
                        includeVariations.Visible = false;
                    }
                    else
                    {
                        includeChildren.Visible = false;
                        try
                        {
                            if (getVariations(_currentContent.ContentLink).Count == 0)
                            {
                                includeVariations.Visible = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.log(3, "Problem searching for variations", "PageLoad", ex);
                            includeVariations.Visible = false;
                        }
                    }
                    // bindLanguages needs _currentContent and projects, which are set above.
                    // setDefaultValues then applies the stored settings to the option checkboxes
                    // and the due date.
                    bindLanguages();
                    setDefaultValues();
                    // The chosen source language is removed from the target candidates so it
                    // cannot be both source and target.
                    ListItem item = lstSource.Items.FindByValue(lstSourceLanguage.SelectedValue);
                    if (null != item)
                        lstSource.Items.Remove(item);
                }
                catch (Exception ex)
                {
                    Logger.log(4, "NewSubmission.PageLoad()", ex);
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "Exception occured: " + ex.Message;
                }
            }
            else
            {
                // On a postback the grid is rebuilt from _projectItems in session. bindGrid does
                // nothing unless the ProjectPages step is active.
                bindGrid();
            }
        }

        /// <summary>
        /// Adds the projects to projectsList, then selects the configured cmsProject or, without
        /// one, the first entry. Each stored setting is then matched by name onto its checkbox or
        /// onto the due date.
        /// </summary>
        private void setDefaultValues()
        {
            foreach (TalbeRio.Connect.Model.Project p in projects)
            {
                projectsList.Items.Add(new ListItem(p.name, p.ticket));
            }
            if (String.IsNullOrEmpty(_config.cmsProject))
                projectsList.SelectedIndex = 0;
            else
                projectsList.SelectedValue = _config.cmsProject;
            foreach (GLSetting s in Manager.getGLSettings())
            {
                // A setting counts as true when its value is "1" or "true" in any letter case; any
                // other value unchecks its box.
                Boolean val = "1".Equals(s.value, StringComparison.CurrentCultureIgnoreCase) || "true".Equals(s.value, StringComparison.CurrentCultureIgnoreCase);
                if (Constants.GLSETTING_AUTOPUBLISH.Equals(s.name))
                    AutoPublish.Checked = val;
                else if (Constants.GLSETTING_CANCEL_IF_RESEND.Equals(s.name))
                    isCancelExisting.Checked = val;
                else if (Constants.GLSETTING_EXCL_UNCHANGED.Equals(s.name))
                    CheckDetection.Checked = val;
                else if (Constants.GLSETTING_INCL_CHILD.Equals(s.name))
                    includeChildren.Checked = val;
                else if (Constants.GLSETTING_INCL_REF_BLOCKS.Equals(s.name))
                    includeBlocks.Checked = val;
                else if (Constants.GLSETTING_INCL_REF_PAGES.Equals(s.name))
                    includePages.Checked = val;
                else if (Constants.GLSETTING_INCL_REF_PRODUCTS.Equals(s.name))
                    includeProducts.Checked = val;
                else if (Constants.GLSETTING_INCL_REF_NODES.Equals(s.name))
                    includeNodes.Checked = val;
                else if (Constants.GLSETTING_INCL_REF_MEDIA.Equals(s.name))
                    includeMedia.Checked = val;
                else if (Constants.GLSETTING_DUE_DATE.Equals(s.name))
                {
                    try
                    {
                        DateTime tryDate = DateTime.Now;
                        // A due date already in M/d/yyyy form is copied unchanged.
                        if (DateTime.TryParseExact(s.value,
                                "M/d/yyyy",
                                null,
                                System.Globalization.DateTimeStyles.None,
                                out tryDate))
                        {
                            txtDate.Text = s.value;
                        }
                        else if (s.value.Trim().StartsWith("+"))
                        {
                            // Handles the relative form "+<number><unit>". The text between the
                            // plus and the last character is the amount, and the last character is
                            // the unit: d for days, m for months, h for hours. For "+5d",
                            // Substring(1, 1) gives "5" and five days are added to now. An unknown
                            // unit leaves today's date.
                            tryDate = DateTime.Now;
                            String val2 = s.value.Trim();
                            String type = val2.Substring(val2.Length - 1);
                            // A non-numeric amount makes int.Parse throw. The catch logs it and
                            // txtDate keeps its previous text.
                            int iVal = int.Parse(val2.Substring(1, val2.Length - 2));
                            if (type.Equals("d", StringComparison.CurrentCultureIgnoreCase))
                            {
                                tryDate = tryDate.AddDays(iVal);
                            }
                            else if (type.Equals("m", StringComparison.CurrentCultureIgnoreCase))
                            {
                                tryDate = tryDate.AddMonths(iVal);
                            }
                            else if (type.Equals("h", StringComparison.CurrentCultureIgnoreCase))
                            {
                                tryDate = tryDate.AddHours(iVal);
                            }
                            txtDate.Text = tryDate.ToString("M/d/yyyy");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.log(3, "Problem setting default dueDate", "ComWizardPageLoad()", ex);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the ProductVariation relations whose source is contentLink. An empty list means
        /// the entry has no variations.
        /// </summary>
        private List<ProductVariation> getVariations(ContentReference contentLink)
        {
            List<ProductVariation> variations = new List<ProductVariation>();

            ILinksRepository linksRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<ILinksRepository>();

            var relations = linksRepository.GetRelationsBySource(contentLink);
            var productVariations = relations.OfType<ProductVariation>();

            variations = productVariations.ToList();
            return variations;
        }
        /// <summary>
        /// Fills lstSourceLanguage and lstSource for the selected project. A configured language
        /// qualifies as a source when its EPi locale is allowed for the content and the project has
        /// a direction whose source is its PD locale. It qualifies as a target when its locale is
        /// allowed and the project has a direction from the resolved PD source to its PD locale.
        /// </summary>
        private void bindLanguages()
        {
            try
            {
                _entryLanguages = getEntryLanguages();
                String targetLanguages = "";
                foreach (String s in _entryLanguages)
                {
                    targetLanguages += s + ";";
                }
                Logger.log(1, "Catalog languages: " + targetLanguages, "bindLanguages()");

                String projectTicket = projectsList.SelectedValue;
                TalbeRio.Connect.Model.Project project = null;
                foreach (TalbeRio.Connect.Model.Project p in projects)
                {
                    if (p.ticket.Equals(projectTicket))
                    {
                        project = p;
                        break;
                    }
                }
                if (project == null)
                    throw new Exception("Project not found");
                // pdSource ends up as the PD locale of the wanted EPi source. epiLocale and
                // pdLocale hold the first qualifying source as a fallback.
                String pdSource = null;
                String epiSource = null;
                String epiLocale = null;
                String pdLocale = null;
                // A source already picked in the list wins over the configured defaultSource, so
                // rebinding after a change keeps the user's choice.
                if (!String.IsNullOrEmpty(lstSourceLanguage.SelectedValue))
                {
                    epiSource = lstSourceLanguage.SelectedValue;
                }
                else
                {
                    epiSource = _config.defaultSource;
                }
                Logger.log(1, "Default epi locale:" + epiSource, "BindLanguages()");

                List<LangMap> languages = Manager.getSourceLanguages();
                if (languages == null || languages.Count == 0)
                {
                    Logger.log(4, "No source languages configured", "BindLanguages()");
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "No source languages configured";
                    return;
                }
                Logger.log(1, "Number of source languages: " + languages.Count, "bindLanguages()");
                List<LangMap> sourceLanguages = new List<LangMap>();
                foreach (LangMap language in languages)
                {
                    if (containsIgnoreCase(_entryLanguages, language.EPiLanguageLocale))
                    {
                        // Only the first matching direction per language is used, so each language
                        // is added to sourceLanguages at most once.
                        foreach (LanguageDirection direction in project.languageDirections)
                        {
                            if (direction.sourceLanguage.Equals(language.PDLanguageLocale))
                            {
                                Logger.log(1, "Adding to sourceLanguages " + language.asString(), "bindLanguages()");

                                sourceLanguages.Add(language);
                                if (language.EPiLanguageLocale.Equals(epiSource))
                                {
                                    pdSource = direction.sourceLanguage;
                                }
                                if (epiLocale == null)
                                {
                                    epiLocale = language.EPiLanguageLocale;
                                    pdLocale = direction.sourceLanguage;
                                }
                                break;
                            }
                        }
                    }
                }
                if (sourceLanguages == null || sourceLanguages.Count <= 0)
                {
                    Logger.log(5, "No source languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "No source languages found which match PD LanguageDirection";
                    return;
                }
                // When the wanted source is not among the qualifying languages, the first
                // qualifying one becomes the source. For example, if defaultSource has no
                // direction in this project, the first configured language that does have one is
                // selected instead.
                if (pdSource == null)
                {
                    epiSource = epiLocale;
                    pdSource = pdLocale;
                }
                lstSourceLanguage.DataSource = sourceLanguages;
                lstSourceLanguage.DataTextField = "EPiLanguage";
                lstSourceLanguage.DataValueField = "EPiLanguageLocale";
                lstSourceLanguage.DataBind();

                // Guards against selecting a value the list does not contain, which the list
                // control rejects.
                if (lstSourceLanguage.Items.FindByValue(epiSource) != null)
                    lstSourceLanguage.SelectedValue = epiSource;

                List<LangMap> ltargetLanguages = new List<LangMap>();

                List<LangMap> targetLanguages2 = Manager.getTargetLanguages();
                if (targetLanguages2 == null || targetLanguages2.Count == 0)
                {
                    Logger.log(4, "No target languages configured", "BindLanguages()");
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "No target languages configured";
                    return;
                }
                Logger.log(1, "Number of target languages: " + targetLanguages2.Count, "bindLanguages()");
                foreach (LangMap language in targetLanguages2)
                {
                    if (containsIgnoreCase(_entryLanguages, language.EPiLanguageLocale))
                    {
                        foreach (LanguageDirection direction in project.languageDirections)
                        {
                            // A target needs a direction that starts at the resolved pdSource, so
                            // changing the source language changes which targets are offered.
                            if (direction.targetLanguage.Equals(language.PDLanguageLocale) && pdSource.Equals(direction.sourceLanguage))
                            {
                                ltargetLanguages.Add(language);
                                break;
                            }
                        }
                    }
                }
                if (ltargetLanguages == null || ltargetLanguages.Count <= 0)
                {
                    Logger.log(5, "No target languages found which match PD LanguageDirection", "EdiProject.Bind languages");
                    Wizard1.MoveTo(ProjectFiles);
                    Label3.Text = "No target languages found which match PD LanguageDirection";
                    return;
                }
                // Only lstSource, the list of candidate targets, is rebound. lstTarget keeps the
                // targets already chosen.
                lstSource.DataSource = ltargetLanguages;
                lstSource.DataTextField = "EPiLanguage";
                lstSource.DataValueField = "EPiLanguageLocale";
                lstSource.DataBind();
            }
            catch (Exception ex)
            {
                Logger.log(3, "Exception occured while binding languages", "bindSourceLanguages()", ex);
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "Exception occured while binding languages: " + ex.Message;
            }
        }
        /// <summary>
        /// Tests membership with current-culture, case-insensitive comparison. Returns false for an
        /// empty list.
        /// </summary>
        public bool containsIgnoreCase(List<string> list, string item)
        {
            foreach (string listItem in list)
                if (item.Equals(listItem, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            return false;
        }
        /// <summary>
        /// Returns the locales from EPLangUtil.GetLanaguagesWithLocale that the language settings
        /// allow for _currentContent. On failure it shows the error step and returns null.
        /// </summary>
        private List<String> getEntryLanguages()
        {
            try
            {
                IContentLanguageSettingsHandler languageSettings = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>();
                return EPLangUtil.GetLanaguagesWithLocale().Select(l => l.Locale).Where(l => languageSettings.IsLanguageAllowed(_currentContent.ContentLink, l)).ToList();
            }
            catch (Exception ex)
            {
                Logger.log(4, "Exception occured while getting catalog languages", "getEntryLanguages()", ex);
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "Exception occured while getting catalog languages: " + ex.Message;
            }
            return null;
        }
        /// <summary>
        /// Serializes one item's properties to UTF-8 XML shaped as pages/page/property. The page
        /// element carries itemid from pageLink and, for Product and Node items, pageUrl from a
        /// property named productURL. The returned MemoryStream is positioned at its end after
        /// writing, so readers must use ToArray or rewind it.
        /// </summary>
        public static MemoryStream generateDocument(TalbeRioJobItemWithData item, String sourceLanguage, List<TranslatableProperty> properties)
        {
            List<PageProperty> configuredProperties = DDSController.getConfiguredPageProperties();
            MemoryStream retVal = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(retVal, Encoding.UTF8);
            writer.WriteStartDocument(true);
            writer.WriteStartElement("pages");
            writer.WriteStartElement("page");
            writer.WriteAttributeString("itemid", item.pageLink);
            Logger.log(2, "Generate for " + item.pageName + ", " + item.pageType, "Commerce.generateDocument()");
            if (item.pageType != null)
            {
                if (item.pageType.Equals("Product") || item.pageType.Equals("Node"))
                {
                    try
                    {
                        foreach (TranslatableProperty p in properties)
                        {
                            if (p.name.Equals("productURL"))
                            {
                                writer.WriteAttributeString("pageUrl", p.value);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.log(3, "Exception getting product url", "Commerce.generateDocument()", ex);
                    }
                }
            }
            foreach (TranslatableProperty p in properties)
            {
                if (p.name.Equals("productURL"))
                {
                    continue;
                }
                // Plain properties with no PropertyData are written directly as CDATA, with an
                // optional StringLength attribute.
                if (p.propertyDataObject == null)
                {//item contains only string properties
                    writer.WriteStartElement("property");
                    if (!String.IsNullOrWhiteSpace(p.stringLength))
                        writer.WriteAttributeString("StringLength", p.stringLength);
                    writer.WriteAttributeString("name", p.name);
                    writer.WriteCData(p.value);
                    writer.WriteEndElement();
                    continue;
                }
                EPiServer.Core.PropertyData prop = (EPiServer.Core.PropertyData)p.propertyDataObject;
                // These three named properties produce no element, and neither does an empty
                // value.
                if (p.name.Equals("ExtensionContentFunctionProperty") || p.name.Equals("PersonalizationData") || p.name.Equals("ExtensionPageProperty"))
                    continue;
                if (prop.Value == null || prop.Value.ToString().Length == 0)
                    continue;
                String propertyValue = prop.Value.ToString();
                // XmlTextWriter.WriteCData rejects text containing "]]>", so CDATA markers already
                // inside the value are rewritten as cdata tags first. For example, "a]]>b" becomes
                // "a</cdata>b".
                propertyValue = propertyValue.Replace("<![CDATA[", "<cdata>");
                propertyValue = propertyValue.Replace("]]>", "</cdata>");
                writer.WriteStartElement("property");
                String strLength = null;
                // StringLength comes from the configured page property with the same
                // PropertyDefinitionID. Without one, String-typed properties get 255 and other
                // types get no attribute.
                foreach (PageProperty pp in configuredProperties)
                {
                    if (pp.propertyId == prop.PropertyDefinitionID)
                    {
                        strLength = pp.stringLength;
                        break;
                    }
                }
                if (strLength != null)
                    writer.WriteAttributeString("StringLength", strLength);
                else
                {
                    if (prop.Type.ToString().Equals("String"))
                        writer.WriteAttributeString("StringLength", "255");
                }

                // For this property type the value is written raw inside a root element instead of
                // as CDATA, with name tags renamed to notname.
                if (prop.GetType().FullName != null && prop.GetType().FullName.Equals("Ixvodor.Corporate.Extensions.Modules.Edit"))
                {
                    //content property
                    writer.WriteAttributeString("name", p.name);

                    propertyValue = propertyValue.Replace("<name>", "<notname>");
                    propertyValue = propertyValue.Replace("</name>", "</notname>");


                    writer.WriteRaw("<root>" + propertyValue + "</root>");
                }
                else if (prop is PropertyLongString || prop is PropertyString)
                {
                    // If the value is a string array, each entry is wrapped in a line element, so
                    // ["a","b"] gives "<line>a</line><line>b</line>". For a plain string the cast
                    // throws, the empty catch swallows it, and the escaped value is used.
                    try
                    {
                        String[] lines = (String[])prop.Value;
                        if (lines.Length > 0)
                        {
                            propertyValue = "";
                            foreach (String s in lines)
                            {
                                propertyValue += "<line>" + s + "</line>";
                            }
                        }
                    }
                    catch (Exception) { }
                    writer.WriteAttributeString("name", p.name);
                    writer.WriteCData(propertyValue);
                }
                writer.WriteEndElement();
            }
            // Closes page, then pages, before ending the document.
            writer.WriteEndElement();
            writer.Flush();
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            return retVal;
        }
        /// <summary>
        /// Adds newitem to _projectItems unless an item with the same pageLink or baseLink, the
        /// same workId and the same pageType is already there. Content that does not implement
        /// ILocalizable is dropped without being added. One TranslationLanguageMap is built per
        /// entry in lstTarget, then the type counters are raised, with isChild choosing countChilds
        /// over countRefs.
        /// </summary>
        private void addContent(TalbeRioJobItemWithData newitem, Boolean isChild)
        {
            try
            {
                if (_projectItems.Find(pItem =>
                {
                    if (pItem.pageLink.Equals(newitem.pageLink) || pItem.baseLink.Equals(newitem.baseLink))
                        if (pItem.workId.Equals(newitem.workId))
                            return pItem.pageType.Equals(newitem.pageType);
                    return false;
                }) == null)
                {
                    // NTContent stays true for translatable content. It turns false when the
                    // content's type id appears in the comma-separated not-translated setting; for
                    // example, "12,40" matches content types 12 and 40.
                    Boolean NTContent = true;
                    try
                    {
                        IContent content = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(newitem.pageLink));
                        if (content.GetType().GetInterface(typeof(EPiServer.Core.ILocalizable).FullName) == null)
                            return;
                        String notTranslatedType = Manager.getGLSettingValue(Constants.GLSETTING_NT_CONTENTS);
                        if (notTranslatedType != null)
                        {
                            foreach (String nt in notTranslatedType.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                if (content.ContentTypeID == int.Parse(nt))
                                {
                                    NTContent = false;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If this lookup fails, the failure is logged and the item is still added
                        // as translatable.
                        Logger.log(3, "Problem checking is content non-translable.", "addContent(" + newitem.pageLink + "," + newitem.pageName + ")", ex);
                    }
                    TalbeRioJobItemWithData item = new TalbeRioJobItemWithData();
                    {
                        item.Id = newitem.Id;
                        item.indent = newitem.indent;
                        item.pageLink = newitem.pageLink;
                        item.parentType = newitem.parentType;
                        item.baseLink = newitem.baseLink;
                        item.parentLink = newitem.parentLink;
                        item.pageName = newitem.pageName;
                        item.workId = newitem.workId;
                        item.createdDate = DateTime.Now;
                        // Non-translatable items get a status that the EItemCreated filter in
                        // WizardFinished leaves out of the job.
                        item.status = NTContent ? (int)ETempItemStatus.EItemCreated : Constants.JOB_STATUS_NON_TRANSLATABLE;
                        item.pageType = newitem.pageType;
                        foreach (ListItem target in lstTarget.Items)
                        {
                            try
                            {
                                // Locales start checked for translatable content and unchecked
                                // otherwise. Change detection may then clear them.
                                int isChecked = NTContent ? 1 : 0;
                                Boolean isExists = false;
                                try
                                {
                                    // With change detection on, the item's current document is
                                    // generated and its encryptString result is checked with
                                    // Manager.CheckUniqueMD5 for this target. A false result, or
                                    // no document at all, leaves the locale unchecked.
                                    if (CheckDetection.Checked)
                                    {
                                        ApiController.getProperties(item.pageLink, item.pageType, lstSourceLanguage.SelectedValue);
                                        MemoryStream ms = managerGenerateDocument(new TalbeRioJobItem { pageLink = item.pageLink, pageType = item.pageType, pageName = item.pageName }, lstSourceLanguage.SelectedValue);
                                        if (ms != null)
                                        {
                                            byte[] data = ms.ToArray();
                                            String s = System.Text.Encoding.UTF8.GetString(data);
                                            Logger.log(1, "compare:" + s, "addContent()");
                                            String md5 = GeneralMethods.encryptString(s);
                                            isChecked = Manager.CheckUniqueMD5(target.Value, item.pageLink, md5) ? 1 : 0;
                                        }
                                        else
                                        {
                                            Logger.log(1, "nothing to compare", "addContent()");
                                            isChecked = 0;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // If detection fails, the locale keeps its default check
                                    // state.
                                    Logger.log(3, "CAddContent isChanged(" + item.pageLink + "," + item.pageType + "," + item.pageName + "," + item.workId + ")", ex);
                                }
                                try
                                {
                                    // isExists marks locales that already belong to an ongoing
                                    // submission. gv1_RowDataBound shows these with a red asterisk
                                    // when isCancelExisting is checked.
                                    TalbeRioJobItemWithData existingItem = existingItems3.Find(p => item.pageLink.Equals(p.pageLink) || item.pageLink.Equals(p.baseLink));
                                    if (existingItem != null)
                                    {
                                        if (existingItem.langMap.Find(p => p.localeId.Equals(target.Value)) != null)
                                            isExists = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.log(3, "CAddContent existing(" + item.pageLink + "," + item.pageType + "," + item.pageName + "," + item.workId + ")", ex);
                                }

                                TranslationLanguageMap map = new TranslationLanguageMap();
                                {
                                    map.Id = Guid.NewGuid();
                                    map.pageLink = item.pageLink;
                                    // The map's workId is this wizard run's id, matching the
                                    // items.
                                    map.workId = _sessionId;
                                    map.localeId = target.Value;
                                    map.isChecked = isChecked;
                                    map.isExists = isExists;
                                }
                                item.langMap.Add(map);
                            }
                            catch (Exception ex)
                            {
                                Logger.log(3, "Problem adding '" + target.Value + "' to item langMap", "CaddContent(" + newitem.pageLink + "," + newitem.pageType + "," + newitem.pageName + ")", ex);
                            }
                        }
                        _projectItems.Add(item);
                        // Types other than Node, Product and Block, such as "Page" or "Media", are
                        // counted as pages.
                        if ("Node".Equals(item.pageType))
                            countNodes++;
                        else if ("Product".Equals(item.pageType))
                            countProducts++;
                        else if ("Block".Equals(item.pageType))
                            countBlocks++;
                        else countPages++;
                        if (isChild)
                            countChilds++;
                        else
                            countRefs++;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log(3, "addContent(" + newitem.pageLink + "," + newitem.pageType + "," + newitem.pageName + ")", ex);
            }
        }
        /// <summary>
        /// Entering the ProjectPages step rebuilds the item list from scratch. Counters and visited
        /// references are reset, and existing submissions for the target locales are loaded when
        /// cancel-existing is on. The walk then starts at _currentContent with indent 1.
        /// </summary>
        protected void StepChanged(object sender, EventArgs e)
        {
            try
            {
                if (Wizard1.ActiveStep == ProjectPages)
                {
                    Logger.log(2, "Going to second step", "StepChanged()");
                    _projectItems = new List<TalbeRioJobItemWithData>();
                    _processedItems = new List<string>();
                    countPages = 0;
                    countBlocks = 0;
                    countProducts = 0;
                    countNodes = 0;
                    countChilds = 0;
                    countRefs = 0;
                    existingItems3 = new List<TalbeRioJobItemWithData>();
                    if (isCancelExisting.Checked)
                    {
                        existingItems3 = Manager.getExistingItems(lstTarget.Items.Cast<ListItem>().Select(i => i.Value).ToList(), lstSourceLanguage.SelectedValue);
                    }

                    // processRoot fills _projectItems through addContent. bindGrid then renders
                    // the items, and showHideFinish enables Finish only if some locale is checked.
                    processRoot(_currentContent.ContentLink, _contentType, _currentContent.Name, 1, _currentContent.ParentLink);
                    bindGrid();
                    showHideFinish();
                }
            }
            catch (Exception ex)
            {
                Logger.log(4, "Exception occured while going to second step", "StepChanged()", ex);
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "Exception occured while going to second step: " + ex.Message;
            }
        }
        /// <summary>
        /// Returns contentType2 when it is given. Otherwise, for references ending in
        /// "_CatalogContent", it checks the name of the content class's grandparent type:
        /// NodeContent or CategoryContent means Node, and anything else means Product. Other
        /// content becomes Page, Media or, by default, Block.
        /// </summary>
        private String getContentType(String contentType2, ContentReference pageLink)
        {
            String ContentType = contentType2;
            if (ContentType == null)
            {
                IContent content = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(pageLink);
                if (pageLink.ToString().EndsWith("_CatalogContent"))
                {
                    ContentType = "Product";
                    // Concatenating with an empty string turns the Type into its name text, so the
                    // IndexOf checks below work on a plain string.
                    String t = content.GetType().BaseType.BaseType + "";
                    // IndexOf > 0 needs the match after some prefix such as a namespace; a match
                    // at position 0 would not count.
                    if (t.IndexOf("NodeContent") > 0 || t.IndexOf("CategoryContent") > 0)
                    {
                        ContentType = "Node";
                    }
                    else if (t.IndexOf("ProductContent") > 0)
                    {
                        ContentType = "Product";
                    }
                }
                else
                {
                    try
                    {
                        if (content is EPiServer.Core.PageData)
                            ContentType = "Page";
                        else if (content is EPiServer.Core.MediaData)
                        {
                            ContentType = "Media";
                        }
                        else
                        {
                            ContentType = "Block";
                        }
                    }
                    catch (Exception) { ContentType = "Block"; }
                }
            }
            return ContentType;
        }
        /// <summary>
        /// Builds an unsaved item for pageLink. The name has each of ; / : * ? " &lt; &gt; | &amp;
        /// ' replaced by a space, so "A/B:C" becomes "A B C". parentType reads "Child of
        /// &lt;parent&gt;" or "Ref from &lt;parent&gt;". baseLink drops the version, and the type
        /// comes from getContentType.
        /// </summary>
        private TalbeRioJobItemWithData createItem(ContentReference pageLink, String contentType2, String name, int indent, ContentReference parentLink, Boolean isChild)
        {
            TalbeRioJobItemWithData item = new TalbeRioJobItemWithData();
            var regexItem = new Regex("[;\\/:*?\"<>|&']");
            string sanitisedResult = regexItem.Replace(name, " ");
            item.Id = Guid.NewGuid();
            item.indent = indent;
            item.pageLink = pageLink.ToString();
            if (isChild)
                item.parentType = "Child of " + parentLink;
            else
                item.parentType = "Ref from " + parentLink;
            item.baseLink = ContentReference.Parse(pageLink.ToString()).ToReferenceWithoutVersion().ToString();
            item.parentLink = parentLink.ToString();
            item.pageName = sanitisedResult;
            item.workId = _sessionId;
            item.createdDate = DateTime.Now;
            item.pageType = getContentType(contentType2, pageLink);
            return item;
        }
        /// <summary>
        /// getChildItems returns the root and, when includeChildren is on, all its descendants.
        /// Each is added as a child, followed by the variations of pageLink and, when any reference
        /// type is included, the content referenced from the item's properties.
        /// </summary>
        private void processRoot(ContentReference pageLink, String contentType2, String name, int indent, ContentReference parentLink)
        {
            List<TalbeRioJobItemWithData> processedItems = new List<TalbeRioJobItemWithData>();
            processedItems.AddRange(getChildItems(pageLink, contentType2, name, indent, parentLink));
            foreach (TalbeRioJobItemWithData newitem in processedItems)
            {
                addContent(newitem, true);
                // Variations are looked up from pageLink on every pass. After the first pass,
                // addItem finds them in _processedItems and returns null, so each is added once.
                if (includeVariations.Checked)
                {
                    addChildVariations(pageLink, newitem.indent + 1);
                }
                if (includePages.Checked || includeBlocks.Checked || includeNodes.Checked || includeProducts.Checked || includeMedia.Checked)
                {
                    addBlocksToProject(ContentReference.Parse(newitem.pageLink), newitem.indent + 1);
                }
            }
        }
        /// <summary>
        /// Records the item in _processedItems under both its versioned and unversioned reference
        /// before recursing, so later reference scanning skips content already taken as a child.
        /// Recursion runs through addChildNodesAndEntries, which calls back here for each child.
        /// This gives depth-first order, with indent rising by one per level.
        /// </summary>
        private List<TalbeRioJobItemWithData> getChildItems(ContentReference pageLink, String contentType2, String name, int indent, ContentReference parentLink)
        {
            List<TalbeRioJobItemWithData> retVal = new List<TalbeRioJobItemWithData>();
            TalbeRioJobItemWithData newitem = createItem(pageLink, contentType2, name, indent, parentLink, true);
            retVal.Add(newitem);
            _processedItems.Add(pageLink.ToString());
            _processedItems.Add(newitem.baseLink);
            if (includeChildren.Checked)
                retVal.AddRange(addChildNodesAndEntries(pageLink, indent + 1));

            return retVal;
        }
        /// <summary>
        /// Handles a referenced piece of content once. If neither its versioned nor its unversioned
        /// reference was seen, it is marked, turned into a reference item, and added only when the
        /// checkbox for its type is on, which sets added. The item is returned even when not added,
        /// so callers still scan its properties. A null return means it was already processed and
        /// ends that path.
        /// </summary>
        private TalbeRioJobItemWithData addItem(ContentReference reference, String contentType2, String name, int indent, ContentReference parentLink, ref Boolean added)
        {
            if (!_processedItems.Contains(reference.ToString()) && !_processedItems.Contains(reference.ToReferenceWithoutVersion().ToString()))
            {
                _processedItems.Add(reference.ToString());
                _processedItems.Add(reference.ToReferenceWithoutVersion().ToString());
                TalbeRioJobItemWithData pitem = createItem(reference, contentType2, name, indent, parentLink, false);
                if ((pitem.pageType.Equals("Page") && includePages.Checked) || (pitem.pageType.Equals("Media") && includeMedia.Checked) ||
                        (pitem.pageType.Equals("Block") && includeBlocks.Checked) || (pitem.pageType.Equals("Node") && includeNodes.Checked) ||
                        (pitem.pageType.Equals("Product") && includeProducts.Checked))
                {
                    addContent(pitem, false);
                    added = true;
                }
                return pitem;
            }
            return null;
        }
        /// <summary>
        /// Loads pageLink and scans all its properties for references, adding any hits at the given
        /// indent.
        /// </summary>
        private void addBlocksToProject(ContentReference pageLink, int indent)
        {
            IContent content = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(pageLink);
            processProps(content.Property, pageLink, indent);
        }
        /// <summary>
        /// Checks every property for references. Nested block properties are scanned recursively
        /// under the same owner, and content areas go through processContentArea. Single
        /// references, content and permanent-link fragments in XHTML strings, and lists of
        /// references each go through addItem. When addItem returns an item, that item's properties
        /// are scanned next, one indent deeper only if it was added. For example, a block at indent
        /// 2 that is not added has its own references also placed at indent 2. Each property has
        /// its own try block, so one failure does not stop the rest.
        /// </summary>
        private void processProps(PropertyDataCollection props, ContentReference pageLink, int indent)
        {
            IContentRepository iContentLoader = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
            foreach (EPiServer.Core.PropertyData prop in props)
            {
                try
                {
                    if (prop.Value != null)
                    {
                        // A local block property holds a ContentData whose properties belong to
                        // the same owning pageLink.
                        if (prop.Type.ToString().Equals("Block"))
                        {
                            EPiServer.Core.ContentData blocks = (EPiServer.Core.ContentData)prop.Value;
                            processProps(blocks.Property, pageLink, indent);
                        }
                        if (prop.PropertyValueType.FullName.Equals("EPiServer.Core.ContentArea") && prop.Value != null)
                        {
                            ContentArea area = (ContentArea)prop.Value;
                            processContentArea(area, pageLink, indent);
                        }
                        if (prop.Type.ToString().Equals("ContentReference"))
                        {
                            ContentReference refer = prop.Value as ContentReference;
                            if (refer != null)
                            {
                                IContent refContent = iContentLoader.Get<IContent>(refer);
                                Boolean added = false;
                                if (addItem(refer, null, refContent.Name, indent, pageLink, ref added) != null)
                                    addBlocksToProject(refer, (added) ? indent + 1 : indent);
                            }
                        }
                        if (prop is EPiServer.SpecializedProperties.PropertyXhtmlString)
                        {
                            foreach (EPiServer.Core.Html.StringParsing.IStringFragment fragment in (prop as EPiServer.SpecializedProperties.PropertyXhtmlString).XhtmlString.Fragments)
                            {
                                if (fragment is EPiServer.Core.Html.StringParsing.ContentFragment)
                                {
                                    EPiServer.Core.Html.StringParsing.ContentFragment cf = fragment as EPiServer.Core.Html.StringParsing.ContentFragment;
                                    IContent content2 = iContentLoader.Get<IContent>(cf.ContentLink);
                                    Boolean added = false;
                                    if (addItem(cf.ContentLink, null, content2.Name, indent, pageLink, ref added) != null)
                                        addBlocksToProject(cf.ContentLink, (added) ? indent + 1 : indent);
                                }
                                else if (fragment is EPiServer.Core.Html.StringParsing.UrlFragment)
                                {
                                    IContent content2 = null;
                                    try
                                    {
                                        // A URL fragment only counts when it carries a
                                        // permanent-link GUID. Guid.Empty means an ordinary URL,
                                        // which is only logged.
                                        Guid guid = EPiServer.Web.PermanentLinkUtility.GetGuid(fragment.GetViewFormat());
                                        if (Guid.Empty.Equals(guid))
                                            Logger.log(3, "Problem getting guid from url " + fragment.InternalFormat, "processProps(" + pageLink.ToString() + ")");
                                        else
                                        {
                                            content2 = iContentLoader.Get<IContent>(guid);
                                            if (content2 == null)
                                                Logger.log(3, "Problem getting content from guid " + guid + " from url " + fragment.InternalFormat, "processProps(" + pageLink.ToString() + ")");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.log(3, "Problem getting content from url " + fragment.InternalFormat, "processProps(" + pageLink.ToString() + ")", ex);
                                    }
                                    if (content2 != null)
                                    {
                                        Boolean added = false;
                                        if (addItem(content2.ContentLink, null, content2.Name, indent, pageLink, ref added) != null)
                                            addBlocksToProject(content2.ContentLink, (added) ? indent + 1 : indent);
                                    }
                                }
                            }
                        }
                        // Any value that is a list of ContentReference is handled here,
                        // independently of the type checks above.
                        IList<ContentReference> cr = prop.Value as IList<ContentReference>;
                        if (cr != null)
                        {
                            foreach (ContentReference c in cr)
                            {
                                IContent refContent = iContentLoader.Get<IContent>(c);
                                Boolean added = false;
                                if (addItem(refContent.ContentLink, null, refContent.Name, indent, pageLink, ref added) != null)
                                    addBlocksToProject(refContent.ContentLink, (added) ? indent + 1 : indent);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.log(4, "processProps(" + pageLink.ToString() + "," + _sessionId + ")", ex);
                }
            }
        }
        /// <summary>
        /// Each content area item is resolved in the selected source language. Items with no
        /// loadable version are skipped without a log entry.
        /// </summary>
        private void processContentArea(ContentArea area, ContentReference pageLink, int indent)
        {
            foreach (ContentAreaItem item in area.Items)
            {
                try
                {
                    IContent m = null;
                    try
                    {
                        m = getContentVersion(item.ContentLink, lstSourceLanguage.SelectedValue);
                    }
                    catch (Exception) { }

                    if (m != null)
                    {
                        Boolean added = false;
                        if (addItem(m.ContentLink, null, m.Name, indent, pageLink, ref added) != null)
                            addBlocksToProject(m.ContentLink, (added) ? indent + 1 : indent);
                    }
                }
                catch (Exception ex)
                {
                    Logger.log(4, "addBlocksToProject(" + pageLink + "," + _sessionId + ")", ex);
                }
            }
        }

        /// <summary>
        /// Returns the published version of contentReference in language or, without one, the last
        /// entry from the version list, loaded with a LanguageSelector. Any failure, including
        /// having no versions at all, returns null.
        /// </summary>
        private IContent getContentVersion(ContentReference contentReference, String language)
        {
            IContent retVal = null;
            try
            {
                ContentReference id = contentReference.ToReferenceWithoutVersion();

                IContentVersionRepository drs = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentVersionRepository>();

                ContentVersion version = drs.LoadPublished(id, language);
                if (version == null)
                {
                    var versions = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(id, language);
                    // The loop keeps the last version the repository lists.
                    foreach (var v in versions)
                    {
                        version = v;
                    }
                }
                retVal = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(version.ContentLink, new LanguageSelector(language));
            }
            catch (Exception) { }
            return retVal;
        }
        /// <summary>
        /// Rebuilds the grid columns: Content and Reference templates, then one header-and-checkbox
        /// column per locale, taken from the first item's langMap only. Each checkbox ID is the
        /// locale id, which gv1_RowDataBound and WizardFinished use to find it in every row. Items
        /// built from the same lstTarget list carry these same locales.
        /// </summary>
        private void generateGrid()
        {
            int i = 0;
            GridView1.Columns.Clear();
            GridView1.DataKeyNames = new string[] { "Id" };
            TemplateField tfield = new TemplateField();
            tfield.ShowHeader = true;
            tfield.HeaderText = "Content";
            tfield.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "Content", "ContentName", "Label");
            GridView1.Columns.Insert(i++, tfield);
            tfield = new TemplateField();
            tfield.ShowHeader = true;
            tfield.HeaderText = "Reference";
            tfield.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "Reference", "parentType", "Label");
            GridView1.Columns.Insert(i++, tfield);
            if (_projectItems != null)
            {
                foreach (TalbeRioJobItemWithData p in _projectItems)
                {
                    foreach (TranslationLanguageMap map in p.langMap)
                    {
                        tfield = new TemplateField();
                        tfield.ShowHeader = true;
                        tfield.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, map.localeId, "", "Label");
                        tfield.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, map.localeId, map.localeId, "CheckBox");
                        GridView1.Columns.Insert(i++, tfield);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Only acts on the ProjectPages step. For example, 2 pages, 1 node and 3 products with 4
        /// children and 2 references give "Items: 6 (Pages: 2, Nodes: 1, Products: 3). Childs: 4.
        /// Refs: 2". The substring drops the trailing comma and space.
        /// </summary>
        private void bindGrid()
        {
            if (Wizard1.ActiveStep == ProjectPages)
            {
                // The labels are reset before binding because gv1_RowDataBound only ever turns
                // them on.
                disableChkLbl.Visible = false;
                existingLbl.Text = "";
                statusLbl.Text = "Items: " + (countNodes + countPages + countProducts + countBlocks);
                String stats = "";
                if (countPages > 0)
                    stats += "Pages: " + countPages + ", ";
                if (countBlocks > 0)
                    stats += "Blocks: " + countBlocks + ", ";
                if (countNodes > 0)
                    stats += "Nodes: " + countNodes + ", ";
                if (countProducts > 0)
                    stats += "Products: " + countProducts + ", ";
                if (stats.Length > 2)
                    statusLbl.Text += " (" + stats.Substring(0, stats.Length - 2) + ")";
                statusLbl.Text += ". Childs: " + countChilds + ". Refs: " + countRefs;

                generateGrid();
                GridView1.DataSource = _projectItems;
                GridView1.DataBind();
                showHideFinish();
            }
        }
        /// <summary>
        /// Each locale checkbox shows its map's isChecked. A locale the language settings forbid
        /// for that content is forced off, disabled and written back as 0, and disableChkLbl is
        /// shown to explain it. The row checkbox is checked if any locale is checked, and enabled
        /// if any locale is allowed.
        /// </summary>
        protected void gv1_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                IContentLanguageSettingsHandler iLanSH = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>();
                TalbeRioJobItemWithData projItem = e.Row.DataItem as TalbeRioJobItemWithData;
                Boolean isChecked = false;
                Boolean isEnabled = false;
                Boolean hasExisting = false;

                foreach (TranslationLanguageMap map in projItem.langMap)
                {
                    CheckBox chk = e.Row.FindControl(map.localeId) as CheckBox;
                    chk.Checked = map.isChecked == 1;
                    if (!iLanSH.IsLanguageAllowed(ContentReference.Parse(map.pageLink), map.localeId))
                    {
                        chk.Checked = false;
                        chk.Enabled = false;
                        map.isChecked = 0;
                        disableChkLbl.Visible = true;
                    }
                    else
                    {
                        isEnabled = true;
                    }
                    isChecked = isChecked || chk.Checked;
                    // Existing submissions are flagged only when cancel-existing is on, matching
                    // WizardFinished, which otherwise passes no existing items.
                    if (map.isExists && isCancelExisting.Checked)
                    {
                        hasExisting = true;
                        Label lbl = new Label();
                        lbl.ForeColor = System.Drawing.Color.Red;
                        lbl.Text = "*";
                        chk.Parent.Controls.Add(lbl);
                    }
                }
                Label cLabel = e.Row.FindControl("ContentName") as Label;
                String indent = "";
                // Adds three non-breaking spaces per indent level, so indent 2 gives six.
                for (int i = 0; i < projItem.indent; i++)
                {
                    indent += "&nbsp;&nbsp;&nbsp;";
                }
                Label ind = new Label();
                ind.Text = indent;
                Label text = new Label();
                text.Text = projItem.displayName;
                Label arrow = new Label();
                arrow.Text = "&darr;";
                arrow.CssClass = "checkChilds";
                arrow.ToolTip = "Check/Uncheck all childs";

                CheckBox chkboxPage = new CheckBox();
                chkboxPage.ID = "chkpage";
                // The CSS classes carry pageLink, parentLink, baseLink and indent into the markup,
                // using the prefixes pl, pa, bl and i.
                chkboxPage.CssClass = "chkpage pl" + projItem.pageLink + " pa" + projItem.parentLink + " bl" + projItem.baseLink + " i" + projItem.indent;
                chkboxPage.Checked = isChecked;
                chkboxPage.Enabled = isEnabled;

                cLabel.Controls.Add(ind);
                cLabel.Controls.Add(arrow);
                cLabel.Controls.Add(chkboxPage);
                cLabel.Controls.Add(text);

                (e.Row.FindControl("parentType") as Label).Text = projItem.parentType;
                if (isCancelExisting.Checked)
                {
                    if (hasExisting)
                        existingLbl.Text = "* A submission for this page(s) and language combination(s) already exists, creating a new one will cancel the ongoing work. Uncheck the page(s) or language(s) to remove them from the current submission.";
                }
                else
                {
                    existingLbl.Text = "";
                }

            }
        }
        /// <summary>
        /// Each variation target of contentLink is added as a Product reference item one level
        /// below it, and then its properties are scanned. Any failure ends the loop with a single
        /// log entry.
        /// </summary>
        private void addChildVariations(ContentReference contentLink, int indent)
        {
            try
            {
                List<ProductVariation> variations = getVariations(contentLink);
                IContentRepository iContentLoader = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
                IContentVersionRepository iVersion = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentVersionRepository>();

                foreach (ProductVariation v in variations)
                {
                    IContent vContent = iContentLoader.Get<IContent>(v.Target);
                    Boolean added = false;
                    if (addItem(vContent.ContentLink, "Product", vContent.Name, indent, contentLink, ref added) != null)
                        addBlocksToProject(vContent.ContentLink, (added) ? indent + 1 : indent);
                }
            }
            catch (Exception ex)
            {
                Logger.log(3, "addChildVariations(" + contentLink + ")", ex);
            }
        }
        /// <summary>
        /// Returns items for the children of catalogNodeId in the source language, each with its
        /// descendants from getChildItems. Children are classified as Product or Node, and other
        /// types are left to getContentType. A failing child is logged and skipped; a failing
        /// lookup returns whatever was gathered so far.
        /// </summary>
        private List<TalbeRioJobItemWithData> addChildNodesAndEntries(ContentReference catalogNodeId, int indent)
        {
            List<TalbeRioJobItemWithData> retVal = new List<TalbeRioJobItemWithData>();
            try
            {
                IEnumerable<IContent> items = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<IContent>(catalogNodeId, new LanguageSelector(lstSourceLanguage.SelectedValue));
                foreach (IContent content in items)
                {
                    try
                    {
                        CatalogContentType type = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<ReferenceConverter>().GetContentType(content.ContentLink);
                        if (CatalogContentType.CatalogEntry.Equals(type))
                        {
                            retVal.AddRange(getChildItems(content.ContentLink, "Product", content.Name, indent, catalogNodeId));
                        }
                        else if (CatalogContentType.CatalogNode.Equals(type))
                        {
                            retVal.AddRange(getChildItems(content.ContentLink, "Node", content.Name, indent, catalogNodeId));
                        }
                        else
                        {
                            retVal.AddRange(getChildItems(content.ContentLink, null, content.Name, indent, catalogNodeId));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.log(3, "Exception in childs lookup", "getSubPagesWithLanguage(" + catalogNodeId + "," + lstSourceLanguage.SelectedValue + ")", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log(4, "addChildNodesAndEntries(" + catalogNodeId + ")", ex);
            }
            return retVal;
        }
        /// <summary>
        /// Copies every row's checkbox states into the maps of the item whose Id matches the row's
        /// data key, then builds the job. Only items still in EItemCreated status are handed to
        /// Manager, so non-translatable items are left out.
        /// </summary>
        protected void WizardFinished(Object sender, EventArgs e)
        {
            try
            {
                Logger.log(2, "Wizard finished", "WizardFinished()");
                foreach (GridViewRow gv in GridView1.Rows)
                {
                    Guid id = Guid.Parse(GridView1.DataKeys[gv.RowIndex].Value.ToString());
                    foreach (TranslationLanguageMap map in _projectItems.Find(i => i.Id.Equals(id)).langMap)
                    {
                        CheckBox chk = gv.FindControl(map.localeId) as CheckBox;
                        map.isChecked = chk.Checked ? 1 : 0;
                    }
                }
                String epTarget = projectsList.SelectedItem.Text;
                String projectTicket = projectsList.SelectedValue;
                String dueDate = txtDate.Text;
                DateTime date = DateTime.Now;
                // An unparsable due date, or one not in M/d/yyyy form, falls back to now.
                if (!DateTime.TryParseExact(dueDate, "M/d/yyyy", null, System.Globalization.DateTimeStyles.None, out date))
                    date = DateTime.Now;

                TranslationProjectSerialized tp = new TranslationProjectSerialized() { PostTranslationAction = (AutoPublish.Checked ? PostTranslationAction.AUTO_PUBLISH : PostTranslationAction.NONE).ToString() };
                TalbeRioJob project = new TalbeRioJob();
                {
                    project.guid = Guid.NewGuid();
                    project.JobName = submissionName.Text;
                    project.workId = _sessionId;
                    project.SourceLocale = lstSourceLanguage.SelectedValue;
                    project.Instructions = transInstruction.Text;
                    project.epiProjectJson = Newtonsoft.Json.JsonConvert.SerializeObject(tp);
                    project.createdDate = DateTime.Now;
                    project.Creator = txtUserName.Text;
                    project.DueDate = date;
                    project.ProjectTicket = projectTicket;
                }
                // Existing items are passed only when cancel-existing is on; otherwise an empty
                // list goes to Manager.
                if (!isCancelExisting.Checked)
                {
                    existingItems3 = new List<TalbeRioJobItemWithData>();
                }
                Manager.addProjectLanguagesAndItems(project, _projectItems.FindAll(i => i.status == (int)ETempItemStatus.EItemCreated), existingItems3, tp);
                Manager.addProject(project);
                Logger.log(2, "Added new Project. " + project.asString(), "WizardFinished()");

                Label3.Text = "Project created";
                // The configuration is read again here. A pushToPD value of "1" sends the new job
                // by its guid right away; otherwise nothing is sent from this page.
                if (DDSController.getConfiguration().pushToPD.Equals("1"))
                {
                    Logger.log(2, "Submission will be pushed to PD immediately", "WizardFinished()");
                    sendToPD(project.guid);
                }
            }
            catch (Exception ex)
            {
                Logger.log(4, "Not able finish wizard", "WizardFinished()", ex);
                Wizard1.MoveTo(ProjectFiles);
                Label3.Text = "Not able finish wizard. Exception:" + ex.Message;
            }
        }
        /// <summary>
        /// Finish is enabled when any item has a checked locale, or when no item list exists yet.
        /// An empty list disables it.
        /// </summary>
        private void showHideFinish()
        {
            Boolean enableFinish = false;
            if (_projectItems != null)
            {
                foreach (TalbeRioJobItemWithData item in _projectItems)
                {
                    foreach (TranslationLanguageMap map in item.langMap)
                    {
                        if (map.isChecked == 1)
                        {
                            enableFinish = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                enableFinish = true;
            }
            ((Button)Wizard1.FindControl("FinishNavigationTemplateContainerID").FindControl("FinishButton")).Enabled = enableFinish;
        }

        private void sendToPD(Guid projectId)
        {
            ApiController.fireScheduledJobSend(projectId);
        }
        private MemoryStream managerGenerateDocument(TalbeRioJobItem item, String sourceLanguage)
        {
            return ApiController.generateDocument(item, sourceLanguage);
        }
        /// <summary>
        /// Changing the project rebinds the languages for its directions and drops the collected
        /// items, so the next step rebuilds them.
        /// </summary>
        protected void projectChanged(object sender, EventArgs e)
        {
            bindLanguages();
            _projectItems = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<string>();
        }
        /// <summary>
        /// Resets the state and rebinds the languages, which refills lstSource with every target
        /// for the new source. The source is then removed from both lists, and targets already in
        /// lstTarget are removed from lstSource so none appears twice. Finally syncTargetLanguages
        /// realigns any collected items.
        /// </summary>
        protected void sourceChanged(object sender, EventArgs e)
        {
            countPages = 0;
            countBlocks = 0;
            countProducts = 0;
            countNodes = 0;
            countChilds = 0;
            countRefs = 0;
            _projectItems = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<string>();
            bindLanguages();

            ListItem item = lstSource.Items.FindByValue(lstSourceLanguage.SelectedValue);
            if (null != item)
                lstSource.Items.Remove(item);
            item = lstTarget.Items.FindByValue(lstSourceLanguage.SelectedValue);
            if (null != item)
                lstTarget.Items.Remove(item);
            foreach (ListItem i in lstTarget.Items)
            {
                item = lstSource.Items.FindByValue(i.Value);
                if (item != null)
                    lstSource.Items.Remove(item);
            }
            syncTargetLanguages();
        }
        /// <summary>
        /// Writes dates in the same M/d/yyyy form that setDefaultValues and WizardFinished parse.
        /// </summary>
        protected void calDate_SelectionChanged(object sender, EventArgs e)
        {
            txtDate.Text = calDate.SelectedDate.ToString("M/d/yyyy");
        }
        /// <summary>
        /// Registers the popup script again after month navigation so the calendar stays open. The
        /// fixed key means it is registered once per request.
        /// </summary>
        public void KeepCalendarVisible(Object sender, MonthChangedEventArgs e)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "myScript", "<script language=JavaScript>popupCalendar();</script>");
        }
        /// <summary>
        /// Days before today cannot be picked and are shown in grey.
        /// </summary>
        protected void DayRender(object sender, DayRenderEventArgs e)
        {
            if (e.Day.Date < DateTime.Now.Date)
            {
                e.Day.IsSelectable = false;
                e.Cell.ForeColor = System.Drawing.Color.Gray;
            }
        }
        /// <summary>
        /// Alternates row colors: the first call in a request returns #D8D8D8, the second #ECEFF3,
        /// and so on.
        /// </summary>
        protected string GetRowColor()
        {
            if (counter++ % 2 == 0)
                return "#D8D8D8";
            return "#ECEFF3";
        }
        /// <summary>
        /// Moves the selected candidates to lstTarget. They are gathered in a temporary ListBox
        /// first so lstSource is not changed while it is being enumerated.
        /// </summary>
        protected void btnSelectsingletarget_Click(object sender, EventArgs e)
        {
            ListBox temp = new ListBox();
            foreach (ListItem c in lstSource.Items)
            {
                if (c.Selected)
                {
                    lstTarget.Items.Add(c);
                    temp.Items.Add(c);
                }
            }
            foreach (ListItem c in temp.Items)
            {
                lstSource.Items.Remove(c);
            }
            syncTargetLanguages();
        }
        /// <summary>
        /// Moves the selected targets back to the candidates, then selects the first remaining
        /// target.
        /// </summary>
        protected void btnRemovesingletarget_Click(object sender, EventArgs e)
        {
            ListBox temp = new ListBox();
            foreach (ListItem c in lstTarget.Items)
            {
                if (c.Selected)
                {
                    lstSource.Items.Add(c);
                    temp.Items.Add(c);
                }
            }
            foreach (ListItem c in temp.Items)
            {
                lstTarget.Items.Remove(c);
            }
            if (lstTarget.Items.Count > 0) lstTarget.SelectedIndex = 0;
            syncTargetLanguages();
        }
        /// <summary>
        /// Copies every candidate as a new ListItem into lstTarget, clears lstSource and selects
        /// the first target. With no candidates, only the sync runs.
        /// </summary>
        protected void btnSelecttarget_Click(object sender, EventArgs e)
        {
            int i = lstSource.Items.Count;
            if (i != 0)
            {
                for (int j = 0; j < i; j++)
                {
                    ListItem loitem = new ListItem();
                    loitem.Text = lstSource.Items[j].Text;
                    loitem.Value = lstSource.Items[j].Value;
                    lstTarget.Items.Add(loitem);
                }
                lstSource.Items.Clear();
                lstTarget.SelectedIndex = 0;
            }
            syncTargetLanguages();
        }
        /// <summary>
        /// Copies every target back as a new ListItem into lstSource, then clears lstTarget. With
        /// no targets, only the sync runs.
        /// </summary>
        protected void btnRemovetarget_Click(object sender, EventArgs e)
        {
            int i = lstTarget.Items.Count;
            if (i != 0)
            {
                for (int j = 0; j < i; j++)
                {

                    ListItem loitem = new ListItem();
                    loitem.Text = lstTarget.Items[j].Text;
                    loitem.Value = lstTarget.Items[j].Value;
                    lstSource.Items.Add(loitem);
                }
                lstTarget.Items.Clear();
            }
            syncTargetLanguages();
        }
        /// <summary>
        /// Rebuilds each item's langMap in lstTarget order. Maps for kept locales are reused with
        /// their state, new locales get a checked map with this run's workId, and maps for removed
        /// locales are dropped. For targets [de, fr] and an item with maps [fr, it], the result is
        /// [de (new, checked), fr (kept)].
        /// </summary>
        private void syncTargetLanguages()
        {
            try
            {
                foreach (TalbeRioJobItemWithData item in _projectItems)
                {
                    List<TranslationLanguageMap> list = new List<TranslationLanguageMap>();
                    foreach (ListItem target in lstTarget.Items)
                    {
                        try
                        {
                            Boolean found = false;
                            foreach (TranslationLanguageMap map in item.langMap)
                            {
                                if (target.Value.Equals(map.localeId))
                                {
                                    list.Add(map);
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                TranslationLanguageMap newMap = new TranslationLanguageMap();
                                {
                                    newMap.Id = Guid.NewGuid();
                                    newMap.pageLink = item.pageLink;
                                    newMap.workId = _sessionId;
                                    newMap.localeId = target.Value;
                                    newMap.isChecked = 1;
                                }
                                list.Add(newMap);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.log(3, "syncTargetLanguages(" + target.Value + ")", ex);
                        }
                    }
                    item.langMap = list;
                }

            }
            catch (Exception ex)
            {
                Logger.log(3, "syncTargetLanguages()", ex);
            }
        }
        /// <summary>
        /// Changing an include option discards the collected items and counters. The next entry to
        /// the ProjectPages step rebuilds them with the new option.
        /// </summary>
        protected void includeChildren_changed(object sender, EventArgs e)
        {
            _projectItems = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<string>();
            countPages = 0;
            countBlocks = 0;
            countProducts = 0;
            countNodes = 0;
            countChilds = 0;
            countRefs = 0;
        }
        /// <summary>
        /// Same reset as for the children option, so referenced content is collected again with the
        /// new setting.
        /// </summary>
        protected void includeBlocks_changed(object sender, EventArgs e)
        {
            _projectItems = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<string>();
            countPages = 0;
            countBlocks = 0;
            countProducts = 0;
            countNodes = 0;
            countChilds = 0;
            countRefs = 0;
        }
        /// <summary>
        /// Same reset, so variations are collected again with the new setting.
        /// </summary>
        protected void includeVariations_changed(object sender, EventArgs e)
        {
            _projectItems = new List<TalbeRioJobItemWithData>();
            _processedItems = new List<string>();
            countPages = 0;
            countBlocks = 0;
            countProducts = 0;
            countNodes = 0;
            countChilds = 0;
            countRefs = 0;
        }
        /// <summary>
        /// Sets the status of items that have this work id and pageLink. A status of 0 or the
        /// non-translatable status clears every locale, and any other status checks them all.
        /// </summary>
        private void setPagesStatuses(Guid sessionID, String pageID, int status, ListBox targets)
        {
            List<TalbeRioJobItemWithData> newItems = _projectItems.Where(pItem => pItem.workId.Equals(sessionID) && pItem.pageLink.Equals(pageID)).ToList();
            foreach (TalbeRioJobItemWithData pitem in newItems)
            {
                pitem.status = status;
                foreach (TranslationLanguageMap map in pitem.langMap)
                {
                    if (status == 0 || status == Constants.JOB_STATUS_NON_TRANSLATABLE)
                        map.isChecked = 0;
                    else
                        map.isChecked = 1;
                }
            }
        }
    }
}
