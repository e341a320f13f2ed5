/*
 * Runs the CMS scheduled job end to end. Job writes the connection, mail and language settings,
 * builds submissions, and starts the scheduled job through the CMS executor with a task string,
 * waiting for its message. Tests then read the stored job and items, the language jobs, the
 * content versions, the mails collected by StandIns, and the PDAdmin and StandIns.Connect sides.
 * Job.Configure only adjusts shared settings and mappings, so submissions from other tests stay in
 * the stores, and each test picks out its own by job name, guid or workId. SiteServer serves the
 * site's pages over real HTTP for the preview step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Scheduler;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Newtonsoft.Json;
using TalbeRio.Stubs.Site;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The scheduled job "Talberio Scheduler", started the way the CMS scheduler starts it, on submissions made the way the
    // wizard makes them, against the Project Director, Connect and SMTP stand-ins.
    public class ScheduledJobTests : SiteTest
    {
        [Fact]
        public void Send_uploads_each_content_item_and_starts_the_submission()
        {
            Job.Configure();
            TalbeRioJob job = Job.Submit("send", PostTranslationAction.NONE, "About us", "sv", "de");

            string result = Job.Run("1000");

            Assert.Contains("submission(s) started", result);
            // The stored copy, not the local object, carries the remote id and submission id set
            // during the run.
            TalbeRioJob sent = Job.Stored(job);
            Assert.Equal(TranslationStatus.Sent, sent.Status);
            Assert.NotNull(sent.remoteId);
            Assert.True(sent.submissionId > 0);
            List<TalbeRioJobItem> items = Job.Items(job);
            // Items come back ordered by language, so de precedes sv.
            Assert.Equal(new[] { "de", "sv" }, items.Select(i => i.projectLanguage));
            Assert.All(items, i => Assert.Equal((int)TranslationStatus.Sent, i.status));
            // Single fails if the two language items hold different remote ids, because the page
            // goes out as one document.
            string document = Assert.Single(items.Select(i => i.remoteId).Distinct());
            // one document with a target per language in Project Director
            Assert.Equal(2, StandIns.PDAdmin("hold", document).Split('\n').Length);
        }

        [Fact]
        public void Retrieve_imports_the_delivered_targets_with_the_post_translation_action_and_confirms_the_download()
        {
            Job.Configure();
            // Two submissions with different post-translation actions are sent in one run and
            // retrieved in one run, so both actions are checked on the same retrieve.
            TalbeRioJob published = Job.Submit("publish", PostTranslationAction.AUTO_PUBLISH, "About us", "sv");
            TalbeRioJob drafted = Job.Submit("draft", PostTranslationAction.NONE, "News", "de");
            Job.Run("1000");

            string result = Job.Run("0100");

            Assert.Contains("Completed target(s) imported", result);
            TalbeRioJobItem sv = Job.Items(published).Single();
            Assert.Equal((int)TranslationStatus.Published, sv.status);
            IContent swedish = Job.Branch(sv);
            Assert.Equal(VersionStatus.Published, Job.VersionOf(sv).Status);
            // The name and body assertions expect the returned translation to put the target
            // locale in brackets before the source text.
            Assert.Equal("[sv-SE] About us", swedish.Name);
            Assert.Contains("[sv-SE] <p>We are a small company.</p>", swedish.Property["MainBody"].Value.ToString());
            TalbeRioJobItem de = Job.Items(drafted).Single();
            Assert.Equal((int)TranslationStatus.Imported, de.status);
            Assert.NotEqual(VersionStatus.Published, Job.VersionOf(de).Status);
            // confirmed downloads are no longer delivered
            Assert.Empty(StandIns.PDAdmin("hold", sv.remoteId).Trim());
            // the language jobs the Dashboard lists
            Assert.Equal(TranslationStatus.Published, Manager.getProjectLanguageJobs(published.guid).Single().Status);
            Assert.Equal(TranslationStatus.Imported, Manager.getProjectLanguageJobs(drafted.guid).Single().Status);
        }

        [Fact]
        public void Cancel_sends_the_users_cancellations_to_Project_Director_and_takes_over_its_own()
        {
            Job.Configure();
            TalbeRioJob job = Job.Submit("cancel", PostTranslationAction.NONE, "About us", "sv", "de");
            Job.Run("1000");
            List<TalbeRioJobItem> items = Job.Items(job);
            string document = items[0].remoteId;
            // the Dashboard's cancel of a sent target, and a cancel on the Project Director side
            Manager.SetLanguagePageStatus2(items.Single(i => i.projectLanguage == "sv").guid, TranslationStatus.ToCancel, "admin");
            // The PDAdmin cancel must produce output, showing that the de target was found and
            // cancelled remotely before the run.
            Assert.NotEmpty(StandIns.PDAdmin("cancel", document, "de-DE").Trim());

            string result = Job.Run("0010");

            Assert.Contains("document(s) cancelled", result);
            // After the run both items are Cancelled: sv because the user asked for it, and de
            // because the run takes over the remote cancel.
            Assert.All(Job.Items(job), i => Assert.Equal((int)TranslationStatus.Cancelled, i.status));
            // already cancelled in Project Director: nothing left to deliver or cancel
            Assert.Empty(StandIns.PDAdmin("cancel", document, "sv-SE").Trim());
        }

        [Fact]
        public void Mails_go_to_the_recipients_and_each_languages_reviewers()
        {
            Job.Configure();
            TalbeRioJob job = Job.Submit("mail", PostTranslationAction.NONE, "About us", "sv", "de");

            Job.Run("1100");

            // Mails are filtered by this job's name first, since mails from other tests stay in
            // the list.
            string[] mails = StandIns.Mails().Where(m => m.Contains(job.JobName)).ToArray();
            // Single requires exactly one summary to the configured recipient, and the next one
            // requires exactly one review mail to the sv reviewer.
            string summary = Assert.Single(mails, m => m.Contains("To: \"admin@example.com\""));
            Assert.Contains("Subject: TalbeRio adaptor scheduler results", summary);
            Assert.Contains("Sent About us from \"" + job.JobName + " [sv]\"", summary);
            Assert.Contains("Imported About us from \"" + job.JobName + " [de]\"", summary);
            string review = Assert.Single(mails, m => m.Contains("reviewer.sv@example.com"));
            Assert.Contains("Subject: Your translations are now ready for review", review);
            Assert.Contains(job.JobName + " [sv]", review);
            // Only the sv mapping has a reviewer in Job.Configure, so the review mail leaves out
            // de.
            Assert.DoesNotContain(job.JobName + " [de]", review);
        }

        [Fact]
        public void Previews_and_log_entries_go_to_Connect_when_enabled()
        {
            Job.Configure();
            // These settings switch on previews, their cleanup and logging to StandIns.Connect,
            // and point them at its base URL with a key and a connector id. They also set a DEBUG
            // level and an origin that the upload check below looks for.
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_ENABLED, "1");
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_CLEANUP, "1");
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_GCC_LOGGING, "1");
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_URL, StandIns.Connect.BaseUrl);
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_API, "local-api-key");
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_CONNECTOR_ID, "CK-SITE");
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_LOG_LEVEL, Manager.convertLogLevel("DEBUG"));
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_ORIGIN, "scheduler-test");
            // resetLogging makes the logger pick up the new logging settings.
            Manager.resetLogging();
            // The site URL is saved so the finally block can restore it after it is pointed at
            // SiteServer.
            Uri siteUrl = SiteDefinition.Current.SiteUrl;
            try
            {
                using (var site = new SiteServer())
                {
                    // The site URL now points at SiteServer, so the page snapshot in the preview
                    // comes from the site served over HTTP.
                    SiteDefinition.Current.SiteUrl = new Uri(site.Url);
                    TalbeRioJob job = Job.Submit("preview", PostTranslationAction.NONE, "About us", "sv");
                    Job.Run("1000");

                    var pd = new TalbeRio.Connect.GLExchange(Manager.getPDConfig());
                    // Single requires exactly one completed target for the sent document, and it
                    // is downloaded as UTF-8 text.
                    TalbeRio.Connect.Model.Target target = pd.getCompletedTargetsByDocuments(new[] { Job.Items(job).Single().remoteId }, 10).Single();
                    string translated = Encoding.UTF8.GetString(pd.downloadCompletedTarget(target.ticket).ToArray());
                    // The preview link is the first preview-url attribute in the translated file;
                    // with no such attribute the group value is empty and the StartsWith check
                    // fails.
                    string preview = Regex.Match(translated, "preview-url=\"([^\"]+)\"").Groups[1].Value;
                    Assert.StartsWith(StandIns.Connect.BaseUrl + "context/", preview);
                    // the page snapshot: a zip of the page as the site renders it at its public URL
                    using (var zip = new ZipArchive(new MemoryStream(new WebClient().DownloadData(preview))))
                    using (var page = new StreamReader(zip.GetEntry("index.html").Open()))
                    {
                        Assert.Contains("<h1>About us</h1><p>About us</p><div><p>We are a small company.</p></div>", page.ReadToEnd());
                    }
                }
                // entries are uploaded in batches of a hundred: run the scheduler until one batch is full
                Func<bool> uploaded = () =>
                {
                    // Logs is locked while it is read, as other threads may add entries to it.
                    lock (StandIns.Connect.Logs)
                    {
                        return StandIns.Connect.Logs.Any(e => (string)e["origin"] == "scheduler-test" && (string)e["method"] == "Scheduler");
                    }
                };
                // Up to 20 runs, each followed by a wait of up to 500 ms for the entry. SpinUntil
                // returns true as soon as the entry appears, which ends the loop. The final wait
                // of up to 5 seconds covers an upload still running after the last run.
                for (int run = 0; run < 20 && !SpinWait.SpinUntil(uploaded, 500); run++)
                {
                    Job.Run("0000");
                }
                Assert.True(SpinWait.SpinUntil(uploaded, 5000));
            }
            finally
            {
                // Restoring here keeps later tests from rendering against the disposed server or
                // logging to StandIns.Connect, even when this test fails.
                SiteDefinition.Current.SiteUrl = siteUrl;
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_PSS_ENABLED, "0");
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_GCC_LOGGING, "0");
                Manager.resetLogging();
            }
        }
    }

    /// <summary>The site's pages over HTTP on a free port, as the site's host serves them.</summary>
    internal sealed class SiteServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public string Url { get; }

        public SiteServer()
        {
            // Binding to port 0 lets the operating system pick a free port, which is released
            // right away so HttpListener can take the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // The prefix ends with a slash, as HttpListener requires, and it covers every path on
            // that port.
            listener.Prefixes.Add(Url);
            listener.Start();
            // A single background thread serves requests one at a time, and being a background
            // thread it doesn't keep the test process alive.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    // Any failure while serving is caught so the loop goes on. Once Dispose closes
                    // the listener, GetContext throws, IsListening turns false and the loop ends.
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        // Each request is replayed as a GET of its path and query through
                        // SitePages, and the status and body are copied into the response.
                        ResponseData page = SitePages.Send("GET", context.Request.Url.PathAndQuery);
                        context.Response.StatusCode = page.Status;
                        context.Response.OutputStream.Write(page.Body, 0, page.Body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closing the listener ends the serving loop.
        /// </summary>
        public void Dispose() => listener.Close();
    }

    /// <summary>Settings, submissions and runs of the scheduled job, as the Configuration page, the wizard and the
    /// CMS scheduler make them.</summary>
    internal static class Job
    {
        /// <summary>
        /// Reads the stored configuration, sets the remote URL from StandIns, the credentials, file
        /// format, scheduler user and the SMTP port from StandIns, then saves it. Fields not set
        /// here keep their stored values. Success mails are switched on, and the en, sv and de
        /// mappings are brought into the wanted form; only sv has a reviewer.
        /// </summary>
        public static void Configure()
        {
            GLConfiguration config = Manager.getConfiguration();
            config.pdurl = StandIns.ProjectDirector.Url;
            config.username = "editor";
            config.password = "secret";
            config.fileFormat = "EPiServer XML";
            config.maxTargets = "100";
            config.scheduleruser = "admin";
            config.mailServer = "127.0.0.1";
            config.mailPort = StandIns.Smtp;
            config.mailRecepients = "admin@example.com";
            config.mailSendErrors = true;
            Manager.updateConfiguration(config);
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_SEND_SUCCESS_MAILS, true);
            Map("en", "en-US", "True", "False", "");
            Map("sv", "sv-SE", "False", "True", "reviewer.sv@example.com");
            Map("de", "de-DE", "False", "True", "");
        }

        /// <summary>
        /// Deletes every mapping of the CMS locale that differs from the wanted one, then adds the
        /// wanted mapping only if none is left. Reviewers are compared with null taken as empty,
        /// and the source and target flags ignore case. Example: an sv mapping with no reviewers
        /// differs from the wanted one, so it is deleted and added again with the reviewer, while
        /// an identical one is kept as is.
        /// </summary>
        private static void Map(string epi, string pd, string source, string target, string reviewers)
        {
            // a mapping of the language that another job made otherwise (another locale, role or reviewers) gives way
            foreach (LangMap other in Manager.getLanguageMapping().Where(m => m.EPiLanguageLocale == epi && (m.PDLanguageLocale != pd || (m.Reviewers ?? "") != reviewers
                || !string.Equals(m.isSource, source, StringComparison.OrdinalIgnoreCase) || !string.Equals(m.isTarget, target, StringComparison.OrdinalIgnoreCase))))
            {
                Manager.deleteFromLanguageMap(other.Id);
            }
            if (!Manager.getLanguageMapping().Any(m => m.EPiLanguageLocale == epi))
            {
                Manager.addToLangMap(epi, epi, pd, pd, source, target, reviewers);
            }
        }

        /// <summary>A submission of one published page of the site to the given languages, as the wizard's finish makes it.</summary>
        public static TalbeRioJob Submit(string name, PostTranslationAction action, string pageName, params string[] languages)
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // First throws if no direct child of the start page has that name; deeper pages are
            // not searched.
            IContent page = repository.GetChildren<IContent>(SiteDefinition.Current.StartPage).First(c => c.Name == pageName);
            Guid workId = Guid.NewGuid();
            var job = new TalbeRioJob
            {
                guid = Guid.NewGuid(),
                JobName = name + " " + workId.ToString("N").Substring(0, 6),
                workId = workId,
                SourceLocale = "en",
                Instructions = "",
                createdDate = DateTime.Now,
                Creator = "admin",
                DueDate = DateTime.Now.AddDays(7),
                ProjectTicket = "PRJ-WEB",
            };
            // The action and ReferenceDepth travel in the serialized project stored on the job.
            var tp = new TranslationProjectSerialized { ProjectTicket = "PRJ-WEB", SourceLocale = "en", PostTranslationAction = action.ToString(), ReferenceDepth = 3 };
            job.epiProjectJson = JsonConvert.SerializeObject(tp);
            var item = new TalbeRioJobItemWithData
            {
                Id = Guid.NewGuid(),
                workId = workId,
                pageLink = page.ContentLink.ToReferenceWithoutVersion().ToString(),
                parentLink = page.ParentLink.ToString(),
                pageName = page.Name,
                pageType = "Page",
                createdDate = DateTime.Now,
            };
            item.baseLink = item.pageLink;
            foreach (string language in languages)
            {
                // One checked language entry per requested language, all for the same page and
                // workId.
                item.langMap.Add(new TranslationLanguageMap { Id = Guid.NewGuid(), pageLink = item.pageLink, workId = workId, localeId = language, isChecked = 1 });
            }
            // The items and languages are stored first, with an empty second item list, and then
            // the job record itself.
            Manager.addProjectLanguagesAndItems(job, new List<TalbeRioJobItemWithData> { item }, new List<TalbeRioJobItemWithData>(), tp);
            Manager.addProject(job);
            return job;
        }

        /// <summary>Runs the job as the scheduler does after Configuration tab 10 chose the tasks (send, retrieve, cancel).</summary>
        public static string Run(string tasks)
        {
            // The manual flag and the task string are stored as settings for the scheduled job to
            // read when it runs.
            Manager.addOrUpdateGLSettings(Constants.SCHEDULER_MANUAL, "1");
            Manager.addOrUpdateGLSettings(Constants.SCHEDULER_JOBS, tasks);
            // Single throws unless exactly one scheduled job has this name.
            ScheduledJob scheduler = ServiceLocator.Current.GetInstance<IScheduledJobRepository>().List().Single(j => j.Name == "Talberio Scheduler");
            // Result blocks until the run ends, and its message is what the tests search for their
            // expected text.
            return ServiceLocator.Current.GetInstance<IScheduledJobExecutor>().StartAsync(scheduler).Result.Message;
        }

        /// <summary>The language branch an item was imported into.</summary>
        public static IContent Branch(TalbeRioJobItem item) =>
            ServiceLocator.Current.GetInstance<IContentRepository>().Get<IContent>(ContentReference.Parse(item.epiVersion));

        /// <summary>
        /// Lists the versions of the item's page in its language and picks the one recorded in
        /// epiVersion; Single throws if none or several match.
        /// </summary>
        public static ContentVersion VersionOf(TalbeRioJobItem item) =>
            ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(ContentReference.Parse(item.pageLink), item.projectLanguage)
                .Single(v => v.ContentLink.ToString() == item.epiVersion);

        /// <summary>
        /// Reads the job back from storage, including the fields the scheduler set after
        /// submission.
        /// </summary>
        public static TalbeRioJob Stored(TalbeRioJob job) => Manager.GetTranslationProject2(job.guid);

        /// <summary>
        /// The job's items found by workId, ordered by language code.
        /// </summary>
        public static List<TalbeRioJobItem> Items(TalbeRioJob job) => Manager.GetProjectDatasByWorkId(job.workId).OrderBy(i => i.projectLanguage).ToList();
    }
}
