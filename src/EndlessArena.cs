using System;
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Interface;
using Core.Ads;
using Core.Utils;
using Core.Analytics;
using UnityEngine;
using Core.Localisation;
using Evrario.Utils;
using Application = UnityEngine.Application;

/// <summary>
/// Class controlling gameplay logic for an endless arena.
/// </summary>
public class EndlessArena : Arena
{
    #region Constants
    /// <summary>
    /// The minimum height of the stack of blocks.
    /// </summary>
    private const float MIN_STACK_HEIGHT = 1000f;

    /// <summary>
    /// The height above the top block that the cup spawns at
    /// </summary>
    private const float CUP_SPAWN_HEIGHT = 300.0f;

    /// <summary>
    /// How long to wait after the balls have spawned before the camera tracker is re-enabled
    /// </summary>
    private const float ENDLESS_KILL_BALL_WAIT_TIME = 5.0f;

    /// <summary>
    /// The height above the top block that the spouts spawn
    /// </summary>
    private const float SPOUT_OFFSET = 3.0f;

    /// <summary>
    /// Extra depth added to the distance the shapes are killed down to
    /// </summary>
    private const float DESCENT_KILL_SHAPES_OFFSET = 2.0f;

    /// <summary>
    /// Name of the Sound effects played when the spout is triggered
    /// </summary>
    private const string SPOUT_BALLS_SFX = "extraBalls";

    /// <summary>
    /// Key used to check how many times the player has seen the spout animation.
    /// </summary>
    private const string SEEN_SPOUT_COUNT_KEY = "seen_spout_count";
    #endregion

    #region Fields
    /// <summary>
    /// Blocks that can be spawned
    /// </summary>
    [SerializeField]
    private EndlessBlock[] m_blocks = null;

    /// <summary>
    /// Spout left of the cup
    /// </summary>
    [SerializeField]
    private EndlessSpout m_leftSpout = null;

    /// <summary>
    /// Spout right of the cup
    /// </summary>
    [SerializeField]
    private EndlessSpout m_rightSpout = null;

    /// <summary>
    /// Prefab instance for FTUE hands.
    /// </summary>
    [SerializeField]
    private GameObject m_prefabFtueHand = null;

    /// <summary>
    /// The spawning asset for the central spout that can move with the cup.
    /// </summary>
    [SerializeField]
    private EndlessCentralSpout m_endlessCentralSpout = null;

    /// <summary> Prefab controlling the FTUE animations </summary>
    protected FtueHand m_ftueHand = null;

    /// <summary>
    /// The walls on the side of the arena.
    /// </summary>
    [SerializeField]
    private GameObject[] m_walls = null;
    #endregion

    #region Properties
    /// <summary> List of blocks that in play in the arena. </summary>
    private List<EndlessBlock> m_blocksInPlay = new List<EndlessBlock>();

    /// <summary> Blocks sorted by their difficulty. </summary>
    private Dictionary<int, List<EndlessBlock>> m_sortedBlocks = new Dictionary<int, List<EndlessBlock>>();

    /// <summary>
    /// The height of the stack of blocks
    /// </summary>
    private float m_stackHeight = 0.0f;

    /// <summary>
    /// The number of balls to deploy from a spout
    /// </summary>
    private int m_ballsToSpawn = 5;

    /// <summary>
    /// The number of balls to deploy from a spout with a video ad
    /// </summary>
    private int m_ballsToSpawnVideo = 10;

    /// <summary>
    /// The distance that the cup is moved down
    /// </summary>
    private float m_distance = 0.0f;

    /// <summary>
    /// The starting Y position of the cup
    /// </summary>
    private float m_startY = 0;

    /// <summary>
    /// The height that the energy balls will be spouted from.
    /// </summary>
    private float m_spoutsY = 0;

    /// <summary>
    /// Whether the button press is currently allowed.
    /// </summary>
    private bool m_allowButtonPress = true;

