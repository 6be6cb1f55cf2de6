/*
 * Moves the camera vertically with x and z held at 0. In normal mode, LateUpdate eases the camera
 * toward the cup's height and, while following, keeps it at or above a minimum height. When
 * LerpToPosition is requested and following is off, the camera instead travels from y 0 to a
 * target along m_curve, fires its callback once, and then turns following on. In endless mode the
 * camera eases toward the cup but never sits above a steadily accelerating downward scroll.
 * Nothing moves until SetArena is called. The camera height also sets a distance-based volume
 * factor.
 */
using System;
using UI;
using UnityEngine;
using Core.Utils;

public class CameraTracker : BaseBehaviour
{
	//full time taken to swap to the next game state
	[SerializeField]
	private float m_timeTakenToLerp = 2.0f;        //full time taken to swap to the next game state

	[Range(0, 1)]
	[SerializeField]
	private float m_endingPercentShowStarWidget = 0.90f;    // At this percentage lerp to the new position we will show the star widget

	[SerializeField]
	private float m_minChallengeCameraHeight;

	[SerializeField]
	private float m_heightToAddAdditionTime = 1000.0f;

	[SerializeField]
	private float m_additionalTime = 1.0f;

    [SerializeField]
    private float m_maxLerpTime = 10.0f;

	[SerializeField]
	private AnimationCurve m_curve;

	[SerializeField]
	private GameObject m_offScreen;

	[SerializeField]
	private GameObject m_onScreen;

	[SerializeField]
	private float m_tallScreenCameraSize = 10.0f;

	[SerializeField]
	private Camera m_camera;

	private Arena m_arena;

	private bool m_endless = false;
	private bool m_followCup;

	// Lerping Data
	private bool m_lerpToPosition;
	private Vector3 m_startPos;
	private Vector3 m_endPos;
	private float m_timeStarted;
	private Action m_callback;
	private float m_completeTime;

	[SerializeField]
	private float m_endlessCamMoveStartSpeed;

	[SerializeField]
	private float m_endlessCamAcceleration;

	[SerializeField]
	private float m_endlessCamMoveMaxSpeed;


	private float m_endlessMoveSpeed;

	protected override void Awake()
	{
		base.Awake();

		float screenRatio = (float)UnityEngine.Screen.height / UnityEngine.Screen.width;

		// For example, a 2436x1125 screen has a ratio of about 2.17, so it uses
		// m_tallScreenCameraSize. This sets the Camera on this GameObject, not m_camera.
		if (screenRatio > 1.8f)
		{
			gameObject.GetComponent<Camera>().orthographicSize = m_tallScreenCameraSize;
		}
	}

	public void SetArena(Arena arena)
	{
		m_arena = arena;

		m_endlessMoveSpeed = m_endlessCamMoveStartSpeed;
	}

	public void SetEndless(bool endless)
	{
		m_endless = endless;
	}

	public void SetFollow(bool follow)
	{
		m_followCup = follow;
	}

	public void SetLerpToPosition(bool lerp)
	{
		m_lerpToPosition = lerp;
	}

	public void SetOffScreenEnabled(bool enabled)
	{
		if (m_offScreen)
		{
			m_offScreen.SetActive(enabled);
		}
	}

	public void SetOnScreenEnabled(bool enabled)
	{
		if (m_onScreen)
		{
			m_onScreen.SetActive(enabled);
		}
	}

	public void LerpToPosition(Vector3 pos, Action callBack)
	{
        // Increase the time if we have a huge height to travel to
        m_completeTime = m_timeTakenToLerp;

        // Each full or partial m_heightToAddAdditionTime above the first one adds
        // m_additionalTime. With the defaults and pos.y = 2500, the loop runs twice, giving 4 s,
        // and the result is then clamped to at most m_maxLerpTime.
        float height = pos.y - m_heightToAddAdditionTime;

        while (height > 0)
        {
            m_completeTime += m_additionalTime;
            height -= m_heightToAddAdditionTime;
        }

        m_completeTime = Mathf.Clamp(m_completeTime, 0, m_maxLerpTime);

        m_callback = callBack;
		// The travel always starts from y 0, wherever the camera is at the moment.
		m_startPos = new Vector3(0, 0, 0);
		m_endPos = pos;
		m_timeStarted = Time.time;
		// LateUpdate advances the travel only while m_followCup is false, so following must be off
		// for it to progress.
		m_lerpToPosition = true;
	}

	public void SnapToCup()
	{
		Vector3 newpos = m_arena.cup.transform.position;
		newpos.x = 0.0f;
		newpos.z = 0.0f;
		transform.position = newpos;
	}

	public bool GetLerping()
	{
		return m_lerpToPosition;
	}

	private const float BASE_CANVAS_SIZE_X = 1242f;
	private const float BASE_CANVAS_SIZE_Y = 2208f;
	private const float BASE_ORTHOGRAPHIC_SIZE = 8.2f;

	private const float RATIO_DIFF_TO_ORTH_SIZE_FACTOR = 4.644f;

