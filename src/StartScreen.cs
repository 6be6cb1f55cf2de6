/*
 * Main menu hub that picks which buttons and labels to show from the server game settings and
 * shows the equipped cup with its endless high score. It routes taps to the challenge map, endless
 * cup selection, AR challenges, settings, no-ads, rate-us and ranking panels. Awake and OnDestroy
 * pair the camera-permission handler, while OnEnable and OnDisable pair the rate-app, ads,
 * Facebook and back-button handlers. m_allowTap lets only one navigation button act until it is
 * reset. Start may also open the daily challenge popup and creates one cross-promotion model.
 */
using Core.Localisation;
using Kanga.Market;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Core.Utils;
using Core.Analytics;
using Core.Events;
using Core.Ads;
using Core.Audio;
using Kanga.Tracking;
using Facebook.Unity;
using CrossPromotion;
using Ionic.Zlib;
public class StartScreen : XPBarScreen
{
    #region Constants
    /// <summary>
    /// Summary: Audio Constants
    /// </summary>
    private const string CUP_THEME_CATEGORY = "cup";
    private const string SFX_START_CHALLENGES = "start";
    private const string SFX_START_ENDLESS = "start";
    private const string SFX_PRESSED_AR = "buttonClick";
    private const string SFX_PRESSED_SETTINGS = "buttonClick";
    private const string SFX_PRESSED_NO_ADS = "buttonClick";
    private const string SFX_PRESSED_RATE_US = "buttonClick";
    private const string SFX_SHOW_RANKINGS = "buttonClick";

    public const string SFX_FRONT_END_MUSIC = "frontEndMusic";

    public const string FB_LOGGED_IN_KEY = "fb_logged_in";
    public const string FB_BANNED_KEY = "fb_banned";

    private const string CROSS_PROMOLOCATION_FEATURE = "StartScreenFeature";
    private const string CROSS_PROMOLOCATION_AMBIENT = "StartScreenAmbient";
    #endregion

    [SerializeField]
    private GameObject m_overlayParticles;
    [SerializeField]
    private GameObject m_settingsObject;
    [SerializeField]
    private GameObject m_noAdsObject;
    [SerializeField]
    private GameObject m_noAdsButton;
    [SerializeField]
    private GameObject m_rankingObject;
    [SerializeField]
    private GameObject m_rankingButton;
    [SerializeField]
    private GameObject m_currentCup;
    [SerializeField]
    private Image m_currentCupIcon;
    [SerializeField]
    private Text m_currentCupText;
    [SerializeField]
    private TextMeshProUGUI m_highScore;
    [SerializeField]
    private RankingWidget m_rankingWidget;
    [SerializeField]
    private Button m_arButton;
    [SerializeField]
    private GameObject m_ratePopUpPrefab;
    [SerializeField]
    private GameObject m_challengeButton;
    [SerializeField]
    private GameObject m_arCameraAccessRequired;
    [SerializeField]
    private Text m_challengeText;
    [SerializeField]
    private Text m_endlessText;
    [SerializeField]
    private PopupNoConnection m_noConnectionPopup;
    [SerializeField]
    private GameObject m_crossPromotionAmbientContainer;
    [SerializeField]
    private GameObject m_crossPromotionAmbientModel;
    [SerializeField]
    private GameObject m_crossPromotionFeaturedContainer;
    [SerializeField]
    private GameObject m_crossPromotionFeaturedModel;
    [SerializeField]
    private GameObject m_logo;
    [SerializeField]
    private GameObject m_dailyChallengeButtons;
    [SerializeField]
    private GameObject m_normalButtons;



    /// <summary>
    /// Set only when Start opens the daily challenge popup, so OnDestroy can close it; otherwise
    /// stays null.
    /// </summary>
    private PopUpDailyChallenge m_popupDailyChallenge;
    /// <summary>
    /// Blocks the challenge, endless and AR buttons after the first tap; reset in OnEnable and
    /// after a denied camera request.
    /// </summary>
    private bool m_allowTap = true;

