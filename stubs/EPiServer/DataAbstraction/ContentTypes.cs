// Stand-in for EPiServer content types (EPiServer.DataAbstraction, .RuntimeModel, .DataAnnotations): page and block
// types with their property definitions, read from the content classes and their attributes.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.Framework.Initialization;
using EPiServer.SpecializedProperties;

namespace EPiServer.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentTypeAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string GUID { get; set; }
        public string GroupName { get; set; }
        public bool AvailableInEditMode { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AdministrationSettingsAttribute : Attribute
    {
        public string GroupName { get; set; }
        public int Order { get; set; }
        public bool Visible { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AvailableContentTypesAttribute : Attribute
    {
        public Type[] IncludeOn { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CultureSpecificAttribute : Attribute { }
}

namespace EPiServer.DataAbstraction
{
    public class ContentType
    {
        public int ID { get; internal set; }
        public string Name { get; internal set; }
        public string GroupName { get; internal set; }
        public Type ModelType { get; internal set; }
        public PropertyDefinitionCollection PropertyDefinitions { get; } = new PropertyDefinitionCollection();
    }

    public class PageType : ContentType { }

    public class BlockType : ContentType { }

    public class PropertyDefinitionType
    {
        public string Name { get; internal set; }
        public PropertyDataType DataType { get; internal set; }
        public Type DefinitionType { get; internal set; }
    }

    public class PropertyDefinition
    {
        internal string DisplayName;
        internal PropertyInfo Model;

        public int ID { get; internal set; }
        public int ContentTypeID { get; internal set; }
        public string Name { get; internal set; }
        public bool LanguageSpecific { get; internal set; }
        public PropertyDefinitionType Type { get; internal set; }

        public string TranslateDisplayName() => DisplayName ?? Name;
    }

    public class PropertyDefinitionCollection : List<PropertyDefinition> { }

    public interface IContentTypeRepository
    {
        IEnumerable<ContentType> List();
        ContentType Load(Type modelType);
    }

    public interface IPropertyDefinitionRepository
    {
        PropertyDefinition Load(int id);
    }

    /// <summary>Content types of every content class in the scanned assemblies; IDs are given in the order the types are first seen.</summary>
    internal class ContentTypeRepository : IContentTypeRepository, IPropertyDefinitionRepository
    {
        private static readonly List<ContentType> Types = new List<ContentType>();
        private static int _nextPropertyId = 1;
        private static bool _scanned;

        public IEnumerable<ContentType> List()
        {
            lock (Types)
            {
                if (!_scanned)
                {
                    _scanned = true;
                    foreach (Type t in InitializationEngine.Types().Where(t => typeof(BasicContent).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly != typeof(BasicContent).Assembly))
                    {
                        Of(t);
                    }
                }
                return Types.ToList();
            }
        }

        /// <summary>
        /// Any type passed in is registered on first use, even one that is no content class,
        /// whereas EPiServer's repository gives null for a type it has no content type for.
        /// </summary>
        public ContentType Load(Type modelType)
        {
            lock (Types)
            {
                return Of(modelType);
            }
        }

        public PropertyDefinition Load(int id)
        {
            lock (Types)
            {
                return Types.SelectMany(t => t.PropertyDefinitions).FirstOrDefault(p => p.ID == id);
            }
        }

        internal static int IdOf(Type modelType)
        {
            lock (Types)
            {
                return modelType.Assembly == typeof(BasicContent).Assembly ? 0 : Of(modelType).ID;
            }
        }

        internal static PropertyDefinition DefinitionOf(Type modelType, string name)
        {
            lock (Types)
            {
                return Of(modelType).PropertyDefinitions.First(p => p.Name == name);
            }
        }

        private static ContentType Of(Type modelType)
        {
            ContentType type = Types.FirstOrDefault(t => t.ModelType == modelType);
            if (type != null)
            {
                return type;
            }
            type = typeof(PageData).IsAssignableFrom(modelType) ? new PageType() : typeof(BlockData).IsAssignableFrom(modelType) ? (ContentType)new BlockType() : new ContentType();
            type.ID = Types.Count + 1;
            type.Name = modelType.Name;
            type.ModelType = modelType;
            // Only GroupName is read from ContentTypeAttribute; its DisplayName, Description, GUID
            // and AvailableInEditMode are not kept, though EPiServer's ContentType carries them.
            type.GroupName = modelType.GetCustomAttribute<ContentTypeAttribute>()?.GroupName;
            Types.Add(type);
            foreach (PropertyInfo p in PropertyDataCollection.ModelProperties(modelType))
            {
                type.PropertyDefinitions.Add(new PropertyDefinition
                {
                    ID = _nextPropertyId++,
                    ContentTypeID = type.ID,
                    Name = p.Name,
                    LanguageSpecific = p.IsDefined(typeof(CultureSpecificAttribute), true),
                    Type = DefinitionTypeOf(p.PropertyType),
                    DisplayName = p.GetCustomAttribute<DisplayAttribute>()?.Name,
                    Model = p,
                });
            }
            return type;
        }

        private static PropertyDefinitionType DefinitionTypeOf(Type t)
        {
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            PropertyDefinitionType Def(string name, PropertyDataType data, Type definition) =>
                new PropertyDefinitionType { Name = name, DataType = data, DefinitionType = definition };
            if (u == typeof(string)) return Def("LongString", PropertyDataType.LongString, typeof(PropertyLongString));
            if (u == typeof(XhtmlString)) return Def("XhtmlString", PropertyDataType.LongString, typeof(PropertyXhtmlString));
            // ContentArea and ContentReference properties get the generic PropertyValue as
            // DefinitionType here, where EPiServer uses PropertyContentArea and
            // PropertyContentReference.
            if (u == typeof(ContentArea)) return Def("ContentArea", PropertyDataType.LongString, typeof(PropertyValue));
            if (u == typeof(LinkItemCollection)) return Def("LinkCollection", PropertyDataType.LinkCollection, typeof(PropertyLinkCollection));
            if (typeof(ContentReference).IsAssignableFrom(u)) return Def("ContentReference", PropertyDataType.ContentReference, typeof(PropertyValue));
            if (typeof(ContentData).IsAssignableFrom(u)) return Def(u.Name, PropertyDataType.Block, typeof(PropertyValue));
            if (u == typeof(bool)) return Def("Boolean", PropertyDataType.Boolean, typeof(PropertyValue));
            if (u == typeof(DateTime)) return Def("Date", PropertyDataType.Date, typeof(PropertyValue));
            if (u == typeof(int) || u == typeof(long)) return Def("Number", PropertyDataType.Number, typeof(PropertyValue));
            if (u == typeof(double) || u == typeof(float) || u == typeof(decimal)) return Def("FloatNumber", PropertyDataType.FloatNumber, typeof(PropertyValue));
            return Def(u.Name, PropertyDataType.LongString, typeof(PropertyValue));
        }
    }
}

namespace EPiServer.DataAbstraction.RuntimeModel
{
    public class ModelAttributeCollection
    {
        private readonly Attribute[] _attributes;

        internal ModelAttributeCollection(IEnumerable<Attribute> attributes) => _attributes = attributes.ToArray();

        public T GetSingleAttribute<T>() where T : Attribute => _attributes.OfType<T>().FirstOrDefault();

        public bool AttributeExist<T>() where T : Attribute => _attributes.OfType<T>().Any();
    }

    public class PropertyDefinitionModel
    {
        public ModelAttributeCollection Attributes { get; internal set; }
    }

    public class ContentTypeModelRepository
    {
        /// <summary>
        /// contentTypeId is ignored, and the attributes come straight from the reflected property,
        /// inherited ones included, whereas EPiServer uses the content type ID to look up the
        /// model.
        /// </summary>
        public PropertyDefinitionModel GetPropertyModel(int contentTypeId, PropertyDefinition propertyDefinition) =>
            propertyDefinition?.Model == null ? null
                : new PropertyDefinitionModel { Attributes = new ModelAttributeCollection(propertyDefinition.Model.GetCustomAttributes(true).Cast<Attribute>()) };
    }
}

namespace EPiServer.DataAccess
{
    public enum SaveAction
    {
        Default, Save, CheckIn, Publish, CheckOut, ForceCurrentVersion
    }
}