    /// <summary>
    /// Number of time the spout has been shown to the player
    /// </summary>
    private int m_numTimesSeenSpount = 0;

    /// <summary>
    /// The number of balls the player has claimed.
    /// </summary>
    private int m_ballsClaimed = 0;

    /// <summary>
    /// The number of balls from an ad
    /// </summary>
    private int m_ballsFromAds = 0;

    /// <summary>
    /// The number of balls from an ad when the user has no ads enabled
    /// </summary>
    private int m_freeBallsFromNoAds = 0;

    /// <summary>
	/// The bottom block of the arena, the new cup will spawn just above it.
	/// </summary>
	private EndlessBlock m_bottomBlock;

    /// <summary>
    /// All of the game setting for endless
    /// </summary>
    private SpillzServerObjects.SpillzGameSettings m_gameSettings;
    #endregion

    #region Methods
    protected override void Awake()
    {
        base.Awake();

        // Blocks are grouped by their own difficulty so GenerateBlock can pick a random block from
        // the bucket matching the rolled difficulty index.
        for (int i = 0; i < m_blocks.Length; i++)
        {
            int diff = m_blocks[i].GetDifficulty();
            if (!m_sortedBlocks.ContainsKey(diff))
            {
                m_sortedBlocks[diff] = new List<EndlessBlock>();
            }
            m_sortedBlocks[diff].Add(m_blocks[i]);
        }

        // Settings are read before any block is generated, since GenerateBlock and Configure both
        // read m_gameSettings.
        HandleRecievedGameSettings();
        // The seen count persists across sessions, so the spout tutorial hand only shows for the
        // first configured number of openings.
        m_numTimesSeenSpount = PlayerPrefs.GetInt(SEEN_SPOUT_COUNT_KEY, 0);
        EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        GameplayEvents.SetInteraction += HandleInteraction;
    }

    protected override void OnDestroy()
    {
        // Both handlers are static events; unsubscribing here stops a destroyed arena from being
        // called back.
        EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        GameplayEvents.SetInteraction -= HandleInteraction;
    }

    /// <summary>
    /// Handles the recieved game settings.
    /// </summary>
    private void HandleRecievedGameSettings()
    {
        m_gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();

        // The comparer sorts milestones from highest to lowest, so GenerateBlock can stop at the
        // first milestone the distance has reached. It never returns 0, so equal milestones keep
        // no fixed order.
        Array.Sort(m_gameSettings.endlessSettings.difficulties,
            (x, y) => x.milestone < y.milestone ? 1 : -1);
    }

    private void HandleInteraction(bool allowInteraction)
    {
        m_allowButtonPress = allowInteraction;
    }

    /// <summary>
    /// Configures the level with the specified cup and level
    /// </summary>
    /// <param name="cup">The cup that will be instantiated</param>
    /// <param name="level">The level to be instantiated</param>
    public override void Configure(Cup cup, Level level)
    {
        // instantiate level
        base.Configure(cup, level);

        // The hand must exist before Update runs, because Update writes the left spout position
        // into it every frame.
        ConfigureFTUEHands();

        // Endless blocks don't use the level prefab
        EndlessBlock block;
        // Blocks are stacked upwards from zero until the stack is at least MIN_STACK_HEIGHT tall.
        // With 400-high blocks that gives three blocks and a stack height of 1200.
        while (m_stackHeight < MIN_STACK_HEIGHT)
        {
            block = GenerateBlock();
            block.transform.localPosition = new Vector3(0, m_stackHeight, 0);
            m_stackHeight += block.GetHeight();
            m_blocksInPlay.Add(block);
        }
        // The first block generated sits lowest, and the cup after a continue is placed relative
        // to it.
        m_bottomBlock = m_blocksInPlay[0];

        // move cup up to top of arena
        m_cup.transform.localPosition = new Vector3(0, m_stackHeight + CUP_SPAWN_HEIGHT, 0);

        // get the start height.
        m_startY = m_cup.transform.position.y;

        // don't show spouts until the right time
        m_leftSpout.gameObject.SetActive(false);
        m_rightSpout.gameObject.SetActive(false);

        // move the camera to the cup height
        Vector3 cameraPos = Camera.main.transform.position;
        // Only the camera's y is changed, so its x and z framing are kept.
        cameraPos.y = m_cup.transform.position.y;
        Camera.main.transform.position = cameraPos;        

        // The values from settings replace the field defaults of 5 and 10.
        m_ballsToSpawn = m_gameSettings.gamePlaySettings.spoutsFreeBalls;
        m_ballsToSpawnVideo = m_gameSettings.gamePlaySettings.spoutsFreeBallsVideo;

        for (int i = 0; i < m_walls.Length; i++)
        {
            m_walls[i].SetActive(m_gameSettings.endlessSettings.enableWalls);
        }
    }

