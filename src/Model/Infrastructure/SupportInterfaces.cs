using System.Collections.Generic;
using Keysight.XFramework.Common.Infrastructure;
using Keysight.XFramework.Model.Infrastructure;
using Keysight.XFramework.Common;

namespace Keysight.XFramework.Model.Infrastructure
{
    /// <summary>
    /// Holds MessageEntry items until Clear is called.
    /// </summary>
    public interface IMessageService
    {
        void Add(MessageEntry entry);
        IEnumerable<MessageEntry> GetMessages();
        void Clear();
    }

    /// <summary>
    /// Ordered from least to most severe.
    /// </summary>
    public enum MessageSeverity
    {
        /// <summary>
        /// General information.
        /// </summary>
        Information,

        /// <summary>
        /// Indicates that there may be a problem.
        /// </summary>
        Warning,

        /// <summary>
        /// Indicates that there is a problem that prevents completion of the job.
        /// </summary>
        Error
    }
}
