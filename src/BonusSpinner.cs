/*
 * Runs a one-spin bonus wheel that picks a weighted random powerup, scrolls a looping carousel so
 * it lands on that pick, then applies the powerup and hides itself. Start joins the settings
 * entries to the powerup enum by name and builds one hidden carousel object per prefab. OnEnable
 * shows the start button and pauses gameplay. StartButtonPressed chooses the result and sets a
 * target distance, and Update then moves the carousel every frame, slowing it down until it stops.
 * FinishedSpinning shows the description, applies the powerup, restores the time scale and sends
 * the unpause event. All motion uses unscaled time because the game's time scale can be zero while
 * this runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;
using Core.Localisation;
using Application = UnityEngine.Application;

public class BonusSpinner : MonoBehaviour
{
    /// <summary>
    /// Order matters: the underlying int values index m_powerupNames and the per-powerup arrays,
    /// and FinishedSpinning casts the chosen index back to this enum.
    /// </summary>
    enum PowerupID
    {
        MoreBalls1,
        MoreBalls2,
        MoreBalls3,
        FurtherDown1,
        FurtherDown2,
        FurtherDown3,
        CupLid,
        LowGravity,
    }

    [SerializeField] GameObject m_startButton;
    [SerializeField] Text m_powerupText;

    [SerializeField] Transform m_carousel;
    [SerializeField] Transform[] m_carouselContainers;
    [SerializeField] Sprite[] m_powerupSprites;
    [SerializeField] GameObject[] m_powerupPrefabs;
    [SerializeField] Transform m_unusedCarouselItems;
    [SerializeField] Animator m_animator;
    [SerializeField] GameObject m_tapToSpinText;
    [SerializeField] GameObject m_spinMarquee;


    const int MINIMUM_SPIN_DISTANCE = 30;

    const float SPIN_DURATION = 2.5f;
    const float SPIN_SPEED_CLOSE_ENOUGH_TO_ZERO = 0.1f;
    const float HOLD_ON_CHOSEN_ITEM_DURATION = 2f;

    const string SFX_BONUS_SPIN_STARTS = "pressBonusSpin";
    const string SFX_POWER_UP_SELECTED = "powerupSelected";

    const string ANIM_POWER_UP_SELECTED = "SpecialBonusWon";

    /// <summary>
    /// Holds one name per enum value. Settings entries are matched against these names, and
    /// GetPowerUpID returns them.
    /// </summary>
    string[] m_powerupNames = System.Enum.GetNames(typeof(PowerupID));
    float[] m_powerupProbabilities;
    string[] m_powerupDescriptions;
    int[] m_powerupQuantities;
    GameObject[] m_powerupObjects;

    bool m_wasShown;
    /// <summary>
    /// Carousel position measured in items, not pixels. Its rounded value tells which item sits in
    /// the first container.
    /// </summary>
    float m_carouselXPos;
    float m_distanceToTravel;
    float m_localContainerPitch;
    float m_carouselSpeed;
    float m_carouselSpeedDeceleration;
    float m_timeLeft;
    int m_chosenPowerup;
    bool m_spinning;


    void Start()
    {
        // A powerup with no settings entry of the same name keeps probability 0, quantity 0 and a
        // null description, so it can only be chosen through the last-index fallback.
        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        int numPowerups = m_powerupNames.Length;
        int numSettingsPowerups = settings.powerUpInfos.Length;
        m_powerupProbabilities = new float[numPowerups];
        m_powerupDescriptions = new string[numPowerups];
        m_powerupQuantities = new int[numPowerups];
        for (int powerupIndex = 0; powerupIndex < numPowerups; ++powerupIndex)
        {
            for (int settingsIndex = 0; settingsIndex < numSettingsPowerups; ++settingsIndex)
            {
                var powerupInfo = settings.powerUpInfos[settingsIndex];
                if (string.Compare(powerupInfo.name, m_powerupNames[powerupIndex]) == 0)
                {
                    m_powerupProbabilities[powerupIndex] = powerupInfo.probability;
                    m_powerupQuantities[powerupIndex] = powerupInfo.quantity;
                    m_powerupDescriptions[powerupIndex] = powerupInfo.description;
                    break;
                }
            }
        }

        // Each object is made once and then only reparented between containers and the unused
        // holder, so nothing is instantiated while spinning.
        m_powerupObjects = new GameObject[m_powerupPrefabs.Length];
        for (int i = 0; i < m_powerupPrefabs.Length; ++i)
        {
            m_powerupObjects[i] = Instantiate(m_powerupPrefabs[i], m_unusedCarouselItems);
            m_powerupObjects[i].SetActive(false);
        }
    }

    void Update()
    {
        if (m_spinning)
        {
            m_carouselXPos += m_carouselSpeed * Time.unscaledDeltaTime;

            PositionCarousel();
            SetCarouselItems();

            m_carouselSpeed -= m_carouselSpeedDeceleration * Time.unscaledDeltaTime;
            // The spin ends on speed, not on position. Because the speed is recomputed toward the
            // target each frame, the position should be close to m_distanceToTravel when this
            // fires.
            if (m_carouselSpeed < SPIN_SPEED_CLOSE_ENOUGH_TO_ZERO)
            {
                m_carouselSpeed = 0f;
                m_spinning = false;
                StartCoroutine(FinishedSpinning());
            }
            else
            {
                // Reduce speed to match time remaining
                m_timeLeft -= Time.unscaledDeltaTime;
                CalcSpinSpeed();
            }
        }
    }

    /// <summary>
    /// Uses constant deceleration: starting at speed v and slowing to 0 over time t covers v*t/2,
    /// so v = 2*diff/t. For example, 33 items in 2.5 s gives a speed of 26.4 items/s and a
    /// deceleration of 10.56 items/s². Update calls this every frame to correct for drift from
    /// discrete frame steps.
    /// </summary>
    void CalcSpinSpeed()
    {
        float diff = m_distanceToTravel - m_carouselXPos;
        m_carouselSpeed = diff * 2f / m_timeLeft;
        m_carouselSpeedDeceleration = m_carouselSpeed / m_timeLeft;
    }

    void OnEnable()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            m_startButton.SetActive(true);
            GameplayEvents.SendGamePausedEvent(true);

            // The spacing between neighbouring containers, in local units, turns item positions
            // into carousel offsets. At least two containers are needed. When there is no
            // connection, none of this runs and the spinner stays idle.
            m_localContainerPitch = m_carouselContainers[1].localPosition.x - m_carouselContainers[0].localPosition.x;
            m_wasShown = false;
        }
    }

    public bool WasShown()
    {
        return m_wasShown;
    }

    public string GetPowerUpID()
    {
        // The value -1 maps to "none". After ChoosePowerupAtRandom runs, the index is never
        // negative.
        if (m_chosenPowerup != -1)
        {
            return m_powerupNames[m_chosenPowerup];
        }

        return "none";
    }

    /// <summary>
    /// Called from an animation event. It freezes game time, which is why the spin and the hold use
    /// unscaled time. FinishedSpinning sets the scale back to 1.
    /// </summary>
    public void OnAnimationFinished()
    {
        Time.timeScale = 0f;
    }

    public void StartButtonPressed()
    {
        m_startButton.SetActive(false);
        m_animator.enabled = false;

        m_carousel.gameObject.SetActive(true);
        m_tapToSpinText.SetActive(false);
        m_spinMarquee.SetActive(true);

        // The clock and position must be reset before SpinToChosenPowerup, because CalcSpinSpeed
        // reads both.
        m_timeLeft = SPIN_DURATION;
        m_carouselXPos = 0;

        ChoosePowerupAtRandom();
        SpinToChosenPowerup();

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_BONUS_SPIN_STARTS);
    }

    IEnumerator WaitForRealSeconds(float time)
    {
        while (time > 0f)
        {
            // Each frame counts for at most 0.2 s, so a long stall cannot use up the hold time in
            // one step.
            time -= Mathf.Clamp(Time.unscaledDeltaTime, 0f, 0.2f);
            yield return null;
        }
    }

    IEnumerator FinishedSpinning()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_POWER_UP_SELECTED);

        m_animator.enabled = true;
        m_animator.PlayInFixedTime(ANIM_POWER_UP_SELECTED, -1, 0f);

        string descriptionKey = m_powerupDescriptions[m_chosenPowerup];
        int quantity = m_powerupQuantities[m_chosenPowerup];
        // The localised description is used as a format string, with the quantity filling {0}.
        string descriptionString = string.Format(TextManager.Get(descriptionKey), quantity);
        m_powerupText.text = descriptionString;

        yield return WaitForRealSeconds(HOLD_ON_CHOSEN_ITEM_DURATION);

        switch ((PowerupID)m_chosenPowerup)
        {
            case PowerupID.MoreBalls1:
            case PowerupID.MoreBalls2:
            case PowerupID.MoreBalls3:
                {
                    MonoSingleton<PowerUps>.Instance.PowerupAddSomeBalls(m_powerupQuantities[m_chosenPowerup]);
                    break;
                }
            case PowerupID.FurtherDown1:
            case PowerupID.FurtherDown2:
            case PowerupID.FurtherDown3:
                {
                    MonoSingleton<PowerUps>.Instance.PowerupStartSomeMetresDown(m_powerupQuantities[m_chosenPowerup]);
                    break;
                }
            case PowerupID.CupLid:
                {
                    MonoSingleton<PowerUps>.Instance.PowerupLid(m_powerupQuantities[m_chosenPowerup]);
                    break;
                }
            case PowerupID.LowGravity:
                {
                    MonoSingleton<PowerUps>.Instance.PowerupLowGravity(m_powerupQuantities[m_chosenPowerup]);
                    break;
                }
        }

        Time.timeScale = 1f;

        m_wasShown = true;
        gameObject.SetActive(false);
        GameplayEvents.SendGamePausedEvent(false);
    }

    void PositionCarousel()
    {
        // The fractional offset from the nearest whole item lies between -0.5 and 0.5. For
        // example, a position of 3.3 rounds to 3, which gives 0.3, so the carousel shifts left by
        // 0.3 of a pitch. At 3.5 the item set changes, and the offset jumps to -0.5.
        float pos = m_carouselXPos - (int)(m_carouselXPos + 0.5f);
        Vector3 v = m_carousel.localPosition;
        v.x = -m_localContainerPitch * pos;
        m_carousel.localPosition = v;
    }

    void SetCarouselItems()
    {
        int numPowerups = m_powerupObjects.Length;
        int numContainers = m_carouselContainers.Length;
        // The first container shows the item at the rounded position, wrapped around the item
        // count. The next containers show the items that follow, and the second loop parks every
        // item not shown.
        int startIndex = (int)(m_carouselXPos + 0.5f) % numPowerups;
        int index = startIndex;
        for (int i = 0; i < numContainers; ++i)
        {
            m_powerupObjects[index].transform.SetParent(m_carouselContainers[i]);
            m_powerupObjects[index].transform.localPosition = Vector3.zero;
            m_powerupObjects[index].SetActive(true);

            index = (index + 1) % numPowerups;
        }

        while (index != startIndex)
        {
            m_powerupObjects[index].transform.SetParent(m_unusedCarouselItems);
            m_powerupObjects[index].SetActive(false);

            index = (index + 1) % numPowerups;
        }
    }

    void ChoosePowerupAtRandom()
    {
        // Roulette selection over cumulative probabilities. For example, with weights 0.5, 0.3 and
        // 0.2 and a roll of 0.6, the running sum reaches 0.8 at index 1, so index 1 is chosen.
        float choice = UnityEngine.Random.value;
        float chanceSoFar = 0f;
        m_chosenPowerup = -1;
        for (int index = 0; index < m_powerupProbabilities.Length; ++index)
        {
            chanceSoFar += m_powerupProbabilities[index];
            if (choice <= chanceSoFar)
            {
                m_chosenPowerup = index;
                break;
            }
        }

        if (m_chosenPowerup < 0)
        {
            // Possible rounding error in above calc so default to last index
            m_chosenPowerup = m_powerupProbabilities.Length - 1;
        }
    }

    void SpinToChosenPowerup()
    {
        int numPowerups = m_powerupSprites.Length;
        // Picks the distance so the chosen item ends up in the second container. For example, with
        // 8 items and a choice of 2: 30 % 8 = 6, and 2 - 6 = -4, which wraps to 4. The distance is
        // then 29 + 4 = 33, so the first container shows 33 % 8 = 1 and the second shows 2. This
        // assumes the sprite count equals the prefab count.
        int diff = m_chosenPowerup - (MINIMUM_SPIN_DISTANCE % numPowerups);
        if (diff < 0)
        {
            diff += numPowerups;
        }

        m_distanceToTravel = MINIMUM_SPIN_DISTANCE - 1 + diff;

        CalcSpinSpeed();

        m_spinning = true;
    }
}
