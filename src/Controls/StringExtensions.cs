/*
 * Helpers for turning identifiers into display labels and trimming the ends of strings; each
 * method works only on its arguments and shares no state.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Keysight.XFramework.Controls
{
    public static class StringExtensions
    {
        public static string Join(this IEnumerable<string> strings, string separator)
        {
            return string.Join(separator, strings);
        }

        /// <summary>
        /// Adds a space before each upper-case letter or digit that follows a lower-case character,
        /// so "SampleRate" becomes "Sample Rate". prevUpper starts true, so the result never begins
        /// with a space.
        /// </summary>
        public static string CamelCaseToLabel(this string s)
        {
            var buf = new StringBuilder();
            var prevUpper = true;
            foreach (var ch in s)
            {
                var currUpper = Char.IsUpper(ch) || Char.IsNumber(ch);
                if (currUpper && !prevUpper)
                    buf.Append(' ');
                buf.Append(ch);
                prevUpper = currUpper;
            }
            return buf.ToString();
        }

        public static string Right(this string s, int length)
        {
            return s.Substring(s.Length - length);
        }

        public static string RemoveSuffix(this string s, string suffix)
        {
            if (s.EndsWith(suffix))
                s = s.Substring(0, s.Length - suffix.Length);
            return s;
        }

        /// <summary>
        /// Suffixes are checked in the given order against the already shortened string:
        /// "AbcViewModel" with ("Model", "View") becomes "Abc", but with ("View", "Model") it
        /// becomes "AbcView".
        /// </summary>
        public static string RemoveSuffixes(this string s, params string[] suffixes)
        {
            foreach (var suffix in suffixes)
                if (s.EndsWith(suffix))
                    s = s.Substring(0, s.Length - suffix.Length);
            return s;
        }
    }
}
