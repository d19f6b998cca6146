/*
 * After Configure gives it boss settings, shapes, a target radius and a cup, it counts seconds
 * only while GameplayEvents report that interaction is allowed and the level has not finished.
 * Each time the timer reaches m_smashInterval it resets, moves onto the nearest shape within the
 * radius of the cup and taps it as a smash, then drops it from its list.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Boss of a boss level (one with boss settings): every m_smashInterval seconds it smashes the
/// standing shape nearest the cup within the target area, while shapes may be tapped and until the
/// level finishes.
/// </summary>
public class BossHand : BaseBehaviour
{
    [SerializeField] private float m_smashInterval = 3f;

    private SpillzServerObjects.SpillzLevel.BossSettings m_settings;
    private List<Shape> m_shapes;
    private float m_targetArea;
    private Cup m_cup;
    private float m_timer;
    private bool m_interactionAllowed;
    private bool m_levelFinished;

    public void Configure(SpillzServerObjects.SpillzLevel.BossSettings settings, Shape[] shapes, float bossTargetArea, Cup cup)
    {
        m_settings = settings;
        // Copied, so removing smashed or destroyed shapes leaves the caller's array intact.
        m_shapes = new List<Shape>(shapes);
        m_targetArea = bossTargetArea;
        m_cup = cup;
    }

    public void SetCup(Cup cup)
    {
        m_cup = cup;
    }

    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.SetInteraction += HandleInteraction;
        GameplayEvents.LevelFinished += HandleLevelFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.SetInteraction -= HandleInteraction;
        GameplayEvents.LevelFinished -= HandleLevelFinished;
    }

    private void HandleInteraction(bool allowInteraction)
    {
        m_interactionAllowed = allowInteraction;
    }

    private void HandleLevelFinished()
    {
        m_levelFinished = true;
    }

    protected override void Update()
    {
        base.Update();
        // Paused time is not counted, but the timer keeps its value, so the countdown resumes
        // where it left off.
        if (m_cup == null || m_settings == null || !m_interactionAllowed || m_levelFinished)
        {
            return;
        }
        m_timer += Time.deltaTime;
        if (m_timer < m_smashInterval)
        {
            return;
        }
        m_timer = 0f;
        // Destroyed shapes compare equal to null in Unity and are pruned before measuring.
        m_shapes.RemoveAll(shape => shape == null);
        Shape target = null;
        // Starting from the target radius means only shapes at that distance or closer qualify.
        // With a radius of 5 and shapes 2 and 4 away, the one at 2 is smashed, and on a tie the
        // later shape wins. The timer resets even when no shape qualifies.
        float nearest = m_targetArea;
        foreach (Shape shape in m_shapes)
        {
            float distance = Vector3.Distance(shape.transform.position, m_cup.transform.position);
            if (distance <= nearest)
            {
                nearest = distance;
                target = shape;
            }
        }
        if (target != null)
        {
            transform.position = target.transform.position;
            m_shapes.Remove(target);
            target.Tapped(true);
        }
    }
}
