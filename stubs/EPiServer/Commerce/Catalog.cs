// Stand-in for EPiServer Commerce's catalog content (EPiServer.Commerce.Catalog.ContentTypes, .Linking): catalog
// content kept in the CMS content repository under the CatalogContent provider, and product-variation relations in memory.
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core;
using EPiServer.Framework;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Commerce.Catalog.ContentTypes
{
    /// <summary>Catalog content: its links carry the provider name "CatalogContent".</summary>
    public abstract class CatalogContentBase : BasicContent
    {
        public const string ProviderName = "CatalogContent";
    }

    public class CatalogContent : CatalogContentBase { }

    public abstract class NodeContentBase : CatalogContentBase { }

    public class NodeContent : NodeContentBase { }

    public abstract class EntryContentBase : CatalogContentBase { }

    public class ProductContent : EntryContentBase { }

    public class VariationContent : EntryContentBase { }
}

namespace EPiServer.Commerce.Catalog.Linking
{
    public abstract class Relation
    {
        public ContentReference Source { get; set; }
        public ContentReference Target { get; set; }
    }

    public class ProductVariation : Relation { }

    public interface ILinksRepository
    {
        IEnumerable<Relation> GetRelationsBySource(ContentReference contentLink);
        void UpdateRelation(Relation relation);
    }

    internal class LinksRepository : ILinksRepository
    {
        /// <summary>
        /// Relations live only in this list, so they are lost when the process ends; Commerce keeps
        /// them in its catalog database.
        /// </summary>
        private readonly List<Relation> _relations = new List<Relation>();

        public IEnumerable<Relation> GetRelationsBySource(ContentReference contentLink)
        {
            lock (_relations)
            {
                return _relations.Where(r => r.Source.CompareToIgnoreWorkID(contentLink)).ToList();
            }
        }

        public void UpdateRelation(Relation relation)
        {
            lock (_relations)
            {
                _relations.RemoveAll(r => r.GetType() == relation.GetType() && r.Source.CompareToIgnoreWorkID(relation.Source) && r.Target.CompareToIgnoreWorkID(relation.Target));
                _relations.Add(relation);
            }
        }
    }
}

namespace EPiServer.Commerce.Initialization
{
    /// <summary>Commerce's start-up module: registers the catalog services.</summary>
    [InitializableModule]
    public class CommerceInitialization : IConfigurableModule
    {
        /// <summary>
        /// Only two services are registered here; Commerce's own initialization registers many more
        /// catalog services.
        /// </summary>
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<ILinksRepository, LinksRepository>();
            context.Services.AddSingleton<Mediachase.Commerce.Catalog.ReferenceConverter>();
        }
    }
}
