using UnityEngine;
using UnityEngine.UI;
using Kanga.Utils;
using Core.Analytics;
using Core.Ads;
using Core.Audio;
using Core.Utils;
using SpillzServerObjects;



//Spout used for the top of the Endless Arena.
public class EndlessSpout : Spout {
	private const string PLAY_ANIM_NAME = "Extend";

	//Spot mechanism to enable/disable when we press a button
	[SerializeField]
	private GameObject m_deployButton;
	//WE need to disable/enable this to restore the proper count after the video is watched
	[SerializeField]
	private GameObject m_videoIcon;
	//The animator for the spout
	[SerializeField]
	private Animator m_anim;
	//Text for the free balls UI
	[SerializeField]
	private Text m_freeBallsNumber;
	//Text for extra ball UI
	[SerializeField]
	private Text m_videoBallsNumber;

	protected override void Awake() {
		base.Awake();

		// Cached once, so the ball counts shown on the buttons do not pick up later settings
		// updates.
		m_gameSettings = SpillzGameSettingsManager.Instance.GetGameSettings();
	}
	//Only called once we know that a video is available
	public void ShowVideoButton(bool showIcon = true) {
		m_deployButton.SetActive(false);
		m_videoButton.SetActive(true);
		// The icon is hidden when the balls are given without a video.
		m_videoIcon.SetActive(showIcon);
		SpillzGameSettings.GamePlaySettings playSettings = m_gameSettings.gamePlaySettings;
		m_videoBallsNumber.text = playSettings.spoutsFreeBallsVideo.ToString();
	}

	//Plays the extending animation from the spout.
	public void PlayOpenAnim() {
		m_anim.Play(PLAY_ANIM_NAME);
	}
	//Delayed call until the spout returns shows the deploy spot
	public void ShowDeployButton() {
		//Disable the funnel collider so we do not fall in
		StartCoroutine(DisableFunnelCollision());
		m_deployButton.SetActive(true);
		m_videoButton.SetActive(false);
		SpillzGameSettings.GamePlaySettings playSettings = m_gameSettings.gamePlaySettings;
		m_freeBallsNumber.text = playSettings.spoutsFreeBalls.ToString();
	}

	//Hides the buttons as we pressed one
	public void TurnOffButtons() {
		m_deployButton.SetActive(false);
		m_videoButton.SetActive(false);
	}
}
