using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The submission wizard (SubmissionWizard.aspx) driven through the site as an editor does: open it for a content item,
    // choose the targets, collect the items, finish; the submission then shows on the Dashboard.
    public class SubmissionWizardPageTests
    {
        [Fact]
        public void Finish_creates_the_submission_that_the_dashboard_of_the_content_shows()
        {
            string id = Pages.ContentId("About us");
            string name = Pages.Unique("wizard");

            // The due date is month/day/year.
            Pages.Wizard(id, name, "sv", "12/31/2030");

            string row = Pages.DashboardRow(id, name, "sv");
            Assert.Contains("About us", row);
            Assert.Equal("WaitingToSend", Pages.Status(row));
            Assert.Contains("Due: 12/31/2030", row);
        }

        [Fact]
        public void Finish_with_push_sends_the_submission_to_Project_Director_at_once()
        {
            string id = Pages.ContentId("News");
            string name = Pages.Unique("push");

            Pages.Wizard(id, name, "de", "12/31/2030", new Dictionary<string, string> { ["pushToPD"] = "on" });

            // Push sends in the background, so the row may appear before it shows Sent.
            Assert.Equal("Sent", Pages.Status(Pages.DashboardRow(id, name, "de", r => Pages.Status(r) == "Sent")));
        }

        [Fact]
        public void Next_without_a_target_language_stays_on_the_first_step()
        {
            Pages.Configure();
            string url = SitePages.Ui + "SubmissionWizard.aspx?id=" + Pages.ContentId("About us");
            string page = SitePages.Get(url);

            // No target language box is posted.
            string next = SitePages.PostBack(url, page, new Dictionary<string, string> { ["Wizard1$txtDate"] = "12/31/2030", ["StepNextButton"] = "Next" });

            // Still the first step: the projects list is shown, the item grid and a Next button
            // too.
            Assert.Contains("Wizard1$projectsList", next);
            Assert.DoesNotContain("Wizard1$GridView1", next);
            Assert.Contains("name=\"StepNextButton\"", next);
        }

        [Fact]
        public void Finish_without_a_due_date_makes_the_submission_due_in_twenty_hours()
        {
            string id = Pages.ContentId("About us");
            string name = Pages.Unique("nodate");

            Pages.Wizard(id, name, "de", "");

            // The 19 to 21 hour range allows for the time between submitting and reading the row.
            DateTime due = DateTime.Parse(Regex.Match(Pages.DashboardRow(id, name, "de"), "Due: ([^<]+)").Groups[1].Value);
            Assert.InRange(due, DateTime.Now.AddHours(19), DateTime.Now.AddHours(21));
        }

        [Fact]
        public void Wizard_opened_without_content_reports_it_instead_of_the_first_step()
        {
            string page = SitePages.Get(SitePages.Ui + "SubmissionWizard.aspx?id=999");

            Assert.Contains("Label3\">Content 999 not found", page);
            Assert.DoesNotContain("Wizard1$projectsList", page);
        }
    }

    /// <summary>The editor's way through the add-on's pages, and the settings the Configuration page stores, in the site.</summary>
    internal static class Pages
    {
        /// <summary>
        /// From the test's bin folder, five levels up, then the stub site's release output.
        /// </summary>
        private static readonly string AppRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Site/bin/Release/site"));
        private static int _count;

        // The Project Director connection, the language map and the gadget's roles, stored by the same Manager calls the
        // Configuration page makes, in the site's application domain.
        private const string SetupPage = @"<%@ Page Language=""C#"" %>
<%@ Import Namespace=""System.Linq"" %>
<%@ Import Namespace=""TalbeRio.Translation.Core"" %>
<%@ Import Namespace=""TalbeRio.Translation.Common"" %>
<script runat=""server"">
    protected void Page_Load(object sender, EventArgs e)
    {
        GLConfiguration config = Manager.getConfiguration();
        config.pdurl = Request[""pd""];
        config.username = ""editor"";
        config.password = ""secret"";
        config.fileFormat = ""EPiServer XML"";
        config.maxTargets = ""100"";
        config.scheduleruser = ""admin"";
        config.pushToPD = ""0"";
        config.cmsProject = """";
        config.defaultSource = """";
        config.skipSummary = ""Never"";
        config.allowCancel = ""1"";
        config.grantedRoles2 = Request[""roles""];
        Manager.updateConfiguration(config);
        foreach (string[] m in new[] { new[] { ""en"", ""en-US"", ""True"", ""False"" }, new[] { ""sv"", ""sv-SE"", ""False"", ""True"" }, new[] { ""de"", ""de-DE"", ""False"", ""True"" } })
        {
            foreach (LangMap other in Manager.getLanguageMapping().Where(l => l.EPiLanguageLocale == m[0] && (l.PDLanguageLocale != m[1] || !string.Equals(l.isSource, m[2], StringComparison.OrdinalIgnoreCase) || !string.Equals(l.isTarget, m[3], StringComparison.OrdinalIgnoreCase))))
            {
                Manager.deleteFromLanguageMap(other.Id);
            }
            if (!Manager.getLanguageMapping().Any(l => l.EPiLanguageLocale == m[0]))
            {
                Manager.addToLangMap(m[0], m[0], m[1], m[1], m[2], m[3], """");
            }
        }
        Response.Write(""configured"");
    }
</script>";

        /// <summary>Stores the settings (the gadget granted to <paramref name="roles"/>); the pages read them on each request.
        /// The page stays in the site's folder until the test run ends: removing a compiled page restarts the site.</summary>
        public static void Configure(string roles = "WebEditors")
        {
            string file = Path.Combine(AppRoot, "test-setup.aspx");
            // Written only once per run and deleted when the test domain unloads.
            if (!File.Exists(file))
            {
                File.WriteAllText(file, SetupPage);
                AppDomain.CurrentDomain.DomainUnload += (s, e) => File.Delete(file);
            }
            // The URL is escaped because it holds ':' and '/'. The roles are passed as they are.
            Assert.Equal("configured", SitePages.Get("/test-setup.aspx?pd=" + Uri.EscapeDataString(StandIns.ProjectDirector.Url) + "&roles=" + roles));
        }

        /// <summary>
        /// The counter keeps names unique within one run. The six GUID characters separate runs
        /// that share the site's data, for example "wizard-3-" plus six hex characters.
        /// </summary>
        public static string Unique(string prefix) => prefix + "-" + Interlocked.Increment(ref _count) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>The id of a content item as the site's index page lists it.</summary>
        public static string ContentId(string name) => Regex.Match(SitePages.Get("/"), "<li>" + Regex.Escape(name) + " \\[(\\d+),").Groups[1].Value;

        /// <summary>
        /// Projects are listed as "[id]"; content items as "[id, ...".
        /// </summary>
        public static string ProjectId(string name) => Regex.Match(SitePages.Get("/"), "<li>" + Regex.Escape(name) + " \\[(\\d+)\\]").Groups[1].Value;

        /// <summary>Runs the wizard for the content to one target language, waiting for its item collection, and finishes it.</summary>
        public static string Wizard(string id, string name, string language, string dueDate, Dictionary<string, string> finish = null)
        {
            Configure();
            string url = SitePages.Ui + "SubmissionWizard.aspx?id=" + id;
            string page = SitePages.Get(url);
            // The name of the target box whose value is the language. The language goes into the
            // pattern unescaped.
            string box = Regex.Match(page, "name=\"([^\"]*targetLang)\"[^>]*value=\"" + language + "\"").Groups[1].Value;
            page = SitePages.PostBack(url, page, new Dictionary<string, string> { ["Wizard1$txtDate"] = dueDate, [box] = language, ["StepNextButton"] = "Next" });
            // Item collection runs in the background: Timer1 postbacks poll for the grid for up to
            // 150 × 200 ms = 30 s.
            for (int i = 0; i < 150 && !page.Contains("Wizard1$GridView1"); i++)
            {
                Thread.Sleep(200);
                page = SitePages.PostBack(url, page, new Dictionary<string, string> { ["__EVENTTARGET"] = "Timer1" });
            }
            Assert.Contains("Wizard1$GridView1", page);
            // A copy, so the caller's dictionary is untouched. The name and Finish button override
            // any same keys in it.
            var changes = new Dictionary<string, string>(finish ?? new Dictionary<string, string>()) { ["submissionName"] = name, ["FinishButton"] = "Finish" };
            page = SitePages.PostBack(url, page, changes);
            // Saving goes on in the background, so the dashboard has to be polled.
            Assert.Contains("is being saved in background", page);
            return page;
        }

        /// <summary>The Dashboard's row of the submission in the language (waiting for the background work to store it).</summary>
        public static string DashboardRow(string id, string submission, string language, Func<string, bool> ready = null, bool history = false)
        {
            string row = null;
            // Up to 150 × 200 ms = 30 s.
            for (int i = 0; i < 150; i++)
            {
                row = Rows(Dashboard(id, history), submission).Find(r => r.Contains("<td>" + language + "</td>") && (ready == null || ready(r)));
                if (row != null)
                {
                    return row;
                }
                Thread.Sleep(200);
            }
            Assert.True(false, "no row of " + submission + " in " + language + " on the dashboard of " + id);
            // Assert.True(false) throws, so this return is only there for the compiler.
            return row;
        }

        /// <summary>The Dashboard of the content, on its active or history tab.</summary>
        public static string Dashboard(string id, bool history = false)
        {
            string url = SitePages.Ui + "Dashboard.aspx?id=" + id;
            string page = SitePages.Get(url);
            // Tab argument "1" is the history tab.
            return history ? SitePages.PostBack(url, page, new Dictionary<string, string> { ["__EVENTTARGET"] = "mymenuTabs", ["__EVENTARGUMENT"] = "1" }) : page;
        }

        /// <summary>The target rows (selection box, content, language, status, action, dates) under the submission's heading.</summary>
        public static List<string> Rows(string dashboard, string submission)
        {
            var rows = new List<string>();
            string current = null;
            // Heading rows and target rows come in document order. The lazy .*? with Singleline
            // stops each match at its own </tr>.
            foreach (Match m in Regex.Matches(dashboard, "<tr class=\"submission\">.*?</tr>|<tr>\\s*<td><input id=\"(submissions|history)_.*?</tr>", RegexOptions.Singleline))
            {
                if (m.Value.StartsWith("<tr class"))
                {
                    // The last heading seen owns the target rows that follow it. Rows before any
                    // heading are skipped.
                    current = m.Value;
                }
                else if (current != null && current.Contains(">" + submission + "<br>"))
                {
                    rows.Add(m.Value);
                }
            }
            return rows;
        }

        /// <summary>The status a dashboard row shows.</summary>
        public static string Status(string row) => Regex.Match(row, "statusIcon[^>]*></span> (\\w+)</td>").Groups[1].Value;

        /// <summary>The name of the selection box of a dashboard row.</summary>
        public static string SelectBox(string row) => Regex.Match(row, "name=\"([^\"]*isSelected)\"").Groups[1].Value;
    }
}
