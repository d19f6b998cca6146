using Core.Utils;
using UnityEngine;

namespace Evrario.Market
{
    /// <summary>
    /// Applies inventory mutations (an item obtained) to the player's inventory.
    /// </summary>
    public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
    {
        public void DoInventoryTransaction(string code, int type)
        {
            if (type != InventoryEvents.GET)
            {
                Debug.LogWarning("Unknown inventory transaction type " + type + " for " + code);
                return;
            }
            InventoryItemManager.Instance.AddItem(code);
        }
    }
}