    /// <summary>
    /// Gets the number of balls claimed.
    /// </summary>
    public int GetBallsClaimed()
    {
        return m_ballsClaimed;
    }

    /// <summary>
    /// Gets the number of balls from an ad
    /// </summary>
    public int GetBallsFromAds()
    {
        return m_ballsFromAds;
    }

    /// <summary>
    /// Gets number of balls that were given for free because the user had ads disabled.
    /// </summary>
    public int GetFreeBallsFromNoAds()
    {
        return m_freeBallsFromNoAds;
    }

    /// <summary>
    /// Configure the prefabs for FTUE hands.
    /// </summary>
    private void ConfigureFTUEHands()
    {
        // Instantiate and cache prefab references
        GameObject ftueHand = Instantiate(m_prefabFtueHand);

        // Set the parent + local position to 0
        ftueHand.transform.SetParent(transform, false);

        // Cache
        m_ftueHand = ftueHand.GetComponent<FtueHand>();

        // Hide after grab
        m_ftueHand.gameObject.SetActive(false);
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Gets the distance the camera has moved down since the start
    /// </summary>
    public float GetDistance()
    {
        // The result is positive as the camera moves down. Here it drives difficulty selection
        // through GenerateBlock.
        return m_startY - Camera.main.transform.position.y;
    }

    /// <summary>
    /// Opens spouts to give player balls
    /// </summary>
    public void OpenSpouts()
    {
        // Opening is skipped while either spout is still spawning, so the deploy buttons and the
        // seen count are not reset partway through a spout.
        if (m_leftSpout.IsSpawningBalls() == false
            && m_rightSpout.IsSpawningBalls() == false)
        {
            // The y is captured once here and Update pins both spouts to it every frame, so they
            // stay put while the cup keeps moving.
            m_spoutsY = m_cup.transform.position.y + SPOUT_OFFSET;
            m_leftSpout.gameObject.SetActive(true);
            m_rightSpout.gameObject.SetActive(true);
            m_leftSpout.PlayOpenAnim();
            m_rightSpout.PlayOpenAnim();

            m_leftSpout.ShowDeployButton();
            m_rightSpout.ShowDeployButton();

			SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
			if (m_numTimesSeenSpount < gameSettings.numTimesToShowSpoutFTUE)
			{
				m_ftueHand.gameObject.SetActive(true);
				m_ftueHand.PlaySpoutAnim();
			}

            // This counts every opening, including ones with no hand shown.
            ++m_numTimesSeenSpount;
            PlayerPrefs.SetInt(SEEN_SPOUT_COUNT_KEY, m_numTimesSeenSpount);
        }
    }

    /// <summary>
    /// Spouts the balls.
    /// </summary>
    /// <param name="spout">The spout that you want to spout balls from.</param>
    public void SpoutBalls(EndlessSpout spout)
    {
        // The spawning check stops a second tap from starting another spout. m_allowButtonPress
        // follows GameplayEvents.SetInteraction.
        if (spout.IsSpawningBalls() == false && m_allowButtonPress)
        {
            m_ftueHand.gameObject.SetActive(false);

            AudioManager.Instance.PlayOneShot(SPOUT_BALLS_SFX, (int)AudioManager.Channel.VFX, 1.0f);

            // Both spouts' buttons are turned off, because only one spout is used per refill.
            m_leftSpout.TurnOffButtons();
            m_rightSpout.TurnOffButtons();
            spout.SpoutBalls(m_ballsToSpawn, cup.GetComponentInChildren<BallSpawner>(), OnBallsSpawned);
            Dispatcher.SendEvent("refill");
            m_ballsClaimed += m_ballsToSpawn;
        }
    }

    /// <summary>
    /// Spout balls after watching a video
    /// </summary>
    /// <param name="spout">The spout that you want to spout balls from.</param>
    public void SpoutBallsVideo(EndlessSpout spout)
    {
        // With no connection this returns before any buttons are turned off, so the player can try
        // again.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
            return;
        }   

        if (m_allowButtonPress)
        {
            m_leftSpout.TurnOffButtons();
            m_rightSpout.TurnOffButtons();

            // The free path counts into m_freeBallsFromNoAds and not m_ballsFromAds, so the two
            // tallies stay separate.
            if (GameSettingsUtils.ShouldGiveFreeSpout())
            {
                AudioManager.Instance.PlayOneShot(SPOUT_BALLS_SFX, (int)AudioManager.Channel.VFX, 1.0f);

                spout.SpoutBalls(m_ballsToSpawnVideo, cup.GetComponentInChildren<BallSpawner>(), OnVideoBallsSpawned);

                m_freeBallsFromNoAds += m_ballsToSpawnVideo;
                m_ballsClaimed += m_ballsToSpawnVideo;
            }
            else
            {
                // The callback runs after the ad, so the spout is checked again here before
                // spawning. Results other than Finished give no balls, and the buttons stay off.
                AdsManager.Instance.ShowUserRequestedAd((result) =>
                {
                    if (result == AdsManager.VideoResult.Finished)
                    {
                        if (spout.IsSpawningBalls() == false)
                        {
                            AudioManager.Instance.PlayOneShot(SPOUT_BALLS_SFX, (int)AudioManager.Channel.VFX, 1.0f);

                            spout.SpoutBalls(m_ballsToSpawnVideo, cup.GetComponentInChildren<BallSpawner>(), OnVideoBallsSpawned);

                            m_ballsFromAds += m_ballsToSpawnVideo;
                            m_ballsClaimed += m_ballsToSpawnVideo;
                        }
                        Dispatcher.SendEvent("ad_video_continue");
                    }
                },
"ExtraBalls");
            }
        }
    }

