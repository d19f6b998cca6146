/*
 * Checks the game's server requests against a GameServer that the tests can mark as unreachable.
 * Each test first calls StartOnNewDevice to get a fresh save folder and a reachable server.
 * Results only come back through callbacks after EngineHost.RunFrames, so every request is
 * followed by a frame run before anything is asserted. The tests cover level and world settings
 * arriving online and then from the cache, an offline upload that is kept and sent after a
 * relaunch, changed game settings reaching the accelerometer, and the error code of an unlinked
 * social login.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SpillzServerObjects;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BackendTests
    {
        /// <summary>
        /// Keeps the last progress handed to GotAdventureProgress and ignores the callback for
        /// friends' progress.
        /// </summary>
        private class ProgressDelegate : AdventureProgressServer.IDelegate
        {
            public AdventureProgress last;

            public void GotAdventureProgress(AdventureProgress playerProgress)
            {
                last = playerProgress;
            }

            public void GotAdventureFriendsProgress(AdventureProgress playerProgress)
            {
            }
        }

        /// <summary>
        /// Returns the folder so that a test can later call Reset on it again, which acts as a
        /// relaunch on the same device.
        /// </summary>
        private static string StartOnNewDevice()
        {
            string folder = Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            EngineHost.Reset(folder);
            GameServer.Reachable = true;
            return folder;
        }

        [Fact]
        public void LevelsAndWorldsArriveOnSuccessAndOfflineFromTheCache()
        {
            StartOnNewDevice();
            SpillzLevel fromServer = null;
            SpillzLevel fromCache = null;
            SpillzWorld world = null;
            Hashtable error = null;
            // The third to fifth arguments capture the error, the server result and the cached
            // result. The same request is sent once online and once offline.
            Action request = () => SpillzRequests.SpillzLevel.RequestLevelSettings(new SpillzRequests.SpillzLevel.LevelBaseOptions(), null,
                e => error = e, r => fromServer = r.GetHitFromIndex<SpillzLevel>(0), r => fromCache = r.GetHitFromIndex<SpillzLevel>(0));
            request();
            SpillzRequests.SpillzLevel.RequestWorldSettings(new EvrarioRequests.BaseOptions(), null, null, r => world = r.GetHitFromIndex<SpillzWorld>(0), null);
            EngineHost.RunFrames(2);
            Assert.NotNull(fromServer);
            Assert.NotNull(world);
            // While the server is reachable, the cache callback is not called.
            Assert.Null(fromCache);

            // Reachable is static, so it is restored before the asserts run; a failing assert then
            // cannot leave it false.
            GameServer.Reachable = false;
            request();
            EngineHost.RunFrames(2);
            GameServer.Reachable = true;
            Assert.Equal(fromServer.starThresholds, fromCache.starThresholds);
            // The offline request also reports an error whose code unboxes as the int 0.
            Assert.Equal(0, (int)error["code"]);
        }

        [Fact]
        public void AnUploadMadeWhileUnreachableIsKeptOnDiskAndSentOnceBack()
        {
            string folder = StartOnNewDevice();
            PlayerHandler.Instance.Touch();
            EngineHost.RunFrames(2);
            // The stored document's objectID is the player ID followed by "_cup_star".
            string id = PlayerHandler.Instance.GetPlayerID() + "_cup_star";
            ProgressDelegate got = new ProgressDelegate();

            GameServer.Reachable = false;
            new AdventureProgressServer(got).UpdateAdventureData(new AdventureProgress { cupType = "cup_star", levelStars = new[] { 3, 1 } }, "cup_star");
            EngineHost.RunFrames(2);
            // Nothing reaches the server collection while it is unreachable.
            Assert.DoesNotContain(GameServer.Collection("adventure-progress"), p => (string)p["objectID"] == id);

            // The game is started again on the same device once the server is back.
            EngineHost.Reset(folder);
            GameServer.Reachable = true;
            // Touching the server singleton after the relaunch is expected to send the upload that
            // was kept on disk.
            SpillzServer.Instance.Touch();
            EngineHost.RunFrames(2);
            JObject stored = GameServer.Collection("adventure-progress").Single(p => (string)p["objectID"] == id);
            Assert.Equal(new[] { 3, 1 }, stored["level_stars"].ToObject<int[]>());

            // Reading the progress back hands the same stars to the delegate.
            new AdventureProgressServer(got).GetAdventureData("cup_star");
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { 3, 1 }, got.last.levelStars);
        }

        [Fact]
        public void NewServerSettingsReachTheAccelerometer()
        {
            StartOnNewDevice();
            // This edits the first game-settings document on the server in place, so the finally
            // block puts back the shipped strength for later tests.
            JObject accel = (JObject)GameServer.Collection("game-settings")[0]["m_accelSettings"];
            float shipped = (float)accel["strength"];
            accel["strength"] = shipped + 3f;
            try
            {
                // Before any frame runs, the accelerometer still holds the shipped value. Two
                // frames later it holds the value plus 3.
                Assert.Equal(shipped, Accelerometer.Instance.m_force);
                EngineHost.RunFrames(2);
                Assert.Equal(shipped + 3f, Accelerometer.Instance.m_force);
            }
            finally
            {
                accel["strength"] = shipped;
            }
        }

        [Fact]
        public void AFacebookLoginOfAnUnlinkedAccountFailsWithAnInt401()
        {
            StartOnNewDevice();
            Hashtable error = null;
            // A fresh GUID in the options cannot match any account that was linked before.
            EvrarioRequests.Users.FacebookaAuthenticate(new EvrarioRequests.Users.FBAuthOptions(null, Guid.NewGuid().ToString(), "business", "token", "install", "en", "spillz", "edition", "1"), e => error = e, null, null);
            EngineHost.RunFrames(2);
            // FacebookAuth unboxes the code as an int to start the account merge.
            Assert.Equal(401, (int)error["code"]);
        }
    }
}
