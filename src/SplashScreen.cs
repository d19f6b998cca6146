/*
 * First screen. On Start it hides one child text, moves the tap-to-play label and, for Korean or
 * Chinese language codes, swaps that label for a fallback object. Each frame, Update averages the
 * frame rate over the first 100 frames and flags a slow device in SpillzBootstrap. Any press moves
 * on to the start screen, or to the tutorial level if the first play is not yet complete.
 */
using UnityEngine;
using UI;
using Core.Utils;
using Core.Audio;
using Core.Analytics;
using UnityEngine.SceneManagement;
using Core.Events;
using Core.Localisation;
using TMPro;

public class SplashScreen : UI.Screen
{
    [SerializeField] private UI.Screen m_startScreen;
    [SerializeField] private UI.Screen m_gameplayScreen;
    [SerializeField] private GameObject m_tapToPlayText;
    [SerializeField] private GameObject m_tapToPlayFallback;

    float m_deltaTime = 0.0f;

    int m_counter = 0;
    float m_avgFPS = 0;

    private const string SFX_PRESSED_START = "start";

    /// <summary>
    /// Left empty and without a base call, so the base Screen Awake does not run for this screen.
    /// </summary>
    protected override void Awake()
    {
    }

    protected override void Start()
    {
        // Both lookups rely on these child paths existing; a missing one returns null, and the
        // member access that follows throws.
        transform.Find("Image/TextMeshPro Text").gameObject.SetActive(false);
        transform.Find("TextTapToPlay").localPosition = new Vector3(0f, 10f, 0f);
		 var texts = GetComponentsInChildren<TMPro.TextMeshProUGUI>();
        foreach (var t in texts)
        {
            print("   *Splash*   " + t.name + "    " + t.text +"    " + t.transform.parent.name + "     " + t.transform.parent.parent.name + "    *N*    " + transform.name);
        }
        var tapToPlayTextEntry = m_tapToPlayText.GetComponent<TextMeshProUGUI>();
        var language = MonoSingleton<DeviceSettingsManager>.Instance.Settings.GetLanguageCode();
        // This is a prefix match, so codes such as "zh-Hans" or "ko-KR" also use the fallback.
        if (language.StartsWith("ko") || language.StartsWith("zh"))
        {
            tapToPlayTextEntry.enabled = false;
            m_tapToPlayFallback.SetActive(true);
        }
        else
        {   tapToPlayTextEntry.SetText(TextManager.Get("SplashScreen.TapToPlay"));
            m_tapToPlayFallback.SetActive(false);
        }
    }

    protected override void Update()
    {
        // FPS: https://wiki.unity3d.com/index.php/FramesPerSecond
        base.Update();
        if(m_counter < 100)
        {
            m_counter++;
            // Exponential smoothing of frame time with weight 0.1 from the first frame's time; e.g.
            // 0.016 s toward 0.033 s gives 0.0177 s.
            m_deltaTime += (Time.deltaTime - m_deltaTime) * (m_counter == 1 ? 1f : 0.1f);
            float fps = 1.0f / m_deltaTime;
            // Running mean of the first 100 smoothed readings: 30 fps followed by 20 fps gives
            // (30·1 + 20)/2 = 25.
            m_avgFPS = (m_avgFPS * (m_counter - 1) + fps) / m_counter;
        }
        else if(m_avgFPS < 28)
        {
            MonoSingleton<SpillzBootstrap>.Instance.slowDevice = true;
        }

        if (Input.GetMouseButtonDown( 0 ) )
        {
            Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(SFX_PRESSED_START);
            
            if(MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
            {
                MonoSingleton<ScreenManager>.Instance.ReplaceScreen(m_startScreen);
            }
            else{
                GameplayScreen gameplayScreen = (GameplayScreen)MonoSingleton<ScreenManager>.Instance.PushScreen(m_gameplayScreen);
                Arena arena = MonoSingleton<LevelManager>.Instance.LoadTutorialLevel();
                gameplayScreen.Configure(arena, false, false, false, false);
            }
        }
    }
}
