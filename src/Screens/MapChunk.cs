using System;
using Core.Localisation;
using Core.Utils;
using SpillzServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One zone of the challenge map: LEVELS_PER_CHUNK level cells, the star gate of a world that
/// starts in it, and the zone's background colour.
/// </summary>
public class MapChunk : BaseBehaviour
{
    private const int LEVELS_PER_CHUNK = 20;

    [SerializeField]
    private LevelCell[] m_levelCells = null;
    [SerializeField]
    private Color m_color;
    [SerializeField]
    private GameObject m_starGate = null;
    [SerializeField]
    private Text m_starGateText = null;

    /// <summary>
    /// Levels up to the cup's completed count are open, except those of a world whose star gate
    /// needs more stars than the cup holds. World bounds are level numbers (index + 1). Levels
    /// past the configured list use the last level's settings, as the generated levels do.
    /// </summary>
    public void Configure(SpillzLevel[] levels, SpillzWorld[] worlds, string cupId, int chunkIndex, Action<int> onLevelClicked, AdventureProgress friendsProgress)
    {
        ChallengesDataManager challengesData = MonoSingleton<ChallengesDataManager>.Instance;
        int totalStars = challengesData.GetTotalStars(cupId);
        int highestLevel = challengesData.GetCompletedLevelCount(cupId);
        int firstLevel = chunkIndex * LEVELS_PER_CHUNK;

        m_starGate.SetActive(false);
        // The map is also shown without world data.
        for (int i = 0; worlds != null && i < worlds.Length; i++)
        {
            int worldFirstLevel = worlds[i].levelLowerBound - 1;
            if (totalStars < worlds[i].starGateRequirement)
            {
                highestLevel = Math.Min(highestLevel, worldFirstLevel - 1);
            }

            if (worlds[i].starGateRequirement > 0 && worldFirstLevel >= firstLevel && worldFirstLevel < firstLevel + LEVELS_PER_CHUNK)
            {
                m_starGate.SetActive(true);
                m_starGateText.text = string.Format(TextManager.Get("ChallengeMap.StarGate"), totalStars, worlds[i].starGateRequirement);
            }
        }

        LevelCell.ResetUnlockedCount();
        for (int i = 0; i < m_levelCells.Length; i++)
        {
            int levelIndex = firstLevel + i;
            SpillzLevel levelSettings = levels[Math.Min(levelIndex, levels.Length - 1)];
            m_levelCells[i].Configure(levelSettings, cupId, totalStars, levelIndex, highestLevel, false, onLevelClicked);
        }
    }

    public Color GetColor()
    {
        return m_color;
    }
}
