/*
 * Shows the challenge level map as a vertical strip of zones, each drawn by a MapChunk that holds
 * LEVELS_PER_CHUNK levels, with only two chunks alive at once. Awake reads the level and world
 * lists, works out chunk sizes and the scroll limits, picks the level to focus on and builds the
 * two chunks. Start fills them with level data and sets up the labels and buttons. Touch input in
 * Update and OnDrag, plus inertia decayed in FixedUpdate, all go through Scroll, which clamps the
 * map, moves the chunks, recycles them zone by zone and refreshes the zone and star labels. A cup
 * change or purchase deletes the chunks and rebuilds them for the new cup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Core.Events;
using Core.Utils;
using Core.Localisation;
using Core.Analytics;
using Core.Audio;
using Core.XP;
using Core.Ads;
using Kanga.Market;
using Kanga;

/// <summary>
/// m_bottomChunk shows the zero-based zone m_bottomLevelChunkIndex and m_topChunk is configured
/// with the zone after it. m_scroll tracks the same movement in world units so Scroll can compare
/// it against m_maxScroll and m_mapFooterOffset.
/// </summary>
public class ChallengeMapScreen : XPBarScreen, CupSelectionWidget.IDelegate
{
    private const string		FREE_PRIZE_REWARD_AD				= "free_prize_reward_ad";
    private const string		ANIM_CHALLENGESCREENIN				= "ChallengeScreenIN";
    private const string		ANIM_CHALLENGESCREENOUT				= "ChallengeScreenOut";
	private const string		ANIM_CHALLENGEHAND					= "ChallengeHand";
	private const string		CUP_THEME_CATEGORY					= "cup";
    private const string		SFX_BUTTON_PRESSED					= "buttonClick";
    private const string 		SFX_ENTER_CUSTOMISATION_SCREEN      = "OpenCustomisation";
    /// <summary>
    /// Levels within a zone, counted from 0, before the start position follows the player's level
    /// instead of using a fixed offset.
    /// </summary>
    private const int			LEVELS_BEFORE_AUTOFOCUS				= 5;
    /// <summary>
    /// Used when no level was just played: level 8 of a zone gives (8 - 2) * BETWEEN_LEVELS_OFFSET
    /// = -1260 local units.
    /// </summary>
    private const int			AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE   = 2;
    private const int			AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE_ONCOMPLETED = 1;
    private const int			LEVELS_PER_CHUNK					= 20;
	private const int           STARS_PER_LEVEL						= 3;
    /// <summary>
    /// FixedUpdate takes 1/18 of the speed away on each step, so the speed is multiplied by 17/18
    /// each time.
    /// </summary>
    private const float			DECCELERATION_RATIO					= 18;
    private const float			STOP_THRESHOLD						= 0.01f;
    /// <summary>
    /// Local height of one level step on a chunk; Scroll also uses it as the margin for switching
    /// to the previous zone.
    /// </summary>
    private const float			BETWEEN_LEVELS_OFFSET				= -210;
    /// <summary>
    /// Start offset for the first level of a zone, and the line UpdateUI uses to decide which zone
    /// name to show.
    /// </summary>
    private const float			BETWEEN_WORLDS_OFFSET				= 800;
    /// <summary>
    /// Local offset of the map's lowest position; CalculateInitialOffset turns it into
    /// m_mapFooterOffset, the upper limit of m_scroll.
    /// </summary>
    private const float			MAP_OFFSET_XP_SYSTEM_OFF			= -750f;
    private const float         MAP_OFFSET_XP_SYSTEM_ON				= -500f;
    private const float			EXTRA_MAX_SCROLL					= -2.0f; //to make up for inaccurate calc
    private const int			LEVEL_AMMOUNT_FALLBACK				= 100;


    #region IDs
    [SerializeField]
	private string 				m_onPressLevelClipName				= null;
    #endregion

    /// <summary>
    /// World-unit scroll position; it falls as the map moves toward later zones and is held between
    /// m_maxScroll and m_mapFooterOffset.
    /// </summary>
    private float				m_scroll							= 0;

	[SerializeField]
	private Transform 			m_mapContainer						= null;
	[SerializeField]
	private MapChunk[]			m_mapChunkModels					= null;
	[SerializeField]
	private int					m_chunksPerArea						= 0;
    /// <summary>
    /// Zero-based zone index shown by m_bottomChunk.
    /// </summary>
    private int  				m_bottomLevelChunkIndex				= 0; //HINT: Chunk a.k.a. Zone
    
    [SerializeField]
    private Image               m_backGround                        = null;
    [SerializeField]
    private UIAnimator          m_handAnimator                      = null;
    [SerializeField]
    private GameObject          m_handContainer                     = null;
	[SerializeField]
	private CupSelectionWidget	m_cupSelectionWidget					= null;
    [SerializeField]
    private GameObject          m_noAdsObject                       = null;
    [SerializeField]
    private GameObject          m_noAdsButton                       = null;
    [SerializeField]
    private GameObject          m_ratePopUpPrefab                   = null;
    [SerializeField]
    private Text                m_uiZoneName                        = null;
    [SerializeField]
    private Text                m_uiStarsOwned                      = null;
    [SerializeField]
    private Text                m_uiStarsTotal                      = null;
    [SerializeField]
    private UI.Screen           m_customiseScreen                   = null;
    [SerializeField]
    private GameObject          m_customiseButton                   = null;
    [SerializeField]
    private GameObject          m_freePrizePopUp                    = null;
    [SerializeField]
    private GameObject          m_dailyChallengeButtons             = null;

    private SpillzServerObjects.SpillzLevel[] 	m_levels                      = null;
    private SpillzServerObjects.SpillzWorld[]   m_worlds                      = null;

    private MapChunk			m_bottomChunk						= null;
    private MapChunk 			m_topChunk							= null;

    private Vector3				m_lastWorldMousePosition			= Vector3.zero;

    /// <summary>
    /// Chunk height in the chunk's own local units, taken from the first model's sizeDelta.
    /// </summary>
    private float 				m_chunkSizeY						= 0;
    /// <summary>
    /// Chunk height in world units; negative, so m_chunkWorldSizeY / m_chunkSizeY converts local
    /// offsets into m_scroll units with the sign flipped.
    /// </summary>
    private float 				m_chunkWorldSizeY					= 0;
    /// <summary>
    /// Lowest allowed m_scroll, where the last zone is the top chunk.
    /// </summary>
    private float 				m_maxScroll							= 0;
    private float 				m_containerSizeY  					= 0;
    /// <summary>
    /// Set while ScrollToChunk runs so OnDrag does not fight the automatic scroll.
    /// </summary>
    private bool	 			m_autoScroll         				= false;
    private float 				m_initialOffset 	 				= 0;
    /// <summary>
    /// Per-frame scroll amount left over from the last drag event; Update keeps applying it after
    /// release until FixedUpdate decays it to zero.
    /// </summary>
    private float 				m_scrollSpeed 						= 0;
    private bool 				m_dragging           				= false;
	/// <summary>
	/// Local y the top chunk takes when the map is clamped at its end; for a 2000-high chunk in a
	/// 1600-high container this is -(2000 - 800) = -1200.
	/// </summary>
	private float 				m_chunkScreenDiff 	 				= 0;

    private string              m_currentCupId                      = null;

    private bool                m_isAr                              = false;
    private int                 m_levelAmmount                      = 0;

    private int                 m_zone 				                = 0;

    private bool                m_isInCustomiseScreen               = false;
    /// <summary>
    /// m_scroll value at the bottom of the map; equals the m_scroll a zone 1 start position gets
    /// from GenerateInitialChunks.
    /// </summary>
    private float               m_mapFooterOffset                   = 0;

    /// <summary>
    /// Kept so TryShowFreePrize can hold back the free prize while a rating popup has been created.
    /// </summary>
    private GameObject          ratingPopUp                         = null;

    #region Screen Events
    protected override void Awake()
    {
        base.Awake();

        // The active cup is read first because CalculateGenericValues counts completed levels for
        // that cup.
        m_currentCupId = SpillzSaveManager.Instance.GetActiveCup(m_isAr, false);
        //This screens events
        GeneralEvents.SystemBackPressed += OnBackClicked;
        AdEvents.AdsAvailability        += CheckNoAds;
        RateAppManager.ShowRateApp      += HandleShowRateApp;
        //Generic values
        CalculateGenericValues();
        //Initial settings
        InitialConfig();
    }

    protected override void OnDestroy()
    {
        GeneralEvents.SystemBackPressed -= OnBackClicked;
        AdEvents.AdsAvailability        -= CheckNoAds;
        RateAppManager.ShowRateApp      -= HandleShowRateApp;
        base.OnDestroy();
    }

    private void HandleShowRateApp()
    {
        // Parented with worldPositionStays false so the popup keeps its prefab layout under this
        // screen.
        ratingPopUp = Instantiate(m_ratePopUpPrefab);
        ratingPopUp.transform.SetParent(gameObject.transform, false);
    }

    #endregion Screen Event

    #region ChunkConfiguration
    private void CalculateGenericValues()
    {
        m_chunkSizeY = m_mapChunkModels[0].transform.GetComponent<RectTransform>().sizeDelta.y;
        // The lists are asked for at login; when that found no connection they are missing and are
        // asked for again.
        if (MonoSingleton<LevelManager>.Instance.GetLevelSettings(m_isAr) == null)
        {
            MonoSingleton<LevelManager>.Instance.RequestAllLevels();
        }
        m_levels = MonoSingleton<LevelManager>.Instance.GetLevelSettings(m_isAr);
        m_worlds = MonoSingleton<LevelManager>.Instance.GetWorldSettings();
        // The level count comes from the last world's upper bound, or 0 when there are no worlds.
        m_levelAmmount = m_worlds != null && m_worlds.Length > 0 ? m_worlds[m_worlds.Length - 1].levelUpperBound : 0;
        SpillzServerObjects.SpillzGameSettings spillzGameSettings =  SpillzGameSettingsManager.Instance.GetGameSettings();
        int numOfAutoGeneratedLevels = spillzGameSettings.autoGeneratedLevelSettings.numOfGeneratedLevels;
        if (numOfAutoGeneratedLevels > 0)
        {
            //auto-generated levels maybe totally over-written by the API, so compare the number of completed levels with how many should be there.
            int realNumLevels = MonoSingleton<ChallengesDataManager>.Instance.GetCompletedLevelCount(m_currentCupId);
            // Example: a world bound of 100 with 10 generated levels and 95 completed gives 95 >
            // 90, so the count becomes 105.
            if (realNumLevels > m_levelAmmount - numOfAutoGeneratedLevels)
            {
                m_levelAmmount = realNumLevels + numOfAutoGeneratedLevels;
            }
        }

        // With no world data the count falls back to the length of the level list.
        if (m_levelAmmount <= 0)
        {
            m_levelAmmount = m_levels.Length;
        }

        Vector3[] corners = new Vector3[4];
        m_mapChunkModels[0].transform.GetComponent<RectTransform>().GetWorldCorners(corners);
        Canvas rootCanvas = MonoSingleton<SpillzBootstrap>.Instance.GetRootCanvas();
        // With Unity's corner order (bottom-left, then top-left) this difference is negative.
        m_chunkWorldSizeY = (corners[0].y - corners[1].y) * rootCanvas.transform.localScale.y;
        // Integer division: 105 levels give 5 chunks.
        int chunkAmmount = m_levelAmmount / LEVELS_PER_CHUNK;
        // With 5 chunks the limit is four chunk heights down, so the fifth zone ends as the top
        // chunk.
        m_maxScroll = (m_chunkWorldSizeY * (chunkAmmount - 1)) + EXTRA_MAX_SCROLL; //-2 to make up for inaccurate calc
        m_containerSizeY = ((RectTransform)m_mapContainer).sizeDelta.y;
        // Places the top chunk so it fills the space from the container's middle downward when the
        // map is at its end.
        m_chunkScreenDiff = -(m_chunkSizeY - m_containerSizeY * 0.5f);
    }




    private void InitialConfig()
    {
        //Level to center the screen on based on the progression
        int initialLevel = MonoSingleton<ChallengesDataManager>.Instance.GetCompletedLevelCount(m_currentCupId);
        // A level just played wins over the completed count, so returning from gameplay focuses on
        // that level.
        if(MonoSingleton<LevelManager>.Instance.GetJustPlayedLevel() > 0)
        {
            initialLevel = MonoSingleton<LevelManager>.Instance.GetJustPlayedLevel();
        }

		// Keeps the focus inside the map; with 100 levels and 100 completed it focuses on level
		// 99.
		if(initialLevel >= m_levelAmmount)
		{
			initialLevel = m_levelAmmount - 1;
		}
        //Generate chunks
        GenerateInitialChunks(initialLevel);
    }

    /// <summary>
    /// Chooses the local offset for the start position from the focus level's place in its zone.
    /// For example, level 40 opens zone 3 and gets BETWEEN_WORLDS_OFFSET, level 45 gets the
    /// auto-focus offset, and levels 0 to 4 get the XP-dependent base offset. It also sets the
    /// footer limit used by Scroll.
    /// </summary>
    private void CalculateInitialOffset(int initialLevel, int initialChunk)
    {
	    KangaObjects.GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
	    KangaObjects.GameSettings.XPSystemSettings xpSettings = gameSettings.xpSystemSettings;

        //Use the last played level to decide where on the map to focus 
        int levelInChunk = initialLevel % LEVELS_PER_CHUNK;
        
        //Post-configurations
        if (initialChunk > 0 && levelInChunk == 0)
        {
            //Beginning of a new zone
            m_initialOffset = BETWEEN_WORLDS_OFFSET;
        }
        else if (levelInChunk >= LEVELS_BEFORE_AUTOFOCUS)
        {
            // Focus on the last or completed (second last) unlocked level and show
            //a couple of the previous aswell based on the colour of the buttons
            
            int offset = MonoSingleton<LevelManager>.Instance.GetJustPlayedLevel()>0?AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE_ONCOMPLETED:AUTOFOCUS_PREVIOUS_LEVELS_VISIBLE;
            m_initialOffset = (levelInChunk - offset) * BETWEEN_LEVELS_OFFSET;
        }
        else if (!xpSettings.xpSystemOn)
        {
            m_initialOffset = MAP_OFFSET_XP_SYSTEM_OFF;
        }
        else
        {
            m_initialOffset = MAP_OFFSET_XP_SYSTEM_ON;
        }

        // The footer limit is based only on the XP setting, not on the focus level.
        m_mapFooterOffset = -((xpSettings.xpSystemOn ? MAP_OFFSET_XP_SYSTEM_ON : MAP_OFFSET_XP_SYSTEM_OFF) * (m_chunkWorldSizeY/m_chunkSizeY));
    }
        
    #endregion
    protected override void Start()
    {
        base.Start();
        // Chunks were only created in Awake; this gives them their levels and cup.
        ConfigureLevels();
        m_cupSelectionWidget.Initialise(m_isAr,false,this);
        // Each zone holds 20 levels of 3 stars, so the total reads "/ 60".
        m_uiStarsTotal.text = "/ " + (LEVELS_PER_CHUNK * STARS_PER_LEVEL).ToString();
        UpdateUI();
        // The No Ads button is shown only while ads are still on.
        CheckNoAds(!ProductManager.Instance.HasPurchasedNoAds());

        SpillzServerObjects.SpillzGameSettings gameSettings =  SpillzGameSettingsManager.Instance.GetGameSettings();
        KangaObjects.GameSettings.XPSystemSettings xpSettings = gameSettings.xpSystemSettings;
        m_dailyChallengeButtons.SetActive(gameSettings.dailyChallengeSettings.active);
        if (!xpSettings.xpSystemOn)
        {
            m_customiseButton.SetActive(false);
        }
        else
        {
            // The tooltip and free prize are shown only when the XP system is on.
            m_XPBarGO.ShowToolTip();
            TryShowFreePrize();
        }
	}

    private void TryShowFreePrize()
    {
        SpillzServerObjects.SpillzGameSettings gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
        // Counter read from save data with 0 as default. This method compares it but never updates
        // it.
        int numLevels = gameSettings.gamePlaySettings.numberOfLevelsBeforeFreePrizeIsShown;
        int numLevelsSinceFreePrizeShown = SaveDataManager.GetInt("number_of_levels_since_free_prize_shown", 0);

        bool hasMaxLevel = MonoSingleton<XPManager>.Instance.HasUnlockedAllItems();
        bool isNumLevelsPassed = numLevelsSinceFreePrizeShown >= numLevels;
        bool isConnection = Application.internetReachability != NetworkReachability.NotReachable;
        bool isPopup = PopupBase.IsTherePopupActive();
        bool isValidToShowReward = MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(FREE_PRIZE_REWARD_AD);
        bool isPopUpAlreadyOpened = ratingPopUp != null;
        // All six conditions must hold: items left to unlock, enough levels played, a connection,
        // no other popup, a reward ad available and no rating popup.
        if (!hasMaxLevel && isNumLevelsPassed && isConnection && !isPopup && isValidToShowReward && !isPopUpAlreadyOpened)
        {
            m_freePrizePopUp.SetActive(true);
        }
    }

    /// <summary>
    /// Also called by AdEvents.AdsAvailability, so the button follows ad state changes during the
    /// screen's life.
    /// </summary>
    private void CheckNoAds(bool avaliable)
    {
      this.m_noAdsButton.SetActive( avaliable );
    }

    #region Chunks Methods

    /// <summary>
    /// Destroy in Unity takes effect at the end of the frame, and the fields keep pointing at the
    /// old chunks until GenerateInitialChunks replaces both.
    /// </summary>
    private void DeleteChunks()
    {
        if(m_bottomChunk != null)
        {
            Destroy(m_bottomChunk.gameObject);
        }

        if(m_topChunk != null)
        {
            Destroy(m_topChunk.gameObject);
        }
    }

    /// <summary>
    /// Places the two starting chunks in one of three layouts: the end layout when the focus would
    /// scroll past m_maxScroll, the focus zone on top with the previous zone below when it starts a
    /// zone, or otherwise the focus zone at the bottom with the next zone above.
    /// </summary>
    private void GenerateInitialChunks(int initialLevel)
    {
        //Generate initial chunks
        int initialChunk = initialLevel / LEVELS_PER_CHUNK;
        CalculateInitialOffset(initialLevel, initialChunk);

		m_bottomLevelChunkIndex = initialChunk;
		float mapConOffset = -(m_containerSizeY * 0.5f);
        float worldOffset = m_initialOffset * (m_chunkWorldSizeY / m_chunkSizeY);
        // Example: focusing zone index 2 gives two chunk heights down, less the start offset in
        // world units.
        m_scroll = (m_bottomLevelChunkIndex * m_chunkWorldSizeY) - worldOffset;
        
        //HINT: This section below checks if we are near the end, if so, generates chunks near the end and scrolls down to see them
        if (m_scroll <= m_maxScroll)
        {
            m_scroll = m_maxScroll;
            // Moving the index down one makes the focus zone (normally the last) the top chunk,
            // matching the layout Scroll uses when it clamps at m_maxScroll.
            m_bottomLevelChunkIndex--;
            m_topChunk = GenerateMapChunk(new Vector3(0, m_chunkScreenDiff, 0), m_bottomLevelChunkIndex + 1);
            m_bottomChunk = GenerateMapChunk(new Vector3(0, m_chunkScreenDiff - m_chunkSizeY, 0), m_bottomLevelChunkIndex);
        }
        else if (initialChunk > 0 && m_initialOffset >= 0)
        {
            // Only reached for a zone-start offset, so the previous zone is placed below the new
            // zone and their boundary is visible.
            m_bottomLevelChunkIndex--;
            m_topChunk = GenerateMapChunk(new Vector3(0, m_initialOffset + mapConOffset, 0), m_bottomLevelChunkIndex + 1);
            m_bottomChunk = GenerateMapChunk(new Vector3(0, -m_chunkSizeY + m_initialOffset + mapConOffset, 0), m_bottomLevelChunkIndex);
        }
        else
        {
            m_bottomChunk = GenerateMapChunk(new Vector3(0, m_initialOffset + mapConOffset, 0), m_bottomLevelChunkIndex);
            m_topChunk = GenerateMapChunk(new Vector3(0, m_chunkSizeY + m_initialOffset + mapConOffset, 0), m_bottomLevelChunkIndex + 1);
        }
    }


    #endregion ChunksMethods

    #region Buttons
    public void OnBackClicked()//System back button handling
    {
        // Ignored while any popup or the customise screen is open, so Back closes those first.
        if (!PopupBase.IsTherePopupActive() && !m_isInCustomiseScreen)
        {
            PlayAudioClip ("ButtonNegative");
            m_uiAnimator.PlayAnimation(ANIM_CHALLENGESCREENOUT);
            //Return to main menu
            SpillzScreenManager.ReplaceScreen(ScreenID.START_SCREEN, false);
        }
    }
    #endregion Buttons

    #region ChunkMethods
    /// <summary>
    /// Returns null for indices outside 0 to chunkCount - 1, so callers and
    /// ConfigureTop/ConfigureBottom must handle a missing chunk. The model is picked by area: with
    /// 3 chunks per area, zone index 4 gives area ceil(5 / 3) - 1 = 1. Areas wrap around the model
    /// array.
    /// </summary>
    private MapChunk GenerateMapChunk(Vector3 position, int chunkIndex)
    {
        int chunkCount = m_levelAmmount / LEVELS_PER_CHUNK;
        if (chunkIndex >= 0 && chunkIndex < chunkCount)
        {
            int areaIndex = Mathf.CeilToInt((chunkIndex + 1) / (float)m_chunksPerArea) - 1;
            // The parameter is reused to hold the model index. The new chunk is not configured
            // here; ConfigureTop or ConfigureBottom gives it its zone.
            chunkIndex = areaIndex % m_mapChunkModels.Length;
            MapChunk createdChunk = null;
            createdChunk = Instantiate(m_mapChunkModels[chunkIndex], m_mapContainer);
            createdChunk.transform.localPosition = position;
            return createdChunk;
        }
        return null;
    }

    /// <summary>
    /// Scrolls so m_scroll ends at chunkIndex * m_chunkWorldSizeY over totalTime seconds. Each
    /// frame moves a share of the distance equal to the time passed since the previous step. The
    /// step after the loop covers the time left, so the shares add up to the full distance unless
    /// Scroll clamps or is blocked.
    /// </summary>
    private IEnumerator ScrollToChunk(int chunkIndex, float totalTime)
    {
        m_autoScroll = true;
        float totalAmountToScroll = -(m_scroll - (chunkIndex * m_chunkWorldSizeY));
        float timer = 0;
        float lastTime = 0;
        float ammountToScroll = 0;
        while (timer < totalTime)
        {
            ammountToScroll = totalAmountToScroll * ((timer - lastTime) / totalTime);
            Scroll(ammountToScroll);
            lastTime = timer;
            timer = timer + Time.deltaTime;
            yield return null;
        }
        ammountToScroll = totalAmountToScroll * ((totalTime - lastTime) / totalTime);
        Scroll(ammountToScroll);
        m_autoScroll = false;
    }

    private void OnLevelClicked(int level)
    {
        // The gameplay screen is taken from ReplaceScreen before the arena is loaded, and is
        // configured with the cup that is currently selected in the widget.
        GameplayScreen gameplayScreen = (GameplayScreen)SpillzScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN, false);

        int cupIndex = m_cupSelectionWidget.GetActiveCupIndex();
        MonoSingleton<LevelManager>.Instance.SetGameMode(LevelManager.GameMode.CHALLENGE);
        Arena arena = MonoSingleton<LevelManager>.Instance.LoadChallengeLevel(level, cupIndex, m_isAr);
        gameplayScreen.Configure(arena, false, false, false, false);
        gameplayScreen.TryShowExtraBalls();
    }
    #endregion ChunkMethods

    #region Customisation Screen
    public void OnFooterPreseed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_ENTER_CUSTOMISATION_SCREEN, CHANNEL.UI);
        // Blocks the Back button until OnReturnToScreen clears the flag through the callback given
        // to Config.
        m_isInCustomiseScreen = true;
        CustomiseScreen cs = (CustomiseScreen)MonoSingleton<ScreenManager>.Instance.PushScreen(m_customiseScreen, false);
        cs.Config(OnReturnToScreen);

        SendCustomiseAnalyticEvent();
    }

    #endregion
    #region Interact

    private void OnReturnToScreen()
    {
        m_isInCustomiseScreen = false;

        // The equipped cup theme item becomes the current and saved cup; CupSelectionChanged then
        // rebuilds the map only if its identifier differs from m_currentCupId.
        GameObject go = GetThemeCup();
        Cup itemCup = go.GetComponent<Cup>();
        LevelManager.Instance.SetCurrentCup(itemCup);
        SpillzSaveManager.Instance.SetActiveCup(false, false, itemCup.Identifier);
        
        //CUP
        CupSelectionChanged();
    }

    private GameObject GetThemeCup()
    {
        SpillzInventoryItemAccessor itemAccessor = null;

        //get the current cup
        itemAccessor = (SpillzInventoryItemAccessor)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(CUP_THEME_CATEGORY);

        if (itemAccessor == null)
        {
            return null;
        }

        return itemAccessor.themeItem;
    }

    public void OnMouseDown()
    {
        m_lastWorldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    private void ConfigureLevels()
    {
        ConfigureTop();
        ConfigureBottom();
    }

    private void ConfigureTop()
    {
        if (m_topChunk != null)
        {
            m_topChunk.Configure(m_levels, m_worlds, m_currentCupId, m_bottomLevelChunkIndex + 1, OnLevelClicked, null);
            // Later siblings draw over earlier ones in Unity UI, so the top chunk is drawn behind
            // the bottom chunk.
            m_topChunk.transform.SetAsFirstSibling();
        }
    }

    private void ConfigureBottom()
    {
        if (m_bottomChunk != null)
        {
            m_bottomChunk.Configure(m_levels, m_worlds, m_currentCupId, m_bottomLevelChunkIndex, OnLevelClicked, null);
            m_bottomChunk.transform.SetAsLastSibling();
        }
    }

    private void DestroyChunk(MapChunk chunk)
    {
        if (chunk != null)
        {
            Destroy(chunk.gameObject);
        }
    }

    /// <summary>
    /// Moves in world space because delta comes from world-space pointer movement.
    /// </summary>
    private void MoveChunk(float delta, MapChunk chunk)
    {
        if (chunk != null)
        {
            Vector3 position = chunk.transform.position;
            position.y += delta;
            chunk.transform.position = position;
        }
    }

    private void MoveHand(float delta)
    {
	    // The hand is moved only while it is active in the hierarchy, so it stays where it was
	    // while hidden.
	    if(m_handContainer.activeInHierarchy)
	    {
		    Transform handTransform = m_handContainer.transform;
		    Vector3 position = handTransform.position;
		    position.y += delta;
		    handTransform.position = position;
	    }
    }

    /// <summary>
    /// Applies the speed stored by the previous drag event and then stores this event's delta. Each
    /// movement therefore lands one event late, and the last delta before release becomes the
    /// inertia speed.
    /// </summary>
    public void OnDrag()
    {
        if (!m_autoScroll)
        {
            Vector3 worldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 deltaVector = worldMousePosition - m_lastWorldMousePosition;
            m_lastWorldMousePosition = worldMousePosition;
            
            Scroll(m_scrollSpeed);
            m_scrollSpeed = deltaVector.y;
        }
    }
    #endregion

    /// <summary>
    /// Inertia decays per physics step while Update applies it every rendered frame. A speed of 0.9
    /// falls below STOP_THRESHOLD after about 79 steps.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_scrollSpeed != 0 && !m_dragging)
        {
            m_scrollSpeed -= m_scrollSpeed / DECCELERATION_RATIO;
            if (Mathf.Abs(m_scrollSpeed) < STOP_THRESHOLD) m_scrollSpeed = 0;
        }
    }

    protected override void Update()
    {
        // A new press cancels inertia and starts a drag; while dragging only OnDrag scrolls.
        if (Input.GetMouseButtonDown(0))
        {
            OnMouseDown();
            m_scrollSpeed = 0;
            m_dragging = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_dragging = false;
        }

        if (m_scrollSpeed != 0 && !m_dragging)
        {
            Scroll(m_scrollSpeed);
        }
    }

	void OnApplicationPause(bool paused)
    {
		//Stop scrolling
		m_scrollSpeed = 0f;
    }

	/// <summary>
	/// Single entry point for map movement. It does nothing while the free prize popup is shown. At
	/// either end, when the needed objects exist, it snaps to a fixed layout instead of moving, so
	/// m_scroll and the chunk positions cannot drift apart. Otherwise it moves the chunks and the
	/// hand, swaps and rebuilds one chunk when a zone boundary is crossed, and refreshes the
	/// labels.
	/// </summary>
	private void Scroll(float delta)
	{
		if (m_freePrizePopUp.activeInHierarchy)
		{
			return;
		}

		m_scroll += delta;

		if (m_scroll <= m_maxScroll  && m_topChunk != null && m_bottomChunk != null)
		{
			//Prevent from going down beyond the clamp
			m_scroll = m_maxScroll;
			m_topChunk.transform.localPosition = new Vector3(0, m_chunkScreenDiff, 0);
			m_bottomChunk.transform.localPosition = new Vector3(0, m_chunkScreenDiff - m_chunkSizeY, 0);
		}
		else if (m_scroll >= m_mapFooterOffset && m_topChunk != null && m_bottomChunk != null && m_handContainer != null)
		{
			//Prevent from going up beyond the clamp
			m_scroll = m_mapFooterOffset;
			// Converts the footer limit back to local units, which gives minus the base map
			// offset, so this restores the zone 1 start layout.
			float workingPos = m_mapFooterOffset * (m_chunkSizeY / m_chunkWorldSizeY);
			float mapConOffset = -(m_containerSizeY * 0.5f) - workingPos;
			m_bottomChunk.transform.localPosition = new Vector3(0, mapConOffset, 0);
			m_topChunk.transform.localPosition = new Vector3(0, m_chunkSizeY + mapConOffset, 0);
			m_handContainer.transform.localPosition = Vector3.zero;
		}
		else
		{
			MoveChunk(delta, m_topChunk);
			MoveChunk(delta, m_bottomChunk);
			MoveHand(delta);

			//Decide if reconfiguring chunks positions and IDs is required for an infinite feel
			bool movedDown = false;
			//SCROLL DOWN
			if (m_topChunk != null)
			{
				// Once the top chunk falls below its clamped end position, it becomes the bottom
				// chunk and a new top chunk is generated above it. The old bottom chunk is
				// destroyed. The last zone stays the top chunk until the scroll clamp engages.
				if (m_topChunk.transform.localPosition.y < m_chunkScreenDiff && m_bottomLevelChunkIndex + 2 < m_levelAmmount / LEVELS_PER_CHUNK)
				{
					// The old top chunk keeps its position and its zone index becomes the bottom
					// index, so it needs no reconfiguring; only the new top chunk is configured.
					m_bottomLevelChunkIndex++;
					DestroyChunk(m_bottomChunk);
					m_bottomChunk = m_topChunk;
					Vector3 newChunkPosition = m_bottomChunk.transform.localPosition;
					newChunkPosition.y += m_chunkSizeY;
					m_topChunk = GenerateMapChunk(newChunkPosition, m_bottomLevelChunkIndex + 1);
					ConfigureTop();
					// The background takes the colour of the zone coming into view.
					m_backGround.color = m_topChunk.GetColor();
					movedDown = true;
				}
			}
			//SCROLL UP
			if (!movedDown && m_bottomChunk != null && m_bottomLevelChunkIndex > 0)
			{
				// The bottom chunk has risen more than one level step above its threshold
				// (-m_containerSizeY * 0.5f + BETWEEN_LEVELS_OFFSET), so the previous zone is
				// built below it.
				if (m_bottomChunk.transform.localPosition.y > -m_containerSizeY * 0.5f + BETWEEN_LEVELS_OFFSET)
				{
					m_bottomLevelChunkIndex--;
					DestroyChunk(m_topChunk);
					m_topChunk = m_bottomChunk;
					Vector3 newChunkPosition = m_topChunk.transform.localPosition;
					newChunkPosition.y -= m_chunkSizeY;
					m_bottomChunk = GenerateMapChunk(newChunkPosition, m_bottomLevelChunkIndex);
					ConfigureBottom();
					m_backGround.color = m_bottomChunk.GetColor();
				}
			}
			UpdateUI();
		}
	}

	/// <summary>
	/// Chooses which zone the header names from where the top chunk sits relative to the
	/// BETWEEN_WORLDS_OFFSET line, then recounts stars for that zone. Labels change only when the
	/// zone changes or forceUpdate is set, as after a cup change, where the zone can stay the same
	/// but the stars differ.
	/// </summary>
	private void UpdateUI(bool forceUpdate=false)
    {
        int newZone = m_zone;
        // Both values are 1-based zone numbers. lowerZone is the zone of m_bottomChunk and
        // upperZone is the zone of m_topChunk, which matches how startLevel picks levels below.
        int upperZone = m_bottomLevelChunkIndex + 2;
        int lowerZone = m_bottomLevelChunkIndex + 1;

        if ( m_zone != lowerZone && m_topChunk.transform.localPosition.y > (-m_containerSizeY*0.5f + BETWEEN_WORLDS_OFFSET) )
        {
            newZone = lowerZone;
        }
        else if( m_zone != upperZone && m_topChunk.transform.localPosition.y < (-m_containerSizeY*0.5f + BETWEEN_WORLDS_OFFSET) )
        {
            newZone = upperZone;
        }

        if(m_zone != newZone || forceUpdate == true)
        {
        	m_uiZoneName.text = string.Format(TextManager.Get ("ChallengeMap.Zone"),newZone.ToString());
         	
            //Updating stars
            int startLevel = newZone == lowerZone ? LEVELS_PER_CHUNK * m_bottomLevelChunkIndex : (m_bottomLevelChunkIndex + 1) * LEVELS_PER_CHUNK;
            int totalOwnedStars = MonoSingleton<ChallengesDataManager>.Instance.GetTotalStarsInRange(m_currentCupId, startLevel, startLevel + (LEVELS_PER_CHUNK - 1));
            
            m_uiStarsOwned.text = totalOwnedStars.ToString();

            m_zone = newZone;
        }
    }

    private void UpdateUIForPurchase()
    {
        m_uiZoneName.text = string.Format(TextManager.Get("ChallengeMap.Zone"), "1");
        m_uiStarsOwned.text = "0";
    }
    #region MultiplayerIntegration
    private void UpdateChunksWithFriends(MapChunk chunk)
    {
    }

    private void UpdateAllChunksWithFriends()
    {
        UpdateChunksWithFriends(m_topChunk);
        UpdateChunksWithFriends(m_bottomChunk);
    }
    #endregion

    /// <summary>
    /// Rebuilds the chunks for the bought cup using the existing level count and sizes, then forces
    /// a label refresh.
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
    
    public void OnNoAdsPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_BUTTON_PRESSED, CHANNEL.UI);
        // The No Ads offer opens only with a connection; otherwise a no-connection popup is shown.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            Dispatcher.SendEvent("no_ads_pressed");
            this.m_noAdsObject.SetActive( true );
        }
		else
		{
			PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
		}
    }
    
    private void SendCustomiseAnalyticEvent()
    {
        // Sends one parameter, the challenge game mode as an integer, with the cosmetics event.
        Dispatcher.Param[] parameters = new Dispatcher.Param[1];
        int gameMode = (int)LevelManager.GameMode.CHALLENGE;
        parameters[0] = new Dispatcher.Param { name = "game_mode", value = gameMode };

        Dispatcher.SendEvent("cosmetics_pressed", parameters);
    }
    #region cupselection
    /// <summary>
    /// Rebuilding recalculates the level count and scroll limits, because the completed-level count
    /// used for generated levels depends on the cup. The labels are refreshed even when the cup is
    /// unchanged.
    /// </summary>
    public void CupSelectionChanged()
    {
        Cup selectedCup = LevelManager.Instance.GetCurrentCup();
        string selectedCupId = selectedCup.Identifier;

        //Force a refresh of the cased controlling this if we actually have changed cups.
        if (m_currentCupId != selectedCupId)
        {
            m_currentCupId = selectedCupId;
            DeleteChunks();
            CalculateGenericValues();
            InitialConfig();
            ConfigureLevels();
        }

        UpdateUI(true);
    }
    #endregion cupselection
}
