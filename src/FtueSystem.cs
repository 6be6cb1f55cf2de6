/*
 * Tracks first-play tutorial state: a PlayerPrefs flag records that the first play finished, while
 * the FtueLevel reference lives only in memory.
 */
using Core.Utils;
using UnityEngine;

public class FtueSystem : MonoSingleton<FtueSystem>
{
    protected override void Init()
    {
        
    }

    const string KEY_FTUE_FIRST_PLAY_COMPLETE = "ftue_first_play_complete";

    public void SetFtueFirstPlayComplete()
    {
        PlayerPrefs.SetInt(KEY_FTUE_FIRST_PLAY_COMPLETE, 1);
    }

    public bool GetFtueFirstPlayComplete()
    {
        // A missing key reads as 0, so not yet complete.
        return PlayerPrefs.GetInt(KEY_FTUE_FIRST_PLAY_COMPLETE, 0) == 1;
    }

    FtueLevel m_ftueLevel;

    public void SetFtueLevel(FtueLevel level)
    {
        m_ftueLevel = level;
    }

    public FtueLevel GetFtueLevel()
    {
        return m_ftueLevel;
    }
}
