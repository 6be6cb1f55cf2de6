using UnityEngine;
using Kanga.Utils;
using Core.Utils;
using Core.Audio;

//Central container used to hold the spout
public class EndlessCentralSpout : CentralSpout {

	//Shared PlayerPrefs Constant for the last challenge seen
	private const string CHALLENGES_AFTER_SPOUT_SHOWN = "challenges_after_spout_shown";
	//Shared PlayerPrefs Constant for the challenges played
	private const string SESSION_CHALLENGES_PLAYED = "session_challenges_played";

	//Offset from Arena Cup Spawn Height to the cup once deployed
	private const float ENDLESS_SPOUT_OFFSET = 8.0f;

	//Audio names
	private const string AUDIO_PIPE_APPEARS = "pipeWhooshOn";
	private const string AUDIO_PIPE_DISAPPEARS = "pipeWhooshOff";

	//The global position of the pipe (Overring the defaults set in the editor)
	private Vector3 m_globalPosition;

	protected override void Update() {
		//Keep the pipe at its global position while displaying, as the blocks below the cup are gradually removed
		//and there would be artifacting if we just tried to reposition the pipe as we destroyed the blocks.
		base.Update();

		if(m_isDisplaying) {
			transform.position = m_globalPosition;
		}
	}

	/**
	 * Extends the pipe above the cup and spouts the specified number of balls, passing in a callback that retracts the pipe once
	 * the balls have been spawned
	 */
	public void StartSpout(Transform cupTransform,  int numBalls) {
		// Only one spout at a time. The flag is cleared when the balls finish spawning.
		if(m_isDisplaying) {
			return;
		}
		m_isDisplaying = true;
		//Calculate the global position of the pipe
		m_globalPosition = transform.position = cupTransform.position + Vector3.up * ENDLESS_SPOUT_OFFSET;	// bigger offset = bigger distance to cup
		//Enable the game object BEFORE the method to trigger the pipe to retract
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_PIPE_APPEARS);
		m_spoutContainer.SetActive(true);
		//Animtion Extended in
		m_spoutObject.PlayAnimation(ANIM_TOPSPOUTIN);
		//Reuse the spouting logic of CentralSpout
		SpoutBalls(numBalls, m_ballSpawner, OnFinishedSpawningBalls);
		
	}
	//Retracts the pipe once the balls have been spawned
	private void OnFinishedSpawningBalls() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AUDIO_PIPE_DISAPPEARS);
		Die();
		// Cleared only after Die, so no new spout starts in between.
		m_isDisplaying = false;
	}
}
