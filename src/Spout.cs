using System.Collections;
using Core.Localisation;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Spillz.Constants.Canvas;
using Core.Audio;

//A spout that spawns balls one after another
//calls the finish callback when the balls are done to tell the queue to proceed
public class Spout : BaseBehaviour
{
	private const float SPAWN_REPEAT_DELAY = 0.1f;
	protected const string SPOUT_BALLS_SFX = "extraBalls";

    [SerializeField]
    GameObject m_spawnPos;

    [SerializeField]
    GameObject m_ballPrefab;

    [SerializeField]
    GameObject m_collision;

	[SerializeField]
	protected GameObject m_videoButton;

	protected System.Action m_onFinish = null;

	protected  bool m_spawningBalls = false;

    protected SpillzServerObjects.SpillzGameSettings m_gameSettings = null;

    protected IEnumerator SpawnBalls(int numBalls, BallSpawner spawner)
	{
		// This stays true through the tail wait, so SpoutBalls ignores calls until onFinish has
		// run.
		m_spawningBalls = true;

		for (int i = 0; i < numBalls; i++)
		{
			GameObject clone = Instantiate(spawner.GetBallType(), spawner.GetSpawnPoint(), false);
			// The ball is parented under the spawner's spawn point but placed at this spout's
			// position.
			clone.transform.position = m_spawnPos.transform.position;
			clone.transform.SetSiblingIndex(1);
			yield return new WaitForSeconds(SPAWN_REPEAT_DELAY);
		}

		// The tail wait equals the spawn time; 10 balls take 1 second to spawn and 1 more second
		// before onFinish.
		yield return new WaitForSeconds(SPAWN_REPEAT_DELAY * numBalls);

		m_spawningBalls = false;

		if (m_onFinish != null)
		{
			m_onFinish();
			// Cleared after the call so one spout run triggers its callback only once.
			m_onFinish = null;
		}
	}

	public bool IsSpawningBalls()
	{
		return m_spawningBalls;
	}

	public void SpoutBalls(int numBalls, BallSpawner spawner, System.Action onFinish)
	{
		// A call made while spawning is dropped, together with its onFinish.
		if (!m_spawningBalls)
		{
			m_onFinish = onFinish;
            StartCoroutine(SpawnBalls(numBalls, spawner));
            StartCoroutine(SpoutBallsSFXAfterADelay());
		}
	}

    protected IEnumerator SpoutBallsSFXAfterADelay()
    {
        yield return new WaitForSeconds(GetSpoutSFXDelay());

        AudioManager.Instance.PlayOneShot(SPOUT_BALLS_SFX, (int)GameAudioGroups.UI);
    }

    /// <summary>
    /// Subclasses override this to delay the spout sound; the base class plays it at once.
    /// </summary>
    protected virtual float GetSpoutSFXDelay()
    {
        return 0.0f;
    }

    protected IEnumerator DisableFunnelCollision()
    {
        // The funnel collision stays active for funnelDestoryTimer seconds, then turns off.
        m_collision.SetActive(true);
        yield return new WaitForSeconds( SpillzGameSettingsManager.Instance.GetGameSettings().gamePlaySettings.funnelDestoryTimer );
        m_collision.SetActive(false);
    }
}
