using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Operation;
using TalbeRio.Connect.RestClient.Request;
using Xunit;
using static TalbeRio.Connect.RestClient.Tests.ConnectServerFixture;

namespace TalbeRio.Connect.RestClient.Tests
{
    // One test per job group of GCExchange, against the Connect REST API stand-in.
    [Collection("Connect")]
    public class GCExchangeJobTests
    {
        readonly ConnectServerFixture fixture;

        public GCExchangeJobTests(ConnectServerFixture fixture) => this.fixture = fixture;

        [Fact]
        public void Session_logs_in_with_user_and_password_and_keeps_the_token()
        {
            // This client logs in with user name and password instead of an API key. It is given
            // BaseUrl plus "api/v3/", and the next assertion expects the client to have reduced
            // that to BaseUrl alone.
            var x = new GCExchange(new GCConfig(fixture.Server.BaseUrl + "api/v3/", "connector", "connector-pass", "CK-SITE", "tests"));

            Assert.Equal(fixture.Server.BaseUrl, x.getConfig().apiUrl);
            // The token the client returns must be the bearer token that login stored in the
            // config.
            Assert.Equal(x.getConfig().bearerToken, x.getToken());
            // The user login sees only the CK-SITE connector. The API-key client in the next test
            // sees two.
            Assert.Equal("CK-SITE", x.getConnectors().Single().ConnectorKey);
            Assert.Contains("TalbeRio site", x.getLastResponseJson());
            Assert.False(string.IsNullOrEmpty(fixture.Connect().getToken()));
            // A connector id of only whitespace is refused with ArgumentNullException, not
            // accepted as empty.
            Assert.Throws<ArgumentNullException>(() => x.setConnectorId(" "));
        }

        [Fact]
        public void Connector_configuration_is_read()
        {
            var x = fixture.Connect();

            // Assert.Equal on sequences checks order as well, so the connectors must come back in
            // this order.
            Assert.Equal(new[] { "CK-SITE", "CK-COMMERCE" }, x.getConnectors().Select(c => c.ConnectorKey));
            var config = x.getConnectorConfig();
            Assert.Equal("EPiServer", config.ConnectorType);
            Assert.Contains("Completed", config.availableStates.taskStates);
            Assert.Contains(config.LanguageDirections, d => d.sourceLocale == "en-US" && d.targetLocale == "fr-FR");
            Assert.Contains("html", x.getFileTypes());
            Assert.Contains(x.getLocaleConfig(), l => l.connectorLocale == "en-US" && l.isSource);
            Assert.Equal(new[] { "page-preview" }, x.getXsltContextConfig());
        }

        [Fact]
        public void Content_files_references_and_context_are_uploaded()
        {
            var x = fixture.Connect();
            // One temp HTML file is used for both uploadFile and uploadContext.
            var html = Path.GetTempFileName();
            File.WriteAllText(html, "<html><body><h1>Preview</h1></body></html>");

            // Four upload kinds are used. Content comes from bytes and a file from a path. The
            // reference upload returns a string that goes into referenceFileList below. The
            // context upload returns a URL from which the server hands back the same HTML.
            var data = x.uploadContent(new UploadContentRequest(Encoding.UTF8.GetBytes("<page><title>Hello</title></page>"), "hello.xml", "xml", "upload-data"));
            var file = x.uploadFile(new UploadContentFileRequest(html, "preview.html", "html", "upload-file"));
            var reference = x.uploadContentReference(new UploadContentReferenceRequest(Encoding.UTF8.GetBytes("glossary"), "glossary.txt"));
            var contextUrl = x.uploadContext(new UploadFileContextRequest(html, UploadFileContextRequest.ContextType.HTML, "preview.html"));

            Assert.Equal("hello.xml", data.name);
            Assert.Equal("<html><body><h1>Preview</h1></body></html>", new WebClient().DownloadString(contextUrl));
            var listed = x.getContents(new Content.ContentRequest(1, 500)).contentList;
            Assert.Contains(listed, c => c.contentId == data.contentId && c.uniqueIdentifier == "upload-data" && c.fileType == "xml");
            Assert.Contains(listed, c => c.contentId == file.contentId && c.name == "preview.html");

            // checkHistory gives null, not an empty list, while no task exists for uid
            // "upload-data" into de-DE. After the submission below, it returns that one task.
            var history = new CheckHistoryRequest("en-US", new List<string> { "de-DE" }, new List<HistoryItem> { new HistoryItem { uid = "upload-data", type = "xml" } });
            Assert.Null(x.checkHistory(history));
            var submitted = x.submitContent(new ContentSubmit.SubmissionsSubmitRequest("upload", DateTime.UtcNow.AddDays(1), "en-US", new[] { "de-DE" }, new[] { data.contentId })
            {
                referenceFileList = new List<string> { reference }
            });
            // One content item and one target locale give exactly one task. Single fails if there
            // are more.
            var task = x.getSubmissionTasks(new SubmissionsTasks.SubmissionsTasksRequest(submitted.submissionId)).submissionsTasksList.Single();
            Assert.Equal(task.taskId, x.checkHistory(history).Single().taskId);
        }

