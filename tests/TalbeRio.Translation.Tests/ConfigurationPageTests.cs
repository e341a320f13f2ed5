/*
 * Drives the admin Configuration page through the site. Each test does a GET, then posts the
 * page's own form with one tab's fields changed and that tab's button named, and reads status
 * labels, inputs and selects back from the returned or re-fetched HTML. Connect saves the
 * connection tab with working values, and many tests start from it. Tests that change settings
 * other jobs read post the original page again with just the tab's button, which puts the earlier
 * values back. WithFreeLanguage removes a mapping for the duration of a test when every language
 * is mapped. Finally blocks restore connection and mapping state even when an assert fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The admin Configuration page driven through the site as an admin uses it: a GET, then postbacks of the page's
    // own form with the fields of one tab and that tab's button. Settings a test changes that other jobs read are
    // put back by posting the tab's original form again.
    public class ConfigurationPageTests : SiteTest
    {
        private const string Page = SitePages.Ui + "Configuration.aspx";

        /// <summary>
        /// The arguments alternate between field name and value, so they must come in pairs; an odd
        /// count throws on the missing value. A later pair with the same name overwrites an earlier
        /// one.
        /// </summary>
        private static string Post(string html, params string[] fieldsAndValues)
        {
            var changes = new Dictionary<string, string>();
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                // A value may be null. Tests pass null for a box that should be posted as not
                // ticked.
                changes[fieldsAndValues[i]] = fieldsAndValues[i + 1];
            }
            return SitePages.PostBack(Page, html, changes);
        }

        private static string Text(string html, string id)
        {
            // Reads the inner text of the span with this id, HTML-decoded. Returns null when the
            // page has no such span.
            Match m = Regex.Match(html, "<span id=\"" + id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>
        /// Null when the form carries no field of that name.
        /// </summary>
        private static string Value(string html, string name) => SitePages.FormFields(html).TryGetValue(name, out string v) ? v : null;

        /// <summary>
        /// Lists every option value of the named select in page order, decoded. The list is empty
        /// when the select is missing or has no options.
        /// </summary>
        private static string[] Options(string html, string name) =>
            Regex.Matches(Regex.Match(html, "<select[^>]* name=\"" + Regex.Escape(name) + "\".*?</select>", RegexOptions.Singleline).Value, "value=\"([^\"]*)\"")
                .Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();

        /// <summary>
        /// Counts an option as selected only when its selected attribute comes before value, the
        /// order in which the page renders it. These values are not decoded.
        /// </summary>
        private static string[] Selected(string html, string name) =>
            Regex.Matches(Regex.Match(html, "<select[^>]* name=\"" + Regex.Escape(name) + "\".*?</select>", RegexOptions.Singleline).Value, "<option selected=\"selected\" value=\"([^\"]*)\"")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        /// <summary>The mapping grid's rows: the name of the row's delete box and the row's cells.</summary>
        private static List<(string box, string[] cells)> MappingRows(string html) =>
            Regex.Matches(Regex.Match(html, "<table[^>]*id=\"GridView2\".*?</table>", RegexOptions.Singleline).Value, "<tr>(.*?)</tr>", RegexOptions.Singleline)
                .Cast<Match>().Where(r => r.Value.Contains("chkDelete"))
                .Select(r => (Regex.Match(r.Value, "name=\"([^\"]*chkDelete)\"").Groups[1].Value,
                    Regex.Matches(r.Value, "<td>(.*?)</td>", RegexOptions.Singleline).Cast<Match>().Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "").Trim())).ToArray()))
                .ToList();

        /// <summary>Tab 1 saved with the Project Director stand-in and its user.</summary>
        private static string Connect(string password = "secret") =>
            Post(SitePages.Get(Page), "txtURL", StandIns.ProjectDirector.Url, "txtUsername", "editor", "txtPassword", password, "basicAuthUser", "editor",
                "basicAuthPassword", "secret", "txtFileFormat", "EPiServer XML", "txtMaxTargets", "10", "btnSave1", "Save");

        [Fact]
        public void Tab1_saves_the_connection_tests_it_and_caches_the_projects()
        {
            string html = Connect();

            // One save both stores the settings and checks the connection, as the label says.
            Assert.Equal("Changes saved. TalbeRio Configuration is correct", Text(html, "lblStatus1"));
            // The project list is filled from the connection right after the save.
            Assert.Equal(new[] { "PRJ-WEB", "PRJ-SHOP" }, Options(html, "lstCmsProject"));
            string fresh = SitePages.Get(Page);
            Assert.Equal(StandIns.ProjectDirector.Url.TrimEnd('/'), Value(fresh, "txtURL").TrimEnd('/'));
            // A fresh GET shows the stored password masked, not its value.
            Assert.Equal("******", Value(fresh, "txtPassword"));
            // the cached projects' language directions are the locales a mapping may target
            Assert.Equal(new[] { "de-DE", "en-US", "fr-FR", "sv-SE" }, Options(fresh, "lstTargets").OrderBy(l => l).ToArray());
        }

        /// <summary>Runs <paramref name="test"/> with a CMS language that no mapping holds, as adding a mapping needs: when the
        /// mappings the other jobs keep hold every language of the site, the last one is taken off and put back after.</summary>
        private static void WithFreeLanguage(Action test)
        {
            string html = Connect();
            // The lstSource select offers only unmapped CMS languages. If it has options, nothing
            // is taken and the default tuple, with a null box, marks that. If it has none, the
            // last mapping row is taken off.
            var taken = Options(html, "lstSource").Any() ? default : MappingRows(html).Last();
            if (taken.box != null)
            {
                Post(html, taken.box, "on", "btnDelete2", "Delete");
            }
            try
            {
                test();
            }
            finally
            {
                if (taken.box != null)
                {
                    // The grid shows the two availability flags as "True"/"False". "True" becomes
                    // a ticked box; anything else becomes null, so the box is left unticked.
                    Func<string, string> box = cell => string.Equals(cell, "True", StringComparison.OrdinalIgnoreCase) ? "on" : null;
                    // Cells 2 and 4 hold source and target, 5 and 6 the flags, and 7 the
                    // reviewers. Re-adding from them restores the mapping the other jobs rely on.
                    Post(SitePages.Get(Page), "lstSource", taken.cells[2], "lstTargets", taken.cells[4], "chkAvSource", box(taken.cells[5]), "chkAvTarget", box(taken.cells[6]),
                        "txtEmailReviewers", taken.cells[7], "btnAdd2", "Add");
                }
            }
        }

        [Fact]
        public void Tab2_adds_a_language_mapping_and_deletes_it() => WithFreeLanguage(() =>
        {
            string html = Connect();
            // A reviewer address unique to this run lets Single find exactly this test's row among
            // the rows other jobs keep.
            string source = Options(html, "lstSource").First(), reviewer = "rev-" + Guid.NewGuid().ToString("N") + "@example.com";

            html = Post(html, "lstSource", source, "lstTargets", "sv-SE", "txtEmailReviewers", reviewer, "btnAdd2", "Add");
            var row = MappingRows(html).Single(r => r.cells.Contains(reviewer));
            Assert.Equal(new[] { source, "sv-SE", "True", "True" }, new[] { row.cells[2], row.cells[4], row.cells[5], row.cells[6] });
            // Once mapped, the source language is no longer offered for a new mapping.
            Assert.DoesNotContain(source, Options(html, "lstSource"));

            // The delete box is read from a fresh page, and the post goes to another fresh page of
            // the same state, so the box names match.
            html = Post(SitePages.Get(Page), MappingRows(SitePages.Get(Page)).Single(r => r.cells.Contains(reviewer)).box, "on", "btnDelete2", "Delete");
            Assert.DoesNotContain(MappingRows(html), r => r.cells.Contains(reviewer));
            Assert.Contains(source, Options(html, "lstSource"));
        });

        [Fact]
        public void Tab3_saves_the_general_settings()
        {
            string original = SitePages.Get(Page);
            string html = Post(original, "txtSchedulerUser", "scheduler-admin", "lstRetrieveType", "submissions", "lstTicketNotFound", "confirm", "lstLogLevel", "DEBUG", "txtGrantedRoles", "WebEditors,Translators", "btnSave3", "Save");
            Assert.Equal("Changes saved", Text(html, "lblStatus3"));

            string fresh = SitePages.Get(Page);
            Assert.Equal("scheduler-admin", Value(fresh, "txtSchedulerUser"));
            Assert.Equal(new[] { "submissions" }, Selected(fresh, "lstRetrieveType"));
            Assert.Equal(new[] { "confirm" }, Selected(fresh, "lstTicketNotFound"));
            Assert.Equal(new[] { "DEBUG" }, Selected(fresh, "lstLogLevel"));
            Assert.Equal("WebEditors,Translators", Value(fresh, "txtGrantedRoles"));
            Post(original, "btnSave3", "Save");
        }

        [Fact]
        public void Tab3_archives_and_dumps_the_database_to_the_log()
        {
            // Archives jobs before yesterday. The date is formatted month/day/year,
            // culture-independent, as the hidden field expects.
            string html = Post(SitePages.Get(Page), "txtArchiveDateHidden", DateTime.Now.AddDays(-1).ToString("M/d/yyyy", System.Globalization.CultureInfo.InvariantCulture), "btnArchive", "Archive");
            // Either result is accepted, since what remains to archive depends on the other jobs.
            Assert.Matches("^(Nothing archived|Archived \\d+ jobs and \\d+ jobItems)$", Text(html, "lblStatus3"));

            // The log sits in the current directory under a name carrying today's date, so a run
            // that crosses midnight would look at a new file.
            string log = Path.Combine(Directory.GetCurrentDirectory(), "TalbeRio-" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            int dumps = DumpsIn(log);
            html = Post(html, "btnDumpDb", "Dump");
            Assert.Equal("DB dump completed successfully", Text(html, "lblStatus3"));
            // The dump is written to the log after the status returns. The loop polls up to 50 ×
            // 100 ms until the marker count rises, and the assert then needs exactly one more.
            for (int i = 0; i < 50 && DumpsIn(log) == dumps; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(dumps + 1, DumpsIn(log));
        }

        private static int DumpsIn(string log)
        {
            if (!File.Exists(log))
            {
                return 0;
            }
            // FileShare.ReadWrite allows reading while the site still holds the log open for
            // writing.
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return Regex.Matches(reader.ReadToEnd(), "-----------FINISHED DB DUMP-----------").Count;
            }
        }

        [Fact]
        public void Tab4_sets_which_properties_of_a_content_type_are_translatable()
        {
            // StandardPage's type id, read from its option in pageTypeList.
            string type = Regex.Match(SitePages.Get(Page), "<option value=\"(\\d+)\">StandardPage \\[Site\\]</option>").Groups[1].Value;
            // Posting the select as the event target reloads the grid of properties for that type.
            Func<string> open = () => Post(SitePages.Get(Page), "pageTypeList", type, "__EVENTTARGET", "pageTypeList");
            // The checkbox in the row whose next cell is Heading. Group 1 is its full name.
            Func<string, Match> heading = html => Regex.Match(html, "<input[^>]*name=\"(pagePropsGrid\\$ctl\\d+\\$chkTranslate)\"[^>]*/>\\s*</td><td>Heading</td>");

            Match box = heading(open());
            Assert.Contains("checked", box.Value);
            Post(open(), box.Groups[1].Value, null, "__EVENTTARGET", box.Groups[1].Value);
            Assert.DoesNotContain("checked", heading(open()).Value);

            Post(open(), box.Groups[1].Value, "on", "__EVENTTARGET", box.Groups[1].Value);
            Assert.Contains("checked", heading(open()).Value);
        }

        [Fact]
        public void Tab5_saves_the_commerce_defaults()
        {
            string html = Connect();
            // After a successful connection the page includes tab 5.
            Assert.Contains("id=\"actionTab5\"", html);
            Assert.Equal("Changes saved", Text(Post(html, "lstCommProject", "PRJ-SHOP", "btnSave5", "Save"), "lblStatus5"));
            Assert.Equal(new[] { "PRJ-SHOP" }, Selected(SitePages.Get(Page), "lstCommProject"));
        }

        [Fact]
        public void Tab6_cleans_up_with_the_clean_password()
        {
            string html = Connect();
            html = Post(html, "cleanType", "cleanTypeHistory", "cleanPassword", "CLEAN_secret", "btnClearDB", "Clean");
            // the history the other jobs left is deleted (a count on the status line), or there is none (an info on the error line)
            Assert.Matches("^(INFO: No history submissions deleted|\\d+ items were deleted.*)$", Text(html, "lblErorrStatus6") + Text(html, "lblStatus6"));
            Assert.Matches("^Jobs:\\d+$", Text(html, "lblProjects"));
            // Remap runs on the page returned by the clean-up and reports on tab 6's status line.
            Assert.Equal("Done", Text(Post(html, "btnRemap", "Remap"), "lblStatus6"));
        }

        [Fact]
        public void Tab7_saves_the_mail_settings_and_sends_a_test_mail()
        {
            string to = "admin-" + Guid.NewGuid().ToString("N") + "@example.com";
            // Points the mail settings at the local SMTP port from StandIns.Smtp, with a recipient
            // unique to this run.
            string html = Post(SitePages.Get(Page), "txtSmtpHost", "127.0.0.1", "txtSmtpPort", StandIns.Smtp.ToString(), "txtMailRecepients", to, "btnSave7", "Save");
            Assert.Equal("Changes saved", Text(html, "lblStatus7"));
            Assert.Equal(to, Value(SitePages.Get(Page), "txtMailRecepients"));

            html = Post(html, "btnTestEmail", "Send");
            Assert.Equal("Test email(s) sent", Text(html, "lblStatus7"));
            // Single fails unless exactly one captured mail names this recipient.
            string mail = StandIns.Mails().Single(m => m.Contains(to));
            Assert.Contains("Subject: Test email from TalbeRio adaptor", mail);
        }

        [Fact]
        public void Tab9_saves_the_wizard_defaults()
        {
            string original = Connect();
            // The relative due date goes into both the visible and the hidden field. The read-back
            // checks the hidden one.
            string html = Post(original, "lstCmsProject", "PRJ-SHOP", "txtDefDueDate", "+5d", "txtDefDueDateHidden", "+5d", "chkIncludeRefPages", "on", "txtRefDepth", "2",
                "ddlPostTranslationAction", "AUTO_PUBLISH", "btnSave9", "Save");
            Assert.Equal("Changes saved", Text(html, "lblStatus9"));

            string fresh = SitePages.Get(Page);
            Assert.Equal(new[] { "PRJ-SHOP" }, Selected(fresh, "lstCmsProject"));
            Assert.Equal("+5d", Value(fresh, "txtDefDueDateHidden"));
            Assert.Equal("on", Value(fresh, "chkIncludeRefPages"));
            Assert.Equal("2", Value(fresh, "txtRefDepth"));
            Assert.Equal(new[] { "AUTO_PUBLISH" }, Selected(fresh, "ddlPostTranslationAction"));
            // Restores tab 9 by posting the connected page from before the change.
            Post(original, "btnSave9", "Save");
        }

        [Fact]
        public void Tab10_starts_the_scheduler_now()
        {
            string html = Post(Connect(), "chkSchedSend", "on", "btnSave10", "Run now");
            Assert.Equal("Job started", Text(html, "lblStatus10"));

            // the index lists each scheduled job with its last message: the scheduler has run, the sample job has not
            string index = null;
            // A null index forces at least one fetch. Polling continues up to 100 × 100 ms while
            // the scheduler's entry still reads " running".
            for (int i = 0; i < 100 && (index == null || Job(index, "Talberio Scheduler").Contains(" running")); i++)
            {
                Thread.Sleep(100);
                index = SitePages.Get("/");
            }
            Assert.Contains("<pre>", Job(index, "Talberio Scheduler"));
            Assert.DoesNotContain("<pre>", Job(index, "ScheduledJobExample"));
        }

        /// <summary>
        /// The list item holding the job's form and name. Neither tempered part can cross a
        /// "&lt;/li&gt;", so the match stays within one job.
        /// </summary>
        private static string Job(string index, string name) => Regex.Match(index, "<li><form[^>]*>(?:(?!</li>).)*" + name + "(?:(?!</li>).)*</li>", RegexOptions.Singleline).Value;

        [Fact]
        public void Tab11_saves_the_import_settings()
        {
            string original = SitePages.Get(Page);
            string html = Post(original, "txtExclude", "MetaKeywords", "lstSaveStatus", "ready", "lstCopyUrl", "2", "lstXhtmlImport", "xhtmlSource", "btnSave11", "Save");
            Assert.Equal("Changes saved", Text(html, "lblStatus11"));

            string fresh = SitePages.Get(Page);
            Assert.Equal("MetaKeywords", Value(fresh, "txtExclude"));
            Assert.Equal(new[] { "ready" }, Selected(fresh, "lstSaveStatus"));
            Assert.Equal(new[] { "2" }, Selected(fresh, "lstCopyUrl"));
            Assert.Equal(new[] { "xhtmlSource" }, Selected(fresh, "lstXhtmlImport"));
            Post(original, "btnSave11", "Save");
        }

        [Fact]
        public void Tab12_saves_the_dashboard_paging()
        {
            string original = SitePages.Get(Page);
            Assert.Equal("Changes saved", Text(Post(original, "txtDashboardPaging", "25", "btnSave12", "Save"), "lblStatus12"));
            Assert.Equal("25", Value(SitePages.Get(Page), "txtDashboardPaging"));
            Post(original, "btnSave12", "Save");
        }

        [Fact]
        public void Tab13_saves_preview_and_logging_and_checks_the_connection()
        {
            string original = SitePages.Get(Page);
            // Saving with the allow box ticked also checks the connection, and the result is
            // appended to the status.
            string html = Post(original, "chkPssAllow", "on", "txtPssUrl", StandIns.Connect.BaseUrl, "txtPssApiKey", "local-api-key", "txtPssConnector", "CK-SITE", "btnSave13", "Save");
            Assert.Equal("Changes saved. Connection is correct", Text(html, "lblStatus13"));
            string fresh = SitePages.Get(Page);
            Assert.Equal(StandIns.Connect.BaseUrl, Value(fresh, "txtPssUrl"));
            Assert.Equal("CK-SITE", Value(fresh, "txtPssConnector"));

            // a wrong key is stored, and the check says the connection fails
            html = Post(fresh, "chkPssAllow", "on", "txtPssApiKey", "wrong-key", "btnSave13", "Save");
            Assert.StartsWith("Changes saved. <font color=\"red\">Configuration incorrect.", Text(html, "lblStatus13"));
            // Puts the working key back and unticks the allow box, posted as null.
            Post(html, "chkPssAllow", null, "txtPssApiKey", "local-api-key", "btnSave13", "Save");
        }

        [Fact]
        public void Tab14_saves_the_auto_submission() => WithFreeLanguage(() =>
        {
            string reviewer = "auto-" + Guid.NewGuid().ToString("N") + "@example.com", mapped = Connect();
            // Adds a mapping from a free source language to de-DE, so the auto-submission has a
            // target to select.
            mapped = Post(mapped, "lstSource", Options(mapped, "lstSource").First(), "lstTargets", "de-DE", "txtEmailReviewers", reviewer, "btnAdd2", "Add");
            // The target offered for auto-submission is the mapping's cell 2, the source column of
            // the grid.
            string original = SitePages.Get(Page), target = MappingRows(original).Single(r => r.cells.Contains(reviewer)).cells[2];
            string html = Post(original, "chkAutoSubEnabled", "on", "lstAutoSubProject", "PRJ-WEB", "lstAutoSubTarget", target, "txtAutoSubDueHidden", "+3d",
                "txtAutoSubPrefix", "AUTO", "txtAutoSubRefDepth", "1", "btnSave14", "Save");
            Assert.Equal("Changes saved", Text(html, "lblStatus14"));

            string fresh = SitePages.Get(Page);
            Assert.Equal("on", Value(fresh, "chkAutoSubEnabled"));
            Assert.Equal(new[] { "PRJ-WEB" }, Selected(fresh, "lstAutoSubProject"));
            Assert.Equal(new[] { target }, Selected(fresh, "lstAutoSubTarget"));
            Assert.Equal("AUTO", Value(fresh, "txtAutoSubPrefix"));
            // Disables auto-submission again, then deletes the mapping this test added.
            Post(fresh, "chkAutoSubEnabled", null, "btnSave14", "Save");
            Post(fresh, MappingRows(fresh).Single(r => r.cells.Contains(reviewer)).box, "on", "btnDelete2", "Delete");
        });

        [Fact]
        public void Tab15_watches_the_log()
        {
            // Starts watching the last 50 log entries, newest first.
            string html = Post(SitePages.Get(Page), "txtLastLogSize", "50", "lstLogSort", "newestTop", "btnSave15", "Start");
            Assert.Equal("Watching log ", Text(html, "lblStatus15"));
            // A page load writes its start entry to the log. The timer tick that follows lists it
            // in GridView1.
            SitePages.Get(Page);

            string ticked = Post(html, "__EVENTTARGET", "LogTimer");
            Assert.Contains("[PageLoad] Starting config page...", Regex.Match(ticked, "<table[^>]*id=\"GridView1\".*?</table>", RegexOptions.Singleline).Value);
            Assert.Equal("Stopped Watching", Text(Post(ticked, "btnSave15", "Stop"), "lblStatus15"));
        }

        [Fact]
        public void Connection_errors_show_on_the_connection_tab()
        {
            // The finally block saves a working connection again whatever the asserts found.
            try
            {
                string html = Connect();
                // The file format is checked after the save, so its error is appended to "Changes
                // saved".
                Assert.Equal("Changes saved. <font color=\"red\">Classifier not supported</font>", Text(Post(html, "txtFileFormat", "Word", "btnSave1", "Save"), "lblStatus1"));
                // An empty URL stops the save and is reported on the error label.
                Assert.Equal("ERROR: TalbeRio Url is required", Text(Post(html, "txtURL", "", "btnSave1", "Save"), "lblErrorStatus1"));
                Assert.Equal("ERROR: Configuration not saved. Batch size value ten is incorrect", Text(Post(html, "txtMaxTargets", "ten", "btnSave1", "Save"), "lblErrorStatus1"));
                // Connect with a wrong password still saves, but reports that no connection was
                // made.
                Assert.Equal("Changes saved. <font color=\"red\">No PD connection</font>", Text(Connect("wrong"), "lblStatus1"));
            }
            finally
            {
                Connect();
            }
        }

        [Fact]
        public void Invalid_values_are_refused_as_the_page_says()
        {
            // Every post starts from this one unchanged page, so each check sees only its own
            // invalid value. The label ids differ per tab and are used as the page spells them.
            string html = SitePages.Get(Page);
            Assert.Equal("ERROR: Default Due Date is incorrect", Text(Post(html, "txtDefDueDateHidden", "1/1/2001", "btnSave9", "Save"), "lblErorrStatus9"));
            Assert.Equal("ERROR: Reference depth must be positive integer", Text(Post(html, "txtRefDepth", "-1", "btnSave9", "Save"), "lblErorrStatus9"));
            Assert.Equal("ERROR: Value many is incorrect. Must be integer", Text(Post(html, "txtDashboardPaging", "many", "btnSave12", "Save"), "lblErrorStatus12"));
            Assert.Equal("ERROR: problem parsing Smtp port 'smtp'", Text(Post(html, "txtSmtpHost", "127.0.0.1", "txtSmtpPort", "smtp", "txtMailRecepients", "a@example.com", "btnSave7", "Save"), "lblErorrStatus7"));
            Assert.Equal("ERROR: SMTP Host is required", Text(Post(html, "txtSmtpHost", "", "btnTestEmail", "Send"), "lblErorrStatus7"));
            Assert.Equal("ERROR: Please select at least one task", Text(Post(html, "btnSave10", "Run now"), "lblErorrStatus10"));
            Assert.Equal("ERROR: GCC Url is required", Text(Post(html, "chkPssAllow", "on", "txtPssUrl", "", "btnSave13", "Save"), "lblErrorStatus13"));
            Assert.Equal("ERROR: GCC Logger Origin is required", Text(Post(html, "chkGccLogging", "on", "txtPssUrl", "http://127.0.0.1/", "txtPssConnector", "CK-SITE", "txtGccOrigin", "", "btnSave13", "Save"), "lblErrorStatus13"));
            // Enabling auto-submission with no target selected is refused.
            Assert.Equal("ERROR: Select at least one target language", Text(Post(html, "chkAutoSubEnabled", "on", "lstAutoSubTarget", null, "txtAutoSubDueHidden", "+1d", "btnSave14", "Save"), "lblErrorStatus14"));
            Assert.Equal("ERROR: Value lots is incorrect. Must be integer", Text(Post(html, "txtLastLogSize", "lots", "btnSave15", "Start"), "lblErrorStatus15"));
        }

        [Fact]
        public void Clean_up_needs_the_clean_password_and_valid_input()
        {
            string html = Connect();
            // The plain connection password is not the clean password and is refused.
            Assert.Equal("ERROR: Password incorrect", Text(Post(html, "cleanType", "cleanType1", "cleanPassword", "secret", "btnClearDB", "Clean"), "lblErorrStatus6"));
            // A job id has to parse as a number.
            Assert.Equal("ERROR: TalbeRioJob Id 'abc' is incorrect", Text(Post(html, "cleanType", "cleanType4", "cleanProjectId", "abc", "cleanPassword", "CLEAN_secret", "btnClearDB", "Clean"), "lblErorrStatus6"));
            // A day-first date cannot be parsed as the month-first date the field expects.
            Assert.Equal("ERROR: Error parsing date 31/12/2020", Text(Post(html, "cleanType", "cleanType3", "cleanDateHidden", "31/12/2020", "cleanPassword", "CLEAN_secret", "btnClearDB", "Clean"), "lblErorrStatus6"));
        }
    }
}
