/*
 * Code-behind for an iframe gadget in the EPiServer edit UI. On first load it checks the user
 * against a comma-separated role list from the DDS configuration. Users without a matching role
 * see only the no-access label. For users with a role, it shows the project and dashboard buttons
 * only for localizable content that is not the catalog root, the CMS root page or the waste
 * basket. It also stores the content id in a text box, so the postback click handlers can read it
 * back. Those handlers either write script that opens a popup window or stream dashboard data as a
 * CSV download.
 */
using System;

using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;

using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;

using EPiServer.Shell.ViewComposition;

using EPiServer.ServiceLocation;

using TalbeRio.Translation.Common;
using Mediachase.Commerce.Catalog;
using EPiServer.Security;

using TalbeRio.Commerce;
using System.IO;

namespace TalbeRio.Commerce.ui
{
    /// <summary>
    /// ReloadOnContextChange reloads the gadget when the edited content changes, so Page_Load runs
    /// again for the new item.
    /// </summary>
    [IFrameComponent(Url = "views/ui/CommGadget.aspx", Title = "TalbeRio Commerce", ReloadOnContextChange = true, SortOrder = 100, Categories = "content", MaxHeight = 0)]
	public class CommGadget : System.Web.UI.Page
	{
		/// <summary>
		/// Set only during the initial load; click handlers read the id from currentContent
		/// instead, because a new page instance serves each postback.
		/// </summary>
		private string id;

