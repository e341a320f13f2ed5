/*
 * Tests the Commerce side of the add-on inside the site: over HTTP for the pages, and in process
 * through the service locator for the adapter. CommercePageTests post the catalog gadget's buttons
 * and check the window.open targets, export its dashboard as CSV, and send a product with its
 * variations through the wizard and the scheduler until its Swedish branch holds translated
 * values. CommerceAdapterTests check what the adapter returns for content types, children,
 * variations and properties of the seeded catalog. Catalog holds the shared helpers: ids come from
 * the site's index page, links come from a repository walk, Wizard and RunScheduler drive the
 * pages and the scheduled job, and Branch reads values through a page it writes into the site.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using Xunit;

namespace TalbeRio.Translation.Tests
{
    // The Commerce companion in the site: the commerce gadget of a catalog item, the wizard on a product with its
    // variations, the scheduler's send and import into the catalog content's Swedish branch, the Dashboard.
    public class CommercePageTests
    {
        [Fact]
        public void Gadget_of_a_product_opens_the_wizard_and_the_dashboard_of_it()
        {
            Pages.Configure();
            string id = Catalog.Id("Oxford shirt");
            // The gadget takes the item both as a content URI and as the plain id.
            string url = SitePages.Ui + "CommGadget.aspx?uri=epi.cms.contentdata:///" + id + "&id=" + id;
            string gadget = SitePages.Get(url);

            // Each button is posted from the same fetched gadget page, so the two checks do not
            // depend on each other.
            Assert.Contains("window.open('SubmissionWizard.aspx?id=" + id + "'", SitePages.PostBack(url, gadget, new Dictionary<string, string> { ["btnNewProjectBtn"] = "New submission" }));
            Assert.Contains("window.open('Dashboard.aspx?id=" + id + "'", SitePages.PostBack(url, gadget, new Dictionary<string, string> { ["viewDashboard"] = "Dashboard" }));
        }

        [Fact]
        public void Gadget_exports_the_active_submissions_of_the_product_as_CSV()
        {
            string id = Catalog.Id("Oxford shirt");
            string name = Pages.Unique("commerce-csv");
            // A submission is created first, so the product has at least one active row in the
            // export.
            Catalog.Wizard(id, name, "de");
            string url = SitePages.Ui + "CommGadget.aspx?id=" + id;
            Pages.DashboardRow(id, name, "de");

            string csv = SitePages.PostBack(url, SitePages.Get(url), new Dictionary<string, string> { ["btnExportDashboardBtn"] = "Export" });

            Assert.StartsWith("Submission,Content,Content link,Type,", csv);
            // Splitting "N__CatalogContent" on '_' gives N first. The CSV's content link has a
            // number between the underscores, which the id lacks, so the pattern allows any digits
            // there.
            Assert.Matches(name + ",Oxford shirt," + id.Split('_')[0] + "_\\d+_CatalogContent,Product,en,de,WaitingToSend,admin,", csv);
        }

        [Fact]
        public void Product_goes_with_its_variations_from_the_wizard_through_the_scheduler_into_its_Swedish_branch()
        {
            string id = Catalog.Id("Oxford shirt");
            string name = Pages.Unique("commerce");

            // Wizard returns the page of collected items, so the counts of products and variations
            // it lists can be checked before finishing.
            string collected = Catalog.Wizard(id, name, "sv");
            Assert.Contains("Products: 1, Variations: 2", collected);
            Assert.Contains("Oxford shirt, white", collected);
            Assert.Equal("WaitingToSend", Pages.Status(Pages.DashboardRow(id, name, "sv")));

            // Runs the scheduler until the product's Swedish values carry the "[sv-SE]" mark, or
            // fails after the runs RunScheduler allows.
            Catalog.RunScheduler(() => Catalog.Branch(id, "sv").Contains("[sv-SE]"));

            Assert.Contains("Description=[sv-SE] <p>A shirt of woven cotton.</p>", Catalog.Branch(id, "sv"));
            Assert.Contains("DisplayName=[sv-SE] Oxford shirt in white", Catalog.Branch(Catalog.Id("Oxford shirt, white"), "sv"));
            Assert.Equal("Imported", Pages.Status(Pages.DashboardRow(id, name, "sv", history: true)));
        }
    }

    // The Commerce side as the add-on reaches it: the ICommerceAdapter the service locator hands out.
    public class CommerceAdapterTests : SiteTest
    {
        private static ICommerceAdapter Adapter
        {
            get
            {
                // Fails the test outright if no adapter is registered, rather than returning null
                // to the tests.
                Assert.True(ServiceLocator.Current.TryGetExistingInstance(out ICommerceAdapter adapter));
                return adapter;
            }
        }

        [Fact]
        public void Content_types_are_node_product_and_variation_and_empty_outside_the_catalog()
        {
            Assert.True(Manager.isCommerceInstalled());
            Assert.Equal("Node", Adapter.GetCommerceContentType(Catalog.Link("Shirts")));
            Assert.Equal("Product", Adapter.GetCommerceContentType(Catalog.Link("Oxford shirt")));
            Assert.Equal("Variation", Adapter.GetCommerceContentType(Catalog.Link("Oxford shirt, blue")));
            // Content outside the catalog, here the site's start page, yields an empty type.
            Assert.Equal("", Adapter.GetCommerceContentType(SiteDefinitionStart()));
            Assert.Equal(new[] { Catalog.Link("Oxford shirt, white"), Catalog.Link("Oxford shirt, blue") }, Adapter.GetVariations(Catalog.Link("Oxford shirt")));
        }

        [Fact]
        public void Childs_are_direct_at_level_0_any_depth_at_minus_1_and_at_most_maxValues()
        {
            string catalog = Catalog.Link("Fashion");
            string node = Catalog.Link("Shirts"), product = Catalog.Link("Oxford shirt");
            string white = Catalog.Link("Oxford shirt, white"), blue = Catalog.Link("Oxford shirt, blue");

            // Depth 0 gives only direct children: the catalog's one node.
            Assert.Equal(new[] { node }, Adapter.GetChilds(catalog, 0, 0));
            // Depth 1 from the catalog also yields the product and its two variations below the
            // node.
            Assert.Equal(new[] { node, product, white, blue }, Adapter.GetChilds(catalog, 1, 0));
            // Depth -1 gives every descendant of the node.
            Assert.Equal(new[] { product, white, blue }, Adapter.GetChilds(node, -1, 0));
            // A maxValues of 2 cuts the unlimited walk after its first two items, in the same
            // order.
            Assert.Equal(new[] { node, product }, Adapter.GetChilds(catalog, -1, 2));
        }

        [Fact]
        public void Properties_of_catalog_content_hold_its_url_and_translatable_values()
        {
            List<TranslatableProperty> properties = Adapter.GetProperties(Catalog.Link("Oxford shirt"), "Product", "en");

            // The product's URL is returned as a property named productURL.
            Assert.StartsWith("http://127.0.0.1/en/", properties.Single(p => p.name == "productURL").value);
            Assert.Contains(properties, p => p.name == "DisplayName");
            // Rich-text values are returned as fragments, named with an "@fragment" index suffix.
            Assert.Contains(properties, p => p.name == "Description@fragment0" && p.value == "<p>A shirt of woven cotton.</p>");
        }

        private static string SiteDefinitionStart() => EPiServer.Web.SiteDefinition.Current.StartPage.ToString();
    }

    /// <summary>The seeded catalog, the wizard on catalog content, and the scheduler in the site.</summary>
    internal static class Catalog
    {
        /// <summary>
        /// Five levels up from the test binaries sits the built site. Branch writes its helper page
        /// there.
        /// </summary>
        private static readonly string AppRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Site/bin/Release/site"));

        // A content item's values in a language, in the site's application domain.
        private const string HelperPage = @"<%@ Page Language=""C#"" %>
<%@ Import Namespace=""EPiServer"" %>
<%@ Import Namespace=""EPiServer.Core"" %>
<%@ Import Namespace=""EPiServer.ServiceLocation"" %>
<script runat=""server"">
    protected void Page_Load(object sender, EventArgs e)
    {
        IContent c = ServiceLocator.Current.GetInstance<IContentLoader>().Get<IContent>(ContentReference.Parse(Request[""id""]), new LanguageSelector(Request[""lang""]));
        foreach (PropertyData p in c.Property)
        {
            Response.Write(p.Name + ""="" + p.Value + ""\n"");
        }
    }
</script>";

        /// <summary>The id of a catalog item as the site's index page lists it (ID__CatalogContent).</summary>
        public static string Id(string name) => Regex.Match(SitePages.Get("/"), "<li>" + Regex.Escape(name) + " \\[(\\d+__CatalogContent),").Groups[1].Value;

        /// <summary>The link of a catalog item in the test's own site.</summary>
        public static string Link(string name) =>
            ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<IContent>(ContentReference.RootPage).SelectMany(Descendants)
                .Single(c => c.Name == name).ContentLink.ToReferenceWithoutVersion().ToString();

        /// <summary>
        /// Depth-first, pre-order list of an item and every item below it. Link searches this list
        /// by name, and Single fails on a missing name or a duplicate one.
        /// </summary>
        private static IEnumerable<IContent> Descendants(IContent c) =>
            new[] { c }.Concat(ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<IContent>(c.ContentLink).SelectMany(Descendants));

        /// <summary>Runs the wizard for the catalog item with its variations to one target language; returns the collected items.</summary>
        public static string Wizard(string id, string name, string language)
        {
            Pages.Configure();
            string url = SitePages.Ui + "SubmissionWizard.aspx?id=" + id;
            string page = SitePages.Get(url);
            // Finds the name of the target-language input whose value is the requested language.
            // The next post sets that name to the language.
            string box = Regex.Match(page, "name=\"([^\"]*targetLang)\"[^>]*value=\"" + language + "\"").Groups[1].Value;
            // Due date, target, includeVariations and Next go in one post, so the first step is
            // submitted with variations included.
            page = SitePages.PostBack(url, page, new Dictionary<string, string>
            {
                ["Wizard1$txtDate"] = "12/31/2030", [box] = language, ["Wizard1$includeVariations"] = "on", ["StepNextButton"] = "Next",
            });
            // Polls Timer1 up to 50 times, 200 ms apart (about 10 s), while the items are being
            // collected, then asserts that the grid showed.
            for (int i = 0; i < 50 && !page.Contains("Wizard1$GridView1"); i++)
            {
                Thread.Sleep(200);
                page = SitePages.PostBack(url, page, new Dictionary<string, string> { ["__EVENTTARGET"] = "Timer1" });
            }
            Assert.Contains("Wizard1$GridView1", page);
            // Finishing names the submission. The returned page is the earlier collected-items
            // page, not the finish page.
            Assert.Contains("is being saved in background", SitePages.PostBack(url, page, new Dictionary<string, string> { ["submissionName"] = name, ["FinishButton"] = "Finish" }));
            return page;
        }

        /// <summary>The item's values in the language (the master language's while it has no branch there).</summary>
        public static string Branch(string id, string language)
        {
            string file = Path.Combine(AppRoot, "commerce-test.aspx");
            // The page is written once per test run and deleted when the test domain unloads.
            // Later calls reuse the file.
            if (!File.Exists(file))
            {
                File.WriteAllText(file, HelperPage);
                AppDomain.CurrentDomain.DomainUnload += (s, e) => File.Delete(file);
            }
            return SitePages.Get("/commerce-test.aspx?id=" + id + "&lang=" + language);
        }

        /// <summary>Starts the scheduler from the index page, as often as it takes until <paramref name="done"/>.</summary>
        public static void RunScheduler(Func<bool> done)
        {
            // The scheduled job's id is the 36-character hex-and-dash value of the form input just
            // before the scheduler's label on the index page.
            string job = Regex.Match(SitePages.Get("/"), "value=\"([0-9a-f-]{36})\"/>Talberio Scheduler").Groups[1].Value;
            // At most 10 runs, each started only while done() is still false.
            for (int run = 0; run < 10 && !done(); run++)
            {
                SitePages.Send("POST", "/jobs/start", System.Text.Encoding.ASCII.GetBytes("id=" + job), "application/x-www-form-urlencoded");
                // Waits up to 150 × 200 ms for the job's input to lose "disabled", which the index
                // shows while the job runs.
                for (int i = 0; i < 150 && Regex.IsMatch(SitePages.Get("/"), "Talberio Scheduler[^<]*<input[^>]*disabled"); i++)
                {
                    Thread.Sleep(200);
                }
            }
            // Fails when ten runs were not enough.
            Assert.True(done());
        }
    }
}
