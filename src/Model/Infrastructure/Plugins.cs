using System;
using System.Collections.Generic;
using Keysight.XFramework.Common;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// The Plugin application programming interface.
    /// Use this interface from the host application to assume roles of the orchestrator.
    /// Built-In clients can use this interface instead of utilizing MEF directly.
    /// </summary>
    public interface PluginApi
    {
        /// <summary>
        /// Gets a service from the plugin system by its service type.
        /// </summary>
        T GetService<T>() where T: class;

        /// <summary>
        /// Gets the topmost model catalog that helps to find and create models.
        /// </summary>
        /// <returns></returns>
        IEnumerable<TopmostModelInfo> GetTopmostModelCatalog();

        /// <summary>
        /// Provides information about the application (Host or a plugin) that is instantiated in this AppDomain 
        /// </summary>
        PluginInfo Info { get; }

        /// <summary>
        /// Initializes the plugin.
        /// </summary>
        void Initialize(PluginInfo info);
    }

    /// <summary>
    /// Host side: adds Run to start the application.
    /// </summary>
    public interface HostApi : PluginApi
    {
        /// <summary>
        /// Starts the application
        /// </summary>
        void Run();
    }
}
