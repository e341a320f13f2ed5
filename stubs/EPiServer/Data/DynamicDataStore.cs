// Stand-in for the EPiServer Dynamic Data Store (EPiServer.Data, EPiServer.Data.Dynamic): named stores of objects kept in
// memory; each load hands out copies, so only a Save changes what is stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EPiServer.Data
{
    public class Identity
    {
        public Identity(Guid externalId) => ExternalId = externalId;

        public Guid ExternalId { get; }

        public static Identity NewIdentity() => new Identity(Guid.NewGuid());

        public static implicit operator Identity(Guid externalId) => new Identity(externalId);

        public override bool Equals(object obj) => obj is Identity other && other.ExternalId == ExternalId;

        public override int GetHashCode() => ExternalId.GetHashCode();

        public override string ToString() => ExternalId.ToString();

        public static bool operator ==(Identity x, Identity y) => x is null ? y is null : x.Equals(y);

        public static bool operator !=(Identity x, Identity y) => !(x == y);
    }
}

namespace EPiServer.Data.Dynamic
{
    using EPiServer.Data;

    [AttributeUsage(AttributeTargets.Class)]
    public class EPiServerDataStoreAttribute : Attribute
    {
        public bool AutomaticallyCreateStore { get; set; }
        public bool AutomaticallyRemapStore { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EPiServerDataColumnAttribute : Attribute
    {
        public string ColumnName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EPiServerDataIndexAttribute : Attribute { }

    public class StoreDefinitionParameters
    {
        public List<string> IndexNames { get; } = new List<string>();
    }

    /// <summary>An in-memory store keeps any shape, so remapping has nothing to do.</summary>
    public class StoreDefinition
    {
        public void Remap(Type type) { }

        public void Remap(Type type, StoreDefinitionParameters parameters) { }

        /// <summary>
        /// Always true for any type and either value of throwOnError, whereas EPiServer's store
        /// definition checks the type's properties against the store's mappings and can throw on a
        /// mismatch.
        /// </summary>
        public bool ValidateAgainstMappings(Type type, bool throwOnError) => true;

        public void CommitChanges() { }
    }

    public abstract class DynamicDataStoreFactory
    {
        public static DynamicDataStoreFactory Instance { get; } = new InMemoryDataStoreFactory();

        public abstract DynamicDataStore GetStore(string storeName);
        public abstract DynamicDataStore GetStore(Type type);
        public abstract DynamicDataStore CreateStore(string storeName, Type type);
        public abstract void DeleteStore(string storeName, bool deleteDataInStore);
    }

    internal class InMemoryDataStoreFactory : DynamicDataStoreFactory
    {
        private readonly Dictionary<string, DynamicDataStore> _stores = new Dictionary<string, DynamicDataStore>();

        public override DynamicDataStore GetStore(string storeName)
        {
            lock (_stores) return _stores.TryGetValue(storeName, out DynamicDataStore s) ? s : null;
        }

        /// <summary>The store created for the type, else (for types marked to be created automatically) a new one named after it.</summary>
        public override DynamicDataStore GetStore(Type type)
        {
            lock (_stores)
            {
                DynamicDataStore store = _stores.Values.FirstOrDefault(s => s.StoreType == type);
                bool automatic = type.GetCustomAttribute<EPiServerDataStoreAttribute>()?.AutomaticallyCreateStore == true;
                return store ?? (automatic ? CreateStore(type.FullName, type) : null);
            }
        }

        public override DynamicDataStore CreateStore(string storeName, Type type)
        {
            lock (_stores)
            {
                if (!_stores.TryGetValue(storeName, out DynamicDataStore store))
                {
                    _stores[storeName] = store = new DynamicDataStore(type);
                }
                return store;
            }
        }

        public override void DeleteStore(string storeName, bool deleteDataInStore)
        {
            lock (_stores) _stores.Remove(storeName);
        }
    }

    public class DynamicDataStore : IDisposable
    {
        private static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private readonly Dictionary<Identity, object> _items = new Dictionary<Identity, object>();
        private readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, Identity> _handedOut = new System.Runtime.CompilerServices.ConditionalWeakTable<object, Identity>();

        internal DynamicDataStore(Type type) => StoreType = type;

        internal Type StoreType { get; }

        public StoreDefinition StoreDefinition { get; } = new StoreDefinition();

        /// <summary>Inserts, or updates the item with the same identity: the object's Identity property (mapped to the
        /// column "Id" or named Id) or its Guid Id, else the identity of the stored item it was loaded from;
        /// a missing identity is made and set on the object.</summary>
        public Identity Save(object value)
        {
            lock (_items)
            {
                Identity id = IdentityOf(value, true);
                _items[id] = Copy(value);
                _handedOut.Remove(value);
                _handedOut.Add(value, id);
                return id;
            }
        }

        /// <summary>
        /// Queries run in memory over copies of every item, taken under the lock, whereas EPiServer
        /// translates the store's queries to SQL; the OrderBy on a constant only supplies the
        /// ordered type.
        /// </summary>
        public IOrderedQueryable<T> Items<T>()
        {
            lock (_items) return _items.Select(pair => (T)HandOut(pair.Key, pair.Value, typeof(T))).ToList().AsQueryable().OrderBy(v => 0);
        }

        public IOrderedQueryable<object> Items() => Items<object>();

        public IEnumerable<T> LoadAll<T>() => Items<T>().ToList();

        public T Load<T>(Identity id)
        {
            lock (_items) return _items.TryGetValue(id, out object v) ? (T)HandOut(id, v, typeof(T)) : default(T);
        }

        public IEnumerable<T> Find<T>(string propertyName, object value) =>
            Items<T>().AsEnumerable().Where(item => Equals(item.GetType().GetProperty(propertyName)?.GetValue(item), value)).ToList();

        public void Delete(object value)
        {
            lock (_items) _items.Remove(value as Identity ?? IdentityOf(value, false));
        }

        public void Delete(Identity id)
        {
            lock (_items) _items.Remove(id);
        }

        public void DeleteAll()
        {
            lock (_items) _items.Clear();
        }

        public void Refresh() { }

        public void Dispose() { }

        private static PropertyInfo IdentityProperty(Type type) =>
            type.GetProperties().FirstOrDefault(p => p.PropertyType == typeof(Identity)
                && (p.Name == "Id" || p.GetCustomAttribute<EPiServerDataColumnAttribute>()?.ColumnName == "Id"))
            ?? type.GetProperties().FirstOrDefault(p => p.Name == "Id" && (p.PropertyType == typeof(Guid) || p.PropertyType == typeof(Identity)));

        /// <summary>A copy of a stored item; read as another type, the properties of the same name are carried over.</summary>
        private object HandOut(Identity id, object stored, Type type)
        {
            object copy = Copy(stored);
            if (!type.IsInstanceOfType(copy))
            {
                object mapped = Activator.CreateInstance(type);
                foreach (PropertyInfo target in type.GetProperties().Where(p => p.CanWrite))
                {
                    object v = stored.GetType().GetProperty(target.Name)?.GetValue(stored);
                    if (v != null && target.PropertyType.IsInstanceOfType(v))
                    {
                        target.SetValue(mapped, v);
                    }
                }
                copy = mapped;
            }
            if (!copy.GetType().IsValueType && !(copy is string))
            {
                _handedOut.Add(copy, id);
            }
            return copy;
        }

        private Identity IdentityOf(object value, bool assign)
        {
            PropertyInfo p = IdentityProperty(value.GetType());
            if (p == null)
            {
                return _handedOut.TryGetValue(value, out Identity known) ? known : Identity.NewIdentity();
            }
            object current = p.GetValue(value);
            if (current is Identity identity && identity.ExternalId != Guid.Empty)
            {
                return identity;
            }
            if (current is Guid g && g != Guid.Empty)
            {
                return g;
            }
            Guid fresh = Guid.NewGuid();
            if (assign)
            {
                p.SetValue(value, p.PropertyType == typeof(Guid) ? (object)fresh : new Identity(fresh));
            }
            return fresh;
        }

        /// <summary>
        /// Copies are shallow: a list or other object held in a property is shared by the stored
        /// item and every copy handed out, so changing it changes the store without a Save, unlike
        /// EPiServer, where stored data changes only by saving.
        /// </summary>
        private static object Copy(object value) => value == null || value is string || value.GetType().IsValueType ? value : Clone.Invoke(value, null);
    }
}
