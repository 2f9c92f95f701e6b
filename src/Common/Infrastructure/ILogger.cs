/*
 * Logging sink contract; the id is passed as a delegate rather than a string.
 */
using System;

namespace Keysight.XFramework.Common.Infrastructure
{
    public interface ILogger
    {
        void Log(Func<string> id, LogLevel level, Exception exception, string message, object[] arguments);
    }
}
