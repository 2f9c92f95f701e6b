/*
 * Dispose pattern base: Dispose() runs the virtual Dispose(true) at most once, the finalizer runs
 * Dispose(false), and only base Dispose(true) suppresses finalization.
 */
using System;

namespace Keysight.XFramework.Common.Infrastructure
{
    public class Disposable : TrackedObject, ITrackedObject, IDisposable
    {
        protected bool IsDisposed { get; set; }

        ~Disposable()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            if (!IsDisposed)
                Dispose(true);
            IsDisposed = true;
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
                GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Re-implements the interface member so it reports this class's own disposed flag.
        /// </summary>
        bool ITrackedObject.IsDisposed
        {
            get { return IsDisposed; }
        }
    }
}
