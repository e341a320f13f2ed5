/*
 * Runs a translation dashboard with two tabs: active submissions in GridView1 and history in
 * GridView2, both filled by Manager.GetRelatedProjects from the filter controls. The content id is
 * read from the query string on the first request. That id, the sort state and the header checkbox
 * state are kept in ViewState, while the IContent is loaded again on each request. Paging,
 * sorting, filtering and page-size handlers change state and then call Binddata, which uses the
 * active tab to pick the grid and the status filter. Action buttons publish, cancel or save
 * auto-publish settings through Manager, and the two export buttons replace the response with a
 * CSV download.
 */
using System;
using log4net;
using EPiServer;
using EPiServer.Shell;
using System.Web;
using System.Collections.Generic;
using EPiServer.DataAbstraction;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using System.IO;
using System.Web.UI.WebControls;
using System.Data;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using TalbeRio.Connect;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;

namespace TalbeRio.Translation.ui
{
    /// <summary>
    /// The protected control fields must match the control IDs in the page markup. The
    /// ViewState-backed properties carry state between post-backs because a new page object is
    /// built for each request.
    /// </summary>
    public class PageTranslation : System.Web.UI.Page
    {
        /// <summary>
        /// Defaults to Ascending when nothing is stored yet, and doSorting toggles it.
        /// </summary>
        private SortDirection _sortDirection
        {
            get { return ViewState["_sortDirection"] != null ? (SortDirection)ViewState["_sortDirection"] : SortDirection.Ascending; }
            set { ViewState["_sortDirection"] = value; }
        }
        /// <summary>
        /// Null until the first sort, so the first click on any column counts as a new expression
        /// in doSorting.
        /// </summary>
        private string _sortExpression
        {
            get { return (string)ViewState["_sortExpression"]; }
            set { ViewState["_sortExpression"] = value; }
        }

        /// <summary>
        /// Holds the last seen state of the header auto-publish checkbox. It is false until stored,
        /// and Page_Load compares it with the posted state to detect a toggle.
        /// </summary>
        private bool _previousIsAll
        {
            get { return ViewState["_previousIsAll"] != null && (bool)ViewState["_previousIsAll"]; }
            set { ViewState["_previousIsAll"] = value; }
        }

        /// <summary>
        /// Static, so one configuration object is shared by every request and page instance. It is
        /// loaded only on a first (non-post-back) request and read again by isAllowCancel.
        /// </summary>
        private static GLConfiguration _config;


        /// <summary>
        /// Not persisted, so Page_Load, CreateCSV and ExportDashboard load it again from selectedId
        /// within each request.
        /// </summary>
        private EPiServer.Core.IContent _content = null;
        /// <summary>
        /// Content id from the query string on the first request, trimmed in Page_Load when it
        /// contains a comma.
        /// </summary>
        private string selectedId
        {
            get { return (string)ViewState["selectedId"]; }
            set { ViewState["selectedId"] = value; }
        }
        /// <summary>
        /// True when unset, so it only becomes false when the page was opened with a contentId
        /// parameter.
        /// </summary>
        private bool isCMS
        {
            get { return ViewState["isCMS"] == null || (bool)ViewState["isCMS"]; }
            set { ViewState["isCMS"] = value; }
        }