    /// <summary>
    /// Called when balls finish spawning from video watching.
    /// </summary>
    public void OnVideoBallsSpawned()
    {
        m_leftSpout.TurnOffButtons();
        m_rightSpout.TurnOffButtons();
        Dispatcher.SendEvent("refill_video");
    }

    /// <summary>
    /// Called when the balls finish spawning
    /// </summary>
    public void OnBallsSpawned()
    {
        // The video button is only offered when an ad can be shown. The flag passed in is the
        // inverse of the free-spout rule, so the button matches the path SpoutBallsVideo will
        // take.
        if (AdsManager.Instance.CanShowUserRequestedAd("EndlessArena"))
        {
            m_leftSpout.ShowVideoButton(!GameSettingsUtils.ShouldGiveFreeSpout());
            m_rightSpout.ShowVideoButton(!GameSettingsUtils.ShouldGiveFreeSpout());
        }
    }

    /// <summary>
    /// Remove a block from the list of active blocks.
    /// </summary>
    /// <param name="block">The block that was removed</param>
    public void RemoveBlock(EndlessBlock block)
    {
        // EndlessBlock calls this when its last shape is gone, so the list only holds blocks that
        // still have shapes.
        m_blocksInPlay.Remove(block);
    }

    /// <summary>
    /// Destroys the balls, frees the current blocks and generates new ones.
    /// </summary>
    public IEnumerator DestroyActiveBlocks(bool isEndless)
    {
        CameraTracker cameraTracker = MonoSingleton<LevelManager>.Instance.GetCameraTracker();
       

        // Tracking stays off until OnSpawnFinished turns it back on after the new cup's balls have
        // spawned.
        cameraTracker.SetOnScreenEnabled(false);
      

        // move new blocks to be 1 screen above the new cup position
        Vector3 topBlockPos = m_bottomBlock.transform.position;
        // The bottom block's position is kept before the blocks are destroyed, because the new
        // stack is rebuilt from that base.
        Vector3 localTopBlockPos = m_bottomBlock.transform.localPosition;

        // reset Cup
        Rigidbody2D cupBody = m_cup.GetComponent<Rigidbody2D>();
        // The body is made kinematic so the cup does not fall before it is deactivated and
        // destroyed.
        cupBody.isKinematic = true;

        m_cup.gameObject.SetActive(false);

        // delete all active balls in the arena.
        Ball[] balls = m_ballSpawnPoint.GetComponentsInChildren<Ball>();

        for (int i = 0; i < balls.Length; i++)
        {
            Destroy(balls[i].gameObject);
        }

        // delete all gameobject in the arena.
        for (int i = m_blocksInPlay.Count - 1; i >= 0; i--)
        {
            // Each block pops its shapes over several frames. Going backwards keeps indices valid
            // if a block removes itself through RemoveBlock while it is popping.
            yield return m_blocksInPlay[i].PopAllBlocks();
        }

        // delete all active blocks
        for (int i = 0; i < m_blocksInPlay.Count; i++)
        {
            // A block whose shapes were all popped has already destroyed itself, so null entries
            // are skipped.
            if (m_blocksInPlay[i] != null && m_blocksInPlay[i].gameObject != null)
            {
                Destroy(m_blocksInPlay[i].gameObject);
            }
        }
        m_blocksInPlay.Clear();

        // generate a whole new stack of blocks
        m_stackHeight = 0.0f;
        EndlessBlock newTopBlock = null;
        // The new stack is built upwards until it reaches the old cup's world height. That cup is
        // inactive but its transform is still readable.
        while (m_cup.transform.position.y > topBlockPos.y + m_stackHeight)
        {
            EndlessBlock block = GenerateBlock();
            block.transform.localPosition = localTopBlockPos + new Vector3(0, m_stackHeight, 0);
            m_stackHeight += block.GetHeight();
            m_blocksInPlay.Add(block);
            newTopBlock = block;
        }
        // Update compares the cup's local y with the stack top, which sits this far above the
        // container's origin.
        m_stackHeight += localTopBlockPos.y;
        // If the cup is not above the base, the loop never runs, and this index and newTopBlock
        // would both be empty.
        m_bottomBlock = m_blocksInPlay[0];

        // The old cup is destroyed only after its position has been used as the target for the new
        // stack.
        Destroy(m_cup.gameObject);
        // Just created a new stack of blocks so create new cup and move to the right place.
        m_cup = Instantiate(MonoSingleton<LevelManager>.Instance.GetCurrentCup(), m_levelContainer, false);

		BallSpawner[] ballSpawners = m_cup.GetComponentsInChildren<BallSpawner>();
		foreach (BallSpawner ballSpawner in ballSpawners)
		{
			ballSpawner.SetNumBalls(m_gameSettings.gamePlaySettings.ballsInCupAfterContinue);
			// OnSpawnFinished() creates its coroutine object here; the spawner decides when to run
			// it.
			ballSpawner.SetBallSpawnCallBack(OnSpawnFinished());
			ballSpawner.Configure(m_ballSpawnPoint);
		}

        // move cup up to top of arena
        m_cup.transform.localPosition = new Vector3(0, newTopBlock.transform.localPosition.y + newTopBlock.GetHeight() + CUP_SPAWN_HEIGHT, 0);
        // The camera snaps to the new cup, which is placed CUP_SPAWN_HEIGHT above the top of the
        // new stack.
        cameraTracker.SnapToCup();
        
    }

