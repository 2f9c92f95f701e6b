namespace Keysight.XFramework.Presentation.Infrastructure
{
    /// <summary>
    /// This enum represents the different sizes of skins.
    /// </summary>
    public enum SkinSize
    {
        /// <summary>
        /// Availability: WRc12, Tablet
        /// </summary>
        Touch,
        /// <summary>
        /// Availability: WRc12, Desktop
        /// </summary>
        MouseKeyboard
    }

    /// <summary>
    /// This enum represents the different colors of skins.
    /// </summary>
    public enum SkinColor
    {
        /// <summary>
        /// Skin color variants selectable through ISkinService.
        /// </summary>
        Filled,
        Outline,
        Desktop,
        Gray
    }
}
