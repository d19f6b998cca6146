/*
 * Tutorial level run as a state machine. It walks the player through smashing four shapes with a
 * pointing hand and message boxes. Start locks every shape and plays the intro or the
 * second-attempt animation, chosen by a static flag. Animation events call the AnimEvent methods,
 * which unlock shapes and show messages, and HandleShapePressed advances the state. On the retry
 * path shapes unlock one at a time, and the retry message closes either on tap or after 3 seconds.
 * SetMessageBoxContainer must be called before Start.
 */
using System.Collections;
using UnityEngine;
using Core.Utils;
using Core.Localisation;

public class FtueLevel : Level
{
    const string ANIM_INTRO = "Intro";
    const string ANIM_STARTSTATE = "StartState";
    const string ANIM_FIRSTBLOCKSMASHED = "FirstBlockSmashed";
    const string ANIM_SECONDATTEMPT = "SecondAttempt";

    /// <summary>
    /// Static, so it is not tied to one level instance; it is set from outside through
    /// SetFailedFirstAttempt.
    /// </summary>
    static bool s_failedFirstAttempt = false;

    private enum State
    {
        STATE_INTRO,
        FIRST_BLOCK_SMASHED,
        LOST_TOO_MANY_BALLS,
        RETRY_FIRST_BLOCK,
        RETRY_SECOND_BLOCK,
        RETRY_THIRD_BLOCK,
        RETRY_FINAL_BLOCK,
        FINISHED,

        NUM_STATES
    }

    [SerializeField] GameObject m_prefabFtueMessageBox = null;
    [SerializeField] Shape m_shape1 = null;
    [SerializeField] Shape m_shape2 = null;
    [SerializeField] Shape m_shape3 = null;
    [SerializeField] Shape m_shape4 = null;

    /// <summary>
    /// At most one box exists at a time: creation reuses an existing one, and removal destroys it
    /// and clears this field.
    /// </summary>
    FtueMessageBox m_ftueMessageBox = null;
    State m_state;

    Transform m_messageBoxContainer;
    /// <summary>
    /// Handle to the 3-second auto-close, kept so RetryMessageBoxClosed can stop it.
    /// </summary>
    Coroutine m_forceCloseBox;

    public void SetMessageBoxContainer (Transform messageBoxContainer)
    {
        m_messageBoxContainer = messageBoxContainer;
    }

    private void CreateFtueMessageBox ()
    {
        if (m_ftueMessageBox == null)
        {
            GameObject ftueMessageBox = Instantiate(m_prefabFtueMessageBox);
            // Passing false keeps the prefab's local layout under the container.
            ftueMessageBox.transform.SetParent(m_messageBoxContainer, false);
            m_ftueMessageBox = ftueMessageBox.GetComponent<FtueMessageBox>();
        }
    }

    private void RemoveFtueMessageBox()
    {
        if (m_ftueMessageBox != null)
        {
            Destroy(m_ftueMessageBox.gameObject);
            m_ftueMessageBox = null;
        }
    }

    public static void SetFailedFirstAttempt(bool failed)
    {
        s_failedFirstAttempt = failed;
    }

    protected override void Start()
    {
        base.Start();

        SetupShapeSelectionAllowed();

        if (s_failedFirstAttempt)
        {
            // The retry chain starts only when the SecondAttempt animation fires its event;
            // presses in this state change nothing.
            m_state = State.LOST_TOO_MANY_BALLS;
            m_uiAnimator.PlayAnimation(ANIM_SECONDATTEMPT, null, 0, false);

            // destroy first message
            Destroy (m_messageBoxContainer.transform.GetChild (0).gameObject);
        }
        else
        {
            m_state = State.STATE_INTRO;
            m_uiAnimator.PlayAnimation(ANIM_INTRO, null, 0, false);
        }
    }

    void SetupShapeSelectionAllowed ()
    {
        m_shape1.SetSelectionAllowed (false);
        m_shape2.SetSelectionAllowed (false);
        m_shape3.SetSelectionAllowed (false);
        m_shape4.SetSelectionAllowed (false);
    }

    protected override bool AllowSelectBlockReminderHand()
    {
        // The reminder hand is allowed only after the first shape is smashed and before the retry
        // states.
        if (base.AllowSelectBlockReminderHand() && m_state == State.FIRST_BLOCK_SMASHED)
        {
            return true;
        }
        return false;
    }

