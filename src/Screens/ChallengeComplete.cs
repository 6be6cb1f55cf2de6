using System;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end panel of a challenge. It records the result in the cup's progress (saved and uploaded
/// by ChallengesDataManager) and animates for ANIM_TIME, at the end of which the share moment
/// callback runs. Shown before its result (at the finish, while the balls are counted), it counts
/// as animating until Initialise has run and its ANIM_TIME is over.
/// </summary>
public class ChallengeComplete : BaseBehaviour
{
    private const float ANIM_TIME = 2.0f;

    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private StarsWidget m_starsWidget = null;

    private float m_animTimer;
    private bool m_initialised;
    private Action m_shareMomentCallback;

    /// <summary>
    /// The tutorial level has no progress entry, so its result is not recorded.
    /// </summary>
    public void Initialise(int stars, bool isAR, bool isPerfect = false)
    {
        string title = stars <= 0 ? "ChallengeComplete.Failed" : (isPerfect ? "ChallengeComplete.Perfect" : "ChallengeComplete.Complete");
        m_title.text = TextManager.Get(title);
        m_animTimer = ANIM_TIME;
        m_initialised = true;
        m_shareMomentCallback = null;

        LevelManager levelManager = MonoSingleton<LevelManager>.Instance;
        if (!levelManager.CurrentLevelIsFTUE())
        {
            MonoSingleton<ChallengesDataManager>.Instance.SetLevelStars(levelManager.GetCurrentCup().Identifier, levelManager.GetCurrentLevelIndex(), m_starsWidget.GetNumBalls(), stars);
        }
    }

    public bool IsAnimating()
    {
        return m_animTimer > 0 || (gameObject.activeSelf && !m_initialised);
    }

    /// <summary>
    /// Once hidden itself (not with its screen), the panel waits for the next Initialise when it is
    /// shown again.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (!gameObject.activeSelf)
        {
            m_initialised = false;
        }
    }

    public void SetShareMomentCallback(Action callback)
    {
        m_shareMomentCallback = callback;
    }

    protected override void Update()
    {
        base.Update();
        if (m_animTimer > 0)
        {
            m_animTimer -= Time.deltaTime;
            if (m_animTimer <= 0 && m_shareMomentCallback != null)
            {
                m_shareMomentCallback();
            }
        }
    }
}
