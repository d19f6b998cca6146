/*
 * Tests that XP paid out by the stars widget raises XP and level, and that a theme picked on the
 * customise screen only reaches the ball spawner and arena object once the item is owned. They
 * also check that the unlock reward never picks an owned or excluded item, and that XP stops once
 * everything is unlocked. xUnit builds a new instance for each test, so the constructor gives
 * every test its own uniquely named folder and hands it to EngineHost.Reset before any prefab is
 * loaded. Resources are then loaded and instantiated, and frames or seconds are run through
 * EngineHost before state is read from the singletons.
 */
using System;
using System.IO;
using Core.XP;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Puts this class in the same named collection as the tutorial and UI test classes, which also
    /// drive the engine.
    /// </summary>
    [Collection("Engine")]
    public class InventoryTests
    {
        public InventoryTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "inventory-tests-" + Guid.NewGuid().ToString("N"));
            // The folder exists before Reset is given it; the UI tests pass Reset a folder they
            // never create.
            Directory.CreateDirectory(folder);
            EngineHost.Reset(folder);
        }

        [Fact]
        public void XPFromStarsWidgetRaisesXPAndLevel()
        {
            // The cup is chosen before the widget is created and before its first frame runs.
            LevelManager.Instance.SetCurrentCup(Resources.Load<Cup>("Prefabs/Cups/cup_regular"));
            StarsWidget stars = Object.Instantiate(Resources.Load<StarsWidget>("StarsWidget"));
            // One frame lets the widget finish starting up; nothing has been awarded yet, so the
            // level is still 1.
            EngineHost.RunFrames(1);
            Assert.Equal(1, XPManager.Instance.GetLevel());

            // 150 balls left: 160 XP; level 1 needs 100, so level 2 with 60 of 125.
            stars.SetNumStars(150);
            // Two seconds of frames give the award time to be paid into XPManager before it is
            // read.
            EngineHost.RunSeconds(2f);

            Assert.Equal(2, XPManager.Instance.GetLevel());
            Assert.Equal(60, XPManager.Instance.GetXP());
            Assert.Equal(125, XPManager.Instance.GetXPForNextLevel());
            // 60 + 64 = 124 falls short of the 125 needed, while 60 + 65 = 125 reaches it exactly,
            // so an exact hit counts as a level-up.
            Assert.False(XPManager.Instance.WillLevelUp(64));
            Assert.True(XPManager.Instance.WillLevelUp(65));
        }

        [Fact]
        public void UnlockedThemeIsWhatBallSpawnerAndArenaObjectPick()
        {
            LevelManager.Instance.SetGameMode(LevelManager.GameMode.ENDLESS);
            BallSpawner spawner = Object.Instantiate(Resources.Load<BallSpawner>("BallSpawner"));
            ArenaObject circle = Object.Instantiate(Resources.Load<ArenaObject>("ArenaObject"));
            CustomiseScreen customise = Object.Instantiate(Resources.Load<CustomiseScreen>("CustomiseScreen"));
            customise.Config(null);
            // Before any choice, the spawner hands out the plain ball prefab and the arena object
            // has no themed prefab.
            Assert.Same(Resources.Load<GameObject>("Prefabs/Balls/Ball"), spawner.GetBallType());
            Assert.Null(circle.GetPrefab(false));

            // These two items are not owned yet, so pressing them leaves the ball type unchanged,
            // as the next assertion shows.
            customise.OnItemPressed("balls_neon");
            customise.OnItemPressed("blocks_neon");
            Assert.Same(Resources.Load<GameObject>("Prefabs/Balls/Ball"), spawner.GetBallType());

            foreach (string clientID in new[] { "balls_neon", "blocks_neon" })
            {
                // Each item is granted by its code through a GET inventory transaction and then
                // pressed again, which now selects it.
                KangaObjects.InventoryItem item = InventoryItemManager.Instance.GetInventoryItemWithClientID(clientID);
                Kanga.MutationHistoryManager.Instance.DoInventoryTransaction(item.code, Evrario.Market.InventoryEvents.GET);
                customise.OnItemPressed(clientID);
            }

            // Both pickers now follow the owned theme: the neon ball for the spawner, and the big
            // neon circle's ArenaObject for the circle.
            Assert.Same(Resources.Load<GameObject>("Prefabs/Themes/Balls/BallNeon"), spawner.GetBallType());
            Assert.Same(Resources.Load<GameObject>("Prefabs/Themes/Blocks/Neon/ShapeCircleBig").GetComponent<ArenaObject>(), circle.GetPrefab(false));
        }

        [Fact]
        public void RewardIsNeverOwnedOrExcludedAndXPStopsWhenAllIsUnlocked()
        {
            // Twenty draws, each checked separately: the result must never be the excluded ID
            // passed in, and never an item the player already holds.
            for (int i = 0; i < 20; ++i)
            {
                EvrarioObjects.InventoryItem item = XPManager.Instance.CalculateItemToUnlock("cup_star", true);
                Assert.NotEqual("cup_star", item.clientID);
                Assert.False(InventoryItemManager.Instance.HasItem(item.clientID));
            }

            // Unlocks the whole inventory through the debugging component, so no reward is left to
            // give.
            new GameObject("DebuggingGUI").AddComponent<DebuggingGUI>().UnlockAllItems();

            Assert.True(XPManager.Instance.HasUserHitLevelCap());
            Assert.Null(XPManager.Instance.CalculateItemToUnlock());
            // With nothing left to unlock, 500 XP is not counted and the level stays at 1.
            XPManager.Instance.GiveXP(500);
            Assert.Equal(1, XPManager.Instance.GetLevel());
        }
    }
}