	private void AdjustCameraOrthographicSizeForDeviceResolution()
	{
		// Need to do ratio manipulation because width is different now

		float screenRatio = (float)UnityEngine.Screen.height / UnityEngine.Screen.width;
		// 2208/1242 is about 1.778. For example, a screen ratio of 2.165 exceeds it by 0.387,
		// which times 4.644 adds about 1.8, giving a size of about 10.0. Screens that are not
		// taller than the base ratio keep 8.2.
		float baseRatio = BASE_CANVAS_SIZE_Y / BASE_CANVAS_SIZE_X;

		float newOrthRes = BASE_ORTHOGRAPHIC_SIZE;

		if (screenRatio > baseRatio)
		{
			float diff = screenRatio - baseRatio;
			float ratioDiffAdjust = diff * RATIO_DIFF_TO_ORTH_SIZE_FACTOR;
			newOrthRes += ratioDiffAdjust;
		}

		m_camera.orthographicSize = newOrthRes;
	}

	private void LateUpdate()
	{
        // Don't follow the cup while spawning the balls
        if (m_arena == null)
            return;

		if (m_endless == false)
		{
			// This moves the camera 10% of the remaining gap to the cup each frame, so the easing
			// speed depends on frame rate.
			Vector3 newpos = Vector3.Lerp(transform.position, m_arena.cup.transform.position, 0.1f);
			newpos.x = 0.0f;

			if(m_followCup == true)
			{
				newpos.y = Mathf.Max(newpos.y, m_minChallengeCameraHeight);
			}

			newpos.z = 0.0f;

			float yDiff = transform.position.y - newpos.y;

			// This 0.01 dead zone skips tiny corrections, so the camera settles instead of
			// jittering.
			if (yDiff > 0.01f || yDiff < -0.01f)
			{
				transform.position = newpos;
			}

			if (m_lerpToPosition)
			{
				if (m_followCup == false)
				{
					float currentTime = Time.time - m_timeStarted;
					float lerpCalc = currentTime / m_completeTime;

                    // The result overwrites the cup easing applied earlier in this frame.
                    Vector3 newPosition = new Vector3(0.0f, Mathf.Lerp(m_startPos.y, m_endPos.y, m_curve.Evaluate(lerpCalc)), 0.0f);

					transform.position = newPosition;

					if (lerpCalc >= 1.0f)
					{
						if (m_callback != null)
						{
							m_callback();
							m_callback = null;
						}

						m_followCup = true;

						m_lerpToPosition = false;
					}

					// The callback normally fires here, at m_endingPercentShowStarWidget of the
					// duration (3.6 s of a 4 s travel at 0.9). After that, the branch above only
					// turns following on and ends the travel.
					if (lerpCalc >= m_endingPercentShowStarWidget)
					{
						if (m_callback != null)
						{
							m_callback();
							m_callback = null;
						}
					}
				}
			}
		}
		else
		{
			Vector3 newpos = Vector3.Lerp(transform.position, m_arena.cup.transform.position, 0.1f);

			// Make sure we never go faster than the current min speed.
			var speedPosition = transform.position -= new Vector3(0, m_endlessMoveSpeed, 0) * Time.deltaTime;

			if (newpos.y >= speedPosition.y)
				newpos = speedPosition;

			newpos.x = 0.0f;
			newpos.z = 0.0f;

			// The difference is measured from the already scrolled position, so the dead zone
			// check does not undo the scroll.
			var posAfterAssigningNewPos = transform.position;
			float yDiff = posAfterAssigningNewPos.y - newpos.y;

			if (yDiff > 0.01f || yDiff < -0.01f)
			{
				transform.position = newpos;
			}

			// Speed grows by m_endlessCamAcceleration per second up to m_endlessCamMoveMaxSpeed,
			// and it resets only in SetArena.
			m_endlessMoveSpeed = Mathf.Min(m_endlessMoveSpeed + (m_endlessCamAcceleration * Time.deltaTime), m_endlessCamMoveMaxSpeed);
		}
	}

	private const float AUDIO_MAX_VOLUME_RANGE = 3.0f;          // Audio of the auto generated level is 100% from here
	private const float AUDIO_VOLUME_DROPOFF_RANGE = 9.0f;      // Audio of the auto generated level is 0% from here

	public float AudioDistanceAttenuation(Vector3 objectPosition)
	{
		float distNorm;

		float objectToCamDist = Mathf.Abs(objectPosition.y - transform.position.y);

		// How close you need to be to the source to get 100%
		if (objectToCamDist < AUDIO_MAX_VOLUME_RANGE)
		{
			distNorm = 1.0f;
		}
		else if (objectToCamDist > AUDIO_VOLUME_DROPOFF_RANGE)
		{
			// How far to drop off to 0%.
			distNorm = 0.0f;
		}
		else
		{
			// Falls linearly between the two ranges; a distance of 6 gives (9 - 6) / 6 = 0.5.
			distNorm = (AUDIO_VOLUME_DROPOFF_RANGE - objectToCamDist) / (AUDIO_VOLUME_DROPOFF_RANGE - AUDIO_MAX_VOLUME_RANGE);
		}

		return distNorm;
	}
}
