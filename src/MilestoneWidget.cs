using Core.Utils;
using KangaObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Endless marker at a score's distance with a name; the personal best or the leader is highlighted.
/// </summary>
public class MilestoneWidget : BaseBehaviour
{
    [SerializeField] private Text m_nameText;
    [SerializeField] private Text m_distanceText;
    [SerializeField] private GameObject m_highlight;

    private int m_distance;

    public void Configure(HighScoreObject score, bool isFirst)
    {
        Configure(score.score, score.name, isFirst);
    }

    public void Configure(int distance, string name, bool highlight)
    {
        m_distance = distance;
        m_nameText.text = name;
        m_distanceText.text = distance + "m";
        m_highlight.SetActive(highlight);
    }

    public int GetDistance()
    {
        return m_distance;
    }
}
