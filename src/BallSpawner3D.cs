/*
 * In Start, creates m_numBalls children from m_ball, each at a random local position inside an
 * m_area box centred on this transform. For example, an m_area of (4, 2, 0) gives x in [-2, 2], y
 * in [-1, 1] and z = 0.
 */
using Core.Utils;
using UnityEngine;

public class BallSpawner3D : BaseBehaviour
{
	[SerializeField]
	private GameObject m_ball;

	[SerializeField]
	private int m_numBalls;

	[SerializeField]
	private Vector3 m_area;

	protected override void Start()
	{
		for (int i = 0; i < m_numBalls; i++)
		{
			GameObject go = Instantiate<GameObject>(m_ball);
			go.transform.SetParent(transform, false);

			Vector3 ballPos = Vector3.zero;
			ballPos.x = UnityEngine.Random.Range(-m_area.x * 0.5f, m_area.x * 0.5f);
			ballPos.y = UnityEngine.Random.Range(-m_area.y * 0.5f, m_area.y * 0.5f);
			ballPos.z = UnityEngine.Random.Range(-m_area.z * 0.5f, m_area.z * 0.5f);

			go.transform.localPosition = ballPos;
		}
	}
}
