/*
 * Base for type-specific conversion between objects and SerializationStream nodes. The generic
 * Deserialize casts the untyped result to T.
 */
using System;

namespace Keysight.XFramework.Model
{
    /// <summary>
    /// Serializes and Deserializes values to/from serialization hosts
    /// </summary>
    public abstract class ValueSerializer
    {
        public abstract void Serialize(object value, SerializationStream stream);

        public abstract object Deserialize(Type type, SerializationStream stream);

        public T Deserialize<T>(SerializationStream stream)
        {
            return (T)Deserialize(typeof(T), stream);
        }
   }    
}
