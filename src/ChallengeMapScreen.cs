/*
 * Shows the challenge level map as a vertical scroll built from only two map chunks of 20 levels
 * each, which are moved and recycled as the player drags, so the visible pair slides through the
 * whole level range. Awake reads the active cup, measures chunk sizes and the level count, picks a
 * starting level and places the first pair; Start then fills both chunks with level data and sets
 * up the header and buttons. Update, FixedUpdate and OnDrag share m_scroll and m_scrollSpeed:
 * dragging sets the speed, and after release Update keeps scrolling while FixedUpdate decays it.
 * Every movement passes through Scroll, which clamps to the top end and the footer, swaps chunks
 * and refreshes the zone header. A cup change by purchase, selection or a return from
 * customisation destroys the chunks and reruns InitialConfig and ConfigureLevels.
 */
using System.Collections;
using UI;
using Core.Utils;
using UnityEngine;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using RateUs;
using EvrarioObjects;
using Core.Ads;
using UnityEngine.UI;
using Evrario;
using Evrario.Market;
using Core.XP;
using Evrario.Stats;
using Utils;
using BrataNoUtils;
using SpillzServerObjects;
using UnityEngine.SceneManagement;
using Application = UnityEngine.Application;

public class ChallengeMapScreen : XPBarScreen, CupSelectionWidget.IDelegate
{
    private const string FREE_PRIZE_REWARD_AD = "free_prize_reward_ad";
    private const string ANIM_CHALLENGESCREENIN = "ChallengeScreenIN";
    private const string ANIM_CHALLENGESCREENOUT = "ChallengeScreenOut";
    private const string ANIM_CHALLENGEHAND = "ChallengeHand";

    private const string CUP_THEME_CATEGORY = "cup";
    private const string SFX_BUTTON_PRESSED = "buttonClick";
    private const string SFX_ENTER_CUSTOMISATION_SCREEN = "OpenCustomisation";

    //Number of levels before autofocusing its position on the screen
    private const int LEVELS_BEFORE_AUTOFOCUS = 5;

    //Number of second last completed levels that will also be visible at the time of autofocus
    private const int AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE = 2;
    //Number of second last completed levels that will also be visible at the time of autofocus in case there is a completed level to animate
    private const int AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE_ONCOMPLETED  = 1;

    /// <summary>
    /// Each chunk holds this many levels, so a level's chunk index is level / 20 and zone numbers
    /// are chunk index + 1.
    /// </summary>
    private const int LEVELS_PER_CHUNK = 20;
    /// <summary>
    /// With 20 levels per zone this gives the "/ 60" shown next to the owned star count.
    /// </summary>
    private const int STARS_PER_LEVEL = 3;

	/// <summary>
	/// While not dragging, each FixedUpdate removes 1/18 of the remaining fling speed. A speed of
	/// 0.9 falls below STOP_THRESHOLD after about 79 fixed steps.
	/// </summary>
	private const float DECCELERATION_RATIO = 18f;
	private const float STOP_THRESHOLD = 0.01f;

	/// <summary>
	/// Spacing per level in chunk-local units. It sets the initial focus offset and serves as the
	/// margin in Scroll's downward chunk swap test.
	/// </summary>
	private const float BETWEEN_LEVELS_OFFSET = -210f;
    /// <summary>
    /// Used as the initial offset when starting on the first level of a chunk past the first.
    /// UpdateUI also uses it as the height above the container bottom where the zone label
    /// switches.
    /// </summary>
    private const float BETWEEN_WORLDS_OFFSET = 800f;


    /// <summary>
    /// These base offsets apply when the start level is among the first five of its chunk. The one
    /// matching the XP setting also sets the footer limit m_mapFooterOffset.
    /// </summary>
    private const float MAP_OFFSET_XP_SYSTEM_OFF = -750f;
    private const float MAP_OFFSET_XP_SYSTEM_ON = -500f;

    //Extra scrolling when reaches to the top 
    private const float EXTRA_MAX_SCROLL = -2f;

    private const int LEVEL_AMMOUNT_FALLBACK = 100;
    [SerializeField]
	private string m_onPressLevelClipName;