    /// <summary>
    /// Called when ball spawning has stopped, re-enables the camera tracker after a delay
    /// </summary>
    public IEnumerator OnSpawnFinished()
    {
        // This waits 5 seconds before tracking resumes, so the new balls can settle first.
        yield return new WaitForSeconds(ENDLESS_KILL_BALL_WAIT_TIME);
        CameraTracker cameraTracker = MonoSingleton<LevelManager>.Instance.GetCameraTracker();
        cameraTracker.SetOnScreenEnabled(true);
    }

    /// <summary>
    /// Monobehaviour update method
    /// </summary>
    protected override void Update()
    {
        // The check uses the cup's local y, which is compared against m_stackHeight.
        Vector3 localPosition = m_cup.transform.localPosition;

        // Check the cup position to see if we can spawn new endless block.
        if (localPosition.y < m_stackHeight)
        {
            // At most one block is added per frame when the cup drops below the stack top. Adding
            // a block shifts the arena down and the container up by the block's height, and
            // m_distance places each new block further down.
            EndlessBlock block = GenerateBlock();
            m_distance += block.GetHeight();
            transform.localPosition -= new Vector3(0, block.GetHeight(), 0);
            m_levelContainer.localPosition += new Vector3(0, block.GetHeight(), 0);
            block.transform.localPosition -= new Vector3(0, m_distance, 0);
            // m_stackHeight drops with each new block, so the next block is only generated after
            // the cup falls a further block height.
            m_stackHeight -= block.GetHeight();
            m_bottomBlock = block;
            m_blocksInPlay.Add(block);
        }

        Vector3 leftSpoutPos = m_leftSpout.transform.position;
        Vector3 rightSpoutPos = m_rightSpout.transform.position;
        leftSpoutPos.y = m_spoutsY;
        rightSpoutPos.y = m_spoutsY;

        // The tutorial hand is pinned to the left spout's position every frame.
        m_leftSpout.transform.position = m_ftueHand.transform.position = leftSpoutPos;
        m_rightSpout.transform.position = rightSpoutPos;
    }

