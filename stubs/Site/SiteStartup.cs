// Part of the site standing in for the EPiServer CMS host: its start-up (the initialization engine over the loaded
// assemblies, once per application domain) and the small site it seeds, as a CMS would hold it.
using System;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using EPiServer;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using EPiServer.Framework.Initialization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;

namespace TalbeRio.Stubs.Site
{
    [ContentType(DisplayName = "Standard page", GroupName = "Site")]
    public class StandardPage : PageData
    {
        [CultureSpecific]
        public virtual string Heading { get; set; }

        [CultureSpecific]
        public virtual XhtmlString MainBody { get; set; }

        public virtual ContentArea MainContentArea { get; set; }

        public virtual ContentReference RelatedPage { get; set; }
    }

    [ContentType(DisplayName = "Teaser block", GroupName = "Site")]
    public class TeaserBlock : BlockData
    {
        [CultureSpecific]
        public virtual string Heading { get; set; }

        [CultureSpecific]
        public virtual XhtmlString Text { get; set; }

        public virtual ContentArea Items { get; set; }

        public virtual ContentReference Link { get; set; }
    }

    [ContentType(DisplayName = "Fashion node", GroupName = "Catalog")]
    public class FashionNode : NodeContent
    {
        [CultureSpecific]
        public virtual string DisplayName { get; set; }
    }

    [ContentType(DisplayName = "Fashion product", GroupName = "Catalog")]
    public class FashionProduct : ProductContent
    {
        [CultureSpecific]
        public virtual string DisplayName { get; set; }

        [CultureSpecific]
        public virtual XhtmlString Description { get; set; }
    }

    [ContentType(DisplayName = "Fashion variant", GroupName = "Catalog")]
    public class FashionVariant : VariationContent
    {
        [CultureSpecific]
        public virtual string DisplayName { get; set; }
    }

    public static class SiteStartup
    {
        private static readonly object Lock = new object();
        private static bool _started;

        /// <summary>The editor every request runs as, logged in to the CMS.</summary>
        public static IPrincipal Editor { get; } = new GenericPrincipal(new GenericIdentity("admin", "Forms"), new[] { "WebAdmins", "WebEditors", "Administrators" });

        /// <summary>Runs the initialization engine over the assemblies in <paramref name="binFolder"/> and seeds the site,
        /// once per application domain.</summary>
        public static void Start(string binFolder, string siteUrl)
        {
            lock (Lock)
            {
                if (_started)
                {
                    return;
                }
                IPrincipal caller = Thread.CurrentPrincipal;
                Thread.CurrentPrincipal = Editor;
                try
                {
                    SiteDefinition.Current = new SiteDefinition { Name = "TalbeRio Demo", SiteUrl = new Uri(siteUrl) };
                    SiteDefinition.Current.Hosts.Add(new HostDefinition { Name = new Uri(siteUrl).Authority, Type = HostDefinitionType.Primary });
                    foreach (string language in new[] { "en", "sv", "de" })
                    {
                        ContentLanguageSettingsHandler.Instance.EnabledLanguages.Add(language);
                    }
                    InitializationEngine.Start(binFolder);
                    Seed();
                }
                finally
                {
                    Thread.CurrentPrincipal = caller;
                }
                _started = true;
            }
        }

        /// <summary>A start page with two child pages and a teaser block, in English, one CMS project with two items, and a catalog.</summary>
        public static void Seed()
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var english = CultureInfo.GetCultureInfo("en");

            var teaser = repository.GetDefault<TeaserBlock>(ContentReference.RootPage);
            teaser.Name = "Welcome teaser";
            teaser.Heading = "Translate with TalbeRio";
            teaser.Text = new XhtmlString("<p>Pick content, choose languages, get it back translated.</p>");
            teaser.Language = english;
            repository.Save(teaser, SaveAction.Publish, AccessLevel.NoAccess);

            StandardPage start = Page(repository, ContentReference.RootPage, "Start", "start", "<p>Welcome to the demo site.</p>");
            start.MainContentArea = new ContentArea();
            start.MainContentArea.Items.Add(new ContentAreaItem { ContentLink = teaser.ContentLink.ToReferenceWithoutVersion() });
            ContentReference startLink = repository.Save(start, SaveAction.Publish, AccessLevel.NoAccess).ToReferenceWithoutVersion();
            SiteDefinition.Current.StartPage = startLink;

            StandardPage about = Page(repository, startLink, "About us", "about-us", "<p>We are a small company.</p>");
            repository.Save(about, SaveAction.Publish, AccessLevel.NoAccess);
            StandardPage news = Page(repository, startLink, "News", "news",
                "<p>Read <a href=\"~/link/" + about.ContentGuid.ToString("N") + ".aspx\">about us</a>.</p>"
                + "<div data-classid=\"36f4349b-8093-492b-b616-05d8964e4c89\" data-contentguid=\"" + teaser.ContentGuid + "\" data-contentname=\"" + teaser.Name + "\">{}</div>");
            news.RelatedPage = about.ContentLink.ToReferenceWithoutVersion();
            repository.Save(news, SaveAction.Publish, AccessLevel.NoAccess);

            var teaserClone = (TeaserBlock)teaser.CreateWritableClone();
            teaserClone.Link = news.ContentLink.ToReferenceWithoutVersion();
            repository.Save(teaserClone, SaveAction.Publish, AccessLevel.NoAccess);

            var projects = ServiceLocator.Current.GetInstance<ProjectRepository>();
            var project = new Project { Name = "Spring campaign" };
            projects.Save(project);
            projects.SaveItems(new[] { new ProjectItem(project.ID, about), new ProjectItem(project.ID, teaserClone) });

            SeedCatalog(repository);
        }

        /// <summary>A catalog with a node, a product and its two variations, in English.</summary>
        private static void SeedCatalog(IContentRepository repository)
        {
            ContentReference catalog = Publish<CatalogContent>(repository, ContentReference.RootPage, "Fashion", c => { });
            ContentReference node = Publish<FashionNode>(repository, catalog, "Shirts", n => n.DisplayName = "Shirts");
            ContentReference product = Publish<FashionProduct>(repository, node, "Oxford shirt", p =>
            {
                p.DisplayName = "Oxford shirt";
                p.Description = new XhtmlString("<p>A shirt of woven cotton.</p>");
            });
            var links = ServiceLocator.Current.GetInstance<ILinksRepository>();
            foreach (string colour in new[] { "white", "blue" })
            {
                ContentReference variant = Publish<FashionVariant>(repository, node, "Oxford shirt, " + colour, v => v.DisplayName = "Oxford shirt in " + colour);
                links.UpdateRelation(new ProductVariation { Source = product, Target = variant });
            }
        }

        private static ContentReference Publish<T>(IContentRepository repository, ContentReference parent, string name, Action<T> fill) where T : CatalogContentBase
        {
            T item = repository.GetDefault<T>(parent);
            item.Name = name;
            item.Language = CultureInfo.GetCultureInfo("en");
            fill(item);
            return repository.Save(item, SaveAction.Publish, AccessLevel.NoAccess).ToReferenceWithoutVersion();
        }

        private static StandardPage Page(IContentRepository repository, ContentReference parent, string name, string urlSegment, string body)
        {
            var page = repository.GetDefault<StandardPage>(parent);
            page.Name = name;
            page.Heading = name;
            page.MainBody = new XhtmlString(body);
            page.Property["PageURLSegment"].Value = urlSegment;
            page.Language = CultureInfo.GetCultureInfo("en");
            return page;
        }
    }
}
