/*
 * Rating popup: the player picks a star count, and the popup compares it with the server's
 * ratingReviewThreshold. Above the threshold, the stars animation plays and the rating is recorded
 * at once. At or below it, the feedback animation plays and a coroutine records the rating after a
 * delay. Once recorded, m_rated blocks further star presses. The confirm and not-now buttons
 * branch on the same comparison, to the store page or a feedback email and to one of two
 * RateAppManager states, and then RemovePopUps runs.
 */
using System.Collections;
using Core.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;
using Core.Localisation;
using Application = UnityEngine.Application;

public class RateUsPopUpSpillz : PopupBase
{
    private const float SHOW_BUTTON_DELAY = 1.5f;

    /// <summary>
    /// One animator per star; pressing star number n plays the star animation on entries 0 to n-1
    /// and leaves the rest untouched.
    /// </summary>
    [SerializeField] private Animator[] m_stars;
    [SerializeField] private Text m_title;
    [SerializeField] private Text m_confirmText;
    [SerializeField] private Text m_actionLaterText;
    [SerializeField] private Text m_pleaseRateUs;
    [SerializeField] private Text m_lowFeedback;
    [SerializeField] private Text m_highFeedback;
    [SerializeField] private Animator m_anim;

    /// <summary>
    /// Handle to a pending low-rating delay, kept so that a later star press can stop it before
    /// starting another.
    /// </summary>
    private Coroutine m_showButtonsCoroutine;

    private int m_rating;
    /// <summary>
    /// Set once a rating is recorded; after that, OnStarPressed returns at once.
    /// </summary>
    private bool m_rated = false;

    private const string STAR_ANIM = "ThanksforalltheStars";
    private const string FEEDBACK_ANIM = "GiveusFeedback";

    private const string SFX_POPUP_APPEARS = "dialogPopup";
    private const string SFX_PRESSED_STAR = "select";
    private const string SFX_NOT_NOW = "back";
    private const string SFX_LEAVE_FEEDBACK = "buttonClick";
    private const string SFX_CONFIRM = "buttonClick";

    void Start()
    {
        m_title.text = TextManager.Get("RatingWidget.Title");
        m_confirmText.text = TextManager.Get("RatingWidget.Review");
        m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
        m_pleaseRateUs.text = TextManager.Get("RatingWidget.PleaseRate");
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_POPUP_APPEARS);
    }

    public void OnStarPressed(int number)
    {
        if (m_rated)
        {
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_STAR);

        SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        m_rating = number;

        for (int i = 0; i < m_stars.Length; i++)
        {
            if (i < m_rating)
            {
                m_stars[i].Play("RateUsStar");
            }
        }

        // Only a rating strictly above the threshold counts as high: with a threshold of 3, a 4
        // goes this way and a 3 goes to the feedback branch.
        if (m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            m_title.text = TextManager.Get("RatingWidget.Title");
            m_confirmText.text = TextManager.Get("RatingWidget.Review");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
            m_highFeedback.text = TextManager.Get("RatingWidget.HighStars");
            // Stops a delay left by an earlier low rating, so that it cannot later switch the
            // title or send a second event.
            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }
            m_anim.Play(STAR_ANIM);
            m_rated = true;
            Dispatcher.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
        }else{
            m_confirmText.text = TextManager.Get("RatingWidget.GiveFeedback");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
            m_lowFeedback.text = TextManager.Get("RatingWidget.LowStars");
            
            // m_rated stays false until the delay ends, so within SHOW_BUTTON_DELAY another star
            // press can still change the rating and restart the delay.
            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }
            m_showButtonsCoroutine = StartCoroutine(ShowButtonsCoroutine());
               
            m_anim.Play(FEEDBACK_ANIM);
        }
    }

    private IEnumerator ShowButtonsCoroutine()
    {
        // The rating is recorded and reported only after the delay, and the event sends whatever
        // m_rating holds at that point.
        yield return new WaitForSeconds(SHOW_BUTTON_DELAY);

        m_title.text = TextManager.Get("RatingWidget.FeedbackTitle");
        m_rated = true;
        Dispatcher.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
    }

    /// <summary>
    /// Destroys the game object of each found RateUsPopUpSpillz whose hideFlags are None, then runs
    /// Close on this one.
    /// </summary>
    private void RemovePopUps()
    {
        RateUsPopUpSpillz[] popups = Resources.FindObjectsOfTypeAll(typeof(RateUsPopUpSpillz)) as RateUsPopUpSpillz[];
        foreach (RateUsPopUpSpillz popup in popups)
        {
            if (popup.hideFlags == HideFlags.None)
            {
                Destroy(popup.gameObject);
            }
        }

        Close();
    }

    public void OnNotNowPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_NOT_NOW);

        SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        // If no star was pressed, m_rating is still 0, which is not above a threshold of 0 or
        // more, so the app is marked as reviewed.
        if (m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            MonoSingleton<RateAppManager>.Instance.SetAppRatedPositiveNotNow();
        }
        else{
            MonoSingleton<RateAppManager>.Instance.SetAppReviewed();
        }
        RemovePopUps();
    }

    public void OnConfirmPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_CONFIRM);

        SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        if (m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            MonoSingleton<RateAppManager>.Instance.GoToRateUsPage();
        }
        else{
            LeaveFeedback();
        }
        RemovePopUps();
    }

    public void LeaveFeedback(){
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_CONFIRM);

        string playerId = MonoSingleton<PlayerHandler>.Instance.GetPlayerID();
        string version = SpillzServer.Instance.AuthDetails.authGameEditionVersion;
        string recipient = TextManager.Get("SettingsScreen.EmailRecipient");
        string subject = EscapeURL(TextManager.Get("SettingsScreen.EmailSubject"));
        // The body text takes the player ID as its {0} argument; the subject and body are escaped,
        // while the recipient is added as it is.
        string body = EscapeURL(string.Format(TextManager.Get("SettingsScreen.EmailBody"), playerId));

        string mail = "mailto:" + recipient + "?subject=" + subject + "&body=" + body;

        Application.OpenURL(mail);
    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
