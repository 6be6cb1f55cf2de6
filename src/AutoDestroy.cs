/*
 * Destroys its own GameObject m_wait seconds after Start, using a coroutine that waits in scaled
 * time.
 */
using System.Collections;
using UnityEngine;
using Core.Utils;

public class AutoDestroy : BaseBehaviour
{
	[SerializeField]
	private float m_wait;

	protected override void Start()
	{
		base.Start();

		StartCoroutine(KillMe());
	}

	private IEnumerator KillMe()
	{
		yield return new WaitForSeconds(m_wait);

		Destroy(gameObject);
	}
}
