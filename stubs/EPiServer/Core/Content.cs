// Stand-in for the EPiServer.Core content model (ContentData, PageData, BlockData, IContent ...): typed content classes
// whose public virtual properties are the CMS properties, seen through Property in both directions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using EPiServer;
using EPiServer.Security;

namespace EPiServer.Core
{
    public interface IContentData
    {
        PropertyDataCollection Property { get; }
    }

    public interface IContent : IContentData
    {
        string Name { get; set; }
        ContentReference ContentLink { get; set; }
        ContentReference ParentLink { get; set; }
        Guid ContentGuid { get; set; }
        int ContentTypeID { get; set; }
        bool IsDeleted { get; set; }
    }

    public interface ILocalizable
    {
        CultureInfo Language { get; set; }
    }

    public interface IVersionable
    {
        DateTime? StopPublish { get; set; }
    }

    public interface IChangeTrackable
    {
        string CreatedBy { get; set; }
    }

    public abstract class ContentData : IContentData
    {
        private PropertyDataCollection _property;
        internal Dictionary<string, object> StoredValues = new Dictionary<string, object>();

        public PropertyDataCollection Property => _property ?? (_property = new PropertyDataCollection(this));

        public object this[string index]
        {
            get => Property[index]?.Value;
            set => (Property[index] ?? throw new ArgumentException("No property " + index)).Value = value;
        }

        public bool IsReadOnly { get; protected set; }

        /// <summary>
        /// Always false here and never reset, so edits are not tracked; in EPiServer, IsModified
        /// reports whether any property value has changed since loading or since the last reset.
        /// </summary>
        protected virtual bool IsModified => false;

        protected virtual void ResetModified() { }

        public virtual void MakeReadOnly() => IsReadOnly = true;

        public virtual void SetDefaultValues(DataAbstraction.ContentType contentType) { }

        public virtual ContentData CreateWritableClone() => (ContentData)CreateWriteableCloneImplementation();

        /// <summary>A copy whose property values (blocks, content areas, rich text, link lists) are copies too.</summary>
        protected virtual object CreateWriteableCloneImplementation()
        {
            var clone = (ContentData)MemberwiseClone();
            clone._property = null;
            clone.IsReadOnly = false;
            clone.StoredValues = new Dictionary<string, object>();
            foreach (var pair in StoredValues)
            {
                clone.StoredValues[pair.Key] = PropertyData.CopyValue(pair.Value);
            }
            foreach (PropertyInfo p in PropertyDataCollection.ModelProperties(this.GetOriginalType()))
            {
                object v = p.GetValue(this);
                object copy = PropertyData.CopyValue(v);
                if (!ReferenceEquals(v, copy))
                {
                    p.SetValue(clone, copy);
                }
            }
            if (this is IContent c && c.ContentLink != null)
            {
                ((IContent)clone).ContentLink = new ContentReference(c.ContentLink.ID, c.ContentLink.WorkID, c.ContentLink.ProviderName);
            }
            return clone;
        }
    }

    /// <summary>Content with the IContent, language, version and change-tracking members; the base of pages, blocks and folders.</summary>
    public class BasicContent : ContentData, IContent, ILocalizable, IVersionable, IChangeTrackable
    {
        private int _contentTypeID;

        public string Name { get; set; }
        public ContentReference ContentLink { get; set; } = ContentReference.EmptyReference;
        public ContentReference ParentLink { get; set; }
        public Guid ContentGuid { get; set; }
        public bool IsDeleted { get; set; }
        public CultureInfo Language { get; set; }
        public DateTime? StopPublish { get; set; }
        public string CreatedBy { get; set; }

        public int ContentTypeID
        {
            get => _contentTypeID != 0 ? _contentTypeID : DataAbstraction.ContentTypeRepository.IdOf(this.GetOriginalType());
            set => _contentTypeID = value;
        }
    }

    public class PageData : BasicContent { }

    public abstract class BlockData : BasicContent { }

    public abstract class MediaData : BasicContent { }

    public interface ILanguageSelector
    {
        string LanguageBranch { get; }
    }

    public class LanguageSelector : ILanguageSelector
    {
        public LanguageSelector(string languageBranch) => LanguageBranch = languageBranch;

        /// <summary>Empty branch: the content's master language.</summary>
        public string LanguageBranch { get; }

        public CultureInfo Language => string.IsNullOrEmpty(LanguageBranch) ? null : CultureInfo.GetCultureInfo(LanguageBranch);

        public static ILanguageSelector MasterLanguage() => new LanguageSelector(null);
    }

    public enum VersionStatus
    {
        CheckedOut, CheckedIn, Published, PreviouslyPublished
    }

    public class ContentVersion
    {
        public ContentReference ContentLink { get; internal set; }
        public string LanguageBranch { get; internal set; }
        public VersionStatus Status { get; internal set; }
        public DateTime Saved { get; internal set; }
        internal bool IsCommonDraft { get; set; }
    }

    public class ReferenceInformation
    {
        public ContentReference OwnerID { get; internal set; }
        public string OwnerName { get; internal set; }
    }

    public interface IContentVersionRepository
    {
        IEnumerable<ContentVersion> List(ContentReference contentLink);
        IEnumerable<ContentVersion> List(ContentReference contentLink, string languageBranch);
        ContentVersion Load(ContentReference contentLink);
        ContentVersion LoadPublished(ContentReference contentLink, string language);
        void SetCommonDraft(ContentReference contentLink);
    }
}
