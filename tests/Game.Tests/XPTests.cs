/*
 * Drives the game through scripted PlayerSession runs to check the XP reward flow end to end:
 * levelling up from a won level, the reward screen's reroll, equip, later and close buttons, the
 * cup chosen in the customise screen, endless double XP and the free prize popup. Each test first
 * calls BootOnMap, which resets the server, writes save buckets and opens the challenge map.
 * WinLevel1 then plays and wins the first level. Active and Reward read the live XPRewardScreen.
 * Assertions check both the text Run returns and the singleton managers' state afterwards.
 */
using System.IO;
using System.Linq;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which matters because they share
    /// singleton managers and one scene.
    /// </summary>
    [Collection("Engine")]
    public class XPTests
    {
        /// <summary>
        /// Only BootOnMap assigns this, so every helper and test depends on BootOnMap having run
        /// first.
        /// </summary>
        private PlayerSession m_session;

        // Tutorial done, every item owned but those named, the XP given; then onto the challenge map.
        private void BootOnMap(int xp, params string[] notOwned)
        {
            // The reset comes before the new session, so the session starts from the reset server
            // state rather than the previous test's.
            GameServer.Reset();
            m_session = new PlayerSession();
            // Items are excluded by clientID but keyed by code; for an item with code X the pair
            // is "inventory_owned_X":true. With no names given, every item is owned.
            string owned = string.Join(",", InventoryItemThemeManager.LoadItemsFile().items
                .Where(i => !notOwned.Contains(i.clientID)).Select(i => "\"inventory_owned_" + i.code + "\":true"));
            // Both buckets are written before the first Run, so the session's first frames already
            // find them.
            File.WriteAllText(Path.Combine(m_session.SaveFolder, "BUCKET_DEFAULT.json"), "{\"ftue_first_play_complete\":true," + owned + "}");
            File.WriteAllText(Path.Combine(m_session.SaveFolder, "BUCKET_XP_DATA.json"), "{\"xp_data\":" + xp + "}");
            m_session.Run("frames 30", "tap", "frames 10", "send StartScreen OnChallengesPressed", "frames 10");
        }

        // Level 1 with every ball kept: 40 XP.
        private string WinLevel1(string cup, string ball)
        {
            // The 30 balls entered here match the 30 balls the first test later counts, and the
            // returned log is what callers search for the screen push.
            return m_session.Run("send Level1 Press", "tap", "seconds 1", "enter " + cup + " " + ball + " 30", "enter Finish " + cup,
                "seconds 3.5", "send m_starsWidget OnStarFinished 2", "seconds 1.5");
        }

        private static bool Active(string name)
        {
            // Find throws if the screen or child is absent; activeSelf reports the child's own
            // flag, not whether a parent hides it.
            return Object.FindObjectOfType<XPRewardScreen>().transform.Find(name).gameObject.activeSelf;
        }

        private static string Reward()
        {
            // Any label other than "Neon Balls" is read as blocks_neon, so this is only meaningful
            // when those two items are the candidates.
            return Object.FindObjectOfType<XPRewardScreen>().transform.Find("m_cupName").GetComponent<Text>().text == "Neon Balls" ? "balls_neon" : "blocks_neon";
        }

        [Fact]
        public void ALevelUpRewardIsKeptEquippedAndUsedInTheNextLevel()
        {
            // 520 XP is level 4 at 70/175: the level's 40 XP reach level 5, where "later" shows.
            BootOnMap(520, "balls_neon");
            // The flag is set on the shared settings after boot, so it applies from the next
            // reward screen on.
            SpillzGameSettingsManager.Instance.GetGameSettings().xpSystemSettings.watchVideoToEquip = true;
            Assert.Contains("push XPRewardScreen", WinLevel1("cup_regular(Clone)", "Ball(Clone)"));
            Assert.Equal(5, XPManager.Instance.GetLevel());

            // One item left: no reroll, so the one-screen flow; equipping asks for a video.
            m_session.Run("send XPRewardScreen OnUnlockItemPressed", "seconds 1.5");
            Assert.False(Active("m_rerollButton"));
            Assert.True(Active("m_laterButton"));
            Assert.True(Active("m_equipButtonVideoIcon"));
            // A skipped video equips nothing and leaves the buttons working: equip asks again.
            Assert.DoesNotContain("Equipped", m_session.Run("send XPRewardScreen OnEquipPressed", "ad skipped", "seconds 2.5", "send XPRewardScreen OnEquipPressed"));
            // This answers the video requested by the second equip press.
            string equip = m_session.Run("ad watched", "seconds 1.5");
            Assert.Contains("prize_awarded xp_level=5 product_id=balls_neon equip=1 later_shown=1", equip);
            Assert.Contains("pop XPRewardScreen", equip);
            Assert.True(InventoryItemManager.Instance.HasItem("balls_neon"));
            Assert.True(XPManager.Instance.HasUserHitLevelCap());

            m_session.Run("send GameplayScreen OnGameOverQuitPressed", "seconds 2", "send Level1 Press", "tap", "seconds 1");
            // After quitting and replaying, all 30 balls must spawn from the neon prefab, showing
            // the equipped reward carries into play.
            Assert.Equal(30, Object.FindObjectsOfType<Ball>().Count(b => b.name == "BallNeon(Clone)"));
        }

        [Fact]
        public void ARerollAfterTheVideoDrawsTheOtherItemOnceAndLaterKeepsItUnequipped()
        {
            // Two unowned neon items give two candidates, which is what makes a reroll possible;
            // the win takes the player to level 2.
            BootOnMap(80, "balls_neon", "blocks_neon");
            WinLevel1("cup_regular(Clone)", "Ball(Clone)");
            // The first draw is kept so the reroll can be shown to pick the other item.
            string first = Reward();

            m_session.Run("send XPRewardScreen OnUnlockItemPressed", "seconds 1.5");
            Assert.True(Active("m_rerollButton"));
            Assert.False(Active("m_equipButton"));
            Assert.Contains("showVideo(XPRewardScreen)", m_session.Run("send XPRewardScreen OnRerollPressed", "seconds 1"));
            m_session.Run("ad watched", "seconds 1.5");
            string item = Reward();
            Assert.NotEqual(first, item);
            // A second reroll must not ask for another video, so the reroll is paid once.
            Assert.DoesNotContain("showVideo", m_session.Run("send XPRewardScreen OnRerollPressed", "seconds 1"));

            m_session.Run("send XPRewardScreen OnUnlockItemPressed", "seconds 1.5");
            Assert.False(Active("m_rerollButton"));
            string close = m_session.Run("send XPRewardScreen OnClosePressed", "seconds 1.5");
            Assert.Contains("prize_awarded xp_level=2 product_id=" + item + " equip=0", close);
            Assert.Contains("prize_reroll product_id_new=" + item + " product_id_old=" + first + " equip=0", close);
            Assert.True(InventoryItemManager.Instance.HasItem(item));
            // The category is the clientID prefix, so "balls_neon" checks the balls category.
            Assert.NotEqual(item, InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory(item.Split('_')[0]).clientID);
        }

        [Fact]
        public void ACupEquippedInTheCustomiseScreenIsTheActiveCupOfTheMapAndTheLevels()
        {
            // Everything owned and no XP isolates the cup switch from any reward popup.
            BootOnMap(0);
            WinLevel1("cup_regular(Clone)", "Ball(Clone)");
            // The phone's back button leaves the map alone while the customise screen is over it.
            m_session.Run("send GameplayScreen OnGameOverQuitPressed", "seconds 2", "send ChallengeMapScreen OnFooterPreseed", "back",
                "send CustomiseScreen OnItemPressed cup_star", "send CustomiseScreen OnBackPressed", "frames 2");

            Assert.Equal("cup_star", LevelManager.Instance.GetCurrentCup().Identifier);
            // Both the level manager's current cup and the saved active cup must agree.
            Assert.Equal("cup_star", SpillzSaveManager.Instance.GetActiveCup());
            // The map is rebuilt once, with the star cup's progress; its cell is the equipped one.
            Button[] levels = Object.FindObjectsOfType<Button>().Where(b => b.name == "Level1").ToArray();
            // One Level1 button shows the map was rebuilt once rather than stacked.
            Assert.Single(levels);
            Assert.Equal("1 ", levels[0].GetComponent<Text>().text);
            // Single throws if no cell or several cells are active.
            CupCell equipped = Object.FindObjectsOfType<CupCell>().Single(c => c.GetActive());
            Assert.True(equipped.transform.Find("m_equippedObject").gameObject.activeSelf);
            Assert.Equal("cup_star(Clone)", equipped.GetComponentInChildren<Cup>().name);

            m_session.Run("send Level1 Press", "tap", "seconds 1");
            Assert.NotNull(EngineHost.Find("cup_star(Clone)"));
        }

        [Fact]
        public void WithNothingLeftToUnlockTheRewardScreenStillCloses()
        {
            // With every item owned, the reward screen has nothing to unlock.
            BootOnMap(0);
            bool closed = false;
            ((XPRewardScreen)UI.ScreenManager.Instance.PushScreen("Prefabs/Screens/XPRewardScreen", false)).Config(() => closed = true);
            m_session.Run("seconds 1.5", "send XPRewardScreen OnUnlockItemPressed", "seconds 1.5", "send XPRewardScreen OnClosePressed", "seconds 1.5");
            Assert.True(closed);
        }

        [Fact]
        public void EndlessDoubleXPAfterTheVideoGivesTheRunsXPAgain()
        {
            BootOnMap(0, "balls_neon");
            EndlessOverWidget widget = Object.Instantiate(Resources.Load<EndlessOverWidget>("EndlessOverWidget"));
            // With these arguments the widget grants 44 XP; doubling adds the same 44 again,
            // giving 88.
            widget.Configure(449, 0);
            widget.AnimEventGiveXP();
            Assert.Equal(44, XPManager.Instance.GetXP());
            widget.OnDoubleXPPressed();
            m_session.Run("ad watched");
            Assert.Equal(88, XPManager.Instance.GetXP());
        }

        [Fact]
        public void TheFreePrizeShowsAfterTheSetLevelsAndItsVideoGivesAPrizeEquippedFree()
        {
            BootOnMap(0, "balls_neon");
            Assert.DoesNotContain("Free prize!", m_session.Run("show"));
            // Setting the counter to 5 and reopening the map meets the free prize condition.
            Core.Utils.SaveDataManager.SetInt(BucketGameplay.NUMBER_OF_LEVELS_SINCE_FREE_PRIZE_SHOWN, 5);
            m_session.Run("send ChallengeMapScreen OnBackClicked", "frames 10", "send StartScreen OnChallengesPressed", "frames 10");
            Assert.Contains("Free prize!", m_session.Run("show"));
            // Showing the popup resets the counter to 0.
            Assert.Equal(0, Core.Utils.SaveDataManager.GetInt(BucketGameplay.NUMBER_OF_LEVELS_SINCE_FREE_PRIZE_SHOWN, 0));

            SpillzGameSettingsManager.Instance.GetGameSettings().xpSystemSettings.watchVideoToEquip = true;
            m_session.Run("send m_freePrizePopUp OnWatchPressed", "ad watched", "seconds 1.5", "send XPRewardScreen OnUnlockItemPressed", "seconds 1.5");
            // Although watchVideoToEquip is on, the free prize equips without a video.
            Assert.False(Active("m_equipButtonVideoIcon"));
            Assert.Contains("Equipped balls_neon", m_session.Run("send XPRewardScreen OnEquipPressed", "seconds 1.5"));
        }
    }
}