    /// <summary>
    /// Accumulated scroll in world units, kept between m_maxScroll and m_mapFooterOffset by Scroll.
    /// Chunk index times m_chunkWorldSizeY marks where a chunk begins.
    /// </summary>
    private float m_scroll;
    [SerializeField]
    private Transform m_mapContainer;
    [SerializeField]
    private MapChunk[] m_mapChunkModels;
    /// <summary>
    /// Number of consecutive chunk indices that share one chunk prefab (see GenerateMapChunk).
    /// </summary>
    [SerializeField]
    private int m_chunksPerArea; //This is the amount of chunks per map. This can be used to changed height depending on how many chunks here
    /// <summary>
    /// Chunk index of m_bottomChunk; m_topChunk is always built and configured for this index + 1.
    /// </summary>
    private int m_bottomLevelChunkIndex;
    [SerializeField]
    private Image m_backGround;
    [SerializeField]
    private UIAnimator m_handAnimator;
    [SerializeField]
    private GameObject m_handContainer;
    [SerializeField]
    private CupSelectionWidget m_cupSelectionWidget;
    [SerializeField]
    private GameObject m_noAdsObject;
    [SerializeField]
    private GameObject m_noAdsButton;
    [SerializeField]
    private GameObject m_ratePopUpPrefab;
    [SerializeField]
    private Text m_uiZoneName;
    [SerializeField]
    private Text m_uiStarsOwned;
    [SerializeField]
    private Text m_uiStarsTotal;
    [SerializeField]
    private UI.Screen m_customiseScreen;
    [SerializeField]
    private GameObject m_customiseButton;
    [SerializeField]
    private GameObject m_freePrizePopUp;
    [SerializeField]
    private GameObject m_dailyChallengeButtons;

    private SpillzLevel[] m_levels;
    private SpillzWorld[] m_worlds;

    /// <summary>
    /// At most these two chunk instances exist at once. GenerateMapChunk leaves one null when its
    /// index falls outside the map.
    /// </summary>
    private MapChunk m_bottomChunk;
    private MapChunk m_topChunk;
    private Vector3 m_lastWorldMousePosition;

    /// <summary>
    /// Local height versus world-space height. The world value is negative (see
    /// CalculateGenericValues), and their ratio converts local offsets into scroll units.
    /// </summary>
    private float m_chunkSizeY;
    private float m_chunkWorldSizeY;

    private float m_maxScroll;
    private float m_containerSizeY;
    /// <summary>
    /// Set while ScrollToChunk runs so that OnDrag ignores input.
    /// </summary>
    private bool m_autoScroll;
    private float m_initialOffset;
    /// <summary>
    /// Last drag delta in world y. It is reused as the fling speed once the pointer is released.
    /// </summary>
    private float m_scrollSpeed;
    private bool m_dragging;
    /// <summary>
    /// Local y of the top chunk when the map is clamped at its top end.
    /// </summary>
    private float m_chunkScreenDiff;
    private string m_currentCupId;
    private bool m_isAr;
    private int m_levelAmmount;
    /// <summary>
    /// 1-based zone currently shown in the header. UpdateUI compares against it to avoid redrawing
    /// every frame.
    /// </summary>
    private int m_zone;
    private bool m_isInCustomiseScreen;
    /// <summary>
    /// Upper clamp for m_scroll, the footer limit converted into world units.
    /// </summary>
    private float m_mapFooterOffset;
    private GameObject m_ratingPopUp;
    protected override void Awake()
    {
        base.Awake();
        // The cup id must be read before CalculateGenericValues, because that method counts
        // completed levels for this cup.
        m_currentCupId = SpillzSaveManager.Instance.GetActiveCup(m_isAr);
		// Both handlers are removed again in OnDestroy.
		GeneralEvents.SystemBackPressed += OnBackClicked;
		AdEvents.AdsAvailability += CheckNoAds;
        // Sizes and the level count must exist before InitialConfig, which uses them to place the
        // first chunks.
        CalculateGenericValues();
		InitialConfig();

        m_noAdsButton.SetActive(false);
        foreach (Button button in transform.GetComponentsInChildren<Button>())
        {
            print("   *ChallengeMapScene*   " + button.name + "    "+ button.onClick.GetPersistentMethodName(0) + "     " + button.transform.parent.name + "    *N*    " + transform.name);
        }
        Debug.LogError(GameObject.Find("Zone").GetComponent<Button>().onClick.GetPersistentMethodName(0));
    }

