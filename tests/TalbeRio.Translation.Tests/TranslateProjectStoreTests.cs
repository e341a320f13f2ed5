/*
 * Exercises the translateproject REST store in two ways. Site sends real HTTP requests to the
 * seeded site, configures it through Configuration page postbacks and reads stored jobs back by
 * scraping the index page. Rules builds TranslationProject content in process, saves it and calls
 * TranslateProjectStore.Get, so each validation refusal can be matched to its message. Most tests
 * call Configure first because the site settings are shared between tests, and tests that switch a
 * setting off restore it in a finally block. The last test builds contexts with chosen principals
 * to check the route's status codes and the filter's result for each access level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalbeRio.Stubs.Site;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.Repositories;
using TalbeRio.Translation.RestStore;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The "translateproject" REST store as the edit view's scripts call it: through the site's store route, on the seeded
    // site configured on the Configuration page; the stored Translation Job is read back from the site's index page.
    // Then the store's validation rules and the access levels of its authorization filter.
    public class TranslateProjectStoreTests : SiteTest
    {
        /// <summary>
        /// Ids after this path are either a job reference or contentId:projectId:action, with an
        /// empty middle part when no job is involved, as in 6::isEnabled.
        /// </summary>
        private const string Store = "/modules/TalbeRio.Translation/stores/translateproject";

        [Fact]
        public void Validate_accepts_a_complete_job()
        {
            Site.Configure();
            string job = Site.NewJob("6");

            // A GET with just the job reference returns the store's validation answer for that
            // job.
            JObject answer = Site.Call("GET", job);

            Assert.Equal(200, (int)answer["status"]);
            // The single target that PRJ-SHOP allows is expected on the job, even though this test
            // never chose one.
            Assert.Equal("de:de-DE", Site.Shown(job)["Locale.TargetLocales"]);
        }

        [Fact]
        public void AddToJob_adds_the_content_to_the_jobs_reference_list_once()
        {
            Site.Configure();
            // Split drops the version suffix after the underscore, because the action takes the
            // job's plain id.
            string job = Site.NewJob("6").Split('_')[0];

            JObject answer = Site.Call("GET", "7:" + job + ":addToJob");

            // Item 6 is About us, so the job made from it has a name that starts with About us_.
            Assert.StartsWith("Item added to job About us_", (string)answer["message"]);
            // ReferenceList holds only the added item 7; the item the job was created from does
            // not appear in it.
            Assert.Equal("7", Site.Shown(job)["ReferenceList"]);
            // Repeating the same call must not add a duplicate, so the store answers with this
            // message instead.
            Assert.Equal("Item already exists in job", (string)Site.Call("GET", "7:" + job + ":addToJob")["message"]);
        }

        [Fact]
        public void AddToJobUi_and_removeFromJobUi_change_the_jobs_list_by_POST()
        {
            Site.Configure();
            string job = Site.NewJob("6").Split('_')[0];

            // The POST body is JSON carrying projectId, contentId and action, as Post builds it.
            JToken added = Site.Post(job, "7", "addToJobUi");
            // The answer is a string that holds the job's list as a JSON array, hence the second
            // parse.
            Assert.Equal(new[] { "6", "7" }, JArray.Parse((string)added).Select(r => (string)r["ContentReference"]));
            // Item 7 is News, so its name on the index page shows that the change was saved and
            // not only returned.
            Assert.Contains("\"News\"", Site.Shown(job)["CustomReferences"]);

            JToken removed = Site.Post(job, "6", "removeFromJobUi");
            // removeFromJobUi answers with an array directly, and only News is left after item 6,
            // About us, is removed.
            Assert.Equal(new[] { "News" }, removed.Select(r => (string)r["Name"]));
            Assert.DoesNotContain("About us", Site.Shown(job)["CustomReferences"]);
        }

        [Fact]
        public void AddToNewJob_creates_a_job_under_the_translation_root_filled_from_the_settings()
        {
            Site.Configure();

            string job = Site.NewJob("7");

            Dictionary<string, string> shown = Site.Shown(job);
            Assert.StartsWith("News_", shown["Name"]);
            // Shown takes the parent from the nearest TranslationRoot entry above the job on the
            // index page.
            Assert.Equal("TalbeRio Translations", shown["Parent"]);
            Assert.Equal("7", JArray.Parse(shown["CustomReferences"]).Single()["ContentReference"]);
            // ProjectTicket is stored as a JSON object, so only its Ticket field is compared with
            // the lstCmsProject value set in Configure.
            Assert.Equal("PRJ-SHOP", JObject.Parse(shown["Locale.ProjectTicket"])["Ticket"]);
            // The default source en becomes en-US through the language map that Configure adds,
            // stored as code:locale.
            Assert.Equal("en:en-US", shown["Locale.SourceLocale"]);
            Assert.Equal("NONE", shown["PostTranslationAction"]);
            // The +5d default is checked with a day of margin on either side, so the time of day
            // the test runs does not matter.
            Assert.InRange(DateTime.Parse(shown["DueDate"]), DateTime.Now.AddDays(4), DateTime.Now.AddDays(6));
        }

        [Fact]
        public void IsEnabled_tells_whether_auto_submission_is_on()
        {
            Site.Configure();
            // The result is the text 1 or 0, not a number.
            Assert.Equal("1", (string)Site.Call("GET", "6::isEnabled")["result"]);

            // A null value leaves the checkbox out of the post, so auto-submission is switched
            // off.
            Site.Admin(14, "btnSave14", ("chkAutoSubEnabled", null));
            try
            {
                Assert.Equal("0", (string)Site.Call("GET", "6::isEnabled")["result"]);
                Assert.Equal("AutoSubmission is not enabled", (string)Site.Call("GET", "6::autoSubmit")["message"]);
            }
            finally
            {
                // Runs even when an assertion fails, so later tests again find auto-submission on.
                Site.Configure();
            }
        }

        [Fact]
        public void AutoSubmit_queues_a_submission_that_the_scheduler_sends()
        {
            Site.Configure();
            // submissions wait for the scheduler's run instead of starting it themselves
            Site.Admin(3, "btnSave3", ("lstSubmitType", "Scheduled"));
            try
            {
                // A first run sends anything already waiting, so the next run's count covers only
                // this test's submission.
                Site.RunScheduler();

                Assert.Equal("111", (string)Site.Call("GET", "4::autoSubmit")["result"]);

                string sent = null;
                // The queued submission may not be picked up by the first run, so the scheduler is
                // run repeatedly for up to 30 seconds; the last message becomes the failure text.
                Assert.True(SpinWait.SpinUntil(() => (sent = Site.RunScheduler()).Contains("1 submission(s) started"), 30000), sent);
                Assert.Contains("1 documents(s) sent for translation", sent);
            }
            finally
            {
                // Restores immediate submission, so submissions in other tests start without the
                // scheduler.
                Site.Admin(3, "btnSave3", ("lstSubmitType", "Immediately"));
            }
        }

        [Fact]
        public void TranslateProject_creates_a_job_from_all_items_of_a_CMS_project()
        {
            Site.Configure();
            // The project id is assigned by the seeding, so it is read from the index entry that
            // looks like Spring campaign [n].
            string project = Regex.Match(SitePages.Get("/"), @"<li>Spring campaign \[(\d+)\]").Groups[1].Value;

            // Here the project id goes in the middle slot and the content part is 0.
            JObject answer = Site.Call("GET", "0:" + project + ":translateProject");

            // The new job comes back under result.ID, which Shown accepts with or without a
            // version suffix.
            Dictionary<string, string> shown = Site.Shown((string)answer["result"]["ID"]);
            Assert.Equal("Spring campaign", shown["Name"]);
            // The names are sorted because the order in which the project's items are added is not
            // part of the check.
            Assert.Equal(new[] { "About us", "Welcome teaser" }, JArray.Parse(shown["CustomReferences"]).Select(r => (string)r["Name"]).OrderBy(n => n));
        }

        [Fact]
        public void Validation_refuses_an_incomplete_job_with_its_reason()
        {
            Rules.Configure();
            // An unchanged job must pass, so each refusal below comes from its one change.
            Assert.Equal(200, Rules.Validate(tp => { }).Value<int>("status"));

            // Every call builds and saves a new job, so the refusals do not affect each other; one
            // hour in the past is enough to fail the due date rule.
            Assert.Equal("Due Date should be greater than today", Rules.Refusal(tp => tp.DueDate = DateTime.Now.AddHours(-1)));
            Assert.Equal("Please select TalbeRio Translation Project", Rules.Refusal(tp => tp.Locale.ProjectTicket = null));
            Assert.Equal("Please select source language", Rules.Refusal(tp => tp.Locale.SourceLocale = ""));
            // PRJ-WEB translates en-US into both mapped targets: the editor must choose
            Assert.Equal("Error: Please select at least one target language", Rules.Refusal(tp => tp.Locale.TargetLocales = null));
            Assert.Equal("Please add items for translation", Rules.Refusal(tp => tp.ReferenceList = null));
            // A second entry with the same content link as the first one, item 6, triggers the
            // duplicate rule.
            Assert.Equal("Duplicate items are not allowed in ReferenceList property",
                Rules.Refusal(tp => tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = tp.ReferenceList.Items[0].ContentLink })));
            // The job's only attribute is mandatory, so dropping the attribute list counts as
            // missing required attributes.
            Assert.Equal("Please set required custom attributes", Rules.Refusal(tp => tp.Locale.CustomAttributes = null));
        }

        [Fact]
        public void Validation_sets_the_only_possible_target_and_saves_the_job()
        {
            Rules.Configure();

            JObject answer = Rules.Validate(tp =>
            {
                // With PRJ-SHOP there is only one possible target, so validation fills it in
                // instead of refusing as it does for PRJ-WEB.
                tp.Locale.ProjectTicket = JsonConvert.SerializeObject(Rules.Project("PRJ-SHOP"));
                tp.Locale.TargetLocales = null;
            });

            Assert.Equal(200, (int)answer["status"]);
            // The job is read back through the manager by the answer's Id, which shows the target
            // was saved and not only returned.
            Assert.Equal("de:de-DE", Manager.GetTranslationProject((string)answer["Id"]).Locale.TargetLocales);
        }

        [Fact]
        public void The_store_route_applies_the_access_levels_of_the_translation_root()
        {
            // the root's rights as the CMS gives them: full access for administrators, read for everyone
            IPrincipal reader = new GenericPrincipal(new GenericIdentity("reader", "Forms"), new string[0]);
            // An empty name gives an unauthenticated identity, which is what separates the 401
            // here from the reader's 403.
            IPrincipal anonymous = new GenericPrincipal(new GenericIdentity(""), new string[0]);

            // An editor passes the route, a signed-in user with read rights only is forbidden, and
            // an anonymous user is asked to sign in.
            Assert.Equal(200, Rules.Route(SiteStartup.Editor, "6::isEnabled").Status);
            Assert.Equal(403, Rules.Route(reader, "6::isEnabled").Status);
            Assert.Equal(401, Rules.Route(anonymous, "6::isEnabled").Status);

            // For the filter, a null Result means the request goes on: read and any let the reader
            // through, and every stronger level gives 403.
            foreach (string level in new[] { "read", "any" })
            {
                Assert.Null(Rules.Authorize(level, reader));
            }
            foreach (string level in new[] { "create", "edit", "delete", "admin", "rwc" })
            {
                Assert.Equal(403, Assert.IsType<StatusCodeResult>(Rules.Authorize(level, reader)).StatusCode);
            }
            foreach (string level in new[] { "read", "any", "create", "edit", "delete", "admin", "rwc" })
            {
                Assert.Null(Rules.Authorize(level, SiteStartup.Editor));
            }
            // An anonymous user gets a challenge rather than a 403, even for read.
            Assert.IsType<ChallengeResult>(Rules.Authorize("read", anonymous));
        }

        /// <summary>The site as the store's client and its admin see it: the Configuration page, the store route, the index page.</summary>
        private static class Site
        {
            /// <summary>
            /// The body is parsed as one JSON object, and callers read status, message or result
            /// from it.
            /// </summary>
            public static JObject Call(string verb, string id) => JObject.Parse(SitePages.Send(verb, Store + "/" + id).Text());

            /// <summary>
            /// The property names of the anonymous object become the JSON keys projectId, contentId
            /// and action.
            /// </summary>
            public static JToken Post(string projectId, string contentId, string action) =>
                JToken.Parse(SitePages.Send("POST", Store, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { projectId, contentId, action })), "application/json").Text());

            /// <summary>A new job holding one content item, as the edit view's "new translation job" makes it; its reference with version.</summary>
            public static string NewJob(string contentId) => (string)Call("GET", contentId + "::addToNewJob")["result"];

            /// <summary>Project Director, an English source with a German target, jobs for PRJ-SHOP (en-US into de-DE only)
            /// due in five days, and auto-submission of English content into German.</summary>
            public static void Configure()
            {
                // Connection tab: the translation server's address, credentials, file format and a
                // target limit.
                Admin(1, "btnSave1", ("txtURL", StandIns.ProjectDirector.Url), ("txtUsername", "editor"), ("txtPassword", "secret"),
                    ("txtFileFormat", "EPiServer XML"), ("txtMaxTargets", "100"));
                // The current language map is read first, so each mapping below is added only when
                // missing and repeated runs do not add duplicates.
                string map = SitePages.FormFields(SitePages.Get(SitePages.Ui + "Configuration.aspx"))["txtAutoLangMap"];
                if (!map.Contains("\"en-US\""))
                {
                    // en maps to en-US, available as a source but not as a target; de maps to
                    // de-DE the other way round.
                    Admin(2, "btnAdd2", ("lstSource", "en"), ("lstTargets", "en-US"), ("chkAvSource", "on"), ("chkAvTarget", null));
                }
                if (!map.Contains("\"de-DE\""))
                {
                    Admin(2, "btnAdd2", ("lstSource", "de"), ("lstTargets", "de-DE"), ("chkAvSource", null), ("chkAvTarget", "on"));
                }
                // Defaults for new jobs: the project, the source language and a due date relative
                // to today.
                Admin(9, "btnSave9", ("lstCmsProject", "PRJ-SHOP"), ("lstDefSource", "en"), ("txtDefDueDateHidden", "+5d"));
                // Auto-submission from English into German with a reference depth of 1 and no
                // post-translation action; isEnabled and autoSubmit depend on it.
                Admin(14, "btnSave14", ("chkAutoSubEnabled", "on"), ("lstAutoSubProject", "PRJ-SHOP"), ("lstAutoSubSource", "en"),
                    ("lstAutoSubTarget", "de"), ("txtAutoSubDueHidden", "+5d"), ("txtAutoSubRefDepth", "1"), ("lstAutoSubPostTrans", "NONE"));
            }

            /// <summary>Posts one tab of the Configuration page with its button.</summary>
            public static string Admin(int tab, string button, params (string Name, string Value)[] fields)
            {
                string page = SitePages.Ui + "Configuration.aspx";
                // A fresh GET supplies the page's current form state, so only the named fields
                // change; curpage picks the tab and the button key picks the handler.
                var changes = new Dictionary<string, string> { ["curpage"] = tab.ToString(), [button] = "x" };
                foreach ((string name, string value) in fields)
                {
                    changes[name] = value;
                }
                return SitePages.PostBack(page, SitePages.Get(page), changes);
            }

            /// <summary>Sends what is waiting, as the Configuration page's "Run now" does; the scheduler's message once it is done.</summary>
            public static string RunScheduler()
            {
                // Only sending is ticked, so the run neither retrieves nor cancels.
                Admin(10, "btnSave10", ("chkSchedSend", "on"), ("chkSchedRetrieve", null), ("chkSchedCancel", null));
                Match job = null;
                // Polls the index page for up to 30 seconds until the scheduler's entry stops
                // saying running; group 2 holds its last message from the pre element, or is empty
                // if there is none.
                SpinWait.SpinUntil(() => !(job = Regex.Match(SitePages.Get("/"), @"Talberio Scheduler \(.*?\) <input[^>]*/>( running)?(?:<pre>(.*?)</pre>)?", RegexOptions.Singleline)).Groups[1].Success, 30000);
                // The message is HTML-decoded so callers can match plain text.
                return WebUtility.HtmlDecode(job.Groups[2].Value);
            }

            /// <summary>A Translation Job as the index page shows it: name, parent, and each property's value (the chosen values of choices).</summary>
            public static Dictionary<string, string> Shown(string job)
            {
                string html = SitePages.Get("/");
                // The index page lists content by id without a version, so any suffix after the
                // underscore is dropped.
                string id = job.Split('_')[0];
                // Matches the job's entry by id and TranslationProject type, skips any links after
                // it, and captures the name and the list of its properties.
                Match item = Regex.Match(html, @"<li>([^<]*) \[" + id + @", TranslationProject, [^\]]*\](?:\s*<a [^>]*>[^<]*</a>)*<dl>(.*?)</dl><ul>", RegexOptions.Singleline);
                Assert.True(item.Success, "job " + id + " not shown");
                // The greedy .* finds the last TranslationRoot entry before the job, which gives
                // the parent name.
                Match parent = Regex.Match(html.Substring(0, item.Index), @".*<li>([^<\[]*) \[\d+, TranslationRoot", RegexOptions.Singleline);
                var shown = new Dictionary<string, string> { ["Name"] = WebUtility.HtmlDecode(item.Groups[1].Value), ["Parent"] = parent.Groups[1].Value };
                // Each dt/dd pair is one property, and the pattern stops at the end of its dd
                // without running into the next pair.
                foreach (Match p in Regex.Matches(item.Groups[2].Value, @"<dt>([^<]*)</dt><dd>((?:(?!<dt>|</dd>).)*)</dd>", RegexOptions.Singleline))
                {
                    string value = p.Groups[2].Value;
                    // A choice renders as a select, so its value is the selected option values
                    // joined by commas, such as de:de-DE; any other value is its decoded text.
                    shown[p.Groups[1].Value] = WebUtility.HtmlDecode(value.StartsWith("<select")
                        ? string.Join(",", Regex.Matches(value, "<option value=\"([^\"]*)\" selected>").Cast<Match>().Select(o => o.Groups[1].Value))
                        : value);
                }
                return shown;
            }
        }

        /// <summary>Jobs shaped as an editor shapes them in the CMS, checked by the store; the store route and its filter under other users.</summary>
        private static class Rules
        {
            public static void Configure() => Job.Configure();

            /// <summary>
            /// Single fails the test if no project, or more than one, has this ticket.
            /// </summary>
            public static ui.GLProject Project(string ticket) =>
                ServiceLocator.Current.GetInstance<ITalbeRioProjectRepository>().GetProjects().Single(p => p.Ticket == ticket);

            /// <summary>A complete job (About us into Swedish for PRJ-WEB, its mandatory attribute set) changed by <paramref name="shape"/>, then checked.</summary>
            public static JObject Validate(Action<TranslationProject> shape)
            {
                var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
                // The job starts from the content type's defaults under the translation root.
                var tp = repository.GetDefault<TranslationProject>(TranslationProjectService.TranslationRoot);
                tp.Name = "rules " + Guid.NewGuid().ToString("N").Substring(0, 6);
                tp.DueDate = DateTime.Now.AddDays(5);
                tp.Locale.ProjectTicket = JsonConvert.SerializeObject(Project("PRJ-WEB"));
                tp.Locale.SourceLocale = "en:en-US";
                tp.Locale.TargetLocales = "sv:sv-SE";
                // One mandatory combo attribute that has a value, so the attribute rule passes
                // until a test removes the list.
                tp.Locale.CustomAttributes = "[{\"name\":\"Department\",\"type\":\"COMBO\",\"mandatory\":true,\"value\":\"Sales\"}]";
                tp.ReferenceList = new ContentArea();
                tp.ReferenceList.Items.Add(new ContentAreaItem { ContentLink = new ContentReference(6) });
                // The shape runs after every field is set, so a test changes exactly one part of
                // an otherwise valid job.
                shape(tp);
                // NoAccess as the required level lets the save go through regardless of the
                // current user's rights.
                ContentReference link = repository.Save(tp, EPiServer.DataAccess.SaveAction.Save, EPiServer.Security.AccessLevel.NoAccess);
                // The store's dependencies are resolved from the service locator, so the route and
                // its filter are bypassed.
                var store = ActivatorUtilities.CreateInstance<TranslateProjectStore>((IServiceProvider)ServiceLocator.Current);
                // The RestResult data becomes a JObject, so status and message read the same way
                // as in the HTTP answers.
                return JObject.FromObject(((RestResult)store.Get(link.ID.ToString())).Data);
            }

            public static string Refusal(Action<TranslationProject> shape)
            {
                JObject answer = Validate(shape);
                // A refusal must come with 400; its message is returned for comparison.
                Assert.Equal(400, (int)answer["status"]);
                return (string)answer["message"];
            }

            /// <summary>A GET through the site's store route by <paramref name="user"/>.</summary>
            public static RestStores.Result Route(IPrincipal user, string id)
            {
                // Builds a System.Web context for the store URL with the given user; the response
                // body goes to a StringWriter that is then dropped.
                var context = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1" + Store + "/" + id, ""), new System.Web.HttpResponse(new StringWriter())) { User = user };
                return RestStores.Handle(context, "translateproject", id);
            }

            public static IActionResult Authorize(string level, IPrincipal user)
            {
                // GenericPrincipal derives from ClaimsPrincipal, so the principals in these tests
                // pass this cast.
                var http = new DefaultHttpContext { User = (System.Security.Claims.ClaimsPrincipal)user };
                var context = new AuthorizationFilterContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), new List<IFilterMetadata>());
                // The filter leaves Result null to let the action run and sets it to stop the
                // request, so the returned value is the outcome.
                new TalbeRioAuthorize(level).OnAuthorization(context);
                return context.Result;
            }
        }
    }
}