    /// <summary>
    /// Chooses which arena should be generated on the stack.
    /// </summary>
    private EndlessBlock GenerateBlock()
    {
        int diff = 0;
        float distance = GetDistance();
        int i = 0;
        // The difficulties are sorted by milestone from highest to lowest, so the first milestone
        // the distance has reached is the band used. If no milestone has been reached, diff stays
        // 0.
        for (; i < m_gameSettings.endlessSettings.difficulties.Length; i++)
        {
            if (distance >= m_gameSettings.endlessSettings.difficulties[i].milestone)
            {
                float rand = UnityEngine.Random.value;

                float max = 0;

                int j = 0;

                for (; j < m_gameSettings.endlessSettings.difficulties[i].probabilities.Length; j++)
                {
                    // The weights are normalised by their sum. Weights of 1 and 3 give a 0.25
                    // chance of index 0 and 0.75 of index 1.
                    max += m_gameSettings.endlessSettings.difficulties[i].probabilities[j];
                }

                float probability = 0;

                for (j = 0; j < m_gameSettings.endlessSettings.difficulties[i].probabilities.Length; j++)
                {
                    probability += (m_gameSettings.endlessSettings.difficulties[i].probabilities[j] / max);

                    // If rounding leaves the cumulative total just below rand, no index matches
                    // and diff stays 0.
                    if (rand <= probability)
                    {
                        diff = j;
                        break;
                    }
                }
                break;
            }
        }

        EndlessBlock[] possibleBlocks = m_blocks;

        // If no block has the rolled difficulty, a block is picked from all blocks.
        if (m_sortedBlocks.ContainsKey(diff))
        {
            possibleBlocks = m_sortedBlocks[diff].ToArray();
        }
        var block = Instantiate(possibleBlocks[UnityEngine.Random.Range(0, possibleBlocks.Length)], m_levelContainer, false);

        block.SetEndlessArena(this);

        return block;
    }

