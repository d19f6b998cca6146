using UI;
using UnityEngine;

/// <summary>
/// Spout that pours balls into the cup from above; Die plays its exit and hides it.
/// </summary>
public class CentralSpout : Spout
{
    protected const string ANIM_TOPSPOUTIN = "TopSpoutIn";
    protected const string ANIM_TOPSPOUTOUT = "TopSpoutOut";

    [SerializeField] protected GameObject m_spoutContainer;
    [SerializeField] protected UIAnimator m_spoutObject;

    protected BallSpawner m_ballSpawner;
    protected bool m_isDisplaying;

    public void Configure(SpillzServerObjects.SpillzGameSettings settings, BallSpawner spawner)
    {
        m_gameSettings = settings;
        m_ballSpawner = spawner;
        m_spoutContainer.SetActive(false);
    }

    public void Die()
    {
        m_spoutObject.PlayAnimation(ANIM_TOPSPOUTOUT, () => m_spoutContainer.SetActive(false));
    }
}