        protected HtmlHead Head1;
        protected HtmlForm Form1;
        protected TextBox currentContent;
        protected Label notLocalizable;
        protected Label noAccess;
        protected Button viewDashboard;
        protected Button viewDashboard2;
        protected Button btnNewProjectBtn;
        protected Button btnExportDashboardBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip all access and content checks and rely on the text box filled here.
            if (!IsPostBack)
            {
                try
                {
                    GLConfiguration config = DDSController.getConfiguration();
                    bool bHasAccess = false;
                    // If the configuration or its role list is null, no visibility is changed at
                    // all and the controls keep their markup defaults.
                    if ((config != null && config.grantedRoles2 != null))
                    {
                        // Empty entries are dropped, so "a,,b" gives two roles; entries are not
                        // trimmed, so spaces stay part of the role name.
                        string[] roles = config.grantedRoles2.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string role in roles) {
                            try {
				                // Either the HTTP context user or the EPiServer principal may hold
				                // the role; the first match ends the loop. A failing check on one
				                // role is logged and the next role is tried.
				                if (Context.User.IsInRole(role) || PrincipalInfo.CurrentPrincipal.IsInRole(role)) {
                                    bHasAccess = true;
                                    Logger.log(Logger.LEVEL_DEBUG, "User " + Context.User.Identity.Name + " has role " + role, "GadgetLoad");
                                    break;
				                }
                            } catch(Exception e2) {
                                Logger.log(Logger.LEVEL_WARN, "Problem checking role "+ role + ". EX1:" + e2.Message, "ComGadget.pageLoad");
                            }
                        }
                        if (!bHasAccess) {
                            this.viewDashboard.Visible = false;
                            this.viewDashboard2.Visible = false;
                            this.btnNewProjectBtn.Visible = false;
                            this.notLocalizable.Visible = false;
                            this.noAccess.Visible = true;
                            this.btnExportDashboardBtn.Visible = false;

                        } else {
                            this.noAccess.Visible = false;

                            //get the content..
                            id = Request.Params["id"];

                            // looks like when in an iframe with a side by side, 
                            // the id may contain both url's such as 123_10,123_10, 
                            // so we need to do extra checks here.
                            if (id.IndexOf(",") > 0) {
                                // For example, "123_10,123_10" becomes "123_10".
                                id = id.Substring(0, id.IndexOf(","));                  
                            }

                            // Kept in the text box so getId can return it when a button is clicked
                            // later.
                            this.currentContent.Text = id;
                            // A missing or malformed id makes this throw, and the outer catch
                            // handles it.
                            IContent cc = ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(id));
                            CatalogContentType cct = ServiceLocator.Current.GetInstance<ReferenceConverter>().GetContentType(ContentReference.Parse(id));

                            //check the content can be localized
                            bool restrictedContent = false;
                            // Content counts as restricted only when it implements ILocalizable
                            // and is neither the catalog root nor the CMS root page or waste
                            // basket. Comparing version-less references means "5_12" matches "5".
                            if (cc.GetType().GetInterface(typeof(EPiServer.Core.ILocalizable).FullName) != null) {
                                if (!CatalogContentType.Root.Equals(cct)) {
                                    ContentReference noVersion = ContentReference.Parse(id).ToReferenceWithoutVersion();
                                    if (!noVersion.ToString().Equals(ContentReference.RootPage.ToString()) && !noVersion.ToString().Equals(ContentReference.WasteBasket.ToString())) {
                                        restrictedContent = true;
                                    }
                                }
                            }

                            if (restrictedContent)
                            {
                                this.btnNewProjectBtn.Visible = true;
                                this.viewDashboard.Visible = true;
                                this.viewDashboard2.Visible = true;
                                this.notLocalizable.Visible = false;
                                this.btnExportDashboardBtn.Visible = true;
                            }
                            else
                            {
                                this.btnNewProjectBtn.Visible = false;
                                this.viewDashboard.Visible = false;
                                this.viewDashboard2.Visible = false;
                                this.notLocalizable.Visible = true;
                                this.btnExportDashboardBtn.Visible = false;
                            }
                        }
                    }
                } catch (Exception ex)
                {
                    this.btnNewProjectBtn.Visible = false;
                    this.viewDashboard.Visible = false;
                    this.notLocalizable.Visible = true;
                    // This overload passes an empty message, so the text logged with the exception
                    // is "Gadget.Page_Load(): ".
                    Logger.log(Logger.LEVEL_ERROR, "Gadget.Page_Load()", ex);
                }
            }
        }

		private String getId()
		{
			return this.currentContent.Text;
		}

		private String getScriptId()
		{
			// A null id becomes empty; it is URL-encoded and then JavaScript-encoded so it can sit
			// inside the single-quoted query string of the script below.
			return HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(getId() ?? string.Empty));
		}

        protected void btnNewProject_Click(object sender, EventArgs e)
        {
            // The script is written ahead of the page markup in the postback response, so the
            // popup opens as soon as that response loads.
            Response.Write("<script language=javascript>var w=window.open('SubmissionWizard.aspx?id=" + getScriptId() + "', '_blank', 'width=900,height=800,resizable=1,scrollbars=1');</script>");
        }

        protected void btnViewDashboard2_Click(object sender, EventArgs e)
        {
            Response.Write("<script language=javascript>var w=window.open('CmsSubmission.aspx?contentId=" + getScriptId() + "', '_blank', 'width=1040,height=745,resizable=1,scrollbars=1');</script>");
        }

        protected void btnViewDashboard_Click(object sender, EventArgs e)
        {
            Response.Write("<script language=javascript>var w=window.open('Dashboard.aspx?id=" + getScriptId() + "', '_blank', 'width=1040,height=745,resizable=1,scrollbars=1');</script>");
        }

        protected void btnExportDashboard_Click(object sender, EventArgs e)
        {
            // grab the data...
            DataSet sumResults = ApiController.getDashboardData(this.getId());

            // respond with as csv..
            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            // The download name is fixed, giving "Active Submissions.csv" whatever content is
            // selected.
            string fileName = "Active Submissions";
            Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName + ".csv");
            Response.Charset = string.Empty;
            Response.Cache.SetCacheability(HttpCacheability.Public);
            Response.ContentType = "text/csv";

            //first lets convert exportable data to csv
            StringWriter exportSW = new StringWriter();

            //first do the header
            DataTable dt = sumResults.Tables[0].DefaultView.Table;
            string line = string.Empty;
            int i = 0;
            for (i = 0; i < dt.Columns.Count; i++)
            {
                // Column names are written as they are, while each cell value below goes through
                // GeneralMethods.CsvField.
                line = line + dt.Columns[i].ToString() + ",";
            }

            // Drops the trailing comma, so "a,b," becomes "a,b".
            line = line.Substring(0, line.Length - 1); //remove last comma
            exportSW.WriteLine(line);

            //now the rows...
            for (i = 0; i < dt.Rows.Count; i++)
            {
                line = string.Empty;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    line = line + GeneralMethods.CsvField(dt.Rows[i].ItemArray[j].ToString()) + ",";
                }

                line = line.Substring(0, line.Length - 1);
                exportSW.WriteLine(line);
            }

            Response.Write(exportSW.ToString());
            // Ends the response here, so no page markup follows the CSV content.
            Response.End();
        }
    }
}
