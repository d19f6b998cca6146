/*
 * Popup with two button callbacks: one starts today's daily challenge through the DailyChallenges
 * singleton and then closes the popup, the other only closes it.
 */
using UnityEngine;
using Core.Utils;
using UnityEngine.SceneManagement;
using Core.Localisation;

public class PopUpDailyChallenge : PopupBase {

	public const string PREFAB_NAME = "Prefabs/Popups/PopUpDailyChallenge";

	//-----------------------------------------------------------------------------
	// Button Callbacks
	//-----------------------------------------------------------------------------

	public void OnGoNowPressed() {
		MonoSingleton<DailyChallenges>.Instance.PlayTodaysChallenge();
		Close();
	}

	public void ClosePopup() {
		Close();
	}
}
