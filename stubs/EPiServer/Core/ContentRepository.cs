// Stand-in for the EPiServer content repository (IContentLoader, IContentRepository, IContentVersionRepository,
// IContentEvents, DataFactory): an in-memory content tree with language branches, versions, save actions and events;
// catalog content's links carry the CatalogContent provider.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Globalization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.SpecializedProperties;
using EPiServer.Web;

namespace EPiServer
{
    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink) where T : IContentData;
        T Get<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData;
        T Get<T>(Guid contentGuid) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData;
        IEnumerable<IContent> GetAncestors(ContentReference contentLink);
    }

    public interface IContentRepository : IContentLoader
    {
        T GetDefault<T>(ContentReference parentLink) where T : IContentData;
        T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        ContentReference Save(IContent content, SaveAction action, AccessLevel access);
        void Move(ContentReference contentLink, ContentReference destination, AccessLevel requiredSourceAccess, AccessLevel requiredDestinationAccess);
        IEnumerable<ReferenceInformation> GetReferencesToContent(ContentReference contentLink, bool includeDescendents);
    }

    /// <summary>
    /// Only three events are declared here; EPiServer's IContentEvents also has before-and-after
    /// events for loading, saving, publishing, creating, moving and deleting content.
    /// </summary>
    public interface IContentEvents
    {
        event EventHandler<ContentEventArgs> PublishedContent;
        event EventHandler<DeleteContentEventArgs> DeletedContent;
        event EventHandler<ContentEventArgs> MovedContent;
    }

    public class ContentEventArgs : EventArgs
    {
        public ContentEventArgs(ContentReference contentLink) => ContentLink = contentLink;

        public ContentReference ContentLink { get; }
    }

    public class DeleteContentEventArgs : ContentEventArgs
    {
        public DeleteContentEventArgs(ContentReference contentLink) : base(contentLink) { }
    }

    public static class ContentExtensions
    {
        // The CMS hands out content as run-time subclasses of the content classes (its proxies); the class is their base type.
        public static Type GetOriginalType(this object instance) => instance.GetType().Assembly.IsDynamic ? instance.GetType().BaseType : instance.GetType();

        private static readonly System.Reflection.Emit.ModuleBuilder Proxies = System.Reflection.Emit.AssemblyBuilder
            .DefineDynamicAssembly(new System.Reflection.AssemblyName("Castle.Proxies"), System.Reflection.Emit.AssemblyBuilderAccess.Run).DefineDynamicModule("Castle.Proxies");
        private static readonly Dictionary<Type, Type> ProxyTypes = new Dictionary<Type, Type>();

        internal static object NewContent(Type type)
        {
            lock (ProxyTypes)
            {
                if (!ProxyTypes.TryGetValue(type, out Type proxy))
                {
                    // The generated subclass declares no members and only supplies a
                    // dynamic-assembly type for GetOriginalType to see through. EPiServer's Castle
                    // proxies override the virtual properties so that they read and write the
                    // property collection.
                    ProxyTypes[type] = proxy = Proxies.DefineType("Castle.Proxies." + type.Name + "Proxy", System.Reflection.TypeAttributes.Public, type).CreateType();
                }
                return Activator.CreateInstance(proxy);
            }
        }

        public static ContentReference Save(this IContentRepository repository, IContent content) => repository.Save(content, SaveAction.Save, AccessLevel.Edit);

        public static ContentReference Publish(this IContentRepository repository, IContent content, AccessLevel access) => repository.Save(content, SaveAction.Publish, access);
    }

    public class DataFactory
    {
        public static DataFactory Instance { get; } = new DataFactory();

        public PageData GetPage(PageReference pageLink) => ServiceLocator.Current.GetInstance<IContentLoader>().Get<PageData>(pageLink);
    }

    internal class ContentStore : IContentRepository, IContentVersionRepository, IContentEvents
    {
        private class Version
        {
            public ContentVersion Info;
            public ContentData Data;
        }

        private class Node
        {
            public int ID;
            public Guid Guid;
            public int Parent;
            public string Master;
            public string Provider;
            public readonly List<Version> Versions = new List<Version>();
        }

        private readonly object _lock = new object();
        private readonly Dictionary<int, Node> _nodes = new Dictionary<int, Node>();
        private int _nextId = 1;
        private int _nextWorkId = 1;
        private DateTime _lastSaved = DateTime.MinValue;

        public event EventHandler<ContentEventArgs> PublishedContent;
        public event EventHandler<DeleteContentEventArgs> DeletedContent; // nothing deletes content here: emptying the recycle bin is not stood in for
        public event EventHandler<ContentEventArgs> MovedContent;

        public ContentStore()
        {
            foreach (string name in new[] { "Root", "Recycle Bin" })
            {
                var page = new PageData { Name = name, ParentLink = name == "Root" ? ContentReference.EmptyReference : ContentReference.RootPage, Language = CultureInfo.GetCultureInfo(ContentLanguage.MasterLanguage) };
                Save(page, SaveAction.Publish, AccessLevel.NoAccess);
            }
        }

        public T Get<T>(ContentReference contentLink) where T : IContentData => Get<T>(contentLink, null);

        public T Get<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData
        {
            lock (_lock)
            {
                Node node = NodeOf(contentLink);
                Version v = contentLink.WorkID != 0
                    ? node.Versions.FirstOrDefault(x => x.Info.ContentLink.WorkID == contentLink.WorkID)
                    : Current(node, selector != null ? selector.LanguageBranch : ContentLanguage.PreferredCulture?.Name, true);
                if (v == null)
                {
                    throw new ContentNotFoundException("Content " + contentLink + " not found");
                }
                return Cast<T>(v.Data);
            }
        }

        public T Get<T>(Guid contentGuid) where T : IContentData
        {
            Node node;
            lock (_lock)
            {
                node = _nodes.Values.FirstOrDefault(n => n.Guid == contentGuid) ?? throw new ContentNotFoundException("Content " + contentGuid + " not found");
            }
            return Get<T>(new ContentReference(node.ID));
        }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData => GetChildren<T>(contentLink, null);

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink, ILanguageSelector selector) where T : IContentData
        {
            lock (_lock)
            {
                return _nodes.Values.Where(n => n.Parent == contentLink.ID && n.ID != contentLink.ID)
                    .Select(n => Current(n, selector != null ? selector.LanguageBranch : ContentLanguage.PreferredCulture?.Name, true)?.Data)
                    .Where(d => d is T).Select(d => (T)(object)Copy(d)).ToList();
            }
        }

        public IEnumerable<IContent> GetAncestors(ContentReference contentLink)
        {
            var ancestors = new List<IContent>();
            lock (_lock)
            {
                for (Node n = NodeOf(contentLink); n.Parent != 0 && _nodes.TryGetValue(n.Parent, out n);)
                {
                    ancestors.Add(Cast<IContent>(Current(n, null, true).Data));
                }
            }
            return ancestors;
        }

        public T GetDefault<T>(ContentReference parentLink) where T : IContentData
        {
            var content = (T)ContentExtensions.NewContent(typeof(T));
            ContentType type = ServiceLocator.Current.GetInstance<IContentTypeRepository>().Load(typeof(T));
            if (content is IContent c)
            {
                c.ParentLink = parentLink;
                c.ContentTypeID = type.ID;
                ((ILocalizable)c).Language = ContentLanguage.PreferredCulture;
            }
            CreateBlocks(content as ContentData);
            (content as ContentData)?.SetDefaultValues(type);
            return content;
        }

        public T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData
        {
            var branch = (ContentData)Get<ContentData>(contentLink.ToReferenceWithoutVersion(), LanguageSelector.MasterLanguage()).CreateWritableClone();
            foreach (PropertyData p in branch.Property.Where(p => p.IsLanguageSpecific && !p.IsMetaData))
            {
                p.Value = null;
            }
            CreateBlocks(branch);
            ((IContent)branch).ContentLink = contentLink.ToReferenceWithoutVersion();
            ((ILocalizable)branch).Language = language;
            return Cast<T>(branch);
        }

        /// <summary>
        /// The access level is ignored and no access check is made here, unlike EPiServer, which
        /// throws AccessDeniedException when the current user lacks the required access.
        /// </summary>
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            ContentReference link;
            lock (_lock)
            {
                Node node;
                if (ContentReference.IsNullOrEmpty(content.ContentLink))
                {
                    node = new Node
                    {
                        ID = _nextId++,
                        Guid = content.ContentGuid == Guid.Empty ? Guid.NewGuid() : content.ContentGuid,
                        Parent = content.ParentLink?.ID ?? 0,
                        Master = ((ILocalizable)content).Language?.Name ?? ContentLanguage.PreferredCulture.Name,
                        Provider = content is Commerce.Catalog.ContentTypes.CatalogContentBase ? Commerce.Catalog.ContentTypes.CatalogContentBase.ProviderName : null,
                    };
                    _nodes.Add(node.ID, node);
                }
                else
                {
                    node = NodeOf(content.ContentLink);
                }
                var localizable = (ILocalizable)content;
                string language = localizable.Language?.Name ?? node.Master;
                int workId = content.ContentLink?.WorkID ?? 0;
                Version v = null;
                if (action == SaveAction.ForceCurrentVersion)
                {
                    v = workId != 0 ? node.Versions.FirstOrDefault(x => x.Info.ContentLink.WorkID == workId) : Current(node, language, false);
                }
                else if (workId != 0)
                {
                    v = node.Versions.FirstOrDefault(x => x.Info.ContentLink.WorkID == workId && x.Info.LanguageBranch == language
                        && x.Info.Status != VersionStatus.Published && x.Info.Status != VersionStatus.PreviouslyPublished);
                }
                if (v == null)
                {
                    v = new Version { Info = new ContentVersion { ContentLink = new ContentReference(node.ID, _nextWorkId++, node.Provider), LanguageBranch = language, Status = VersionStatus.CheckedOut } };
                    node.Versions.Add(v);
                }
                if (action == SaveAction.Publish)
                {
                    foreach (Version old in node.Versions.Where(x => x.Info.LanguageBranch == language && x.Info.Status == VersionStatus.Published))
                    {
                        old.Info.Status = VersionStatus.PreviouslyPublished;
                    }
                    v.Info.Status = VersionStatus.Published;
                }
                else if (action == SaveAction.CheckIn)
                {
                    v.Info.Status = VersionStatus.CheckedIn;
                }
                else if (action != SaveAction.ForceCurrentVersion)
                {
                    v.Info.Status = VersionStatus.CheckedOut;
                }
                _lastSaved = DateTime.Now > _lastSaved ? DateTime.Now : _lastSaved.AddTicks(1);
                v.Info.Saved = _lastSaved;
                link = v.Info.ContentLink;

                content.ContentLink = new ContentReference(link.ID, link.WorkID, link.ProviderName);
                content.ContentGuid = node.Guid;
                content.ParentLink = new ContentReference(node.Parent);
                localizable.Language = CultureInfo.GetCultureInfo(language);
                var tracked = (IChangeTrackable)content;
                tracked.CreatedBy = tracked.CreatedBy ?? node.Versions.Select(x => ((IChangeTrackable)x.Data)?.CreatedBy).FirstOrDefault(n => n != null)
                    ?? PrincipalInfo.CurrentPrincipal?.Identity?.Name;
                v.Data = Copy((ContentData)content);
                v.Data.MakeReadOnly();
            }
            if (action == SaveAction.Publish)
            {
                PublishedContent?.Invoke(this, new ContentEventArgs(link.ToReferenceWithoutVersion()));
            }
            return link;
        }

        /// <summary>
        /// Both access levels are ignored here too; EPiServer checks them against the current user
        /// for the source and for the destination.
        /// </summary>
        public void Move(ContentReference contentLink, ContentReference destination, AccessLevel requiredSourceAccess, AccessLevel requiredDestinationAccess)
        {
            lock (_lock)
            {
                Node node = NodeOf(contentLink);
                NodeOf(destination);
                node.Parent = destination.ID;
                bool deleted = destination.ID == ContentReference.WasteBasket.ID;
                foreach (Version v in node.Versions)
                {
                    ((IContent)v.Data).ParentLink = destination.ToReferenceWithoutVersion();
                    ((IContent)v.Data).IsDeleted = deleted;
                }
            }
            MovedContent?.Invoke(this, new ContentEventArgs(contentLink.ToReferenceWithoutVersion()));
        }

        public IEnumerable<ReferenceInformation> GetReferencesToContent(ContentReference contentLink, bool includeDescendents)
        {
            lock (_lock)
            {
                var targets = new HashSet<int> { contentLink.ID };
                for (bool grown = includeDescendents; grown;)
                {
                    grown = false;
                    foreach (Node n in _nodes.Values.Where(n => targets.Contains(n.Parent) && n.ID != n.Parent))
                    {
                        grown |= targets.Add(n.ID);
                    }
                }
                var guids = new HashSet<Guid>(_nodes.Values.Where(n => targets.Contains(n.ID)).Select(n => n.Guid));
                var result = new List<ReferenceInformation>();
                foreach (Node owner in _nodes.Values)
                {
                    foreach (Version v in owner.Versions.GroupBy(x => x.Info.LanguageBranch).Select(g => Current(owner, g.Key, false)).Distinct())
                    {
                        if (References(v.Data, targets, guids) && !result.Any(r => r.OwnerID.ID == owner.ID))
                        {
                            result.Add(new ReferenceInformation { OwnerID = new ContentReference(owner.ID), OwnerName = ((IContent)v.Data).Name });
                        }
                    }
                }
                return result;
            }
        }

        public IEnumerable<ContentVersion> List(ContentReference contentLink) => List(contentLink, null);

        public IEnumerable<ContentVersion> List(ContentReference contentLink, string languageBranch)
        {
            lock (_lock)
            {
                return NodeOf(contentLink).Versions.Where(v => languageBranch == null || v.Info.LanguageBranch == languageBranch)
                    .Select(v => CopyInfo(v.Info)).ToList();
            }
        }

        public ContentVersion Load(ContentReference contentLink)
        {
            lock (_lock)
            {
                Node node = NodeOf(contentLink);
                Version v = contentLink.WorkID != 0
                    ? node.Versions.FirstOrDefault(x => x.Info.ContentLink.WorkID == contentLink.WorkID)
                    : Current(node, ContentLanguage.PreferredCulture?.Name, true);
                return v == null ? null : CopyInfo(v.Info);
            }
        }

        public ContentVersion LoadPublished(ContentReference contentLink, string language)
        {
            lock (_lock)
            {
                Version v = NodeOf(contentLink).Versions.FirstOrDefault(x => x.Info.LanguageBranch == language && x.Info.Status == VersionStatus.Published);
                return v == null ? null : CopyInfo(v.Info);
            }
        }

        public void SetCommonDraft(ContentReference contentLink)
        {
            lock (_lock)
            {
                Node node = NodeOf(contentLink);
                Version draft = node.Versions.First(x => x.Info.ContentLink.WorkID == contentLink.WorkID);
                foreach (Version v in node.Versions.Where(x => x.Info.LanguageBranch == draft.Info.LanguageBranch))
                {
                    v.Info.IsCommonDraft = v == draft;
                }
            }
        }

        private Node NodeOf(ContentReference contentLink) =>
            contentLink != null && _nodes.TryGetValue(contentLink.ID, out Node node) ? node : throw new ContentNotFoundException("Content " + contentLink + " not found");

        /// <summary>The version a reader gets: the published one, else the common draft, else the latest; in the master language when the branch is missing and fallback is allowed.</summary>
        private static Version Current(Node node, string language, bool fallbackToMaster)
        {
            List<Version> branch = node.Versions.Where(v => v.Info.LanguageBranch == (language ?? node.Master)).ToList();
            if (branch.Count == 0)
            {
                return fallbackToMaster && language != node.Master ? Current(node, node.Master, false) : null;
            }
            return branch.FirstOrDefault(v => v.Info.Status == VersionStatus.Published)
                ?? branch.FirstOrDefault(v => v.Info.IsCommonDraft)
                ?? branch.OrderBy(v => v.Info.Saved).Last();
        }

        private static bool References(ContentData data, HashSet<int> ids, HashSet<Guid> guids)
        {
            foreach (PropertyData p in data.Property.Where(p => !p.IsMetaData))
            {
                switch (p.Value)
                {
                    case ContentReference r when ids.Contains(r.ID):
                    case ContentArea area when area.Items.Any(i => i.ContentLink != null && ids.Contains(i.ContentLink.ID)):
                    case LinkItemCollection links when links.Any(l => guids.Contains(PermanentLinkUtility.GetGuid(l.Href))):
                    case XhtmlString x when x.Fragments.Any(f => f is ContentFragment c && guids.Contains(c.ContentGuid)
                                                             || f is UrlFragment u && guids.Contains(PermanentLinkUtility.GetGuid(u.InternalFormat))):
                    case ContentData block when References(block, ids, guids):
                        return true;
                }
            }
            return false;
        }

        /// <summary>Block properties are never null: each gets an instance of its block type.</summary>
        private static void CreateBlocks(ContentData content)
        {
            if (content == null)
            {
                return;
            }
            foreach (PropertyData p in content.Property.Where(p => p.Type == PropertyDataType.Block && p.Value == null && !p.PropertyValueType.IsAbstract))
            {
                var block = (ContentData)ContentExtensions.NewContent(p.PropertyValueType);
                CreateBlocks(block);
                p.Value = block;
            }
        }

        private static ContentData Copy(ContentData data)
        {
            ContentData copy = data.CreateWritableClone();
            copy.MakeReadOnly();
            return copy;
        }

        /// <summary>
        /// Every read goes through a fresh read-only copy, so two reads never share an instance and
        /// no cache is kept; EPiServer serves read-only instances from its content cache.
        /// </summary>
        private static T Cast<T>(ContentData data)
        {
            ContentData copy = Copy(data);
            return copy is T t ? t : throw new TypeMismatchException("Content is " + copy.GetOriginalType().Name + ", not " + typeof(T).Name);
        }

        private static ContentVersion CopyInfo(ContentVersion v) => new ContentVersion
        {
            ContentLink = v.ContentLink, LanguageBranch = v.LanguageBranch, Status = v.Status, Saved = v.Saved, IsCommonDraft = v.IsCommonDraft,
        };
    }
}

namespace EPiServer.Core
{
    public class ContentNotFoundException : Exception
    {
        public ContentNotFoundException(string message) : base(message) { }
    }

    public class TypeMismatchException : Exception
    {
        public TypeMismatchException(string message) : base(message) { }
    }
}