        [Fact]
        public void Submission_is_created_with_a_job_per_locale_and_annotated()
        {
            var x = fixture.Connect();
            var content = x.uploadContent(new UploadContentRequest(Encoding.UTF8.GetBytes("<page><title>News</title></page>"), "news.xml", "xml", "create"));

            // Two target locales give two jobs, in the order the locales were given: de-DE, then
            // fr-FR.
            var submitted = x.submitContent(new ContentSubmit.SubmissionsSubmitRequest("create", DateTime.UtcNow.AddDays(3), "en-US", new[] { "de-DE", "fr-FR" }, new[] { content.contentId })
            {
                submitter = "editor",
                attributes = new Dictionary<string, object> { ["department"] = "web" }
            });
            // Both department and campaign are asserted below. This shows that an attribute update
            // merges into the submitted attributes rather than replacing them.
            x.updateSubmissionAttributes(submitted.submissionId, new Dictionary<string, object> { ["campaign"] = "spring" });
            // The PD id is stored under the connector key. It is read back as
            // pdSubmissionIds["CK-SITE"].
            x.submissionCreated(new SubmissionCreatedRequest(submitted.submissionId, "PD-77", "CK-SITE"));

            Assert.Equal(new[] { "de-DE", "fr-FR" }, submitted.jobs.Select(j => j.connectorLocale));
            var submission = x.searchSubmissions(new SubmissionSearchRequest { submissionId = submitted.submissionId }).SubmissionsList.Single();
            Assert.Equal("editor", submission.submitter);
            Assert.Equal("web", submission.attributes["department"]);
            Assert.Equal("spring", submission.attributes["campaign"]);
            Assert.Equal("PD-77", submission.pdSubmissionIds["CK-SITE"]);
        }

        [Fact]
        public void Submissions_and_jobs_are_monitored()
        {
            var x = fixture.Connect();
            var submitted = Submit(x, "monitor", "Contact", "de-DE", "fr-FR");

            Assert.Equal("Completed", x.getSubmissionStatus(submitted.submissionId).stateName);
            var submission = x.searchSubmissions(new SubmissionSearchRequest { submissionId = submitted.submissionId }).SubmissionsList.Single();
            Assert.Equal(new[] { "de-DE", "fr-FR" }, submission.languageJobs.Select(j => j.targetLocale.locale));
            // The job ids from the submit response must match getSubmissionJobs, in the same
            // order.
            Assert.Equal(submitted.jobs.Select(j => j.jobId), x.getSubmissionJobs(new SubmissionsJobs.SubmissionsJobsRequest(submitted.submissionId)).SubmissionsJobsList.Select(j => j.jobId));
            // One page times two locales gives two tasks.
            Assert.Equal(2, x.getSubmissionTasks(new SubmissionsTasks.SubmissionsTasksRequest(submitted.submissionId)).totalRecordsCount);

            // Filtering by both submission and locale narrows the result to exactly one job.
            var job = x.searchJobs(new JobSearchRequest(submissionId: submitted.submissionId) { locale = "fr-FR" }).jobsList.Single();
            Assert.Equal("Completed", x.getJobStatus(job.jobId).stateName);
            var task = x.getJobTasks(new JobsTasks.JobsTasksRequest(job.jobId)).jobsTasksList.Single();
            Assert.Equal("Completed", task.status);
            Assert.Equal("monitor", task.uniqueIdentifier);
        }

