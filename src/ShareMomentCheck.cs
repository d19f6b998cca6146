using System;
using SpillzServerObjects;
using UnityEngine;
using Evrario.Utils;
using Random = System.Random;

/// <summary>
/// Keeps a ring buffer of ball counts and flags a capture when the count changes by more than the
/// trigger across the buffer window.
/// </summary>
public class ShareMomentCheck
{
	// Members
	//--------------------------------------------------------------------------
	private int[] m_ballsHistory;
	private int m_index;
	private int m_ballsLost;
	private int m_numBallsTrigger;
	private int m_delayFrames;
	private bool m_enoughData;
	
	//--------------------------------------------------------------------------
    public void Init()
	{
		SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
		m_delayFrames = gameSettings.shareMomentSettings.delayFrames;
		m_numBallsTrigger = gameSettings.shareMomentSettings.lostBalls;
		int inFrames = gameSettings.shareMomentSettings.inFrames;

		// The buffer holds inFrames plus delayFrames samples; if both are zero, Update does
		// nothing and no capture ever triggers.
		m_ballsHistory = new int[inFrames+m_delayFrames];	
		m_ballsLost = 0;
	}

	//--------------------------------------------------------------------------
	public void Update(int numBalls)
	{
		if(m_ballsHistory.Length > 0)
		{
			m_ballsHistory[m_index] = numBalls;

			int prevIndex = m_index;
			m_index++;
			if(m_index==m_ballsHistory.Length)
			{
				m_enoughData = true;
				m_index = 0;
			}

			// Until the buffer has filled once, the difference is forced to zero, so early frames
			// never trigger.
			if(m_enoughData)
			{
				int delayedIndex = prevIndex - m_delayFrames;
				if(delayedIndex < 0)
				{
					delayedIndex += m_ballsHistory.Length;
				}
				
				int endIndex = m_index;

				// endIndex now points at the oldest sample; e.g. a length of 10, a delay of 2 and
				// prevIndex 1 give delayedIndex 9 and compare it against slot 2.
				m_ballsLost = m_ballsHistory[endIndex] - m_ballsHistory[delayedIndex];
			}
			else
			{
				m_ballsLost = 0;
			}
		}
	}

	//--------------------------------------------------------------------------
	public bool ShouldCaptureScreen()
	{
		// Strictly greater, so losing exactly the trigger number does not capture.
		if(m_ballsLost>m_numBallsTrigger)
		{
			return true;
		}

		return false;
	}
}
