/*
 * Exercises the maintenance operations of Manager: cleaning submissions by status, by creation
 * date, or by item, job or submission id, dumping the stores, and archiving the log files. Each
 * test builds its own page and jobs through CoreJobs and checks both the returned message and what
 * is left in the stores. Where a state can't be reached through normal use, the stored records are
 * edited directly. xUnit makes a new instance for each test and disposes it afterwards, so Dispose
 * removes the submissions after every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    public class MaintenanceTests : SiteTest, IDisposable
    {
        public void Dispose() => CoreJobs.RemoveSubmissions();

        [Fact]
        public void Clean_by_status_removes_the_language_jobs_of_that_status_with_their_items_and_emptied_jobs()
        {
            var (page, _) = CoreJobs.NewPage("Clean status page");
            TalbeRioJob mixed = CoreJobs.NewJob("Clean status mixed", PostTranslationAction.NONE, new[] { "sv", "de" }, page);
            TalbeRioJob failed = CoreJobs.NewJob("Clean status failed", PostTranslationAction.NONE, new[] { "sv" }, page);
            SetLanguageJobStatus(mixed, "sv", TranslationStatus.ImportError);
            SetLanguageJobStatus(mixed, "de", TranslationStatus.Imported);
            SetLanguageJobStatus(failed, "sv", TranslationStatus.ImportError);

            // Only the ImportError language jobs go. The mixed job keeps its de language job and
            // item, and so survives. The failed job has no language job left and is removed as a
            // whole.
            Assert.EndsWith(" job(s) were deleted", Manager.deleteByStatus("ImportError"));

            Assert.Equal(new[] { "de" }, CoreJobs.Records(mixed).Select(i => i.projectLanguage));
            Assert.Equal(new[] { "de" }, LanguageJobs(mixed).Select(l => l.TargetLocale));
            Assert.NotNull(Manager.getProjectByWorkId(mixed.workId));
            Assert.Empty(CoreJobs.Records(failed));
            Assert.Empty(LanguageJobs(failed));
            Assert.Null(Manager.getProjectByWorkId(failed.workId));
        }

        [Fact]
        public void Clean_before_and_after_a_date_removes_only_the_submissions_created_then()
        {
            var (page, _) = CoreJobs.NewPage("Clean date page");
            TalbeRioJob old = CoreJobs.NewJob("Clean date old", PostTranslationAction.NONE, new[] { "sv" }, page);
            TalbeRioJob future = CoreJobs.NewJob("Clean date future", PostTranslationAction.NONE, new[] { "sv" }, page);
            TalbeRioJob current = CoreJobs.NewJob("Clean date current", PostTranslationAction.NONE, new[] { "sv" }, page);
            // Only the created dates move, to either side of the two cutoffs used below; current
            // keeps its creation time of now and so lies between both cutoffs.
            SetCreated(old, new DateTime(1990, 5, 1));
            SetCreated(future, new DateTime(2100, 5, 1));

            Assert.EndsWith(" submissions were deleted", Manager.cleanSubmissionsBeforeDate(new DateTime(1991, 1, 1)));
            Assert.Null(Manager.getProjectByWorkId(old.workId));
            Assert.Empty(CoreJobs.Records(old));
            Assert.NotNull(Manager.getProjectByWorkId(future.workId));

            // This clean runs after the before-date one, so old is already gone and only future
            // can match.
            Assert.EndsWith(" submissions were deleted", Manager.cleanSubmissionsAfterDate(new DateTime(2099, 1, 1)));
            Assert.Null(Manager.getProjectByWorkId(future.workId));
            Assert.Empty(CoreJobs.Records(future));

            Assert.NotNull(Manager.getProjectByWorkId(current.workId));
            Assert.Single(CoreJobs.Records(current));
        }

        [Fact]
        public void Clean_one_item_one_job_or_one_submission_id()
        {
            var (page, block) = CoreJobs.NewPage("Clean id page");
            TalbeRioJob byGuid = CoreJobs.NewJob("Clean id guid", PostTranslationAction.NONE, new[] { "sv" }, page, block);
            TalbeRioJob bySubmission = CoreJobs.NewJob("Clean id submission", PostTranslationAction.NONE, new[] { "sv" }, page);
            // The random offset gives an id from 900000000 to 900999999, so the test is unlikely
            // to hit a submission id that is already stored.
            long submissionId = 900000000 + new Random().Next(1000000);
            // The stored copy is changed and saved back through addProject, which the test relies
            // on to update an existing job.
            TalbeRioJob stored = Manager.getProjectByWorkId(bySubmission.workId);
            stored.submissionId = submissionId;
            Manager.addProject(stored);

            TalbeRioJobItem blockItem = CoreJobs.Record(byGuid, block, "sv");
            // Deleting the block's item leaves the page's item of the same job in place, as the
            // next assertion checks.
            Assert.Equal("Item with id " + blockItem.guid + " deleted", Manager.deleteItem(blockItem.guid.ToString()));
            Assert.Equal(new[] { page.ContentLink.ToString() }, CoreJobs.Records(byGuid).Select(i => i.pageLink));

            Assert.Equal("TalbeRioJob with id " + byGuid.guid + " deleted", Manager.deleteProject(byGuid.guid.ToString()));
            Assert.Null(Manager.getProjectByWorkId(byGuid.workId));
            Assert.Empty(CoreJobs.Records(byGuid));

            Assert.Equal("1 submissions were deleted", Manager.deleteBySubId(submissionId.ToString()));
            Assert.Null(Manager.getProjectByWorkId(bySubmission.workId));
            Assert.Empty(CoreJobs.Records(bySubmission));
            Assert.Empty(LanguageJobs(bySubmission));

            // Ids that match nothing give an INFO message instead of throwing. The two cases are a
            // string that is not a GUID and the empty GUID, which no stored item has.
            Assert.Equal("INFO: TalbeRioJob with id not-a-guid was NOT deleted", Manager.deleteProject("not-a-guid"));
            Assert.Equal("INFO: Item with id " + Guid.Empty + " was NOT deleted", Manager.deleteItem(Guid.Empty.ToString()));
        }

        [Fact]
        public void Dump_lists_the_stores()
        {
            var (page, _) = CoreJobs.NewPage("Dump page");
            TalbeRioJob job = CoreJobs.NewJob("Dump job", PostTranslationAction.NONE, new[] { "sv" }, page);
            Manager.getConfiguration(); // the stored configuration is brought to the current version when it is first read

            // downloadDB returns bytes, read here as UTF-8 text.
            string dump = Encoding.UTF8.GetString(Manager.downloadDB());

            Assert.StartsWith("-----------STARTING DB DUMP-----------", dump);
            Assert.EndsWith("-----------FINISHED DB DUMP-----------", dump);
            Assert.Contains("type:default;dbVersion:" + GetDBMethods.CURRENT_DB_VERSION, dump);
            // Each store writes its own key spelling and separators, so each assertion quotes the
            // exact format of the configuration, job, item and language-job lines.
            Assert.Contains("id:" + job.guid + ":;JobName:Dump job;", dump);
            Assert.Contains("Id=" + CoreJobs.Record(job, page, "sv").guid + ";pl=" + page.ContentLink, dump);
            Assert.Contains(";projectId:" + job.guid + ";targetLang:sv", dump);
        }

        [Fact]
        public void Log_archive_packs_the_log_files_of_the_configured_location()
        {
            // A new folder under the temp path holds only this test's log files, so the single
            // archive entry checked below is the one written here.
            string folder = Path.Combine(Path.GetTempPath(), "talberio-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The current location is kept so the finally block can put it back.
            string location = Manager.getGLSettingValue(Constants.GLSETTING_LOG_LOCATION);
            string marker = "Archive marker " + Guid.NewGuid();
            byte[] archive;
            try
            {
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_LOG_LOCATION, folder);
                // Logging is reset after the location setting changes so the logger opens its file
                // in the new folder.
                Manager.resetLogging();
                Manager.log(4, marker, "MaintenanceTests");
                // Polls up to 50 times with 100 ms pauses, about 5 seconds in all, until a
                // TalbeRio*.log file in the folder holds the marker. The test does not assume the
                // line has reached the file when log returns.
                for (int i = 0; i < 50 && !Directory.GetFiles(folder, "TalbeRio*.log").Any(f => ReadShared(f).Contains(marker)); i++)
                {
                    Thread.Sleep(100);
                }
                archive = Manager.getLogsArchive();
            }
            finally
            {
                // Restoring and resetting here puts later logging back at the old location even
                // when the test fails. It also moves logging out of the temporary folder before
                // that folder is deleted.
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_LOG_LOCATION, location);
                Manager.resetLogging();
            }

            using (var zip = new ZipArchive(new MemoryStream(archive)))
            {
                // Single requires exactly one TalbeRio log file in the archive.
                ZipArchiveEntry entry = zip.Entries.Single(e => e.Name.StartsWith("TalbeRio") && e.Name.EndsWith(".log"));
                using (var reader = new StreamReader(entry.Open()))
                {
                    // The log line carries the source name in brackets before the message.
                    Assert.Contains("[MaintenanceTests] " + marker, reader.ReadToEnd());
                }
            }
            Directory.Delete(folder, true);
        }

        private static string ReadShared(string file)
        {
            // The file is opened with FileShare.ReadWrite so it can be read while the logger may
            // still hold it open for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        private static List<TalbeRioLanguageJob> LanguageJobs(TalbeRioJob job) => CoreJobs.LanguageJobs(job);

        private static void SetLanguageJobStatus(TalbeRioJob job, string language, TranslationStatus status)
        {
            // Single fails the test unless the job has exactly one language job for the language.
            TalbeRioLanguageJob langJob = LanguageJobs(job).Single(l => l.TargetLocale == language);
            langJob.Status = status;
            // The language job is saved straight into its store to put it in the status the test
            // needs.
            GetDBMethods.getStore("TalbeRioLangJob").Save(langJob);
        }

        private static void SetCreated(TalbeRioJob job, DateTime created)
        {
            // Reloads the stored job so that only createdDate changes, then saves it back through
            // addProject.
            TalbeRioJob stored = Manager.getProjectByWorkId(job.workId);
            stored.createdDate = created;
            Manager.addProject(stored);
        }
    }
}