        [Fact]
        public void Completed_tasks_are_downloaded_confirmed_and_reported()
        {
            var x = fixture.Connect();
            // The <b> in the text becomes a nested element. The German download then prefixes each
            // text node with "[de-DE] ", so "Spring " and "sale" are each prefixed, as the next
            // assertion shows.
            var submitted = Submit(x, "download", "Spring <b>sale</b>", "de-DE", "fr-FR");

            var tasks = x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId, statuses = new[] { TaskStatus.Completed } }).tasksList;
            var de = tasks.Single(t => t.targetLocale.locale == "de-DE");
            var fr = tasks.Single(t => t.targetLocale.locale == "fr-FR");
            Assert.Equal("<page><title>[de-DE] Spring <b>[de-DE] sale</b></title></page>", Encoding.UTF8.GetString(x.taskDownload(new TaskRequest(de.taskId))));
            // JSON content is handled the same way. The string value "Spring sale" comes back as
            // "[de-DE] Spring sale".
            var json = x.uploadContent(new UploadContentRequest(Encoding.UTF8.GetBytes("{\"title\":\"Spring sale\"}"), "sale.json", "json", "download-json"));
            var jsonSubmission = x.submitContent(new ContentSubmit.SubmissionsSubmitRequest("download-json", DateTime.UtcNow.AddDays(7), "en-US", new[] { "de-DE" }, new[] { json.contentId }));
            var jsonTask = x.getSubmissionTasks(new SubmissionsTasks.SubmissionsTasksRequest(jsonSubmission.submissionId)).submissionsTasksList.Single();
            Assert.Equal("[de-DE] Spring sale", (string)JObject.Parse(Encoding.UTF8.GetString(x.taskDownload(new TaskRequest(jsonTask.taskId))))["title"]);
            Assert.True(x.confirmTaskDelivery(new TaskRequest(de.taskId)));
            // The metadata update covers one real task and the unknown id 999999. Only the unknown
            // id comes back in the failed list.
            var failed = x.updateTaskMetadata(new UpdateTasksMetadataRequest(new List<long> { de.taskId, 999999 }, new Dictionary<string, object> { ["imported"] = "yes" }));
            Assert.Equal(999999, failed.Single().taskId);
            x.setTaskError(new TaskErrorRequest(fr.taskId, "import failed"));
            x.taskUpload(new TaskRequest(fr.taskId));
            // The deliverable zip holds one entry per target locale, named
            // locale/uniqueIdentifier.xml, which gives "download.xml" here. Entry order is
            // asserted too.
            using (var zip = new ZipArchive(new MemoryStream(x.downloadDeliverable(new SubmissionRequest(submitted.submissionId)))))
                Assert.Equal(new[] { "de-DE/download.xml", "fr-FR/download.xml" }, zip.Entries.Select(e => e.FullName));

