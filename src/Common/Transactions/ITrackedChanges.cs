using System.Collections.Generic;

namespace Keysight.XFramework.Common.Transactions
{
    /// <summary>
    /// Interface for interacting with the tracked changes to a model.
    /// </summary>
    public interface ITrackedChanges
    {
        /// <summary>
        /// Gets whether or not the model has any changes.
        /// </summary>
        bool Any { get; }
        /// <summary>
        /// Gets whether or not the model has been marked with a Reset change.
        /// </summary>
        bool Reset { get; }

        /// <summary>
        /// Gets the set of all settings that have been changed.
        /// </summary>
        IEnumerable<ISetting> All { get;}

        /// <summary>
        /// Returns whether or not the model contains changes to settings that are not present in the other list.
        /// </summary>
        bool ContainsOthersThan(IEnumerable<ISetting> other);

        /// <summary>
        /// Returns whether or not the model contains changes to all of the settings that are present in the other list.
        /// </summary>
        bool ContainsAllOf(IEnumerable<ISetting> other);

        /// <summary>
        /// Returns whether or not the model contains changes to any settings that are present in the other list.
        /// </summary>
        bool ContainsAnyOf(IEnumerable<ISetting> other);
    }
}