    protected override void OnDestroy()
    {
        GeneralEvents.SystemBackPressed -= OnBackClicked;
        AdEvents.AdsAvailability -= CheckNoAds;
        base.OnDestroy();
    }

    private void HandleShowRateApp()
    {
    }

    private void CalculateGenericValues()
    {
        m_chunkSizeY = m_mapChunkModels[0].transform.GetComponent<RectTransform>().sizeDelta.y;
        m_levels = LevelManager.Instance.GetLevelSettings(m_isAr);
        m_worlds = LevelManager.Instance.GetWorldSettings();
        // The total comes from the last world's upper bound, or 0 when no worlds are defined.
        m_levelAmmount = m_worlds == null || m_worlds.Length == 0 ? 0 : m_worlds[m_worlds.Length - 1].levelUpperBound;
        int numberOfGeneratedLevels = SpillzGameSettingsManager.Instance.GetGameSettings().autoGeneratedLevelSettings.numOfGeneratedLevels;
        // Keeps the generated levels ahead of progress. With worlds ending at 100, 10 generated
        // levels and 95 completed, 95 > 90, so the total becomes 105.
        if (numberOfGeneratedLevels > 0)
        {
            int completedLevelCount = ChallengesDataManager.Instance.GetCompletedLevelCount(m_currentCupId);
            if (completedLevelCount > m_levelAmmount - numberOfGeneratedLevels)
            {
                m_levelAmmount = completedLevelCount + numberOfGeneratedLevels;
            }
        }
        // When no other source produced a positive count, the level settings' length is used.
        if (m_levelAmmount <= 0)
        {
            m_levelAmmount = m_levels.Length;
        }
        Vector3[] corners = new Vector3[4];
        m_mapChunkModels[0].transform.GetComponent<RectTransform>().GetWorldCorners(corners);
        Canvas rootCanvas = SpillzBootstrap.Instance.GetRootCanvas();
        // GetWorldCorners returns bottom-left first and top-left second, so this height comes out
        // negative. The scroll limits derived from it are negative too.
        m_chunkWorldSizeY = (corners[0].y - corners[1].y) * rootCanvas.transform.localScale.y;
        // A partial last chunk counts, so 105 levels gives 6 chunks.
        int chunkAmmount = Mathf.CeilToInt((float)m_levelAmmount / LEVELS_PER_CHUNK);
        // For 105 levels, this is 5 chunk heights plus the small extra, measured from the first
        // chunk.
        m_maxScroll = m_chunkWorldSizeY * (chunkAmmount - 1) + EXTRA_MAX_SCROLL;
        m_containerSizeY = m_mapContainer.GetComponent<RectTransform>().sizeDelta.y;
        // This is half the container height minus one chunk height. For example, a 4000 chunk in a
        // 1920 container gives -3040.
        m_chunkScreenDiff = -(m_chunkSizeY - m_containerSizeY * 0.5f);

    }
	/// <summary>
	/// The start level is the completed count, or the just-played level when it is positive. It is
	/// clamped to the last valid index, so with 100 levels and 100 completed it becomes 99, in
	/// chunk 4.
	/// </summary>
	private void InitialConfig()
	{
        int initialLevel = ChallengesDataManager.Instance.GetCompletedLevelCount(m_currentCupId);

        if (LevelManager.Instance.GetJustPlayedLevel() > 0)
        {
            initialLevel = LevelManager.Instance.GetJustPlayedLevel();
        }
        if (initialLevel >= m_levelAmmount)
        {
            initialLevel = m_levelAmmount - 1;
        }
        GenerateInitialChunks(initialLevel);
    }