    /// <summary>
    /// Kills the shapes in the arena in a wave that gradually makes it way down the arena.
    /// </summary>
    /// <param name="depth">The number of metres down that the wave will take the shapes</param>
    /// <param name="speed">How many metres a second the walls move down.</param>
    public void KillTheShapesDownToADepth(float depth, float speed)
    {
        StartCoroutine(KillTheShapesGradually(depth, speed));
    }

    /// <summary>
    /// Kills the shapes gradually.
    /// </summary>
    /// <param name="numMetres">The number of metres down that the wave will take the shapes</param>
    /// <param name="metresPerSecond">How many metres a second the walls move down.</param>
    private IEnumerator KillTheShapesGradually(float numMetres, float metresPerSecond)
    {
        Ball[] balls = m_levelContainer.GetComponentsInChildren<Ball>();

        SetActiveCupAndBalls(balls, false);

        // The wave starts 2 metres above zero, so shapes just above the start height are also
        // reached.
        float distMoved = -DESCENT_KILL_SHAPES_OFFSET;

        numMetres = numMetres + DESCENT_KILL_SHAPES_OFFSET;

        do
        {
            yield return null;

            // Unscaled time keeps the wave moving even when the time scale is paused or slowed.
            float dX = -metresPerSecond * Time.unscaledDeltaTime;
            distMoved += dX;
            MoveCupAndBalls(balls, dX);

            // The shapes are fetched again every frame, because tapped shapes and blocks are
            // removed as the wave moves.
            Shape[] shapes = m_levelContainer.GetComponentsInChildren<Shape>();
            foreach (Shape shape in shapes)
            {
                if (shape != null)
                {
                    if (shape.gameObject.activeSelf == true)
                    {
                        // get dist the sahpes have been moved
                        float distance = shape.transform.position.y - m_startY;
                        // get bottom of shape.
                        RectTransform rect = (RectTransform)(shape.transform);
                        Vector3[] corners = new Vector3[4];
                        rect.GetWorldCorners(corners);
                        float size = Mathf.Abs(corners[0].y - corners[2].y);

                        //move the shape down by half its size
                        distance += size / 2;

                        // if the wall way down has engulfed the centre of the shape then destroy it
                        if (distance > distMoved)
                        {
                            shape.Tapped(false);
                        }
                    }
                }
            }
        }
        while (distMoved > -numMetres);

        // The balls and cup that were hidden at the start are shown again, moved down by the full
        // wave depth.
        SetActiveCupAndBalls(balls, true);
    }

    /// <summary>
    /// Sets the active state of the balls and the cup.
    /// </summary>
    /// <param name="balls">An array of balls</param>
    /// <param name="active">Whether the cup and balls should be set active or not.</param>
    private void SetActiveCupAndBalls(Ball[] balls, bool active)
    {
        foreach (Ball ball in balls)
        {
            ball.gameObject.SetActive(active);
        }

        cup.gameObject.SetActive(active);
    }

    /// <summary>
    /// Moves the cup and balls down by a certain amount
    /// </summary>
    /// <param name="balls">An array of all the balls in the arena so far</param>
    /// <param name="dY">The amount they should be moved by</param>
    private void MoveCupAndBalls(Ball[] balls, float dY)
    {
        foreach (Ball ball in balls)
        {
            Vector3 position = ball.gameObject.transform.position;
            position.y += dY;
            ball.gameObject.transform.position = position;
        }

        Vector3 cupPos = cup.gameObject.transform.position;
        cupPos.y += dY;
        cup.gameObject.transform.position = cupPos;
    }


    /// <summary>
    /// Deploy the enerdrink gun, central spout that follows the cup.
    /// </summary>
    /// <param name="numBalls">The number of balls to deploy.</param>
    public void DeployEndlessSpout(int numBalls)
    {
        (m_centralSpout as EndlessCentralSpout).StartSpout(cup.transform, numBalls);
    }
    #endregion
}
