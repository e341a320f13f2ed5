/*
 * Exercises the GCExchange client against a local server from ConnectServerFixture, checking the
 * rules its calls depend on: error envelopes, authentication, token renewal under rate limits,
 * date and status encoding, and searches across several connectors. Most tests share one fixture
 * server and narrow every search by their own submission id or unique identifier so data left by
 * other tests cannot match. The dead-server and rate-limit tests start their own server through
 * Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Request;
using Xunit;
using static TalbeRio.Connect.RestClient.Tests.ConnectServerFixture;

namespace TalbeRio.Connect.RestClient.Tests
{
    // The rules the GCExchange jobs rest on, against the Connect REST API stand-in.
    [Collection("Connect")]
    public class GCExchangeRuleTests
    {
        /// <summary>
        /// Shared by every test in the "Connect" collection, so server state built up by one test
        /// is visible to the others.
        /// </summary>
        readonly ConnectServerFixture fixture;

        public GCExchangeRuleTests(ConnectServerFixture fixture) => this.fixture = fixture;

        [Fact]
        public void A_status_other_than_200_in_the_envelope_throws_with_its_code()
        {
            var x = fixture.Connect();

            // An unknown id (987654) yields an Exception whose Data["errorCode"] carries the
            // envelope status, 404 here.
            Assert.Equal(404, Assert.Throws<Exception>(() => x.getJobStatus(987654)).Data["errorCode"]);
            Assert.Equal(404, Assert.Throws<Exception>(() => x.cancelSubmission(987654)).Data["errorCode"]);
            Assert.Equal(404, Assert.Throws<Exception>(() => x.taskDownload(new TaskRequest(987654))).Data["errorCode"]);
            var content = x.uploadContent(new UploadContentRequest(new byte[] { 65 }, "a.xml", "xml"));
            // The upload succeeds, but the submit fails because ja-JP is not a target of CK-SITE;
            // the message joins the status in brackets with the server text.
            var e = Assert.Throws<Exception>(() => x.submitContent(new Operation.ContentSubmit.SubmissionsSubmitRequest("x", DateTime.UtcNow.AddDays(1), "en-US", new[] { "ja-JP" }, new[] { content.contentId })));
            Assert.Equal("Server returned [400]:Target locale ja-JP is not supported by connector CK-SITE", e.Message);
        }

        [Fact]
        public void A_download_that_gets_no_answer_throws()
        {
            // The client is built while the server still runs, since construction contacts the
            // server (a wrong key already fails there), and only the later download meets a closed
            // server.
            var server = Start(s => { });
            var x = new GCExchange(GCConfig.CreateGCConfigWithApiKey(server.BaseUrl + "rest-api/v3", "local-api-key", "CK-SITE"));
            server.Dispose();

            Assert.Throws<Exception>(() => x.taskDownload(new TaskRequest(1)));
        }

        [Fact]
        public void Submit_requests_carry_the_connector_key_in_their_parameters()
        {
            var due = DateTime.Now.AddDays(1);
            var nodes = new List<GCNode> { new GCNode("1", "page", "xml") };

            // Each of the three request types must copy connectorKey into the "connector_key"
            // parameter.
            Assert.Equal("CK-SITE", new JobSubmitFilesRequest("x", due, "en-US", new[] { "de-DE" }, new[] { "1" }) { connectorKey = "CK-SITE" }.getParameters()["connector_key"]);
            Assert.Equal("CK-SITE", new JobSubmitNodes("x", due, "en-US", new[] { "de-DE" }, nodes) { connectorKey = "CK-SITE" }.getParameters()["connector_key"]);
            Assert.Equal("CK-SITE", new JobSubmitNodesRequest("x", due, "en-US", new[] { "de-DE" }, nodes) { connectorKey = "CK-SITE" }.getParameters()["connector_key"]);
        }

        [Fact]
        public void Unknown_credentials_and_connectors_are_refused()
        {
            var url = fixture.Server.BaseUrl;

            // Bad API keys and bad passwords both fail inside the constructor, before any explicit
            // call.
            Assert.Throws<UnauthorizedAccessException>(() => new GCExchange(GCConfig.CreateGCConfigWithApiKey(url + "rest-api/v3", "wrong-key", "CK-SITE")));
            Assert.Throws<UnauthorizedAccessException>(() => new GCExchange(new GCConfig(url + "api/v3", "connector", "wrong-pass", "CK-SITE", "tests")));
            // The login is valid, but using it with CK-COMMERCE is answered with 403 on the first
            // connector call.
            var user = new GCExchange(new GCConfig(url + "api/v3", "connector", "connector-pass", "CK-COMMERCE", "tests"));
            Assert.Equal(403, Assert.Throws<Exception>(() => user.getConnectorConfig()).Data["errorCode"]);
            Assert.Throws<ArgumentNullException>(() => fixture.Connect(null).searchTasks(new TaskSearchRequest()));
        }

        [Fact]
        public void An_expired_token_is_renewed_and_status_429_is_retried()
        {
            // A one-second token lifetime and two requests per second force both a renewal and 429
            // replies within this test.
            using (var server = Start(s => { s.TokenLifetimeSeconds = 1; s.RequestsPerSecond = 2; }))
            {
                var x = new GCExchange(new GCConfig(server.BaseUrl + "api/v3", "connector", "connector-pass", "CK-SITE", "tests"));
                var first = x.getToken();
                // 1200 ms exceeds the one-second lifetime, so the token from first has expired
                // before the loop.
                Thread.Sleep(1200);

                // Six back-to-back calls exceed two per second; each must still return the
                // connector name, so 429 replies are retried rather than thrown.
                for (int i = 0; i < 6; i++) Assert.Equal("TalbeRio site", x.getConnectorConfig().ConnectorName);
                Assert.NotEqual(first, x.getToken());
            }
        }

        [Fact]
        public void Dates_travel_as_milliseconds_both_ways()
        {
            var x = fixture.Connect();
            // The 250 ms part would be lost if dates were sent at second precision, so an exact
            // round trip proves millisecond encoding.
            var due = new DateTime(2031, 5, 17, 9, 30, 15, 250, DateTimeKind.Utc);
            var content = x.uploadContent(new UploadContentRequest(new byte[] { 65 }, "dates.xml", "xml", "dates"));
            var submitted = x.submitContent(new Operation.ContentSubmit.SubmissionsSubmitRequest("dates", due, "en-US", new[] { "de-DE" }, new[] { content.contentId }));

            Assert.Equal(due, x.searchSubmissions(new SubmissionSearchRequest { submissionId = submitted.submissionId }).SubmissionsList.Single().dueDate);
            // A creationStartDate one minute back includes the task just created, while the same
            // moment as creationEndDate excludes it.
            var task = x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId, creationStartDate = DateTime.UtcNow.AddMinutes(-1) }).tasksList.Single();
            Assert.InRange(task.createdAt, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            Assert.Empty(x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId, creationEndDate = DateTime.UtcNow.AddMinutes(-1) }).tasksList);
        }

        [Fact]
        public void Statuses_travel_as_their_names()
        {
            var x = fixture.Connect();
            var submitted = Submit(x, "statuses", "Team", "de-DE");
            // The fresh task matches Completed or Delivered; after confirmTaskDelivery the
            // Completed filter finds nothing, showing the status changed on the server.
            var task = x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId, statuses = new[] { TaskStatus.Completed, TaskStatus.Delivered } }).tasksList.Single();
            x.confirmTaskDelivery(new TaskRequest(task.taskId));

            Assert.Empty(x.searchTasks(new TaskSearchRequest { submissionId = submitted.submissionId, statuses = new[] { TaskStatus.Completed } }).tasksList);
            // Job and submission statuses must follow the delivery, so InProgress no longer
            // matches and Delivered does.
            Assert.Single(x.searchJobs(new JobSearchRequest(jobStatuses: new[] { JobStatus.Delivered }, submissionId: submitted.submissionId)).jobsList);
            Assert.Empty(x.searchSubmissions(new SubmissionSearchRequest { submissionId = submitted.submissionId, submissionStatuses = new[] { SubmissionStatus.InProgress } }).SubmissionsList);
            Assert.Single(x.searchSubmissions(new SubmissionSearchRequest { submissionId = submitted.submissionId, submissionStatuses = new[] { SubmissionStatus.Delivered } }).SubmissionsList);
        }

        [Fact]
        public void Multi_connector_searches_reach_every_listed_connector()
        {
            var site = fixture.Connect("CK-SITE");
            Submit(site, "multi", "Site page", "de-DE");
            Submit(fixture.Connect("CK-COMMERCE"), "multi", "Product", "de-DE");
            var both = new List<string> { "CK-SITE", "CK-COMMERCE" };

            // Without connectorIds the search covers only the client's own connector, even though
            // CK-COMMERCE also has a "multi" item.
            Assert.Equal(new[] { "CK-SITE" }, site.searchTasks(new TaskSearchRequest { uniqueIdentifiers = new[] { "multi" } }).tasksList.Select(t => t.connectorKey));
            // Assert.Equal compares sequences, so results must come back in the listed connector
            // order, CK-SITE then CK-COMMERCE.
            Assert.Equal(both, site.searchTasks(new TaskSearchRequest { uniqueIdentifiers = new[] { "multi" }, connectorIds = both }).tasksList.Select(t => t.connectorKey));
            var history = new CheckHistoryRequest("en-US", new List<string> { "de-DE" }, new List<HistoryItem> { new HistoryItem { uid = "multi", type = "xml" } });
            Assert.Single(site.checkHistory(history));
            // The same history request, once widened to both connectors, must report one entry per
            // connector.
            history.connectorIds = both;
            Assert.Equal(2, site.checkHistory(history).Count);
        }
    }
}
