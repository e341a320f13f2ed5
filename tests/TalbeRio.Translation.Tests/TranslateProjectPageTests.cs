/*
 * Drives the project translation wizard end to end over HTTP. Each postback is built from the
 * previous response, so the form state carries through target selection, the item grid and finish.
 * The result is then checked on the dashboards of the project's items.
 */
using System.Collections.Generic;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // TranslateProject.aspx: a submission of all items of a CMS project, through the wizard's own postbacks (targets,
    // next, untick an item's language, finish); the submission then shows on the Dashboard of each item.
    public class TranslateProjectPageTests
    {
        /// <summary>
        /// Evaluated on each access, so the project id is looked up on the live site rather than
        /// fixed in the test.
        /// </summary>
        private static string Url => SitePages.Ui + "TranslateProject.aspx?id=" + Pages.ProjectId("Spring campaign");

        [Fact]
        public void Finish_creates_a_submission_of_the_project_items_without_the_unticked_language()
        {
            Pages.Configure();
            // A unique name lets the dashboard rows below match this submission only, not those
            // left by earlier runs.
            string name = Pages.Unique("project");
            string page = SitePages.Get(Url);
            page = SitePages.PostBack(Url, page, new Dictionary<string, string> { ["Wizard1$submissionName"] = name, ["Wizard1$txtDate"] = "12/31/2030", ["Wizard1$btnSelecttarget"] = "x" });
            page = SitePages.PostBack(Url, page, new Dictionary<string, string> { ["Wizard1$StartNavigationTemplateContainerID$StartNextButton"] = "Next" });
            // The grid lists each item with its type, so both a page and a block of the project
            // must be shown.
            Assert.Contains("(Page,", page);
            Assert.Contains("(Block,", page);

            string done = SitePages.PostBack(Url, page, new Dictionary<string, string>
            {
                ["Wizard1$GridView1$ctl03$de"] = null,
                ["Wizard1$FinishNavigationTemplateContainerID$FinishButton"] = "Finish",
            });

            Assert.Contains("TranslationJob is created", done);
            // About us keeps both languages, so two rows carry this name; the teaser keeps only
            // its sv row.
            Assert.Equal(2, Pages.Rows(Pages.Dashboard(Pages.ContentId("About us")), name).Count);
            List<string> teaser = Pages.Rows(Pages.Dashboard(Pages.ContentId("Welcome teaser")), name);
            Assert.Contains("<td>sv</td>", Assert.Single(teaser));
        }
    }
}
