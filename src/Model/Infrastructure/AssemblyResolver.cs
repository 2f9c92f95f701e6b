using Keysight.XFramework.Common;
using Keysight.XFramework.Common.Infrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// Resolves assemblies from plugins that by default, resides in a subdirectory
    /// of where the host executable exists.
    /// </summary>
    internal class AssemblyResolver
    {
        /// <summary>
        /// <see cref="SharedAssemblyAttribute"/> on plugin assemblies to indicate they should
        /// be shared with other plugins.
        /// </summary>
        private Dictionary<string, Assembly> m_sharedAssemblies = new Dictionary<string, Assembly>();

        /// <summary>
        /// Plugin assemblies that are default to being unshared.
        /// </summary>
        private Dictionary<PluginInfo, List<Assembly>> m_privateAssemblies = new Dictionary<PluginInfo, List<Assembly>>();

        /// <summary>
        /// The current plugin being loaded (if there is one) on this thread. Null otherwise.
        /// </summary>
        private ThreadLocal<PluginInfo> context = new ThreadLocal<PluginInfo>();

        /// <summary>
        /// A named list of shared assemblies not appearing here will be private to the requesting plugin.
        /// </summary>
        private List<string> m_sharedAssemblyShortNames = new List<string>();

        /// <summary>
        /// Used only to search loaded plugins' bin directories for shared assemblies by short name.
        /// </summary>
        private PluginManager m_manager;

        private ServiceContext m_serviceContext;

        private ILogger m_logger;

        /// <summary>
        /// The handler is added to the whole AppDomain and stays in place until Dispose is called.
        /// Otherwise the resolver stays reachable from the domain.
        /// </summary>
        internal AssemblyResolver(PluginManager manager, ServiceContext serviceContext)
        {
            m_manager = manager;
            m_serviceContext = serviceContext;
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }

        /// <summary>
        /// Removes the host from the app domain's AssemblyResolve event.
        /// </summary>
        internal void Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveAssembly;
        }

        /// <summary>
        /// The logger is fetched lazily because the service may not be registered yet when the
        /// resolver is built. Messages are dropped while it is missing.
        /// </summary>
        private void LogMessage(LogLevel level, string message, params object[] parameters)
        {
            m_logger = m_logger ?? m_serviceContext.Get<ILogger>();
            if (m_logger != null)
                m_logger.Log(null, level, null, message, parameters);
        }

        /// <summary>
        /// Preloads a plugin assembly as being shared. This can be useful if, for some
        /// reason, the assembly contains no <see cref="SharedAssemblyAttribute"/>.
        /// </summary>
        /// <param name="assembly">Assembly to mark as shared</param>
        internal void AddSharedAssembly(Assembly assembly)
        {
            // Throws if an assembly with the same full name is already shared.
            m_sharedAssemblies.Add(assembly.FullName, assembly);
        }

        /// <summary>
        /// Adds a list of shared assemblies, named by assembly name + optional culture + optional public key
        /// token.
        /// </summary>
        /// <param name="shortAssemblyName">Name in the format assemblynname, *culture, *publickeytoken </param>
        internal void AddSharedAssembly(string shortAssemblyName)
        {
            // Only the simple name is compared later, so any version or culture of that name is
            // treated as shared.
            m_sharedAssemblyShortNames.Add(shortAssemblyName);
        }

        /// <summary>
        /// Loads the specified assembly from a plugin directory as private to that plugin.
        /// </summary>
        public Assembly LoadPlugin(PluginInfo pluginInfo, string path)
        {
            return LoadPrivateAssembly(pluginInfo, path);
        }

        /// <summary>
        /// Event used to load a plugin assembly.
        /// </summary>
        private Assembly ResolveAssembly(Object sender, ResolveEventArgs args)
        {
            var resolvedShared = FindSharedAssembly(args.Name);
            if (resolvedShared != null)
                return resolvedShared;

            // Still not loaded, so is it private? Asking for a private assembly outside
            // of a plugin load context will fail.
            if (args.RequestingAssembly == null && context.Value == null)
                return null;

            // Resolve according to the context the assembly was requested from, or the
            // current context if it cannot be identified by an exact match.
            PluginInfo probeContext = m_privateAssemblies.FirstOrDefault(keyvaluePair => keyvaluePair.Value.Contains(args.RequestingAssembly)).Key;
            // The owner of the requesting assembly is preferred. The thread's pushed context is
            // used only when no plugin owns the requester.
            probeContext = probeContext ?? context.Value;
            if (probeContext == null)
                return null;

            // Probe the plugin's bin directory
            string probePath = ProbePath(args.Name, probeContext.BinDirectory);
            if (probePath != null)
            {
                Assembly assembly = LoadPrivateAssembly(probeContext, probePath);

                // Mark as shared, if requested
                if (Attribute.GetCustomAttribute(assembly, typeof(SharedAssemblyAttribute)) != null)
                    m_sharedAssemblies.Add(assembly.FullName, assembly);
                return assembly;
            }
            return null;
        }

        /// <summary>
        /// Finds the owning plugin for the specified <see cref="Assembly"/>, or null if the assembly doesn't belong
        /// to one.
        /// </summary>
        private PluginInfo GetPluginForAssembly(Assembly assembly)
        {
            // This is a linear scan over every plugin's list. Null is returned for assemblies that
            // no plugin loaded.
            return m_privateAssemblies.FirstOrDefault(keyvaluePair => keyvaluePair.Value.Contains(assembly)).Key;
        }

        /// <summary>
        /// Searches the list of loaded shared assemblies.
        /// </summary>
        private Assembly FindSharedAssembly(string assemblyName)
        {
            Assembly assembly;
            m_sharedAssemblies.TryGetValue(assemblyName, out assembly);
            // See if its shared, and already loaded.
            if (assembly != null)
            {
                LogMessage(LogLevel.Info, "PluginManager:   assembly is shared and already loaded.");
                return assembly;
            }

            // The name is parsed so the short-name list can be checked against the simple name
            // only.
            var assemblyNameInfo = new AssemblyName(assemblyName);
            if (m_sharedAssemblyShortNames.Contains(assemblyNameInfo.Name))
            {
                assembly = GetLoadedAssembly(assemblyNameInfo);
                if (assembly != null)
                {
                    // The assembly is cached under the requested name string, so a later request
                    // with exactly that string hits the first lookup.
                    m_sharedAssemblies.Add(assemblyName, assembly);
                    LogMessage(LogLevel.Info, "PluginManager:   assembly already loaded, and is now shared.");
                    return assembly;
                }
                // Don't already have it, and it's shared, so it doesn't reside in the same path as the caller. Find
                // it if we can and load it as a shared assembly.
                // find which plugin, the one with the correct version, has the specified asssembly file name
                var fileName = assemblyName.Split(',')[0].Trim() + ".dll";
                var path = m_manager.LoadedPluginsInfo.Select(plugin => Path.GetFullPath(Path.Combine(plugin.BinDirectory, fileName))).FirstOrDefault(probePath => File.Exists(probePath) && AssemblyName.GetAssemblyName(probePath).FullName == assemblyName);
                if (path != null)
                {
                    // This copy is returned but not added to m_sharedAssemblies. Loading it with
                    // LoadFile also keeps it separate from copies loaded from other paths.
                    assembly = Assembly.LoadFile(path);
                    LogMessage(LogLevel.Info, "PluginManager:   assembly loaded as shared from path {0}.", path);
                    return assembly;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the loaded assembly for the specified assembly name.
        /// </summary>
        internal static Assembly GetLoadedAssembly(AssemblyName assemblyName)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            // A missing version, culture or key token in the request acts as a wildcard.
            Version version = assemblyName.Version;
            CultureInfo culture = assemblyName.CultureInfo;
            byte[] keyToken = assemblyName.GetPublicKeyToken();

            // The scan runs backwards, so the most recently loaded matching assembly is returned.
            // Names are compared without regard to case.
            for (var i = assemblies.Length - 1; i >= 0; i--)
            {
                AssemblyName curAssemblyName = assemblies[i].GetName();
                Version curVersion = curAssemblyName.Version;
                CultureInfo curCulture = curAssemblyName.CultureInfo;
                byte[] curKeyToken = curAssemblyName.GetPublicKeyToken();

                if (string.Compare(curAssemblyName.Name, assemblyName.Name, true) == 0)
                {
                    if (version == null || version.Equals(curVersion))
                    {
                        if (culture == null || culture.Equals(curCulture))
                        {
                            if (keyToken == null || IsSameKeyToken(keyToken, curKeyToken))
                            {
                                return assemblies[i];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Two null tokens match. One null token, or tokens of different lengths, never match.
        /// </summary>
        private static bool IsSameKeyToken(byte[] reqKeyToken, byte[] curKeyToken)
        {
            var match = false;
            if (reqKeyToken == null && curKeyToken == null)
                return true;

            if (reqKeyToken != null && curKeyToken != null && reqKeyToken.Length == curKeyToken.Length)
            {
                match = true;
                for (var i = 0; i < reqKeyToken.Length; i++)
                {
                    if (reqKeyToken[i] != curKeyToken[i])
                        return false;
                }
            }
            return match;
        }

        /// <summary>
        /// Loads an assembly, marked a private to a plugin.
        /// </summary>
        /// <param name="plugin">Plugin the assembly is loaded by</param>
        /// <param name="path">path on disk</param>
        private Assembly LoadPrivateAssembly(PluginInfo plugin, string path)
        {
            // The path is normalized so the same file is not loaded from two spellings of its
            // path.
            path = Path.GetFullPath(path);
            var loaded = Assembly.LoadFile(path);

            // The list for a plugin is created on the first load for that plugin.
            List<Assembly> privates;
            if (!m_privateAssemblies.TryGetValue(plugin, out privates))
            {
                privates = new List<Assembly>();
                m_privateAssemblies.Add(plugin, privates);
            }
            privates.Add(loaded);

            return loaded;
        }

        /// <summary>
        /// Probes for the specified assembly in the specified directory.
        /// </summary>
        private string ProbePath(string targetAssemblyName, string directory)
        {
            // Only the simple name before the first comma is used, so version and culture are
            // ignored when probing.
            var targetFile = targetAssemblyName.Split(new[] { ',' }, 2)[0] + ".dll";
            var targetPath = Path.GetFullPath(Path.Combine(directory, targetFile));

            // check the file's existence
            if (File.Exists(targetPath))
                return targetPath;

            // Not there, not our problem.
            return null;
        }

        /// <summary>
        /// Pushes a load context for the specified assembly to contextualize this resolver instance's 
        /// <see cref="ResolveAssembly"/> calls.
        /// </summary>
        internal void PushContext(Assembly assembly)
        {
            // This overwrites, not stacks, the thread's context. Assemblies not owned by a plugin
            // set it to null.
            context.Value = GetPluginForAssembly(assembly);
        }

        /// <summary>
        /// Attempts to retrieve the <see cref="Type"/> within the specified plugin (if set).
        /// </summary>
        internal Type GetType(PluginInfo plugin, string typeName)
        {
            // Null if nothing has been loaded for the plugin. Otherwise the first matching type in
            // load order is returned.
            List<Assembly> privates;
            if (!m_privateAssemblies.TryGetValue(plugin, out privates))
                return null;
            return privates.Select(assembly => assembly.GetType(typeName, false)).FirstOrDefault(t => t != null);
        }
    }
}
