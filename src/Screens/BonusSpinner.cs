/*
 * Each time the object is enabled it draws a weighted random power-up from the game settings and
 * resets one timer; Update counts that timer down twice, first for the spin and then for the
 * result, with m_applied telling the two phases apart. The power-up is applied through PowerUps at
 * the end of the spin, and the object deactivates itself at the end of the result.
 */
using Core.Localisation;
using Core.Utils;
using SpillzServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The endless bonus spin. Shown, it spins for SPIN_TIME, picks one of the settings' powerUpInfos
/// with a chance proportional to its probability, applies it with its quantity through PowerUps,
/// shows it for RESULT_TIME and hides.
/// </summary>
public class BonusSpinner : BaseBehaviour
{
    private const float SPIN_TIME = 2.0f;
    private const float RESULT_TIME = 2.0f;

    private const string POWERUP_LID = "lid";
    private const string POWERUP_LOW_GRAVITY = "low_gravity";
    private const string POWERUP_START_DEEPER = "start_deeper";
    private const string POWERUP_EXTRA_BALLS = "extra_balls";

    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private Text m_result = null;

    private PowerupInfo m_powerUp;
    private bool m_wasShown;
    private bool m_applied;
    private float m_timer;

    protected override void OnEnable()
    {
        base.OnEnable();

        PowerupInfo[] powerUps = SpillzGameSettingsManager.Instance.GetGameSettings().powerUpInfos;
        float totalProbability = 0;
        for (int i = 0; i < powerUps.Length; i++)
        {
            totalProbability += powerUps[i].probability;
        }

        // Example: probabilities 0.5, 0.3 and 0.2 with a roll of 0.6 pick the second.
        float roll = Random.value * totalProbability;
        // The last entry is the fallback, so a roll equal to the total (Random.value can return
        // exactly 1) or float rounding still picks one.
        m_powerUp = powerUps[powerUps.Length - 1];
        for (int i = 0; i < powerUps.Length; i++)
        {
            roll -= powerUps[i].probability;
            if (roll < 0)
            {
                m_powerUp = powerUps[i];
                break;
            }
        }

        // Set on every showing and never cleared here, so it stays true after the spinner hides.
        m_wasShown = true;
        m_applied = false;
        m_timer = SPIN_TIME;
        m_title.text = TextManager.Get("BonusSpinner.Title");
        m_result.text = string.Empty;
    }

    protected override void Update()
    {
        base.Update();
        m_timer -= Time.deltaTime;
        if (m_timer > 0)
        {
            return;
        }

        // The second expiry ends the result phase; the first applies the power-up and restarts the
        // timer for RESULT_TIME.
        if (m_applied)
        {
            gameObject.SetActive(false);
        }
        else
        {
            ApplyPowerUp();
        }
    }

    void ApplyPowerUp()
    {
        m_applied = true;
        m_timer = RESULT_TIME;
        m_result.text = m_powerUp.description;

        PowerUps powerUps = MonoSingleton<PowerUps>.Instance;
        // A name matching none of the four constants applies nothing, though its description is
        // still shown.
        switch (m_powerUp.name)
        {
            case POWERUP_LID:
                powerUps.PowerupLid(m_powerUp.quantity);
                break;
            case POWERUP_LOW_GRAVITY:
                powerUps.PowerupLowGravity(m_powerUp.quantity);
                break;
            case POWERUP_START_DEEPER:
                powerUps.PowerupStartSomeMetresDown(m_powerUp.quantity);
                break;
            case POWERUP_EXTRA_BALLS:
                powerUps.PowerupAddSomeBalls(m_powerUp.quantity);
                break;
        }
    }

    /// <summary>
    /// The power-up of the last spin, empty before any.
    /// </summary>
    public string GetPowerUpID()
    {
        // m_powerUp stays null until the first OnEnable.
        return m_powerUp == null ? string.Empty : m_powerUp.name;
    }

    public bool WasShown()
    {
        return m_wasShown;
    }
}
