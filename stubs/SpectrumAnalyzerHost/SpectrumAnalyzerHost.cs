// Stand-in for the outside Spectrum Analyzer host program (see ../StandInHost.cs).
using Keysight.XFramework.Common;

namespace Keysight.SignalStudio.SpectrumAnalyzer
{
    public class SpectrumAnalyzerHost : StandInHost
    {
        public SpectrumAnalyzerHost(ServiceContext serviceContext) : base(serviceContext)
        {
        }
    }
}
