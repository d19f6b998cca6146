/*
 * Shape that spawns an explosion effect when it dies, before the base death logic runs. The effect
 * is placed under the shape's parent at the shape's position. It is configured from the server
 * gameplay settings and the shape's rect area.
 */
using UnityEngine;
using Core.Utils;

public class ExplodingShape : Shape
{
    #region Variables

    /// <summary>
    /// If left unset, dying produces no effect.
    /// </summary>
    [SerializeField] private ExplosionVFX m_vfxPrefab = null;

    private float m_explosionRadius;
    private float m_explosionLifeTime;
    private float m_explosionForce;
    
    #endregion

    #region Overrides
    protected override void Die() 
    {
        MakeExplosionVFX();
        base.Die();
    }
    #endregion

    #region Utils
    private void MakeExplosionVFX ()
    {
        if (m_vfxPrefab != null)
        {
            // Parented beside the shape without keeping world position, so the world position is
            // set explicitly on the next line.
            ExplosionVFX explosionVFX = Instantiate(m_vfxPrefab, transform.parent, false);
            explosionVFX.transform.position = transform.position;

            SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings ();
            SpillzServerObjects.SpillzGameSettings.GamePlaySettings gamePlaySettings = gameSettings.gamePlaySettings;

            // Read from settings on each explosion, not cached at start.
            m_explosionRadius = gamePlaySettings.explosionVFXRadius;
            m_explosionLifeTime = gamePlaySettings.explosionVFXLifetime;
            m_explosionForce = gamePlaySettings.explosionVFXForce;

            // The cast requires a RectTransform; the area is width times height, so a 100 by 50
            // rect gives 5000.
            Rect rect = ((RectTransform)transform).rect;
            // The radius setting is passed as deltaSize, the amount added to the effect's scale.
            explosionVFX.Initialize (m_explosionRadius, m_explosionLifeTime, m_explosionForce, rect.width * rect.height);
        }
    }
    #endregion
}
