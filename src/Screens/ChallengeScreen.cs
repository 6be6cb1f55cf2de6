using System.Collections.Generic;
using Core.Localisation;
using Core.Utils;
using SpillzServerObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of the AR challenges, opened over the start screen. A pressed level is played on a
/// gameplay screen pushed over this one, which pops back here when the level is left.
/// </summary>
public class ChallengeScreen : UI.Screen
{
    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private LevelCell m_levelCellPrefab = null;
    [SerializeField]
    private Transform m_levelContainer = null;

    private readonly List<LevelCell> m_levelCells = new List<LevelCell>();
    private bool m_isAR;

    public void SetARChallenges(bool isAR)
    {
        m_isAR = isAR;
        m_title.text = TextManager.Get(isAR ? "ChallengeScreen.ARTitle" : "ChallengeScreen.Title");
        ConfigureLevels();
    }

    /// <summary>
    /// Back from a level, the cells show the new stars and unlocks.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_levelCells.Count > 0)
        {
            ConfigureLevels();
        }
    }

    void ConfigureLevels()
    {
        for (int i = 0; i < m_levelCells.Count; i++)
        {
            Destroy(m_levelCells[i].gameObject);
        }
        m_levelCells.Clear();

        SpillzLevel[] levels = MonoSingleton<LevelManager>.Instance.GetLevelSettings(m_isAR);
        string cupId = SpillzSaveManager.Instance.GetActiveCup(m_isAR, false);
        ChallengesDataManager challengesData = MonoSingleton<ChallengesDataManager>.Instance;
        int highestLevel = challengesData.GetCompletedLevelCount(cupId);
        int totalStars = challengesData.GetTotalStars(cupId);

        LevelCell.ResetUnlockedCount();
        for (int i = 0; i < levels.Length; i++)
        {
            LevelCell cell = Instantiate(m_levelCellPrefab, m_levelContainer, false);
            cell.Configure(levels[i], cupId, totalStars, i, highestLevel, m_isAR, OnLevelPressed);
            m_levelCells.Add(cell);
        }
    }

    void OnLevelPressed(int level)
    {
        GameplayScreen gameplayScreen = (GameplayScreen)SpillzScreenManager.PushScreen(ScreenID.GAMEPLAY_SCREEN, false);
        Arena arena = MonoSingleton<LevelManager>.Instance.LoadChallengeLevel(level, 0, m_isAR);
        gameplayScreen.Configure(arena, m_isAR);
    }

    public void OnBackPressed()
    {
        MonoSingleton<ScreenManager>.Instance.PopScreen();
    }
}
