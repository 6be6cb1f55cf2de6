using UnityEngine;
using Core.Analytics;
using Core.Ads;
using Core.Utils;

public class SkipLevel : BaseBehaviour
{
    private const string RAW_VIDEO_SKIP_LEVEL_ID = "RewardSkipLevel";

    [SerializeField]
    private GameObject m_button;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        // The skip button is re-evaluated on every retry. The first shape press in an attempt
        // hides it.
        GameplayEvents.LevelRetry += CheckForSkip;
        GameplayEvents.ShapePressed += DisableSkip;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.LevelRetry -= CheckForSkip;
        GameplayEvents.ShapePressed -= DisableSkip;
    }

    protected override void Start()
    {
        base.Start();
        CheckForSkip();
    }

    private void DisableSkip(Shape shapePressed)
    {
        m_button.SetActive(false);
    }

    private void CheckForSkip()
    {
        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();

        int levelIndex = LevelManager.Instance.GetCurrentLevelIndex();

        int failCount = SaveDataManager.GetInt("level_fails_", levelIndex.ToString());

        bool isAdAvailable = AdsManager.Instance.CanShowUserRequestedAd(RAW_VIDEO_SKIP_LEVEL_ID);

        // The button is hidden when offline, in endless levels, or when no skip ad is ready.
        if (Application.internetReachability == NetworkReachability.NotReachable || LevelManager.Instance.IsCurrentLevelEndless() || !isAdAvailable)
        {
            m_button.SetActive(false);
            return;
        }

        // tell me about the fails in the level baby
        bool enoughFails = (failCount >= settings.gamePlaySettings.failsBeforeSkip);
        // With failsBeforeSkip of 3, the button appears from the third recorded failure of this
        // level.
        m_button.SetActive(enoughFails);
    }

    public void OnSkipLevelPressed()
    {
        //Check for connection then ad
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameplayEvents.SendShowNoConnection(true);
            return;
        }
        else
        {
            // Play a vid and give a level skip as a reward
            AdsManager.Instance.ShowUserRequestedAd( ((AdsManager.VideoResult result) =>
            {
                // An unfinished video grants nothing and leaves the button as it was.
                if (result != AdsManager.VideoResult.Finished)
                {
                    // Just return, nothing happens
                }
                else
                {
                    // Unlock the level
                    string cupID = LevelManager.Instance.GetCurrentCup().Identifier;
                    int levelIndex = LevelManager.Instance.GetCurrentLevelIndex();
                    ChallengesDataManager.Instance.SetLevelStars(cupID, levelIndex, 0, 0, true);

                    // Analytics
                    var analytics = new System.Collections.Generic.List<Dispatcher.Param>();
                    analytics.Add(new Dispatcher.Param("level_id", LevelManager.Instance.GetCurrentLevelID()));
                    analytics.Add(new Dispatcher.Param("level_number", LevelManager.Instance.GetCurrentLevelIndex()));
                    Dispatcher.SendEvent("level_skipped", analytics.ToArray());

                    // The level is marked as just played before the map replaces all screens.
                    LevelManager.Instance.SetJustPlayedLevel(LevelManager.Instance.GetCurrentLevelIndex());

                    SpillzScreenManager.ReplaceAllScreens(ScreenID.CHALLENGES_MAP_SCREEN);

                }
            }),RAW_VIDEO_SKIP_LEVEL_ID);   
        }        
    }
}
