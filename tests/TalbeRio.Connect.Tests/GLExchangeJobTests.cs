/*
 * Runs each GLExchange job against the Project Director server that the class fixture starts once
 * for all tests in the class, building projects, submissions and pages with the fixture's helpers.
 * A test sends a submission with Send, then looks up completed or cancelled targets, downloads and
 * confirms a target, or cancels documents, checking tickets, locales and names. Because the server
 * is shared, most tests look up only the document or submission tickets they created; the project
 * listing checks fixed data, and the all-projects search uses Contains so that other tests'
 * targets do not matter.
 */
using System.Linq;
using System.Text;
using Xunit;
using static TalbeRio.Connect.Tests.ProjectDirectorFixture;

namespace TalbeRio.Connect.Tests
{
    // One test per job the add-on runs through GLExchange against Project Director.
    public class GLExchangeJobTests : IClassFixture<ProjectDirectorFixture>
    {
        private readonly ProjectDirectorFixture pd;

        public GLExchangeJobTests(ProjectDirectorFixture pd) => this.pd = pd;

        [Fact]
        public void ListsTheUsersProjects()
        {
            var projects = pd.Exchange().getProjects();

            // The order PRJ-WEB then PRJ-SHOP is asserted, and projects[0] below relies on it.
            Assert.Equal(new[] { "PRJ-WEB", "PRJ-SHOP" }, projects.Select(p => p.ticket));
            var web = projects[0];
            Assert.Equal(("Web site", "WEB"), (web.name, web.shortcode));
            Assert.Equal(new[] { "en-US>de-DE", "en-US>fr-FR", "en-US>sv-SE" }, web.languageDirections.Select(d => d.sourceLanguage + ">" + d.targetLanguage));
            Assert.Equal(new[] { "EPiServer XML" }, web.fileFormats);
            // Single means the web project has exactly one mandatory custom attribute; its COMBO
            // values arrive as one comma-joined string.
            var department = web.customAttributes.Single(a => a.mandatory);
            Assert.Equal(("Department", "COMBO", "Marketing,Sales,Support"), (department.name, department.type, department.values));
            Assert.Equal(new[] { "EPiServer XML", "Commerce XML" }, projects[1].fileFormats);
        }

        [Fact]
        public void SendsASubmissionOfTwoDocumentsToTwoLocales()
        {
            var x = pd.Exchange();
            // Two pages, each to de-DE and fr-FR, should give two document tickets and four
            // targets.
            var (documents, submission) = Send(x, NewSubmission(Web(x), "Spring campaign"), Page("Start_5", "Welcome", "de-DE", "fr-FR"), Page("About_7", "About us", "de-DE", "fr-FR"));

            Assert.Equal(2, documents.Distinct().Count());
            // The fresh instance holds only the ticket of the submission it just started.
            Assert.Equal(new[] { submission }, x.getSubmissionTickets());
            Assert.True(x.getSubmissionId(submission) > 0);
            var targets = x.getCompletedTargetsByDocuments(documents, 10);
            var expected = documents.SelectMany(d => new[] { d + " de-DE", d + " fr-FR" });
            // Both sides are sorted because the order in which targets come back is not relied on;
            // the expected set is each document ticket paired with each locale.
            Assert.Equal(expected.OrderBy(s => s), targets.Select(t => t.documentTicket + " " + t.targetLocale).OrderBy(s => s));
            Assert.All(targets, t => Assert.Equal("Spring campaign", t.submissionName));
        }

        [Fact]
        public void FindsCompletedTargetsByDocumentsAndForAllProjects()
        {
            var x = pd.Exchange();
            var web = Send(x, NewSubmission(Web(x), "Web job"), Page("News_9", "News", "sv-SE")).documents[0];
            var shopSubmission = NewSubmission(x.getProjects().Single(p => p.ticket == "PRJ-SHOP"), "Shop job");
            var shop = Send(x, shopSubmission, Page("Shoe_3", "Shoe", "de-DE")).documents[0];

            // Looking up only the shop document returns its single de-DE target with the shop
            // submission's name and the document name the page was given.
            var byDocument = x.getCompletedTargetsByDocuments(new[] { shop }, 10).Single();
            Assert.Equal((shop, "Shoe_3.xml", "Shop job", "de-DE"), (byDocument.documentTicket, byDocument.documentName, byDocument.submissionName, byDocument.targetLocale));
            // getCompletedTargets is not limited to one project, so targets from both the web and
            // the shop submission appear.
            var all = x.getCompletedTargets(100).Select(t => t.documentTicket).ToList();
            Assert.Contains(web, all);
            Assert.Contains(shop, all);
        }

        [Fact]
        public void DownloadsAPseudoTranslationAndConfirmsIt()
        {
            var x = pd.Exchange();
            var document = Send(x, NewSubmission(Web(x), "Download job"), Page("Contact_4", "Call us", "de-DE")).documents[0];
            var target = x.getCompletedTargetsByDocuments(new[] { document }, 10).Single();

            // The downloaded bytes are decoded as UTF-8; each text value, including the one inside
            // CDATA, has been prefixed with its target locale in brackets.
            var translated = Encoding.UTF8.GetString(x.downloadCompletedTarget(target.ticket).ToArray());
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\"?><content id=\"Contact_4\"><property name=\"Heading\">[de-DE] Call us</property>"
                + "<property name=\"MainBody\"><![CDATA[[de-DE] <p>Body of Contact_4</p>]]></property></content>", translated);
            Assert.NotNull(x.sendDownloadConfirmation(target.ticket));
            // Once confirmed, the target no longer counts as completed.
            Assert.Empty(x.getCompletedTargetsByDocuments(new[] { document }, 10));
        }

        [Fact]
        public void CancelsADocumentInOneLocaleThenWhole()
        {
            var x = pd.Exchange();
            var (documents, submission) = Send(x, NewSubmission(Web(x), "Cancel job"), Page("Old_8", "Old page", "de-DE", "fr-FR"));

            // Cancelling only fr-FR leaves the de-DE target completed and makes fr-FR show up
            // among the cancelled targets of the submission.
            Assert.NotNull(x.cancelDocument(documents[0], "fr-FR"));
            Assert.Equal(new[] { "de-DE" }, x.getCompletedTargetsByDocuments(documents, 10).Select(t => t.targetLocale));
            Assert.Equal(new[] { "fr-FR" }, x.getCancelledTargetsBySubmissions(new[] { submission }, 10).Select(t => t.targetLocale));
            // Cancelling without a locale removes the remaining de-DE target as well.
            Assert.NotNull(x.cancelDocument(documents[0]));
            Assert.Empty(x.getCompletedTargetsByDocuments(documents, 10));
        }

        [Fact]
        public void FindsTargetsCancelledOnTheServerBySubmissions()
        {
            var x = pd.Exchange();
            var (documents, submission) = Send(x, NewSubmission(Web(x), "Server cancel job"), Page("Team_6", "Our team", "de-DE", "sv-SE"));

            // The admin call cancels on the server side and reports exactly one changed target.
            Assert.Single(pd.Admin("cancel", documents[0], "sv-SE"));
            // The unknown submission ticket in the list does not make the call fail; only the real
            // submission's cancelled target is returned.
            var cancelled = x.getCancelledTargetsBySubmissions(new[] { "SUB-unknown", submission }, 10).Single();
            Assert.Equal((documents[0], "sv-SE", "Team_6.xml"), (cancelled.documentTicket, cancelled.targetLocale, cancelled.documentName));
        }
    }
}