        protected HtmlForm form1;
        protected Label noContent;
        protected Panel panelButtons;
        protected Button btnNewProjectBtn;
        protected Button btnRefreshBtn;
        protected Button btnExportDashboardBtn;
        protected Button btnCSVBtn;
        protected Button btnGetAllPagesBtn;
        protected Panel pnlGetcount;
        protected Menu mymenuTabs;
        protected Panel Panel1;
        protected Label lblSearch;
        protected TextBox txtPageName;
        protected Label Label1;
        protected DropDownList lstSource;
        protected HtmlTableRow tdStatus;
        protected Label lblStatus;
        protected DropDownList ddlstatus;
        protected HtmlTableRow tdHistoryStatus;
        protected Label Label2;
        protected DropDownList ddlHistoryStatus;
        protected HtmlTableRow tdPageType;
        protected Label lblPageType;
        protected DropDownList ddlPageType;
        protected Button filterGrid;
        protected Button clearValues1;
        protected MultiView multiTabs;
        protected View view1;
        protected DropDownList gridSize1;
        protected GridView GridView1;
        protected Button btnCancelBtn;
        protected Button btnAutoPublishButton;
        protected View view2;
        protected DropDownList gridSize2;
        protected GridView GridView2;
        protected Button btnDoPublish;
        protected HiddenField hiddenpagelink;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            Page.Header.DataBind();
            try
            {
                // Page sizes are reapplied from the size dropdowns on every request before any
                // binding, so a size change is already in effect when the sizeChanged handlers
                // rebind. Base 10 parsing is used.
                GridView2.PageSize = Convert.ToInt32(gridSize2.SelectedValue, 10);
                GridView1.PageSize = Convert.ToInt32(gridSize1.SelectedValue, 10);

                // The CSV button starts hidden on each request, and Getpanel and Binddata turn it
                // back on for the history tab.
                btnCSVBtn.Visible = false;
                Getpanel(false);

                if (!Page.IsPostBack)
                {

                    // A contentId parameter takes precedence over id. It also marks the request as
                    // non-CMS and preselects the fourth page-type entry.
                    if (!string.IsNullOrEmpty(Request.Params["contentId"]))
                    {
                        selectedId = Request.Params["contentId"];
                        isCMS = false;
                        ddlPageType.SelectedIndex = 3;
                    }
                    else
                    {
                        selectedId = Request.Params["id"];
                        isCMS = true;
                    }


                    // When a comma appears after the first character, only the text before the
                    // last comma is kept. For example, "12,3" becomes "12" and "12,3,4" becomes
                    // "12,3".
                    if (selectedId != null && selectedId.IndexOf(",") > 0)
                    {
                        selectedId = selectedId.Substring(0, selectedId.LastIndexOf(","));
                    }
                    // Shows the no-content message and hides the buttons and the count panel when
                    // no id was supplied.
                    if (string.IsNullOrWhiteSpace(selectedId))
                    {
                        noContent.Visible = true;
                        panelButtons.Visible = false;
                        pnlGetcount.Visible = false;
                    }

                    _content = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(PageReference.Parse(selectedId));
                    Manager.log(Manager.LEVEL_INFO, "Loading Dashboard", "Page_Load(" + isCMS.ToString() + "," + selectedId + "," + (_content != null ? _content.ContentLink.ToString() : "null") + ")");

                    _config = Manager.getConfiguration();
                    // Only the exact value "0" disables cancelling, which hides both the Cancel
                    // button and the grid column whose header text is "Cancel".
                    if(_config.allowCancel != null && _config.allowCancel.Equals("0")) {
                        btnCancelBtn.Visible = false;
                        // remove the cancel column from the grid
                        foreach (DataControlField column in GridView1.Columns)
                        {
                            if ("Cancel".Equals(column.HeaderText))
                            {
                                column.Visible = false;
                                break;
                            }
                        }
                    }

                    if (!Manager.isCommerceInstalled())
                    {
                        // Items are removed from the highest index down so that each removal does
                        // not shift the indices still to be removed. Entries 3 to 6 are dropped
                        // when Commerce is not installed.
                        ddlPageType.Items.RemoveAt(6);
                        ddlPageType.Items.RemoveAt(5);
                        ddlPageType.Items.RemoveAt(4);
                        ddlPageType.Items.RemoveAt(3);
                    }

                    // Adds one filter item per target language, showing EPiLanguage and posting
                    // EPiLanguageLocale as the value that Binddata passes to Manager.
                    List<LangMap> tlangs = Manager.getTargetLanguages();
                    if(tlangs != null) {
                        foreach (LangMap lm in tlangs)
                        {
                            ListItem li = new ListItem();
                            li.Text = lm.EPiLanguage;
                            li.Value = lm.EPiLanguageLocale;
                            lstSource.Items.Add(li);
                            lstSource.DataBind();
                        }
                    }
                    Binddata(false);
                }
                else
                {
                    Guid gid = Guid.Empty;
                    bool updateAll = false;
                    // we only activate on the first tab
                    if (multiTabs.ActiveViewIndex == 0 && (GridView1.HeaderRow != null) && (GridView1.HeaderRow.FindControl("chkAllAutoPublish") != null))
                    {
                        // checkbox functionality 
                        bool isAll = ((CheckBox)GridView1.HeaderRow.FindControl("chkAllAutoPublish")).Checked;

                        // When the header checkbox changed since the last request, its state is
                        // written to every row; otherwise each row's own checkbox state is saved.
                        if (isAll != _previousIsAll)
                        {
                            updateAll = true;
                            _previousIsAll = isAll;
                        }

                        foreach (GridViewRow row in GridView1.Rows)
                        {
                            gid = Guid.Parse(GridView1.DataKeys[row.RowIndex].Value.ToString());
                            if (updateAll)
                            {
                                Manager.updateAutoPublish(gid, isAll ? PostTranslationAction.AUTO_PUBLISH : PostTranslationAction.NONE);
                            }
                            else
                            {
                                CheckBox cb = (CheckBox)row.FindControl("chkAutoPublish");
                                if (Manager.updateAutoPublish(gid, cb.Checked ? PostTranslationAction.AUTO_PUBLISH : PostTranslationAction.NONE))
                                {
                                    // The row loop stops at the first row for which
                                    // updateAutoPublish returns true, so later rows are not saved
                                    // in this request.
                                    break;
                                }
                            }
                        }
                    }
                    // Reloads the content on each post-back because the field is not kept in
                    // ViewState.
                    if (!string.IsNullOrWhiteSpace(selectedId))
                    {
                        _content = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(PageReference.Parse(selectedId));
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions during loading are only logged, so the page still renders with
                // whatever state was set before the failure.
                Manager.log(Manager.LEVEL_ERROR, "PageTranslation.Page_Load()", ex);
            }

        }

        /// <summary>
        /// Finds the row from the clicked LinkButton's naming container and expands its data key
        /// into item ids with Manager.getItemDatasFromOtherItem. Each of those ids is passed to
        /// CancelPage before the grid is rebound.
        /// </summary>
        protected void btn_cancelSubmissionClick (object sender, System.EventArgs e) 
        {
            Manager.log(Manager.LEVEL_DEBUG, "cancel", "btn_cancelSubmissionClick()");
            GridViewRow  row = ((LinkButton)sender).NamingContainer as GridViewRow ;
            string id = GridView1.DataKeys[row.RowIndex].Value.ToString();
            Manager.log(Manager.LEVEL_DEBUG, "cancel " + id, "btn_cancelSubmissionClick()");
            foreach(Guid dataId in Manager.getItemDatasFromOtherItem(Guid.Parse(id))) {
                Manager.log(Manager.LEVEL_DEBUG, "cancelling " + dataId, "btn_cancelSubmissionClick()");
                CancelPage(dataId);
            }
            Binddata();
        }

        protected void GridView1_DataBound1 (object sender, System.EventArgs e) 
        {
			// Merges the first six cells of consecutive rows that share the same "subgiud" label
			// text. Walking up from the second-to-last row lets the spans build up. For example,
			// with rows 0 to 2 equal, row 1 gets RowSpan 2 and row 2's cells are hidden, then row
			// 0 gets 2 + 1 = 3 and row 1's cells are hidden.
			for (int rowIndex = GridView1.Rows.Count - 2; rowIndex >= 0; rowIndex--) 
			{
				GridViewRow gridViewRow = GridView1.Rows[rowIndex];
				GridViewRow previousGridViewRow = GridView1.Rows[rowIndex + 1];
                if (((Label)(gridViewRow.Cells[0].FindControl("subgiud"))).Text.Equals(((Label)(previousGridViewRow.Cells[0].FindControl("subgiud"))).Text)) {
                    for (int i = 0; i < 6; i++) {
                        // A RowSpan below 2 means the row beneath is not yet merged, so the pair
                        // starts at 2.
                        if (previousGridViewRow.Cells[i].RowSpan < 2) {
				            gridViewRow.Cells[i].RowSpan = 2;
                        } else {					
				            gridViewRow.Cells[i].RowSpan = previousGridViewRow.Cells[i].RowSpan + 1;
                        }
			            previousGridViewRow.Cells[i].Visible = false;
                    }
                }
			}
        }

        protected void GridView2_Sorting (object sender, System.Web.UI.WebControls.GridViewSortEventArgs e) 
        {
            doSorting(e);
        }

        protected void GridView1_Sorting (object sender, System.Web.UI.WebControls.GridViewSortEventArgs e) 
        {
            doSorting(e);
        }

        /// <summary>
        /// Clicking the same column again toggles the direction, while a new column starts at
        /// Descending. Trace: first click on column A (expression still null) gives Descending, a
        /// second click on A gives Ascending, and a third gives Descending again.
        /// </summary>
        private void doSorting(GridViewSortEventArgs e) {
            if (e.SortExpression.Equals(_sortExpression)) {
                if (SortDirection.Ascending.Equals(_sortDirection)) {
                    _sortDirection = SortDirection.Descending;
                } else {
                    _sortDirection = SortDirection.Ascending;
                }
            } else {
                _sortDirection = SortDirection.Descending;
                _sortExpression = e.SortExpression;
            }
            Binddata();
        }

        protected void menuTabs_MenuItemClick(object sender, MenuEventArgs e) 
        {               
            try 
            {              
                // The selected menu value is the view index. Panels are reset for that tab and the
                // grid is bound with allProjects false.
                multiTabs.ActiveViewIndex = int.Parse(mymenuTabs.SelectedValue);
                Getpanel(false);
                Binddata(false);
            } catch (Exception ex) {
                Manager.log(Manager.LEVEL_ERROR, "PageTranslation.menuItemClick()", ex);
            }
        }

        protected void GridView1_RowDataBound(Object sender, GridViewRowEventArgs e) {}

protected void GridView1_sizeChanged(Object sender, EventArgs e)
    {
        // The page size was already taken from the dropdown in Page_Load, so rebinding is enough.
        Binddata();
    }

    protected void GridView2_sizeChanged(Object sender, EventArgs e)
    {
        Binddata();
    } 
       


    protected void GridView1_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    { 
        // PageIndex is set before Binddata so that the bind shows the requested page.
        GridView1.PageIndex = e.NewPageIndex;
        Binddata();
    }

    protected void GridView2_PageIndexChanging(Object sender, GridViewPageEventArgs e)
    {
        GridView2.PageIndex = e.NewPageIndex;
        Binddata();
    }    

    protected void GridView1_SelectedIndexChanged(Object sender, EventArgs e) {}

    protected void btnDoPublish_Click (object sender, System.EventArgs e) 
    {      
        // Publishes each history row whose chkDoPublish box is ticked, using the DataKeys entry at
        // the same index as the row's job item id.
        for (int i = 0; i < GridView2.Rows.Count; i++) 
        {
            if (((CheckBox)(GridView2.Rows[i].Cells[0].FindControl("chkDoPublish"))).Checked) {
                PublishPage(Guid.Parse(GridView2.DataKeys[i].Value.ToString()));
            }
        }
        Binddata();
    }

    /// <summary>
    /// Loads the job item and fetches the content version named by its epiVersion. It saves a
    /// writable clone with SaveAction.Publish, which requires Publish access, and then records the
    /// Published status under the current user's name. With no epiVersion, only a warning is logged
    /// and the status is left unchanged.
    /// </summary>
    private void PublishPage(Guid dataId) 
    {
        string currentUser = Context.User.Identity.Name;
        TranslationJobItem data = Manager.getItemDataById(dataId);
        string epiVersion = data.epiVersion;

        IContentRepository contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

        if(epiVersion != null) {
            //Get the author version
            ContentData d = contentRepository.Get<ContentData>(ContentReference.Parse(epiVersion));

            //Clone the translated version and save it (publish)
            d = (ContentData)d.CreateWritableClone();
            contentRepository.Save((IContent)d, EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.Publish);

            Manager.SetLanguagePageStatus2(data.Id, TranslationStatus.Published, currentUser);
            Manager.log(Manager.LEVEL_INFO, "Content " + data.pageName + "(" + data.pageLink + ") Published", "PublishPage(" + dataId + ")");
        } else {
            Manager.log(Manager.LEVEL_WARN, "Could not find episerver version associated with this target", "PublishPage(" + dataId + ")");
        }
    }

    /// <summary>
    /// Streams the history data as a download named Translation_History.csv, filtered by the
    /// selected language and history status. Response.End stops the request after the write, so no
    /// page markup follows.
    /// </summary>
    private void CreateCSV()
    {
        // Loads _content here if Page_Load left it null. If it is still null, Manager receives a
        // null content link.
        if (_content == null)
        {
            if (string.IsNullOrWhiteSpace(selectedId))
            {
                Manager.log(Manager.LEVEL_WARN, "Current page not set!", "PageTranslation.CreateCSV()");
            }
            else
            {
                _content = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(PageReference.Parse(selectedId));
            }
        }

        DataSet ds = Manager.ImportCSVData(_content != null ? _content.ContentLink : null, lstSource.SelectedValue.ToString(), Convert.ToInt32(ddlHistoryStatus.SelectedValue), 7, isCMS);
        Response.Clear();
        Response.ClearContent();
        Response.ClearHeaders();
        string FileName = "Translation_History";
        Response.AddHeader("Content-Disposition", "attachment;filename=" + FileName + ".csv");
        Response.Charset = string.Empty;
        Response.Cache.SetCacheability(HttpCacheability.Public);
        Response.ContentType = "text/csv";
        System.IO.StringWriter sw = new System.IO.StringWriter();
        System.Data.DataTable dt = ds.Tables[0].DefaultView.Table;
        string rowString = string.Empty;
        int i = 0;
        int j = 0;

        //add header row
        for (j = 0; j <= (dt.Columns.Count - 1); j++)
        {
            // Column names are written as they are, and only data fields pass through
            // GeneralMethods.CsvField.
            rowString += dt.Columns[j].ToString() + ",";
        }
        // Drops the trailing comma left by the loop, so "A,B," becomes "A,B".
        rowString = rowString.Substring(0, rowString.Length - 1);
        sw.WriteLine(rowString);
        //add rows
        for (i = 0; i <= (dt.Rows.Count - 1); i++)
        {
            rowString = string.Empty;
            for (j = 0; j <= (dt.Columns.Count - 1); j++)
            {
                rowString += GeneralMethods.CsvField(dt.Rows[i].ItemArray[j].ToString()) + ",";
            }
            rowString = rowString.Substring(0, rowString.Length - 1);
            sw.WriteLine(rowString);
        }
        Response.Write(sw.ToString());
        Response.End();
    }

    /// <summary>
    /// Produces the same CSV layout as CreateCSV, but from ImportDashboardData with the active-tab
    /// status filter and the file name "Active Submissions.csv".
    /// </summary>
    private void ExportDashboard()
    {
        if (_content == null)
        {
            if (string.IsNullOrWhiteSpace(selectedId))
            {
                Manager.log(Manager.LEVEL_WARN, "Current page not set!", "PageTranslation.ExportDashboard()");
            }
            else
            {
                _content = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(PageReference.Parse(selectedId));
            }
        }


        DataSet ds = Manager.ImportDashboardData(_content != null ? _content.ContentLink : null, lstSource.SelectedValue.ToString(), Convert.ToInt32(ddlstatus.SelectedValue), 7, isCMS);
        Response.Clear();
        Response.ClearContent();
        Response.ClearHeaders();
        string FileName = "Active Submissions";
        Response.AddHeader("Content-Disposition", "attachment;filename=" + FileName + ".csv");
        Response.Charset = string.Empty;
        Response.Cache.SetCacheability(HttpCacheability.Public);
        Response.ContentType = "text/csv";
        System.IO.StringWriter sw = new System.IO.StringWriter();
        System.Data.DataTable dt = ds.Tables[0].DefaultView.Table;
        string rowString = string.Empty;
        int i = 0;
        int j = 0;

        //add header row
        for (j = 0; j <= (dt.Columns.Count - 1); j++)
        {
            rowString += dt.Columns[j].ToString() + ",";
        }
        rowString = rowString.Substring(0, rowString.Length - 1);
        sw.WriteLine(rowString);
        //add rows
        for (i = 0; i <= (dt.Rows.Count - 1); i++)
        {
            rowString = string.Empty;
            for (j = 0; j <= (dt.Columns.Count - 1); j++)
            {
                rowString += GeneralMethods.CsvField(dt.Rows[i].ItemArray[j].ToString()) + ",";
            }
            rowString = rowString.Substring(0, rowString.Length - 1);
            sw.WriteLine(rowString);
        }
        Response.Write(sw.ToString());
        Response.End();
    }

    /// <summary>
    /// Sent and SentAhead items move to ToCancel, while WaitingToSend, ReadyForImport and Sending
    /// items become Cancelled at once. Any other status leaves the item unchanged. The status is
    /// read from Manager, not from the grid.
    /// </summary>
    private void CancelPage(Guid dataId)
    {
        TranslationJobItem data = Manager.getItemDataById(dataId);
        TranslationStatus status = Manager.GetLanguagePageStatus2(data.Id);
        switch(status) {
            case TranslationStatus.Sent:
            case TranslationStatus.SentAhead:
                Manager.SetLanguagePageStatus2(data.Id, TranslationStatus.ToCancel, Context.User.Identity.Name);
                break;
            case TranslationStatus.WaitingToSend:
            case TranslationStatus.ReadyForImport:
            case TranslationStatus.Sending:
                Manager.SetLanguagePageStatus2(data.Id, TranslationStatus.Cancelled, Context.User.Identity.Name);
                break;
        }
    }

    private void AutoPublishPage(Guid dataId, bool status)
    {
        Manager.getItemDataById(dataId);
    }

    private void DeletePage(Guid dataId)
    {
        string currentUser = Context.User.Identity.Name;
        TranslationJobItem data = Manager.getItemDataById(dataId);
        Manager.SetLanguagePageStatus2(data.Id, TranslationStatus.Cancelled, currentUser);
    }

    /// <summary>
    /// GridView1.ToolTip serves as the persisted scope flag. "ALL", set by btnGetAllPages_Click,
    /// means all projects; anything else, such as "TOP3" from btnRefresh_Click or an empty value,
    /// means not.
    /// </summary>
    protected void Binddata ()
    {
        if(GridView1.ToolTip.Equals("ALL")) {
            Binddata(true);
        } else {
            Binddata(false);
        }
    }
    /// <summary>
    /// On the history tab (view index 1), the history status filter replaces the active one and
    /// GridView2 is bound; otherwise GridView1 is bound. A null _content passes a null link and
    /// true as the last argument.
    /// </summary>
    protected void Binddata (bool allProjects)
    {
        try 
        {
            string sl = lstSource.SelectedValue.ToString();
            int status = Convert.ToInt32(ddlstatus.SelectedValue);
            if (multiTabs.ActiveViewIndex == 1)
            {
                status = Convert.ToInt32(ddlHistoryStatus.SelectedValue);
            }
            int pageType = Convert.ToInt32(ddlPageType.SelectedValue);
            List<GridRow> count = null,count2 = null;
            if (multiTabs.ActiveViewIndex == 1)
            {
                count=Manager.GetRelatedProjects(_content != null ? _content.ContentLink : null, sl, status,pageType, true,txtPageName.Text, allProjects, _sortExpression, _sortDirection, isCMS, _content == null);                
                GridView2.DataSource = count;
                GridView2.DataBind();
                pnlGetcount.Visible = true;
                // CSV export is offered only when the history query returned rows.
                if (count.Count <= 0)
                {
                    btnCSVBtn.Visible = false;
                }
                else
                {
                    btnCSVBtn.Visible = true;
                }
            }
            else
            {
                // The active tab passes the content link converted to a PageReference.
                count2 = Manager.GetRelatedProjects(_content != null ? _content.ContentLink.ToPageReference() : null, sl, status, pageType, false, txtPageName.Text, allProjects, _sortExpression, _sortDirection, isCMS, _content == null);
                if (count2.Count > 0)
                {
                    pnlGetcount.Visible = true;
                    GridView1.DataSource = count2;
                    GridView1.DataBind();
                }
                else
                {
                    // An empty result binds null, which leaves GridView1 with no rows.
                    GridView1.DataSource = null;
                    GridView1.DataBind();
                }
            }
            if ((count2 != null && count2.Count > 0) || (count != null && count.Count > 0))
            {
                pnlGetcount.Visible = true;
            }
            btnNewProjectBtn.Visible = true;
        }
        catch (Exception ex) 
        {
            // Errors are only logged, and the grids keep whatever they were last bound to.
            Manager.log(Manager.LEVEL_ERROR, "Binddata(" + allProjects.ToString() + ")", ex);            
        }
    }
    /// <summary>
    /// Converts the numeric status text to the TranslationStatus name. int.Parse throws on
    /// non-numeric text, and an undefined value prints as its number.
    /// </summary>
    protected string GetLocalStatus (string status) 
    {
        return ((TranslationStatus) int.Parse(status)).ToString();
    }

    protected bool GetLocalStatus2 (string status) 
    {
        if (int.Parse(status) == 4 || int.Parse(status)==1)
            return true;
        else
            return false;
    }     
    /// <summary>
    /// Reads the static configuration loaded on the first request. Cancelling is allowed for any
    /// value other than "0", or when no value is set.
    /// </summary>
    protected bool isAllowCancel () 
    {
        return _config.allowCancel == null || !_config.allowCancel.Equals("0");
    }

    /// <summary>
    /// Rows of type "Block" show no status text.
    /// </summary>
    protected string GetLocalStatus (string status, string type) 
    {
        if (type.Equals("Block")) {
            return "";
        } else {
            return ((TranslationStatus) int.Parse(status)).ToString();
        }
    } 

    /// <summary>
    /// Switches filters and export buttons for the active tab. The history tab shows the CSV export
    /// and the history status filter, and the active tab shows the dashboard export and the status
    /// filter. The argument is used only in the error log.
    /// </summary>
    protected void Getpanel(bool allProjects)
    {
        try
        {
            if (multiTabs.ActiveViewIndex == 1)
            {
                btnCSVBtn.Visible = true;
                btnExportDashboardBtn.Visible = false;
                tdStatus.Visible = false;
                tdHistoryStatus.Visible = true;
            }
            else
            {
                btnCSVBtn.Visible = false;
                btnExportDashboardBtn.Visible = true;
                tdStatus.Visible = true;
                tdHistoryStatus.Visible = false;
                ddlstatus.Visible = true;
                lblStatus.Visible = true;
            }
        }
        catch (Exception ex)
        {
            Manager.log(Manager.LEVEL_ERROR, "Getpanel(" + allProjects.ToString() + ")", ex);
        }
    }

    protected void btnExportDashboard_Click(object sender, EventArgs e)
    {
        ExportDashboard();
    }
    protected void btnGetAllPages_Click(object sender, EventArgs e)
    {
        try {
            // Stores the all-projects scope in the ToolTip so that later rebinds through
            // Binddata() keep it.
            GridView1.ToolTip = "ALL";
            Binddata(true);
        } catch(Exception ex) {
            Manager.log(Manager.LEVEL_ERROR, "btnGetAllPages()", ex);            
        }
    }

    protected void btnNewProject_Click(object sender, EventArgs e)
    {
        // Emits a script that opens EditProject.aspx for the selected id in a new window. The id
        // is JavaScript-encoded because it sits inside a script string literal, and Response.Write
        // places the script ahead of the page markup.
        string script = "<script language=javascript>"
            + "var w=window.open('EditProject.aspx?id=" + HttpUtility.JavaScriptStringEncode(selectedId) + "'"
            + ", '_blank', 'width=840,height=570,resizable=1,scrollbars=1');"
            + "</script>";
        Response.Write(script);
    }
    protected void btnRefresh_Click (object sender, EventArgs e)
    {
        // Resets the scope flag. The search box is cleared after binding, so this bind still uses
        // the text entered before.
        GridView1.ToolTip = "TOP3";
        Binddata(false);
        txtPageName.Text="";
    }
    protected void btnCSV_Click (object sender, EventArgs e)
    {
        CreateCSV();
    }

    protected void btnClear1_Click (object sender, EventArgs e)
    {
        // reset values
        txtPageName.Text = "";
        // Each filter goes back to its first item and the bind uses allProjects false directly.
        // Later rebinds through Binddata() still follow the ToolTip flag.
        lstSource.SelectedIndex = 0;
        ddlstatus.SelectedIndex = 0;
        ddlHistoryStatus.SelectedIndex = 0;
        ddlPageType.SelectedIndex = 0;

 // update grid

        Binddata(false);
    }

    protected void btnFilter_Click (object sender, EventArgs e)
    {

 // update grid

        Binddata();
    }

    protected void btnAutoPublish_Click (object sender, EventArgs e)
    {
        // Saves every row's chkAutoPublish state, with checked as AUTO_PUBLISH and unchecked as
        // NONE. No rebind follows.
        for (int i = 0; i < GridView1.Rows.Count; i++)
        {
            CheckBox cb = (CheckBox)(GridView1.Rows[i].Cells[0].FindControl("chkAutoPublish"));
            Manager.updateAutoPublish(Guid.Parse(GridView1.DataKeys[i].Value.ToString()), cb.Checked ? PostTranslationAction.AUTO_PUBLISH : PostTranslationAction.NONE);
        }
    }

    protected void btnCancel_Click (object sender, EventArgs e)
    {
      bool flag =false;
        int i;
        // The first pass only checks whether any chkCancel box is ticked. With none ticked, an
        // alert script is registered and nothing is cancelled.
        for (i = 0; i < GridView1.Rows.Count; i++) 
        {

            if (((CheckBox)(GridView1.Rows[i].Cells[0].FindControl("chkCancel"))).Checked) 
            {
                flag = true;
            }
        }
        if (flag) {
            int j;
            for (j=0; j < GridView1.Rows.Count; j++) 
            {
                if (((CheckBox)(GridView1.Rows[j].Cells[0].FindControl("chkCancel"))).Checked) 
                {                    
                    CancelPage(Guid.Parse(GridView1.DataKeys[j].Value.ToString()));
                }
            }
           Binddata(false);
        } else {
            string err = "Please select page to Cancel.";
            string script = string.Format("<script>alert('{0}');</script>", err);
            Page.ClientScript.RegisterStartupScript(typeof(Page), "Error", script);
        }
    }
}
}
