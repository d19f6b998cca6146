/*
 * Endless-mode spout controls. They switch between a deploy button and a video button, each
 * labelled with a ball count from the server gameplay settings, and play the "Extend" animation.
 * The Show methods read settings cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using SpillzServerObjects;
using Core.Utils;

public class EndlessSpout : Spout
{
    #region Constants

    private const string PLAY_ANIM_NAME = "Extend";

    #endregion

    #region Variables

    [SerializeField] private GameObject m_deployButton = null;
    [SerializeField] private GameObject m_videoIcon = null;
    [SerializeField] private Animator m_anim = null;
    [SerializeField] private Text m_freeBallsNumber = null;
    [SerializeField] private Text m_videoBallsNumber = null;
    
    #endregion

    #region Event functions
    protected override void Awake ()
    {
        base.Awake ();
        // Both Show methods read gamePlaySettings from this cached object.
        m_gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings ();
    }
    #endregion

    #region API
    /// <summary>
    /// showIcon toggles only the icon; the video button itself is shown either way.
    /// </summary>
    public void ShowVideoButton (bool showIcon = true)
    {
        m_deployButton.SetActive ( false );
        m_videoButton.SetActive ( true );

        m_videoIcon.SetActive ( showIcon );

        SpillzGameSettings.GamePlaySettings gpSettings = m_gameSettings.gamePlaySettings;
        m_videoBallsNumber.text = gpSettings.spoutsFreeBallsVideo.ToString ();
    }
    
    public void PlayOpenAnim ()
    {
        m_anim.Play ( PLAY_ANIM_NAME );
    }

    public void ShowDeployButton ()
    {
        // Starts the inherited DisableFunnelCollision coroutine on this behaviour, alongside
        // swapping the buttons.
        StartCoroutine ( DisableFunnelCollision () );
        m_deployButton.SetActive ( true );
        m_videoButton.SetActive ( false );

        SpillzGameSettings.GamePlaySettings gpSettings = m_gameSettings.gamePlaySettings;
        m_freeBallsNumber.text = gpSettings.spoutsFreeBalls.ToString ();
    }

    /// <summary>
    /// Hides both buttons; the video icon's state is left unchanged.
    /// </summary>
    public void TurnOffButtons () 
    {
        m_deployButton.SetActive ( false );
        m_videoButton.SetActive ( false );
    }
    #endregion
}
