// Stand-in for EPiServer.Web, EPiServer.Web.Routing and EPiServer.Globalization: the site definition, URLs of content
// built from the content tree, permanent links, and the current content language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using EPiServer.Core;
using EPiServer.ServiceLocation;

namespace EPiServer.Web
{
    public enum ContextMode { Default, Edit, Preview }

    public enum HostDefinitionType { Undefined, Primary, RedirectTemporary }

    public class HostDefinition
    {
        public string Name { get; set; }
        public HostDefinitionType Type { get; set; }
    }

    public static class HostDefinitionExtensions
    {
        public static bool IsWildcardHost(this HostDefinition host) => host.Name == "*";
    }

    public class SiteDefinition
    {
        public static SiteDefinition Current { get; set; } = new SiteDefinition();

        public string Name { get; set; }
        public Uri SiteUrl { get; set; }
        public ContentReference StartPage { get; set; }
        public IList<HostDefinition> Hosts { get; set; } = new List<HostDefinition>();

        /// <summary>
        /// The language argument is ignored and hosts are filtered only on the wildcard name,
        /// whereas the CMS also matches each host's language.
        /// </summary>
        public IEnumerable<HostDefinition> GetHosts(CultureInfo language, bool includeWildcards) =>
            Hosts.Where(h => includeWildcards || !h.IsWildcardHost());
    }

    public interface ISiteDefinitionRepository
    {
        IEnumerable<SiteDefinition> List();
    }

    public interface ISiteDefinitionResolver
    {
        SiteDefinition GetByContent(ContentReference contentLink, bool fallbackToWildcard, bool fallbackToEmpty);
    }

    /// <summary>The one site of the host answers every site question.</summary>
    internal class SiteDefinitions : ISiteDefinitionRepository, ISiteDefinitionResolver
    {
        public IEnumerable<SiteDefinition> List() => new[] { SiteDefinition.Current };

        public SiteDefinition GetByContent(ContentReference contentLink, bool fallbackToWildcard, bool fallbackToEmpty) => SiteDefinition.Current;
    }

    public static class PermanentLinkUtility
    {
        /// <summary>The content GUID of a permanent link (~/link/{guid}.aspx), or Guid.Empty.</summary>
        public static Guid GetGuid(string url)
        {
            int at = url?.IndexOf("/link/", StringComparison.OrdinalIgnoreCase) ?? -1;
            return at >= 0 && url.Length >= at + 38 && Guid.TryParseExact(url.Substring(at + 6, 32), "N", out Guid g) ? g : Guid.Empty;
        }

        public static ContentReference FindContentReference(Guid contentGuid)
        {
            try
            {
                return ServiceLocator.Current.GetInstance<IContentLoader>().Get<IContent>(contentGuid).ContentLink.ToReferenceWithoutVersion();
            }
            catch (ContentNotFoundException)
            {
                return ContentReference.EmptyReference;
            }
        }
    }

    public static class UIHint
    {
        public const string Textarea = "textarea";
    }
}

namespace EPiServer.Web.Routing
{
    public class VirtualPathArguments
    {
        public ContextMode ContextMode { get; set; }
        public bool ForceCanonical { get; set; }
    }

    public class UrlResolverArguments
    {
        public ContextMode ContextMode { get; set; }
        public bool ForceCanonical { get; set; }
    }

    public interface IUrlResolver
    {
        string GetUrl(ContentReference contentLink, string language, UrlResolverArguments arguments);
    }

    /// <summary>URLs of the form /{language}/{segment}/{segment}/ from the pages' URL segments below the start page;
    /// edit and preview URLs add the version as id.</summary>
    public class UrlResolver : IUrlResolver
    {
        public static UrlResolver Current => ServiceLocator.Current.GetInstance<UrlResolver>();

        public string GetUrl(ContentReference contentLink) => GetUrl(contentLink, null, new VirtualPathArguments());

        public string GetUrl(ContentReference contentLink, string language, VirtualPathArguments arguments) => Build(contentLink, language, arguments?.ContextMode ?? ContextMode.Default);

        public string GetUrl(ContentReference contentLink, string language, UrlResolverArguments arguments) => Build(contentLink, language, arguments?.ContextMode ?? ContextMode.Default);

        private static string Build(ContentReference contentLink, string language, ContextMode mode)
        {
            var loader = ServiceLocator.Current.GetInstance<IContentLoader>();
            language = language ?? Globalization.ContentLanguage.PreferredCulture.Name;
            var selector = new LanguageSelector(language);
            var path = new List<string>();
            int start = SiteDefinition.Current.StartPage?.ID ?? 0;
            // Content outside the start page's tree climbs to the root and still gets a URL here,
            // where the CMS resolver gives no URL for content it cannot route.
            for (IContent c = loader.Get<IContent>(contentLink, selector); c.ContentLink.ID != start && c.ParentLink != null && c.ParentLink.ID != 0;
                 c = loader.Get<IContent>(c.ParentLink, selector))
            {
                path.Insert(0, c.Property["PageURLSegment"]?.Value as string ?? c.ContentLink.ID.ToString(CultureInfo.InvariantCulture));
            }
            string url = "/" + language + "/" + string.Concat(path.Select(s => s + "/"));
            return mode == ContextMode.Default ? url : url + "?id=" + contentLink + "&epieditmode=" + (mode == ContextMode.Edit).ToString().ToLowerInvariant();
        }
    }
}

namespace EPiServer.Globalization
{
    public static class ContentLanguage
    {
        internal const string MasterLanguage = "en";
        private static readonly AsyncLocal<CultureInfo> Routed = new AsyncLocal<CultureInfo>();

        /// <summary>The language content is read in: the one routed to, else the master language.</summary>
        public static CultureInfo PreferredCulture
        {
            get => Routed.Value ?? CultureInfo.GetCultureInfo(MasterLanguage);
            internal set => Routed.Value = value;
        }
    }

    public interface IUpdateCurrentLanguage
    {
        void SetRoutedContent(IContent content, string language);
    }

    internal class UpdateCurrentLanguage : IUpdateCurrentLanguage
    {
        /// <summary>
        /// The content argument is ignored and only the language is kept; a null or empty language
        /// resets PreferredCulture to the master language.
        /// </summary>
        public void SetRoutedContent(IContent content, string language) =>
            ContentLanguage.PreferredCulture = string.IsNullOrEmpty(language) ? null : CultureInfo.GetCultureInfo(language);
    }
}
