/*
 * Checks that Clamp returns an in-range value unchanged and the nearer bound for one outside.
 */
using Xunit;

namespace Autodesk.Common.Tests
{
    public class MathTests
    {
        [Fact]
        public void ClampKeepsValueInsideAndBoundsItOutside()
        {
            Assert.Equal(5, Math.Clamp(5, 0, 10));
            Assert.Equal(0, Math.Clamp(-1, 0, 10));
            Assert.Equal(10, Math.Clamp(11, 0, 10));
        }
    }
}
