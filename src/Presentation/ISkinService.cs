using System.Globalization;
using Keysight.XFramework.Presentation.Infrastructure;
namespace Keysight.XFramework.Presentation
{
    /// <summary>
    /// Skin service interface manages the skin that is used by the application
    /// </summary>
    public interface ISkinService
    {
        /// <summary>
        /// Raised when the set of skins or the active skin changes.
        /// </summary>
        event System.EventHandler SkinsChanged;

        /// <summary>
        /// Gets the current skin size that is in use in the application.
        /// </summary>
        SkinSize SkinSize { get; }

        /// <summary>
        /// Gets the current skin color that is in use in the application.
        /// </summary>
        SkinColor SkinColor { get; }

        /// <summary>
        /// Gets the current skin culture that is in use in the application.
        /// </summary>
        CultureInfo SkinCulture { get; }

        /// <summary>
        /// Gets the DPI measurement that this DPI measurement returns logical DPI measure of primary monitor.
        /// </summary>
        double LogicalDpi { get; }

        /// <summary>
        /// Gets the Dimensional scaling of the current system.
        /// </summary>
        double SystemScaling { get; }

        /// <summary>
        /// Gets a resource from the merged 
        /// </summary>
        T GetResource<T>(object key);
    }
}
