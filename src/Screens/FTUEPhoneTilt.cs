using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tilt tutorial: tells the player that tilting the phone moves the balls, for SHOW_TIME
/// seconds or until pressed.
/// </summary>
public class FTUEPhoneTilt : BaseBehaviour
{
    private const float SHOW_TIME = 3.0f;

    [SerializeField]
    private Text m_message = null;

    private float m_timer;

    public void OnShow()
    {
        m_message.text = TextManager.Get("FTUE.PhoneTilt");
        m_timer = SHOW_TIME;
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
