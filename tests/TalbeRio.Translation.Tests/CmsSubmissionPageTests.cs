/*
 * Drives a content item's Submissions page and its New project wizard over HTTP, as GETs and
 * WebForms postbacks through SitePages, and reads the returned HTML with regular expressions. Row
 * finds a grid row by its submission name. Turn pages a grid forward until that row shows. History
 * switches to the second tab and then turns its grid. The first test sends a submission, runs the
 * scheduler until the history row reads Imported, then ticks that row's publish box and posts it.
 * The second test follows the New project button's window.open target through the wizard, polling
 * its timer until the collected items show, and then finishes.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The gadget's "Submissions" (CmsSubmission.aspx, the older Dashboard of a content item) and its "New project"
    // (EditProject.aspx, the older wizard), driven through the site.
    public class CmsSubmissionPageTests
    {
        private static string Url(string id) => SitePages.Ui + "CmsSubmission.aspx?id=" + id;

        /// <summary>
        /// The match starts at a "&lt;tr&gt;" and, because of the tempered token, cannot cross an
        /// earlier "&lt;/tr&gt;". It must reach a cell that ends with exactly the escaped name, and
        /// it runs lazily to the next "&lt;/tr&gt;". When no row holds the name, Value is the empty
        /// string, and Turn uses that as its stop test.
        /// </summary>
        private static string Row(string page, string submission) =>
            Regex.Match(page, "<tr>(?:(?!</tr>).)*?>" + Regex.Escape(submission) + "</td>.*?</tr>", RegexOptions.Singleline).Value;

        /// <summary>
        /// Argument "1" on the tab menu opens the second tab, the history one. Its grid, GridView2,
        /// is then turned like the first.
        /// </summary>
        private static string History(string id, string submission) => Turn(id, "GridView2", submission,
            SitePages.PostBack(Url(id), SitePages.Get(Url(id)), new Dictionary<string, string> { ["__EVENTTARGET"] = "mymenuTabs", ["__EVENTARGUMENT"] = "1" }));

        /// <summary>The page of the grid that shows the submission's row: its pager turned as a user does, since other tests fill
        /// the grid too (ten rows a page, oldest first).</summary>
        private static string Turn(string id, string grid, string submission, string page)
        {
            // Starts at page 2 and posts "Page$n" while the row is missing and the pager still
            // offers that page's link. "&#39;" is the encoded quote that closes the postback
            // argument. The loop stops on the last page and returns it even if the row never
            // appeared.
            for (int n = 2; Row(page, submission) == "" && page.Contains("Page$" + n + "&#39;"); n++)
            {
                page = SitePages.PostBack(Url(id), page, new Dictionary<string, string> { ["__EVENTTARGET"] = grid, ["__EVENTARGUMENT"] = "Page$" + n });
            }
            return page;
        }

        [Fact]
        public void Submissions_lists_the_sent_target_then_publishes_it_from_the_history_once_imported()
        {
            string id = Pages.ContentId("About us");
            string name = Pages.Unique("submissions");
            Pages.Wizard(id, name, "de", "12/31/2030", new Dictionary<string, string> { ["pushToPD"] = "on" });
            Pages.DashboardRow(id, name, "de", r => Pages.Status(r) == "Sent");

            Assert.Contains("<td>de</td><td>Sent</td>", Row(Turn(id, "GridView1", name, SitePages.Get(Url(id))), name));
            Catalog.RunScheduler(() => Row(History(id, name), name).Contains("<td>Imported</td>"));
            string history = History(id, name);
            // Takes the full name of the checkbox ending in chkDoPublish from the submission's own
            // row, so the post ticks only that row.
            string box = Regex.Match(Row(history, name), "name=\"([^\"]*chkDoPublish)\"").Groups[1].Value;
            string after = SitePages.PostBack(Url(id), history, new Dictionary<string, string> { [box] = "on", ["btnDoPublish"] = "x" });

            Assert.Contains("<td>de</td><td>Published</td>", Row(after, name));
        }

        [Fact]
        public void New_project_opens_the_older_wizard_whose_finish_creates_the_submission()
        {
            string id = Pages.ContentId("News");
            string name = Pages.Unique("editproject");
            Pages.Configure();
            // The button's postback answers with a script that opens the wizard. The URL inside it
            // is read, not guessed.
            string opener = SitePages.PostBack(Url(id), SitePages.Get(Url(id)), new Dictionary<string, string> { ["btnNewProjectBtn"] = "x" });
            string url = SitePages.Ui + Regex.Match(opener, "window.open\\('([^']+)'").Groups[1].Value;
            Assert.EndsWith("EditProject.aspx?id=" + id, url);

            string page = SitePages.PostBack(url, SitePages.Get(url), new Dictionary<string, string> { ["Wizard1$lstSource"] = "sv", ["Wizard1$btnSelectsingletarget"] = ">" });
            page = SitePages.PostBack(url, page, new Dictionary<string, string>
            {
                ["Wizard1$submissionName"] = name, ["Wizard1$txtDate"] = "12/31/2030", ["Wizard1$StartNavigationTemplateContainerID$StartNextButton"] = "Next",
            });
            // Polls the wizard's Timer1 up to 150 times, 200 ms apart (about 30 s), until the step
            // that lists the collected items, GridView1, appears.
            for (int i = 0; i < 150 && !page.Contains("Wizard1$GridView1"); i++)
            {
                Thread.Sleep(200);
                page = SitePages.PostBack(url, page, new Dictionary<string, string> { ["__EVENTTARGET"] = "Timer1" });
            }
            page = SitePages.PostBack(url, page, new Dictionary<string, string> { ["Wizard1$FinishNavigationTemplateContainerID$FinishButton"] = "Finish" });

            Assert.Contains("is being saved in background", page);
            Assert.Equal("WaitingToSend", Pages.Status(Pages.DashboardRow(id, name, "sv")));
        }
    }
}
