using System;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Base of the popups. ShowPopup places one on the current screen; Close destroys it (or hides one
/// that was placed in a prefab) and reports the pressed button, if any, to the ShowPopup caller.
/// </summary>
public class PopupBase : MonoBehaviour
{
    private Action<int> m_onButton;
    private bool m_shown;
    private int m_pressedButton = -1;

    public static T ShowPopup<T>(string resourcePath, Action<int> onButton = null) where T : PopupBase
    {
        GameObject prefab = Resources.Load<GameObject>(resourcePath);
        UI.Screen screen = MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen();
        GameObject popupObject = screen != null ? Instantiate(prefab, screen.transform, false) : Instantiate(prefab);
        popupObject.name = prefab.name;
        T popup = popupObject.GetComponent<T>();
        popup.m_shown = true;
        popup.m_onButton = onButton;
        Debug.Log("[Popups] show " + prefab.name);
        return popup;
    }

    public static bool IsTherePopupActive()
    {
        return FindObjectsOfType<PopupBase>().Length > 0;
    }

    protected virtual void Start()
    {
    }

    protected void CloseWithButton(int button)
    {
        m_pressedButton = button;
        Close();
    }

    public void Close()
    {
        Debug.Log("[Popups] close " + name + (m_pressedButton >= 0 ? " (button " + m_pressedButton + ")" : ""));
        if (m_shown)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
        Action<int> onButton = m_onButton;
        m_onButton = null;
        if (onButton != null && m_pressedButton >= 0)
        {
            onButton(m_pressedButton);
        }
    }
}
