/*
 * Shows translation jobs for one content item in an active tab and a history tab, with filters,
 * sorting, bulk actions and CSV export. On the first request Page_Load gets the content id through
 * selectedId, loads the content, configuration and language list, sets the default sort and calls
 * Binddata. Later postbacks get the id back from the query string or the txtSelectedId text box.
 * Binddata reads the filter controls and the active view, fetches GridRow lists from Manager and
 * binds them to the submissions or history repeater, and submissions_ItemDataBound formats each
 * active row. Sort and filter handlers change state and then rebind; bulk-action handlers rebind
 * only when a row was selected; the export methods write a CSV file and end the response.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;

namespace TalbeRio.Translation.ui
{
    /// <summary>
    /// Code-behind page whose protected control fields match controls declared in the page markup;
    /// ASP.NET creates a new instance for every request, so the private fields below start empty on
    /// each postback.
    /// </summary>
    public class Dashboard : System.Web.UI.Page
    {
        /// <summary>
        /// Sort direction passed to Manager when fetching rows. It is set only by the first-request
        /// branch of Page_Load and by the sort handlers, because page fields are not kept between
        /// requests.
        /// </summary>
        private SortDirection _sortDirection;
        /// <summary>
        /// Column key sent to Manager for ordering, such as "createdDate" or "status". It has the
        /// same lifetime as _sortDirection: on a postback that is not a sort click it has not been
        /// set.
        /// </summary>
        private string _sortExpression;
        /// <summary>
        /// Configuration loaded by Page_Load on the first request only; isAllowCancel reads its
        /// allowCancel value.
        /// </summary>
        private GLConfiguration _config;
        /// <summary>
        /// Content item whose jobs are listed. Page_Load or the export methods load it; when it is
        /// null, Binddata parses the id from selectedId instead.
        /// </summary>
        private IContent _content;
        /// <summary>
        /// Cached content id found by selectedId, already cut at the first comma.
        /// </summary>
        private string _selectedId;

        protected HtmlHead Head1;
        protected HtmlForm form2;
        /// <summary>
        /// Holds the resolved content id so that postbacks without the query parameters can still
        /// find it. Binddata also looks for "CatalogContent" in this text to decide whether the
        /// item is a page.
        /// </summary>
        protected TextBox txtSelectedId;
        protected Menu mymenuTabs;
        protected Label itemsCount;
        /// <summary>
        /// Each sort column has a Checked label marking it as the active column and DirD/DirA
        /// labels showing descending or ascending order. The sort handlers read DirD's visibility
        /// to decide the next direction, so these labels double as toggle state between postbacks.
        /// </summary>
        protected Label sortNameChecked;
        protected Button sortName;
        protected Label sortNameDirD;
        protected Label sortNameDirA;
        protected Label sortDCChecked;
        protected Button sortDC;
        protected Label sortDCDirD;
        protected Label sortDCDirA;
        protected Label sortDueDateChecked;
        protected Button sortDueDate;
        protected Label sortDueDateDirD;
        protected Label sortDueDateDirA;
        /// <summary>
        /// The sent-date sort row is shown only on the active tab, while the received-date and
        /// cancelled-date rows are shown only on history; Binddata switches them.
        /// </summary>
        protected HtmlTableRow trSortDateSent;
        protected Label sortDMChecked;
        protected Button sortDM;
        protected Label sortDMDirD;
        protected Label sortDMDirA;
        protected HtmlTableRow trSortDateReceived;
        protected Label sortDPChecked;
        protected Button sortDP;
        protected Label sortDPDirD;
        protected Label sortDPDirA;
        protected HtmlTableRow trSortDateCancelled;
        protected Label sortDCaChecked;
        protected Button sortDCa;
        protected Label sortDCaDirD;
        protected Label sortDCaDirA;
        protected Label sortSubNameChecked;
        protected Button sortSubName;
        protected Label sortSubNameDirD;
        protected Label sortSubNameDirA;
        protected Label sortStatusChecked;
        protected Button sortStatus;
        protected Label sortStatusDirD;
        protected Label sortStatusDirA;
        protected Button btnAutoPublishEnable;
        protected Button btnAutoPublishDisable;
        protected Button btnCancelBtn;
        protected Button btnDoPublish;
        protected Button btnNewProjectBtn;
        protected Button btnRefreshBtn;
        protected Button btnExportDashboardBtn;
        protected Button btnCSVBtn;
        protected Button btnGetAllPagesBtn;
        /// <summary>
        /// View index 0 is the active submissions view and index 1 is history; Binddata, Getpanel
        /// and the menu handler all branch on ActiveViewIndex == 1.
        /// </summary>
        protected MultiView multiTabs;
        protected View view1;
        protected Label noSubmissions;
        protected Label noContentActive;
        /// <summary>
        /// Active-tab repeater. Each item template is expected to contain an "isSelected" checkbox
        /// and "pkid", "subgiud", "subissionName", "subname", "objectIcon", "statusIcon" and
        /// "dates" controls, which the handlers find by id.
        /// </summary>
        protected Repeater submissions;
        protected View view2;
        protected Label noHistory;
        protected Label noContentHistory;
        /// <summary>
        /// History-tab repeater. Each item must provide the "isSelected" checkbox and the "pkid"
        /// label that btnDoPublish_Click reads.
        /// </summary>
        protected Repeater history;
        protected HiddenField hiddenpagelink;
        protected Panel Panel1;
        protected Label Label3;
        /// <summary>
        /// Context filter. Binddata treats "2" as a site-wide query and "3" as the page-only query;
        /// other values use the default related-projects query.
        /// </summary>
        protected DropDownList lstContext;
        protected Label lblSearch;
        protected TextBox txtPageName;
        protected Label Label1;
        /// <summary>
        /// Source-language filter. Page_Load appends one item per target language after any items
        /// declared in markup, and btnClear1_Click resets it to index 0.
        /// </summary>
        protected DropDownList lstSource;
        protected HtmlTableRow tdStatus;
        protected Label lblStatus;
        /// <summary>
        /// Status filter for the active tab. ddlHistoryStatus replaces it on the history tab, and
        /// Getpanel shows only the one that applies.
        /// </summary>
        protected DropDownList ddlstatus;
        protected HtmlTableRow tdHistoryStatus;
        protected Label Label2;
        protected DropDownList ddlHistoryStatus;
        /// <summary>
        /// Page-type filter. Page_Load removes four commerce-related items when Commerce is not
        /// installed, and selects "4" for catalog content.
        /// </summary>
        protected HtmlTableRow tdPageType;
        protected Label lblPageType;
        protected DropDownList ddlPageType;
        protected Button filterGrid;
        protected Button clearValues1;


        /// <summary>
        /// Method to set the selectedid.
        /// </summary>
        /// <returns></returns>
        public string selectedId()
        {
            // Reads "contentId" first and then "id", so when both parameters are present "id"
            // wins.
            if (!String.IsNullOrEmpty(Request.Params["contentId"]))
            {
                _selectedId = Request.Params["contentId"];
            }
            if (!String.IsNullOrEmpty(Request.Params["id"]))
            {
                _selectedId = Request.Params["id"];
            }

            if (!String.IsNullOrWhiteSpace(_selectedId))
            {
                // Keeps only the part before the first comma, e.g. "42,17" becomes "42". A comma
                // at index 0 is left in place because the check is > 0.
                if (_selectedId.IndexOf(",") > 0)
                    _selectedId = _selectedId.Substring(0, _selectedId.IndexOf(","));
                // Storing the id in the text box lets later postbacks recover it at the fallback
                // below when the query parameters are absent.
                txtSelectedId.Text = _selectedId;
                return _selectedId;
            }

            // Postback fallback: with no usable query parameter, the id saved earlier in
            // txtSelectedId is returned.
            if (!String.IsNullOrWhiteSpace(txtSelectedId.Text))
            {
                _selectedId = txtSelectedId.Text;
                return _selectedId;
            }

            // Reaching this point means neither source gave an id, so the "no content" labels on
            // both tabs are shown and null is returned. Callers must handle null: Page_Load checks
            // for it, but Binddata passes the result straight to ContentReference.Parse.
            if (String.IsNullOrWhiteSpace(_selectedId))
            {
                noContentActive.Visible = true;
                noContentHistory.Visible = true;
            }
            else
            {
                noContentActive.Visible = false;
                noContentHistory.Visible = false;
            }

            return null;
        }

        /// <summary>
        /// Page Load Method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Header.DataBind();// call this so the episerevr header include the editor js 
            // Everything after the header binding runs inside this try, and any exception is only
            // logged, so the page still renders with whatever state was set before the failure.
            try
            {
                // Hidden first, then Getpanel sets the final visibility for the current tab, which
                // makes the CSV button visible again on the history tab.
                btnCSVBtn.Visible = false;
                Getpanel(false);
                

                // All loading below happens only on the first request; postbacks rely on control
                // state and on the handlers, which call Binddata themselves.
                if (!IsPostBack)
                {
                    string pageLinkString = selectedId();
                    if (String.IsNullOrWhiteSpace(pageLinkString))
                    {
                        noContentActive.Visible = true;
                        noContentHistory.Visible = true;
                    }
                    else
                    {
                        noContentActive.Visible = false;
                        noContentHistory.Visible = false;

                        // selectedId has already cut the id at the comma, so this branch only
                        // matters if that result still contains one. It keeps the text box in step
                        // with the id that is parsed.
                        if (pageLinkString.IndexOf(",") > 0)
                        {
                            pageLinkString = pageLinkString.Substring(0, pageLinkString.IndexOf(","));
                            txtSelectedId.Text = pageLinkString;
                        }

                        // Ids containing "CatalogContent" after their first character switch the
                        // page-type filter to "4" before the first binding.
                        if (pageLinkString.IndexOf("CatalogContent") > 0)
                            ddlPageType.SelectedValue = "4";

                        var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                        // PageReference.Parse throws on an id it cannot parse; that exception ends
                        // up in the catch below, and the page is then left unbound.
                        _content = contentRepository.Get<IContent>(PageReference.Parse(pageLinkString));
                        Manager.log((int)LogLevel.DEBUG, "Loading Dashboard", "Page_Load(" + (pageLinkString.IndexOf("CatalogContent") < 0) + "," + pageLinkString + "," + ((_content != null) ? _content.ContentLink.ToString() : "null") + ")");

                        // The configuration is read only here. Cancel is hidden when allowCancel
                        // is exactly "0", and isAllowCancel repeats that rule for the markup.
                        _config = Manager.getConfiguration();
                        if (_config.allowCancel != null && _config.allowCancel.Equals("0"))
                            btnCancelBtn.Visible = false;

                        if (!Manager.isCommerceInstalled())
                        {
                            // Removes items 6, 5, 4 and 3 from highest to lowest, so each removal
                            // leaves the lower indexes unchanged. The list must hold at least
                            // seven items for this to succeed.
                            ddlPageType.Items.RemoveAt(6);
                            ddlPageType.Items.RemoveAt(5);
                            ddlPageType.Items.RemoveAt(4);
                            ddlPageType.Items.RemoveAt(3);
                        }

                        //List supported languages in source language filter
                        List<LangMap> targetLanguages = Manager.getTargetLanguages();
                        // A null language list is skipped, leaving only the items declared in
                        // markup.
                        if (targetLanguages != null)
                        {
                            foreach (LangMap lang in targetLanguages)
                            {
                                ListItem item = new ListItem();
                                item.Text = lang.EPiLanguage;
                                item.Value = lang.EPiLanguageLocale;
                                lstSource.Items.Add(item);
                                lstSource.DataBind();
                            }
                        }

                        //Set the default sort values
                        _sortExpression = "createdDate";
                        // The default ordering is newest created first. It matches the visible
                        // createdDate descending marker set on the next two lines, which
                        // sortDC_Click reads on its first click.
                        _sortDirection = SortDirection.Descending;
                        sortDCDirD.Visible = true;
                        sortDCChecked.Visible = true;

                        // Loads the active tab (view index 0 on first load) using the defaults
                        // just set.
                        Binddata(false);
                    }
                }


            }
            catch (Exception ex)
            {
                Manager.log(LogLevel.ERROR, "Dashboard.Page_Load()", ex);
            }
        }
        /// <summary>
        /// The Menu Items moves between submissions "Active" and "Completed" rows.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void menuTabs_MenuItemClick(object sender, MenuEventArgs e)
        {
            try
            {
                // The menu item's value is the view index, so the menu values must be "0" and "1";
                // a non-numeric value throws and is logged by the catch.
                multiTabs.ActiveViewIndex = Int32.Parse(mymenuTabs.SelectedValue);
                // Filter visibility is updated for the new tab before the data is bound, so the
                // correct status filter is shown with the new rows.
                Getpanel(false);
                Binddata(false);

            }
            catch (Exception ex)
            {
                Manager.log(LogLevel.ERROR, "Dashboard.menuItemClick()", ex);
            }
        }

        /// <summary>
        /// Page-size change handler; it rebinds the current tab with allProjects false.
        /// GridView2_sizeChanged does the same.
        /// </summary>
        protected void GridView1_sizeChanged(object sender, EventArgs e)
        {
            Binddata();
        }

        protected void GridView2_sizeChanged(object sender, EventArgs e)
        {
            Binddata();
        }

        protected void btnDoPublish_Click(Object sender, EventArgs e)
        {
            // Walks every history row and publishes each checked one by the GUID in its "pkid"
            // label. Guid.Parse throws on malformed text, and nothing here catches it.
            for (int i = 0; i < history.Items.Count; i++)
            {
                if (((System.Web.UI.WebControls.CheckBox)history.Items[i].FindControl("isSelected")).Checked)
                {
                    string pkId = ((System.Web.UI.WebControls.Label)history.Items[i].FindControl("pkid")).Text;
                    PublishPage(Guid.Parse(pkId));
                }
            }
            // Rebinds afterwards so the rows show their new Published status.
            Binddata();
        }

        /// <summary>
        /// Publishes the content version linked to one job item and then marks the job Published
        /// under the current user name.
        /// </summary>
        private void PublishPage(Guid dataId)
        {
            string currentUser = Context.User.Identity.Name;
            TranslationJobItem targetData = Manager.getItemDataById(dataId);
            // epiVersion is the content version reference stored for the translation target; when
            // it is null nothing is published and only an INFO entry is logged.
            string epiVersion = targetData.epiVersion;
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            if (epiVersion != null)
            {
                ContentData targetContent = contentRepository.Get<ContentData>(ContentReference.Parse(epiVersion));
                // Items returned by the content repository are read-only, so a writable clone is
                // needed before they can be saved.
                targetContent = (ContentData)targetContent.CreateWritableClone();
                // SaveAction.Publish makes the version live, and AccessLevel.Publish is the access
                // level checked for the current user on that save.
                contentRepository.Save((IContent)targetContent, EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.Publish);
                // update target record
                Manager.SetLanguagePageStatus2(targetData.Id, TranslationStatus.Published, currentUser);
                Manager.log((int)LogLevel.DEBUG, "Content " + targetData.pageName + "(" + targetData.pageLink + ") Published", "PublishPage(" + dataId + ")");
            }
            else
            {
                Manager.log((int)LogLevel.INFO, "Could not find episerver version associated with this target", "PublishPage(" + dataId + ")");
            }


        }

        /// <summary>
        /// Downloads the history rows as a CSV file named Translation_History.csv, using the
        /// history status filter and the current language filter.
        /// </summary>
        private void CreateCSV()
        {
            // On postbacks _content is empty, so it is loaded again from the id. Note that
            // selectedId is called twice here and may update txtSelectedId or the no-content
            // labels each time.
            if (_content == null)
            {
                if (String.IsNullOrWhiteSpace(selectedId()))
                {
                    Manager.log((int)LogLevel.INFO, "Current page not set!", "Dashboard.CreateCSV()");
                }
                else
                {
                    var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                    _content = contentRepository.Get<IContent>(PageReference.Parse(selectedId()));
                }


            }

            System.Data.DataSet ds = null;

            // A null content link is passed when no id could be resolved; isPage is true unless
            // the saved id contains "CatalogContent".
            ds = Manager.ImportCSVData(((_content != null) ? _content.ContentLink : null), lstSource.SelectedValue.ToString(),
                                    Convert.ToInt32(ddlHistoryStatus.SelectedValue), 7, (txtSelectedId.Text.IndexOf("CatalogContent") < 0));

            // Any buffered page output and headers are cleared so the response body holds only the
            // CSV text.
            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            string fileName = "Translation_History";
            Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName + ".csv");
            Response.Charset = String.Empty;
            Response.Cache.SetCacheability(HttpCacheability.Public);
            Response.ContentType = "text/csv";

            System.IO.StringWriter writer = new System.IO.StringWriter();
            // Only the first table of the returned data set is written, with its columns in table
            // order.
            System.Data.DataTable table = ds.Tables[0].DefaultView.Table;
            System.Text.StringBuilder header = new System.Text.StringBuilder();
            foreach (System.Data.DataColumn column in table.Columns)
            {
                header.Append(column.ToString() + ",");
            }
            // Column names are joined with a trailing comma that Substring then removes, e.g.
            // "Name,Status," becomes "Name,Status". The table must therefore have at least one
            // column, and header names are not passed through CsvField.
            writer.WriteLine(header.ToString().Substring(0, header.Length - 1));
            foreach (System.Data.DataRow dataRow in table.Rows)
            {
                System.Text.StringBuilder line = new System.Text.StringBuilder();
                for (int col = 0; col < table.Columns.Count; col++)
                {
                    // Each value goes through CsvField before a comma is appended, and the last
                    // comma is cut in the same way as for the header.
                    line.Append(GeneralMethods.CsvField(dataRow.ItemArray[col].ToString()) + ",");
                }
                writer.WriteLine(line.ToString().Substring(0, line.Length - 1));
            }
            Response.Write(writer.ToString());
            // Response.End stops page processing here, so no page markup follows the CSV and no
            // later event code runs for this request.
            Response.End();
        }

        /// <summary>
        /// Same steps as CreateCSV but for the active tab: it calls ImportDashboardData with the
        /// active status filter and names the file "Active Submissions".
        /// </summary>
        private void ExportDashboard()
        {
            if (_content == null)
            {
                if (String.IsNullOrWhiteSpace(selectedId()))
                {
                    Manager.log((int)LogLevel.INFO, "Current page not set!", "Dashboard.ExportDashboard()");
                }
                else
                {
                    var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                    _content = contentRepository.Get<IContent>(PageReference.Parse(selectedId()));
                }


            }

            System.Data.DataSet ds = null;
            ds = Manager.ImportDashboardData(((_content != null) ? _content.ContentLink : null), lstSource.SelectedValue.ToString(),
                                    Convert.ToInt32(ddlstatus.SelectedValue), 7, (txtSelectedId.Text.IndexOf("CatalogContent") < 0));

            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            string fileName = "Active Submissions";
            Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName + ".csv");
            Response.Charset = String.Empty;
            Response.Cache.SetCacheability(HttpCacheability.Public);
            Response.ContentType = "text/csv";

            System.IO.StringWriter writer = new System.IO.StringWriter();
            System.Data.DataTable table = ds.Tables[0].DefaultView.Table;
            System.Text.StringBuilder header = new System.Text.StringBuilder();
            foreach (System.Data.DataColumn column in table.Columns)
            {
                header.Append(column.ToString() + ",");
            }
            writer.WriteLine(header.ToString().Substring(0, header.Length - 1));
            foreach (System.Data.DataRow dataRow in table.Rows)
            {
                System.Text.StringBuilder line = new System.Text.StringBuilder();
                for (int col = 0; col < table.Columns.Count; col++)
                {
                    line.Append(GeneralMethods.CsvField(dataRow.ItemArray[col].ToString()) + ",");
                }
                writer.WriteLine(line.ToString().Substring(0, line.Length - 1));
            }
            Response.Write(writer.ToString());
            Response.End();
        }

        /// <summary>
        /// Cancels one job according to its current status. Jobs waiting to send, ready for import
        /// or still sending go straight to Cancelled; jobs already Sent or SentAhead are marked
        /// ToCancel; any other status is left as it is without notice.
        /// </summary>
        private void CancelPage(Guid dataId)
        {
            TranslationStatus dataStatus = Manager.GetLanguagePageStatus2(dataId);
            switch (dataStatus)
            {
                case TranslationStatus.WaitingToSend:
                case TranslationStatus.ReadyForImport:
                case TranslationStatus.Sending:
                    Manager.SetLanguagePageStatus2(dataId, TranslationStatus.Cancelled, Context.User.Identity.Name);
                    break;
                case TranslationStatus.Sent:
                case TranslationStatus.SentAhead:
                    Manager.SetLanguagePageStatus2(dataId, TranslationStatus.ToCancel, Context.User.Identity.Name);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebinds the current tab for the selected content only, without the all-projects scope.
        /// </summary>
        protected void Binddata()
        {
            Binddata(false);
        }

        /// <summary>
        /// Method to BindData to the Activesubmission and Historysubmissions.
        /// </summary>
        /// <param name="allProjects"></param>
        protected void Binddata(bool allProjects)
        {
            try
            {
                // Every filter value is read from the controls at call time, so handlers must set
                // the controls before calling this method. Convert.ToInt32 throws on a non-numeric
                // value, and the catch at the end logs it.
                string language = lstSource.SelectedValue.ToString();
                int status = Convert.ToInt32(ddlstatus.SelectedValue);
                // On the history tab the history status list replaces the active status filter.
                if (multiTabs.ActiveViewIndex == 1)
                {
                    status = Convert.ToInt32(ddlHistoryStatus.SelectedValue);
                }
                int pageType = Convert.ToInt32(ddlPageType.SelectedValue);

                bool site = false;
                if (lstContext.SelectedValue == "2")
                    site = true;

                List<GridRow> dataHistory = null;
                List<GridRow> dataActive = null;
                // isPage is false when "CatalogContent" appears anywhere in the saved id; Manager
                // receives this to tell pages from catalog items.
                bool isPage = (txtSelectedId.Text.IndexOf("CatalogContent") < 0);
                if (multiTabs.ActiveViewIndex == 1)
                {
                    // Context "3" uses the page-only query, which takes neither allProjects nor
                    // the site flag. The boolean true after pageType asks for history rows, and
                    // the active branch passes false.
                    if (lstContext.SelectedValue == "3")
                        dataHistory = Manager.GetRelatedProjectsWithPage((_content != null) ? _content.ContentLink : ContentReference.Parse(selectedId()), language, status, pageType, true, txtPageName.Text, _sortExpression, _sortDirection, isPage);
                    else
                        dataHistory = Manager.GetRelatedProjects((_content != null) ? _content.ContentLink : ContentReference.Parse(selectedId()), language, status, pageType, true, txtPageName.Text, allProjects, _sortExpression, _sortDirection, isPage, site);

                    // An empty history hides the CSV button and shows the "no history" label.
                    if (dataHistory.Count == 0)
                    {
                        btnCSVBtn.Visible = false;
                        noHistory.Visible = true;
                    }
                    else
                    {
                        btnCSVBtn.Visible = true;
                        noHistory.Visible = false;
                    }

                    history.DataSource = dataHistory;
                    history.DataBind();
                    itemsCount.Text = "Displaying " + dataHistory.Count + " items";
                    // On the history tab only publishing applies, so the auto-publish and cancel
                    // buttons are hidden and the publish button is shown.
                    btnAutoPublishEnable.Visible = false;
                    btnAutoPublishDisable.Visible = false;
                    btnCancelBtn.Visible = false;
                    btnDoPublish.Visible = true;
                    trSortDateSent.Visible = false;
                    trSortDateReceived.Visible = true;
                    trSortDateCancelled.Visible = true;
                }
                else
                {
                    if (lstContext.SelectedValue == "3")
                        dataActive = Manager.GetRelatedProjectsWithPage((_content != null) ? _content.ContentLink : ContentReference.Parse(selectedId()), language, status, pageType, false, txtPageName.Text, _sortExpression, _sortDirection, isPage);
                    else
                        dataActive = Manager.GetRelatedProjects((_content != null) ? _content.ContentLink.ToPageReference() : ContentReference.Parse(selectedId()), language, status, pageType, false, txtPageName.Text, allProjects, _sortExpression, _sortDirection, isPage, site);

                    if (dataActive != null && dataActive.Count > 0)
                    {
                        noSubmissions.Visible = false;
                    }
                    else
                    {
                        noSubmissions.Visible = true;
                    }
                    submissions.DataSource = dataActive;
                    submissions.DataBind();
                    itemsCount.Text = "Displaying " + dataActive.Count + " items";
                    // On the active tab the auto-publish and cancel buttons are shown and publish
                    // is hidden, which reverses the history settings above.
                    btnAutoPublishEnable.Visible = true;
                    btnAutoPublishDisable.Visible = true;
                    btnCancelBtn.Visible = true;
                    btnDoPublish.Visible = false;
                    trSortDateSent.Visible = true;
                    trSortDateReceived.Visible = false;
                    trSortDateCancelled.Visible = false;
                }

                btnNewProjectBtn.Visible = true;//User can create a work even if there is nothing in sight
            }
            catch (Exception ex)
            {
                // Failures are logged with the scope flag and not rethrown, so the repeaters keep
                // whatever they last showed.
                Manager.log(LogLevel.ERROR, "Binddata(" + allProjects + ")", ex);
            }
        }



        /// <summary>
        /// Method to set Status Labels.
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        protected string GetLocalStatus(string status)
        {
            // Converts the numeric status text to its TranslationStatus name. A number with no
            // matching enum member returns the digits unchanged, and non-numeric text throws.
            TranslationStatus statusValue = (TranslationStatus)Int32.Parse(status);
            return statusValue.ToString();
        }

        protected bool GetLocalStatus2(string status)
        {
            // True only for status 1 or 4, the same two codes that get their own status icons in
            // submissions_ItemDataBound.
            if (Int32.Parse(status) == 4 || Int32.Parse(status) == 1)
                return true;
            return false;
        }

        protected bool isAllowCancel()
        {
            // Cancel is allowed unless allowCancel is exactly "0", and a null setting counts as
            // allowed. _config must have been loaded by Page_Load before this is called.
            if (_config.allowCancel == null || !_config.allowCancel.Equals("0"))
                return true;
            return false;
        }

        protected string GetLocalStatus(string status, string type)
        {
            // Rows of type "Block" (case-sensitive) get an empty status text; any other type is
            // converted as in the single-argument overload.
            if (type.Equals("Block"))
                return "";
            TranslationStatus statusValue = (TranslationStatus)Int32.Parse(status);
            return statusValue.ToString();
        }

        /// <summary>
        /// Switches the export button and the status filter row to the current tab. The allProjects
        /// argument appears only in the error log.
        /// </summary>
        protected void Getpanel(bool allProjects)
        {
            try
            {
                //if panel 1 is selected then hide status filter.
                if (multiTabs.ActiveViewIndex == 1)//History
                {
                    btnCSVBtn.Visible = true;
                    btnExportDashboardBtn.Visible = false;
                    tdStatus.Visible = false;
                    tdHistoryStatus.Visible = true;
                }
                else //Active
                {
                    btnCSVBtn.Visible = false;
                    btnExportDashboardBtn.Visible = true;
                    tdStatus.Visible = true;
                    tdHistoryStatus.Visible = false;
                    // The active status dropdown and its label are also made visible explicitly,
                    // in addition to the row that contains them.
                    ddlstatus.Visible = true;//Status visible only for Active Projects
                    lblStatus.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Manager.log(LogLevel.ERROR, "Getpanel(" + allProjects + ")", ex);
            }
        }

        protected void btnExportDashboard_Click(object sender, EventArgs e)
        {
            ExportDashboard();
        }

        protected void btnGetAllPages_Click(object sender, EventArgs e)
        {
            try
            {
                // Rebinds with allProjects true, so Manager is asked for the wider project scope
                // instead of the current content only.
                Binddata(true);
            }
            catch (Exception ex)
            {
                Manager.log(LogLevel.ERROR, "btnGetAllPages()", ex);
            }
        }

        protected void btnNewProject_Click(object sender, EventArgs e)
        {
            // Writes a script that opens the submission wizard in a new window for the current id.
            // The id is JavaScript-encoded before it goes into the quoted string, and the script
            // is written ahead of the page markup.
            Response.Write("<script language=javascript>var w=window.open('SubmissionWizard.aspx?id=" + HttpUtility.JavaScriptStringEncode(selectedId()) + "', '_blank', 'width=840,height=570,resizable=1,scrollbars=1');</script>");
        }

        protected void btnRefresh_Click(object sender, EventArgs e)
        {
            // The rebind runs before the name box is cleared, so this refresh still applies the
            // old name filter, and only later bindings use the empty value.
            Binddata();
            txtPageName.Text = "";
        }

        protected void btnCSV_Click(object sender, EventArgs e)
        {
            CreateCSV();
        }

        /// <summary>
        /// Reset filter to the default values and then re-bind the data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e" ></param>
        protected void btnClear1_Click(object sender, EventArgs e)
        {
            // The filters are reset before binding so the new list uses the defaults. The context
            // list lstContext is not reset.
            txtPageName.Text = "";
            lstSource.SelectedIndex = 0;
            ddlstatus.SelectedIndex = 0;
            ddlHistoryStatus.SelectedIndex = 0;
            ddlPageType.SelectedIndex = 0;
            Binddata();
        }

        protected void btnFilter_Click(object sender, EventArgs e)
        {
            Binddata();
        }

        /// <summary>
        /// Method to Check if submissons list, and Autopublish "true".
        /// </summary>
        protected void btnAutoPublishEnable_Click(object sender, EventArgs e)
        {
            // Sets AUTO_PUBLISH on each checked active row by its "pkid" GUID. checkedRow records
            // whether anything was selected, so the list is only rebound after a change and an
            // alert is shown otherwise.
            bool checkedRow = false;
            for (int i = 0; i < submissions.Items.Count; i++)
            {
                if (((CheckBox)submissions.Items[i].FindControl("isSelected")).Checked)
                {
                    checkedRow = true;

                    string pkId = ((Label)submissions.Items[i].FindControl("pkid")).Text;
                    Manager.updateAutoPublish(Guid.Parse(pkId), PostTranslationAction.AUTO_PUBLISH);
                }
            }
            if (checkedRow)
            {
                Binddata();
            }
            else
            {
                string message = "Please select page to enable AutoPublish.";
                string script = String.Format("<script>alert('{0}');</script>", message);
                // The startup script is registered under the key "Error" with the Page type; the
                // other bulk handlers use the same key, and only the first registration of that
                // key in a request is rendered.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "Error", script);
            }
        }

        /// <summary>
        /// Method to Check if submissons list, and Autopublish "False".
        /// </summary>
        protected void btnAutoPublishDisable_Click(object sender, EventArgs e)
        {
            // Same flow as the enable handler, but each checked row is set to
            // PostTranslationAction.NONE.
            bool checkedRow = false;
            for (int i = 0; i < submissions.Items.Count; i++)
            {
                if (((CheckBox)submissions.Items[i].FindControl("isSelected")).Checked)
                {
                    checkedRow = true;

                    string pkId = ((Label)submissions.Items[i].FindControl("pkid")).Text;
                    Manager.updateAutoPublish(Guid.Parse(pkId), PostTranslationAction.NONE);
                }
            }
            if (checkedRow)
            {
                Binddata();
            }
            else
            {
                string message = "Please select page to disable AutoPublish.";
                string script = String.Format("<script>alert('{0}');</script>", message);
                Page.ClientScript.RegisterStartupScript(typeof(Page), "Error", script);
            }

        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Passes each checked row to CancelPage, which may cancel it, mark it ToCancel or
            // leave it unchanged depending on its status.
            bool checkedRow = false;
            for (int i = 0; i < submissions.Items.Count; i++)
            {
                if (((CheckBox)submissions.Items[i].FindControl("isSelected")).Checked)
                {
                    checkedRow = true;

                    string dataId = ((Label)submissions.Items[i].FindControl("pkid")).Text;
                    CancelPage(Guid.Parse(dataId));
                }
            }
            if (checkedRow)
            {
                Binddata();
            }
            else
            {
                string message = "Please select page to Cancel.";
                string script = String.Format("<script>alert('{0}');</script>", message);
                Page.ClientScript.RegisterStartupScript(typeof(Page), "Error", script);
            }
        }


        /// <summary>
        /// ItemDataBind to set the content.
        /// </summary>
        protected void submissions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Runs for each bound item; the cast assumes every item bound here has a GridRow as
            // its DataItem.
            GridRow row = (GridRow)e.Item.DataItem;
            string pguid = null;
            int startRowSpace = 1;
            // Groups rows by submission by comparing this row's subgiud with the "subgiud" label
            // of the previous item, which is already in Items. For subgiud values A, A, B the name
            // is shown on the first and third rows and hidden on the second.
            if (e.Item.ItemIndex > 0)
            {
                try
                {
                    pguid = ((Label)((Repeater)sender).Items[e.Item.ItemIndex - startRowSpace].FindControl("subgiud")).Text;
                }
                catch (Exception ex)
                {
                    // If the previous item cannot be read, the error is logged and pguid stays
                    // null, so the submission name is shown.
                    Manager.log("EX:" + ex.Message);
                }
            }

            if (pguid != null)
            {
                if (pguid.Equals(row.subgiud.ToString()))
                {
                    e.Item.FindControl("subissionName").Visible = false;
                }
                else
                {
                    e.Item.FindControl("subissionName").Visible = true;
                }
            }
            else
            {
                e.Item.FindControl("subissionName").Visible = true;
            }

            ((Label)e.Item.FindControl("subname")).Text = HttpUtility.HtmlEncode(row.subname) + "<br><small>by " + HttpUtility.HtmlEncode(row.createdBy) + " on " + HttpUtility.HtmlEncode(row.createdDate) + ", from language " + HttpUtility.HtmlEncode(row.sourceLanguage) + "</small>";

            Label objectIcon = (Label)e.Item.FindControl("objectIcon");
            // Maps the row type to an icon class added to the label's existing classes: Page,
            // Block, Product and Node each get their own class, and any other type, or a missing
            // one, gets the unknown icon.
            if (row.pageType != null)
            {
                if (row.pageType.Equals("Page"))
                {
                    objectIcon.CssClass += " epi-iconObjectPage";
                }
                else if (row.pageType.Equals("Block"))
                {
                    objectIcon.CssClass += " epi-iconObjectSharedBlock";
                }
                else if (row.pageType.Equals("Product"))
                {
                    objectIcon.CssClass += " epi-iconObjectProduct";
                }
                else if (row.pageType.Equals("Node"))
                {
                    objectIcon.CssClass += " epi-iconObjectCategory";
                }
                else
                {
                    objectIcon.CssClass += " epi-iconObjectUnknown";
                }
            }
            else
            {
                objectIcon.CssClass += "epi-iconObjectUnknown";
            }

            Label statusIcon = (Label)e.Item.FindControl("statusIcon");
            // Maps status codes to indicator classes: 1 to 6, 4 to 4, 13 to 5, 14 to 1, 10 to 3
            // and 7 to 100. Every other code uses indicator 2.
            if (row.status == 1)
            {
                statusIcon.CssClass += " epi-statusIndicator6";
            }
            else if (row.status == 4)
            {
                statusIcon.CssClass += " epi-statusIndicator4";
            }
            else if (row.status == 13)
            {
                statusIcon.CssClass += " epi-statusIndicator5";
            }
            else if (row.status == 14)
            {
                statusIcon.CssClass += " epi-statusIndicator1";
            }
            else if (row.status == 10)
            {
                statusIcon.CssClass += " epi-statusIndicator3";
            }
            else if (row.status == 7)
            {
                statusIcon.CssClass += " epi-statusIndicator100";
            }
            else
            {
                statusIcon.CssClass += " epi-statusIndicator2";
            }

            Label dates = (Label)e.Item.FindControl("dates");
            // The created and due dates are always shown. Statuses 9, 10 and 14 add a received
            // date when one is present, status 14 also adds the cancel date, and status 4 adds the
            // sent date.
            dates.Text = "Created: " + row.createdDate;
            if (row.status == 9 ||
                row.status == 10 ||
                row.status == 14)
            {
                if (!String.IsNullOrWhiteSpace(row.receivedDate))
                    dates.Text += "<br>Received: " + row.receivedDate;
                if (row.status == 14)
                    dates.Text += "<br>Cancelled: " + row.cancelDate;
            }
            else if (row.status == 4)
            {
                dates.Text += "<br>Sent: " + row.sentDate;
            }
            dates.Text += "<br>Due: " + row.dueDate;
        }

        /// <summary>
        /// Method to clear sort checks.
        /// </summary>
        private void clearSortCheckes()
        {
            sortDCChecked.Visible = false;
            sortDCDirD.Visible = false;
            sortDCDirA.Visible = false;
            sortDPChecked.Visible = false;
            sortDPDirD.Visible = false;
            sortDPDirA.Visible = false;
            sortDCaChecked.Visible = false;
            sortDCaDirD.Visible = false;
            sortDCaDirA.Visible = false;
            sortDueDateChecked.Visible = false;
            sortDueDateDirD.Visible = false;
            sortDueDateDirA.Visible = false;
            sortNameChecked.Visible = false;
            sortNameDirD.Visible = false;
            sortNameDirA.Visible = false;
            sortStatusChecked.Visible = false;
            sortStatusDirD.Visible = false;
            sortStatusDirA.Visible = false;
            sortSubNameChecked.Visible = false;
            sortSubNameDirD.Visible = false;
            sortSubNameDirA.Visible = false;
            sortDMChecked.Visible = false;
            sortDMDirD.Visible = false;
            sortDMDirA.Visible = false;

        }

        /// <summary>
        /// Toggles the created-date sort. If the descending marker was visible, the order becomes
        /// ascending; otherwise, including when another column was active, it becomes descending,
        /// so the first click on a new column always sorts newest first. The other sort handlers
        /// follow the same pattern with their own column key.
        /// </summary>
        protected void sortDC_Click(object sender, EventArgs e)
        {
            _sortExpression = "createdDate";
            // The current direction is read from the label's visibility and not from
            // _sortDirection, because the field is not kept between postbacks.
            if (sortDCDirD.Visible)
            {
                clearSortCheckes();
                sortDCChecked.Visible = true;
                _sortDirection = SortDirection.Ascending;
                sortDCDirA.Visible = true;
                sortDCDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortDCChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortDCDirA.Visible = false;
                sortDCDirD.Visible = true;
            }
            Binddata();
        }
        /// <summary>
        /// Same toggle for the "receivedDate" column, shown as a sort option only on the history
        /// tab.
        /// </summary>
        protected void sortDP_Click(object sender, EventArgs e)
        {
            _sortExpression = "receivedDate";
            if (sortDPDirD.Visible)
            {
                clearSortCheckes();
                sortDPChecked.Visible = true; 
                _sortDirection = SortDirection.Ascending;
                sortDPDirA.Visible = true;
                sortDPDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortDPChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortDPDirA.Visible = false;
                sortDPDirD.Visible = true;
            }
            Binddata();
        }
        /// <summary>
        /// Same toggle for the "cancelDate" column, shown as a sort option only on the history tab.
        /// </summary>
        protected void sortDCa_Click(object sender, EventArgs e)
        {
            _sortExpression = "cancelDate";
            if (sortDCaDirD.Visible)
            {
                clearSortCheckes();
                sortDCaChecked.Visible = true;
                _sortDirection = SortDirection.Ascending;
                sortDCaDirA.Visible = true;
                sortDCaDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortDCaChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortDCaDirA.Visible = false;
                sortDCaDirD.Visible = true;
            }
            Binddata();
        }
        /// <summary>
        /// Same toggle for the "pageName" column.
        /// </summary>
        protected void sortName_Click(Object sender, EventArgs e)
        {
            _sortExpression = "pageName";
            if (sortNameDirD.Visible)
            {
                clearSortCheckes();
                sortNameChecked.Visible = true;
                _sortDirection = SortDirection.Ascending;
                sortNameDirA.Visible = true;
                sortNameDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortNameChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortNameDirA.Visible = false;
                sortNameDirD.Visible = true;
            }
            Binddata();
        }

        /// <summary>
        /// Same toggle for the "sentDate" column, shown as a sort option only on the active tab.
        /// </summary>
        protected void sortDM_Click(Object sender, EventArgs e)
        {
            _sortExpression = "sentDate";
            if (sortDMDirD.Visible)
            {
                clearSortCheckes();
                sortDMChecked.Visible = true;
                _sortDirection = SortDirection.Ascending;
                sortDMDirA.Visible = true;
                sortDMDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortDMChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortDMDirA.Visible = false;
                sortDMDirD.Visible = true;
            }
            Binddata();
        }

        /// <summary>
        /// Same toggle for the "DueDate" key, which is passed to Manager with exactly this
        /// capitalization.
        /// </summary>
        protected void sortDueDate_Click(object sender, EventArgs e)
        {
            _sortExpression = "DueDate";
            if (sortDueDateDirD.Visible)
            {
                clearSortCheckes();
                sortDueDateChecked.Visible = true;
                _sortDirection = SortDirection.Ascending;
                sortDueDateDirA.Visible = true;
                sortDueDateDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortDueDateChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortDueDateDirA.Visible = false;
                sortDueDateDirD.Visible = true;
            }
            Binddata();
        }
        /// <summary>
        /// Same toggle for the "subname" column.
        /// </summary>
        protected void sortSubName_Click(object sender, EventArgs e)
        {
            _sortExpression = "subname";
            if (sortSubNameDirD.Visible)
            {
                clearSortCheckes();
                sortSubNameChecked.Visible = true;
                _sortDirection = SortDirection.Ascending;
                sortSubNameDirA.Visible = true;
                sortSubNameDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortSubNameChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortSubNameDirA.Visible = false;
                sortSubNameDirD.Visible = true;
            }
            Binddata();
        }
        /// <summary>
        /// Same toggle for the "status" column, which orders rows by their numeric status code.
        /// </summary>
        protected void sortStatus_Click(object sender, EventArgs e)
        {
            _sortExpression = "status";
            if (sortStatusDirD.Visible)
            {
                clearSortCheckes();
                sortStatusChecked.Visible = true;
                _sortDirection = SortDirection.Ascending;
                sortStatusDirA.Visible = true;
                sortStatusDirD.Visible = false;
            }
            else
            {
                clearSortCheckes();
                sortStatusChecked.Visible = true;
                _sortDirection = SortDirection.Descending;
                sortStatusDirA.Visible = false;
                sortStatusDirD.Visible = true;
            }
            Binddata();
        }


    }

}
