using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player loop, so tests that drive it must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class EngineTests
    {
        [Fact]
        public void AutoDestroyWaitsItsSecondsThenSplashSpawnDestroyerFollowsNextFrame()
        {
            string dir = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
            string resources = EngineHost.ResourcesRoot;
            try
            {
                EngineHost.Reset(dir);
                EngineHost.ResourcesRoot = dir;
                File.WriteAllText(Path.Combine(dir, "Splashes.json"),
                    "{ \"components\": [\"SplashSpawnDestroyer\"], \"children\": [ { \"name\": \"Splash\", \"components\": [\"AutoDestroy\"], \"fields\": { \"m_wait\": 0.5 } } ] }");

                GameObject splashes = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Splashes"));
                GameObject splash = splashes.transform.Find("Splash").gameObject;

                // Start runs on the first frame, so the 0.5 s wait ends on frame 31 (30 frames of 1/60 s later).
                EngineHost.RunFrames(30);
                Assert.True(splash != null && splashes != null);

                // Frame 31: the parent's Update still sees the child; the coroutine then destroys it at the end of the frame.
                EngineHost.RunFrames(1);
                Assert.True(splash == null);
                Assert.True(splashes != null);
                Assert.Equal(0, splashes.transform.childCount);

                // Frame 32: Update finds no children and the parent goes at the end of that frame.
                EngineHost.RunFrames(1);
                Assert.True(splashes == null);
            }
            finally
            {
                EngineHost.ResourcesRoot = resources;
            }
        }
    }
}
