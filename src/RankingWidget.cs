using UnityEngine;

/// <summary>
/// Friends' leaderboard on the start screen; its children are the entries.
/// </summary>
public class RankingWidget : MonoBehaviour
{
    public void CleanUp()
    {
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
