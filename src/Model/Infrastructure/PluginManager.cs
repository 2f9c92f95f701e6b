using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Keysight.XFramework.Common;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// A plugin manager is responsible for discovering and loading plugins.
    /// </summary>
    public class PluginManager : IDisposable
    {
        /// <summary>
        /// Main resolver for assemblies belonging to plugins.
        /// </summary>
        private AssemblyResolver m_assemblyResolver;

        /// <summary>
        /// Main context for accessing and processing services.
        /// </summary>
        private ServiceContext m_serviceContext;

        public PluginManager(ServiceContext serviceContext)
        {
            m_serviceContext = serviceContext;
            m_assemblyResolver = new AssemblyResolver(this, serviceContext);

            // The installed catalog is fixed here, and both entries are host plugins located
            // relative to the entry assembly's folder.
            m_installedPlugins.Add( new PluginInfo { Id = new PluginId( "SpectrumAnalyzer, 1.0" ), Name = "Spectrum Analyzer", BinDirectory = "../Plugins/SpectrumAnalyzerHost/1.0", Assembly = "SpectrumAnalyzerHost.dll", EntryPoint = "Keysight.SignalStudio.SpectrumAnalyzer.SpectrumAnalyzerHost", IsHost = true } );
            m_installedPlugins.Add( new PluginInfo { Id = new PluginId( "TestHost, 1.0" ), Name = "Test Host", BinDirectory = "../Plugins/TestHost/1.0", Assembly = "TestHost.dll", EntryPoint = "Keysight.SignalStudio.Test.Host.TestHost", IsHost = true } );
        }

        public void Dispose()
        {
            m_assemblyResolver.Dispose();
        }

        public void RebuildCatalog()
        {
        }

        public T LoadPlugin<T>(PluginId pluginId)
            where T : PluginApi
        {
            // Loaded plugins are matched by PluginId value, using Name and Version.
            var plugin = m_loadedPlugins.FirstOrDefault( item => item.Key.Id == pluginId ).Value;
            if (plugin != null)
                return (T)plugin;
            // First throws InvalidOperationException if the id is neither loaded nor installed.
            return LoadPlugin<T>(m_installedPlugins.First(info => info.Id == pluginId));
            
        }
        
        /// <summary>
        /// Loads the specified plugin explicitly without inspecting the main executable assembly's folder
        /// for it. Appropriate for known plugins that install their logic outside of the host assembly's folder.
        /// </summary>
        /// <typeparam name="T">Plugin service to extract</typeparam>
        public T LoadPlugin<T>(PluginInfo pluginInfo)
            where T : PluginApi
        {
            PluginApi plugin;
            // The cache is keyed by PluginInfo instance, and PluginInfo does not override Equals.
            // An equal but separate PluginInfo object causes a second load.
            if (m_loadedPlugins.TryGetValue( pluginInfo, out plugin ))
                return (T)plugin;

            // Load the assembly explicitly and register to resolve the entry assembly, i.e. load the plugin
            string baseDirectory = Path.GetDirectoryName( new Uri( Assembly.GetEntryAssembly().CodeBase ).LocalPath );
            var fileName = Path.Combine( baseDirectory, pluginInfo.BinDirectory, pluginInfo.Assembly );
            var assembly = m_assemblyResolver.LoadPlugin( pluginInfo, fileName );
            // EntryPoint must be the full type name inside the main assembly.
            Type pluginType = assembly.GetType( pluginInfo.EntryPoint );
            if( pluginType == null)
                throw new EntryPointNotFoundException();
            // The plugin type must accept a ServiceContext in its constructor. The true flag is
            // passed to Reflect.CreateInstance.
            plugin = Reflect.CreateInstance<PluginApi>( pluginType, new object[] { m_serviceContext }, true);
            plugin.Initialize( pluginInfo );
            // The plugin is registered only after Initialize succeeds, so a throwing plugin is not
            // cached.
            m_loadedPlugins.Add( pluginInfo, plugin );
            FirePluginLoaded();
            return (T)plugin;
        }
        
        /// <summary>
        /// Loaded plugins.
        /// </summary>
        public IEnumerable<PluginInfo> LoadedPluginsInfo
        {
            get { return m_loadedPlugins.Keys; }
        }

        public IEnumerable<PluginApi> LoadedPlugins
        {
            get { return m_loadedPlugins.Values; }
        }

        private Dictionary<PluginInfo, PluginApi> m_loadedPlugins = new Dictionary<PluginInfo, PluginApi>();

        private List<PluginInfo> m_installedPlugins = new List<PluginInfo>();

        /// <summary>
        /// All potential plugins.
        /// </summary>
        public IEnumerable<PluginInfo> InstalledPlugins
        {
            get
            {
                return m_installedPlugins;
            }
        }

        public void ScanForPlugins()
        {
        }

        /// <summary>
        /// Since this plugin manager is a shared service, we can get
        /// called from multiple plugins.
        /// </summary>
        public void PushContext(object callerWithContext)
        {
            m_assemblyResolver.PushContext(callerWithContext.GetType().Assembly);
        }

        /// <summary>
        /// Returns any enabled and installed plugin by id with the specified version,
        /// or null if none.
        /// </summary>
        public PluginInfo GetPlugin(PluginId pluginId, bool throwOnNotFound)
        {
            var plugin = m_loadedPlugins.Keys.FirstOrDefault( item => item.Id == pluginId );
            if( plugin != null )
                return plugin;
            
            plugin = m_installedPlugins.FirstOrDefault( item => pluginId.Equals( item.Id ) );
            if( plugin != null )
                return plugin;

            if( plugin == null && throwOnNotFound )
                throw new InvalidOperationException();
            return null;
        }

        /// <summary>
        /// Shares the specified assembly.
        /// </summary>
        public void AddSharedAssembly( string shortAssemblyName )
        {
            m_assemblyResolver.AddSharedAssembly( shortAssemblyName );
        }

        /// <summary>
        /// Shares a specified assmbly
        /// </summary>
        /// <param name="assembly"></param>
        public void AddSharedAssembly( Assembly assembly )
        {
            m_assemblyResolver.AddSharedAssembly( assembly );
        }

        /// <summary>
        /// Looks up a specific type in a loaded plugin. <see cref="Type.GetType(string, bool )"/> for
        /// more information.
        /// </summary>
        public Type ResolveType(PluginInfo plugin, String typeName, bool throwOnNotFound)
        {
            if (plugin == null)
            {
                if (throwOnNotFound)
                    throw new InvalidOperationException( string.Format( "Could not find plugin '{0}'.", typeName ) );
                else
                    return null;
            }
            var type = m_assemblyResolver.GetType( plugin, typeName );
            if( type == null && throwOnNotFound )
                throw new InvalidOperationException( string.Format( "Cannot find type '{0}' in plugin '{1}'.", typeName, plugin ) );
            return type;
        }

        private void FirePluginLoaded()
        {
            // PluginLoaded fires synchronously on the loading thread after the plugin is
            // registered.
            if (PluginLoaded != null)
                PluginLoaded( this, new EventArgs());
        }

        public event EventHandler PluginLoaded;
    }
}
