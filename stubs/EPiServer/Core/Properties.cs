// Stand-in for the EPiServer.Core property model (PropertyData, PropertyDataCollection and the property classes):
// each PropertyData reads and writes the typed property of its content object, or a value the object keeps by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using EPiServer;
using EPiServer.DataAbstraction;
using EPiServer.SpecializedProperties;

namespace EPiServer.Core
{
    /// <summary>
    /// This enum lacks members of EPiServer's, such as PageReference and Category, so its numeric
    /// values do not match the real ones.
    /// </summary>
    public enum PropertyDataType
    {
        Boolean, Number, FloatNumber, ContentReference, Date, String, LongString, LinkCollection, Block
    }

    public abstract class PropertyData
    {
        private Func<object> _get;
        private Action<object> _set;
        private object _value;

        public string Name { get; internal set; }
        public PropertyDataType Type { get; internal set; }
        public Type PropertyValueType { get; internal set; }
        public bool IsLanguageSpecific { get; internal set; }
        public bool IsMetaData { get; internal set; }
        public bool IsPropertyData => !IsMetaData;
        /// <summary>
        /// Always false in this stub; EPiServer reports true for a dynamic property.
        /// </summary>
        public bool IsDynamicProperty => false;
        public bool IsRequired { get; internal set; }
        public int PropertyDefinitionID { get; internal set; }

        /// <summary>
        /// Bound properties read through to the content object's own property here, which is the
        /// reverse of EPiServer, where the model's virtual property is intercepted to read the
        /// PropertyData.
        /// </summary>
        public virtual object Value
        {
            get => _get != null ? _get() : _value;
            set
            {
                object v = Convert(value, PropertyValueType);
                if (_set != null) { _set(v); } else { _value = v; }
            }
        }

        /// <summary>A detached copy: changing it leaves the content object alone.</summary>
        public virtual PropertyData CreateWritableClone()
        {
            var clone = (PropertyData)MemberwiseClone();
            clone._get = null;
            clone._set = null;
            clone._value = CopyValue(Value);
            return clone;
        }

        internal void Bind(Func<object> get, Action<object> set)
        {
            _get = get;
            _set = set;
        }

        internal void Bind(PropertyData other) => Bind(other._get, other._set);

        internal static object Convert(object value, Type target)
        {
            if (value == null || target == null || target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(XhtmlString))
            {
                return new XhtmlString(value.ToString());
            }
            if (target == typeof(string))
            {
                return value.ToString();
            }
            if (value is string s && typeof(ContentReference).IsAssignableFrom(target))
            {
                return string.IsNullOrEmpty(s) ? null : ContentReference.Parse(s);
            }
            Type t = Nullable.GetUnderlyingType(target) ?? target;
            return value is string text ? TypeDescriptor.GetConverter(t).ConvertFromInvariantString(text) : System.Convert.ChangeType(value, t);
        }

        internal static object CopyValue(object value)
        {
            switch (value)
            {
                case ContentData block: return block.CreateWritableClone();
                case XhtmlString xhtml: return xhtml.CreateWritableClone();
                case ContentArea area: return area.Copy();
                // Only Href, Text and Title are copied because this stub's LinkItem has no other
                // fields; EPiServer's LinkItem also has Target and Attributes.
                case LinkItemCollection links: return new LinkItemCollection(links.Select(l => new LinkItem { Href = l.Href, Text = l.Text, Title = l.Title }));
                default: return value;
            }
        }
    }

    public class PropertyString : PropertyData { }

    public class PropertyLongString : PropertyData { }

    /// <summary>Content area, content reference, number, date, boolean and block properties.</summary>
    public class PropertyValue : PropertyData { }

    public abstract class PropertyList<T> : PropertyData { }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly List<PropertyData> _items = new List<PropertyData>();
        private readonly ContentData _owner;

