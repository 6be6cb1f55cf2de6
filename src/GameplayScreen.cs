/*
 * Runs the in-play HUD for one play of a level in challenge, endless, AR, daily challenge or
 * first-play tutorial mode. Configure records the mode flags and arena, and is called again by
 * OnRetryPressed and after a failed tutorial. Each frame Update reads the cup's ball count, then
 * either advances the endless distance or counts down a timed level, and takes snapshots for the
 * share popup. A play ends in one of three ways: the LevelFinished event starts
 * StopCountBallsTimer, which awards stars; ball shortage in endless runs EndlessCountdown; or the
 * timed countdown reaching zero calls TimerOver. Retry and quit go through optional interstitial
 * ads whose callbacks, OnRetryPressed and OnAdFinished, rebuild the arena or leave the screen.
 * Much of the code coordinates through shared flags such as m_stopCounting, m_pauseTime and
 * m_shouldDecreaseTimer.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Facebook;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Kanga;
using Kanga.Utils;
using KangaObjects;
using KangaServer;
using Spillz.Frontend;
using TouchScript.Gestures;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen passes itself to LeaderboardServer as its delegate, so leaderboard results reach
/// GotLeaderboard through LeaderboardSuccess.
/// </summary>
public class GameplayScreen : XPBarScreen, LeaderboardServer.IDelegate
{
    /// <summary>
    /// Seconds left at which the timer warning animation starts, and the starting value of the
    /// field that tracks the next countdown beep.
    /// </summary>
    const int WARNING_START = 10;
    const string ANIM_SCALE_TIMER = "TUILargeToSmall";
    const string ANIM_PULSE_TIMER = "Pulse";
    const string ANIM_WARNING = "TUITimeWarning";
    const string ANIM_WARNING_END = "TUITimeWarningEnd";
    const string ANIM_GAME_OVER = "TUITimeOut";
    const string EGG_TIMER = "EggTimerSequence";
    const string ANIM_TIMER_ENTRY = "TUITransEntry";
    const string ANIM_DEFAULT = "Default";
    const string ANIM_CHALLENGE_REACHED_LEVEL_END = "ChallengeCountdown";
    const string ANIM_CHALLENGE_TIME_LOST = "ChallengeTimeLost";
    const string ANIM_POWERUP_INTRO = "PowerUpIntro";
    const string ANIM_POWERUP_OUTRO = "PowerUpOutro";
    const string ANIM_POWERUP_EXPIRING = "PowerUpExpiring";
    const string ANIM_FLICKER = "Flicker";
    public const string CHALLENGES_BEATEN_KEY = "challenges_beaten";

    const string USED_CONTINUE = "usedContinue";
    const string IS_ENDLESS = "isEndless";
    const string GAME_OVER_ANIM = "GameOverContinue2Retry";
    const string GAME_OVER_ANIM_NO_VIDEO = "GameOverContinueNoVideo";
    const string GAME_OVER_ANIM_FREE_AD_CONTINUE_USED = "usedFreeContinue";

    /// <summary>
    /// Seconds that m_isRetryPressed stays true after a retry; during this time a second game-over
    /// retry press and the endless ball-shortage check are both ignored.
    /// </summary>
    const float RETRY_TIME_DELAY = 0.1f;
    /// <summary>
    /// Seconds shared by three timers: the settle delay in StopCountBallsTimer, the total length of
    /// EndlessCountdown, and the recovery window in DisableShapeInteracion.
    /// </summary>
    const float WAIT_TIME = 3f;
    const float COUNTDOWN_TIME = 2;
    /// <summary>
    /// Seconds at the start of EndlessCountdown before the game-over UI appears.
    /// </summary>
    const float GRACE_TIME = 1;

    /// <summary>
    /// PlayerPrefs key for the number of endless plays left before a bonus spin; when the key is
    /// missing the stored value reads as -1.
    /// </summary>
    const string KEY_NUM_ENDLESS_PLAYS_UNTIL_NEXT_BONUS_SPIN = "num_Endless_Plays_Until_Next_Bonus_Spin";

    const string SFX_PAUSE_OPEN = "pause";
    const string SFX_PAUSE_CLOSE = "buttonClick";
    const string SFX_PRESSED_QUIT = "back";
    const string SFX_PRESSED_RETRY = "buttonClick";
    const string SFX_CONTINUE_PRESSED = "start";
    const string SFX_NO_THANKS_PRESSED = "buttonClick";
    const string SFX_PRESSED_BONUS_SPINNER_BUTTON = "buttonClick";
    const string SFX_TIME_UP = "loseCountdownEnd";
    const string SFX_TIME_OVER = "timesUp";
    const string SFX_COUNT_DOWN = "countDown";
    /// <summary>
    /// Added to the remaining time before truncating. For the beep at index 10, Truncate(t + 0.5)
    /// equals 10 for t in [9.5, 10.5), so each beep lands on the rounded second shown on screen.
    /// </summary>
    const float SFX_COUNT_DOWN_TIMER_ADJUSTMENT = 0.5f;

    const string CROSS_PROMOLOCATION_FEATURE = "GameOverScreenFeature";
    const string CROSS_PROMOLOCATION_AMBIENT = "GameOverScreenAmbient";

    // Inspector fields
    [SerializeField] Text m_numBallsInCup;
    [SerializeField] Text m_distanceTravelled;
    [SerializeField] GameObject m_pauseUI;
    [SerializeField] GameObject m_pauseButton;
    [SerializeField] EndlessOverWidget m_endlessOverUI;
    [SerializeField] Animator m_endlessOverUIAnim;
    [SerializeField] BonusButtonSpin m_bonusSpinButton;

    /// <summary>
    /// Copied into m_warningIndex by Configure and ResetTimeElements; it sets the first second that
    /// gets a countdown beep.
    /// </summary>
    [SerializeField] int m_warningTimer = WARNING_START;
    [SerializeField] PowerupTimer m_powerUpTimer;

    [SerializeField] GameObject m_newDistanceUI;
    [SerializeField] GameObject m_challengeCompleteUI;
    [SerializeField] GameObject m_arStartScreen;
    [SerializeField] GameObject m_arDetectingSurface;
    [SerializeField] Button m_continueButton;
    [SerializeField] StarRequirementPopup m_starRequirement;
    [SerializeField] MilestoneWidget m_milestonePrefab;
    /// <summary>
    /// Added to each milestone's local y so that a milestone at the arena's current distance sits
    /// at this height.
    /// </summary>
    [SerializeField] float m_milestonOffsetY;

    [SerializeField] StarsWidget m_starsWidget;
    [SerializeField] Text m_challengeCompleteLevelSelectText;
    [SerializeField] Button m_challengeCompleteRetryButtonObject;
    [SerializeField] Image m_challengeCompleteRetryButtonImage;
    [SerializeField] Text m_challengeCompleteRetryButtonText;
    [SerializeField] UI.Screen m_startScreen;
    [SerializeField] ChallengeComplete m_challengeComplete;
    [SerializeField] Text m_pauseLevelText;
    [SerializeField] Text m_startLevelText;
    [SerializeField] GameObject m_dontDropGO;
    [SerializeField] Text m_dontDropTextFirstLine;
    [SerializeField] Text m_dontDropTextSecondLine;
    [SerializeField] Transform m_messageBoxContainer;
    /// <summary>
    /// Given the ball count every frame; its ShouldCaptureScreen decides when to take the final
    /// share snapshot, once per play.
    /// </summary>
    ShareMomentCheck m_shareMomentCheck = new ShareMomentCheck();

    [SerializeField] GameObject m_prefabFtueHand;
    [SerializeField] FTUEPhoneTilt m_prefabFtueAccelControl;
    [SerializeField] Animator m_dontDropAnim;
    [SerializeField] Text m_highScoreText;
    [SerializeField] StarRequirementWidget m_gameplayStarReqs;
    [SerializeField] PopupShareMomentSpillz m_shareMomentPopupPrefab;
    /// <summary>
    /// Endless distance in metres between spout openings; Configure replaces it with the settings'
    /// funnelDistance.
    /// </summary>
    int m_newBallsDistance = 10;

    [SerializeField] BonusSpinner m_bonusSpinner;

    /// <summary>
    /// Cleared when DisableShapeInteracion times out without the balls recovering; OnPausePressed
    /// does nothing while it is false.
    /// </summary>
    bool m_allowPause = true;
    [SerializeField] Text m_timerDisplayText;
    [SerializeField] GameObject m_timerGameObject;
    [SerializeField] GameObject m_eggTimer;

    [SerializeField] ChallengeSpout m_challengeSpout;

    [SerializeField] RectTransform m_screenShotFrame;

    [SerializeField] GameObject m_quickRestart;

    //Ad spaces
    [SerializeField] GameObject m_crossPromotionAmbientContainer;
    [SerializeField] GameObject m_crossPromotionAmbientContainerEndless;
    [SerializeField] GameObject m_crossPromotionAmbientModel;
    [SerializeField] GameObject m_crossPromotionFeaturedContainer;
    [SerializeField] GameObject m_crossPromotionFeaturedContainerEndless;
    [SerializeField] GameObject m_crossPromotionFeaturedModel;
    [SerializeField] GameObject m_popUpNoConnection;
    [SerializeField] PopUpExtraBalls m_popUpExtraBalls;
    [SerializeField] GameObject m_shareMomentContainer;

    /// <summary>
    /// Holds at most one cross-promotion instance; GenerateCrossPromotion creates nothing while it
    /// is set, and OnRetryPressed destroys it.
    /// </summary>
    private GameObject m_crossPromotionObject;

    //Daily Challenge
    [SerializeField] DailyChallengeStart m_dailyChallengeStart;
    [SerializeField] DailyChallengeEnd m_dailyChallengeEnd;
    [SerializeField] GameObject m_pauseRetry;

    //private values
    List<MilestoneWidget> m_milestones;
    Arena m_arena;
    /// <summary>
    /// Latest snapshot for the share popup. It stays null until the first capture finishes, and
    /// OnRetryPressed clears it so the next play takes a new one.
    /// </summary>
    Texture2D m_textureSnap;
    int m_numBalls;
    int m_distance;
    /// <summary>
    /// Endless distance at which spouts last opened; OnRetryPressed resets it to 0 for a new
    /// endless run.
    /// </summary>
    int m_lastNewBalls = 0;
    int m_bestDistance;
    int m_shapesPoppedCount;
	bool m_gotFinalScreenShot;
    bool m_isAR;
    bool m_isEndless;
    /// <summary>
    /// While true, the cup ball count and the endless distance stop updating. It is set when a play
    /// ends or when the game is paused.
    /// </summary>
    bool m_stopCounting;
    bool m_usedContinue;
    bool m_freeContinueUsed;
    bool m_isRetryPressed;

    bool m_isDailyChallenge;
    bool m_isTimeToDoBonusSpin;

    bool m_ftueMode;
    CameraTracker m_camera;
    /// <summary>
    /// Coroutine handles kept so that OnRetryPressed can stop them; a null stars handle also lets
    /// HandleLevelFinished start the stars coroutine again.
    /// </summary>
    IEnumerator m_starsCoroutine;
    IEnumerator m_endlessOverCoroutine;
    IEnumerator m_disableInput;

    FtueHand m_ftueHand;
    private SpillzServerObjects.SpillzGameSettings m_settings;

    //AR mode
    private bool isPlatformPlaced = false;

    /// <summary>
    /// Makes OnAdFinished navigate at most once for this screen instance.
    /// </summary>
    bool m_quit;
    /// <summary>
    /// Blocks UpdateEndless from starting a second EndlessCountdown while one is already running.
    /// </summary>
    bool m_startedCountingDown;
    PopupShareMomentSpillz m_popupShareMoment;
    private bool m_helperCupUsed;
    private bool m_challengeSpountBallsTaken;
    LeaderboardServer m_leaderboardServer;

    /// <summary>
    /// Every static event subscribed here is removed in OnDestroy, so a destroyed screen gets no
    /// more callbacks. The pause button stays hidden until the first tutorial play is complete.
    /// </summary>
    protected override void Awake()
    {
        GameplayEvents.LevelFinished += HandleLevelFinished;
        AREvents.SurfaceDetected += HandleARSurfaceDetectedEvent;
        AREvents.SurfaceLost += HandleARSurfaceLostEvent;
        AREvents.PlatformPlaced += HandlePlatformPlacedEvent;
        GameplayEvents.ShapePressed += HandleShapePressed;
        KangaEvents.GameSettingsUpdated += HandleRecievedGameSettings;
        GameplayEvents.GamePaused += HandleGamePaused;
        GameplayEvents.ShowNoConnection += ShowPopUpNoConnection;

        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            m_pauseButton.SetActive(false);
        }

        m_milestones = new List<MilestoneWidget>();
        m_camera = MonoSingleton<LevelManager>.Instance.GetCameraTracker();
        // Gameplay uses the looping background channel: the plain background channel is paused and
        // the loop channel resumed.
        MonoSingleton<AudioManager>.Instance.PauseChannel(CHANNEL.BGM, 0);
        MonoSingleton<AudioManager>.Instance.UnpauseChannel(CHANNEL.BGM_LOOP, 0);

        m_settings = SpillzGameSettingsManager.Instance.GetGameSettings();
    }

    /// <summary>
    /// This reads m_isDailyChallenge and m_isAR, which Configure sets, so the outcome depends on
    /// whether Configure ran before Start. During the first tutorial play, the tutorial level gets
    /// the message box container and no banner is shown.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            FtueLevel ftueLevel = MonoSingleton<FtueSystem>.Instance.GetFtueLevel();
            ftueLevel.SetMessageBoxContainer(m_messageBoxContainer);
        }
        else if (!m_isDailyChallenge)
        {
            AdsManager.Instance.EnableBannerAds(!MonoSingleton<SpillzBootstrap>.Instance.slowDevice);
        }

        if (m_isAR)
        {
            HideXPBar(true);
        }

        // Quick restart needs the setting turned on, a non-endless and non-AR level, and a real
        // level index (above -1). The next line also rules out the daily challenge.
        var canQuicKRestart = m_settings.gamePlaySettings.quickRestart
            && !MonoSingleton<LevelManager>.Instance.IsCurrentLevelEndless()
            && !m_isAR
            && MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex() > -1;

        m_quickRestart.SetActive(canQuicKRestart && !(MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.DAILY_CHALLENGE));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_arena != null)
        {
            Destroy(m_arena.gameObject);
        }

        GameplayEvents.LevelFinished -= HandleLevelFinished;
        AREvents.SurfaceDetected -= HandleARSurfaceDetectedEvent;
        AREvents.SurfaceLost -= HandleARSurfaceLostEvent;
        AREvents.PlatformPlaced -= HandlePlatformPlacedEvent;
        GameplayEvents.ShapePressed -= HandleShapePressed;
        KangaEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        GameplayEvents.GamePaused -= HandleGamePaused;
        GameplayEvents.ShowNoConnection -= ShowPopUpNoConnection;
    }


    /// <summary>
    /// Re-reads settings whenever they update; values such as minBallsEndless and funnelDistance
    /// are read from m_settings later.
    /// </summary>
    void HandleRecievedGameSettings()
    {
        m_settings = SpillzGameSettingsManager.Instance.GetGameSettings();
    }

    /// <summary>
    /// Only regular challenge levels offer extra balls. Shapes are enabled only when no popup was
    /// shown, and only if the star requirement panel is hidden; otherwise StarReqClicked enables
    /// them later.
    /// </summary>
    public void TryShowExtraBalls()
    {
        if (!m_isAR && !m_isEndless && !m_ftueMode && !m_isDailyChallenge)
        {
            int currentLevelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();

            bool showingPopUp = m_popUpExtraBalls.TryShowPopUp(currentLevelIndex, OnHelpCupPressed, OnExtraBallsPressed);

            if (!m_starRequirement.gameObject.activeInHierarchy)
            {
                GameplayEvents.SendShapeInteractionEvent(!showingPopUp);
            }
        }
    }

    /// <summary>
    /// The flag makes the challenge analytics report the spout's ball count as extra_balls_taken.
    /// </summary>
    void OnExtraBallsPressed()
    {
        m_challengeSpout.OnExtraBallsPopUpPressed();
        m_challengeSpountBallsTaken = true;
    }

    /// <summary>
    /// Recorded so that SendGameFinishedAnalytics reports the cup type as helperCup instead of the
    /// equipped cup.
    /// </summary>
    void OnHelpCupPressed()
    {
        m_helperCupUsed = true;

        ChangeCurrentCup();
    }

    void ChangeCurrentCup()
    {
        m_arena.SwapCup();
    }

    /// <summary>
    /// Counts plays per level under a key prefix plus the level index; for example, a third play of
    /// level index 4 stores 3. AR, endless and tutorial plays are not counted.
    /// </summary>
    private void PlayedLevel()
    {
        if (!m_isAR && !m_isEndless && !m_ftueMode)
        {
            string currentLevelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex().ToString();
            int timesPlayedLevel = SaveDataManager.GetInt("extra_balls_level_played_", currentLevelIndex, 0);
            timesPlayedLevel++;
            SaveDataManager.SetInt("extra_balls_level_played_", currentLevelIndex, timesPlayedLevel);
        }
    }

    /// <summary>
    /// Sets the screen up for one play on the given arena. It is called from outside, again on
    /// retry, and after a failed tutorial. The mode flags and m_arena are set before PlayedLevel,
    /// IncrementGamesPlayed and PowerUps, which read them.
    /// </summary>
    public void Configure(Arena arena, bool isAR = false, bool isEndless = false, bool skipIntro = false, bool isRetry = false)
    {
        // The beep index and the warning flag are reset so that every play beeps and warns again
        // from the start.
        m_warningIndex = m_warningTimer;
        m_tenSecondsWarningShown = false;

        m_canCancelTimerWarningAnim = false;

        // While the star requirement panel is up, the loop music waits until the panel is
        // dismissed by a tap handled in Update.
        if (!m_starRequirement.gameObject.activeInHierarchy)
        {
            MonoSingleton<AudioManager>.Instance.UnpauseChannel(CHANNEL.BGM_LOOP, 0);
        }

        // Read before ConfigureEndless or ConfigureChallenge run, because those set the game mode
        // themselves, and ConfigureChallenge keeps the daily challenge mode only because this flag
        // is already set.
        if (MonoSingleton<LevelManager>.Instance.GetGameMode() == LevelManager.GameMode.DAILY_CHALLENGE)
        {
            m_isDailyChallenge = true;
        }

        m_arDetectingSurface.SetActive(isAR);
        isPlatformPlaced = false;
        m_stopCounting = false;
        m_isEndless = isEndless;
        m_isAR = isAR;
        m_arena = arena;
        // Tutorial mode holds while the first play is not yet complete.
        m_ftueMode = !MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete();
        PlayedLevel();
        IncrementGamesPlayed();
        m_shareMomentCheck.Init();
        m_shapesPoppedCount = 0;
        m_gotFinalScreenShot = false;
        m_helperCupUsed = false;
        m_challengeSpountBallsTaken = false;
        MonoSingleton<PowerUps>.Instance.Configure(arena, this, m_powerUpTimer);
        m_powerUpTimer.ShowPowerUpPanel(false);

        // Endless has no star requirement step, so StarReqClicked runs directly to enable shapes
        // and show the tilt hint. The central spout is cast to the endless type and set up with
        // the challenge ball spawner.
        if (m_isEndless)
        {
            ConfigureEndless();

            m_camera.SetEndless(true);
            m_camera.SetOnScreenEnabled(true);
            m_starRequirement.gameObject.SetActive(false);

            StarReqClicked();
            EndlessCentralSpout endlessSpout = m_arena.GetCentralSpout() as EndlessCentralSpout;
            endlessSpout.Configure(m_settings, m_arena.GetChallengeBallSpawner());
        }
        else
        {
            // For regular timed or untimed levels, the star requirement panel shows the level's
            // required time and whether it is a boss level; the boss flag is false when the arena
            // has no level.
            if (!m_ftueMode && !m_isDailyChallenge)
            {
                var animator = m_timerGameObject.GetComponent<Animator>();
                animator.StopPlayback();

                float levelTime = MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
                m_starRequirement.Configure(m_arena.level, levelTime, m_arena.level == null ? false : m_arena.level.IsBossLevel());
                PlayTimerAnim(ANIM_TIMER_ENTRY);

                m_gameplayStarReqs.gameObject.SetActive(true);
            }

            m_dontDropGO.SetActive(false);

            // AR plays skip the camera intro: the timer animation and challenge start at once, and
            // the camera snaps to the cup.
            if (m_isAR || (!m_isAR && !MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete() && !m_ftueMode))
            {
                m_starRequirement.gameObject.SetActive(false);
                StartTimerAnimation();

                ConfigureChallenge();
                m_camera.SetFollow(true);
                m_camera.SnapToCup();
                m_camera.SetEndless(false);
            }
            else if (!m_ftueMode)
            {
                m_camera.SetOffScreenEnabled(false);
                m_camera.SetOnScreenEnabled(false);
                GameplayEvents.SendShapeInteractionEvent(false);
                m_camera.SetFollow(false);
                m_camera.SetEndless(false);

                m_camera.LerpToPosition(arena.level.GetCupContainer().position, ConfigureChallenge);

                // Timed and daily challenge levels hide the central spout; other levels configure
                // the challenge spout, passing isRetry through.
                if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED || m_isDailyChallenge)
                {
                    var centralSpout = m_arena.GetCentralSpout() as ChallengeSpout;
                    centralSpout.gameObject.SetActive(false);
                }
                else
                {
                    m_challengeSpout.Configure(m_settings, m_arena.level.GetCupContainer(), arena.cup.GetBallSpawner(), isRetry);
                }
            }

            m_gameplayStarReqs.Configure(m_arena);
        }

        // In a daily challenge, m_timer restarts at 0 and becomes the time reported as score. The
        // pause menu's retry is hidden.
        if (m_isDailyChallenge)
        {
            m_timer = 0;
            m_pauseRetry.SetActive(false);
            m_starRequirement.gameObject.SetActive(false);
            m_dailyChallengeStart.gameObject.SetActive(true);
        }

        // The tutorial sets its own game mode and starts the challenge without the camera intro or
        // the central spout.
        if (m_ftueMode)
        {
            MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.FTUE);
            ConfigureChallenge();
            m_camera.SetEndless(false);
            m_camera.SetFollow(true);
            m_camera.SnapToCup();
            m_camera.SetLerpToPosition(false);
            m_starRequirement.gameObject.SetActive(false);
            var centralSpout = m_arena.GetCentralSpout() as ChallengeSpout;
            centralSpout.gameObject.SetActive(false);
        }

        // Retries pass skipIntro, so shapes are usable at once and the camera snaps to the cup
        // instead of moving.
        if (skipIntro)
        {
            GameplayEvents.SendShapeInteractionEvent(true);
            m_camera.SetFollow(true);
            m_camera.SnapToCup();
            m_camera.SetEndless(false);
        }

        m_endlessOverUIAnim.SetBool(IS_ENDLESS, isEndless);

        // Levels are shown 1-based: index 0 appears as level 1.
        int level = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex() + 1;

        if (m_isEndless)
        {
            m_pauseLevelText.text = TextManager.Get("GameplayScreen.EndlessPauseTitle");
        }
        else
        {
            m_pauseLevelText.text = string.Format(TextManager.Get("GamePlayScreen.LevelNumber"), level);
        }

        m_startLevelText.text = string.Format(TextManager.Get("GamePlayScreen.LevelNumber"), level);
        m_newBallsDistance = m_settings.gamePlaySettings.funnelDistance;
        m_dontDropTextFirstLine.text = string.Format(TextManager.Get("GameplayScreen.EndlessInstructions1"), m_settings.gamePlaySettings.minBallsEndless);
        m_dontDropTextSecondLine.text = string.Format(TextManager.Get("GameplayScreen.EndlessInstructions2"), m_settings.gamePlaySettings.minBallsEndless);

        m_starRequirement.SetCallBack(StarReqClicked);

        // In AR the timer stays hidden until HandlePlatformPlacedEvent shows it again for timed
        // levels.
        if (m_isAR)
        {
            m_timerGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the shrink animation only when the animator is not already in that state, so repeated
    /// calls do not restart it. Outside AR it also moves the timer below the pause menu.
    /// </summary>
    void StartTimerAnimation()
    {
        var animator = m_timerGameObject.GetComponent<Animator>();
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        bool isPlaying = stateInfo.IsName(ANIM_SCALE_TIMER);
        if (!isPlaying)
        {
            animator.PlayInFixedTime(ANIM_SCALE_TIMER);

            if (!m_isAR)
            {
                ReorderTimerUnderneath();
            }
        }
    }

    /// <summary>
    /// Forces the shrink animation to restart from time 0, whatever state the animator is in.
    /// </summary>
    void RestartTimerAnimation()
    {
        var animator = m_timerGameObject.GetComponent<Animator>();
        animator.PlayInFixedTime(ANIM_SCALE_TIMER, -1, 0);

    }



    /// <summary>
    /// Reached from the star requirement panel callback, from Configure for endless, and from a tap
    /// in Update. The tilt hint appears only when the accelerometer is on for this mode and the
    /// save data says the hint is still due for the configured count.
    /// </summary>
    public void StarReqClicked()
    {
        if (m_isDailyChallenge)
        {
            AdsManager.Instance.EnableBannerAds(!MonoSingleton<SpillzBootstrap>.Instance.slowDevice);
        }

        if (!m_isAR && !m_ftueMode)
        {
            if (m_isEndless)
            {
                if (MonoSingleton<Accelerometer>.Instance.IsAccelEnabledForGameMode() && SpillzSaveManager.Instance.IsFtueTiltDueForEndless(m_settings.m_accelSettings.endlessFTUENumTimes))
                {
                    SpillzSaveManager.Instance.FTUETiltViewedForEndless();
                    m_prefabFtueAccelControl.gameObject.SetActive(true);
                    m_prefabFtueAccelControl.OnShow();
                }
            }
            else
            {
                if (MonoSingleton<Accelerometer>.Instance.IsAccelEnabledForGameMode() && SpillzSaveManager.Instance.IsFtueTiltDueForChallenge(m_settings.m_accelSettings.challengeFTUENumTimes))
                {
                    SpillzSaveManager.Instance.FTUETiltViewedForChallenge();
                    m_prefabFtueAccelControl.gameObject.SetActive(true);
                    m_prefabFtueAccelControl.OnShow();
                }

                if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED && !m_isAR)
                {
                    StartTimerAnimation();
                    var animator = m_eggTimer.GetComponent<Animator>();
                    animator.Play(EGG_TIMER);
                    // Egg timer speed is 1 divided by the level time; a 30 second level plays the
                    // sequence at 1/30 speed.
                    animator.speed = 1f / MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
                }

                // Starts the elapsed-time counter m_timer that Update advances.
                m_pauseTime = false;

                m_dailyChallengeStart.gameObject.SetActive(false);
            }
        }
        else if (m_isAR)
        {
            StartTimerAR();
            StartTimerAnimation();
            ReorderTimerUnderneath();
        }

        // AR and endless always enable shapes here. Other modes wait while the extra balls popup
        // is open, because that popup decides when shapes become usable.
        if (m_isAR || m_isEndless)
        {
            GameplayEvents.SendShapeInteractionEvent(true);
        }
        else if (!m_popUpExtraBalls.gameObject.activeInHierarchy)
        {
            GameplayEvents.SendShapeInteractionEvent(true);
        }
    }

    /// <summary>
    /// Passes the current star count to the spout and marks balls as taken for analytics.
    /// </summary>
    public void OnSpoutVideoButtonPressed()
    {
        if (m_challengeSpout != null)
        {
            m_challengeSpout.OnSpoutPressed(m_gameplayStarReqs.GetCurrentStars());
            m_challengeSpountBallsTaken = true;
        }
    }

    /// <summary>
    /// Sets up endless. When a bonus spin is due and an ad can be requested, the bonus spin button
    /// takes the don't-drop hint's place; the video icon is hidden when the spin is free.
    /// </summary>
    void ConfigureEndless()
    {
        MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.ENDLESS);

        m_dontDropGO.SetActive(true);

        AdvanceBonusSpinCounter();

        if (m_isTimeToDoBonusSpin && AdsManager.Instance.CanShowUserRequestedAd("GameplayScreen"))
        {
            m_dontDropGO.SetActive(false);
            m_bonusSpinButton.gameObject.SetActive(true);
            m_bonusSpinButton.ShowVideoIcon(!GameSettingsUtils.ShouldGiveFreeBonusSpin());
        }
        else
        {
            m_dontDropGO.SetActive(true);
            m_bonusSpinButton.gameObject.SetActive(false);
        }

        m_distanceTravelled.transform.parent.gameObject.SetActive(true);
        m_camera.SetOffScreenEnabled(true);
        m_camera.SetOnScreenEnabled(true);
        // The saved best distance sets the single milestone and the high score label, and is
        // compared against for a new best.
        m_bestDistance = SpillzSaveManager.Instance.GetEndlessScore();
        m_alreadyPlayedNewHighScoreAnim = false;

        if (m_settings.gamePlaySettings.isFUTEEnabledOnEndless)
        {
            StartCoroutine(ShowSmashShapeHint(m_arena));
        }

        // Without a Facebook login only the player's own best becomes a milestone. Otherwise the
        // endless leaderboard is requested and GotLeaderboard adds milestones when it arrives.
        if (!FacebookHelper.IsLoggedIn())
        {
            CreateSingleMilestone();
        }
        else
        {
            m_leaderboardServer = new LeaderboardServer(this);
            m_leaderboardServer.RequestLeaderboard("endless");
        }

        ReorderPauseMenu();
    }

    /// <summary>
    /// AR only: the countdown starts here, and StartTimer does the same for other modes.
    /// </summary>
    public void StartTimerAR()
    {
        if (m_isAR)
        {
            m_shouldDecreaseTimer = true;
        }
    }

    /// <summary>
    /// Example with first-spin setting 3: a missing key gives 3 with no spin. Later plays give 2, 1
    /// and then 0, when the spin is due and the counter is refilled with a random count from min to
    /// max inclusive (hence the +1, as Random.Range's int maximum is exclusive). A first-spin
    /// setting of 0 makes the first endless play a spin.
    /// </summary>
    private void AdvanceBonusSpinCounter()
    {
        var settings = SpillzGameSettingsManager.Instance.GetGameSettings();

        int numPlaysToNextBonusSpin = PlayerPrefs.GetInt(KEY_NUM_ENDLESS_PLAYS_UNTIL_NEXT_BONUS_SPIN, -1);
        if (numPlaysToNextBonusSpin == -1)
        {
            numPlaysToNextBonusSpin = settings.numEndlessPlaysBeforeFirstBonusSpin;
        }
        else if (numPlaysToNextBonusSpin > 0)
        {
            numPlaysToNextBonusSpin--;
        }

        if (numPlaysToNextBonusSpin == 0)
        {
            m_isTimeToDoBonusSpin = true;
            numPlaysToNextBonusSpin = UnityEngine.Random.Range(settings.minEndlessPlaysBetweenBonusSpin, settings.maxEndlessPlaysBetweenBonusSpin + 1);
        }
        else
        {
            m_isTimeToDoBonusSpin = false;
        }

        PlayerPrefs.SetInt(KEY_NUM_ENDLESS_PLAYS_UNTIL_NEXT_BONUS_SPIN, numPlaysToNextBonusSpin);
    }

    /// <summary>
    /// Adds one milestone per leaderboard score, with the first marked specially; a null or empty
    /// list falls back to the player's best. UpdateEndless positions the milestones every frame.
    /// </summary>
    void GotLeaderboard(List<HighScoreObject> scores)
    {
        if (scores != null && scores.Count > 0)
        {
            for (int i = 0; i < scores.Count; i++)
            {
                MilestoneWidget milestone = Instantiate(m_milestonePrefab, transform, false);
                milestone.Configure(scores[i], i == 0);

                m_milestones.Add(milestone);
            }
        }
        else
        {
            CreateSingleMilestone();
        }

        ReorderPauseMenu();
    }

    /// <summary>
    /// Puts the pause menu right after the last milestone among its siblings, so it draws over
    /// every milestone.
    /// </summary>
    void ReorderPauseMenu()
    {
        if (m_milestones != null && m_milestones.Count > 0)
        {
            m_pauseUI.gameObject.transform.SetSiblingIndex(m_milestones[m_milestones.Count - 1].gameObject.transform.GetSiblingIndex() + 1);
        }
    }

    /// <summary>
    /// Places the timer one sibling before the pause menu, so the pause menu draws over it.
    /// </summary>
    void ReorderTimerUnderneath()
    {
        m_timerGameObject.transform.SetSiblingIndex(m_pauseUI.gameObject.transform.GetSiblingIndex() - 1);
    }

    /// <summary>
    /// Places the timer right after the star requirement panel, so it draws above that panel.
    /// </summary>
    void ReorderTimerOnTop()
    {
        m_timerGameObject.transform.SetSiblingIndex(m_starRequirement.gameObject.transform.GetSiblingIndex() + 1);
    }

    /// <summary>
    /// Only a best distance above 0 gets a milestone. Y is offset + (arena distance − milestone
    /// distance) / world y scale. For example, offset 100, arena 20, milestone 50 and scale 0.5
    /// give 100 − 60 = 40. The cast assumes an endless arena.
    /// </summary>
    void CreateSingleMilestone()
    {
        if (m_bestDistance > 0)
        {
            MilestoneWidget milestone = Instantiate(m_milestonePrefab, transform, false);
            milestone.Configure(m_bestDistance);

            m_milestones.Add(milestone);
        }

        EndlessArena endlessArena = (EndlessArena)m_arena;

        if (m_milestones != null)
        {
            for (int i = 0; i < m_milestones.Count; i++)
            {
                m_milestones[i].transform.localPosition = new Vector3(0, m_milestonOffsetY + (endlessArena.GetDistance() - m_milestones[i].GetDistance()) / endlessArena.transform.lossyScale.y, 0);
            }
        }
    }

    /// <summary>
    /// The tutorial and daily challenge keep the mode they already have. Timed levels load the
    /// countdown with the level's required seconds; untimed ones hide the timer.
    /// </summary>
    void ConfigureChallenge()
    {
        if (!m_ftueMode)
        {
            if (m_isAR)
            {
                MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.AR);
            }
            else if (!m_isDailyChallenge)
            {
                MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
            }

            if (!m_isDailyChallenge)
            {
                if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
                {
                    m_challengeTimer = MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
                }
                else
                {
                    m_timerGameObject.SetActive(false);
                }
            }
        }

        m_camera.SetOffScreenEnabled(false);
        m_camera.SetOnScreenEnabled(false);

        // The challenge start event is sent only after the first tutorial play and outside AR,
        // with the level index, cup localisation key and difficulty.
        if (!m_isAR && MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            Dispatcher.Param[] data = new Dispatcher.Param[3];
            data[0] = new Dispatcher.Param() { name = "level_number", value = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex() };

            Cup cup = MonoSingleton<LevelManager>.Instance.GetCurrentCup();
            SpillzInventoryItemAccessor item = cup.GetDetails();

            data[1] = new Dispatcher.Param() { name = "cup_type", value = item.localisationKey };

            data[2] = new Dispatcher.Param() { name = "difficulty_level", value = MonoSingleton<LevelManager>.Instance.CurrentDifficultyLevel() };
            Dispatcher.SendEvent("spillz_challenge_started", data);
        }

        // Star thresholds come from the level, so this depends on m_arena being set first.
        m_starsWidget.Configure(m_arena.level);
    }

    /// <summary>
    /// A tap during the intro camera move skips it: the camera snaps to the cup, and the same start
    /// steps run that the move's end callback would run.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_camera.GetLerping() && Input.GetMouseButtonDown(0) && !m_isEndless && !m_isAR)
        {
            m_camera.SetOffScreenEnabled(false);
            m_camera.SetOnScreenEnabled(false);
            m_camera.SetFollow(true);
            m_camera.SetLerpToPosition(false);
            m_camera.SnapToCup();

            if (!m_popUpExtraBalls.gameObject.activeInHierarchy && !m_isDailyChallenge)
            {
                GameplayEvents.SendShapeInteractionEvent(true);
            }

            // If the star requirement panel is still up, the tap also acts as its dismissal.
            if (m_starRequirement.isActiveAndEnabled)
            {
                StarReqClicked();
            }
            else if (!m_isAR)
            {
                StartTimerAnimation();
            }

            m_starRequirement.gameObject.SetActive(false);
            MonoSingleton<AudioManager>.Instance.UnpauseChannel(CHANNEL.BGM_LOOP, 0);

            if (!m_isDailyChallenge)
            {
                ConfigureChallenge();
            }
        }


        // The count shown and used for stars is re-read from the cup until counting stops.
        if (!m_stopCounting && m_arena.cup != null)
        {
            m_numBalls = m_arena.cup.GetNumBallsInCup();
            m_numBallsInCup.text = m_numBalls.ToString();
        }

        // In AR the start screen goes away on any tap.
        if (m_arStartScreen.activeSelf)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_arStartScreen.SetActive(false);
            }
        }

        if (m_isEndless)
        {
            UpdateEndless();
        }
        else
        {
            DecreaseTimer();
        }

        // Elapsed time counts only while m_pauseTime is false: after StarReqClicked and outside
        // the pause menu.
        if (!m_pauseTime)
        {
            m_timer += Time.deltaTime;
        }

        m_shareMomentCheck.Update(m_numBalls);
        // The first snapshot is taken once two shapes have popped. After that, one final snapshot
        // per play is taken when the share check asks for it, and never in AR.
        if (m_textureSnap == null && m_shapesPoppedCount >= 2)
        {
            DoScreenShot();
        }
        else if (m_shareMomentCheck.ShouldCaptureScreen() && !m_gotFinalScreenShot && !m_isAR)
        {
            m_gotFinalScreenShot = true;
            DoScreenShot();
        }
    }

    /// <summary>
    /// Non-AR only; AR starts the countdown through StartTimerAR or the surface events.
    /// </summary>
    public void StartTimer()
    {
        if (!m_isAR)
        {
            m_shouldDecreaseTimer = true;
        }
    }

    /// <summary>
    /// Counts down only on timed levels while m_shouldDecreaseTimer holds. When the time drops
    /// below zero, TimerOver runs; it clears the flag, so it runs once per countdown.
    /// </summary>
    void DecreaseTimer()
    {
        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED && m_shouldDecreaseTimer)
        {
            if (m_challengeTimer >= 0)
            {
                // The visual warning starts at WARNING_START seconds left, a fixed figure that
                // does not follow m_warningTimer. The flag stops it replaying every frame, and
                // Configure clears it for the next play.
                if (m_challengeTimer <= WARNING_START && !m_tenSecondsWarningShown)
                {
                    ShowWarning();
                }

                // Beeps at the second matching m_warningIndex, which then drops by one, so seconds
                // 10, 9, 8 and so on each beep once.
                if (System.Math.Truncate(m_challengeTimer + SFX_COUNT_DOWN_TIMER_ADJUSTMENT) == m_warningIndex)
                {
                    PlayWarningSound();
                }

                m_challengeTimer -= Time.deltaTime;
                RenderTimeToScreen();
            }
            else
            {
                TimerOver();
            }
        }
    }

    bool m_tenSecondsWarningShown;

    /// <summary>
    /// Set from outside through SetCanCancelWarning; CancelWarning plays the warning end animation
    /// only when this is true.
    /// </summary>
    bool m_canCancelTimerWarningAnim;
    bool m_alreadyPlayedNewHighScoreAnim;

    /// <summary>
    /// Seconds left on a timed level; it can go slightly negative before TimerOver runs.
    /// </summary>
    float m_challengeTimer;
    bool m_shouldDecreaseTimer;
    /// <summary>
    /// Elapsed play seconds; the daily challenge reports and ranks it as the time.
    /// </summary>
    float m_timer;
    int m_warningIndex = WARNING_START;
    /// <summary>
    /// Starts true, so elapsed time does not count during the intro until StarReqClicked clears it.
    /// </summary>
    bool m_pauseTime = true;

    void ShowWarning()
    {
        m_tenSecondsWarningShown = true;
        PlayTimerAnim(ANIM_WARNING);
    }

    /// <summary>
    /// Swaps to the warning end animation only while the warning is the current state and
    /// cancelling is allowed, so other timer animations are not cut.
    /// </summary>
    void CancelWarning()
    {
        if (IsTimerAnimPlaying(ANIM_WARNING) && m_canCancelTimerWarningAnim)
        {
            var animator = m_timerGameObject.GetComponent<Animator>();
            animator.Play(ANIM_WARNING_END);
        }
    }

    public void SetCanCancelWarning(bool canCancelWarning)
    {
        m_canCancelTimerWarningAnim = canCancelWarning;
    }

    void PlayWarningSound()
    {
        m_warningIndex--;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_COUNT_DOWN, CHANNEL.UI);
    }

    void PlayTimerAnim(string anim)
    {
        var animator = m_timerGameObject.GetComponent<Animator>();
        animator.Play(anim);
    }

    bool IsTimerAnimPlaying(string anim)
    {
        var animator = m_timerGameObject.GetComponent<Animator>();
        return animator.GetCurrentAnimatorStateInfo(0).IsName(anim);
    }

    /// <summary>
    /// Ends a timed level on timeout. Banners and shape input are turned off, the countdown stops,
    /// the display is forced to 0, and the playable finished event is sent.
    /// </summary>
    void TimerOver()
    {
        AdsManager.Instance.EnableBannerAds(false);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_TIME_OVER, CHANNEL.UI);
        PlayTimerAnim(ANIM_GAME_OVER);

        GameplayEvents.SendShapeInteractionEvent(false);
        m_shouldDecreaseTimer = false;
        m_timerDisplayText.text = "0";
        GameplayEvents.SendPlayableGameplayFinishedEvent();

    }

    /// <summary>
    /// Shows the challenge complete UI with zero stars and the time-lost animation restarted from
    /// its start, and stops counting balls.
    /// </summary>
    public void EndGame()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_TIME_UP, CHANNEL.UI);
        MonoSingleton<AudioManager>.Instance.PauseChannel(CHANNEL.BGM_LOOP);

        m_stopCounting = true;

        m_starsWidget.SetNumStars(0);
        m_challengeComplete.Initialise(m_starsWidget.GetStarsAwarded(), m_isAR);
        m_challengeComplete.gameObject.SetActive(true);
        var animator = m_challengeComplete.GetComponent<Animator>();
        animator.Play(ANIM_CHALLENGE_TIME_LOST, -1, 0);
        GameplayEvents.SendShapeInteractionEvent(false);
    }

    /// <summary>
    /// F0 rounds to whole seconds; 9.6 shows as 10.
    /// </summary>
    void RenderTimeToScreen()
    {
        m_timerDisplayText.text = m_challengeTimer.ToString("F0");
    }


    /// <summary>
    /// Creates at most one share popup per play; it shows distance in endless and balls otherwise.
    /// </summary>
    void ShowShareMoment()
    {
        if (m_popupShareMoment == null)
        {
            m_popupShareMoment = PopupShareMomentSpillz.ShowPopup(m_textureSnap,
                                                m_isEndless ? m_distance : m_numBalls,
                                                m_shareMomentContainer.transform,
                                                m_shareMomentPopupPrefab.gameObject);
        }
    }

    void DoScreenShot(System.Action callback = null)
    {
        StartCoroutine(OnPostRenderSnapShot(callback));
    }

    /// <summary>
    /// Waits for the end of the frame so the frame is fully rendered, then centres the capture
    /// frame vertically on the cup. Example: viewport y 0.7, canvas height 1920 and pivot 0.5 give
    /// 1344 − 960 = 384; a 600 high frame may move ±660, so it stays at 384.
    /// </summary>
    IEnumerator OnPostRenderSnapShot(System.Action callback)
    {
        yield return new WaitForEndOfFrame();

        if (m_arena.cup != null)
        {
            var camera = m_camera.GetComponent<Camera>();
            Vector3 worldPoint = m_arena.cup.transform.position;
            RectTransform rectTransform = transform as RectTransform;

            Vector2 viewportPosition = camera.WorldToViewportPoint(worldPoint);
            Vector2 resolution = ScreenManager.Instance.GetCanvasResolution();

            viewportPosition.y *= resolution.y;
            viewportPosition.y -= resolution.y * rectTransform.pivot.y;
            viewportPosition.x = 0;

            float height = m_screenShotFrame.rect.height;

            // Stops the snapshot from going out of the bounds of the camera's viewport
            viewportPosition.y = Mathf.Clamp(viewportPosition.y, -(resolution.y - height) * 0.5f,
                                                                    (resolution.y - height) * 0.5f);

            m_screenShotFrame.localPosition = viewportPosition;
        }

        // The texture arrives asynchronously, so callers needing it pass a callback, as
        // TryToShowShareMoment does.
        SnapShot.TakeCanvasSnapshot(m_screenShotFrame, (Texture2D texture2d) =>
        {
            m_textureSnap = texture2d;

            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Losing the AR surface pauses a timed countdown and shows the detecting prompt until the
    /// surface is found again.
    /// </summary>
    void HandleARSurfaceLostEvent()
    {
        if (m_isAR && !m_stopCounting)
        {
            isPlatformPlaced = false;

            if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
            {
                m_shouldDecreaseTimer = false;
            }

            m_arDetectingSurface.SetActive(true);
            m_arStartScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Finding the surface resumes a timed countdown and shows the AR start screen; it has no
    /// effect once counting has stopped.
    /// </summary>
    void HandleARSurfaceDetectedEvent()
    {
        if (m_isAR && !m_stopCounting)
        {
            isPlatformPlaced = true;

            if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
            {
                m_shouldDecreaseTimer = true;
            }

            m_arDetectingSurface.SetActive(false);
            m_arStartScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Placing the platform shows the star requirement panel, and for timed levels the timer that
    /// Configure hid.
    /// </summary>
    void HandlePlatformPlacedEvent()
    {
        if (m_isAR && !m_stopCounting)
        {
            isPlatformPlaced = true;

            m_starRequirement.gameObject.SetActive(true);

            if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
            {
                m_timerGameObject.SetActive(true);
            }

            m_arDetectingSurface.SetActive(false);
            m_arStartScreen.SetActive(false);
        }
    }

    /// <summary>
    /// Milestones are moved every frame as the arena scrolls, using the same formula as
    /// CreateSingleMilestone.
    /// </summary>
    void UpdateEndless()
    {
        EndlessArena endlessArena = (EndlessArena)m_arena;

        if (m_milestones != null)
        {
            for (int i = 0; i < m_milestones.Count; i++)
            {
                m_milestones[i].transform.localPosition = new Vector3(0, m_milestonOffsetY + (endlessArena.GetDistance() - m_milestones[i].GetDistance()) / endlessArena.transform.lossyScale.y, 0);
            }
        }

        if (!m_stopCounting)
        {
            // Distance is the arena's distance minus 1, truncated and kept at 0 or more; 12.7
            // gives 11, and 0.5 gives 0.
            m_distance = Mathf.Clamp((int)endlessArena.GetDistance() - 1, 0, int.MaxValue);
        }

        // With step 10, spouts open when distance passes 10 (at 11), then 20, and so on. The mark
        // advances even when the cup is inactive, and only one step per frame, so a large jump
        // catches up over later frames.
        if (m_distance > m_lastNewBalls + m_newBallsDistance)
        {
            if (m_arena.cup.gameObject.activeInHierarchy)
            {
                endlessArena.OpenSpouts();
            }

            m_lastNewBalls += m_newBallsDistance;
        }

        m_distanceTravelled.text = m_distance + "m";
        // The label shows the live distance once the shown distance passes the best, and the
        // stored best before that.
        m_highScoreText.text = string.Format(TextManager.Get("GameplayScreen.HighscoreEndlessText"), m_distance > m_bestDistance ? m_distance : m_bestDistance);

        // The new-best animation plays once per run, and only when an earlier best exists. Turning
        // the object off and on restarts its animation.
        if (!m_stopCounting && m_bestDistance > 0 && m_distance > m_bestDistance && !m_alreadyPlayedNewHighScoreAnim)
        {
            m_newDistanceUI.SetActive(false);
            m_newDistanceUI.SetActive(true);
            m_alreadyPlayedNewHighScoreAnim = true;
        }

        // Endless ends when the cup holds fewer than the minimum balls, no game-over UI is
        // showing, no retry is in progress, the cup is active, balls have spawned, and no
        // countdown is already running.
        if (m_numBalls < m_settings.gamePlaySettings.minBallsEndless && !m_endlessOverUI.isActiveAndEnabled && m_arena != null && !m_isRetryPressed && m_arena.cup.gameObject.activeInHierarchy && m_arena.spawner.HasSpawnedBalls() && !m_startedCountingDown)
        {
            // Sometimes an ad happens to show up on this frame, and returns here
            // But the player might have successfully popped another ball since they
            // returned and needed more balls, the second time it returns m_numBalls
            // has changed and they might not need to show the ad
            m_endlessOverCoroutine = EndlessCountdown();
            m_disableInput = DisableShapeInteracion();
            StartCoroutine(m_endlessOverCoroutine);
            StartCoroutine(m_disableInput);
        }
    }

    /// <summary>
    /// Draws the endless game-over UI above the milestones, and the ball counter above that UI.
    /// </summary>
    void ReorderEndlessMenu()
    {
        if (m_milestones != null && m_milestones.Count > 0)
        {
            m_endlessOverUI.gameObject.transform.SetSiblingIndex(m_milestones[m_milestones.Count - 1].gameObject.transform.GetSiblingIndex() + 1);
            m_numBallsInCup.gameObject.transform.parent.SetSiblingIndex(m_endlessOverUI.gameObject.transform.GetSiblingIndex() + 1);
        }
    }

    /// <summary>
    /// Lifetime count of interstitials shown, stored in PlayerPrefs.
    /// </summary>
    void IncrementViewedInterstitialsCount()
    {
        int numInterstitialsViewed = PlayerPrefs.GetInt("number_of_interstitials_viewed", 0);
        numInterstitialsViewed++;
        PlayerPrefs.SetInt("number_of_interstitials_viewed", numInterstitialsViewed);
    }

    /// <summary>
    /// Endless and challenge plays count toward separate totals since the last interstitial;
    /// InterstitialStartedShow resets the right one.
    /// </summary>
    void IncrementGamesPlayed()
    {
        if (m_isEndless)
        {
            int gamesSinceLastInterstitial = PlayerPrefs.GetInt("games_since_last_interstitial", 0);
            gamesSinceLastInterstitial++;
            PlayerPrefs.SetInt("games_since_last_interstitial", gamesSinceLastInterstitial);
        }
        else
        {
            int challengesSinceLastInterstitial = PlayerPrefs.GetInt("challenges_since_last_interstitial", 0);
            challengesSinceLastInterstitial++;
            PlayerPrefs.SetInt("challenges_since_last_interstitial", challengesSinceLastInterstitial);
        }
    }

    /// <summary>
    /// Called only when an interstitial actually starts. Challenge plays also record the time of
    /// the ad in epoch milliseconds.
    /// </summary>
    void InterstitialStartedShow()
    {
        IncrementViewedInterstitialsCount();

        if (m_isEndless)
        {
            PlayerPrefs.SetInt("games_since_last_interstitial", 0);
        }
        else
        {
            GameSettingsUtils.SetInterstialTimeChallenges(Core.Utils.Date.GetEpochTimeMills());
            PlayerPrefs.SetInt("challenges_since_last_interstitial", 0);
        }
    }

    /// <summary>
    /// Runs alongside EndlessCountdown. If balls recover to the minimum within WAIT_TIME, shapes
    /// and pause come back on; otherwise shapes and pause are both turned off at the end.
    /// </summary>
    IEnumerator DisableShapeInteracion()
    {
        float timer = 0f;

        while (timer < WAIT_TIME)
        {
            timer += Time.deltaTime;

            if (m_numBalls >= m_settings.gamePlaySettings.minBallsEndless)
            {
                m_allowPause = true;
                GameplayEvents.SendShapeInteractionEvent(true);
                yield break;
            }

            yield return null;
        }

        GameplayEvents.SendShapeInteractionEvent(false);
        m_allowPause = false;
    }

    /// <summary>
    /// For the first GRACE_TIME seconds nothing shows and recovery is not checked. After that, each
    /// frame shows the game-over UI, refreshes its animator flags, and ends the countdown quietly
    /// if balls recover before WAIT_TIME (1 s grace, 3 s total).
    /// </summary>
    IEnumerator EndlessCountdown()
    {
        m_endlessOverUI.SetShareMomentCallback(TryToShowShareMoment);
        float timer = 0f;
        m_startedCountingDown = true;

        while (timer < WAIT_TIME)
        {
            while (timer < GRACE_TIME)
            {
                timer += Time.deltaTime;
                yield return null;
            }

            m_endlessOverUI.gameObject.SetActive(true);

            m_endlessOverUIAnim.SetBool(USED_CONTINUE, m_usedContinue);
            m_endlessOverUIAnim.SetBool(IS_ENDLESS, m_isEndless);
            m_endlessOverUIAnim.SetBool(GAME_OVER_ANIM_FREE_AD_CONTINUE_USED, m_freeContinueUsed);

            // A free continue that has not yet been used plays the version without a video.
            if (GameSettingsUtils.ShouldGiveFreeContinue() && !m_freeContinueUsed)
            {
                m_endlessOverUIAnim.Play(GAME_OVER_ANIM_NO_VIDEO);
            }

            // With no network or no ad available, the animator is told the continue is used, so it
            // is not offered.
            if (Application.internetReachability == NetworkReachability.NotReachable || !AdsManager.Instance.CanShowUserRequestedAd("GameplayScreen"))
            {
                m_endlessOverUIAnim.SetBool(USED_CONTINUE, true);
            }

            ReorderEndlessMenu();

            timer += Time.deltaTime;

            if (m_numBalls >= m_settings.gamePlaySettings.minBallsEndless)
            {
                m_endlessOverUI.gameObject.SetActive(false);
                m_allowPause = true;
                GameplayEvents.SendShapeInteractionEvent(true);
                m_startedCountingDown = false;

                yield break;
            }

            yield return null;
        }

        // Timeout: stop counting and drop the hint before saving the result.
        AdsManager.Instance.EnableBannerAds(false);
        m_stopCounting = true;
        RemoveFtueHand();

        // A new best raises the times-beaten counter, fires the menu trigger, and updates
        // m_bestDistance. The UI gets the run distance and whichever best is higher, this one or
        // the saved one.
        if (m_distance > m_bestDistance)
        {
            int timesBeaten = SaveDataManager.GetInt("TIMES_BEATEN", 0);
            timesBeaten++;
            SaveDataManager.SetInt("TIMES_BEATEN", timesBeaten);

            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, timesBeaten);

            m_bestDistance = m_distance;

            if (m_bestDistance > SpillzSaveManager.Instance.GetEndlessScore())
            {
                m_endlessOverUI.Configure(m_bestDistance, m_bestDistance);
            }
            else
            {
                m_endlessOverUI.Configure(m_bestDistance, SpillzSaveManager.Instance.GetEndlessScore());
            }
        }
        else
        {
            m_endlessOverUI.Configure(m_distance, SpillzSaveManager.Instance.GetEndlessScore());
        }

        // A possible interstitial shows before the game-over popup; the counters reset only if it
        // started.
        if (AdsManager.Instance.TryToShowInterstitial("interstitial_before_game_over_popup"))
        {
            InterstitialStartedShow();
        }

        MonoSingleton<AudioManager>.Instance.PauseChannel(CHANNEL.BGM_LOOP);
        // Saves m_bestDistance, which equals the saved score when it was not beaten.
        SpillzSaveManager.Instance.SetEndlessScore(m_bestDistance);
        RemoveFtueHand();

        // Stats are sent here only for runs that already used their continue; otherwise
        // OnNoThanksPressed or a retry or quit sends them.
        if (m_usedContinue)
        {
            SendEndlessGameOverEvent("game_over");
        }

        m_startedCountingDown = false;
    }

    /// <summary>
    /// Declining the continue shows a cross promotion and the retry animation, shows the share
    /// popup if a snapshot exists, and sends the endless stats.
    /// </summary>
    public void OnNoThanksPressed()
    {
        GenerateCrossPromotion(true);

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_NO_THANKS_PRESSED);
        m_endlessOverUIAnim.Play(GAME_OVER_ANIM);

        if (m_textureSnap != null)
        {
            ShowShareMoment();
        }

        SendEndlessGameOverEvent("continue_no_thanks");
    }

    /// <summary>
    /// The system back button closes the pause menu while it is open. m_pauseTime stops the
    /// elapsed-time counter, and the paused event makes HandleGamePaused stop counting and the
    /// countdown.
    /// </summary>
    public void OnPausePressed()
    {
        if (m_allowPause)
        {
            m_arDetectingSurface.SetActive(false);
            RemoveFtueHand();
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PAUSE_OPEN);

            GameplayEvents.SendGamePausedEvent(true);
            GameplayEvents.SendShapeInteractionEvent(false);
            m_pauseUI.SetActive(true);
            GeneralEvents.SystemBackPressed += OnPauseClose;
            m_pauseTime = true;
        }
    }

    /// <summary>
    /// Undoes OnPausePressed, resets time scale to 1, and in AR shows the detecting prompt again if
    /// the platform is no longer placed.
    /// </summary>
    public void OnPauseClose()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PAUSE_CLOSE);
        Time.timeScale = 1;

        GameplayEvents.SendGamePausedEvent(false);
        GameplayEvents.SendShapeInteractionEvent(true);
        m_pauseUI.SetActive(false);

        GeneralEvents.SystemBackPressed -= OnPauseClose;

        m_pauseTime = false;

        if (m_isAR)
        {
            m_arDetectingSurface.SetActive(!isPlatformPlaced);
        }
    }

    /// <summary>
    /// Tears down the play: the arena, milestones and background go, and the mode returns to menu.
    /// It does not change screens; OnAdFinished does that.
    /// </summary>
    public void OnQuitPressed()
    {
        Time.timeScale = 1;
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_QUIT);
        MonoSingleton<LevelManager>.Instance.RemoveBackground();

        if (m_arena != null)
        {
            Destroy(m_arena.gameObject);
        }

        RemoveMilestones();

        MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.MENU);
        MonoSingleton<LevelManager>.Instance.RemoveBackground();
        if (m_isAR)
        {
            MonoSingleton<LevelManager>.Instance.DisableARCamera();
        }

        AdsManager.Instance.EnableBannerAds(false);

    	SendGameOverNextOption("home");
    }

    /// <summary>
    /// Keeps m_isRetryPressed true for RETRY_TIME_DELAY so repeated presses and the endless check
    /// wait.
    /// </summary>
    IEnumerator RetryPressed()
    {
        m_isRetryPressed = true;
        yield return new WaitForSeconds(RETRY_TIME_DELAY);
        m_isRetryPressed = false;
    }

    /// <summary>
    /// Difficulty tracking counts only real challenge levels, not tutorial, AR, endless or daily
    /// challenge ones.
    /// </summary>
    private void MakeGameEasier()
    {
        bool currentLevelIsFTUE = MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE();

        if (!currentLevelIsFTUE && !m_isAR && !m_isEndless && !m_isDailyChallenge)
        {
            MonoSingleton<LevelManager>.Instance.RecordFailedLevel();
        }
    }

    /// <summary>
    /// Counts a win toward difficulty tracking under the same mode limits as MakeGameEasier.
    /// </summary>
    private void MakeGameHarder()
    {
        bool currentLevelIsFTUE = MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE();

        if (!currentLevelIsFTUE && !m_isAR && !m_isEndless && !m_isDailyChallenge)
        {
            MonoSingleton<LevelManager>.Instance.RecordWonLevel();
        }
    }

    /// <summary>
    /// Analytics are sent before the retry resets the ball count and continue flags they report.
    /// A challenge level's stars are set to 0 and the pause menu is closed, as the pause quit
    /// closes it, before the interstitial, which has OnRetryPressed as its callback; without an
    /// interstitial the retry runs at once.
    /// </summary>
    public void OnPauseRetryPressed(bool quickRestart)
    {
        if (m_isEndless)
        {
            SendEndlessGameOverEvent("pause_retry");
        }
        else
        {
            SendGameFinishedAnalytics(quickRestart ? "quick_restart" : "pause_retry");
            MakeGameEasier();

            string categoryIdentifier = MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier;
            int levelIndex = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex();
            MonoSingleton<ChallengesDataManager>.Instance.SetLevelStars(categoryIdentifier, levelIndex, 0, 0, false);
        }

        OnPauseClose();

        if (AdsManager.Instance.TryToShowInterstitial(quickRestart ? "interstitial_quick_restart" : "interstitial_pause_retry", OnRetryPressed))
        {
            InterstitialStartedShow();
        }
        else
        {
            OnRetryPressed();
        }
    }

    /// <summary>
    /// Analytics go first, then the play is torn down, then an interstitial may show; OnAdFinished
    /// leaves the screen either right away or when the ad ends.
    /// </summary>
    public void OnPauseQuitPressed()
    {
        if (m_isEndless)
        {
            SendEndlessGameOverEvent("pause_quit");
        }
        else
        {
            SendGameFinishedAnalytics("pause_quit");
        }

        OnPauseClose();

        OnQuitPressed();

        if (AdsManager.Instance.TryToShowInterstitial("interstitial_pause_quit", OnAdFinished))
        {
            InterstitialStartedShow();
        }
        else
        {
            OnAdFinished();
        }
    }

    /// <summary>
    /// Ignored while a retry is in progress. Endless retries only once the game-over UI can be
    /// skipped, and otherwise the first press interrupts its animation; challenge retries wait for
    /// the complete animation to finish.
    /// </summary>
    public void OnGameOverRetryPressed()
    {
        if (!m_isRetryPressed)
        {
            if (m_isEndless)
            {
                if (m_endlessOverUI.CanSkip())
                {
                    GameOverRetryAnimationCheck();
                    m_isRetryPressed = true;
                }
                else
                {
                    m_endlessOverUI.InterruptAnim();
                }
            }
            else if (m_isAR)
            {
                GameOverRetryAnimationCheck();
                m_isRetryPressed = true;
            }
            else
            {
                if (!m_challengeComplete.IsAnimating())
                {
                    GameOverRetryAnimationCheck();
                    m_isRetryPressed = true;
                }
            }
        }
    }

    /// <summary>
    /// A retry counts as a failed level. The XP bar is interrupted first when present, and it calls
    /// GameOverRetryInterrupt once it stops.
    /// </summary>
    void GameOverRetryAnimationCheck()
    {
        MakeGameEasier();

        if (m_XPBarGO != null)
        {
            m_XPBarGO.InterruptBar(GameOverRetryInterrupt);
        }
        else
        {
            GameOverRetryInterrupt();
        }
        m_starsWidget.HideDoubleXPButton();
        m_endlessOverUI.HideDoubleXPButton();
    }

    /// <summary>
    /// Banners come back for the next play unless the device is slow; the retry runs after the
    /// interstitial, or at once without one.
    /// </summary>
    public void GameOverRetryInterrupt()
    {
        AdsManager.Instance.EnableBannerAds(!MonoSingleton<SpillzBootstrap>.Instance.slowDevice);
        if (AdsManager.Instance.TryToShowInterstitial("interstitial_game_over_retry", OnRetryPressed))
        {
            InterstitialStartedShow();
        }
        else
        {
            OnRetryPressed();
        }
    }

    /// <summary>
    /// Same gating as retry, and a challenge whose XP bar has levelled up ignores the quit.
    /// </summary>
    public void OnGameOverQuitPressed()
    {
        if (m_isEndless)
        {
            if (m_endlessOverUI.CanSkip())
            {
                GameOverAnimatingCheck();
            }
            else
            {
                m_endlessOverUI.InterruptAnim();
            }
        }
        else if (m_isAR)
        {
            GameOverAnimatingCheck();
        }
        else
        {
            if (!m_challengeComplete.IsAnimating())
            {
                if (m_XPBarGO != null)
                {
                    if (!m_XPBarGO.GetHasLeveledUp())
                    {
                        GameOverAnimatingCheck();
                    }
                }
                else
                {
                    GameOverAnimatingCheck();
                }
            }
        }
    }

    /// <summary>
    /// Stars record a win and no stars a loss, then the play is torn down. Navigation waits for the
    /// XP bar interrupt, if any, and then the interstitial.
    /// </summary>
    void GameOverAnimatingCheck()
    {
        if (m_starsWidget.GetStarsAwarded() > 0)
        {
            MakeGameHarder();
        }
        else
        {
            MakeGameEasier();
        }

        OnQuitPressed();

        if (m_XPBarGO != null)
        {
            m_XPBarGO.InterruptBar(AfterLevelCheck);
        }
        else
        {
            AfterLevelCheck();
        }
    }

    void AfterLevelCheck()
    {
        if (AdsManager.Instance.TryToShowInterstitial("interstitial_pause_quit", OnAdFinished))
        {
            InterstitialStartedShow();
        }
        else
        {
            OnAdFinished();
        }
    }

    /// <summary>
    /// Rebuilds the play in place. Running result coroutines are stopped (stopping the stars one
    /// also resumes counting), the popup and promotion are removed, and the old arena is
    /// deactivated so it stops acting before its deferred Destroy.
    /// </summary>
    public void OnRetryPressed()
    {
        if (m_crossPromotionObject != null)
        {
            Destroy(m_crossPromotionObject);
            m_crossPromotionObject = null;
        }

        if (m_starsCoroutine != null)
        {
            StopCoroutine(m_starsCoroutine);
            m_starsCoroutine = null;
            m_stopCounting = false;
        }
        if (m_endlessOverCoroutine != null)
        {
            StopCoroutine(m_endlessOverCoroutine);
            m_endlessOverCoroutine = null;
        }

        if (m_disableInput != null)
        {
            StopCoroutine(m_disableInput);
            m_disableInput = null;
        }

        m_startedCountingDown = false;

        if (m_popupShareMoment != null)
        {
            Destroy(m_popupShareMoment.gameObject);
            m_popupShareMoment = null;
        }

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(RetryPressed());
        }

        m_challengeCompleteUI.gameObject.SetActive(false);
        m_endlessOverUI.gameObject.SetActive(false);

        if (m_arena != null && m_arena.gameObject != null)
        {
            m_arena.gameObject.SetActive(false);
            Destroy(m_arena.gameObject);
        }

        RemoveMilestones();
        MonoSingleton<LevelManager>.Instance.RemoveBackground();

        // Endless loads a fresh endless level with spout distance reset. A challenge reloads the
        // same level with skipIntro and isRetry set.
        if (m_isEndless)
        {
            m_lastNewBalls = 0;
            Configure(MonoSingleton<LevelManager>.Instance.LoadEndlessLevel(), m_isAR, true);
            m_dontDropAnim.Play(ANIM_FLICKER, -1, 0);
        }
        else
        {
            Configure(MonoSingleton<LevelManager>.Instance.ReloadLevel(), m_isAR, false, true, true);

            if (!m_isDailyChallenge)
            {
                m_gameplayStarReqs.Configure(m_arena);
            }
        }

		SendGameOverNextOption("retry");

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_RETRY);
        m_pauseUI.SetActive(false);
        // These resets run after Configure, so continue flags, the snapshot, pause and counting
        // all start clean for the new play.
        m_usedContinue = false;
        m_freeContinueUsed = false;
        m_textureSnap = null;
        Time.timeScale = 1;
        m_allowPause = true;
        m_stopCounting = false;
        m_camera.SetLerpToPosition(false);

        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED && !m_isEndless)
        {
            ResetTimeElements();
        }

        GameplayEvents.SendShapeInteractionEvent(true);
        GameplayEvents.SendLevelRetryEvent();

        // May show the extra balls popup, which overrides the shape interaction just enabled.
        TryShowExtraBalls();
    }

    private void SendGameOverNextOption(string nextOption)
    {
        List<Dispatcher.Param> data = new List<Dispatcher.Param>();

        data.Add(new Dispatcher.Param("next_option", nextOption));
        data.Add(new Dispatcher.Param("level_number", MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex()));
        data.Add(new Dispatcher.Param("level_id", MonoSingleton<LevelManager>.Instance.GetCurrentLevelID()));

        Dispatcher.SendEvent("spillz_game_over_next_option", data.ToArray());
    }

    /// <summary>
    /// Restarts the egg timer at the level's speed and resets the beep index and seconds. The
    /// countdown stays paused until StartTimer or StartTimerAR; in AR the timer is hidden and
    /// placed on top until the platform is placed.
    /// </summary>
    void ResetTimeElements()
    {
        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
        {
            var animator = m_eggTimer.GetComponent<Animator>();
            animator.Play(EGG_TIMER, -1, 0);

            animator.speed = 1f / MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());
            m_warningIndex = m_warningTimer;
            m_shouldDecreaseTimer = false;

            RestartTimerAnimation();

            m_challengeTimer = MonoSingleton<LevelManager>.Instance.GetLevelRequiredTimeInSeconds(m_isAR, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());

            if (m_isAR)
            {
                m_timerGameObject.SetActive(false);
                ReorderTimerOnTop();
            }
        }
    }

    /// <summary>
    /// Endless, tutorial and daily challenge return to the start screen. Other levels record the
    /// just-played level, then AR pops this screen and the rest open the challenges map.
    /// </summary>
    void OnAdFinished()
    {
        if (!m_quit)
        {
            m_quit = true;
            if (m_isEndless || m_ftueMode || m_isDailyChallenge)
            {
                SpillzScreenManager.ReplaceAllScreens(ScreenID.START_SCREEN);
            }
            else
            {
                MonoSingleton<LevelManager>.Instance.SetJustPlayedLevel(MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());

                if (m_isAR)
                {
                    MonoSingleton<ScreenManager>.Instance.PopScreen();
                }
                else
                {
                    SpillzScreenManager.ReplaceAllScreens(ScreenID.CHALLENGES_MAP_SCREEN);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the milestone objects but keeps the list for reuse.
    /// </summary>
    void RemoveMilestones()
    {
        if (m_milestones != null)
        {
            for (int i = 0; i < m_milestones.Count; i++)
            {
                Destroy(m_milestones[i].gameObject);
            }
        }

        m_milestones.Clear();
    }

    /// <summary>
    /// Without network, the no-connection popup shows. Otherwise a free continue applies at once,
    /// or a rewarded video plays and the continue is granted only when the ad reports Finished.
    /// </summary>
    public void OnContinuePressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowPopUpNoConnection(true);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_CONTINUE_PRESSED);

            if (GameSettingsUtils.ShouldGiveFreeContinue())
            {
                m_freeContinueUsed = true;
                OnContinueUsed();
            }
            else
            {
                AdsManager.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) =>
                {
                    if (result == AdsManager.VideoResult.Finished)
                    {
                        Dispatcher.SendEvent("ad_video_continue");
                        OnContinueUsed();
                    }
                }, "EndlessContinue");
            }
        }
    }

    /// <summary>
    /// Assumes an endless arena. It clears the blocking blocks, hides the game-over UI, and resumes
    /// input, counting and music.
    /// </summary>
    public void OnContinueUsed()
    {
        m_usedContinue = true;
        EndlessArena arena = (EndlessArena)m_arena;

        StartCoroutine(arena.DestroyActiveBlocks(m_isEndless));

        m_endlessOverUI.gameObject.SetActive(false);
        m_allowPause = true;
        GameplayEvents.SendShapeInteractionEvent(true);
        m_stopCounting = false;
        MonoSingleton<AudioManager>.Instance.UnpauseChannel(CHANNEL.BGM_LOOP);
    }

    /// <summary>
    /// Moved to the last child so it draws over everything on this screen.
    /// </summary>
    void ShowPopUpNoConnection(bool show)
    {
        if (m_popUpNoConnection != null)
        {
            m_popUpNoConnection.transform.SetSiblingIndex(gameObject.transform.childCount - 1);
            m_popUpNoConnection.SetActive(show);
        }
    }

    /// <summary>
    /// A free spin opens the spinner at once; otherwise the button is hidden and the spinner opens
    /// only after a finished rewarded video.
    /// </summary>
    public void OnBonusSpinPressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowPopUpNoConnection(true);
        }
        else
        {
            ShowPopUpNoConnection(false);
            RemoveFtueHand();
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_BONUS_SPINNER_BUTTON);

            if (GameSettingsUtils.ShouldGiveFreeBonusSpin())
            {
                OnBonusSpinRewardAdFinished();
            }
            else
            {
                m_bonusSpinButton.gameObject.SetActive(false);
                AdsManager.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) =>
                {
                    if (result == AdsManager.VideoResult.Finished)
                    {
                        Dispatcher.SendEvent("spillz_ad_bonus_spin_shown");
                        OnBonusSpinRewardAdFinished();
                    }
                }, "EndlessBonusSpin");
            }
        }
    }

    public void OnBonusSpinRewardAdFinished()
    {
        m_bonusSpinner.gameObject.SetActive(true);
    }

    /// <summary>
    /// The spout stops and the warning ends. The finish is ignored when the challenge spawner has
    /// not spawned balls yet, or when a timed level's time has run out, since TimerOver handles
    /// that case.
    /// </summary>
    void HandleLevelFinished()
    {
        m_challengeSpout.Die();
        CancelWarning();

        if (m_arena)
        {
            var challengeBallSpawner = m_arena.GetChallengeBallSpawner();
            if (challengeBallSpawner && !challengeBallSpawner.HasSpawnedBalls())
            {
                return;
            }
        }

        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED && m_challengeTimer <= 0)
        {
            return;
        }

        m_messageBoxContainer.gameObject.SetActive(false);
        m_challengeCompleteUI.gameObject.SetActive(true);
        // Freezes the egg timer where it is while the completion countdown plays.
        var eggAnimator = m_eggTimer.GetComponent<Animator>();
        eggAnimator.speed = 0;
        var animator = m_challengeCompleteUI.GetComponent<Animator>();
        animator.Play(ANIM_CHALLENGE_REACHED_LEVEL_END);
        MonoSingleton<AudioManager>.Instance.PauseChannel(CHANNEL.BGM_LOOP);
        m_challengeCompleteLevelSelectText.text = TextManager.Get("ChallengeComplete.LevelSelect");

        // During the first tutorial play the retry button is hidden and the label changes.
        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            m_challengeCompleteLevelSelectText.text = TextManager.Get("FTUE.Complete");
            m_challengeCompleteRetryButtonObject.enabled = false;
            m_challengeCompleteRetryButtonImage.enabled = false;
            m_challengeCompleteRetryButtonText.enabled = false;
        }

        // The null check keeps repeated finish events from starting a second stars coroutine.
        if (m_starsCoroutine == null)
        {
            m_starsCoroutine = StopCountBallsTimer();
            StartCoroutine(m_starsCoroutine);
        }

        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
        {
            m_shouldDecreaseTimer = false;
        }
    }

    /// <summary>
    /// Featured promotion comes first if allowed and its model is set, ambient otherwise; the
    /// endless flag picks the container, and only one object is made per play.
    /// </summary>
    private void GenerateCrossPromotion(bool endless)
    {
        bool showFeaturedPromo = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURED);
        if (m_crossPromotionObject == null)
        {
            List<CrossPromotion.VisualDependency> visualDependencies = new List<CrossPromotion.VisualDependency>();
            visualDependencies.Add(new CrossPromotion.VisualDependency(false, m_shareMomentContainer));

            if (m_crossPromotionFeaturedModel != null && showFeaturedPromo)
            {
                GameObject parentContainer = endless ? m_crossPromotionFeaturedContainerEndless : m_crossPromotionFeaturedContainer;
                m_crossPromotionObject = Instantiate(m_crossPromotionFeaturedModel, parentContainer.transform);
                CrossPromotionAmbient ambient = m_crossPromotionObject.GetComponent<CrossPromotionAmbient>();
                ambient.Init(CrossPromotionLocations.FEATURED, CROSS_PROMOLOCATION_FEATURE, visualDependencies);
            }
            else
            {
                bool showAmbientPromo = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.AMBIENT);
                if (m_crossPromotionAmbientModel != null && showAmbientPromo)
                {
                    GameObject parentContainer = endless ? m_crossPromotionAmbientContainerEndless : m_crossPromotionAmbientContainer;
                    m_crossPromotionObject = Instantiate(m_crossPromotionAmbientModel, parentContainer.transform);
                    CrossPromotionAmbient ambient = m_crossPromotionObject.GetComponent<CrossPromotionAmbient>();
                    ambient.Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION_AMBIENT, visualDependencies);
                }
            }
        }
    }

    /// <summary>
    /// Pausing stops ball counting and, on timed levels, the countdown; unpausing resumes both.
    /// </summary>
    void HandleGamePaused(bool paused)
    {
        m_stopCounting = paused;

        if (MonoSingleton<LevelManager>.Instance.GetChallengeLevelGameType() == LevelManager.ChallengeLevelGameType.TIMED)
        {
            m_shouldDecreaseTimer = !paused;
        }
    }

    /// <summary>
    /// Uses the existing snapshot, or takes one and opens the popup when it arrives.
    /// </summary>
    void TryToShowShareMoment()
    {
        if (m_textureSnap != null)
        {
            ShowShareMoment();
        }
        else
        {
            DoScreenShot(ShowShareMoment);
        }
    }

    /// <summary>
    /// Skips the tutorial level. It counts toward the free-prize counter only when the saved stars
    /// for this cup and level are 0 or less.
    /// </summary>
    void OnLevelFinished()
    {
        if (MonoSingleton<LevelManager>.Instance.CurrentLevelIsFTUE())
        {
            return;
        }

        int currentLevelStars = MonoSingleton<ChallengesDataManager>.Instance.GetLevelStars(MonoSingleton<LevelManager>.Instance.GetCurrentCup().Identifier, MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex());

        if (currentLevelStars <= 0)
        {
            int levelsSinceFreePrize = SaveDataManager.GetInt("number_of_levels_since_free_prize_shown", 0);
            levelsSinceFreePrize++;
            SaveDataManager.SetInt("number_of_levels_since_free_prize_shown", levelsSinceFreePrize);
        }
    }

    /// <summary>
    /// Waits WAIT_TIME for balls to settle, then freezes time, banners, shapes and counting before
    /// scoring.
    /// </summary>
    IEnumerator StopCountBallsTimer()
    {
        yield return new WaitForSeconds(WAIT_TIME);

        m_pauseTime = true;

        AdsManager.Instance.EnableBannerAds(false);

        GameplayEvents.SendPlayableGameplayFinishedEvent();
        GameplayEvents.SendShapeInteractionEvent(false);
        m_stopCounting = true;

        // A daily challenge shows its own end screen with time and balls, sends its rank stats,
        // and skips stars.
        if (m_isDailyChallenge)
        {
            m_challengeCompleteUI.gameObject.SetActive(false);
            m_dailyChallengeEnd.Configure(m_timer, m_numBalls, this);
            m_dailyChallengeEnd.gameObject.SetActive(true);

            List<Dispatcher.Param> data = new List<Dispatcher.Param>();

            data.Add(new Dispatcher.Param("score", m_numBalls));
            data.Add(new Dispatcher.Param("time", m_timer));
            data.Add(new Dispatcher.Param("level_number", MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex()));
            data.Add(new Dispatcher.Param("level_id", MonoSingleton<LevelManager>.Instance.GetCurrentLevelID()));
            data.Add(new Dispatcher.Param("rank", MonoSingleton<DailyChallenges>.Instance.GetRank(m_timer, m_numBalls)));
            data.Add(new Dispatcher.Param("best_rank", MonoSingleton<DailyChallenges>.Instance.GetCurrentRank()));

            Dispatcher.SendEvent("daily_challenge_stats", data.ToArray());

            yield break;
        }

        m_starsWidget.SetNumStars(m_numBalls);

        if (m_starsWidget.GetStarsAwarded() > 0)
        {
            OnLevelFinished();
        }

        // The last argument is true only for exactly 100 balls.
        m_challengeComplete.Initialise(m_starsWidget.GetStarsAwarded(), m_isAR, m_numBalls == 100);

        GenerateCrossPromotion(false);

        if (!m_ftueMode && m_starsWidget.GetStarsAwarded() > 0)
        {
            int timesBeaten = PlayerPrefs.GetInt(CHALLENGES_BEATEN_KEY, 0);
            timesBeaten++;
            PlayerPrefs.SetInt(CHALLENGES_BEATEN_KEY, timesBeaten);

            MenuObserver.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, timesBeaten);

            if(!m_isAR)
            {
                m_challengeComplete.SetShareMomentCallback(TryToShowShareMoment);
            }
        }

        SendGameFinishedAnalytics(m_starsWidget.GetStarsAwarded() > 0 ? "completed" : "game_over" );

        // A first tutorial play below the first star requirement reloads the tutorial and
        // configures it again. The coroutine started here is stopped after Configure, leaving
        // m_starsCoroutine null for the next finish.
        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete() && m_numBalls < m_arena.level.GetStarRequirement(0))
        {
            m_challengeCompleteUI.gameObject.SetActive(false);
            m_starsCoroutine = StopCountBallsTimer();
            StartCoroutine(m_starsCoroutine);
            FtueLevel.SetFailedFirstAttempt(true);

            Dispatcher.SendEvent("tutorial_failed");
            Destroy(m_arena.gameObject);
            Arena arena = MonoSingleton<LevelManager>.Instance.LoadTutorialLevel(m_messageBoxContainer);
            Configure(arena, false, false, false, false);

            if (m_starsCoroutine != null)
            {
                StopCoroutine(m_starsCoroutine);
                m_starsCoroutine = null;
            }
        }
        else if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            Dispatcher.SendEvent("tutorial_played");
            MonoSingleton<FtueSystem>.Instance.SetFtueFirstPlayComplete();
        }
    }

    /// <summary>
    /// Sends nothing during the first tutorial play. extra_balls_taken reports the spout's
    /// configured ball count when any were taken, and 0 otherwise.
    /// </summary>
    private void SendGameFinishedAnalytics(string cause)
    {
        if (!MonoSingleton<FtueSystem>.Instance.GetFtueFirstPlayComplete())
        {
            return;
        }

        Dispatcher.Param[] data = new Dispatcher.Param[15];
        data[0] = new Dispatcher.Param() { name = "level_number", value = MonoSingleton<LevelManager>.Instance.GetCurrentLevelIndex() };
        data[1] = new Dispatcher.Param() { name = "balls_left", value = m_numBalls };
        string cupName = string.Empty;

        if (m_helperCupUsed)
        {
            cupName = "helperCup";
        }
        else
        {
            Cup cup = MonoSingleton<LevelManager>.Instance.GetCurrentCup();
            SpillzInventoryItemAccessor cupItem = cup.GetDetails();

            cupName = cupItem.localisationKey;
        }

        data[2] = new Dispatcher.Param() { name = "cup_type", value = cupName };

        data[3] = new Dispatcher.Param() { name = "status", value = m_starsWidget.GetStarsAwarded() > 0 ? "completed" : "failed" };

        var challengeSpout = m_arena.GetCentralSpout() as ChallengeSpout;
        data[4] = new Dispatcher.Param() { name = "extra_balls_offered", value = challengeSpout == null ? false : challengeSpout.GetWasBallsOffered() };
        int numBallsTaken = 0;
        if (m_challengeSpountBallsTaken)
        {
            numBallsTaken = m_settings.numBallsInChallengeSpout;
        }
        data[5] = new Dispatcher.Param() { name = "extra_balls_taken", value = numBallsTaken };
        data[6] = new Dispatcher.Param() { name = "difficulty_level", value = MonoSingleton<LevelManager>.Instance.CurrentDifficultyLevel() };

        string backgroundName;
        InventoryItemAccessor item = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("background");
        backgroundName = item.clientID;
        data[7] = new Dispatcher.Param() { name = "background_type", value = backgroundName };

        item = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("balls");
        string ballName = item.clientID;
        data[8] = new Dispatcher.Param() { name = "ball_type", value = ballName };

        item = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("blocks");
        string blockName = item.clientID;
        data[9] = new Dispatcher.Param() { name = "block_type", value = blockName };
        data[10] = new Dispatcher.Param() { name = "xp_awarded", value = m_starsWidget.GetXPToGive() };
        data[11] = new Dispatcher.Param() { name = "is_ar", value = MonoSingleton<LevelManager>.Instance.GetLevelCategory() };
        data[12] = new Dispatcher.Param() { name = "level_id", value = MonoSingleton<LevelManager>.Instance.GetCurrentLevelID() };
        data[13] = new Dispatcher.Param("cause", cause);
		data[14] = new Dispatcher.Param("stars", m_starsWidget.GetStarsAwarded());

		Dispatcher.SendEvent("spillz_challenge_stats", data);
    }

    /// <summary>
    /// Creates the hand once and parents it to this screen; RemoveFtueHand destroys it.
    /// </summary>
    protected void CreateFtueHand()
    {
        if (m_ftueHand == null)
        {
            GameObject ftueHandTemp = Instantiate(m_prefabFtueHand);
            ftueHandTemp.transform.SetParent(transform, false);

            m_ftueHand = ftueHandTemp.GetComponent<FtueHand>();
        }
    }

    /// <summary>
    /// The smash-a-shape hint: when the delay passes with no shape pressed in this arena's play,
    /// the hand points at a shape of the top block, just under the cup.
    /// </summary>
    IEnumerator ShowSmashShapeHint(Arena arena)
    {
        // The arena check drops a hint left over from a replaced arena. It shows only if no shape
        // was pressed and the run is still counting, and points at the last shape found under the
        // level container.
        yield return new WaitForSeconds(m_settings.gamePlaySettings.timeDelayShowSmashShapeHint);

        if (m_arena == arena && m_shapesPoppedCount == 0 && !m_stopCounting)
        {
            Shape[] shapes = arena.GetLevelContainer().GetComponentsInChildren<Shape>();
            CreateFtueHand();
            m_ftueHand.SetPosition(shapes[shapes.Length - 1].transform.position);
            m_ftueHand.ShowAsTakeGoPrompt(FtueHandFinished);
        }
    }

    void FtueHandFinished()
    {
        RemoveFtueHand();
    }

    protected void RemoveFtueHand()
    {
        if (m_ftueHand != null)
        {
            Destroy(m_ftueHand.gameObject);
            m_ftueHand = null;
        }
    }

    void RemoveBonusSpinButton()
    {
        m_bonusSpinButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each press counts toward the snapshot and hint checks and removes the hint and the bonus
    /// spin button.
    /// </summary>
    void HandleShapePressed(Shape shapePressed)
    {
        m_shapesPoppedCount++;
        RemoveFtueHand();
        RemoveChallengeSpout();
        RemoveBonusSpinButton();
    }

    void RemoveChallengeSpout()
    {
    }

    /// <summary>
    /// The power-up animations run on this screen's own animator, each restarted from time 0.
    /// </summary>
    public void RevealPowerupTimer()
    {
        m_powerUpTimer.ShowPowerUpPanel(true);

        var animator = GetComponent<Animator>();
        animator.PlayInFixedTime(ANIM_POWERUP_INTRO, -1, 0);

    }

    public void HidePowerupTimer()
    {
        var animator = GetComponent<Animator>();
        animator.PlayInFixedTime(ANIM_POWERUP_OUTRO, -1, 0);
    }

    public void FlashPowerupTimer()
    {
        var animator = GetComponent<Animator>();
        animator.PlayInFixedTime(ANIM_POWERUP_EXPIRING, -1, 0);
    }
     
    /// <summary>
    /// Endless stats: distance, cup, ball sources, bonus spin power-up, equipped cosmetics, walls
    /// as 1 or 0, XP, cause and whether a continue was used; it assumes an endless arena.
    /// </summary>
    private void SendEndlessGameOverEvent(string reason)
    {
        Dispatcher.Param[] data = new Dispatcher.Param[14];
        data[0] = new Dispatcher.Param() { name = "score", value = m_distance };
        Cup cup = MonoSingleton<LevelManager>.Instance.GetCurrentCup();
        SpillzInventoryItemAccessor item = cup.GetDetails();

        data[1] = new Dispatcher.Param() { name = "cup_type", value = item.localisationKey };

        EndlessArena endlessArena = (EndlessArena)m_arena;
        data[2] = new Dispatcher.Param() { name = "balls_claimed", value = endlessArena.GetBallsClaimed() };
        data[3] = new Dispatcher.Param() { name = "balls_from_ads", value = endlessArena.GetBallsFromAds() };
        data[4] = new Dispatcher.Param() { name = "free_balls_from_no_ads", value = endlessArena.GetFreeBallsFromNoAds() };
        data[5] = new Dispatcher.Param() { name = "powerup_offered", value = m_bonusSpinner.GetPowerUpID() };
        data[6] = new Dispatcher.Param() { name = "powerup_used", value = m_bonusSpinner.WasShown() };

        string backgroundName;
        InventoryItemAccessor equippedItem = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("background");
        backgroundName = equippedItem.clientID;
        data[7] = new Dispatcher.Param() { name = "background_type", value = backgroundName };

        equippedItem = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("balls");
        string ballName = equippedItem.clientID;
        data[8] = new Dispatcher.Param() { name = "ball_type", value = ballName };

        equippedItem = MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("blocks");
        string blockName = equippedItem.clientID;
        data[9] = new Dispatcher.Param() { name = "block_type", value = blockName };

        bool wallsEnabled;
        var gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        wallsEnabled = gameSettings.endlessSettings.enableWalls;
        data[10] = new Dispatcher.Param() { name = "walls", value = wallsEnabled ? 1 : 0 };

        data[11] = new Dispatcher.Param() { name = "xp_awarded", value = m_endlessOverUI.GetXPToGive() };
        data[12] = new Dispatcher.Param() { name = "cause", value = reason };
        data[13] = new Dispatcher.Param() { name = "continue_used", value = m_usedContinue };

        Dispatcher.SendEvent("spillz_endless_stats", data);
    }

    /// <summary>
    /// Leaderboard callback; passes scores straight to GotLeaderboard.
    /// </summary>
    public void LeaderboardSuccess(List<HighScoreObject> scores)
    {
        GotLeaderboard(scores);
    }

    public void LeaderboardFail(Hashtable error)
    {

    }
}
