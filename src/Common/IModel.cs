using Keysight.XFramework.Common.Infrastructure;
using Keysight.XFramework.Common.Transactions;
using Keysight.XFramework.Model;
using System;
using System.Diagnostics.Tracing;
using System.Linq;

namespace Keysight.XFramework.Common
{
    /// <summary>
    /// Represents a transaction-enabled model
    /// </summary>
    public interface IModel : IServiceProvider, IDisposable
    {
        /// <summary>
        /// Path identifying this model among topmost models.
        /// </summary>
        Locator Locator { get; }
        IModel Owner { get; }

        /// <summary>
        /// Resolves a locator to a setting, model or NULL if none/disposed is found
        /// </summary>
        object ResolveLocator(Locator locator);

        /// <summary>
        /// Couples settings to each other, adding edges in the dependency graph
        /// </summary>
        void Couple();

        /// <summary>
        /// Applies this model to the underlying business logic
        /// </summary>
        void Apply();

        /// <summary>
        /// Checks if this model has changes
        /// </summary>
        bool HasChanges();
        
        /// <summary>
        /// Checks if this model has local changes
        /// </summary>
        bool HasLocalChanges();

        /// <summary>
        /// Checks if this model contains all passed settings as changes
        /// </summary>
        bool HasChanges(params ISetting[] settings);

        /// <summary>
        /// Generates change events (IsChanged raised from true-to-false) (IsResettable always)
        /// If called individually on IModels, changed-indicators ALL transition at the same time
        /// </summary>
        void FireChanged();

        /// <summary>
        /// Gets a serializable model
        /// </summary>
        IModel GetSerializableModel();

        void Serialize(SerializationStream stream);
        void Deserialize(SerializationStream stream);
        void Reset();
        /// <summary>
        /// Reports whether the given setting of this model is marked as changed.
        /// </summary>
        bool IsChanged(ISetting setting);
        T GetService<T>();
    }
}
