/*
 * Checks the records that Manager keeps for a translation submission. These are the job, one
 * language job per target and one item per content and language. The tests also cover how item
 * statuses carry their dates, errors and editors, and what a second submission of the same content
 * does to the first one's items. Each test builds its content and job through CoreJobs. The
 * SiteTest constructor and Dispose bracket every test, because xUnit creates a new instance for
 * each Fact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    public class SubmissionRecordTests : SiteTest, IDisposable
    {
        /// <summary>
        /// Runs after every test, so submissions left by one test cannot show up in another test's
        /// lookups such as getExistingItems.
        /// </summary>
        public void Dispose() => CoreJobs.RemoveSubmissions();

        [Fact]
        public void A_submission_keeps_its_job_a_language_job_per_target_and_an_item_per_content_and_language()
        {
            var (page, block) = CoreJobs.NewPage("Record page");

            // Two targets times two contents (page and block) gives the four items counted below.
            TalbeRioJob job = CoreJobs.NewJob("Record job", PostTranslationAction.AUTO_PUBLISH, new[] { "sv", "de" }, page, block);

            // The job is looked up by workId but matched by guid, so both ids must be stored.
            TalbeRioJob stored = Manager.getProjectByWorkId(job.workId);
            Assert.Equal(job.guid, stored.guid);
            Assert.Equal("Record job", stored.JobName);
            // A new job reads Sending while its items read WaitingToSend.
            Assert.Equal(TranslationStatus.Sending, stored.Status);
            Assert.Equal("AUTO_PUBLISH", stored.getTranslationProject().PostTranslationAction);
            List<TalbeRioLanguageJob> langJobs = CoreJobs.LanguageJobs(job);
            // The order in which language jobs come back is not fixed, so both sides are sorted.
            Assert.Equal(new[] { "de", "sv" }, langJobs.Select(l => l.TargetLocale).OrderBy(l => l));
            // A language job is named from the job and its locale, for example "[Record job]
            // [sv]".
            Assert.All(langJobs, l => Assert.Equal("[Record job] [" + l.TargetLocale + "]", l.EpiProjectName));
            Assert.Equal(new[] { "de", "sv" }, Manager.GetProjectTargetLanguages(job.guid).OrderBy(l => l));

            List<TalbeRioJobItem> items = CoreJobs.Records(job);
            Assert.Equal(4, items.Count);
            foreach (TalbeRioJobItem item in items)
            {
                Assert.Equal((int)TranslationStatus.WaitingToSend, item.status);
                // The item refers to its language job by that job's guid in string form.
                Assert.Equal(langJobs.Single(l => l.TargetLocale == item.projectLanguage).guid.ToString(), item.LanguageJobId);
                Assert.Equal("Record job", item.subname);
            }
            TalbeRioJobItem blockItem = CoreJobs.Record(job, block, "de");
            Assert.Equal("Block", blockItem.pageType);
            // baseLink holds the content's numeric ID as text.
            Assert.Equal(block.ContentLink.ID.ToString(), blockItem.baseLink);
        }

        [Fact]
        public void Item_statuses_move_with_their_dates_and_errors()
        {
            var (page, _) = CoreJobs.NewPage("Status page");
            TalbeRioJob job = CoreJobs.NewJob("Status job", PostTranslationAction.NONE, new[] { "sv" }, page);
            TalbeRioJobItem item = CoreJobs.Record(job, page, "sv");

            // Moving to Sent stamps sentDate and records who made the change.
            Manager.SetLanguagePageStatus2(item.guid, TranslationStatus.Sent, "sender");
            TalbeRioJobItem sent = CoreJobs.Record(job, page, "sv");
            Assert.Equal((int)TranslationStatus.Sent, sent.status);
            Assert.Equal("sender", sent.lastModifiedBy);
            Assert.NotEqual(default(DateTime), sent.sentDate);

            // status 0 keeps the status and records the error
            item.error = "Target not downloaded";
            Manager.updateSentItemData2(item, 0, "scheduler");
            TalbeRioJobItem failed = CoreJobs.Record(job, page, "sv");
            Assert.Equal((int)TranslationStatus.Sent, failed.status);
            Assert.Equal("Target not downloaded", failed.error);
            Assert.Equal("scheduler", failed.lastModifiedBy);

            item.error = null;
            // The optional last argument renames the item's subname. Imported stamps receivedDate
            // but not importDate.
            Manager.updateSentItemData2(item, (int)TranslationStatus.Imported, "scheduler", "Renamed job");
            TalbeRioJobItem imported = CoreJobs.Record(job, page, "sv");
            Assert.Equal((int)TranslationStatus.Imported, imported.status);
            Assert.Null(imported.error);
            Assert.Equal("Renamed job", imported.subname);
            Assert.NotEqual(default(DateTime), imported.receivedDate);
            Assert.Equal(default(DateTime), imported.importDate);

            // importDate is set only once the item reaches Published.
            Manager.SetLanguagePageStatus2(item.guid, TranslationStatus.Published, "editor");
            Assert.NotEqual(default(DateTime), CoreJobs.Record(job, page, "sv").importDate);

            Manager.SetLanguagePageStatus2(item.guid, TranslationStatus.Cancelled, "editor");
            Assert.NotEqual(default(DateTime), CoreJobs.Record(job, page, "sv").cancelDate);
            Assert.Equal((int)TranslationStatus.Cancelled, CoreJobs.Record(job, page, "sv").status);
        }

        [Fact]
        public void A_new_submission_of_the_same_content_cancels_unsent_items_and_skips_sent_ones()
        {
            var (page, block) = CoreJobs.NewPage("Resubmit page");
            TalbeRioJob first = CoreJobs.NewJob("First job", PostTranslationAction.NONE, new[] { "sv", "de" }, page, block);
            TalbeRioJobItem sentItem = CoreJobs.Record(first, page, "de");
            // A remote ID together with the Sent status marks the German page item as already
            // sent.
            Manager.SetRemoteID2(sentItem, "document-ticket", null);
            Manager.SetLanguagePageStatus2(sentItem.guid, TranslationStatus.Sent, "sender");

            // as the wizard does when "cancel existing" is checked: the open items of the languages, then the new job
            List<TalbeRioJobItemWithData> existing = Manager.getExistingItems(new List<string> { "sv", "de" }, "en");
            Assert.Equal(new[] { "de", "sv" }, existing.Single(e => e.pageLink == page.ContentLink.ToString()).langMap.Select(l => l.localeId).OrderBy(l => l));
            // The second job is built in memory instead of through NewJob, so its items and
            // languages are added by hand, as the wizard does.
            TalbeRioJob second = new TalbeRioJob { guid = Guid.NewGuid(), workId = Guid.NewGuid(), JobName = "Second job", SourceLocale = "en", Creator = "admin", createdDate = DateTime.Now };
            TalbeRioJobItemWithData newItem = CoreJobs.Item(second, page, "sv", "de");
            // The French entry is marked unavailable, and the assertion below shows that it yields
            // no item.
            newItem.langMap.Add(new TranslationLanguageMap { Id = Guid.NewGuid(), pageLink = newItem.pageLink, workId = second.workId, localeId = "fr", isUnavailable = true });
            // Passing the existing items is what cancels or skips the first job's items.
            Manager.addProjectLanguagesAndItems(second, new List<TalbeRioJobItemWithData> { newItem }, existing, null);
            // The project record is added after its items, in the wizard's order.
            Manager.addProject(CoreJobs.Track(second));

            // The unsent Swedish item is cancelled, the sent German one is skipped, and the block,
            // which is not in the new submission, stays untouched.
            Assert.Equal((int)TranslationStatus.Cancelled, CoreJobs.Record(first, page, "sv").status);
            Assert.Equal((int)TranslationStatus.Skipped, CoreJobs.Record(first, page, "de").status);
            Assert.Equal((int)TranslationStatus.WaitingToSend, CoreJobs.Record(first, block, "sv").status);
            Assert.Equal(new[] { "de", "sv" }, CoreJobs.Records(second).Select(i => i.projectLanguage).OrderBy(l => l));
            Assert.All(CoreJobs.Records(second), i => Assert.Equal((int)TranslationStatus.WaitingToSend, i.status));
        }
    }
}