    /// <summary>
    /// Picks a local offset so the start level is on screen. For level 47, the remainder is 7 (at
    /// least 5), so without a just-played level it is (7 - 2) * -210 = -1050. Level 40 (chunk 2,
    /// remainder 0) gets 800, and level 3 gets the XP-dependent base offset.
    /// </summary>
    private void CalculateInitialOffset(int initialLevel, int initialChunk)
    {
        EvrarioObjects.GameSettings.XPSystemSettings xp = GameSettingsManager.Instance.GetGameSettings().xpSystemSettings;
        // The level's position within its chunk.
        int remainingLevelsInChunk = initialLevel % LEVELS_PER_CHUNK;
        if (initialChunk > 0 && remainingLevelsInChunk == 0)
        {
            m_initialOffset = BETWEEN_WORLDS_OFFSET;
        }
        else
        {
            if (remainingLevelsInChunk >= LEVELS_BEFORE_AUTOFOCUS)
            {
                int levelsBeforeFocusing = LevelManager.Instance.GetJustPlayedLevel() > 0 ? AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE_ONCOMPLETED : AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE;
                m_initialOffset = (remainingLevelsInChunk - levelsBeforeFocusing) * BETWEEN_LEVELS_OFFSET;
            }
            else
            {
                if (!xp.xpSystemOn)
                {
                    m_initialOffset = MAP_OFFSET_XP_SYSTEM_OFF;
                }
                else
                {
                    m_initialOffset = MAP_OFFSET_XP_SYSTEM_ON;
                }
            }
        }
        // The footer offset is negated and scaled by the world/local ratio so that Scroll can
        // compare it directly with m_scroll.
        m_mapFooterOffset = -(!xp.xpSystemOn ? MAP_OFFSET_XP_SYSTEM_OFF : MAP_OFFSET_XP_SYSTEM_ON) * (m_chunkWorldSizeY / m_chunkSizeY);
    }
    protected override void Start()
	{
        base.Start();
        // Chunks were created in Awake, so they can be filled with level data here.
        ConfigureLevels();
        m_cupSelectionWidget.Initialise(m_isAr, false, this);
        m_uiStarsTotal.text = "/ " + (LEVELS_PER_CHUNK * STARS_PER_LEVEL).ToString();
        UpdateUI();
        CheckNoAds(!ProductManager.Instance.HasPurchasedNoAds());
        SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        EvrarioObjects.GameSettings.XPSystemSettings xp = gameSettings.xpSystemSettings;
        m_dailyChallengeButtons.SetActive(gameSettings.dailyChallengeSettings.active);
        if (!xp.xpSystemOn)
        {
            m_customiseButton.SetActive(false);
        }
        else
        {
            // The tooltip and free prize check run only when the XP system is on; otherwise the
            // customise button is hidden.
            m_XPBarGO.ShowToolTip();
            TryShowFreePrize();
        }
    }

    /// <summary>
    /// The free prize popup opens only if all six conditions hold. The level counter defaults to 0
    /// when it was never saved.
    /// </summary>
    private void TryShowFreePrize()
    {
        int numberOfLevelsBeforePrize = SpillzGameSettingsManager.Instance.GetGameSettings().gamePlaySettings.numberOfLevelsBeforeFreePrizeIsShown;
        int numberOfLevelsSinceFreePrizeWasShown = SaveDataManager.GetInt("number_of_levels_since_free_prize_shown",0);
        bool hasUnlockedAllItems = XPManager.Instance.HasUnlockedAllItems();
        bool levelsPlayedIsValid = numberOfLevelsSinceFreePrizeWasShown >= numberOfLevelsBeforePrize;
        bool hasInternetConnection = Application.internetReachability != NetworkReachability.NotReachable;
        bool isPopUpActive = PopupBase.IsTherePopupActive();
        bool isFreePrizeRewardedAdAvailable = AdsManager.Instance.CanShowUserRequestedAd(FREE_PRIZE_REWARD_AD);
        bool ratingPopUpIsShowing = m_ratingPopUp != null;
        if (!hasUnlockedAllItems && levelsPlayedIsValid && hasInternetConnection && !isPopUpActive && isFreePrizeRewardedAdAvailable && !ratingPopUpIsShowing)
        {
            m_freePrizePopUp.SetActive(true);
        }

    }
    private void CheckNoAds(bool avaliable)
    {
    }
	/// <summary>
	/// Used before rebuilding on a cup change. Unity destroys the objects at the end of the frame,
	/// and InitialConfig then reassigns both fields.
	/// </summary>
	private void DeleteChunks()
	{
		if (m_bottomChunk != null)
			Destroy (m_bottomChunk.gameObject);
		if (m_topChunk != null)
			Destroy (m_topChunk.gameObject);
	}

