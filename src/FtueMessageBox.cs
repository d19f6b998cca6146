using System;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial message box; closing it runs the callback it was given.
/// </summary>
public class FtueMessageBox : BaseBehaviour
{
    [SerializeField] private Text m_text;

    private Action m_onClosed;

    public void Initialise(string message, bool unused, Action onClosed)
    {
        m_text.text = message;
        m_onClosed = onClosed;
    }

    public void OnClosePressed()
    {
        m_onClosed?.Invoke();
    }
}
