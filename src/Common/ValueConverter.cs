/*
 * Converts values to and from strings, with the culture chosen by enum, defaulting to the current
 * UI culture, and an optional extra parameter.
 */
using System;

namespace Keysight.XFramework.Common
{
    public interface ValueConverter
    {
        string ConvertToString(object value, ValueConverterCulture culture = ValueConverterCulture.CurrentUICulture, object parameter = null);
        object ConvertFromString(string value, Type type, ValueConverterCulture culture = ValueConverterCulture.CurrentUICulture, object parameter = null);
    }

    public enum ValueConverterCulture
    {
        CurrentUICulture,
        InvariantCulture
    }
}
