using System.Collections.Generic;
using Core.Utils;
using SpillzServerObjects;

/// <summary>
/// Handles the local caching of challenge progress data and its saving to the server.
/// </summary>
public class ChallengesDataManager : MonoSingleton<ChallengesDataManager>, AdventureProgressServer.IDelegate
{
    /// <summary>
    /// Keyed by cup identifier. Every cup from both GetCups lists gets an entry at Init, and the
    /// indexers below throw KeyNotFoundException for any other cupId.
    /// </summary>
    Dictionary<string, AdventureProgress> m_progress;
    AdventureProgressServer m_server;

    /// <summary>
    /// Init this instance.
    /// </summary>
    protected override void Init()
    {
        m_progress = new Dictionary<string, AdventureProgress>();
        m_server = new AdventureProgressServer(this);
        // Placeholders are created before any server request, so reads work before responses
        // arrive.
        GetAllProgress();
    }

    /// <summary>
    /// Gets all progress for all tabs.
    /// </summary>
    void GetAllProgress()
    {
        GetAllProgress(LevelManager.Instance.GetCups());
        GetAllProgress(LevelManager.Instance.GetCups(true));
        SpillzServer.Instance.WriteOutCache();
    }

    /// <summary>
    /// Gets all progress for all cups within an array.
    /// </summary>
    /// <param name="cups">The array of cups to get progress for.</param>
    void GetAllProgress(Cup[] cups)
    {
        for (int i = 0; i < cups.Length; i++) {
            string cupId = cups[i].Identifier;
            // An entry already here is kept, so a response that arrived earlier is not replaced by
            // an empty placeholder.
            CheckConsistency(cupId);
            m_server.GetAdventureData(cupId);
        }
    }

    /// <summary>
    /// Saves the progress for the specified cup.
    /// </summary>
    /// <param name="cupId">The cup identifier to save progress for.</param>
    public void SaveProgress(string cupId)
    {
        AdventureProgress progress = m_progress[cupId];
        if (progress != null)
        {
            m_server.UpdateAdventureData(progress, cupId);
        }
    }

    /// <summary>
    /// Saves all progress.
    /// </summary>
    public void SaveAllProgress()
    {
        Cup[] cups = LevelManager.Instance.GetCups();
        Cup[] arCups = LevelManager.Instance.GetCups(true);
        for (int i = 0; i < cups.Length; i++)
            SaveProgress(cups[i].Identifier);

        for (int i = 0; i < arCups.Length; i++)
            SaveProgress(arCups[i].Identifier);
    }

    /// <summary>
    /// Returns the level information for a given cup
    /// </summary>
    /// <returns>The levels info.</returns>
    /// <param name="cupId">The cup identifier to return.</param>
    public AdventureProgress.Progress[] GetLevelsInfo(string cupId)
    {
        return m_progress[cupId].progress;
    }

    /// <summary>
    /// The number of levels that the player has completed.
    /// </summary>
    /// <returns>The completed level count.</returns>
    /// <param name="cupId">The cup to retrieve data for.</param>
    public int GetCompletedLevelCount(string cupId)
    {
        AdventureProgress p = m_progress[cupId];
        // Every array entry counts, including the one-star entries that SetLevelStars pads in for
        // skipped-over levels.
        return p.progress != null ? p.progress.Length : 0;
    }

    /// <summary>
    /// Ensure the stored adventure progress object is in an expected state for play.
    /// </summary>
    void CheckConsistency(string cupId)
    {
        if (!m_progress.ContainsKey(cupId))
        {
            AdventureProgress newProgress = SpillzServer.Instance.CreateServerObject<AdventureProgress>();
            newProgress.cupType = cupId;
            newProgress.progress = new AdventureProgress.Progress[0];
            m_progress.Add(cupId, newProgress);
        }
    }

    /// <summary>
    /// Deletes a cup's progress and resets it
    /// </summary>
    /// <param name="cupId">Cup identifier.</param>
    public void DeleteCupProgress(string cupId)
    {
        AdventureProgress.Progress[] progress = new AdventureProgress.Progress[0];
        m_progress[cupId].progress = progress;
        SaveProgress(cupId);
    }


