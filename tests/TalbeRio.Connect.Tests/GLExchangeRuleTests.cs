/*
 * Each test takes a GLExchange from the class fixture's shared server; one sends two submissions
 * through the same instance and then continues an unstarted ticket from a second instance, one
 * checks URL and password handling through getProjects, and two check which calls answer null or
 * zero and which throw FaultException. The Send, NewSubmission, Web and Page helpers come from the
 * fixture, and Admin changes target state on the server directly.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Xunit;
using static TalbeRio.Connect.Tests.ProjectDirectorFixture;

namespace TalbeRio.Connect.Tests
{
    // The rules the jobs rest on: submission tickets on one reused instance, the configuration, and what
    // comes back for failures (null where the callers test for null, a fault otherwise).
    public class GLExchangeRuleTests : IClassFixture<ProjectDirectorFixture>
    {
        private readonly ProjectDirectorFixture pd;

        public GLExchangeRuleTests(ProjectDirectorFixture pd) => this.pd = pd;

        [Fact]
        public void EachSubmissionOfOneInstanceGetsItsOwnTicketAndAStartedTicketContinues()
        {
            var x = pd.Exchange();
            var first = Send(x, NewSubmission(Web(x), "First"), Page("A_1", "A", "de-DE"));
            var second = Send(x, NewSubmission(Web(x), "Second"), Page("B_2", "B", "de-DE"));

            Assert.NotEqual(first.submission, second.submission);
            // After the second send the instance lists only the second ticket, so its list follows
            // the latest submission.
            Assert.Equal(new[] { second.submission }, x.getSubmissionTickets());
            Assert.Equal("Second", x.getCompletedTargetsByDocuments(second.documents, 10).Single().submissionName);

            // a job left in "Sending" keeps its ticket (job.remoteId); the next run adds to it and starts it
            x.initSubmission(NewSubmission(Web(x), "Resent"));
            // The first instance uploads but never starts, which leaves exactly one open ticket to
            // read back.
            var early = x.uploadTranslatable(Page("C_3", "C", "fr-FR"));
            var open = x.getSubmissionTickets().Single();
            var next = pd.Exchange();
            var resent = NewSubmission(Web(next), "Resent");
            // Adding the open ticket before initSubmission makes the second instance continue that
            // submission instead of opening a new one.
            resent.addTicket(open);
            next.initSubmission(resent);
            var late = next.uploadTranslatable(Page("D_4", "D", "fr-FR"));
            Assert.Equal(new[] { open }, next.startSubmission());
            // Both the early and the late document end up under the same "Resent" submission.
            Assert.Equal(new[] { "Resent", "Resent" }, next.getCompletedTargetsByDocuments(new[] { early, late }, 10).Select(t => t.submissionName));
        }

        [Fact]
        public void ConnectsWithOrWithoutATrailingSlashAndRefusesAWrongPassword()
        {
            // Both forms of the URL list the same two projects.
            Assert.Equal(2, pd.Exchange(url: pd.Server.Url.TrimEnd('/')).getProjects().Length);
            Assert.Equal(2, pd.Exchange(url: pd.Server.Url).getProjects().Length);
            // A wrong password surfaces as a FaultException with the server's "Authentication
            // failed" message.
            var refused = Assert.Throws<FaultException>(() => pd.Exchange(password: "wrong").getProjects());
            Assert.Equal("Authentication failed", refused.Message);
        }

        [Fact]
        public void AnswersNullForTargetsThatCannotBeDownloadedOrCancelled()
        {
            var x = pd.Exchange();
            var documents = Send(x, NewSubmission(Web(x), "Null answers"), Page("E_5", "E", "de-DE", "fr-FR")).documents;
            var targets = x.getCompletedTargetsByDocuments(documents, 10);
            var german = targets.Single(t => t.targetLocale == "de-DE");
            var french = targets.Single(t => t.targetLocale == "fr-FR");

            // Holding fr-FR reports exactly the French target's ticket; a held target then
            // downloads as null, just like an unknown ticket.
            Assert.Equal(new[] { french.ticket }, pd.Admin("hold", documents[0], "fr-FR"));
            Assert.Null(x.downloadCompletedTarget(french.ticket));
            Assert.Null(x.downloadCompletedTarget("TGT-unknown"));
            x.sendDownloadConfirmation(german.ticket);
            // After its download has been confirmed, the German target can no longer be cancelled
            // and the call answers null, while the held French target still can be.
            Assert.Null(x.cancelDocument(documents[0], "de-DE"));
            Assert.NotNull(x.cancelDocument(documents[0], "fr-FR"));
            // An unknown submission ticket gives 0 rather than a fault.
            Assert.Equal(0, x.getSubmissionId("SUB-unknown"));
            // Unknown document or target tickets fault instead of answering null.
            Assert.Throws<FaultException>(() => x.cancelDocument("DOC-unknown", "de-DE"));
            Assert.Throws<FaultException>(() => x.sendDownloadConfirmation("TGT-unknown"));
        }

        [Fact]
        public void FaultsWhenTheProjectDoesNotTakeTheSubmission()
        {
            var x = pd.Exchange();
            x.initSubmission(NewSubmission(Web(x), "Invalid"));
            // ja-JP is not among the web project's language directions, so the upload is refused
            // at once.
            var direction = Assert.Throws<FaultException>(() => x.uploadTranslatable(Page("F_6", "F", "ja-JP")));
            Assert.Equal("Invalid language directions: en-US > ja-JP", direction.Message);
            var page = Page("F_6", "F", "de-DE");
            // The web project only lists "EPiServer XML", so a page in "Commerce XML" is refused.
            page.fileformat = "Commerce XML";
            Assert.Throws<FaultException>(() => x.uploadTranslatable(page));

            var withoutDepartment = NewSubmission(Web(x), "No department");
            // Without the mandatory Department attribute, init and upload still go through; the
            // fault only comes at startSubmission.
            withoutDepartment.customAttributes.Clear();
            x.initSubmission(withoutDepartment);
            x.uploadTranslatable(Page("G_7", "G", "de-DE"));
            var missing = Assert.Throws<FaultException>(() => x.startSubmission());
            Assert.Equal("Missing mandatory custom attribute: Department", missing.Message);
        }
    }
}
