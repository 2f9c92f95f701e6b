using System.Collections.Generic;
using Keysight.XFramework.Model.Infrastructure;
using Keysight.XFramework.Common;

namespace Keysight.XFramework.Model
{
    /// <summary>
    /// A root model that carries the plugin it came from.
    /// </summary>
    public interface ITopmostModel : IModel
    {
        Infrastructure.PluginApi Plugin { get; }
    }

    /// <summary>
    /// Target kind for ResolveLocator; RootModel is the default.
    /// </summary>
    public enum LocatorResolution
    {
        RootModel,    // default
        Model,
        Setting
    }

    public interface ITopmostModelService
    {
        /// <summary>
        /// Creates a model without CreateBehavior and no argument behavior
        /// </summary>
        ITopmostModel CreateTopmostModel(TopmostModelId id, IModel owner);

        /// <summary>
        /// Creates a model without CreateBehavior and no argument behavior
        /// </summary>
        T CreateTopmostModel<T>(TopmostModelId id, IModel owner);

        /// <summary>
        /// Disposes a model without CloseBehavior
        /// </summary>
        void DisposeTopmostModel(ITopmostModel rootModel);

        /// <summary>
        /// A system root model is somehow longer lived. Typically this is an application service 
        /// </summary>
        void RegisterSystemRoot(ITopmostModel model);

        /// <summary>
        /// Gets the system root model containing all server-side models (sessions) yet does not belong to one, if it has been registered (server side only)
        /// </summary>
        ITopmostModel GetSystemRoot();

        /// <summary>
        /// Resolves a locator using root model ids and following model children and properties by name (IModel) or flags and properties (ISetting) using optional LocatorToken configuration
        /// </summary>
        object ResolveLocator(Locator locator, LocatorResolution locatorResolution);

        /// <summary>
        /// Gets the information about installed topmost models
        /// </summary>
        IEnumerable<TopmostModelInfo> InstalledTopmostModels { get;  }

        /// <summary>
        /// Gets the information about installed topmost models
        /// </summary>
        TopmostModelInfo GetModelInfo(TopmostModelId id);
    }
}
