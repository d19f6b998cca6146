/*
 * Core checks that share the "Engine" collection with the other classes that name it. One test
 * saves values in a folder and resets the engine host to another folder and back, to check that
 * the values survive and stay in their bucket files. One test pauses and resumes the bootstrap
 * through a PlayerSession and parses the logged session start time. One test reads the "[Audio]"
 * log lines to see which sounds AudioManager plays when a channel is paused or SFX is off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using Xunit;
using Application = UnityEngine.Application;

namespace Game.Tests
{
    [Collection("Engine")]
    public class CoreTests
    {
        /// <summary>
        /// Each call creates a new, empty folder on disk.
        /// </summary>
        private static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void SavesSurviveARestartUnderKeyPlusSuffix()
        {
            string folder = NewFolder();
            EngineHost.Reset(folder);
            SaveDataManager.SetInt("TIMES_BEATEN", 3);
            // A keyed setter stores its key followed by "_" and the suffix, so LEVEL_FAILS with
            // "4" is written as "level_fails_4".
            SaveDataManager.SetInt(BucketGameplay.EXTRA_BALLS_LEVEL_PLAYED, "4", 1);
            SaveDataManager.SetFloat(BucketDailyChallenges.CHALLENGE_TIME, "Monday", 42.5f);
            SaveDataManager.SetInt(BucketDailyChallenges.BEST_RANK, 12);
            SaveDataManager.SetInt(BucketGameplay.LEVEL_FAILS, "4", 2);
            // Each key is kept in the file of the bucket that owns it.
            Assert.Contains("best_rank", File.ReadAllText(Path.Combine(folder, "DAILY_CHALLENGES.json")));
            Assert.Contains("level_fails_4", File.ReadAllText(Path.Combine(folder, "BUCKET_GAMEPLAY.json")));

            // A fresh folder holds no saves, so the getter returns its default of 0.
            EngineHost.Reset(NewFolder());
            Assert.Equal(0, SaveDataManager.GetInt("TIMES_BEATEN", 0));

            EngineHost.Reset(folder);
            Assert.Equal(3, SaveDataManager.GetInt("TIMES_BEATEN", 0));
            Assert.Equal(1, SaveDataManager.GetInt(BucketGameplay.EXTRA_BALLS_LEVEL_PLAYED, "4", 0));
            // The suffix "5" was never set, so the default is returned.
            Assert.Equal(0, SaveDataManager.GetInt(BucketGameplay.EXTRA_BALLS_LEVEL_PLAYED, "5", 0));
            Assert.Equal(42.5f, SaveDataManager.GetFloat(BucketDailyChallenges.CHALLENGE_TIME, "Monday", 120f));
            // The entry saved through BucketDailyChallenges.BEST_RANK is expected to be read back
            // through SaveKeys.DAILY_CHALLENGE_BEST_RANK.
            Assert.Equal(12, SaveDataManager.GetInt(SaveKeys.DAILY_CHALLENGE_BEST_RANK, -1));
        }

        [Fact]
        public void ASessionAfterAResumeIsTimedFromTheResume()
        {
            PlayerSession session = new PlayerSession();
            session.Run("send SpillzBootstrap OnApplicationPause true");
            // The time is taken after the pause and before the resume. A session timed from the
            // resume must therefore start at or after it.
            long resumed = Date.GetEpochTimeMills();
            session.Run("send SpillzBootstrap OnApplicationPause false");
            System.Threading.Thread.Sleep(1100);

            string paused = session.Run("send SpillzBootstrap OnApplicationPause true");
            // The start time is parsed from the logged session_length line. The whole output is
            // passed as the assert message so it shows up on failure.
            long start = long.Parse(System.Text.RegularExpressions.Regex.Match(paused, @"session_length start_time=(\d+)").Groups[1].Value);
            Assert.True(start >= resumed, paused);
        }

        [Fact]
        public void SFXOffOrAPausedChannelPlaysNothing()
        {
            EngineHost.Reset(NewFolder());
            List<string> log = new List<string>();
            Application.LogCallback capture = (message, stack, type) => log.Add(message);
            Application.logMessageReceived += capture;
            AudioManager audio = AudioManager.Instance;

            // The sound on the paused GamePlay3D channel and the sound played after SFX is turned
            // off must both be silent. Only buttonClick, on the default channel 2, is logged.
            audio.PauseChannel((int)AudioManager.AudioChannel.GamePlay3D);
            audio.PlayOneShot("blockHit1A", (int)AudioManager.AudioChannel.GamePlay3D, 1f);
            audio.PlayOneShot("buttonClick");
            audio.SetSFXEnable(false, false);
            audio.PlayOneShot("back");
            // The handler is removed before asserting, so a failure cannot leave it attached to
            // the static event.
            Application.logMessageReceived -= capture;

            Assert.Equal(new[] { "[Audio] play buttonClick on channel 2" }, log.FindAll(l => l.StartsWith("[Audio]")));
        }
    }
}
