// Stand-in for EPiServer.Core.ContentReference/PageReference: references in the CMS string form ID[_WorkID][_Provider] (5__CatalogContent).
using System;
using System.Globalization;

namespace EPiServer.Core
{
    public class ContentReference
    {
        public static readonly ContentReference EmptyReference = new ContentReference(0);

        /// <summary>
        /// Fixed at IDs 1 and 2 in this stub; in EPiServer the root and the waste basket come from
        /// the installation's system definition.
        /// </summary>
        public static ContentReference RootPage { get; } = new PageReference(1);

        public static ContentReference WasteBasket { get; } = new PageReference(2);

        public ContentReference(int contentID) : this(contentID, 0, null) { }

        public ContentReference(int contentID, int workID, string providerName)
        {
            ID = contentID;
            WorkID = workID;
            ProviderName = string.IsNullOrEmpty(providerName) ? null : providerName;
        }

        public ContentReference(string complexReference)
        {
            ContentReference r = Parse(complexReference);
            ID = r.ID;
            WorkID = r.WorkID;
            ProviderName = r.ProviderName;
        }

        public int ID { get; set; }

        public int WorkID { get; set; }

        public string ProviderName { get; set; }

        public static bool IsNullOrEmpty(ContentReference contentLink) => contentLink is null || contentLink.ID == 0 && contentLink.ProviderName == null;

        public static ContentReference Parse(string complexReference)
        {
            if (!TryParse(complexReference, out ContentReference r))
            {
                throw new FormatException("Invalid content reference '" + complexReference + "'");
            }
            return r;
        }

        public static bool TryParse(string complexReference, out ContentReference result)
        {
            result = null;
            if (string.IsNullOrWhiteSpace(complexReference))
            {
                return false;
            }
            string[] parts = complexReference.Trim().Split(new[] { '_' }, 3);
            if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
            {
                return false;
            }
            int work = 0;
            string provider = null;
            if (parts.Length > 1 && parts[1].Length > 0 && !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out work))
            {
                if (parts.Length > 2)
                {
                    return false;
                }
                provider = parts[1];
            }
            if (parts.Length > 2)
            {
                provider = parts[2];
            }
            result = new ContentReference(id, work, provider);
            return true;
        }

        public ContentReference ToReferenceWithoutVersion() => new ContentReference(ID, 0, ProviderName);

        public bool CompareToIgnoreWorkID(ContentReference contentReference) =>
            ID == (contentReference?.ID ?? 0) && string.CompareOrdinal(ProviderName, contentReference?.ProviderName) == 0;

        public override string ToString()
        {
            string s = ID.ToString(CultureInfo.InvariantCulture);
            if (WorkID != 0 || ProviderName != null)
            {
                s += "_" + (WorkID != 0 ? WorkID.ToString(CultureInfo.InvariantCulture) : "");
            }
            return ProviderName == null ? s : s + "_" + ProviderName;
        }

        public override bool Equals(object obj) => obj is ContentReference other && other.ID == ID && other.WorkID == WorkID && other.ProviderName == ProviderName;

        public override int GetHashCode() => ID ^ (WorkID << 16) ^ (ProviderName?.GetHashCode() ?? 0);

        public static bool operator ==(ContentReference x, ContentReference y) => x is null ? y is null : x.Equals(y);

        public static bool operator !=(ContentReference x, ContentReference y) => !(x == y);
    }

    public class PageReference : ContentReference
    {
        public PageReference(int pageID) : base(pageID) { }

        public PageReference(ContentReference contentLink) : base(contentLink.ID, contentLink.WorkID, contentLink.ProviderName) { }

        public static new PageReference Parse(string complexReference) => new PageReference(ContentReference.Parse(complexReference));
    }

    public static class ContentReferenceExtensions
    {
        public static PageReference ToPageReference(this ContentReference contentLink) => contentLink == null ? null : new PageReference(contentLink);
    }
}
