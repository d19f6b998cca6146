/*
 * Shows every inventory item the player owns as one text block with its localised category, name
 * and client id, and puts an asterisk before the equipped item of each category. Config stores the
 * return callback and fills the text. Pressing an owned item equips it, plays a sound and redraws
 * the list. Back plays a sound, pops this screen and only then runs the stored callback.
 */
using System;
using System.Text;
using Core.Audio;
using Core.Localisation;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the items the player owns per category and equips the one pressed; back returns to the
/// screen that opened it.
/// </summary>
public class CustomiseScreen : UI.Screen
{
    private const string SFX_EQUIP = "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";
    private const string SFX_BACK = "back";

    [SerializeField]
    private Text m_itemsText;

    private Action m_onReturn;

    public void Config(Action onReturn)
    {
        m_onReturn = onReturn;
        ShowItems();
    }

    /// <summary>
    /// An item's button; items the player does not own are ignored.
    /// </summary>
    public void OnItemPressed(string clientID)
    {
        // An unowned id returns before any equip or sound, so the list stays as it was.
        if (!InventoryItemManager.Instance.HasItem(clientID))
        {
            return;
        }
        InventoryItemThemeManager.Instance.EquipItem(InventoryItemManager.Instance.GetInventoryItemWithClientID(clientID));
        AudioManager.Instance.PlayOneShot(SFX_EQUIP);
        ShowItems();
    }

    public void OnBackPressed()
    {
        AudioManager.Instance.PlayOneShot(SFX_BACK);
        ScreenManager.Instance.PopScreen();
        if (m_onReturn != null)
        {
            m_onReturn();
        }
    }

    private void ShowItems()
    {
        InventoryItemThemeManager themes = InventoryItemThemeManager.Instance;
        StringBuilder text = new StringBuilder();
        foreach (InventoryItemAccessor accessor in themes.GetAllAccessors())
        {
            if (InventoryItemManager.Instance.HasItem(accessor.clientID))
            {
                // Compares the category's equipped accessor with this one by reference; with two
                // owned cups, only the one returned for the category gets "* " and the other gets
                // two spaces.
                bool equipped = themes.GetCurrentlyEquippeditemFromCatagory(accessor.category) == accessor;
                text.AppendLine((equipped ? "* " : "  ") + TextManager.Get(accessor.categoryLocalisationKey) + ": "
                    + TextManager.Get(accessor.localisationKey) + " (" + accessor.clientID + ")");
            }
        }
        m_itemsText.text = text.ToString();
    }
}
