using UnityEngine;
using System.Collections;
using Core.Utils;

public class SplashSpawner : BaseBehaviour
{
    [SerializeField]
    private GameObject m_balls;

    [SerializeField]
    private float m_waitTime = 4.0f;

    /// <summary>
    /// Spawns one set immediately, then another every m_waitTime seconds until the object is
    /// disabled or destroyed.
    /// </summary>
    private IEnumerator Start()
    {
        while (true)
        {
            Instantiate(m_balls, transform.parent);

            yield return new WaitForSeconds(m_waitTime);
        }
    }
}
