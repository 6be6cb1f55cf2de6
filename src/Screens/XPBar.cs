using System;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The XP bar of the XP screens; while active it shows each award XPManager gives. An award counts
/// up over FILL_TIME; an award that levels the player up then shows the level-up panel, which
/// stays until the player closes it.
/// </summary>
public class XPBar : BaseBehaviour
{
    const float FILL_TIME = 1.5f;
    const float TOOLTIP_TIME = 3.0f;

    [SerializeField]
    private Text m_xpText;
    [SerializeField]
    private GameObject m_toolTip;
    [SerializeField]
    private Text m_toolTipText;
    [SerializeField]
    private GameObject m_levelUp;
    [SerializeField]
    private Text m_levelUpText;

    private int m_xpGained;
    private float m_shownXP;
    private bool m_filling;
    private bool m_levelUpPending;
    private bool m_hasLeveledUp;
    private float m_toolTipTimer;
    private Action m_onBarFinished;

    protected override void OnEnable()
    {
        base.OnEnable();
        XPSystemEvents.XPGiven += AddXP;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        XPSystemEvents.XPGiven -= AddXP;
    }

    /// <summary>
    /// Shows an award that XPManager has just given; levelUp is what WillLevelUp said before it.
    /// </summary>
    void AddXP(int xp, bool levelUp)
    {
        m_xpGained = xp;
        m_shownXP = 0;
        m_levelUpPending = levelUp;
        m_filling = true;
    }

    public void ShowToolTip()
    {
        m_toolTipText.text = TextManager.Get("XPBar.ToolTip");
        m_toolTip.SetActive(true);
        m_toolTipTimer = TOOLTIP_TIME;
    }

    /// <summary>
    /// Ends the count at once. The callback runs now, or after the level-up panel is closed.
    /// </summary>
    public void InterruptBar(Action callback)
    {
        FinishFill();
        if (m_hasLeveledUp)
        {
            m_onBarFinished = callback;
        }
        else
        {
            callback();
        }
    }

    public bool GetHasLeveledUp()
    {
        return m_hasLeveledUp;
    }

    public void OnLevelUpClosed()
    {
        m_levelUp.SetActive(false);
        m_hasLeveledUp = false;
        if (m_onBarFinished != null)
        {
            Action callback = m_onBarFinished;
            m_onBarFinished = null;
            callback();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (m_filling)
        {
            m_shownXP += m_xpGained * Time.deltaTime / FILL_TIME;
            if (m_shownXP >= m_xpGained)
            {
                FinishFill();
            }
            else
            {
                ShowXP();
            }
        }

        if (m_toolTipTimer > 0)
        {
            m_toolTipTimer -= Time.deltaTime;
            if (m_toolTipTimer <= 0)
            {
                m_toolTip.SetActive(false);
            }
        }
    }

    void FinishFill()
    {
        if (!m_filling)
        {
            return;
        }
        m_filling = false;
        m_shownXP = m_xpGained;
        ShowXP();
        if (m_levelUpPending)
        {
            m_levelUpPending = false;
            m_hasLeveledUp = true;
            m_levelUpText.text = TextManager.Get("XPBar.LevelUp");
            m_levelUp.SetActive(true);
        }
    }

    void ShowXP()
    {
        m_xpText.text = string.Format(TextManager.Get("XPBar.Gained"), (int)m_shownXP);
    }
}
