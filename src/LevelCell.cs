/*
 * Shows one level button in a level grid, with its number, lock state, earned stars and the stars
 * needed to play it. Configure decides whether the level is open and passes that to SetLocked.
 * SetLocked picks the locked, already-unlocked or newly-unlocked animation, using the last unlock
 * seen for each cup as stored in SpillzSaveManager. Newly unlocked cells share a static counter so
 * their unlock animations play one after another, and ResetUnlockedCount restarts that stagger.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Core.Utils;
using Core.Audio;
using SpillzServerObjects;

public class LevelCell : SpillzBaseBehaviour
{
    private const string ANIM_LEVELUNLOCK = "LevelUnlock";
    private const string ANIM_LOCKED = "Locked";
    private const string ANIM_UNLOCKED = "Unlocked";
    private const float DELAY_BEFORE_UNLOCKED_ANIM = 0.5f;

    [SerializeField]
    private Text m_number = null;
    [SerializeField]
    private Text m_unlockRequiredStarsText = null;
    [SerializeField]
    private GameObject m_StarGroupEmpty = null;

    [SerializeField]
    private RectTransform m_transform = null;

    [SerializeField]
    private Image m_starOne = null;
    [SerializeField]
    private Image m_starTwo = null;
    [SerializeField]
    private Image m_starThree = null;

    private Action<int> m_pressedCallback = null;

    private int m_levelIndex;
    private bool m_locked;
    
    private const string SFX_LEVEL_UNLOCKED = "levelUnlocked";
    private const string SFX_LEVEL_SELECTED = "levelSelected";

    /// <summary>
    /// Shared by all cells. Each newly unlocked cell waits 0.5 s times this count, so the first
    /// waits 0.5 s and the second 1.0 s.
    /// </summary>
    private static int s_unlockedCount = 0;

    public static void ResetUnlockedCount()
    {
        s_unlockedCount = 0;
    }

    public void Configure(SpillzLevel levelSettings, string cupId, int totalStars, int levelIndex, int highestLevel, bool isAR, Action<int> pressCallback) 
    {
        m_levelIndex = levelIndex;
        m_number.text = (m_levelIndex + 1).ToString();
        // The first level is always open, even when highestLevel is negative.
        bool unlocked = levelIndex <= highestLevel;
        if((m_levelIndex + 1) == 1)
        {
            unlocked = true;
        }
        SetLocked(!unlocked, cupId);

        m_pressedCallback = pressCallback;

        // The requirement label is optional and is filled only when it is assigned.
        if(m_unlockRequiredStarsText)
        {
            m_unlockRequiredStarsText.text = levelSettings.starPlayRequirement.ToString();
        }

        int starsForLevel = ChallengesDataManager.Instance.GetLevelStars(cupId, m_levelIndex);
        // Fill out stars for level
        m_StarGroupEmpty.SetActive(unlocked);
        // The empty star outline shows only on open levels. For example, two earned stars enable
        // the first two star images.
        m_starOne.enabled = starsForLevel > 0;
        m_starTwo.enabled = starsForLevel > 1;
        m_starThree.enabled = starsForLevel > 2;
    }

    public void SetLocked(bool locked, string cupId)
    {
        m_locked = locked;
        if(locked == true)
        {
            m_uiAnimator.PlayAnimation(ANIM_LOCKED);
        }
        else
        {
            // Levels at or below the last unlock already seen for this cup get the static unlocked
            // pose.
            if(m_levelIndex <= SpillzSaveManager.Instance.GetLastViewedLevelUnlock(cupId))
            {
                m_uiAnimator.PlayAnimation(ANIM_UNLOCKED);
            }
            else
            {
                StartCoroutine(PlayLevelUnlockAnimAfterADelay());
                // The index is saved at once, before the delayed animation plays, so rebuilding
                // the grid later shows this cell as already unlocked.
                SpillzSaveManager.Instance.SetLastViewedLevelUnlock(cupId, m_levelIndex);
            }
        }
    }
    public bool GetLocked()
    {
        return m_locked;
    }

    public RectTransform GetRectTransform()
    {
        return m_transform;
    }

    private IEnumerator PlayLevelUnlockAnimAfterADelay()
    {
        s_unlockedCount ++;
        yield return new WaitForSeconds(DELAY_BEFORE_UNLOCKED_ANIM * s_unlockedCount);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_LEVEL_UNLOCKED, CHANNEL.UI);
        m_uiAnimator.PlayAnimation(ANIM_LEVELUNLOCK);
    }

    public void OnPress()
    {
        // Locked cells ignore presses: no sound plays and the callback is not invoked.
        if (!m_locked)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_LEVEL_SELECTED, CHANNEL.UI);
            m_pressedCallback(m_levelIndex);
        }
    }
}
