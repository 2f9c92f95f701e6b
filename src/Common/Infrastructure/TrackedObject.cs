/*
 * Implements ITrackedObject explicitly with fixed values: every instance reports Id 0, default
 * CreationTime and not disposed, and GenerateId returns 0.
 */
using System;

namespace Keysight.XFramework.Common.Infrastructure
{
    public class TrackedObject: ITrackedObject
    {
        protected TrackedObject()
        {
        }

        ~TrackedObject()
        {
        }

        long ITrackedObject.Id
        {
            get { return 0L; }
        }

        DateTime ITrackedObject.CreationTime
        {
            get { return default(DateTime); }
        }

        bool ITrackedObject.IsDisposed
        {
            get { return false; }
        }

        public static long GenerateId()
        {
            return 0L;
        }
    }
}
