/*
 * Checks three things: the value-converter wrapper around a TypeDescriptor converter, how
 * ValueConverterCulture values map to format providers, and the string helpers. The culture test
 * changes process-wide culture settings, so it restores them in a finally block.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Keysight.XFramework.Common;
using Keysight.XFramework.Controls;
using Xunit;

namespace Keysight.XFramework.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void WrappedTypeConverterConvertsBothWays()
        {
            // GetValueConverter wraps the standard int TypeConverter, and the generic
            // ConvertFromString<int> overload is expected to return a typed int.
            var converter = TypeDescriptor.GetConverter(typeof(int)).GetValueConverter();
            Assert.Equal("42", converter.ConvertToString(42));
            Assert.Equal(42, converter.ConvertFromString("42", typeof(int)));
            Assert.Equal(7, converter.ConvertFromString<int>("7"));
        }

        [Fact]
        public void WrappedConverterUsesTheGivenCulture()
        {
            var converter = TypeDescriptor.GetConverter(typeof(double)).GetValueConverter();
            var saved = CultureInfo.CurrentCulture;
            var savedUI = CultureInfo.CurrentUICulture;
            // Under de-DE the comma is the decimal separator. Calls without a culture argument are
            // expected to follow it, and calls given InvariantCulture are expected to use the dot.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1,5", converter.ConvertToString(1.5));
                Assert.Equal(2.5, converter.ConvertFromString("2,5", typeof(double)));
                Assert.Equal("1.5", converter.ConvertToString(1.5, ValueConverterCulture.InvariantCulture));
                Assert.Equal(2.5, converter.ConvertFromString("2.5", typeof(double), ValueConverterCulture.InvariantCulture));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
                CultureInfo.CurrentUICulture = savedUI;
            }
        }

        [Fact]
        public void CulturesBecomeFormatProviders()
        {
            // ValueConverterCulture.CurrentUICulture is expected to map to the
            // CultureInfo.CurrentCulture instance itself. An undefined enum value such as 5 throws
            // NotSupportedException.
            Assert.Same(CultureInfo.CurrentCulture, ValueConverterCulture.CurrentUICulture.ToFormatProvider());
            Assert.Same(CultureInfo.InvariantCulture, ValueConverterCulture.InvariantCulture.ToFormatProvider());
            Assert.Throws<NotSupportedException>(() => ((ValueConverterCulture)5).ToFormatProvider());
        }

        [Fact]
        public void StringExtensions()
        {
            // Expected to insert a space before each capital and before the digit run, while
            // keeping the letter case.
            Assert.Equal("max Power Dbm 12", "maxPowerDbm12".CamelCaseToLabel());
            Assert.Equal("ef", "abcdef".Right(2));
            Assert.Equal("Abc", "AbcView".RemoveSuffix("View"));
            Assert.Equal("AbcView", "AbcView".RemoveSuffix("Model"));
            // Each suffix is tried once, in the given order. "AbcModelView" drops View and then
            // Model, giving "Abc". "AbcViewModel" only drops Model, because View was checked
            // before Model was gone.
            Assert.Equal("Abc", "AbcModelView".RemoveSuffixes("View", "Model"));
            Assert.Equal("AbcView", "AbcViewModel".RemoveSuffixes("View", "Model"));
            Assert.Equal("a, b", new[] { "a", "b" }.Join(", "));
        }
    }
}
