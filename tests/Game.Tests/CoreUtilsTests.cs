/*
 * Tests for version strings, version comparison, TreeNode reparenting, the Base64 HMAC helper and
 * ShareMomentCheck. Only the share-moment test resets the engine host, because
 * ShareMomentCheck.Init is fed the shipped settings there. The other tests call static helpers or
 * plain objects directly.
 */
using System;
using System.IO;
using System.Linq;
using Core.Utils;
using EngineHost = UnityEngine.EngineHost;
using Xunit;

namespace Game.Tests
{
    public class CoreUtilsTests
    {
        [Fact]
        public void VersionIsPaddedOrTruncatedToTheDepthAsked()
        {
            // The application version here is 1.1.8.3542. A depth of 2 truncates it to "1.1", a
            // depth of 6 pads it with zeros, and a depth of 0 still gives the first part.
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
            // Only the three parts of "1.1.8" are compared, so the extra ".9" is ignored and the
            // versions count as equal.
            Assert.False(Application.PrecedesVersion("1.1.8.9", "1.1.8"));
            // A part the first version lacks counts as 0.
            Assert.True(Application.PrecedesVersion("1.1", "1.1.8"));
            // The missing third part counts as 0, which equals "1.1.0", so it does not precede.
            Assert.False(Application.PrecedesVersion("1.1", "1.1.0"));
        }

        [Fact]
        public void AddingANodeElsewhereDetachesItFromItsOldParent()
        {
            TreeNode first = new TreeNode("a");
            TreeNode second = new TreeNode("b");
            TreeNode child = new TreeNode("c");
            first.Add(child);
            // Adding the child to a second parent removes it from the first, so it has exactly one
            // parent.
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

        [Fact]
        public void ShareMomentCapturesOnlyWhenMoreThanTheTriggerIsLostWithinTheWindow()
        {
            EngineHost.Reset(Path.Combine(Path.GetTempPath(), "share-" + Guid.NewGuid().ToString("N")));
            // Shipped settings: 60 frames in, 30 frames of delay, more than 10 balls lost.
            ShareMomentCheck check = new ShareMomentCheck();
            check.Init();

            // Against the 30 balls held earlier, 20 is a loss of exactly 10, which is not more
            // than the trigger of 10. 19 is a loss of 11, which triggers the capture.
            Feed(check, 90, 30);
            Assert.False(check.ShouldCaptureScreen());
            Feed(check, 40, 20);
            Assert.False(check.ShouldCaptureScreen());
            Feed(check, 40, 19);
            Assert.True(check.ShouldCaptureScreen());
        }

        /// <summary>
        /// Calls Update once per frame with the same ball count.
        /// </summary>
        private static void Feed(ShareMomentCheck check, int frames, int balls)
        {
            for (int i = 0; i < frames; ++i)
            {
                check.Update(balls);
            }
        }
    }
}