        internal PropertyDataCollection(ContentData owner)
        {
            _owner = owner;
            if (owner is PageData page)
            {
                // Only five built-in page properties exist here; EPiServer's PageData also carries
                // others, such as PageStartPublish and PageTypeName, so looking those up gives
                // null in this stub.
                Add(Meta<PropertyString>("PageName", PropertyDataType.String, typeof(string), true), () => page.Name, v => page.Name = (string)v);
                Add(Meta<PropertyValue>("PageLink", PropertyDataType.ContentReference, typeof(ContentReference), false), () => page.ContentLink, v => page.ContentLink = (ContentReference)v);
                Add(Meta<PropertyValue>("PageStopPublish", PropertyDataType.Date, typeof(DateTime?), true), () => page.StopPublish, v => page.StopPublish = (DateTime?)v);
                AddStored(owner, Meta<PropertyString>("PageURLSegment", PropertyDataType.String, typeof(string), true));
                AddStored(owner, Meta<PropertyString>("PageExternalURL", PropertyDataType.String, typeof(string), true));
            }
            foreach (PropertyInfo p in ModelProperties(owner.GetOriginalType()))
            {
                PropertyDefinition def = ContentTypeRepository.DefinitionOf(owner.GetOriginalType(), p.Name);
                var data = (PropertyData)Activator.CreateInstance(def.Type.DefinitionType);
                data.Name = p.Name;
                data.Type = def.Type.DataType;
                data.PropertyValueType = p.PropertyType;
                data.IsLanguageSpecific = def.LanguageSpecific;
                data.IsRequired = p.IsDefined(typeof(RequiredAttribute), true);
                data.PropertyDefinitionID = def.ID;
                Add(data, () => p.GetValue(owner), v => p.SetValue(owner, v));
            }
        }

        /// <summary>The CMS properties of a content class: its public virtual read-write properties declared outside the host.</summary>
        internal static IEnumerable<PropertyInfo> ModelProperties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetGetMethod().IsVirtual
                            && p.DeclaringType.Assembly != typeof(ContentData).Assembly);

        private static PropertyData Meta<T>(string name, PropertyDataType type, Type valueType, bool languageSpecific) where T : PropertyData, new() =>
            new T { Name = name, Type = type, PropertyValueType = valueType, IsLanguageSpecific = languageSpecific, IsMetaData = true };

        private void Add(PropertyData data, Func<object> get, Action<object> set)
        {
            data.Bind(get, set);
            _items.Add(data);
        }

        private void AddStored(ContentData owner, PropertyData data) =>
            Add(data, () => owner.StoredValues.TryGetValue(data.Name, out object v) ? v : null, v => owner.StoredValues[data.Name] = v);

        /// <summary>Setting puts the given property in place of the one of that name; it then reads and writes the same
        /// value of the content object, starting with its own value.</summary>
        public PropertyData this[string name]
        {
            get => _items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            set
            {
                PropertyData old = this[name];
                object v = value.Value;
                value.Name = name;
                if (old == null)
                {
                    AddStored(_owner, value);
                }
                else
                {
                    value.Bind(old);
                    _items[_items.IndexOf(old)] = value;
                }
                value.Value = v;
            }
        }

        public IEnumerable<string> Keys => _items.Select(p => p.Name);

        public IEnumerator<PropertyData> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ContentArea
    {
        public IList<ContentAreaItem> Items { get; } = new List<ContentAreaItem>();

        internal ContentArea Copy()
        {
            var copy = new ContentArea();
            foreach (ContentAreaItem item in Items)
            {
                copy.Items.Add(new ContentAreaItem { ContentLink = item.ContentLink });
            }
            return copy;
        }
    }

    public class ContentAreaItem
    {
        public ContentReference ContentLink { get; set; }
    }
}

namespace EPiServer.SpecializedProperties
{
    using EPiServer.Core;

    public class PropertyXhtmlString : PropertyLongString
    {
        public XhtmlString XhtmlString
        {
            get => Value as XhtmlString;
            set => Value = value;
        }
    }

    public class PropertyLinkCollection : PropertyData { }

    public class LinkItem
    {
        public string Href { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public class LinkItemCollection : List<LinkItem>
    {
        public LinkItemCollection() { }

        public LinkItemCollection(IEnumerable<LinkItem> items) : base(items) { }
    }
}
