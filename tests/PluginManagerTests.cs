using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Keysight.XFramework.Common;
using Keysight.XFramework.Model.Infrastructure;
using Xunit;

namespace Keysight.XFramework.Tests
{
    /// <summary>
    /// Loads the TestHost stand-in, built into bin/Plugins/TestHost/1.0 beside this output.
    /// </summary>
    public class PluginManagerTests : IDisposable
    {
        private const string EntryPoint = "Keysight.SignalStudio.Test.Host.TestHost";
        private static readonly PluginId TestHostId = new PluginId("TestHost, 1.0");
        /// <summary>
        /// Kept so Dispose can release the root context the manager came from.
        /// </summary>
        private readonly IDisposable m_context;
        private readonly PluginManager m_manager;

        public PluginManagerTests()
        {
            var context = ServiceContext.CreateRootContext();
            m_context = context;
            m_manager = context.Get<PluginManager>();
        }

        public void Dispose()
        {
            m_context.Dispose();
        }

        [Fact]
        public void LoadPluginLoadsInitializesAndCachesById()
        {
            var loaded = 0;
            // Counts PluginLoaded events. This shows that the second load with an equal id comes
            // from the cache without raising the event again.
            m_manager.PluginLoaded += (sender, e) => loaded++;

            var plugin = m_manager.LoadPlugin<HostApi>(TestHostId);
            Assert.Equal(EntryPoint, plugin.GetType().FullName);
            // GetPlugin is expected to return the same PluginInfo instance that was handed to the
            // plugin's Initialize.
            Assert.Same(m_manager.GetPlugin(TestHostId, true), plugin.Info);
            // An id built from separate name and version strings equals TestHostId, so the same
            // plugin instance comes back.
            Assert.Same(plugin, m_manager.LoadPlugin<HostApi>(new PluginId("TestHost", "1.0")));
            Assert.Equal(1, loaded);
            Assert.Same(plugin, Assert.Single(m_manager.LoadedPlugins));
            Assert.Same(plugin.Info, Assert.Single(m_manager.LoadedPluginsInfo));
        }

        [Fact]
        public void RunReachesThePluginsPrivateAssembly()
        {
            var plugin = m_manager.LoadPlugin<HostApi>(TestHostId);
            var output = new StringWriter();
            var console = Console.Out;
            // Run writes to Console, so output goes to a StringWriter and is restored in finally.
            Console.SetOut(output);
            try
            {
                plugin.Run();
            }
            finally
            {
                Console.SetOut(console);
            }
            // The output must contain the folder Origin was loaded from, ../Plugins/TestHost/1.0
            // from the current directory. This shows the private assembly was found in the
            // plugin's folder.
            Assert.Contains(Path.GetFullPath(Path.Combine("..", "Plugins", "TestHost", "1.0")), output.ToString());
            Assert.NotNull(m_manager.ResolveType(plugin.Info, "Keysight.SignalStudio.Test.Host.Support.Origin", true));
        }

        [Fact]
        public void PushedContextHoldsOnlyOnItsThread()
        {
            // The pushed plugin context applies to assembly loading only on this thread. A new
            // thread cannot find TestHostSupport and gets FileNotFoundException, while this thread
            // loads it.
            m_manager.PushContext(m_manager.LoadPlugin<HostApi>(TestHostId));
            Exception error = null;
            var other = new Thread(() => { try { Assembly.Load("TestHostSupport"); } catch (Exception e) { error = e; } });
            other.Start();
            other.Join();
            Assert.IsType<FileNotFoundException>(error);
            Assert.Equal("TestHostSupport", Assembly.Load("TestHostSupport").GetName().Name);
        }

        [Fact]
        public void ResolveTypeFindsTypesOfLoadedPluginsOnly()
        {
            var info = m_manager.GetPlugin(TestHostId, false);
            // Before the plugin is loaded its types cannot be resolved. The call gives null when
            // the flag is false and throws InvalidOperationException when it is true.
            Assert.Null(m_manager.ResolveType(info, EntryPoint, false));
            Assert.Throws<InvalidOperationException>(() => m_manager.ResolveType(info, EntryPoint, true));

            m_manager.LoadPlugin<HostApi>(TestHostId);
            Assert.Equal(EntryPoint, m_manager.ResolveType(info, EntryPoint, true).FullName);
            Assert.Null(m_manager.ResolveType(info, "Missing", false));
            var error = Assert.Throws<InvalidOperationException>(() => m_manager.ResolveType(info, "Missing", true));
            // The message uses the plugin's display name "Test Host", not its id.
            Assert.Equal("Cannot find type 'Missing' in plugin 'Test Host'.", error.Message);
            // A null PluginInfo gives null rather than an exception when the flag is false.
            Assert.Null(m_manager.ResolveType(null, "Missing", false));
        }

        [Fact]
        public void UnknownIdsAreRefused()
        {
            var unknown = new PluginId("TestHost, 2.0");
            Assert.Null(m_manager.GetPlugin(unknown, false));
            // Another version of a known name counts as unknown. GetPlugin with true and
            // LoadPlugin both throw, and nothing is added to LoadedPlugins.
            Assert.Throws<InvalidOperationException>(() => m_manager.GetPlugin(unknown, true));
            Assert.Throws<InvalidOperationException>(() => m_manager.LoadPlugin<HostApi>(unknown));
            Assert.Empty(m_manager.LoadedPlugins);
        }
    }
}
