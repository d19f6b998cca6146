/*
 * Sets the question's texts and maps the two handlers to button indexes 0 and 1 through
 * CloseWithButton. CloseWithButton closes the popup and reports the index to the ShowPopup caller.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Question with yes (button 0) and no (button 1). Null labels keep the prefab's own.
/// </summary>
public class PopupYesNo : PopupBase
{
    [SerializeField] private Text m_title;
    [SerializeField] private Text m_message;
    [SerializeField] private Text m_yesLabel;
    [SerializeField] private Text m_noLabel;

    public void Init(string title, string message, string yesLabel, string noLabel)
    {
        m_title.text = title;
        m_message.text = message;
        // Title and message are always set; only the two labels can keep the prefab's text.
        if (yesLabel != null)
        {
            m_yesLabel.text = yesLabel;
        }
        if (noLabel != null)
        {
            m_noLabel.text = noLabel;
        }
    }

    public void OnYesPressed()
    {
        CloseWithButton(0);
    }

    public void OnNoPressed()
    {
        CloseWithButton(1);
    }
}
