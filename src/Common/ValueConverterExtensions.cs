namespace Keysight.XFramework.Common;
using System;
using System.ComponentModel;


/// <summary>
/// Converts one type to another.
/// </summary>
public static class ValueConverterExtensions {
    /// <summary>
    /// The cast throws when the converter returns an object that is not a T.
    /// </summary>
    public static T ConvertFromString<T>(this ValueConverter converter, string value, ValueConverterCulture culture = ValueConverterCulture.CurrentUICulture, object parameter = null) {
        return (T)converter.ConvertFromString(value, typeof(T), culture, parameter);
    }

    /// <summary>
    /// Converts the specified <paramref name="culture"/> into an <see cref="IFormatProvider"/> instance.
    /// </summary>
    /// <param name="culture">The culture.</param>
    /// <returns>An <see cref="IFormatProvider"/> corresponding to the <paramref name="culture"/>.</returns>
    public static IFormatProvider ToFormatProvider(this ValueConverterCulture culture) {
        switch (culture) {
            // The option named CurrentUICulture returns CurrentCulture, which can differ from
            // CurrentUICulture.
            case ValueConverterCulture.CurrentUICulture: return System.Globalization.CultureInfo.CurrentCulture;
            case ValueConverterCulture.InvariantCulture: return System.Globalization.CultureInfo.InvariantCulture;
            default: throw new System.NotSupportedException();
        }
    }

    /// <summary>
    /// Converts the specified <paramref name="typeConverter"/> into an equivalent <see cref="ValueConverter"/>.
    /// </summary>
    /// <param name="typeConverter">The type converter.</param>
    /// <returns>An instance of <see cref="ValueConverter"/> wrapping an instance of <paramref name="typeConverter"/>.</returns>
    public static ValueConverter GetValueConverter(this TypeConverter typeConverter) {
        return new WrappedConverter(typeConverter);
    }

    /// <summary>
    /// Adapts a TypeConverter; the type and parameter arguments are ignored, and the culture is
    /// turned into a CultureInfo by ToFormatProvider.
    /// </summary>
    private class WrappedConverter : ValueConverter {
        TypeConverter _typeConverter;

        public WrappedConverter(TypeConverter typeConverter) {
            _typeConverter = typeConverter;
        }

        public string ConvertToString(object value, ValueConverterCulture culture = ValueConverterCulture.CurrentUICulture, object parameter = null) {
            return _typeConverter.ConvertToString(null, (System.Globalization.CultureInfo)culture.ToFormatProvider(), value);
        }

        public object ConvertFromString(string value, Type type, ValueConverterCulture culture = ValueConverterCulture.CurrentUICulture, object parameter = null) {
            return _typeConverter.ConvertFromString(null, (System.Globalization.CultureInfo)culture.ToFormatProvider(), value);
        }
    }


}
