using UnityEngine;

/// <summary>
/// Popup offering to share the level's snapshot; gameplay only keeps and destroys it.
/// </summary>
public class PopupShareMomentSpillz : MonoBehaviour
{
}
