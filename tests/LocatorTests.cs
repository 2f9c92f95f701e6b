/*
 * Checks Locator, a path of tokens printed like "/Root/Chan[2]/Gain#Value", where [n] marks an
 * index and # a field token. The static Root, Gain and Field locators are built with CreateChild
 * and shared by the tests. The tests compare them with parsed strings to show that building and
 * parsing agree. They also cover printing formats, rejected input, equality, ancestry, relative
 * paths and sort order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.XFramework.Common;
using Xunit;

namespace Keysight.XFramework.Tests
{
    public class LocatorTests
    {
        private static readonly Locator Root = Locator.CreateRoot("Root");
        /// <summary>
        /// CreateChild with an int gives an indexed token, printed as Chan[2].
        /// </summary>
        private static readonly Locator Gain = Root.CreateChild("Chan", 2).CreateChild("Gain");
        /// <summary>
        /// The Field flag makes the token print after "#" instead of "/".
        /// </summary>
        private static readonly Locator Field = Gain.CreateChild("Value", LocatorTokenFlags.Field);

        [Fact]
        public void BuildsAndPrintsPaths()
        {
            Assert.Equal("/Root/Chan[2]/Gain#Value", Field.ToString());
            Assert.Equal("/Root/X", Locator.Combine(Root, "X").ToString());
            // Parse accepts a path without a leading slash, and + appends it below Root.
            Assert.Equal("/Root/A/B", (Root + Locator.Parse("A/B")).ToString());
            Assert.Equal("/Root/Chan[2]/Gain[3]", Locator.CombineIndex(Gain, 3).ToString());
            // CombineIndex without an index prints empty brackets.
            Assert.Equal("/Root/Chan[2]/Gain[]", Locator.CombineIndex(Gain).ToString());
            // The string overload joins with "/" and adds no leading slash.
            Assert.Equal("a/b", Locator.Combine("a", "b"));
            Assert.Equal(string.Empty, Locator.Empty.ToString());
        }

        [Fact]
        public void ParsesIndicesFieldsAndRejectsBadForms()
        {
            var parsed = Locator.Parse("/Root/Chan[2]/Gain#Value");
            Assert.Equal(Field, parsed);
            // The four tokens are Root, Chan, Gain and the Value field, and index 1 is Chan.
            Assert.Equal(4, parsed.Count);
            Assert.Equal(2, parsed[1].Index);
            Assert.True(parsed.LeafToken.IsField);
            Assert.Equal("Value", parsed.LeafFieldName);
            Assert.Null(Gain.LeafFieldName);

            var missing = Locator.Parse("/A/B[]");
            Assert.True(missing.LeafToken.IsIndexed);
            Assert.Equal("/A/B[]", missing.ToString());
            Assert.Equal("/A/B", Locator.Parse("A/B").ToString());

            // Any text after a token's closing bracket is rejected with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Locator.Parse("/A/name[1]x"));
        }

        /// <summary>
        /// "F" joins names with arrows and leaves out the field. "T" joins names and indices with
        /// underscores. "A" keeps the brackets but drops the index values.
        /// </summary>
        [Theory]
        [InlineData("", "/Root/Chan[2]/Gain#Value")]
        [InlineData("F", "Root → Chan[2] → Gain")]
        [InlineData("T", "Root_Chan2_Gain_Value")]
        [InlineData("A", "/Root/Chan[]/Gain#Value")]
        public void PrintsEachFormat(string format, string expected)
        {
            Assert.Equal(expected, Locator.Parse("/Root/Chan[2]/Gain#Value").ToString(format));
        }

        [Fact]
        public void OtherPrefixAndSeparatorAreNotCached()
        {
            var first = Locator.Parse("/Root/Chan[2]/Gain#Value");
            Assert.Equal("/Root/Chan[2]/Gain#Value", first.ToString());
            // The extra arguments give no leading slash and "." as the separator. Printing the
            // default form and then this form, or the reverse, must each return the right text, so
            // text printed for one form must not be reused for the other.
            Assert.Equal("Root.Chan[2].Gain#Value", first.ToString("", false, "."));

            var second = Locator.Parse("/Root/Chan[2]/Gain#Value");
            Assert.Equal("Root.Chan[2].Gain#Value", second.ToString("", false, "."));
            Assert.Equal("/Root/Chan[2]/Gain#Value", second.ToString());
        }

        [Fact]
        public void ComparesAndRelates()
        {
            var other = Locator.Parse("/Root/Chan[2]/Gain");
            // == compares paths, not instances.
            Assert.True(Gain == other);
            Assert.True(Gain.Equals((object)other));
            Assert.False(Gain == Locator.Parse("/Root/Chan[3]/Gain"));
            Assert.True(Gain != null);

            Assert.True(Root.IsAncestorOf(Gain));
            Assert.False(Gain.IsAncestorOf(Root));
            Assert.True(Gain.IsDescendantOf(Root));
            Assert.False(Root.IsDescendantOf(Gain));
            // Ancestry needs matching indices: Chan[1] is not an ancestor of Chan[2]/Gain.
            Assert.False(Locator.Parse("/Root/Chan[1]").IsAncestorOf(Gain));

            // Expected results: Gain against /Root/Chan/Other gives /Gain, and Root against its
            // descendant Gain gives /Root.
            Assert.Equal("/Gain", Gain.RelativeLocator(Locator.Parse("/Root/Chan/Other")).ToString());
            Assert.Equal("/Root", Root.RelativeLocator(Gain).ToString());

            // Field tokens are ignored, so Gain matches Gain#Value, and a null argument gives
            // false.
            Assert.True(Locator.EqualsIgnoringFields(Gain, Field));
            Assert.False(Locator.EqualsIgnoringFields(Root, Field));
            Assert.False(Locator.EqualsIgnoringFields(Root, null));

            Assert.Equal(Gain, Field.Parent);
            // Only indexed tokens contribute, in path order: /A[1]/B/C[4] gives 1 and 4.
            var indices = Locator.Parse("/A[1]/B/C[4]").GetIndices();
            Assert.Equal(2, indices.Count);
            Assert.Equal(4, indices[1]);
            // Each index value is dropped, leaving empty brackets.
            Assert.Equal("/Root/Chan[]/Gain", Gain.GetNonindexedLocator().ToString());
        }

        [Fact]
        public void SortsAncestorsFirstThenByPath()
        {
            var sorted = new SortedSet<Locator> { Locator.Parse("/b/a"), Gain, Locator.Parse("/a/b"), Root };
            // Expected order is Root, then its descendant Gain, then /a/b before /b/a.
            Assert.Equal(new[] { "/Root", "/Root/Chan[2]/Gain", "/a/b", "/b/a" }, sorted.Select(l => l.ToString()));
        }
    }
}
