// Stand-in for the Mediachase Commerce catalog API (Mediachase.Commerce.Catalog, .Dto, .Managers, Mediachase.MetaDataPlus):
// the reference converter reads the catalog content of the content repository; the catalog system's own tables
// (DTOs, meta classes and meta objects) hold no rows, since the stand-in's catalog lives in the content repository only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog.Dto;
using Mediachase.Commerce.Catalog.Managers;
using Mediachase.MetaDataPlus;

namespace Mediachase.Commerce.Catalog
{
    public enum CatalogContentType
    {
        CatalogEntry, CatalogNode, Catalog, Root
    }

    public static class CatalogContext
    {
        public static ICatalogSystem Current { get; } = new CatalogSystem();

        public static MetaDataContext MetaDataContext { get; } = new MetaDataContext();
    }

    public interface ICatalogSystem
    {
        CatalogNodeDto GetCatalogNodeDto(int catalogNodeId);
        CatalogNodeDto GetCatalogNodeDto(int catalogNodeId, CatalogNodeResponseGroup responseGroup);
        CatalogEntryDto GetCatalogEntryDto(int catalogEntryId, CatalogEntryResponseGroup responseGroup);
    }

    /// <summary>
    /// Every ID yields a new, empty DTO here, whatever the response group; Commerce's catalog
    /// system fills the DTO with the node or entry rows from its database.
    /// </summary>
    internal class CatalogSystem : ICatalogSystem
    {
        public CatalogNodeDto GetCatalogNodeDto(int catalogNodeId) => new CatalogNodeDto();

        public CatalogNodeDto GetCatalogNodeDto(int catalogNodeId, CatalogNodeResponseGroup responseGroup) => new CatalogNodeDto();

        public CatalogEntryDto GetCatalogEntryDto(int catalogEntryId, CatalogEntryResponseGroup responseGroup) => new CatalogEntryDto();
    }

    /// <summary>The kind of catalog content behind a link; content outside the catalog counts as the root.</summary>
    public class ReferenceConverter
    {
        private readonly IContentLoader _loader;

        public ReferenceConverter(IContentLoader loader) => _loader = loader;

        public CatalogContentType GetContentType(ContentReference contentLink)
        {
            switch (_loader.Get<IContent>(contentLink))
            {
                case EntryContentBase _: return CatalogContentType.CatalogEntry;
                case NodeContentBase _: return CatalogContentType.CatalogNode;
                case CatalogContent _: return CatalogContentType.Catalog;
                default: return CatalogContentType.Root;
            }
        }

        /// <summary>Catalog objects by code live in the catalog system's tables, which hold none.</summary>
        public ContentReference GetContentLink(string code) => ContentReference.EmptyReference;
    }
}

namespace Mediachase.Commerce.Catalog.Managers
{
    public class CatalogNodeResponseGroup
    {
        public enum ResponseGroup { CatalogNodeFull }

        public CatalogNodeResponseGroup(ResponseGroup responseGroup) { }
    }

    public class CatalogEntryResponseGroup
    {
        public enum ResponseGroup { CatalogEntryFull }

        public CatalogEntryResponseGroup(ResponseGroup responseGroup) { }
    }
}

namespace Mediachase.Commerce.Catalog.Dto
{
    public class DtoTable<TRow> : List<TRow>
    {
        public List<TRow> Rows => this;

        /// <summary>The rows of the language a filter LanguageCode='xx' names.</summary>
        public TRow[] Select(string filter)
        {
            // Only a LanguageCode='xx' clause is read, and only SeoRow rows can match; ADO.NET's
            // DataTable.Select evaluates the whole filter expression.
            string language = Regex.Match(filter ?? "", "LanguageCode\\s*=\\s*'([^']*)'").Groups[1].Value;
            return this.Where(r => (r as SeoRow)?.LanguageCode == language).ToArray();
        }
    }

    public class SeoRow
    {
        public string LanguageCode { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Keywords { get; set; }
    }

    public class CatalogNodeDto : IDisposable
    {
        public DtoTable<CatalogNodeRow> CatalogNode { get; } = new DtoTable<CatalogNodeRow>();
        public DtoTable<CatalogItemSeoRow> CatalogItemSeo { get; } = new DtoTable<CatalogItemSeoRow>();

        public void Dispose() { }

        public class CatalogNodeRow
        {
            public int CatalogNodeId { get; set; }
            public int MetaClassId { get; set; }
            public string Name { get; set; }
            public string Code { get; set; }
        }

        public class CatalogItemSeoRow : SeoRow { }
    }

    public class CatalogEntryDto : IDisposable
    {
        public DtoTable<CatalogEntryRow> CatalogEntry { get; } = new DtoTable<CatalogEntryRow>();
        public DtoTable<CatalogItemSeoRow> CatalogItemSeo { get; } = new DtoTable<CatalogItemSeoRow>();

        public void Dispose() { }

        public class CatalogEntryRow
        {
            public int CatalogEntryId { get; set; }
            public int MetaClassId { get; set; }
            public string Name { get; set; }
            public string Code { get; set; }
        }

        public class CatalogItemSeoRow : SeoRow { }
    }
}

namespace Mediachase.MetaDataPlus
{
    using Mediachase.MetaDataPlus.Configurator;

    /// <summary>The language catalog meta data is read in.</summary>
    public class MetaDataContext
    {
        public bool UseCurrentThreadCulture { get; set; } = true;
        public string Language { get; set; }
    }

    public class MetaObject
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public MetaObject(MetaClass metaClass, int objectId) { }

        /// <summary>
        /// Nothing fills _values in this stub, so every name reads as null; a loaded Mediachase
        /// meta object returns its stored field values.
        /// </summary>
        public object this[string name] => _values.TryGetValue(name, out object v) ? v : null;

        /// <summary>Meta objects live in the catalog system's tables, which hold none.</summary>
        public static MetaObject Load(MetaDataContext context, int objectId, int metaClassId) => null;
    }

    public static class MetaHelper
    {
        public static object GetMetaFieldValue(MetaField metaField, object value) => value;
    }
}

namespace Mediachase.MetaDataPlus.Configurator
{
    public enum MetaDataType
    {
        Char, ShortString, VarChar, NVarChar, NChar, LongHtmlString, LongString, NText, Text
    }

    public class MetaField
    {
        public string Name { get; set; }
        public MetaDataType DataType { get; set; }
        public bool MultiLanguageValue { get; set; }
    }

    public class MetaClass
    {
        public List<MetaField> MetaFields { get; } = new List<MetaField>();

        /// <summary>Meta classes live in the catalog system's tables, which hold none.</summary>
        public static MetaClass Load(MetaDataContext context, int metaClassId) => null;
    }
}