    protected override void Awake()
    {
        // Requests an interstitial load when the screen wakes; the AR button appears only on
        // devices that support AR.
        MonoSingleton<AdsManager>.Instance.LoadInterstitial();
        m_arButton.gameObject.SetActive(MonoSingleton<SpillzAR>.Instance.IsArSupportedForDevice());
        // Subscribed for the object's whole life and removed in OnDestroy, so a camera permission
        // answer is handled even while the screen is disabled.
        DeviceCamera.CameraAuthorised += HandleCameraAuthorised;
    }

    protected override void Start()
    {
        base.Start();

        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        // Daily challenge buttons and normal buttons are mutually exclusive.
        m_dailyChallengeButtons.SetActive(settings.dailyChallengeSettings.active);
        m_normalButtons.SetActive(!settings.dailyChallengeSettings.active);
        // The popup needs all three conditions: daily challenges active, the saved
        // beaten-challenge count at least challengesBeforePopup, and GetCurrentRank returning -1;
        // e.g. with challengesBeforePopup 5, a player with 4 beaten challenges sees no popup.
        if (settings.dailyChallengeSettings.active && PlayerPrefs.GetInt(GameplayScreen.CHALLENGES_BEATEN_KEY, 0) >= settings.dailyChallengeSettings.challengesBeforePopup && MonoSingleton<DailyChallenges>.Instance.GetCurrentRank() == -1)
            m_popupDailyChallenge = PopupBase.ShowPopup<PopUpDailyChallenge>(PopUpDailyChallenge.PREFAB_NAME);

        CrossPromotionInterstitialPopup.TryShowBootPromotionInterstitial();
        GenerateCrossPromotion();
    }


    protected override void OnEnable()
    {
        // Hidden before base.OnEnable each time the screen is enabled.
        m_rankingButton.SetActive(false);
        base.OnEnable();
        RateAppManager.ShowRateApp += HandleShowRateApp;

        // Overlay particles are turned on only when slowDevice is false; this method never turns
        // them off.
        if( MonoSingleton<SpillzBootstrap>.Instance.slowDevice == false)
        {
            m_overlayParticles.SetActive(true);
        }

        SetScoreAndCup();
        MonoSingleton<AudioManager>.Instance.Play(SFX_FRONT_END_MUSIC, CHANNEL.BGM, 0, true);
        
        // Front-end music plays on the BGM channel while the BGM_LOOP channel is paused.
        MonoSingleton<AudioManager>.Instance.PauseChannel(CHANNEL.BGM_LOOP, 0.0f);

        // CheckNoAds ignores its argument; it takes a bool so it can also subscribe to
        // AdsAvailability below.
        CheckNoAds(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());

        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
      
        // Hides m_challengeButton when endlessDisabled is set; no branch here shows it again.
        if (settings.gamePlaySettings.endlessDisabled)
        {
            m_challengeButton.SetActive(false);
        }
        // With the switch on, the endless button shows the challenges text and the challenge
        // button the play text; otherwise endless shows play and challenge shows play-endless.
        if (settings.gamePlaySettings.switchEndlessChallengeName)
        {
            m_endlessText.text = TextManager.Get("StartScreen.ChallengesButton");
            m_challengeText.text = TextManager.Get("StartScreen.PlayButton");
        }
        else
        {
            m_endlessText.text = TextManager.Get("StartScreen.PlayButton");
            m_challengeText.text = TextManager.Get("StartScreen.PlayEndless");
        }
       
        AdEvents.AdsAvailability += CheckNoAds;
        GeneralEvents.FacebookAccountSwapped += HandleFacebookAccountSwapped;
        GeneralEvents.SystemBackPressed += OnSystemBackButtonPressed;
        // Navigation taps are re-allowed each time the screen becomes active again.
        m_allowTap = true;
    }

