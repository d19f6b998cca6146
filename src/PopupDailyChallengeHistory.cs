/*
 * Popup that shows the player's saved daily challenge records: on Start it reads five integers
 * from SaveDataManager and writes each to its text field, with a dash for any value that was never
 * saved.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupDailyChallengeHistory : PopupBase {

	public const string PREFAB_NAME = "Prefabs/Popups/PopupDailyChallengeHistory";

	[SerializeField]
	Text m_bestRank;

	[SerializeField]
	Text m_top5;

	[SerializeField]
	Text m_top10;

	[SerializeField]
	Text m_top100;

	[SerializeField]
	Text m_top1000;

	protected override void Start() {
		base.Start();

		// Grab our saved statistics
		int bestRank = SaveDataManager.GetInt(SaveKeys.DAILY_CHALLENGE_BEST_RANK, -1);
		m_bestRank.text = bestRank == -1 ? "-" : bestRank.ToString();

		int top5 = SaveDataManager.GetInt(SaveKeys.DAILY_CHALLENGE_TOP_5, -1);
		m_top5.text = top5 == -1 ? "-" : top5.ToString();

		int top10 = SaveDataManager.GetInt(SaveKeys.DAILY_CHALLENGE_TOP_10, -1);
		m_top10.text = top10 == -1 ? "-" : top10.ToString();

		int top100 = SaveDataManager.GetInt(SaveKeys.DAILY_CHALLENGE_TOP_100, -1);
		m_top100.text = top100 == -1 ? "-" : top100.ToString();

		int top1000 = SaveDataManager.GetInt(SaveKeys.DAILY_CHALLENGE_TOP_1000, -1);
		m_top1000.text = top1000 == -1 ? "-" : top1000.ToString();
	}

	//-----------------------------------------------------------------------------
	// Button Callbacks
	//-----------------------------------------------------------------------------

	public void ClosePopup() {
		Close();
	}
}
