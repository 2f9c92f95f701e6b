using System;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// Indicates to the framework assembly resolver that this assembly should
    /// be shared between plugins, and not loaded specifically from the directory
    /// of the plugin requesting the assembly.
    /// </summary>
    [AttributeUsage( AttributeTargets.Assembly, Inherited = false, AllowMultiple = false )]
    sealed class SharedAssemblyAttribute : Attribute
    {
        public SharedAssemblyAttribute()
        {
        }
    }
}