    /// <summary>
    /// After a Facebook account change, closes settings, clears the ranking widget and hides the
    /// ranking panel.
    /// </summary>
    private void HandleFacebookAccountSwapped()
    {
        m_settingsObject.SetActive(false);
        m_rankingWidget.CleanUp();
        m_rankingObject.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        RateAppManager.ShowRateApp -= HandleShowRateApp;

        GeneralEvents.FacebookAccountSwapped -= HandleFacebookAccountSwapped;
        GeneralEvents.SystemBackPressed -= OnSystemBackButtonPressed;
        
        AdEvents.AdsAvailability -= CheckNoAds;
    }


    /// <summary>
    /// The button depends only on the no-ads purchase state; the availability flag passed in is not
    /// read.
    /// </summary>
    void CheckNoAds(bool avaliable)
    {
        m_noAdsButton.SetActive(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unity's null check also skips a popup whose object was already destroyed.
        if (m_popupDailyChallenge != null)
        {
            m_popupDailyChallenge.ClosePopup();
        }
        DeviceCamera.CameraAuthorised -= HandleCameraAuthorised;
    }
    
    private void HandleShowRateApp()
    {
        // Each ShowRateApp event creates a new popup under this screen; worldPositionStays false
        // keeps the prefab's local layout.
        GameObject ratePopUp = Instantiate(m_ratePopUpPrefab);
        ratePopUp.transform.SetParent(gameObject.transform, false);
    }


    public void SetScoreAndCup()
    {
        string cupId = SpillzSaveManager.Instance.GetActiveCup( false, true);

        int highScore = SpillzSaveManager.Instance.GetEndlessScore(cupId);
        // Scores of zero or less show " -".
        if ( highScore <= 0 )
        {
            m_highScore.text = " -";
        }
        else
        {
            m_highScore.text = highScore.ToString();
        }

        SpillzInventoryItemAccessor itemAccessor = null;
        // A null result leaves the icon and label unchanged; an equipped item of another type
        // would throw InvalidCastException at this cast.
        itemAccessor = (SpillzInventoryItemAccessor)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CUP_THEME_CATEGORY);
        if (itemAccessor != null)
        {
            m_currentCupIcon.sprite = itemAccessor.displayImage;
            m_currentCupText.text = TextManager.Get(itemAccessor.localisationKey);
        }
    }


