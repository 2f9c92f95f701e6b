using System;
using System.Reflection;

namespace Keysight.XFramework.Common
{
    /// <summary>
    /// Reflection helpers for creating plugin types and reading assembly attributes.
    /// </summary>
    public static class Reflect
    {
        /// <summary>
        /// Creates an instance of the type with the constructor that takes the given arguments;
        /// non-public constructors are considered only when nonPublic is set.
        /// </summary>
        public static T CreateInstance<T>(Type type, object[] args, bool nonPublic)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | (nonPublic ? BindingFlags.NonPublic : BindingFlags.Default);
            return (T)Activator.CreateInstance(type, flags, null, args, null);
        }

        /// <summary>
        /// Returns the assembly's attribute of type T, or defaultValue when it has none.
        /// </summary>
        public static T GetAttributeOrDefault<T>(this Assembly assembly, T defaultValue)
            where T : Attribute
        {
            return assembly.GetCustomAttribute<T>() ?? defaultValue;
        }
    }
}
