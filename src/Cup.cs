/*
 * Tracks which balls are inside the cup through its 2D trigger and toggles the lid. It applies the
 * low-gravity power-up to balls as they enter and undoes it as they leave. GetNumBallsInCup drops
 * destroyed balls before counting. Product and theme details come from the cup's identifier:
 * GetDetails matches it against theme accessors, and GetProduct builds an enum name from it.
 */
using System;
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The falling cup: counts the balls inside it from its trigger, spawns its balls, and carries the
/// lid and low-gravity power-ups.
/// </summary>
public class Cup : BaseBehaviour
{
    private const string BALL_TAG = "Ball";
    private const float LOW_GRAVITY_SCALE = 0.3f;
    private const float LOW_GRAVITY_DRAG = 1f;

    [SerializeField] private string m_identifier;
    [SerializeField] private BallSpawner m_ballSpawner;
    [SerializeField] private GameObject m_lid;

    private readonly HashSet<Ball> m_balls = new HashSet<Ball>();
    private bool m_lowGravity;

    public string Identifier => m_identifier;

    public void Configure(Transform anchor)
    {
        m_lid.SetActive(false);
        m_ballSpawner.Configure(anchor);
    }

    public BallSpawner GetBallSpawner()
    {
        return m_ballSpawner;
    }

    public int GetNumBallsInCup()
    {
        // Destroyed Unity objects compare equal to null, so this prunes balls destroyed while
        // inside the cup, which never raise a trigger exit.
        m_balls.RemoveWhere(ball => ball == null);
        return m_balls.Count;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Ball ball = other.GetComponent<Ball>();
        // Add returns false when the ball is already counted, so a second enter from another
        // collider on the same ball does not call InTheCup again.
        if (other.tag == BALL_TAG && ball != null && m_balls.Add(ball))
        {
            ball.InTheCup();
            if (m_lowGravity)
            {
                ball.SetGravityScale(LOW_GRAVITY_SCALE, LOW_GRAVITY_DRAG);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Ball ball = other.GetComponent<Ball>();
        if (ball != null && m_balls.Remove(ball))
        {
            ball.OutOfTheCup();
            ball.RestoreGravityScale();
        }
    }

    /// <summary>
    /// The cup's theme item, matched by client id.
    /// </summary>
    public SpillzInventoryItemAccessor GetDetails()
    {
        foreach (InventoryItemAccessor item in MonoSingleton<InventoryItemThemeManager>.Instance.GetAllAccessors())
        {
            if (item.clientID == m_identifier)
            {
                return item as SpillzInventoryItemAccessor;
            }
        }
        return null;
    }

    public CupProductDetails GetCupProductDetails()
    {
        SpillzInventoryItemAccessor details = GetDetails();
        return details != null ? details.productDetails : null;
    }

    /// <summary>
    /// The cup's SpillzProducts.Product value ("cup_slim_jim" is CUP_SLIMJIM), -1 when it has none.
    /// </summary>
    public int GetProduct()
    {
        SpillzProducts.Product product;
        // Example: "cup_slim_jim" drops everything up to the first underscore to give "slim_jim",
        // removes the underscores to give "slimjim", then upper-cases and prefixes it to give
        // "CUP_SLIMJIM". With no underscore IndexOf returns -1, so the whole identifier is used.
        string name = "CUP_" + m_identifier.Substring(m_identifier.IndexOf('_') + 1).Replace("_", string.Empty).ToUpperInvariant();
        return Enum.TryParse(name, out product) ? (int)product : -1;
    }

    public void ActivateLid()
    {
        m_lid.SetActive(true);
    }

    public void StartLidTimer(int seconds)
    {
        // Hides the lid after the delay through BaseBehaviour.Invoke. Calling this again starts a
        // second, independent timer rather than resetting the first.
        Invoke(() => m_lid.SetActive(false), seconds);
    }

    public void ActivateLowGravity()
    {
        m_lowGravity = true;
        foreach (Ball ball in m_balls)
        {
            if (ball != null)
            {
                ball.SetGravityScale(LOW_GRAVITY_SCALE, LOW_GRAVITY_DRAG);
            }
        }
    }

    public void CancelLowGravity()
    {
        m_lowGravity = false;
        foreach (Ball ball in m_balls)
        {
            if (ball != null)
            {
                ball.RestoreGravityScale();
            }
        }
    }
}
