/*
 * Each test drives the pages over HTTP through Pages and SitePages. The wizard creates a
 * submission with a unique name, and the test first fetches the target's row with DashboardRow. It
 * then posts back the fetched dashboard page with extra form fields: the row's selection box and
 * the field of the button to press. Rows are looked up by the unique submission name, so targets
 * left on the same content by other tests or earlier runs don't change the counts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The Dashboard (Dashboard.aspx) of a content item, driven through the site: the active list and the history of the
    // submissions the wizard made, cancel, auto-publish, publish of imported targets, CSV export, a new submission.
    public class DashboardPageTests
    {
        /// <summary>
        /// Every postback goes to the dashboard of the same content id, so the id in the query
        /// string decides whose targets are listed.
        /// </summary>
        private static string Url(string id) => SitePages.Ui + "Dashboard.aspx?id=" + id;

        [Fact]
        public void Cancel_of_a_waiting_target_shows_it_cancelled_in_the_history()
        {
            string id = Pages.ContentId("About us");
            string name = Pages.Unique("cancel");
            Pages.Wizard(id, name, "sv", "12/31/2030");
            Pages.DashboardRow(id, name, "sv");
            string page = Pages.Dashboard(id);

            // In WebForms a button's name in the posted form raises its click handler, so the
            // value "x" only has to be present. The checkbox of the one matching row is sent as
            // "on".
            string after = SitePages.PostBack(Url(id), page, new Dictionary<string, string> { [Pages.SelectBox(Pages.Rows(page, name).Single())] = "on", ["btnCancelBtn"] = "x" });

            // After the cancel the target leaves the active list and is expected in the history
            // view with status Cancelled.
            Assert.Empty(Pages.Rows(after, name));
            Assert.Equal("Cancelled", Pages.Status(Pages.DashboardRow(id, name, "sv", history: true)));
        }

        [Fact]
        public void Auto_publish_enable_sets_the_submission_to_publish_when_translated()
        {
            string id = Pages.ContentId("News");
            string name = Pages.Unique("autopublish");
            Pages.Wizard(id, name, "sv", "12/31/2030");
            string row = Pages.DashboardRow(id, name, "sv");
            // A new submission from the wizard carries PROJECT_APPROVAL, so seeing AUTO_PUBLISH
            // afterwards shows that the button changed it.
            Assert.Contains("PROJECT_APPROVAL", row);

            string page = Pages.Dashboard(id);
            string after = SitePages.PostBack(Url(id), page, new Dictionary<string, string> { [Pages.SelectBox(Pages.Rows(page, name).Single())] = "on", ["btnAutoPublishEnable"] = "x" });

            Assert.Contains("AUTO_PUBLISH", Pages.Rows(after, name).Single());
        }

        [Fact]
        public void Publish_of_an_imported_target_shows_it_published()
        {
            string id = Pages.ContentId("About us");
            string name = Pages.Unique("publish");
            // The extra pushToPD field is posted with the wizard form, and the row is then
            // expected to reach status Sent before the scheduler runs.
            Pages.Wizard(id, name, "de", "12/31/2030", new Dictionary<string, string> { ["pushToPD"] = "on" });
            Pages.DashboardRow(id, name, "de", r => Pages.Status(r) == "Sent");
            string index = SitePages.Get("/");
            // Takes the scheduler's job id from the site's index page: it is the option value just
            // before the label "Talberio Scheduler".
            string job = Regex.Match(index, "value=\"([^\"]+)\"/>Talberio Scheduler").Groups[1].Value;
            // Starts the job at most ten times, two seconds apart, and stops once the history row
            // reads Imported, which bounds the wait at about twenty seconds. SingleOrDefault with
            // ?? "" gives Status an empty string while the row is not there yet. If Imported never
            // arrives the loop just ends and the steps below throw.
            for (int run = 0; run < 10 && Pages.Status(Pages.Rows(Pages.Dashboard(id, history: true), name).SingleOrDefault() ?? "") != "Imported"; run++)
            {
                SitePages.Send("POST", "/jobs/start", System.Text.Encoding.UTF8.GetBytes("id=" + job), "application/x-www-form-urlencoded");
                Thread.Sleep(2000);
            }

            string page = Pages.Dashboard(id, history: true);
            // The publish postback is built from the history view, where the loop above found the
            // imported row.
            string after = SitePages.PostBack(Url(id), page, new Dictionary<string, string> { [Pages.SelectBox(Pages.Rows(page, name).Single())] = "on", ["btnDoPublish"] = "x" });

            Assert.Equal("Published", Pages.Status(Pages.Rows(after, name).Single()));
        }

        [Fact]
        public void Export_writes_the_active_targets_of_the_content_as_CSV()
        {
            string id = Pages.ContentId("About us");
            string name = Pages.Unique("csv, quoted");
            Pages.Wizard(id, name, "sv", "12/31/2030");
            Pages.DashboardRow(id, name, "sv");

            // Export needs no selection; the response body is the CSV itself rather than an HTML
            // page.
            string csv = SitePages.PostBack(Url(id), Pages.Dashboard(id), new Dictionary<string, string> { ["btnExportDashboardBtn"] = "x" });

            // Splits on either line ending and drops blank lines, so the header is at index 0.
            string[] lines = csv.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.StartsWith("Submission,Content,Content link,Type,Source language,Target language,Status", lines[0]);
            // The submission name contains a comma, so its field must be quoted. The rest of the
            // row gives the content name, source en, target sv and status WaitingToSend.
            Assert.Contains(lines, l => l.StartsWith("\"" + name + "\",About us,") && l.Contains(",en,sv,WaitingToSend,"));
        }

        [Fact]
        public void New_submission_opens_the_wizard_for_the_content()
        {
            string id = Pages.ContentId("News");
            Pages.Configure();

            // The new-submission button answers with script that opens the wizard for the same
            // content id.
            string page = SitePages.PostBack(Url(id), Pages.Dashboard(id), new Dictionary<string, string> { ["btnNewProjectBtn"] = "x" });

            Assert.Contains("window.open('SubmissionWizard.aspx?id=" + id + "'", page);
        }

        [Fact]
        public void Filter_by_target_language_and_status_keeps_only_the_matching_targets()
        {
            string id = Pages.ContentId("About us");
            string name = Pages.Unique("filter");
            Pages.Wizard(id, name, "sv", "12/31/2030");
            // One submission with two targets on the same content, sv and de, gives the filters
            // two rows to tell apart.
            Pages.Wizard(id, name, "de", "12/31/2030");
            Pages.DashboardRow(id, name, "de");
            string page = Pages.Dashboard(id);

            // Each filter is posted from the same unfiltered page, so one filter never carries
            // over into the next.
            string sv = SitePages.PostBack(Url(id), page, new Dictionary<string, string> { ["lstSource"] = "sv", ["filterGrid"] = "x" });
            string sent = SitePages.PostBack(Url(id), page, new Dictionary<string, string> { ["ddlstatus"] = "4", ["filterGrid"] = "x" });
            string pages = SitePages.PostBack(Url(id), page, new Dictionary<string, string> { ["ddlPageType"] = "1", ["filterGrid"] = "x" });

            Assert.All(Pages.Rows(sv, name), r => Assert.Contains("<td>sv</td>", r));
            Assert.Single(Pages.Rows(sv, name));
            // The status filter with value 4 must match neither new target, and the page-type
            // filter with value 1 must keep both.
            Assert.Empty(Pages.Rows(sent, name));
            Assert.Equal(2, Pages.Rows(pages, name).Count());
        }

        [Fact]
        public void The_content_shows_the_targets_of_its_sub_items_and_not_of_its_parent()
        {
            // The target is made on About us. The dashboard of Start must include it, while that
            // of News must list none of it.
            string start = Pages.ContentId("Start"), about = Pages.ContentId("About us");
            string name = Pages.Unique("tree");
            Pages.Wizard(about, name, "sv", "12/31/2030");
            Pages.DashboardRow(about, name, "sv");

            Assert.Single(Pages.Rows(Pages.Dashboard(start), name));
            Assert.Empty(Pages.Rows(Pages.Dashboard(Pages.ContentId("News")), name));
        }

        [Fact]
        public void Sort_by_name_lists_the_targets_in_descending_then_ascending_name_order()
        {
            string start = Pages.ContentId("Start");
            string name = Pages.Unique("sort");
            Pages.Wizard(Pages.ContentId("About us"), name, "sv", "12/31/2030");
            Pages.Wizard(Pages.ContentId("News"), name, "sv", "12/31/2030");
            // Fetches the row under Start whose text contains News, so both targets are listed
            // before sorting.
            Pages.DashboardRow(start, name, "sv", r => r.Contains("News"));
            string page = Pages.Dashboard(start);

            // The first Name sort gives descending order. The second is posted from the first
            // response, not the original page, and is expected to flip the order to ascending.
            string descending = SitePages.PostBack(Url(start), page, new Dictionary<string, string> { ["sortName"] = "Name" });
            string ascending = SitePages.PostBack(Url(start), descending, new Dictionary<string, string> { ["sortName"] = "Name" });

            // Labels are matched as "> Name (" so that the index lands on the rendered row text of
            // each target.
            Assert.True(descending.IndexOf("> News (") < descending.IndexOf("> About us ("));
            Assert.True(ascending.IndexOf("> About us (") < ascending.IndexOf("> News ("));
        }
    }
}
