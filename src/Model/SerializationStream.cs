/*
 * Abstract tree of named nodes used to store and restore model state. Each node holds named or
 * positional values, info entries and contexts, and can be exported as an XElement. Values can
 * pass through an optional ValueConverter or through type-specific ValueSerializer instances
 * obtained from the stream. Entity references are recorded so that unresolved Locators can be
 * resolved later through callbacks.
 */
using Keysight.XFramework.Common;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Keysight.XFramework.Model
{
    /// <summary>
    /// Stores and retrieves <see cref="TopmostModel"/> state.
    /// </summary>
    public abstract class SerializationStream
    {
        /// <summary>
        /// Reads positional items one at a time, through the Items property.
        /// </summary>
        public abstract class PositionalItemEnumerator
        {
            public abstract bool Next<T>(out T item, ValueConverter converter = null);
        }

        /// <summary>
        /// Typed wrapper over the abstract Item(Type, ...). The cast throws if the returned object
        /// is not a T, and also throws when a null comes back for a value type T.
        /// </summary>
        public T Item<T>(ValueConverter converter = null)
        {
            return (T)Item(typeof(T), converter);
        }

        public abstract SerializationStream CreateNode(string nodeName);
        public abstract SerializationStream GetNode(string nodeName);
        public abstract IEnumerable<SerializationStream> Nodes { get; }

        public abstract string DefaultItemName { get; set; }
        public abstract string Name { get; }

        public abstract void Add(string name, object value, ValueConverter converter = null);

        public abstract void Add(object value, ValueConverter converter = null);

        public abstract void Add(XElement element);

        public abstract void Set(object value, ValueConverter converter = null);

        public abstract T Get<T>(string name, ValueConverter converter = null);

        public abstract void AddInfo(string key, object value);

        public abstract T GetInfo<T>(string key, T defaultValue);

        public abstract PositionalItemEnumerator Items { get; }

        public abstract object Item(Type expectedType, ValueConverter converter = null);

        public abstract T GetContext<T>(string contextName);

        public abstract void SetContext<T>(string contextName, T value, bool promote);

        public abstract XElement AsXml();

        public abstract ValueSerializer GetSerializer(Type typeToSerialize);

        public abstract ValueConverter GetConverter(Type typeToConvert);

        public abstract void AddEntityReference(object entity);

        public abstract void AssociateNodeWithEntity( object entity, bool isSerializing );
        
        public abstract bool ResolveEntityReference(Locator context, Action<object> resolution);

        public abstract IEnumerable<Locator> UnresolvedReferences { get;  }
    }
}
