/*
 * Runs the add-on's export and import path in-process against the site's content repository.
 * CoreJobs builds English pages holding a block, stores a submission the way the wizard does, and
 * exports an item to XML. It fakes a translation by prefixing every text node with the locale,
 * then feeds the result back through Manager.ImportPage. The tests check the new language version,
 * its publish state and the stored item record, and how the post-translation action, configuration
 * and settings steer the result. Submissions made through CoreJobs are tracked in a static list
 * and deleted in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Newtonsoft.Json;
using TalbeRio.Stubs.Site;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    public class ExportImportTests : SiteTest, IDisposable
    {
        /// <summary>
        /// xUnit disposes the class after every test, so each test's submissions are removed before
        /// the next test runs. The pages and blocks stay in the repository.
        /// </summary>
        public void Dispose() => CoreJobs.RemoveSubmissions();

        [Fact]
        public void Export_writes_the_page_strings_and_xhtml_and_the_block_of_its_content_area()
        {
            var (page, block) = CoreJobs.NewPage("Export page");
            TalbeRioJob job = CoreJobs.NewJob("Export job", PostTranslationAction.NONE, new[] { "sv" }, page, block);

            XElement pageXml = CoreJobs.Export(job, page, "sv");
            XElement blockXml = CoreJobs.Export(job, block, "sv");

            Assert.Equal(page.ContentLink.ToString(), pageXml.Attribute("itemid").Value);
            Assert.Equal("Page", pageXml.Attribute("type").Value);
            // Only PageName, Heading and the first fragment of MainBody are exported, in that
            // order. The content area yields no property here; its block is exported as its own
            // item.
            Assert.Equal(new[] { "PageName", "Heading", "MainBody@fragment0" }, pageXml.Elements("property").Select(p => p.Attribute("name").Value));
            Assert.Equal("Export page heading", CoreJobs.Value(pageXml, "Heading"));
            // The XHTML value keeps its inline markup as the fragment's text.
            Assert.Equal("<p>Export page <b>body</b>.</p>", CoreJobs.Value(pageXml, "MainBody@fragment0"));
            Assert.Equal("Block", blockXml.Attribute("type").Value);
            Assert.Equal("Export page teaser heading", CoreJobs.Value(blockXml, "Heading"));
            Assert.Equal("<p>Export page teaser text.</p>", CoreJobs.Value(blockXml, "Text@fragment0"));
            // A block's name travels in the document as the glblockName property.
            Assert.Equal("Export page teaser", CoreJobs.Value(blockXml, "glblockName"));
        }

        [Fact]
        public void Import_with_publish_publishes_the_new_language_branch_of_page_and_block()
        {
            var (page, block) = CoreJobs.NewPage("Publish page");
            TalbeRioJob job = CoreJobs.NewJob("Publish job", PostTranslationAction.AUTO_PUBLISH, new[] { "sv" }, page, block);

            TalbeRioJobItem pageItem = CoreJobs.Import(job, page, "sv", PostTranslationAction.AUTO_PUBLISH);
            TalbeRioJobItem blockItem = CoreJobs.Import(job, block, "sv", PostTranslationAction.AUTO_PUBLISH);

            var svPage = CoreJobs.Repository.Get<StandardPage>(page.ContentLink.ToReferenceWithoutVersion(), new LanguageSelector("sv"));
            Assert.Equal("sv", svPage.Language.Name);
            // Each value carries the "[sv] " prefix added by Translate, which shows it came from
            // the imported document, markup included.
            Assert.Equal("[sv] Publish page heading", svPage.Heading);
            Assert.Equal("[sv] <p>Publish page <b>body</b>.</p>", svPage.MainBody.ToString());
            Assert.Equal("[sv] Publish page", svPage.Name);
            // The sv page's content area still points at the same block id: the block gets a
            // language branch rather than a copy.
            Assert.Equal(block.ContentLink.ID, svPage.MainContentArea.Items.Single().ContentLink.ID);
            Assert.NotNull(CoreJobs.Versions.LoadPublished(page.ContentLink, "sv"));
            var svBlock = CoreJobs.Repository.Get<TeaserBlock>(block.ContentLink.ToReferenceWithoutVersion(), new LanguageSelector("sv"));
            Assert.Equal("[sv] Publish page teaser heading", svBlock.Heading);
            Assert.NotNull(CoreJobs.Versions.LoadPublished(block.ContentLink, "sv"));

            // The item ImportPage returns holds status 9. The stored record is expected as
            // Published, with epiVersion naming the published sv version.
            Assert.Equal(9, pageItem.status);
            TalbeRioJobItem stored = CoreJobs.Record(job, page, "sv");
            Assert.Equal((int)TranslationStatus.Published, stored.status);
            Assert.Equal(CoreJobs.Versions.LoadPublished(page.ContentLink, "sv").ContentLink.ToString(), stored.epiVersion);
            Assert.Equal((int)TranslationStatus.Published, CoreJobs.Record(job, block, "sv").status);
        }

        [Fact]
        public void Import_with_no_action_saves_a_draft_that_the_editor_publishes_later()
        {
            var (page, _) = CoreJobs.NewPage("Draft page");
            TalbeRioJob job = CoreJobs.NewJob("Draft job", PostTranslationAction.NONE, new[] { "de" }, page);

            TalbeRioJobItem item = CoreJobs.Import(job, page, "de", PostTranslationAction.NONE);

            Assert.Equal(9, item.status);
            // With no action nothing is published. The stored record is Imported, and its
            // epiVersion names a checked-out de draft.
            Assert.Null(CoreJobs.Versions.LoadPublished(page.ContentLink, "de"));
            TalbeRioJobItem stored = CoreJobs.Record(job, page, "de");
            Assert.Equal((int)TranslationStatus.Imported, stored.status);
            // epiVersion holds a versioned reference string, which is parsed back here to load
            // that exact draft.
            var draft = CoreJobs.Repository.Get<StandardPage>(ContentReference.Parse(stored.epiVersion));
            Assert.Equal("de", draft.Language.Name);
            Assert.Equal("[de] Draft page heading", draft.Heading);
            Assert.Equal(VersionStatus.CheckedOut, CoreJobs.Versions.Load(draft.ContentLink).Status);

            // the editor publishes the draft: the add-on's publish handler marks the item published
            CoreJobs.Repository.Save((IContent)draft.CreateWritableClone(), SaveAction.Publish, AccessLevel.NoAccess);
            Assert.Equal((int)TranslationStatus.Published, CoreJobs.Record(job, page, "de").status);
        }

        [Fact]
        public void Import_with_project_approval_hands_the_version_to_a_cms_project()
        {
            var (page, _) = CoreJobs.NewPage("Approval page");
            TalbeRioJob job = CoreJobs.NewJob("Approval job", PostTranslationAction.PROJECT_APPROVAL, new[] { "sv" }, page);

            TalbeRioJobItem item = CoreJobs.Import(job, page, "sv", PostTranslationAction.PROJECT_APPROVAL);

            Assert.Equal(9, item.status);
            Assert.Null(CoreJobs.Versions.LoadPublished(page.ContentLink, "sv"));
            var projects = ServiceLocator.Current.GetInstance<ProjectRepository>();
            // The project is looked up by a name built from the job name and the locale, each in
            // brackets.
            Project project = projects.List().Single(p => p.Name == "[Approval job] [sv]");
            TalbeRioJobItem stored = CoreJobs.Record(job, page, "sv");
            Assert.Equal((int)TranslationStatus.Imported, stored.status);
            // The project item is the version epiVersion names, checked in rather than published.
            // The language job also records the project's id.
            ProjectItem projectItem = projects.GetItems(new[] { page.ContentLink.ToReferenceWithoutVersion() }).Single(i => i.ProjectID == project.ID);
            Assert.Equal(stored.epiVersion, projectItem.ContentLink.ToString());
            Assert.Equal(VersionStatus.CheckedIn, CoreJobs.Versions.Load(projectItem.ContentLink).Status);
            Assert.Equal("[sv] Approval page heading", CoreJobs.Repository.Get<StandardPage>(projectItem.ContentLink).Heading);
            Assert.Equal(project.ID, CoreJobs.LanguageJobs(job).Single().EpiProjectId);
        }

        [Fact]
        public void Import_of_a_document_that_does_not_match_the_item_saves_nothing()
        {
            var (page, _) = CoreJobs.NewPage("Mismatch page");
            var (other, _) = CoreJobs.NewPage("Other page");
            TalbeRioJob job = CoreJobs.NewJob("Mismatch job", PostTranslationAction.AUTO_PUBLISH, new[] { "sv" }, page, other);
            // The page's document is translated and then imported against the record of the other
            // page, so its itemid no longer matches the record's content.
            byte[] xml = CoreJobs.Translate(CoreJobs.Export(job, page, "sv"), "sv");
            var errors = new StringBuilder();
            var done = new StringBuilder();

            // the document of another item
            TalbeRioJobItem otherRecord = CoreJobs.Record(job, other, "sv");
            TalbeRioJobItem result = Manager.ImportPage(job, otherRecord, xml, PostTranslationAction.AUTO_PUBLISH, ref errors, ref done);
            // The import returns status 17, and neither page gets any sv version or leaves
            // WaitingToSend, so nothing was saved for either item.
            Assert.Equal(17, result.status);

            Assert.Empty(CoreJobs.Versions.List(page.ContentLink, "sv"));
            Assert.Empty(CoreJobs.Versions.List(other.ContentLink, "sv"));
            Assert.Equal((int)TranslationStatus.WaitingToSend, CoreJobs.Record(job, page, "sv").status);
            Assert.Equal((int)TranslationStatus.WaitingToSend, CoreJobs.Record(job, other, "sv").status);
        }

        [Fact]
        public void Import_skips_an_xhtml_with_more_fragments_than_the_copied_version_and_imports_the_rest()
        {
            var (page, _) = CoreJobs.NewPage("Extra fragment page");
            TalbeRioJob job = CoreJobs.NewJob("Extra fragment job", PostTranslationAction.AUTO_PUBLISH, new[] { "sv" }, page);
            byte[] xml = CoreJobs.Translate(CoreJobs.Export(job, page, "sv"), "sv");
            var errors = new StringBuilder();
            var done = new StringBuilder();

            // a fragment the source xhtml doesn't have: the xhtml is skipped, the default of the xhtml import setting
            byte[] extraFragment = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(xml).Replace("MainBody@fragment0", "MainBody@fragment3"));
            // Renaming the only fragment to fragment3 gives MainBody a fragment the source lacks.
            // The import still returns 9: Heading is translated while MainBody keeps its English
            // text.
            Assert.Equal(9, Manager.ImportPage(job, CoreJobs.Record(job, page, "sv"), extraFragment, PostTranslationAction.AUTO_PUBLISH, ref errors, ref done).status);

            var svPage = CoreJobs.Repository.Get<StandardPage>(page.ContentLink.ToReferenceWithoutVersion(), new LanguageSelector("sv"));
            Assert.Equal("[sv] Extra fragment page heading", svPage.Heading);
            Assert.Equal("<p>Extra fragment page <b>body</b>.</p>", svPage.MainBody.ToString());
        }

        [Fact]
        public void Import_for_content_that_is_gone_is_ignored_or_cancelled_as_configured()
        {
            var (page, _) = CoreJobs.NewPage("Gone page");
            TalbeRioJob job = CoreJobs.NewJob("Gone job", PostTranslationAction.AUTO_PUBLISH, new[] { "sv" }, page);
            TalbeRioJobItem record = CoreJobs.Record(job, page, "sv");
            byte[] xml = CoreJobs.Translate(CoreJobs.Export(job, page, "sv"), "sv");
            // Only this in-memory record gets the missing link. CoreJobs.Record re-reads the store
            // by the real page link, so the checks below look at the stored record.
            record.pageLink = "999999_1";
            // The current value is kept so that finally can restore it for later tests.
            string setting = Manager.getGLSettingValue(Constants.GLSETTING_NE_CONTENT);
            var errors = new StringBuilder();
            var done = new StringBuilder();
            try
            {
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_NE_CONTENT, "0");
                Assert.Equal(4, Manager.ImportPage(job, record, xml, PostTranslationAction.AUTO_PUBLISH, ref errors, ref done).status);
                Assert.Equal((int)TranslationStatus.WaitingToSend, CoreJobs.Record(job, page, "sv").status);

                Manager.addOrUpdateGLSettings(Constants.GLSETTING_NE_CONTENT, "3");
                TalbeRioJobItem result = Manager.ImportPage(job, record, xml, PostTranslationAction.AUTO_PUBLISH, ref errors, ref done);
                // With "3" the import returns 13 with the error text, and the stored record moves
                // to ToCancel. With "0" above, it returned 4 and left the record WaitingToSend.
                Assert.Equal(13, result.status);
                Assert.Equal("Content does not exist", result.error);
                Assert.Equal((int)TranslationStatus.ToCancel, CoreJobs.Record(job, page, "sv").status);
            }
            finally
            {
                Manager.addOrUpdateGLSettings(Constants.GLSETTING_NE_CONTENT, setting);
            }
        }

        [Fact]
        public void Excluded_properties_are_left_out_of_export_and_keep_the_source_value_on_import()
        {
            var (page, _) = CoreJobs.NewPage("Exclude page");
            TalbeRioJob job = CoreJobs.NewJob("Exclude job", PostTranslationAction.AUTO_PUBLISH, new[] { "sv" }, page);
            // The document is exported and translated before the excludes are set, so it still
            // carries Heading and MainBody. The import must then keep their English values anyway.
            byte[] xml = CoreJobs.Translate(CoreJobs.Export(job, page, "sv"), "sv");
            GLConfiguration config = Manager.getConfiguration();
            string excludes = config.propertyImportExcludes;
            try
            {
                // The space after the comma must not stop MainBody from matching; the export below
                // must hold PageName alone.
                config.propertyImportExcludes = "Heading, MainBody";
                Manager.updateConfiguration(config);

                Assert.Equal(new[] { "PageName" }, CoreJobs.Export(job, page, "sv").Elements("property").Select(p => p.Attribute("name").Value));
                var errors = new StringBuilder();
                var done = new StringBuilder();
                Assert.Equal(9, Manager.ImportPage(job, CoreJobs.Record(job, page, "sv"), xml, PostTranslationAction.AUTO_PUBLISH, ref errors, ref done).status);
            }
            finally
            {
                config.propertyImportExcludes = excludes;
                Manager.updateConfiguration(config);
            }
            // Read after finally, so the configuration is already restored. PageName takes the
            // translation while the excluded properties keep the source text.
            var svPage = CoreJobs.Repository.Get<StandardPage>(page.ContentLink.ToReferenceWithoutVersion(), new LanguageSelector("sv"));
            Assert.Equal("[sv] Exclude page", svPage.Name);
            Assert.Equal("Exclude page heading", svPage.Heading);
            Assert.Equal("<p>Exclude page <b>body</b>.</p>", svPage.MainBody.ToString());
        }
    }

    /// <summary>The site content and submissions these tests work on, made the way the add-on's screens and scheduled job make them.</summary>
    internal static class CoreJobs
    {
        /// <summary>
        /// Holds the jobs passed to Track, which NewJob calls. The list is static, so it outlives
        /// each test instance until RemoveSubmissions clears it.
        /// </summary>
        private static readonly List<TalbeRioJob> Submissions = new List<TalbeRioJob>();
        /// <summary>
        /// On first use, creates and publishes one English parent page under the root, then reuses
        /// it for every later NewPage call in the process. AccessLevel.NoAccess makes Save skip the
        /// access check. The reference is kept without version, so children attach to the page
        /// rather than to one of its versions.
        /// </summary>
        private static readonly Lazy<ContentReference> Folder = new Lazy<ContentReference>(() =>
        {
            var folder = Repository.GetDefault<StandardPage>(ContentReference.RootPage);
            folder.Name = "Core test pages";
            folder.Language = CultureInfo.GetCultureInfo("en");
            return Repository.Save(folder, SaveAction.Publish, AccessLevel.NoAccess).ToReferenceWithoutVersion();
        });

        /// <summary>
        /// Resolved from the service locator on every access rather than cached.
        /// </summary>
        public static IContentRepository Repository => ServiceLocator.Current.GetInstance<IContentRepository>();

        public static IContentVersionRepository Versions => ServiceLocator.Current.GetInstance<IContentVersionRepository>();

        /// <summary>A published English page in a folder of these tests: a plain string, an XhtmlString and a content area holding a new teaser block.</summary>
        public static (StandardPage, TeaserBlock) NewPage(string name)
        {
            var english = CultureInfo.GetCultureInfo("en");
            // The block is published before the page is built, because the content area item below
            // takes the block's ContentLink.
            var block = Repository.GetDefault<TeaserBlock>(Folder.Value);
            block.Name = name + " teaser";
            block.Heading = name + " teaser heading";
            block.Text = new XhtmlString("<p>" + name + " teaser text.</p>");
            block.Language = english;
            Repository.Save(block, SaveAction.Publish, AccessLevel.NoAccess);
            var page = Repository.GetDefault<StandardPage>(Folder.Value);
            page.Name = name;
            page.Heading = name + " heading";
            page.MainBody = new XhtmlString("<p>" + name + " <b>body</b>.</p>");
            page.MainContentArea = new ContentArea();
            page.MainContentArea.Items.Add(new ContentAreaItem { ContentLink = block.ContentLink.ToReferenceWithoutVersion() });
            // A GUID suffix keeps each segment distinct even when tests reuse a name: "Export
            // page" becomes "export-page-" followed by 32 hex digits.
            page.Property["PageURLSegment"].Value = name.ToLower().Replace(' ', '-') + "-" + Guid.NewGuid().ToString("N");
            page.Language = english;
            Repository.Save(page, SaveAction.Publish, AccessLevel.NoAccess);
            return (page, block);
        }

        /// <summary>A submission as the wizard's store creates it: items and language jobs, then the job.</summary>
        public static TalbeRioJob NewJob(string name, PostTranslationAction action, string[] languages, params IContent[] contents)
        {
            // TargetLocales is the comma-joined list: { "sv", "de" } gives "sv,de". The same
            // project object is serialized into the job and passed to addProjectLanguagesAndItems.
            var project = new TranslationProjectSerialized { PostTranslationAction = action.ToString(), SourceLocale = "en", TargetLocales = string.Join(",", languages) };
            var job = new TalbeRioJob
            {
                EPiServerId = (EPiServer.Data.Identity)Guid.NewGuid(),
                guid = Guid.NewGuid(),
                JobName = name,
                workId = Guid.NewGuid(),
                SourceLocale = "en",
                createdDate = DateTime.Now,
                Creator = "admin",
                DueDate = DateTime.Now.AddDays(7),
                epiProjectJson = JsonConvert.SerializeObject(project),
            };
            // Each content becomes one item carrying every requested language. Status is set to
            // Sending after the items and language jobs are stored and before the job itself is
            // added.
            Manager.addProjectLanguagesAndItems(job, contents.Select(c => Item(job, c, languages)).ToList(), new List<TalbeRioJobItemWithData>(), project);
            job.Status = TranslationStatus.Sending;
            Manager.addProject(job);
            return Track(job);
        }

        public static TalbeRioJob Track(TalbeRioJob job)
        {
            Submissions.Add(job);
            return job;
        }

        /// <summary>Removes the submissions a test made, so that the scheduled job of later tests doesn't send them.</summary>
        public static void RemoveSubmissions()
        {
            foreach (TalbeRioJob job in Submissions)
            {
                // Item records and language jobs, found by workId and by the job's guid string,
                // are deleted from their stores before the project itself.
                Records(job).ForEach(i => GetDBMethods.getStore("TalbeRioJobItem").Delete(i));
                LanguageJobs(job).ForEach(l => GetDBMethods.getStore("TalbeRioLangJob").Delete(l));
                Manager.deleteProject(job.guid.ToString());
            }
            Submissions.Clear();
        }

        public static TalbeRioJobItemWithData Item(TalbeRioJob job, IContent content, params string[] languages)
        {
            // pageLink keeps the version part of the reference while parentLink drops it. Record
            // later matches on this exact pageLink string.
            var item = new TalbeRioJobItemWithData
            {
                Id = Guid.NewGuid(),
                pageLink = content.ContentLink.ToString(),
                parentLink = content.ParentLink.ToReferenceWithoutVersion().ToString(),
                pageName = content.Name,
                pageType = content is BlockData ? "Block" : "Page",
                workId = job.workId,
                status = 2,
                createdDate = DateTime.Now,
            };
            // Adds one checked language entry per locale, tied to the item by pageLink and workId.
            item.langMap.AddRange(languages.Select(l => new TranslationLanguageMap { Id = Guid.NewGuid(), pageLink = item.pageLink, workId = job.workId, localeId = l, isChecked = 1 }));
            return item;
        }

        /// <summary>
        /// Loads every language job in the store and filters them in memory by the job's guid in
        /// string form.
        /// </summary>
        public static List<TalbeRioLanguageJob> LanguageJobs(TalbeRioJob job) =>
            GetDBMethods.getStore("TalbeRioLangJob").Items<TalbeRioLanguageJob>().Where(l => l.TalbeRioJobId == job.guid.ToString()).ToList();

        public static List<TalbeRioJobItem> Records(TalbeRioJob job) =>
            GetDBMethods.getStore("TalbeRioJobItem").Items<TalbeRioJobItem>().Where(i => i.workId == job.workId).ToList();

        /// <summary>
        /// Single throws when the job has no record, or more than one, for this content and
        /// language.
        /// </summary>
        public static TalbeRioJobItem Record(TalbeRioJob job, IContent content, string language) =>
            Records(job).Single(i => i.pageLink == content.ContentLink.ToString() && i.projectLanguage == language);

        /// <summary>The document the scheduled job sends for the content (its &lt;page&gt; element).</summary>
        public static XElement Export(TalbeRioJob job, IContent content, string language)
        {
            // The stream is copied out with ToArray, so XDocument reads from position zero
            // whatever position the returned stream was left at.
            MemoryStream document = Manager.generateProjectItemDocument(job, Record(job, content, language), false);
            return XDocument.Load(new MemoryStream(document.ToArray())).Root.Element("page");
        }

        /// <summary>
        /// The property name must occur exactly once in the page element, or Single throws.
        /// </summary>
        public static string Value(XElement page, string property) =>
            page.Elements("property").Single(p => p.Attribute("name").Value == property).Value;

        /// <summary>The document as the translation server returns it: markup kept, each text value marked with the locale.</summary>
        public static byte[] Translate(XElement page, string locale)
        {
            // XElement's copy constructor wraps a copy in a pages root, leaving the caller's
            // element untouched. Whitespace-only nodes are skipped, so indentation gets no prefix.
            var document = new XDocument(new XElement("pages", new XElement(page)));
            foreach (XText text in document.DescendantNodes().OfType<XText>().Where(t => !string.IsNullOrWhiteSpace(t.Value)))
            {
                // "Export page heading" becomes "[sv] Export page heading". XHTML sits in one text
                // or CDATA node, so the prefix goes before the whole markup, as in "[sv] <p>...".
                text.Value = "[" + locale + "] " + text.Value;
            }
            var translated = new MemoryStream();
            // UTF8Encoding(false) writes no byte-order mark, so the bytes begin directly with the
            // XML declaration.
            using (XmlWriter writer = XmlWriter.Create(translated, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                document.Save(writer);
            }
            return translated.ToArray();
        }

        /// <summary>Export, translate and import one item as the scheduled job does.</summary>
        public static TalbeRioJobItem Import(TalbeRioJob job, IContent content, string language, PostTranslationAction action)
        {
            byte[] translated = Translate(Export(job, content, language), language);
            var errors = new StringBuilder();
            var done = new StringBuilder();
            // errors and done are passed by ref. A non-empty errors fails the assertion, with its
            // text as the message.
            TalbeRioJobItem result = Manager.ImportPage(job, Record(job, content, language), translated, action, ref errors, ref done);
            Assert.True(errors.Length == 0, errors.ToString());
            return result;
        }
    }
}
