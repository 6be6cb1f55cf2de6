/*
 * Spawns a batch of balls at random points inside this object's rect, half a second after it is
 * asked to. Configure and SpawnBalls(int, bool) both start the SpawnBalls coroutine. That
 * coroutine runs BallSpawn, marks the balls as spawned, and then starts any coroutine handed in
 * through SetBallSpawnCallBack. Each ball's prefab comes from GetBallType, which depends on the
 * level manager's game mode, except on FTUE levels, which use the level manager's FTUE ball. A
 * spawn effect and sound can go with the batch.
 */
using Core.Audio;
using Core.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BallSpawner : BaseBehaviour
{
	[SerializeField]
	private GameObject m_normalBall;

	[SerializeField]
	private GameObject m_triangleBall;

	[SerializeField]
	private int m_numBalls;

	[SerializeField]
	private Transform m_spawnTransform;

	private Transform m_spawnPoint;

	private bool m_spawnedBalls = false;

	private IEnumerator m_ballSpawnCallBack = null;

	private bool m_spawnWithVFX;

	private const string BALL_THEME_CATEGORY = "balls";

	private const string BALL_SPAWN_VFX = "BallSpawnVFX";
	private const string STAR_SFX = "StarAwarded1";

	public void Configure(Transform spawnPoint)
	{
		if (m_spawnTransform != null)
		{
			m_spawnPoint = m_spawnTransform;
		}

		m_spawnPoint = spawnPoint;

		StartCoroutine(SpawnBalls());
	}

	public void SpawnBalls(int ballCount, bool withVFX = false)
	{
		SetNumBalls(ballCount);
		StartCoroutine(SpawnBalls());

		// This is set after the coroutine starts, but the coroutine first waits 0.5 s, so
		// BallSpawn still reads the new value.
		m_spawnWithVFX = withVFX;
	}

	private void BallSpawn()
	{
		// The cast requires this component to sit on a RectTransform.
		RectTransform container = (RectTransform)transform;
		for (int i = 0; i < m_numBalls; i++)
		{
			// GetBallType is called once per ball, so a themed set with several prefabs can mix
			// ball types in one batch.
			GameObject ballType = GetBallType();

			GameObject ball;

			if (LevelManager.Instance.CurrentLevelIsFTUE())
			{
				ball = Instantiate(LevelManager.Instance.GetFTUEBall(), m_spawnPoint, false);
			}
			else
			{
				ball = Instantiate(ballType, m_spawnPoint, false);
			}

			Vector3 ballPos = Vector3.zero;
			// Positions are drawn around the local origin, within half the rect size. For example,
			// a sizeDelta of 400x200 gives x in [-200, 200] and y in [-100, 100], which
			// TransformPoint then converts to world space.
			ballPos.x = Random.Range(-container.sizeDelta.x * 0.5f, container.sizeDelta.x * 0.5f);
			ballPos.y = Random.Range(-container.sizeDelta.y * 0.5f, container.sizeDelta.y * 0.5f);


			ball.transform.position = transform.TransformPoint(ballPos);

			if(m_spawnWithVFX)
			{
				GameObject vfx = Resources.Load<GameObject>(BALL_SPAWN_VFX);
				GameObject effect = Instantiate(vfx);

				effect.transform.position = transform.position;

				MonoSingleton<AudioManager>.Instance.PlayOneShot(STAR_SFX);
			}

			// The flag is cleared after the first ball, so the effect and sound play once per
			// batch, not once per ball.
			m_spawnWithVFX = false;
		}
	}

	public bool HasSpawnedBalls()
	{
		return m_spawnedBalls;
	}

	public void SetNumBalls(int numBalls)
	{
		m_numBalls = numBalls;
	}

	public void SetBallSpawnCallBack(IEnumerator ballSpawnCallBack)
	{
		m_ballSpawnCallBack = ballSpawnCallBack;
	}

	private IEnumerator SpawnBalls()
	{
		yield return new WaitForSeconds(0.5f);

		BallSpawn();
		m_spawnedBalls = true;

		if (m_ballSpawnCallBack != null)
		{
			StartCoroutine(m_ballSpawnCallBack);
		}
	}

	public Transform GetSpawnPoint()
	{
        return m_spawnPoint;
	}

	/// <summary>
	/// In CHALLENGE mode the current level's ball type decides the prefab: NORMAL gives a themed
	/// ball, TRIANGLE gives m_triangleBall and any other type gives m_normalBall. FTUE mode always
	/// gives m_normalBall, and every other mode gives a themed ball.
	/// </summary>
	public GameObject GetBallType()
	{
		switch (LevelManager.Instance.GetGameMode())
		{
			case LevelManager.GameMode.CHALLENGE:
				int currentLevel = LevelManager.Instance.GetCurrentLevelIndex();
				switch (LevelManager.Instance.GetBallType(false, currentLevel))
				{
					case LevelManager.BallType.NORMAL:
						return GetThemedBall();

					case LevelManager.BallType.TRIANGLE:
						return m_triangleBall;

					default:
						return m_normalBall;
				}

			case LevelManager.GameMode.FTUE:
				return m_normalBall;

			default:
				return GetThemedBall();
		}
	}


	private GameObject GetThemedBall()
	{
		SpillzInventoryItemBall themedBalls = null;
		themedBalls = (SpillzInventoryItemBall)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory(BALL_THEME_CATEGORY);

		if (themedBalls != null)
		{
			if (themedBalls.themeItemList.Length > 1)
			{
				// The integer Random.Range excludes its upper bound, so every index of the list
				// can be picked with equal chance.
				int rand = Random.Range(0, themedBalls.themeItemList.Length);

				return themedBalls.themeItemList[rand];
			}
			else
			{
				return themedBalls.themeItemList[0];
			}
		}
		else
		{
			return m_normalBall;
		}
	}
}
