namespace Keysight.XFramework.Common
{
    /// <summary>
    /// This interface provides functionality to manage the 
    /// shared application settings on a particular system.  
    /// </summary>
    public interface ISystemSettingsService
    {
        /// <summary>
        /// Gets the specified system setting
        /// </summary>
        /// <param name="settingName">The name of the setting</param>
        /// <param name="defaultValue">The default value if setting not found</param>
        /// <returns>The settings value or default value if not found</returns>
        T GetSetting<T>(string settingName, T defaultValue=default(T));

        /// <summary>
        /// Sets the specified system setting
        /// </summary>
        /// <param name="settingName">The name of the setting</param>
        void SetSetting<T>(string settingName, T value);

        /// <summary>
        /// Occurs when one of the settings in this service has changed.
        /// </summary>
        event ServiceSettingChangeHandler Changed;

        /// <summary>
        /// Unsubscribes a subscriber (model).
        /// </summary>
        /// <param name="subscriber">An instance of subscriber model.</param>
        void Unsubscribe(object subscriber);
    }

    /// <summary>
    /// Represents the method that handles the <see cref="ISystemSettingsService.Changed"/> event of a <see cref="ISystemSettingsService"/>.
    /// </summary>
    public delegate void ServiceSettingChangeHandler(string settingName);
}
