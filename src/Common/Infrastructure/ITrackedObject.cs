/*
 * Identity, creation time and disposal state reported by tracked objects.
 */
using System;

namespace Keysight.XFramework.Common.Infrastructure
{
    public interface ITrackedObject
    {
        long Id { get; }
        DateTime CreationTime { get; }
        bool IsDisposed { get; }
    }
}