            var after = x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId }).tasksList;
            // Confirming delivery moves the de task to "Delivered". The metadata written above is
            // kept on that task.
            Assert.Equal("Delivered", after.Single(t => t.taskId == de.taskId).state);
            Assert.Equal("yes", after.Single(t => t.taskId == de.taskId).metadata["imported"]);
            // The fr task must both be marked isError and carry the message given to setTaskError.
            Assert.Equal("import failed", after.Single(t => t.taskId == fr.taskId && t.isError).errorMessage);
        }

        [Fact]
        public void Tasks_jobs_and_submissions_are_cancelled()
        {
            var x = fixture.Connect();
            // Three locales are used so that es-ES is left untouched while de-DE and fr-FR are
            // cancelled.
            var submitted = Submit(x, "cancel", "Old page", "de-DE", "fr-FR", "es-ES");
            var tasks = x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId }).tasksList;
            var de = tasks.Single(t => t.targetLocale.locale == "de-DE");

            x.cancelTask(new TaskRequest(de.taskId));
            x.confirmTaskCancellation(new TaskRequest(de.taskId));
            // The fr job is cancelled, not its task. The isCancelled = 1 search below still
            // returns the fr task, so cancelling a job cancels its tasks.
            x.cancelJob(submitted.jobs.Single(j => j.connectorLocale == "fr-FR").jobId);

            var cancelled = x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId, isCancelled = 1 }).tasksList;
            Assert.Equal(new[] { "de-DE", "fr-FR" }, cancelled.Select(t => t.targetLocale.locale));
            Assert.True(cancelled.Single(t => t.taskId == de.taskId).isCancelConfirmed);
            // Cancelling one task and one job of three leaves the submission Completed. Only
            // cancelSubmission moves it to Cancelled.
            Assert.Equal("Completed", x.getSubmissionStatus(submitted.submissionId).stateName);
            x.cancelSubmission(submitted.submissionId);
            Assert.Equal("Cancelled", x.getSubmissionStatus(submitted.submissionId).stateName);
        }

        [Fact]
        public void Words_are_counted_per_job_and_submission()
        {
            var x = fixture.Connect();
            // "Save <b>ten</b> percent today" counts as 4 words: Save, ten, percent, today. The b
            // tag is not counted, and words in nested elements are.
            var submitted = Submit(x, "words", "Save <b>ten</b> percent today", "de-DE", "fr-FR");

            Assert.Equal(4, x.getJobWordcount(submitted.jobs[0].jobId).Single().count);
            // There is one word-count entry per target locale, and each holds one summary of 4.
            var counts = x.getSubmissionWordcount(new SubmissionRequest(submitted.submissionId));
            Assert.Equal(new[] { "de-DE", "fr-FR" }, counts.Select(c => c.targetLocale.locale));
            Assert.All(counts, c => Assert.Equal(4, c.wordcountSummary.Single().count));
        }

        [Fact]
        public void Data_store_entries_are_kept_per_connector()
        {
            // The CK-COMMERCE connector is used so that its entries stay apart from CK-SITE, which
            // is checked at the end.
            var x = fixture.Connect("CK-COMMERCE");

            // updateDataStore sets the whole store from JSON. addOrUpdateDataStore adds single
            // keys. getDataStoreKeys returns the keys in the order they were added.
            x.updateDataStore("{\"settings\":{\"interval\":5}}");
            x.addOrUpdateDataStore("lastRun", new Dictionary<string, object> { ["job"] = 12 });
            x.addOrUpdateDataStore("owner", "editor");

            Assert.Equal(new[] { "settings", "lastRun", "owner" }, x.getDataStoreKeys());
            Assert.Equal(5, x.getDataStoreEntry<Dictionary<string, int>>("settings")["interval"]);
            Assert.Equal("editor", x.getDataStoreEntry<string>("owner"));
            // A key that does not exist gives null, not an exception.
            Assert.Null(x.getDataStoreEntry<string>("missing"));
            x.deleteDataStoreKeys(new List<string> { "settings", "lastRun" });
            // Deleting two keys leaves only owner. The store is returned as compact JSON.
            Assert.Equal("{\"owner\":\"editor\"}", x.getDataStoreJson());
            // The other connector has no data store, so its JSON is null.
            Assert.Null(fixture.Connect("CK-SITE").getDataStoreJson());
        }

        [Fact]
        public void Log_entries_and_notifications_reach_the_server()
        {
            var x = fixture.Connect();

            // The level "WARN" arrives as "warn", and className arrives under "class", as the
            // server-side assertion below checks.
            x.addLog(new List<LogEntry> { new LogEntry("WARN", DateTime.UtcNow, "preview failed", "GCCLogger") { className = "Manager", method = "CreatePreviewUrl" } });
            // The request carries no connector key. The server still records connector_key as
            // CK-SITE, the key of the client that sent it, and jobId arrives as job_id.
            x.notify(new NotifyRequest("translations imported") { subject = "import", jobId = 5 });

            Assert.Contains(fixture.Server.Logs, l => (string)l["message"] == "preview failed" && (string)l["level"] == "warn" && (string)l["class"] == "Manager");
            Assert.Contains(fixture.Server.Notifications, n => (string)n["subject"] == "import" && (long)n["job_id"] == 5 && (string)n["connector_key"] == "CK-SITE");
        }
    }
}
