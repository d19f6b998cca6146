/*
 * Holds a level's star and unlock thresholds, swaps its placed arena objects for mode-specific
 * prefabs, tracks the level's remaining shapes, and shows a reminder hand over the highest shape
 * when the player stays idle. Configure must run before the shape, star and boss queries, since it
 * fills the settings and the shape list. Pause, shape-press and level-finish events set flags that
 * Update reads each frame. Seconds build up in m_fTimer until the configured delay passes, then a
 * hand appears over a shape, and any press or the end of the hand's prompt removes it and resets
 * the timer.
 */
using Core.Audio;
using Core.Utils;
using SpillzServerObjects;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level : SpillzBaseBehaviour
{
	// Editor Tweaks
	//
	[SerializeField]
	private Transform m_cupSpawn;

	[SerializeField]
	protected int[] m_starRequirement;

	[SerializeField]
	protected int m_unlockRequirement;

	[SerializeField]
	private GameObject m_prefabFtueHand;

	// internal data
	private bool m_paused;
    private bool m_allowBlockSelectionReminder = true;
	/// <summary>
	/// Seconds counted toward the next reminder hand; reset to zero whenever the hand is removed.
	/// </summary>
	private float m_fTimer;
	protected FtueHand m_ftueHand;

	protected SpillzGameSettings m_gameSettings;
	protected SpillzLevel m_settings;
	protected SpillzLevel.BossSettings m_bossSettings;
	private float m_bossTargetArea;
	/// <summary>
	/// Shapes found by Configure, minus those pressed outside FTUE levels; entries can turn null
	/// once their objects are destroyed.
	/// </summary>
	protected List<Shape> m_shapeList;

	protected override void AddEventHandlers()
	{
		base.AddEventHandlers();
		GameplayEvents.GamePaused += HandleGamePaused;
		GameplayEvents.ShapePressed += HandleShapePressed;
		GameplayEvents.LevelFinished += HandleLevelFinished;
	}

	protected override void RemoveEventHandlers()
	{
		base.RemoveEventHandlers();
		GameplayEvents.GamePaused -= HandleGamePaused;
		GameplayEvents.ShapePressed -= HandleShapePressed;
		GameplayEvents.LevelFinished -= HandleLevelFinished;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The list is still null if Configure never ran.
		if ( m_shapeList != null )
		{
			m_shapeList.Clear();
		}
	}

	/// <summary>
	/// With null settings the serialized star and unlock values stay in use. In an FTUE level
	/// nothing is swapped.
	/// </summary>
	public virtual void Configure(SpillzGameSettings gameSettings, SpillzLevel settings, bool isFtue = false, bool isAR = false)
	{
		this.m_gameSettings = gameSettings;

		if(settings != null)
        {
			this.m_settings = settings;
			this.m_bossSettings = settings.bossSettings;

			this.m_starRequirement = settings.starThresholds;
			this.m_unlockRequirement = settings.starPlayRequirement;
		}

		if (!isFtue)
        {
			// Each child arena object whose GetPrefab returns a prefab for this mode is replaced
			// by a clone under this transform, with the same sibling index, position and rotation;
			// objects returning null stay as placed.
			ArenaObject[] arenaObjects = GetComponentsInChildren<ArenaObject>();
			for (int i = 0; i < arenaObjects.Length; ++i)
			{
				ArenaObject prefab = arenaObjects[i].GetPrefab(isAR, false);
				if (prefab != null)
				{
					int sibling = arenaObjects[i].transform.GetSiblingIndex();
					ArenaObject clone = Instantiate(prefab, transform, false);
					clone.transform.SetSiblingIndex(sibling);

					clone.transform.position = arenaObjects[i].transform.position;
					clone.transform.rotation = arenaObjects[i].transform.rotation;
					// DestroyImmediate removes the replaced object right away, so
					// FindObjectsOfType below doesn't collect it; a deferred Destroy would leave
					// it alive until the frame ends.
					DestroyImmediate(arenaObjects[i].gameObject);
				}
			}
		}

		// FindObjectsOfType searches every active Shape in the scene, not only this level's
		// children.
		m_shapeList = new List<Shape>(FindObjectsOfType<Shape>());
	}

	public Shape[] GetShapes()
	{
		return m_shapeList.ToArray();
	}

	public SpillzLevel.BossSettings GetBossSettings()
	{
		return m_bossSettings;
	}

	public bool IsBossLevel()
	{
		if (m_settings == null)
			return false;
		return m_settings.levelType == "boss";
	}

	public float GetBossArea()
	{
		return m_gameSettings.gamePlaySettings.bossTargetZone;
	}

	public Transform GetCupContainer()
	{
		return m_cupSpawn;
	}

	private void HandleGamePaused(bool paused)
	{
		m_paused = paused;
	}

	protected virtual void HandleShapePressed(Shape shapePressed)
	{
		// In FTUE levels pressed shapes stay in the list; the hand is removed on every press, even
		// for a null shape.
		if (shapePressed != null && !LevelManager.Instance.CurrentLevelIsFTUE() && m_shapeList.Contains(shapePressed))
		{
			m_shapeList.Remove(shapePressed);
		}

		RemoveFtueHand();
    }

	private void HandleLevelFinished()
	{
		m_allowBlockSelectionReminder = false;
	}

	protected void RemoveFtueHand()
	{
		m_fTimer = 0;
		if( m_ftueHand != null )
        {
			Destroy(m_ftueHand.gameObject);
			m_ftueHand = null;
        }
	}

	public int GetStarRequirement(int star)
	{
		// A star index past the array yields 0 rather than throwing.
		if (star < m_starRequirement.Length)
		{
			return m_starRequirement[star];
		}

		return 0;
	}

	public int GetStarReward(int balls)
	{
		// With thresholds [10, 20, 30] and 25 balls, 10 and 20 are met and 30 > 25 returns 2; 30
		// or more balls returns 3.
		for (int i = 0; i < m_starRequirement.Length; ++i)
		{
			if (m_starRequirement[i] > balls)
			{
				return i;
			}
		}
		return m_starRequirement.Length;
	}

	protected virtual bool AllowSelectBlockReminderHand()
	{
		return m_allowBlockSelectionReminder;
	}

	protected override void Update()
	{
		base.Update();
		// reminder hand persists
		if (!IsBossLevel() && !m_paused && AllowSelectBlockReminderHand() && m_ftueHand == null && m_prefabFtueHand != null)
		{
			m_fTimer += Time.deltaTime;
			if (m_fTimer > m_gameSettings.gamePlaySettings.timeDelayShowSmashShapeHint)
			{
				ShowSmashShapeHint();
			}
		}
	}

	public int GetUnlockRequirement()
	{
		return m_unlockRequirement;
	}

	public Shape GetShapeToInciteSmash()
	{
		Shape shape = null;
		// Picks the shape with the greatest world y; null entries are skipped and on a tie the
		// earlier shape is kept.
		float closestApproach = -9999999f;
		foreach (Shape s in m_shapeList)
        {
			if (s != null && s.transform.position.y > closestApproach)
			{
				closestApproach = s.transform.position.y;
				shape = s;
			}
		}
		return shape;
	}

	private void ShowSmashShapeHint()
	{
		Shape shape = GetShapeToInciteSmash();
		if ( shape != null )
        {
			CreateFtueHand();
			m_ftueHand.SetPosition(shape.transform.position);
			// FtueHandFinished removes the hand when the prompt ends, which also restarts the idle
			// countdown.
			m_ftueHand.ShowAsTakeGoPrompt(FtueHandFinished);
		}

	}

	protected void CreateFtueHand()
	{
		if (m_ftueHand == null)
		{
			GameObject ftueObject = Instantiate(m_prefabFtueHand);
			ftueObject.transform.SetParent(transform, false);
			m_ftueHand = ftueObject.GetComponent<FtueHand>();
		}
	}

	private void FtueHandFinished()
	{
		RemoveFtueHand();
	}
}
