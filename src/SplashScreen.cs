/*
 * Title screen that samples the frame rate over its first 100 frames to flag slow devices. On a
 * tap, it sends the player to the start screen or, if the first play is not complete, straight
 * into the tutorial level. Awake tells AppDelegateLoudspeaker it is ready for messages, and Start
 * chooses between the TextMeshPro tap-to-play label and a fallback object by language.
 */
using UnityEngine;
using UI;
using Core.Utils;
using Core.Audio;
using Core.Localisation;
using TMPro;

public class SplashScreen : UI.Screen
{
    const string SFX_PRESSED_START = "start";

    [SerializeField]
    private UI.Screen m_startScreen;
    [SerializeField]
    private UI.Screen m_gameplayScreen;
    [SerializeField]
    private GameObject m_tapToPlayText;
    [SerializeField]
    private GameObject m_tapToPlayFallback;

    private float m_deltaTime;
    private int m_counter = 0;
    private float m_avgFPS;

    protected override void Awake()
    {
        MonoSingleton<AppDelegateLoudspeaker>.Instance.SetReadyForMessages();
    }

    protected override void Start()
    {
        var tmPro = m_tapToPlayText.GetComponent<TextMeshProUGUI>();
        var lang = MonoSingleton<DeviceSettingsManager>.Instance.Settings.GetLanguageCode();
        // For Korean and Chinese language codes the TextMeshPro label is hidden and the fallback
        // object is shown instead.
        if (lang.StartsWith("ko") || lang.StartsWith("zh")) 
        {
            tmPro.enabled = false;
            m_tapToPlayFallback.SetActive(true);
        }
        else
        {
            tmPro.SetText(TextManager.Get("SplashScreen.TapToPlay"));
            m_tapToPlayFallback.SetActive(false);
        }
    }


    protected override void Update()
    {
        base.Update();
        if (m_counter < 100)
        {
            m_counter++;
            // m_deltaTime is an exponential moving average of frame time at 10% weight per frame,
            // and m_avgFPS a running average of its inverse; after 100 frames, an average below 28
            // sets slowDevice on every later frame.
            m_deltaTime += (Time.deltaTime - m_deltaTime) * 0.1f;
            float fps = 1.0f / m_deltaTime;
            m_avgFPS = (m_avgFPS * m_counter + fps) / (m_counter + 1.0f);
        }
        else if (m_avgFPS < 28)
        {
            MonoSingleton<SpillzBootstrap>.Instance.slowDevice = true;
        }

        // Checked every frame, so each new press while this screen updates triggers navigation
        // again.
        if (Input.GetMouseButtonDown(0))
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_START);
            if (MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete() )
            {
                MonoSingleton<ScreenManager>.Instance.ReplaceScreen(m_startScreen, false);
            }
            else
            {
                GameplayScreen screen = (GameplayScreen)MonoSingleton<ScreenManager>.Instance.PushScreen(m_gameplayScreen, false);
                Arena arena = MonoSingleton<LevelManager>.Instance.LoadTutorialLevel(null);
                screen.Configure(arena, false, false, false, false);
            }
        }
    }
}
