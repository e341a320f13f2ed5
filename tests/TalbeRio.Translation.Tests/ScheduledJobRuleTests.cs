/*
 * Each test configures the connection and mappings through Job and submits one page of the site.
 * It runs the scheduler once to send and, where needed, again to retrieve. It then reads back the
 * items, the language jobs and the remote side through PDAdmin or GLExchange. Settings a test
 * changes are put back in a finally block, so later tests run with retrieve type documents and
 * ticket-not-found skip.
 */
using System.Globalization;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Newtonsoft.Json;
using TalbeRio.Connect;
using TalbeRio.Stubs.Site;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The rules the scheduled job's send, retrieve and import rest on: the retrieve and ticket-not-found settings,
    // language mappings that don't fit the project, and the statuses of failed or action-less imports.
    public class ScheduledJobRuleTests : SiteTest
    {
        [Theory]
        [InlineData("documents", "cancel", "delivered")]
        [InlineData("all", "skip", "delivered")]
        [InlineData("all", "confirm", "confirmed")]
        [InlineData("all", "cancel", "cancelled")]
        public void A_delivered_target_whose_ticket_is_unknown_here_is_handled_per_the_settings(string retrieveType, string notFound, string expected)
        {
            Job.Configure();
            TalbeRioJob job = Job.Submit("unknown", PostTranslationAction.NONE, "About us", "sv");
            Job.Run("1000");
            TalbeRioJobItem item = Job.Items(job).Single();
            string document = item.remoteId;
            // Giving the item another remote id leaves the delivered target with a ticket that no
            // item here holds.
            Manager.SetRemoteID2(item, "forgotten-" + document, null);
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_RETRIEVE_TYPE, retrieveType);
            Manager.addOrUpdateGLSettings(Constants.GLSETTING_TICKET_NOT_FOUND, notFound);
            try
            {
                Job.Run("0100");

                // Cancelled targets are listed for the submission's remote id and matched on the
                // document ticket the item held before.
                bool cancelled = new GLExchange(Manager.getPDConfig()).getCancelledTargetsBySubmissions(new[] { Job.Stored(job).remoteId }, 10).Any(t => t.documentTicket == document);
                bool stillDelivered = StandIns.PDAdmin("hold", document).Trim().Length > 0;
                Assert.Equal(expected, cancelled ? "cancelled" : stillDelivered ? "delivered" : "confirmed");
                Assert.Equal((int)TranslationStatus.Sent, Job.Items(job).Single().status);
            }
            finally
            {
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_RETRIEVE_TYPE, "documents");
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_TICKET_NOT_FOUND, "skip");
                // the forgotten ticket would be asked for by every later retrieve
                Manager.SetLanguagePageStatus2(item.guid, TranslationStatus.Cancelled, "admin");
            }
        }

        [Fact]
        public void A_target_language_the_project_has_no_direction_for_is_cancelled_and_the_rest_sent()
        {
            Job.Configure();
            // The da mapping is added only when missing, so repeated runs don't stack duplicates;
            // it marks da as a target and not a source.
            if (!Manager.getLanguageMapping().Any(m => m.EPiLanguageLocale == "da"))
            {
                Manager.addToLangMap("da", "da", "da-DK", "da-DK", "False", "True", "");
            }
            TalbeRioJob job = Job.Submit("direction", PostTranslationAction.NONE, "News", "da", "sv");

            Job.Run("1000");

            var items = Job.Items(job);
            // Only the da item is cancelled at send; sv in the same submission still goes out.
            Assert.Equal((int)TranslationStatus.Cancelled, items.Single(i => i.projectLanguage == "da").status);
            Assert.Equal((int)TranslationStatus.Sent, items.Single(i => i.projectLanguage == "sv").status);
        }

        [Fact]
        public void A_failed_import_leaves_the_target_unconfirmed_and_the_item_in_import_error()
        {
            Job.Configure();
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // The page is created once below the start page and found by name on later runs;
            // saving with AccessLevel.NoAccess skips the access check.
            if (!repository.GetChildren<IContent>(SiteDefinition.Current.StartPage).Any(c => c.Name == "testerror page"))
            {
                var page = repository.GetDefault<StandardPage>(SiteDefinition.Current.StartPage);
                page.Name = "testerror page";
                page.Heading = "Import fails";
                page.Language = CultureInfo.GetCultureInfo("en");
                repository.Save(page, SaveAction.Publish, AccessLevel.NoAccess);
            }
            // The job asks for auto-publish, yet the failed import must leave the item in
            // ImportError rather than Published.
            TalbeRioJob job = Job.Submit("failing", PostTranslationAction.AUTO_PUBLISH, "testerror page", "sv");
            Job.Run("1000");

            string result = Job.Run("0100");

            Assert.Contains("Failed to import", result);
            TalbeRioJobItem item = Job.Items(job).Single();
            Assert.Equal((int)TranslationStatus.ImportError, item.status);
            // The target is still on hold, so the failed import was not confirmed.
            Assert.NotEmpty(StandIns.PDAdmin("hold", item.remoteId).Trim());
            Assert.Equal(TranslationStatus.ImportError, Manager.getProjectLanguageJobs(job.guid).Single().Status);
        }

        [Fact]
        public void A_job_without_a_post_translation_action_is_imported_unpublished()
        {
            Job.Configure();
            TalbeRioJob job = Job.Submit("no action", PostTranslationAction.NONE, "About us", "de");
            // as a job made from a CMS project whose post-translation action is empty
            var store = GetDBMethods.getStore("TalbeRioJob");
            TalbeRioJob stored = store.Items<TalbeRioJob>().Single(j => j.guid == job.guid);
            // The replacement JSON sets no PostTranslationAction, so the job carries none when it
            // is sent.
            stored.epiProjectJson = JsonConvert.SerializeObject(new TranslationProjectSerialized { ProjectTicket = "PRJ-WEB", SourceLocale = "en" });
            store.Save(stored);
            Job.Run("1000");

            Job.Run("0100");

            TalbeRioJobItem item = Job.Items(job).Single();
            Assert.Equal((int)TranslationStatus.Imported, item.status);
            Assert.NotEqual(EPiServer.Core.VersionStatus.Published, Job.VersionOf(item).Status);
        }
    }
}
