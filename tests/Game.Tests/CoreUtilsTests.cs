using System.Linq;
using Core.Utils;
using Xunit;

namespace Game.Tests
{
    public class CoreUtilsTests
    {
        [Fact]
        public void VersionIsPaddedOrTruncatedToTheDepthAsked()
        {
            Assert.Equal("1.1", Application.GetApplicationVersion(2));
            Assert.Equal("1.1.8.3542.0.0", Application.GetApplicationVersion(6));
            Assert.Equal("1", Application.GetApplicationVersion(0));
        }

        [Fact]
        public void PrecedesVersionComparesPartByPartOverTheSecondVersionsParts()
        {
            Assert.True(Application.PrecedesVersion("1.1.7", "1.1.8"));
            Assert.False(Application.PrecedesVersion("1.1.8", "1.1.8"));
            Assert.False(Application.PrecedesVersion("1.2.0", "1.1.9"));
            Assert.False(Application.PrecedesVersion("1.1.8.9", "1.1.8"));
        }

        [Fact]
        public void AddingANodeElsewhereDetachesItFromItsOldParent()
        {
            TreeNode first = new TreeNode("a");
            TreeNode second = new TreeNode("b");
            TreeNode child = new TreeNode("c");
            first.Add(child);
            second.Add(child);

            Assert.False(first.ContainsChild("c"));
            Assert.Same(second, child.Parent);
            Assert.Equal(new[] { "c" }, second.Select(n => n.GetID()));
        }

        [Fact]
        public void HmacIsTheBase64OfHmacSha256()
        {
            // RFC 4231 test case 2.
            Assert.Equal("W9zBRr9gdU5qBCQmCJV1x1oAPwidJzmDnexYuWTsOEM=", Crypto.GetHMAC("Jefe", "what do ya want for nothing?"));
        }
    }
}
