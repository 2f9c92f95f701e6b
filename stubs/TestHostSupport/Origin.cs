// Stand-in for a private assembly of the outside Test Host program.
using System.IO;

namespace Keysight.SignalStudio.Test.Host.Support
{
    public static class Origin
    {
        /// <summary>
        /// The folder this assembly was loaded from.
        /// </summary>
        public static string Folder()
        {
            return Path.GetDirectoryName(typeof(Origin).Assembly.Location);
        }
    }
}
