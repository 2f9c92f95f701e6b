// Stand-in for an outside host program: not the real host, only what the framework's
// PluginManager needs to load, initialize and run it. Compiled into each host stand-in.
using System;
using System.Collections.Generic;
using Keysight.XFramework.Common;
using Keysight.XFramework.Model.Infrastructure;

namespace Keysight.SignalStudio
{
    public abstract class StandInHost : HostApi
    {
        private ServiceContext m_serviceContext;

        protected StandInHost(ServiceContext serviceContext)
        {
            m_serviceContext = serviceContext;
        }

        public PluginInfo Info { get; private set; }

        public void Initialize(PluginInfo info)
        {
            Info = info;
        }

        public T GetService<T>() where T : class
        {
            return m_serviceContext.Get<T>();
        }

        public IEnumerable<TopmostModelInfo> GetTopmostModelCatalog()
        {
            return new List<TopmostModelInfo>();
        }

        protected virtual string Status
        {
            get { return "stand-in host running"; }
        }

        public void Run()
        {
            Console.WriteLine("{0} ({1}): {2}", Info.Id.FullName, Info.Name, Status);
        }
    }
}
