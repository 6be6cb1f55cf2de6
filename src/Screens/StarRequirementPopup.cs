using System;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown before a challenge: the balls needed for each star, the time limit of a timed level and
/// whether it is a boss level. Pressing it starts the play.
/// </summary>
public class StarRequirementPopup : BaseBehaviour
{
    private const int NUM_STARS = 3;

    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private Text[] m_starRequirements = null;
    [SerializeField]
    private Text m_timeText = null;

    private Action m_callback;

    public void Configure(Level level, float levelTime, bool isBoss)
    {
        m_title.text = TextManager.Get(isBoss ? "StarRequirement.BossTitle" : "StarRequirement.Title");
        for (int i = 0; i < NUM_STARS; i++)
        {
            m_starRequirements[i].text = level.GetStarRequirement(i).ToString();
        }
        m_timeText.text = levelTime > 0 ? string.Format(TextManager.Get("StarRequirement.Time"), levelTime.ToString("F0")) : string.Empty;
    }

    public void SetCallBack(Action callback)
    {
        m_callback = callback;
    }

    public void OnPlayPressed()
    {
        gameObject.SetActive(false);
        MonoSingleton<AudioManager>.Instance.UnpauseChannel(CHANNEL.BGM_LOOP, 0);
        m_callback();
    }
}
