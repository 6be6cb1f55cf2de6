using Core.Utils;
using SpillzServerObjects;
using UnityEngine;

/// <summary>
/// A level prefab: its shapes, the finish, the place the cup starts, its fans, and on boss levels
/// the hand that taps blocks. Configure applies the level's server settings and starts the fans.
/// </summary>
public class Level : BaseBehaviour
{
    /// <summary>
    /// A fan of the level and what it runs with: its pushes on a ball outside the cup, a ball in
    /// the cup and the cup (at the screen's left edge, and the drop-off at its right edge), and
    /// how long it blows and rests.
    /// </summary>
    [System.Serializable]
    public class FanSettings
    {
        public FanWidget fan;
        public Vector2 forceBall;
        public Vector2 forceBallInCup;
        public Vector2 forceCup;
        public Vector2 forceCupDropOff;
        public float onTime;
        public float offTime;
    }

    [SerializeField]
    protected Transform m_cupContainer;

    /// <summary>
    /// Active only on boss levels.
    /// </summary>
    [SerializeField]
    protected BossHand m_bossHand;

    /// <summary>
    /// Balls needed for one, two and three stars. The prefab's values stay when the settings carry
    /// none, as for the tutorial level.
    /// </summary>
    [SerializeField]
    protected int[] m_starRequirement;

    [SerializeField]
    protected FanSettings[] m_fans = new FanSettings[0];

    protected SpillzGameSettings m_gameSettings;
    protected SpillzLevel m_settings;
    protected bool m_isFtue;
    protected bool m_isAR;

    private bool m_bossConfigured;

    public virtual void Configure(SpillzGameSettings gameSettings, SpillzLevel settings, bool isFtue = false, bool isAR = false)
    {
        m_gameSettings = gameSettings;
        m_settings = settings;
        m_isFtue = isFtue;
        m_isAR = isAR;

        if (settings != null && settings.starThresholds != null && settings.starThresholds.Length > 0)
        {
            m_starRequirement = settings.starThresholds;
        }

        if (m_bossHand != null)
        {
            m_bossHand.gameObject.SetActive(IsBossLevel());
        }

        foreach (FanSettings fan in m_fans)
        {
            fan.fan.Initialise(fan.forceBall, fan.forceBallInCup, fan.forceCup, fan.forceCupDropOff, fan.onTime, fan.offTime);
        }
    }

    /// <summary>
    /// A boss level needs both the boss level type and boss settings.
    /// </summary>
    public bool IsBossLevel()
    {
        return m_settings != null && m_settings.levelType == SpillzLevel.BOSS_LEVEL_TYPE && m_settings.bossSettings != null;
    }

    public Transform GetCupContainer()
    {
        return m_cupContainer != null ? m_cupContainer : transform;
    }

    /// <summary>
    /// Indices past the last requirement read the last one.
    /// </summary>
    public int GetStarRequirement(int index)
    {
        return m_starRequirement[Mathf.Clamp(index, 0, m_starRequirement.Length - 1)];
    }

    /// <summary>
    /// Called by the arena once the cup exists. The boss hand is configured with the first cup
    /// and only told about later ones, such as the helper cup.
    /// </summary>
    public void SetCup(Cup cup)
    {
        if (!IsBossLevel() || m_bossHand == null)
        {
            return;
        }

        if (m_bossConfigured)
        {
            m_bossHand.SetCup(cup);
        }
        else
        {
            m_bossConfigured = true;
            m_bossHand.Configure(m_settings.bossSettings, GetComponentsInChildren<Shape>(), m_gameSettings.gamePlaySettings.bossTargetZone, cup);
        }
    }
}