	/// <summary>
	/// Sets m_scroll to the chunk's start minus the offset in world units, then places the pair in
	/// one of three ways. If that is at or past the top limit, the last two chunks are placed at
	/// the clamped position. If the start is at the top of a chunk past the first, the start chunk
	/// becomes the top chunk and the previous one sits below it. Otherwise the start chunk is the
	/// bottom chunk and the next one sits above it.
	/// </summary>
	private void GenerateInitialChunks(int initialLevel)
	{
        int initialChunk = initialLevel / LEVELS_PER_CHUNK;
        CalculateInitialOffset(initialLevel, initialChunk);
        m_bottomLevelChunkIndex = initialChunk;
        // Half the container height below its origin, used as the local base for chunk placement.
        float maxScroll = -(m_containerSizeY * 0.5f);
		float initialFixedOffset = m_initialOffset * (m_chunkWorldSizeY / m_chunkSizeY);
		m_scroll = (m_bottomLevelChunkIndex * m_chunkWorldSizeY) - initialFixedOffset;

		if (m_scroll <= m_maxScroll)
        {
			m_scroll = m_maxScroll;
			--m_bottomLevelChunkIndex;
			m_topChunk = GenerateMapChunk(new Vector3(0, m_chunkScreenDiff, 0) , m_bottomLevelChunkIndex + 1);
			m_bottomChunk = GenerateMapChunk(new Vector3(0,  m_chunkScreenDiff - m_chunkSizeY, 0), m_bottomLevelChunkIndex);
		}
        else if (initialChunk > 0 && m_initialOffset >= 0)
        {
            --m_bottomLevelChunkIndex;
            m_topChunk = GenerateMapChunk(new Vector3(0, m_initialOffset + maxScroll, 0), m_bottomLevelChunkIndex + 1);
            m_bottomChunk = GenerateMapChunk(new Vector3(0, -m_chunkSizeY + m_initialOffset + maxScroll, 0), m_bottomLevelChunkIndex);
        }
        else
        {
			m_bottomChunk = GenerateMapChunk(new Vector3(0, m_initialOffset + maxScroll, 0), m_bottomLevelChunkIndex);
            m_topChunk = GenerateMapChunk(new Vector3(0, m_chunkSizeY + m_initialOffset + maxScroll, 0), m_bottomLevelChunkIndex + 1);
        }
    }
	/// <summary>
	/// Ignored while any popup is open or the customise screen is pushed.
	/// </summary>
	public void OnBackClicked()
	{
        if (!PopupBase.IsTherePopupActive() && !m_isInCustomiseScreen)
        {
            PlayAudioClip("ButtonNegative");
            m_uiAnimator.PlayAnimation(ANIM_CHALLENGESCREENOUT, null, 0f, false);
            SpillzScreenManager.ReplaceScreen(ScreenID.START_SCREEN, false);
        }
	}
    
