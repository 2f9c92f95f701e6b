/*
 * Checks value identity of PluginId and TopmostModelId, reference identity of MessageEntry, and
 * that Disposable runs its dispose logic only once.
 */
using Keysight.XFramework.Common.Infrastructure;
using Keysight.XFramework.Model;
using Keysight.XFramework.Model.Infrastructure;
using Xunit;

namespace Keysight.XFramework.Tests
{
    public class IdentityTests
    {
        [Fact]
        public void PluginIdParsesAndCompares()
        {
            // The single-string form splits "name, version". Name is the part before the comma,
            // and FullName keeps both parts.
            var id = new PluginId("TestHost, 1.0");
            Assert.Equal("TestHost", id.Name);
            Assert.Equal("TestHost, 1.0", id.FullName);
            Assert.True(id == new PluginId("TestHost", "1.0"));
            Assert.True(id != new PluginId("TestHost, 2.0"));
            // Comparing with null through == is expected to give false rather than throw.
            Assert.False(id == null);
            // A missing version and an explicit null Version are expected to give the same Version
            // value.
            Assert.Equal(new PluginId("TestHost").Version, new PluginId("TestHost", (System.Version)null).Version);
        }

        [Fact]
        public void TopmostModelIdAndMessageEntryEquality()
        {
            Assert.Equal(new TopmostModelId("a"), new TopmostModelId("a"));
            Assert.NotEqual(new TopmostModelId("a"), new TopmostModelId("A"));
            // Model ids compare case-sensitively, and a null id counts as equal to an empty one.
            Assert.Equal(new TopmostModelId(null), new TopmostModelId(""));

            var entry = new MessageEntry(MessageSeverity.Warning, "same");
            // MessageEntry has no value equality. Two entries with the same severity and text
            // differ, and only the same instance is equal.
            Assert.NotEqual(entry, new MessageEntry(MessageSeverity.Warning, "same"));
            Assert.Equal(entry, entry);
        }

        private class Counted : Disposable
        {
            public int Calls;
            /// <summary>
            /// Calls counts every entry into Dispose(bool), so the test can see whether a second
            /// Dispose() reaches it again. When it is reached through Dispose(), isDisposing must
            /// be true.
            /// </summary>
            protected override void Dispose(bool isDisposing)
            {
                Calls++;
                Assert.True(isDisposing);
                base.Dispose(isDisposing);
            }
        }

        [Fact]
        public void DisposableDisposesOnce()
        {
            var counted = new Counted();
            counted.Dispose();
            counted.Dispose();
            Assert.Equal(1, counted.Calls);
        }
    }
}
