using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tilt tutorial: tells the player that tilting the phone moves the balls, for the settings'
/// tiltFTUEDuration seconds or until pressed.
/// </summary>
public class FTUEPhoneTilt : BaseBehaviour
{
    [SerializeField]
    private Text m_message = null;

    private float m_timer;

    public void OnShow()
    {
        m_message.text = TextManager.Get("FTUE.PhoneTilt");
        m_timer = SpillzGameSettingsManager.Instance.GetGameSettings().m_accelSettings.tiltFTUEDuration;
    }

    public void OnClosePressed()
    {
        gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();
        m_timer -= Time.deltaTime;
        if (m_timer <= 0)
        {
            OnClosePressed();
        }
    }
}
