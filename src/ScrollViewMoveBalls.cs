/*
 * Each frame, adds the negative change in the scroll view's velocity, scaled by 0.001, to every
 * cached child Ball. For example, a change from 0 to (0, 500) gives (0, -0.5).
 */
using UI;
using UnityEngine;

public class ScrollViewMoveBalls : MonoBehaviour
{
	[SerializeField]
	private UnityEngine.UI.ScrollRect m_scrollView;


	private const float SCROLL_VELOCITY_SCALE = 0.001f;
	Vector2 previousVelocity = Vector2.zero;

	Ball[] m_allChildBalls;

	protected void Update()
	{
		//Move balls alonbg with scroll view
		if (m_allChildBalls == null)
		{
			// The lookup runs only once, so Balls added as children later are never pushed.
			GetAllChildBalls();
		}

		Vector2 curVelocity = m_scrollView.velocity;
		Vector2 deltaVel = (-(curVelocity - previousVelocity)) * SCROLL_VELOCITY_SCALE;

		previousVelocity = curVelocity;

		foreach (Ball ball in m_allChildBalls)
		{
			ball.AddVelocity2D(deltaVel);
		}
	}

	private void GetAllChildBalls()
	{
		m_allChildBalls = GetComponentsInChildren<Ball>();
	}
}