    public void OnChallengesPressed()
    {
        // The first tap blocks further taps; OnEnable re-allows them when the screen becomes
        // active again.
        if(m_allowTap)
        {
            m_allowTap = false;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_START_CHALLENGES);
            SpillzScreenManager.ReplaceScreen(ScreenID.CHALLENGES_MAP_SCREEN, false);
            Dispatcher.SendEvent("adventure_pressed");
        }
    }

    public void OnEndlessModePressed()
    {
        if(m_allowTap)
        {
            m_allowTap = false;
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_START_ENDLESS);
            SpillzScreenManager.ReplaceScreen(ScreenID.ENDLESS_CUP_SELECTION_SCREEN, false);
            Dispatcher.SendEvent("play_pressed");
        }
    }

    public void OnARPressed()
    {
        if(m_allowTap)
        {
            m_allowTap = false;

            Dispatcher.SendEvent("ar_pressed");

            // AUTHORISED continues at once and RESTRICTED or DENIED show the access-required
            // panel; NOT_DETERMINED only sends a request, and any CameraAuthorised answer reaches
            // the handler subscribed in Awake.
            switch (DeviceCamera.GetCameraAuthorised())
            {
                case DeviceCamera.AccessStatus.AUTHORISED:
                    HandleCameraAuthorised(true);
                    break;
                case DeviceCamera.AccessStatus.NOT_DETERMINED:
                    DeviceCamera.RequestCameraAuthorisation();
                    break;
                case DeviceCamera.AccessStatus.RESTRICTED:
                case DeviceCamera.AccessStatus.DENIED:
                    HandleCameraAuthorised(false);
                    break;
            }
        }
    }

    private void HandleCameraAuthorised(bool granted)
    {
        // Granted opens the challenges screen in AR mode and leaves taps blocked; denied shows the
        // access-required panel and re-allows taps so the player can try again.
        if (granted)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_AR);
            ChallengeScreen challengeScreen = SpillzScreenManager.PushScreen(ScreenID.CHALLENGES_SCREEN, false) as ChallengeScreen;
            challengeScreen.SetARChallenges(true);
        }
        else
        {
            m_arCameraAccessRequired.SetActive(true);
            m_allowTap = true;
        }
    }

    public void OnSettingsPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_SETTINGS);
        Dispatcher.SendEvent("settings_opened");
        m_settingsObject.SetActive(true);
    }

    public void OnNoAdsPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_NO_ADS);

        // With no connection the no-connection popup prefab opens instead of the no-ads panel, and
        // no analytics event is sent.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);

        }
        else
        {
            Dispatcher.SendEvent("no_ads_pressed");
            m_noAdsObject.SetActive(true);
        }
  
    }

    public void OnRateUsPressed()
    {
        // If user has no internet , tell about no connectivity.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Activates the serialized popup object, unlike OnNoAdsPressed, which loads a prefab;
            // the analytics event below is sent in both branches.
            m_noConnectionPopup.gameObject.SetActive(true);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_RATE_US);
            MonoSingleton<RateAppManager>.Instance.GoToRateUsPage();
        }

        Dispatcher.SendEvent("rate_us_home_pressed");
    }

    public void OnRankingPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_SHOW_RANKINGS);
        Dispatcher.SendEvent("ranking_pressed");
        m_rankingObject.SetActive(true);

        // Shows the ranking panel first, then asks FacebookAuth for read permission or a login:
        // the first callback ends the loading indicator and hides the widget, and the second shows
        // the widget while ignoring the login type.
        FacebookAuth.CheckReadPermissionsOrLogin( 
          delegate { 
              MonoSingleton<FullScreenLoading>.Instance.RequestReceived();
              m_rankingWidget.gameObject.SetActive(false);            
          }, 
          delegate (FacebookAuth.LoginType readConnectType )
          {
              m_rankingWidget.gameObject.SetActive(true);
          },
          null,false
          );
    }

    private void GenerateCrossPromotion()
    {

        // Creates at most one model per Start: the featured one when that location may show and
        // its prefab is set, otherwise the ambient one if its prefab is set.
        bool showCrossPromotionFeatured = MonoSingleton<Kanga.CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURED);

        //Instantiate the FEATURED if it hasn't already been instantiated
        if (m_crossPromotionFeaturedModel != null && showCrossPromotionFeatured == true)
        {
            List<CrossPromotion.VisualDependency> visualDepencies = new List<CrossPromotion.VisualDependency>();
            // The logo is passed as a visual dependency to the featured model only; the ambient
            // model is initialised without one.
            visualDepencies.Add(new CrossPromotion.VisualDependency(false, m_logo));

            var featuredModel = Instantiate(m_crossPromotionFeaturedModel, m_crossPromotionFeaturedContainer.transform);
            featuredModel.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.FEATURED, CROSS_PROMOLOCATION_FEATURE, visualDepencies);
        }
        //Else instantiate the Ambient if it wasnt instantiated as the Featured 
        else if (m_crossPromotionAmbientModel != null)
        {
            var ambientModel = Instantiate(m_crossPromotionAmbientModel, m_crossPromotionAmbientContainer.transform);
            ambientModel.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION_AMBIENT);
        }

    }



    private void OnSystemBackButtonPressed()
    {
        // Only when no popup is open and the ranking widget is not visible does the back button
        // send the app to the background, through the Android Activity's moveTaskToBack(true),
        // instead of closing it.
        if (!PopupBase.IsTherePopupActive() && !m_rankingWidget.gameObject.activeInHierarchy)
        {
            AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true);
        }
    }

}
