/*
 * Drives the edit-mode gadget page over HTTP. Each test builds the gadget URL for a content item
 * or a CMS project and fetches the page. It then posts that page back with one button field set
 * and checks the returned script or body. Every postback is built from the page the same test just
 * fetched, so it carries that page's form state. Access is narrowed by passing a role to
 * Pages.Configure, and the plain Pages.Configure() call restores it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The edit-mode gadget (Gadget.aspx), opened as the CMS opens it for a content item or a CMS project (uri and id),
    // launching the wizard, the Dashboard and TranslateProject, and exporting the active submissions.
    public class GadgetPageTests
    {
        private static string Url(string uri, string id) => SitePages.Ui + "Gadget.aspx?uri=" + HttpUtility.UrlEncode(uri) + "&id=" + id;

        [Fact]
        public void For_a_content_item_it_opens_the_wizard_and_the_dashboard_of_the_item()
        {
            Pages.Configure();
            string id = Pages.ContentId("About us");
            string url = Url("epi.cms.contentdata:///" + id, id);
            string page = SitePages.Get(url);

            // Both postbacks start from the same fetched page, so the dashboard click sees no
            // state left by the wizard click.
            string wizard = SitePages.PostBack(url, page, new Dictionary<string, string> { ["btnNewProjectBtn"] = "x" });
            string dashboard = SitePages.PostBack(url, page, new Dictionary<string, string> { ["viewDashboard"] = "x" });

            Assert.Contains("window.open('SubmissionWizard.aspx?id=" + id + "'", wizard);
            Assert.Contains("window.open('Dashboard.aspx?id=" + id + "'", dashboard);
        }

        [Fact]
        public void For_a_CMS_project_it_opens_TranslateProject_with_the_project_id()
        {
            Pages.Configure();
            string id = Pages.ProjectId("Spring campaign");
            string url = Url("epi.cms.project:///" + id, id);
            string page = SitePages.Get(url);
            // The project page offers no new-submission button, only TranslateProject.
            Assert.DoesNotContain("name=\"btnNewProjectBtn\"", page);

            string opened = SitePages.PostBack(url, page, new Dictionary<string, string> { ["btnTranslateProject"] = "x" });

            Assert.Contains("window.open('TranslateProject.aspx?id=" + id + "'", opened);
        }

        [Fact]
        public void Export_writes_the_active_submissions_of_the_item_and_its_sub_items_as_CSV()
        {
            string name = Pages.Unique("gadgetcsv");
            string news = Pages.ContentId("News");
            // The submission is made for News but the export is requested from Start, so finding
            // the News row shows that items below the chosen item are included.
            Pages.Wizard(news, name, "de", "12/31/2030");
            Pages.DashboardRow(news, name, "de");
            string start = Pages.ContentId("Start");
            string url = Url("epi.cms.contentdata:///" + start, start);

            string csv = SitePages.PostBack(url, SitePages.Get(url), new Dictionary<string, string> { ["btnExportDashboardBtn"] = "x" });

            Assert.StartsWith("Submission,Content,", csv);
            // Rows are matched on their leading name and content columns and on the language and
            // status columns, so other rows in the export don't disturb the check.
            Assert.Contains(csv.Split('\n'), l => l.StartsWith(name + ",News,") && l.Contains(",de,WaitingToSend,"));
        }

        [Fact]
        public void Without_a_granted_role_it_shows_no_access_and_no_actions()
        {
            string id = Pages.ContentId("About us");
            // The id is looked up before access is narrowed to the Translators role, and the
            // finally block restores the default configuration so later tests keep their access.
            Pages.Configure("Translators");
            try
            {
                string page = SitePages.Get(Url("epi.cms.contentdata:///" + id, id));

                Assert.Contains("You have no access", page);
                Assert.DoesNotContain("type=\"submit\"", page);
            }
            finally
            {
                Pages.Configure();
            }
        }

        [Fact]
        public void For_the_recycle_bin_it_says_the_content_cannot_be_translated()
        {
            Pages.Configure();
            string id = Pages.ContentId("Recycle Bin");

            string page = SitePages.Get(Url("epi.cms.contentdata:///" + id, id));

            Assert.Contains("This content cannot be translated", page);
            Assert.DoesNotContain("name=\"btnNewProjectBtn\"", page);
        }
    }
}
