using System;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// Describes a plugin component, i.e. a component identified by it's assembly info and entry point.
    /// </summary>
    public class PluginInfo
    {
        /// <summary>
        /// Constructs a new plugin description.
        /// </summary>
        public PluginInfo()
        {
            this.IsHost = false;
        }

        /// <summary>
        /// The unique id of the plugin, used to identify licensing entitlements
        /// etc.
        /// </summary>
        public PluginId Id
        {
            get; set;
        }

        /// <summary>
        /// Plugin name as it appears in control panel, install system, etc.
        /// </summary>
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// The plugin's version
        /// </summary>
        public Version Version
        {
            // Throws NullReferenceException if Id has not been set.
            get { return this.Id.Version; }
        }

        /// <summary>
        /// Name of the plugin's main assembly, i.e. the assembly that contains the
        /// entry point specified in <see cref="EntryPoint"/>.
        /// </summary>
        public string Assembly
        {
            get; set;
        }

        /// <summary>
        /// Full name of the <see cref="Type"/> in the main assembly that implements the
        /// <see cref="PluginApi"/> interface to handle the plugin.
        /// </summary>
        public string EntryPoint
        {
            get; set;
        }

        /// <summary>
        /// The directory where all the plugin assemblies live. Directories are assumed to be relative to
        /// the executable's bin directory. 
        /// </summary>
        public string BinDirectory
        {
            get; set;
        }

        /// <summary>
        /// Certain plugins are host non-configurable apps with special UI requirements i.e. the Test Host.
        /// </summary>
        public bool IsHost
        {
            get; set;
        }

        /// <summary>
        /// Returns the plugin name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
