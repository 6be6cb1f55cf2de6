/*
 * Shows the power-up panel's icon and countdown. InitTimer clears icons, text and any waiting
 * callback, and StartTimer sets the seconds and the callback. Update counts down only while a
 * callback is set.
 */
using System;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The power-up panel of the gameplay screen: the active power-up's icon and its countdown, which
/// calls back once when it runs out.
/// </summary>
public class PowerupTimer : BaseBehaviour
{
    [SerializeField]
    private GameObject m_panel = null;
    [SerializeField]
    private GameObject m_cupLidIcon = null;
    [SerializeField]
    private GameObject m_lowGravityIcon = null;
    [SerializeField]
    private Text m_timeText = null;

    private float m_timeLeft;
    /// <summary>
    /// Non-null while a countdown runs.
    /// </summary>
    private Action m_onExpired;

    public void InitTimer()
    {
        m_onExpired = null;
        m_timeLeft = 0;
        m_cupLidIcon.SetActive(false);
        m_lowGravityIcon.SetActive(false);
        m_timeText.text = string.Empty;
    }

    public void ShowCupLidIcon()
    {
        m_cupLidIcon.SetActive(true);
    }

    public void ShowLowGravityIcon()
    {
        m_lowGravityIcon.SetActive(true);
    }

    public void ShowPowerUpPanel(bool show)
    {
        m_panel.SetActive(show);
    }

    public void StartTimer(int duration, Action onExpired)
    {
        m_timeLeft = duration;
        m_onExpired = onExpired;
        m_timeText.text = duration.ToString();
    }

    protected override void Update()
    {
        base.Update();
        if (m_onExpired != null)
        {
            m_timeLeft = Mathf.Max(m_timeLeft - Time.deltaTime, 0);
            // Rounded up, so 2.3 seconds left shows 3, and 0 shows only at expiry.
            m_timeText.text = Mathf.CeilToInt(m_timeLeft).ToString();
            if (m_timeLeft <= 0)
            {
                Action onExpired = m_onExpired;
                // Cleared before the call so expiry fires once, and a callback that calls
                // StartTimer again keeps its new countdown.
                m_onExpired = null;
                onExpired();
            }
        }
    }
}