    /// <summary>
    /// Sets the number of stars that the user has.
    /// </summary>
    /// <param name="cupId">Cup identifier.</param>
    /// <param name="level">Level index.</param>
    /// <param name="score">The latest score for the completed level.</param>
    /// <param name="stars">New number of stars earned.</param>
    /// <param name="skippedLevel">If set to <c>true</c> skipped level.</param>
    public void SetLevelStars(string cupId, int level, int score, int stars, bool skippedLevel = false)
    {
        AdventureProgress.Progress[] cupProgress = m_progress[cupId].progress;

        // A skipped level bypasses the failure branch and is recorded even with zero stars.
        if (!skippedLevel) {
            // Nothing is saved here. A fail is counted only for a level past the stored array,
            // which is one not yet recorded. A negative level never counts, because the array
            // length is never below zero.
            if (level < 0 || stars <= 0) {
                if (level >= cupProgress.Length) {
                    int tries = SaveDataManager.GetInt("level_fails_", level.ToString(), 0) + 1;
                    SaveDataManager.SetInt("level_fails_", level.ToString(), tries);
                }
                return;
            }
        }

        // Example: length 3, level 5 gives length 6. Entries 3, 4 and 5 are created with one star
        // each, and entry 5 is then updated below.
        if (level >= cupProgress.Length) {
            // There is no data for this level, so extend the progress array!
            int oldLength = cupProgress.Length;
            int newLength = level + 1;
            AdventureProgress.Progress[] temp = new AdventureProgress.Progress[newLength];
            System.Array.Copy(cupProgress, temp, oldLength);
            for (int i = oldLength; i < newLength; i++) {
                temp[i] = new AdventureProgress.Progress();
                temp[i].maxStars = 1;
                temp[i].levelId = i;
            }
            
            cupProgress = temp;
            // The new array must be written back, because reassigning the local variable does not
            // change the stored object.
            m_progress[cupId].progress = temp;
            // The fail counter is reset only when the level first gets an entry.
            SaveDataManager.SetInt("level_fails_", level.ToString(), 0);
        }
        
        AdventureProgress.Progress levelProgress = cupProgress[level];
        // Best values only, so a worse replay never lowers them. A score of 0 leaves highScore
        // unchanged.
        levelProgress.highScore = score > levelProgress.highScore ? score : levelProgress.highScore;
        levelProgress.maxStars = stars > levelProgress.maxStars ? stars : levelProgress.maxStars;
        levelProgress.levelId = level;
        
        // Every recorded result is pushed to the server immediately.
        SaveProgress(cupId);
    }

    /// <summary>
    /// Gets the stars.
    /// </summary>
    /// <returns>The stars.</returns>
    /// <param name="cupId">Cup identifier.</param>
    /// <param name="level">Level index.</param>
    public int GetLevelStars(string cupId, int level)
    {
        // Out-of-range levels read as zero stars instead of throwing.
        if (level < 0)
            return 0;

        else if (level >= m_progress[cupId].progress.Length)
            return 0;
        
        return m_progress[cupId].progress[level].maxStars;
    }

    /// <summary>
    /// Gets the total stars in a given range.
    /// </summary>
    /// <returns>The total stars within the range.</returns>
    /// <param name="fromLevel">Start Level.</param>
    /// <param name="toLevel">End Level.</param>
    public int GetTotalStarsInRange(string cupId, int fromLevel, int toLevel)
    {
        // toLevel is clamped to the last stored level, and fromLevel must not be negative.
        // Example: length 4 and range 2..10 sums levels 2 and 3. fromLevel greater than toLevel
        // gives 0.
        if (fromLevel >= m_progress[cupId].progress.Length)
            return 0;

        if (toLevel >= m_progress[cupId].progress.Length)
            toLevel = m_progress[cupId].progress.Length - 1;
        
        int starCountInRange = 0;
        
        for (int i = fromLevel; i <= toLevel; i++)
            starCountInRange += m_progress[cupId].progress[i].maxStars;
        
        return starCountInRange;
    }

    /// <summary>
    /// Gets the total stars the user has.
    /// </summary>
    /// <returns>The total stars.</returns>
    public int GetTotalStars(string cupId)
    {
        AdventureProgress.Progress[] cupProgress = m_progress[cupId].progress;
        int total = 0;

        for (int i = 0; i < cupProgress.Length; i++)
            total += cupProgress[i].maxStars;

        return total;
    }
    
    /// <summary>
    /// Deletes the data stored for this cup.
    /// </summary>
    /// <param name="cupId">Cup identifier.</param>
    public void DeleteDataForCup(string cupId)
    {
        // Only the server copy is replaced; the cached progress for this cup stays as it was.
        AdventureProgress ap = new AdventureProgress();
        m_server.UpdateAdventureData(ap, cupId);
    }

    /// <summary>
    /// Called with adventure progress data.
    /// </summary>
    /// <param name="playerProgress">Player progress.</param>
    public void GotAdventureProgress(AdventureProgress playerProgress)
    {
        if (playerProgress != null) {
            // A null array becomes empty so callers can read Length without a check.
            if (playerProgress.progress == null) {
                playerProgress.progress = new AdventureProgress.Progress[0];
            }

            string cupId = playerProgress.cupType;

            // The response replaces the cached object whole; it is not merged level by level.
            if (m_progress.ContainsKey(cupId)) {
                m_progress[cupId] = playerProgress;
            }
            else {
                m_progress.Add(cupId, playerProgress);
            }

        }
    }

    /// <summary>
    /// Handles a response from the server.
    /// </summary>
    /// <param name="playerProgress">Player progress.</param>
    public void GotAdventureFriendsProgress(AdventureProgress playerProgress)
    {
    }
}
