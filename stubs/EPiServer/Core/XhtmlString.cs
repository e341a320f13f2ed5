// Stand-in for EPiServer.Core.XhtmlString and its fragments (EPiServer.Core.Html.StringParsing): rich text split into
// static markup, embedded content (<div data-contentguid="...">) and permanent links (~/link/{guid}.aspx).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer.Core.Html.StringParsing;
using EPiServer.Web;

namespace EPiServer.Core
{
    public class XhtmlString
    {
        private static readonly Regex Parts = new Regex(
            "(?<content><div\\b[^>]*\\bdata-contentguid=\"(?<guid>[0-9a-fA-F-]{32,36})\"[^>]*>.*?</div>)|(?<=\\b(?:href|src)=\")(?<url>~/link/[0-9a-fA-F]{32}\\.aspx[^\"]*)",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);

        public XhtmlString() : this(string.Empty) { }

        public XhtmlString(string text)
        {
            text = text ?? string.Empty;
            int at = 0;
            foreach (Match m in Parts.Matches(text))
            {
                if (m.Index > at)
                {
                    Fragments.Add(new StaticFragment(text.Substring(at, m.Index - at)));
                }
                Fragments.Add(m.Groups["content"].Success
                    ? (IStringFragment)new ContentFragment(m.Value, Guid.Parse(m.Groups["guid"].Value))
                    : new UrlFragment(m.Value));
                at = m.Index + m.Length;
            }
            if (at < text.Length)
            {
                Fragments.Add(new StaticFragment(text.Substring(at)));
            }
        }

        public StringFragmentCollection Fragments { get; } = new StringFragmentCollection();

        /// <summary>
        /// Cloning here only parses ToString() again, and this stub keeps no read-only state, so
        /// any XhtmlString can be edited directly, unlike EPiServer's, which is read-only on loaded
        /// content and must be cloned before it is changed.
        /// </summary>
        public XhtmlString CreateWritableClone() => new XhtmlString(ToString());

        public override string ToString() => string.Concat(Fragments.Select(f => f.InternalFormat));
    }
}

namespace EPiServer.Core.Html.StringParsing
{
    public interface IStringFragment
    {
        string InternalFormat { get; }
        string GetViewFormat();
    }

    public class StringFragmentCollection : Collection<IStringFragment> { }

    public class StaticFragment : IStringFragment
    {
        public StaticFragment(string html) => InternalFormat = html;

        public string InternalFormat { get; }

        public string GetViewFormat() => InternalFormat;
    }

    public class ContentFragment : IStringFragment
    {
        public ContentFragment(string html, Guid contentGuid)
        {
            InternalFormat = html;
            ContentGuid = contentGuid;
        }

        public string InternalFormat { get; }

        public Guid ContentGuid { get; }

        public ContentReference ContentLink => PermanentLinkUtility.FindContentReference(ContentGuid);

        public string GetViewFormat() => InternalFormat;
    }

    public class UrlFragment : IStringFragment
    {
        public UrlFragment(string url) => InternalFormat = url;

        public string InternalFormat { get; }

        /// <summary>The permanent link resolved to the content's public URL.</summary>
        public string GetViewFormat()
        {
            ContentReference link = PermanentLinkUtility.FindContentReference(PermanentLinkUtility.GetGuid(InternalFormat));
            return ContentReference.IsNullOrEmpty(link) ? InternalFormat : Web.Routing.UrlResolver.Current.GetUrl(link);
        }
    }
}