	/// <summary>
	/// Returns null for an index outside 0 to chunkCount - 1. The index is then replaced by a
	/// prefab index. With 3 chunks per area and 4 prefabs, indices 0–2 use prefab 0, 3–5 use prefab
	/// 1, and 12–14 wrap back to prefab 0.
	/// </summary>
	private MapChunk GenerateMapChunk(Vector3 position, int chunkIndex)
	{
		int chunkAmmount = Mathf.CeilToInt((float)m_levelAmmount / LEVELS_PER_CHUNK);
		if(chunkIndex >= 0 && chunkIndex < chunkAmmount)
		{

            chunkIndex = Mathf.CeilToInt(((float)(chunkIndex+1) / m_chunksPerArea)-1) % m_mapChunkModels.Length;
            MapChunk chunk = Instantiate(m_mapChunkModels[chunkIndex], m_mapContainer);
            chunk.transform.localPosition = position;
            return chunk;
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Spreads the distance to the chunk's start over totalTime. Each frame scrolls by the share of
	/// time elapsed since the previous step, and the final step adds the remaining share, so the
	/// pieces add up to scrollDiff unless Scroll clamps or returns early.
	/// </summary>
	private IEnumerator ScrollToChunk(int chunkIndex, float totalTime)
	{
		m_autoScroll = true;
		float scrollDiff = -(m_scroll - (chunkIndex * m_chunkWorldSizeY));
		float timeInc = 0f;
		float lastTime = 0f;
		while(timeInc < totalTime)
		{
			float partialScroll = scrollDiff *((timeInc-lastTime) / totalTime);
			Scroll(partialScroll);
			lastTime = timeInc;
			timeInc += Time.deltaTime;
			yield return null;
		}

		float lastScroll = scrollDiff * ((totalTime - lastTime) / totalTime);
		Scroll(lastScroll);
		m_autoScroll = false;
	}

    /// <summary>
    /// Swaps to the gameplay screen first, then sets challenge mode and loads the level for the
    /// selected cup into it.
    /// </summary>
    private void OnLevelClicked(int level)
    {
        GameplayScreen screen = (GameplayScreen)SpillzScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN, false);
        int cupIndex = m_cupSelectionWidget.GetActiveCupIndex();
        LevelManager.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
        Arena arena = LevelManager.Instance.LoadChallengeLevel(level, cupIndex, m_isAr);
        screen.Configure(arena, false, false,false,false);
        screen.TryShowExtraBalls();
    }
    /// <summary>
    /// The flag blocks OnBackClicked until the customise screen calls OnReturnToScreen.
    /// </summary>
    public void OnFooterPreseed()
    {
        AudioManager.Instance.PlayOneShot(SFX_ENTER_CUSTOMISATION_SCREEN);
        m_isInCustomiseScreen = true;
        ((CustomiseScreen)ScreenManager.Instance.PushScreen(m_customiseScreen, false)).Config(OnReturnToScreen);
        SendCustomiseAnalyticEvent();
    }
    /// <summary>
    /// Takes the equipped cup item as the current and active cup, then lets CupSelectionChanged
    /// rebuild the map if the id differs.
    /// </summary>
    private void OnReturnToScreen()
    {
        m_isInCustomiseScreen = false;
        Cup selectedCup = GetThemeCup().GetComponent<Cup>();
        LevelManager.Instance.SetCurrentCup(selectedCup);
        SpillzSaveManager.Instance.SetActiveCup(false, false, selectedCup.Identifier);
        CupSelectionChanged();
    }
    /// <summary>
    /// Returns null when nothing is equipped in the cup category.
    /// </summary>
    private GameObject GetThemeCup()
    {
        //we are sure that this cast should be ok since we specify the category of the accesor asked 
        SpillzInventoryItemAccessor equipped = (SpillzInventoryItemAccessor)InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory(CUP_THEME_CATEGORY);
        if (equipped == null) return null;
        return equipped.themeItem;
    }
    /// <summary>
    /// Stores the starting world point that OnDrag measures deltas from.
    /// </summary>
    public void OnMouseDown()
    {
        m_lastWorldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    /// <summary>
    /// The top chunk is moved to the first sibling and the bottom chunk to the last, so the bottom
    /// chunk is drawn over the top one.
    /// </summary>
    private void ConfigureLevels()
    {
        ConfigureTop();
        ConfigureBottom();
    }

    private void ConfigureTop()
    {
        if (m_topChunk != null)
        {
            m_topChunk.Configure(m_levels, m_worlds, m_currentCupId, m_bottomLevelChunkIndex + 1, OnLevelClicked,null);
            m_topChunk.transform.SetAsFirstSibling();
        }
    }
    private void ConfigureBottom()
    {
        if (m_bottomChunk != null)
        {
            m_bottomChunk.Configure(m_levels, m_worlds, m_currentCupId, m_bottomLevelChunkIndex, OnLevelClicked,null);
            m_bottomChunk.transform.SetAsLastSibling();
        }
    }
    private void DestroyChunk(MapChunk chunk)
    {
        if(chunk != null)
        {
            Destroy(chunk.gameObject);
        }
    }
    /// <summary>
    /// Moves in world space, the same units as m_scroll and the drag deltas.
    /// </summary>
    private void MoveChunk(float delta, MapChunk chunk)
    {
        if(chunk != null)
        {
            var p = chunk.transform.position;
            p.y += delta;
            chunk.transform.position = p;
        }
    }

    /// <summary>
    /// The hand moves with the map only while it is visible.
    /// </summary>
    private void MoveHand(float delta)
    {
        if (m_handContainer.activeInHierarchy)
        {
            Transform hand = m_handContainer.transform;
            var p = hand.position;
            p.y += delta;
            hand.position = p;
        }
    }
    /// <summary>
    /// Scrolls by the delta stored on the previous drag event, then stores this event's delta. That
    /// stored value becomes the fling speed after release.
    /// </summary>
    public void OnDrag()
    {
        if (!m_autoScroll)
        {
            Vector3 dragPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 diff = dragPosition - m_lastWorldMousePosition;
            m_lastWorldMousePosition = dragPosition;
            Scroll(m_scrollSpeed);
            m_scrollSpeed = diff.y;
        }
    }

    /// <summary>
    /// Decays the fling only after release; while dragging, the speed stays as the last delta.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_scrollSpeed != 0)
        {
            if (!m_dragging)
            {
                m_scrollSpeed = m_scrollSpeed - (m_scrollSpeed / DECCELERATION_RATIO);
                if (Mathf.Abs(m_scrollSpeed) < STOP_THRESHOLD)
                {
                    m_scrollSpeed = 0f;
                }
            }
        }
    }

    /// <summary>
    /// A press stops any fling and starts a drag. After release, each frame scrolls by the current
    /// speed while FixedUpdate shrinks it.
    /// </summary>
    protected override void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnMouseDown();
            m_scrollSpeed = 0f;
            m_dragging = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_dragging = false;
        }

