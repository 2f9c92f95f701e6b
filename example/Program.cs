// The launcher: does the host program's part, loading and running the installed host plugins.
using Keysight.XFramework.Common;
using Keysight.XFramework.Model.Infrastructure;

var context = ServiceContext.CreateRootContext();
var pluginManager = context.Get<PluginManager>();
foreach (var plugin in pluginManager.InstalledPlugins)
    pluginManager.LoadPlugin<HostApi>(plugin.Id).Run();
