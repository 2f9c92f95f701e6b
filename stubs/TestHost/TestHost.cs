// Stand-in for the outside Test Host program (see ../StandInHost.cs). Its Run reaches its private
// assembly, which AssemblyResolver finds by probing the plugin's folder.
using Keysight.XFramework.Common;
using Keysight.SignalStudio.Test.Host.Support;

namespace Keysight.SignalStudio.Test.Host
{
    public class TestHost : StandInHost
    {
        public TestHost(ServiceContext serviceContext) : base(serviceContext)
        {
        }

        protected override string Status
        {
            get { return "stand-in host running, private assembly loaded from " + Origin.Folder(); }
        }
    }
}