    protected override void HandleShapePressed(Shape shapePressed)
    {
        // The base handling runs first, then the tutorial state advances.
        base.HandleShapePressed(shapePressed);

        if (m_state == State.STATE_INTRO)
        {
            RemoveFtueMessageBox();

            m_state = State.FIRST_BLOCK_SMASHED;
            m_uiAnimator.PlayAnimation(ANIM_FIRSTBLOCKSMASHED, null, 0, false);
        }
        else if (m_state == State.RETRY_FIRST_BLOCK)
        {
            m_state = State.RETRY_SECOND_BLOCK;
            CreateFtueHand();
            m_ftueHand.SetPosition(m_shape2.transform.position);
            m_ftueHand.ShowAsFTUELoop();
            m_shape2.SetSelectionAllowed(true);
        }
        else if (m_state == State.RETRY_SECOND_BLOCK)
        {
            m_state = State.RETRY_THIRD_BLOCK;
            CreateFtueHand();
            m_ftueHand.SetPosition(m_shape3.transform.position);
            m_ftueHand.ShowAsFTUELoop();
            m_shape3.SetSelectionAllowed(true);
        }
        else if (m_state == State.RETRY_THIRD_BLOCK)
        {
            m_state = State.RETRY_FINAL_BLOCK;
            CreateFtueHand();
            m_ftueHand.SetPosition(m_shape4.transform.position);
            m_ftueHand.ShowAsFTUELoop();
            m_shape4.SetSelectionAllowed(true);
        }
        else if (m_state == State.RETRY_FINAL_BLOCK)
        {
            m_state = State.FINISHED;
        }
    }

    // anim event
    public void AnimEventStartIntro()
    {
        // setup ftue hand and message

        CreateFtueHand();
        m_ftueHand.SetPosition(m_shape1.transform.position);
        m_ftueHand.ShowAsFTUELoop();

        CreateFtueMessageBox();
        // The intro box has no close callback; it is removed by the first shape press.
        m_ftueMessageBox.Initialise(TextManager.Get("FTUE.Intro"), false, null);

        m_shape1.SetSelectionAllowed(true);
    }

    // anim event
    public void AnimEventStartSmashRestFreeForAll()
    {
        // setup ftue message

        CreateFtueMessageBox();

        // Closing this box calls RemoveFTUEBox; shapes 2 to 4 unlock together here, not one by
        // one.
        m_ftueMessageBox.Initialise(TextManager.Get("FTUE.SmashTheRest"), false, RemoveFTUEBox);

        m_shape2.SetSelectionAllowed(true);
        m_shape3.SetSelectionAllowed(true);
        m_shape4.SetSelectionAllowed(true);
    }

    public void RemoveFTUEBox()
    {
        RemoveFtueMessageBox();
    }

    // anim event
    public void AnimEventStartRetrySecondAttempt()
    {
        // Removes any existing box first so that CreateFtueMessageBox builds a fresh one with the
        // retry text and callback.
        RemoveFtueMessageBox();

        CreateFtueMessageBox();
        m_ftueMessageBox.Initialise(TextManager.Get("FTUE.Retry"), false, RetryMessageBoxClosed);

        m_messageBoxContainer.gameObject.SetActive(true);

        // Timed fallback for when the player does not close the box.
        m_forceCloseBox = StartCoroutine(ForceCloseBox());
    }

    /// <summary>
    /// Matches RetryMessageBoxClosed; either path sets RETRY_FIRST_BLOCK, and closing the box first
    /// stops this one.
    /// </summary>
    IEnumerator ForceCloseBox()
    {
        yield return new WaitForSeconds (3f);
        RemoveFtueMessageBox ();

        CreateFtueHand();
        m_ftueHand.SetPosition(m_shape1.transform.position);
        m_ftueHand.ShowAsFTUELoop();
        m_shape1.SetSelectionAllowed(true);
        // Until this runs, presses leave the state at LOST_TOO_MANY_BALLS.
        m_state = State.RETRY_FIRST_BLOCK;
    }

    void RetryMessageBoxClosed()
    {
        // Stopping the timer prevents the hand and state from being set a second time.
        StopCoroutine(m_forceCloseBox);
        RemoveFtueMessageBox();

        CreateFtueHand();
        m_ftueHand.SetPosition(m_shape1.transform.position);
        m_ftueHand.ShowAsFTUELoop();
        m_shape1.SetSelectionAllowed(true);
        m_state = State.RETRY_FIRST_BLOCK;
    }
}
