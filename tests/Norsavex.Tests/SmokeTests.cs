using Norsavex;
using Xunit;

namespace Norsavex.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void FormatExtensionFormats()
        {
            Assert.Equal("a1", "a{0}".Fmt(1));
        }
    }
}
