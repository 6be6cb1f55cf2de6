using System;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The player's own choices and records, kept as one JSON value in the save data: the active cup
/// of each mode, the endless best and the last unlock seen per cup, and tilt tutorial views. Each
/// change is saved at once.
/// </summary>
public class SpillzSaveManager
{
    private const string KEY_SAVE = "spillz_save";

    [Serializable]
    class CupValue
    {
        public string cupId;
        public int value;
    }

    [Serializable]
    class SaveData
    {
        public string challengeCup = LevelManager.DEFAULT_CUP;
        public string endlessCup = LevelManager.DEFAULT_CUP;
        public string arCup = LevelManager.AR_DEFAULT_CUP;
        public CupValue[] endlessScores = new CupValue[0];
        public CupValue[] lastViewedUnlocks = new CupValue[0];
        public int tiltViewsEndless;
        public int tiltViewsChallenge;
    }

    private static SpillzSaveManager s_instance;

    private SaveData m_data;
    private bool m_dirty;

    public static SpillzSaveManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new SpillzSaveManager();
            }
            return s_instance;
        }
    }

    SpillzSaveManager()
    {
        string json = SaveDataManager.GetString(KEY_SAVE, string.Empty);
        m_data = string.IsNullOrEmpty(json) ? new SaveData() : JsonUtility.FromJson<SaveData>(json);
    }

    /// <summary>
    /// Writes the data when something changed since the last write, or always when forced.
    /// </summary>
    public void Save(bool force)
    {
        if (m_dirty || force)
        {
            SaveDataManager.SetString(KEY_SAVE, JsonUtility.ToJson(m_data));
            m_dirty = false;
        }
    }

    public string GetActiveCup(bool isAR, bool isEndless)
    {
        return isAR ? m_data.arCup : (isEndless ? m_data.endlessCup : m_data.challengeCup);
    }

    public void SetActiveCup(bool isAR, bool isEndless, string cupId)
    {
        if (isAR)
        {
            m_data.arCup = cupId;
        }
        else if (isEndless)
        {
            m_data.endlessCup = cupId;
        }
        else
        {
            m_data.challengeCup = cupId;
        }

        Changed();
    }

    /// <summary>
    /// Without a cup id, the active endless cup is meant.
    /// </summary>
    public int GetEndlessScore(string cupId = null)
    {
        return GetValue(m_data.endlessScores, cupId ?? m_data.endlessCup, 0);
    }

    public void SetEndlessScore(int score, string cupId = null)
    {
        m_data.endlessScores = SetValue(m_data.endlessScores, cupId ?? m_data.endlessCup, score);
        Changed();
    }

    /// <summary>
    /// Level 0 is open from the start, so it never plays the unlock animation.
    /// </summary>
    public int GetLastViewedLevelUnlock(string cupId)
    {
        return GetValue(m_data.lastViewedUnlocks, cupId, 0);
    }

    public void SetLastViewedLevelUnlock(string cupId, int level)
    {
        m_data.lastViewedUnlocks = SetValue(m_data.lastViewedUnlocks, cupId, level);
        Changed();
    }

    /// <summary>
    /// True while the tilt tutorial has been shown fewer than the given number of times, that is,
    /// while it is still due.
    /// </summary>
    public bool IsFtueTiltDueForEndless(int times)
    {
        return m_data.tiltViewsEndless < times;
    }

    public bool IsFtueTiltDueForChallenge(int times)
    {
        return m_data.tiltViewsChallenge < times;
    }

    public void FTUETiltViewedForEndless()
    {
        m_data.tiltViewsEndless++;
        Changed();
    }

    public void FTUETiltViewedForChallenge()
    {
        m_data.tiltViewsChallenge++;
        Changed();
    }

    /// <summary>
    /// Kept under the key the start screen and sign-in read.
    /// </summary>
    public void SetFacebookLoggedIn()
    {
        SaveDataManager.SetBool(StartScreen.FB_LOGGED_IN_KEY, true);
    }

    void Changed()
    {
        m_dirty = true;
        Save(false);
    }

    static int GetValue(CupValue[] values, string cupId, int defaultValue)
    {
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i].cupId == cupId)
            {
                return values[i].value;
            }
        }

        return defaultValue;
    }

    static CupValue[] SetValue(CupValue[] values, string cupId, int value)
    {
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i].cupId == cupId)
            {
                values[i].value = value;
                return values;
            }
        }

        Array.Resize(ref values, values.Length + 1);
        values[values.Length - 1] = new CupValue { cupId = cupId, value = value };
        return values;
    }
}
