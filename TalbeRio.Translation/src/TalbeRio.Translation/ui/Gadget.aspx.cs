/*
 * Runs as an Episerver edit-mode gadget in an iframe. It checks the user against a comma-separated
 * role list from configuration, then shows the buttons that fit the content or project the editor
 * has selected. Page_Load sets visibility and stores the selected id in the currentContent text
 * box. On postback the click handlers read that id back through getId, so they rely on the first
 * load having filled it. Most handlers write a script that opens a popup page with the id, while
 * export streams the dashboard data as a CSV download.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ViewComposition;
using TalbeRio.Translation.Common;
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace TalbeRio.Translation.ui
{
    /// <summary>
    /// ReloadOnContextChange reloads the iframe when the editor selects other content, so Page_Load
    /// runs again with the new uri and id parameters.
    /// </summary>
    [IFrameComponent(Url = "views/ui/Gadget.aspx", Title = "TalbeRio Translation", ReloadOnContextChange = true, SortOrder = 90, Categories = "content", MaxHeight = 0)]
    public class Gadget : Page
    {
        protected HtmlHead Head1;
        protected HtmlForm Form1;
        /// <summary>
        /// The TextBox carries the selected id from the first load into later postbacks, where
        /// getId reads it.
        /// </summary>
        protected TextBox currentContent;
        protected Label notLocalizable;
        protected Label noAccess;
        protected Button viewDashboard;
        protected Button viewDashboard2;
        protected Button btnNewProjectBtn;
        protected Button btnTranslateProject;
        protected Button btnExportDashboardBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; on postback the visibility and text set here
            // come back from view state.
            if (!IsPostBack)
            {
                try
                {
                    GLConfiguration config = Core.Manager.getConfiguration();
                    Boolean validUser = false;
                    // If the configuration or its role list is null, nothing below runs and every
                    // control keeps the visibility set in the markup.
                    if (config != null && config.grantedRoles2 != null)
                    {
                        // Entries are not trimmed, so "Editors, Admins" yields "Editors" and "
                        // Admins" with a leading space. Empty entries such as those from ",," are
                        // dropped.
                        String[] roles = config.grantedRoles2.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (String s in roles)
                        {
                            try
                            {
                                // A match on either the ASP.NET user or the Episerver principal
                                // grants access, and the first match stops the loop. A role check
                                // that throws is logged at level 3 and the next role is tried.
                                if (Context.User.IsInRole(s) || EPiServer.Security.PrincipalInfo.CurrentPrincipal.IsInRole(s))
                                {
                                    validUser = true;
                                    Core.Manager.log(1, "User " + Context.User.Identity.Name + " has role " + s, "GadgetLoad");
                                    break;
                                }
                            }
                            catch (Exception ex1)
                            {
                                Core.Manager.log(3, "Problem checking role " + s + ". EX1:" + ex1.Message, "Gadget.pageLoad");
                            }
                        }

                        // Reached when no role matched, including when the list had no entries;
                        // all action buttons are hidden and only the no-access label is shown.
                        if (validUser == false)
                        {
                            viewDashboard.Visible = false;
                            viewDashboard2.Visible = false;
                            btnNewProjectBtn.Visible = false;
                            btnExportDashboardBtn.Visible = false;
                            notLocalizable.Visible = false;
                            btnTranslateProject.Visible = false;

                            noAccess.Visible = true;
                        }
                        else
                        {
                            String uri = Request.Params["uri"];
                            // Only the part before the first comma is kept, e.g.
                            // "epi.cms.project,abc" becomes "epi.cms.project". A comma at position
                            // 0 leaves the value whole.
                            if (!string.IsNullOrWhiteSpace(uri) && uri.IndexOf(",") > 0)
                            {
                                uri = uri.Substring(0, uri.IndexOf(","));
                            }

                            String id = Request.Params["id"];
                            if (!string.IsNullOrWhiteSpace(id) && id.IndexOf(",") > 0)
                            {
                                id = id.Substring(0, id.IndexOf(","));
                            }
                            // In a project context the id is the project's id, so only the
                            // translate-project button is offered.
                            if (!string.IsNullOrWhiteSpace(uri) && uri.StartsWith("epi.cms.project"))
                            {
                                currentContent.Text = id;

                                viewDashboard.Visible = false;
                                viewDashboard2.Visible = false;
                                btnNewProjectBtn.Visible = false;
                                btnExportDashboardBtn.Visible = false;
                                notLocalizable.Visible = false;
                                btnTranslateProject.Visible = true;

                                Core.Manager.log(1, "Selected: TranslationJob with id '" + id + "'", "Gadget.PageLoad()");

                            }
                            else
                            {
                                // The id is stored before the lookup, so it is kept even if
                                // parsing or loading fails; in that case visibility stays as the
                                // markup defines it.
                                currentContent.Text = id;
                                btnTranslateProject.Visible = false;

                                var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
                                var contentTypeRepository = ServiceLocator.Current.GetInstance<IContentTypeRepository>();
                                IContent content = null;
                                try
                                {
                                    var contentReference = ContentReference.Parse(id);

                                    content = repository.Get<IContent>(contentReference);

                                    Boolean isLocalizable = false;

                                    // Content counts as localizable when its type implements
                                    // ILocalizable and it is neither the root page nor the waste
                                    // basket. Versions are stripped before the string comparison,
                                    // so "7_30" is compared as "7".
                                    if (content.GetType().GetInterface(typeof(ILocalizable).FullName) != null &&
                                        !contentReference.ToReferenceWithoutVersion().ToString().Equals(ContentReference.RootPage.ToString()) &&
                                        !contentReference.ToReferenceWithoutVersion().ToString().Equals(ContentReference.WasteBasket.ToString()))
                                    {
                                        isLocalizable = true;
                                    }

                                    if (isLocalizable)
                                    {
                                        viewDashboard.Visible = true;
                                        viewDashboard2.Visible = true;
                                        btnNewProjectBtn.Visible = true;
                                        btnExportDashboardBtn.Visible = true;
                                        notLocalizable.Visible = false;

                                    }
                                    else
                                    {
                                        viewDashboard.Visible = false;
                                        viewDashboard2.Visible = false;
                                        btnNewProjectBtn.Visible = false;
                                        btnExportDashboardBtn.Visible = false;
                                        notLocalizable.Visible = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Core.Manager.log(3, "Problem getting current content type", "Gadget.PageLoad()", ex);
                                }

                                try
                                {
                                    // This second lookup only feeds the log line. If the content
                                    // is not PageData, the cast yields null, reading Name throws,
                                    // and the catch below logs it.
                                    content = repository.Get<IContent>(PageReference.Parse(id));
                                    Core.Manager.log(1, "Selected  '" + (content as PageData).Name + "' with ContentReference=" + id, "Gadget.PageLoad()");
                                }
                                catch (Exception ex)
                                {
                                    Core.Manager.log(3, "Problem getting current page", "Gadget.PageLoad()", ex);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure is logged at level 4, and the page renders with whatever
                    // visibility was set before it.
                    Core.Manager.log(4, "Gadget.PageLoad()", ex);
                }
            }
        }

        /// <summary>
        /// Returns the id stored during the first load, as posted back with the form.
        /// </summary>
        private String getId()
        {
            return currentContent.Text;
        }

        protected void btnTranslateProject_Click(object sender, EventArgs e)
        {
            // JavaScriptStringEncode escapes the id for the single-quoted script string. Because
            // this runs during event handling, the script is written ahead of the page's rendered
            // markup.
            Response.Write("<script language=javascript>var w=window.open('TranslateProject.aspx?id=" + HttpUtility.JavaScriptStringEncode(getId()) + "', '_blank', 'width=840,height=600,resizable=1,scrollbars=1');</script>");
        }

        protected void btnNewProject_Click(object sender, EventArgs e)
        {
            // The wizard popup is larger than the project popup; otherwise this works like the
            // translate handler.
            Response.Write("<script language=javascript>var w=window.open('SubmissionWizard.aspx?id=" + HttpUtility.JavaScriptStringEncode(getId()) + "', '_blank', 'width=900,height=800,resizable=1,scrollbars=1');</script>");
        }

        protected void btnViewDashboard2_Click(object sender, EventArgs e)
        {
            // This opens the CMS submission page and shares its window size with the dashboard
            // handler below.
            Response.Write("<script language=javascript>var w=window.open('CmsSubmission.aspx?id=" + HttpUtility.JavaScriptStringEncode(getId()) + "', '_blank', 'width=1040,height=745,resizable=1,scrollbars=1');</script>");
        }

        protected void btnViewDashboard_Click(object sender, EventArgs e)
        {
            Response.Write("<script language=javascript>var w=window.open('Dashboard.aspx?id=" + HttpUtility.JavaScriptStringEncode(getId()) + "', '_blank', 'width=1040,height=745,resizable=1,scrollbars=1');</script>");
        }

        protected void btnExportDashboard_Click(object sender, EventArgs e)
        {
            // The stored id is parsed as a page reference and the remaining arguments are passed
            // as constants; a stored id that does not parse throws here.
            var dataSet = Core.Manager.ImportDashboardData(PageReference.Parse(getId()), "0", -1, 7, true);

            // Buffered output and headers are cleared so the response carries only the CSV and
            // none of the page markup.
            Response.Clear();
            Response.ClearContent();
            Response.ClearHeaders();
            String fileName = "Active Submissions";
            // The browser is told to save the response as a file named "Active Submissions.csv".
            Response.AddHeader("Content-Disposition", "attachment;filename=" + fileName + ".csv");
            Response.Charset = string.Empty;
            Response.Cache.SetCacheability(HttpCacheability.Public);
            Response.ContentType = "text/csv";

            var sw = new System.IO.StringWriter();

            // Only the first table of the returned DataSet is exported; DefaultView.Table refers
            // back to that same table.
            System.Data.DataTable dt = dataSet.Tables[0].DefaultView.Table;
            var k = new StringBuilder();

            int i = 0, j = 0;
            //add headers
            for (j = 0; j <= dt.Columns.Count - 1; j++)
            {
                // Each header comes from DataColumn.ToString, which returns the column name;
                // unlike cell values, headers are not passed through CsvField.
                k.Append(dt.Columns[j] + ",");
            }
            // Cutting the last character drops the trailing comma, e.g. "Name,Status," becomes
            // "Name,Status".
            sw.WriteLine(k.ToString().Substring(0, k.Length - 1));

            for (i = 0; i <= dt.Rows.Count - 1; i++)
            {
                var samp = new StringBuilder();
                for (j = 0; j <= dt.Columns.Count - 1; j++)
                {
                    // Each cell is converted to a string and passed through CsvField before the
                    // separating comma is added.
                    samp.Append(GeneralMethods.CsvField(dt.Rows[i].ItemArray[j].ToString()) + ",");
                }
                sw.WriteLine(samp.ToString().Substring(0, samp.Length - 1));
            }
            Response.Write(sw.ToString());
            // Response.End stops the request here, so the page's normal rendering is not appended
            // to the CSV.
            Response.End();
        }

    }
}
