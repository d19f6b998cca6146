/*
 * Represents a tappable block in the arena. A tap, when not paused and selection is allowed,
 * reports the press, tells its block, and removes the shape with an explosion, a sound and a light
 * haptic. Awake caches the physics components, makes pins kinematic, applies the shared shape
 * physics material and subscribes to pause and interaction events, whose flags OnMouseDown checks.
 * Collisions with anything other than a ball or a cup pick a hit sound by impact speed, debounced
 * across all shapes.
 */
using Core.Audio;
using Core.Utils;
using SpillzServerObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shape : ArenaObject
{
	[SerializeField]
	bool m_pin;

	private const float DEBOUNCE_TIMEOUT = 0.1f;
	public const float IMPACT_SPEED_MODIFIER_FOR_AR = 0.6f;

	// This must match what's in AudioResources - 5 impact sounds each with 3 variations
    private string[,] shapeCollisionSFX =
		{
			  { "blockHit1A", "blockHit1B", "blockHit1C" }
			, { "blockHit2A", "blockHit2B", "blockHit2C" }
			, { "blockHit3A", "blockHit3B", "blockHit3C" }
			, { "blockHit4A", "blockHit4B", "blockHit4C" }
			, { "blockHit5A", "blockHit5B", "blockHit5C" }
		};
	/// <summary>
	/// Impact speeds below MIN play nothing; speeds at MAX and above use the loudest row.
	/// </summary>
	private const float MIN_IMPACT_FOR_SHAPE_SFX = 2f;
	private const float MAX_IMPACT_FOR_SHAPE_SFX = 8f;

	private string[] shapeDisappearsSFX = { "blockDisappears1", "blockDisappears2", "blockDisappears3" };

	ParticleSystem m_explosion;
	MeshRenderer m_renderer;
	Collider[] m_colliders;
	Rigidbody m_rigidBody;
    Rigidbody2D m_rigidBody2D;
    bool m_paused;
	/// <summary>
	/// Set both by the SetInteraction event and by SetSelectionAllowed; whichever ran last decides.
	/// </summary>
	bool m_selectionAllowed = true;

	public bool IsPin()
    {
		return m_pin;
    }

	protected override void Awake()
	{
		m_explosion = GetComponentInChildren<ParticleSystem>();
		m_renderer = GetComponent<MeshRenderer>();
		m_rigidBody = GetComponent<Rigidbody>();
        m_rigidBody2D = GetComponent<Rigidbody2D>();
        m_colliders = GetComponents<Collider>();

        // A pin's 2D body is kinematic, so forces and gravity don't move it.
        if ( m_pin && m_rigidBody2D != null )
        {
            m_rigidBody2D.isKinematic = true;
        }

        foreach (Collider c in m_colliders )
        {
			c.material = SpillzAR.Instance.ShapePhysicsMaterial();
        }

		GameplayEvents.GamePaused += HandleGamePaused;
		GameplayEvents.SetInteraction += HandleInteraction;
	}

	/// <summary>
	/// Unsubscribes the handlers added in Awake so a destroyed shape no longer receives events.
	/// </summary>
	protected override void OnDestroy()
	{
		GameplayEvents.GamePaused -= HandleGamePaused;
		GameplayEvents.SetInteraction -= HandleInteraction;
	}

	void HandleGamePaused(bool paused)
	{
		m_paused = paused;
	}

	void HandleInteraction(bool allowInteraction)
	{
		m_selectionAllowed = allowInteraction;
	}

	public void SetSelectionAllowed(bool allowed)
    {
		m_selectionAllowed = allowed;
    }

	/// <summary>
	/// Removes the shape silently, unlike Tapped: no ShapePressed event, effect, sound or haptic.
	/// </summary>
	public void KillShape( )
    {
		if( m_block != null )
        {
			m_block.ShapeDestoryed(this);
        }

		for (int i = 0; i < m_colliders.Length; ++i)
        {
			Destroy(m_colliders[i]);
        }

		Destroy(m_rigidBody);

		Destroy(gameObject);
    }

	public void OnMouseDown()
	{
		
		if (!m_paused && m_selectionAllowed )
		{
			Tapped();
		}
	}

	public void Tapped( bool byBoss = false )
    {
		if (m_block != null)
        {
			m_block.ShapeDestoryed(this);
        }

		// A boss-triggered tap doesn't raise ShapePressed, so listeners such as Level and PowerUps
		// don't react to it.
		if (!byBoss)
		{
			GameplayEvents.SendShapePressedEvent(this);
		}
		Die();
    }

	IEnumerator WaitAndDestroy()
	{
		while (m_explosion.IsAlive())
		{
			yield return null;
		}
		Destroy(gameObject);
	}

	protected virtual void Die()
	{
		// With an explosion child, the shape is hidden and loses its colliders and rigidbody at
		// once so nothing else hits it; it is destroyed only after the particles finish.
		if (m_explosion != null && m_renderer != null && m_colliders != null)
		{
			m_renderer.enabled = false;
			m_explosion.gameObject.SetActive(true);
			for (int i = 0; i < m_colliders.Length; ++i)
			{
				Destroy(m_colliders[i]);
			}

			Destroy(m_rigidBody);

			StartCoroutine(WaitAndDestroy());
		}
		else
		{
			// Otherwise a VFX prefab from Resources is spawned at this position under the same
			// parent, and the shape is destroyed right away.
			GameObject obj = Resources.Load("VFX") as GameObject;
			GameObject go = Instantiate(obj, gameObject.transform.parent, false);
			go.transform.position = gameObject.transform.position;

			Destroy(gameObject);
		}

		// Play block disappear sound
		AudioManager.Instance.PlayOneShot(shapeDisappearsSFX[UnityEngine.Random.Range(0, shapeDisappearsSFX.Length)], (int)AudioManager.AudioChannel.GamePlay2D, 1f);

		HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
	}

    private void OnCollisionEnter2D(Collision2D col)
    {
		if (col.gameObject.GetComponent<Ball>() != null || col.gameObject.GetComponent<Cup>() != null)
        {
			return;
        }

		float mag = col.relativeVelocity.magnitude;
		CollisionSFX(mag);
    }

	private void OnCollisionEnter(Collision col)
    {
		if (col.gameObject.GetComponent<Ball>() != null || col.gameObject.GetComponent<Cup>() != null )
		{
			return;
		}

		float mag = col.relativeVelocity.magnitude;
		// 3D impacts are scaled by 0.6 before a sound is chosen.
		CollisionSFX(mag * IMPACT_SPEED_MODIFIER_FOR_AR);
	}

	private void CollisionSFX(float mag)
    {
		if( mag < MIN_IMPACT_FOR_SHAPE_SFX ) { return; }

		// decide volume level 0 - 4 but scaled between the min and max sound determined by impact velocity
		int numImpactSFX = 5;
		// Maps speeds 2 to 8 onto rows 0 to 4: speed 5 gives 5*3/6 = 2.5, truncated to row 2;
		// speed 8 gives 5, clamped below to row 4.
		int sfxLevel = (int)(numImpactSFX * (mag - MIN_IMPACT_FOR_SHAPE_SFX) / (MAX_IMPACT_FOR_SHAPE_SFX - MIN_IMPACT_FOR_SHAPE_SFX)); 

		if( sfxLevel >= numImpactSFX )
        {
			sfxLevel = numImpactSFX - 1;
        }
		// decide sub variation 0 - 2
		int impactSFXVariation = UnityEngine.Random.Range(0, 3);

		// Random.Range with ints excludes the upper bound, so the column is 0 to 2.
		string sfx = shapeCollisionSFX[sfxLevel, impactSFXVariation];

		PlaySoundWithDebounce(sfx);
	}

	/// <summary>
	/// Static, so the 0.1 s debounce is shared by every shape: a hit within that window of any
	/// shape's last hit sound is dropped.
	/// </summary>
	private static float m_timeOfLastSFX;
	private void PlaySoundWithDebounce(string sfxName)
    {
		if ( Time.timeSinceLevelLoad - m_timeOfLastSFX < DEBOUNCE_TIMEOUT)
        {
			// debounce this sound
			return;
        }

		m_timeOfLastSFX = Time.timeSinceLevelLoad;

		// Play block hit sound
		AudioManager.Instance.PlayOneShot(sfxName, (int)AudioManager.AudioChannel.GamePlay3D, 1f);
	}
}
