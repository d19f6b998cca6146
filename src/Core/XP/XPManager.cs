using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace Core.XP
{
    /// <summary>
    /// The player's XP and level (from 1). Level L needs XP_FIRST_LEVEL + XP_PER_LEVEL * (L - 1)
    /// XP to reach L + 1. Each level-up rewards one item the player does not own, so the level cap
    /// is reached when nothing is left to unlock. The total is saved under BucketXpData.XP_DATA.
    /// </summary>
    public class XPManager : MonoSingleton<XPManager>
    {
        private const int XP_FIRST_LEVEL = 100;
        private const int XP_PER_LEVEL = 25;

        private static int XPToLevelUpFrom(int level)
        {
            return XP_FIRST_LEVEL + XP_PER_LEVEL * (level - 1);
        }

        private void GetLevelAndXP(out int level, out int xpInLevel)
        {
            level = 1;
            xpInLevel = SaveDataManager.GetInt(BucketXpData.XP_DATA, 0);
            while (xpInLevel >= XPToLevelUpFrom(level))
            {
                xpInLevel -= XPToLevelUpFrom(level);
                ++level;
            }
        }

        public int GetLevel()
        {
            GetLevelAndXP(out int level, out int xp);
            return level;
        }

        /// <summary>
        /// XP gained within the current level.
        /// </summary>
        public int GetXP()
        {
            GetLevelAndXP(out int level, out int xp);
            return xp;
        }

        /// <summary>
        /// XP the current level needs in all to reach the next one.
        /// </summary>
        public int GetXPForNextLevel()
        {
            return XPToLevelUpFrom(GetLevel());
        }

        public bool WillLevelUp(int xp)
        {
            return !HasUserHitLevelCap() && GetXP() + xp >= GetXPForNextLevel();
        }

        public void GiveXP(int xp)
        {
            if (xp <= 0 || HasUserHitLevelCap())
            {
                return;
            }
            SaveDataManager.SetInt(BucketXpData.XP_DATA, SaveDataManager.GetInt(BucketXpData.XP_DATA, 0) + xp);
            Debug.Log("XP +" + xp + ": level " + GetLevel() + ", " + GetXP() + "/" + GetXPForNextLevel());
        }

        public bool HasUserHitLevelCap()
        {
            return HasUnlockedAllItems();
        }

        public int NumberOfItemsLeftToUnlock()
        {
            return InventoryItemManager.Instance.GetItemsNotOwned().Count;
        }

        public bool HasUnlockedAllItems()
        {
            return NumberOfItemsLeftToUnlock() == 0;
        }

        /// <summary>
        /// Draws an item the player does not own, weighted by rarity; excludeClientId (the reward
        /// being rerolled) is left out. Null when nothing is left.
        /// </summary>
        public EvrarioObjects.InventoryItem CalculateItemToUnlock(string excludeClientId = null, bool isReroll = false)
        {
            List<EvrarioObjects.InventoryItem> candidates = InventoryItemManager.Instance.GetItemsNotOwned();
            candidates.RemoveAll(i => i.clientID == excludeClientId);
            int totalWeight = 0;
            foreach (EvrarioObjects.InventoryItem item in candidates)
            {
                totalWeight += GetWeight(item);
            }
            int pick = Random.Range(0, totalWeight);
            foreach (EvrarioObjects.InventoryItem item in candidates)
            {
                pick -= GetWeight(item);
                if (pick < 0)
                {
                    return item;
                }
            }
            return null;
        }

        private static int GetWeight(EvrarioObjects.InventoryItem item)
        {
            ItemRarity rarity = InventoryItemManager.Instance.GetInventoryItemRarietyWithClientID(item.clientID);
            return rarity == null ? 1 : Mathf.Max(1, rarity.weight);
        }
    }
}
