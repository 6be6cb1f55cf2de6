/*
 * A Spout that offers balls from the top spout. Configure stores the game settings and the
 * BallSpawner and hides the spout container. Die plays the exit animation only while the spout is
 * displaying; it then hides the container once the animation ends and hides the video button.
 * GetWasBallsOffered reports m_wasDisplaying, and the SFX delay is fixed at one second.
 */
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class CentralSpout : Spout
{
    protected const string ANIM_TOPSPOUTIN = "TopSpoutIN";
	protected const string ANIM_TOPSPOUTOUT = "TopSpoutOUT";

    private const float DELAY_BEFORE_SPOUT_BALLS_SFX = 1.0f;

	[SerializeField]
	protected UIAnimator m_spoutObject;

	[SerializeField]
	protected GameObject m_spoutContainer;

	protected BallSpawner m_ballSpawner;

	protected bool m_isDisplaying;

	protected bool m_ballsTaken;

	protected bool m_isSpawningBalls = false;

	protected bool m_wasDisplaying = false;

	public void Configure(SpillzServerObjects.SpillzGameSettings settings, BallSpawner ballSpawner)
	{
		m_gameSettings = settings;
		m_ballSpawner = ballSpawner;

		m_spoutContainer.SetActive(false);
	}

	public virtual void Die()
	{
		if (m_isDisplaying == true)
		{
            // The container is hidden in the animation's completion callback so that the exit
            // animation stays visible while it plays.
            m_spoutObject.PlayAnimation(ANIM_TOPSPOUTOUT, () =>
            {
                m_spoutContainer.SetActive(false);
            });

            if (m_videoButton != null)
			{
				m_videoButton.gameObject.SetActive(false);
			}

			// Clearing the flag straight away makes a repeated Die call do nothing while the exit
			// animation is still playing.
			m_isDisplaying = false;
		}
	}

    public bool GetWasBallsOffered()
    {
        return m_wasDisplaying;
    }

    protected override float GetSpoutSFXDelay()
    {
        return DELAY_BEFORE_SPOUT_BALLS_SFX;
    }
}