        if (m_scrollSpeed != 0)
        {
            if (!m_dragging)
            {
                Scroll(m_scrollSpeed);
            }
        }
    }
	/// <summary>
	/// Clears the fling so the map does not jump when the app resumes.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		m_scrollSpeed = 0f;
	}
    /// <summary>
    /// Does nothing while the free prize popup is shown. Each call adds delta, then either pins the
    /// pair at the top end, pins it at the footer, or moves both chunks and the hand and may swap
    /// one chunk.
    /// </summary>
    private void Scroll(float delta)
    {
        if(m_freePrizePopUp.activeInHierarchy)
        {
            return;
        }
        m_scroll += delta;
        
        if(m_scroll <= m_maxScroll && m_topChunk != null && m_bottomChunk != null)
        {
            m_scroll = m_maxScroll;
            m_topChunk.transform.localPosition = new Vector3(0, m_chunkScreenDiff, 0);
            m_bottomChunk.transform.localPosition = new Vector3(0, m_chunkScreenDiff- m_chunkSizeY, 0);
        }
        else if(m_scroll >= m_mapFooterOffset && m_topChunk != null && m_bottomChunk != null && m_handContainer != null)
        {
            
            m_scroll = m_mapFooterOffset;
            // Converts the footer limit back into local units with the inverse ratio, so both
            // chunks can be placed at absolute positions.
            float fixedOffset = m_mapFooterOffset * (m_chunkSizeY / m_chunkWorldSizeY);
            float maxOffsetPosition = -(m_containerSizeY * 0.5f) - fixedOffset;
            m_bottomChunk.transform.localPosition = new Vector3(0, maxOffsetPosition, 0);
            m_topChunk.transform.localPosition = new Vector3(0, m_chunkSizeY + maxOffsetPosition, 0);
            m_handContainer.transform.localPosition = Vector3.zero;
        }
        else
        {
            MoveChunk(delta, m_topChunk);
            MoveChunk(delta, m_bottomChunk);
            MoveHand(delta);
            // Exactly one chunk swap happens per Scroll call. A delta larger than a chunk would
            // need several calls before the chunks catch up. No swap happens once the top chunk is
            // the map's last.
            if (m_topChunk != null && (m_bottomLevelChunkIndex + 2) * LEVELS_PER_CHUNK < m_levelAmmount && m_topChunk.transform.localPosition.y < m_chunkScreenDiff)
            {
                ++m_bottomLevelChunkIndex;
                DestroyChunk(m_bottomChunk);
                m_bottomChunk = m_topChunk;
                Vector3 newPosition = m_bottomChunk.transform.localPosition;
                newPosition.y += m_chunkSizeY;
                m_topChunk = GenerateMapChunk(newPosition, m_bottomLevelChunkIndex + 1);
                ConfigureTop();
                // The background takes the newly built chunk's color.
                m_backGround.color = m_topChunk.GetColor();
            }
            else if(m_bottomChunk != null && m_bottomLevelChunkIndex > 0 && m_bottomChunk.transform.localPosition.y > -(m_containerSizeY) * 0.5f + BETWEEN_LEVELS_OFFSET)
            {
                --m_bottomLevelChunkIndex;
                DestroyChunk(m_topChunk);
                m_topChunk = m_bottomChunk;
                Vector3 newPosition = m_topChunk.transform.localPosition;
                newPosition.y -= m_chunkSizeY;
                m_bottomChunk = GenerateMapChunk(newPosition, m_bottomLevelChunkIndex);
                ConfigureBottom();
                m_backGround.color = m_bottomChunk.GetColor();
            }
        }
        UpdateUI();
    }
	/// <summary>
	/// Shows the lower zone when there is no top chunk or it sits above the switch height;
	/// otherwise it shows the upper zone. Stars are summed over that zone's 20 levels; with index 2
	/// and the upper zone 4, that is levels 60–79. forceUpdate redraws even when the zone has not
	/// changed.
	/// </summary>
	private void UpdateUI(bool forceUpdate = false)
	{
        int internalZone = m_zone;
        int upperZone = m_bottomLevelChunkIndex + 2;
        int lowerZone = m_bottomLevelChunkIndex + 1;
        if (m_zone != lowerZone && (m_topChunk == null || m_topChunk.transform.localPosition.y > -(m_containerSizeY * 0.5f) + BETWEEN_WORLDS_OFFSET))
        {
            internalZone = lowerZone;
        }
        else if(m_zone != upperZone && m_topChunk != null && m_topChunk.transform.localPosition.y < -(m_containerSizeY * 0.5f) + BETWEEN_WORLDS_OFFSET)
        {
            internalZone = upperZone;
        }

        if (m_zone != internalZone || forceUpdate)
        {
            m_uiZoneName.text = string.Format(TextManager.Get("ChallengeMap.Zone"),internalZone.ToString());
            int firstLevelOfTheZone= internalZone != lowerZone ? (m_bottomLevelChunkIndex+1) * LEVELS_PER_CHUNK : LEVELS_PER_CHUNK * m_bottomLevelChunkIndex;
            int starsOwned = ChallengesDataManager.Instance.GetTotalStarsInRange(m_currentCupId, firstLevelOfTheZone, firstLevelOfTheZone + LEVELS_PER_CHUNK-1);
            m_uiStarsOwned.text = starsOwned.ToString();
            m_zone = internalZone;
        }
    }

    /// <summary>
    /// Resets the header to zone 1 with no stars.
    /// </summary>
    private void UpdateUIForPurchase()
    {
        m_uiZoneName.text = string.Format(TextManager.Get("ChallengeMap.Zone"), "1");
        m_uiStarsOwned.text = "0";
    }
    private void UpdateChunksWithFriends(MapChunk chunk)
    {
    }

    private void UpdateAllChunksWithFriends()
    {
        UpdateChunksWithFriends(m_topChunk);
        UpdateChunksWithFriends(m_bottomChunk);
    }

    /// <summary>
    /// Rebuild order matters: the old chunks go first, then InitialConfig places new ones at the
    /// new cup's progress before they are configured and the header is forced.
    /// </summary>
    private void OnPurchase(Cup cup)
	{
        m_cupSelectionWidget.CupPurchased();
        m_currentCupId = cup.Identifier;
        DeleteChunks();
		InitialConfig();
		ConfigureLevels();
        UpdateUI(true);
    }

    /// <summary>
    /// Without a connection only the no-connection popup appears; otherwise the event is sent and
    /// the no-ads object is shown.
    /// </summary>
    public void OnNoAdsPressed()
    {
        AudioManager.Instance.PlayOneShot(SFX_BUTTON_PRESSED);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
        }
        else
        {
            Core.Analytics.Dispatcher.SendEvent("no_ads_pressed");
            m_noAdsObject.SetActive(true);
        }
    }

    private void SendCustomiseAnalyticEvent()
    {
        // The mode is sent as its integer value.
        Core.Analytics.Dispatcher.Param[] parameters = new Core.Analytics.Dispatcher.Param[1]
        {
                new Core.Analytics.Dispatcher.Param
                {
                    name = "game_mode",
                    value = (int)CommonGamePlayData.GameMode.NORMAL
                },
        };

        Core.Analytics.Dispatcher.SendEvent("cosmetics_pressed",parameters);
    }

    /// <summary>
    /// The map is rebuilt only when the cup id actually changed, but the header is always redrawn.
    /// </summary>
    public void CupSelectionChanged()
    {
        string selectedCupId = LevelManager.Instance.GetCurrentCup().Identifier;
        if (m_currentCupId != selectedCupId)
        {
            m_currentCupId = selectedCupId;
            DeleteChunks();
            InitialConfig();
            ConfigureLevels();
        }
       
        UpdateUI(true);
    }
}
