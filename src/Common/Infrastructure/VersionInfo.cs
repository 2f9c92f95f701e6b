/*
 * Reports build details: the timestamp is the last write time of the executing assembly's file,
 * and the branch is a fixed string.
 */
using System;
using System.IO;
using System.Reflection;

namespace Keysight.XFramework.Common.Infrastructure
{
    public static class VersionInfo
    {
        public static DateTime BuildTimeStamp
        {
            get
            {
                var fileInfo = new FileInfo(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                return fileInfo.LastWriteTime;
            }
        }

        public static string Branch
        {
            get { return "Main"; }
        }
    }
}
