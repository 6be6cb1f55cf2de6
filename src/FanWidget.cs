/*
 * Drives a fan that cycles on and off, pushing balls and a cup that sit inside its trigger zone.
 * Initialise scales the forces and starts the first on phase. Update then advances a shared timer:
 * it ramps m_forceMultiplier up or down, switches particle emission ahead of each change and asks
 * for a stop once the on time has passed. The stop itself waits for the AnimEventFanLoopEnd
 * animation event, so an on phase can run past its set length. FixedUpdate uses the tracked bodies
 * and m_forceMultiplier to apply forces, and the audio volume fades toward the m_on state every
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;
using Core.Audio;

/// <summary>
/// Handles interactions and animations for a gameplay fan
/// </summary>
public class FanWidget : SpillzBaseBehaviour
{
    private const string ANIM_START = "Start";
    private const string ANIM_STARTFAN = "StartFan";
    private const string ANIM_FANONLOOP = "FanOnLoop";
    private const string ANIM_STOPFAN = "StopFan";

    /// <summary>
    /// Ramp lengths in seconds. After StartFan the force climbs from 0 to full over START_TIME, and
    /// after StopFan it falls to 0 over STOP_TIME. For example, a timer of 0.1 s gives a multiplier
    /// of 0.4 while starting and 0.6 while stopping.
    /// </summary>
    private const float STOP_TIME = 0.25f;
    private const float START_TIME = 0.25f;

    // 20% though previous animation states before we should fade the fan sound in and out for.
    private const float TIME_PARTICLE_EFFECT_DELAY_START = 0.8f;
    private const float TIME_PARTICLE_EFFECT_DELAY_END = 1.2f;

    /// <summary>
    /// Volume units per second, so a full fade between 0 and 1 takes about 0.56 s.
    /// </summary>
    private const float FAN_VOLUME_RATE_OF_CHANGE = 1.8f;

    [SerializeField]
    [Layer]
    private int m_outsideBallLayer = 0;

    [SerializeField]
    private bool m_includeBallsInCup = false;

    [SerializeField]
    private AudioSource m_fanAudioSource = null;

    [SerializeField]
    private ParticleSystem m_particleSystem1 = null;
    [SerializeField]
    private ParticleSystem m_particleSystem2 = null;

    [SerializeField]
    private GameObject m_particleParent = null;

    /// <summary>
    /// Zero until Initialise runs, so the fan pushes nothing before then.
    /// </summary>
    private Vector2 m_maxForceBall = Vector2.zero;
    private Vector2 m_maxForceBallInCup = Vector2.zero;
    private Vector2 m_maxForceCup = Vector2.zero;
    private Vector2 m_maxForceCupDropOff = Vector2.zero;
    /// <summary>
    /// Phase lengths in seconds. A negative m_onTime stops Update from cycling, so
    /// m_forceMultiplier stays at its starting value of 1 and the fan blows at full force without a
    /// break.
    /// </summary>
    private float m_onTime = 0.0f;
    private float m_offTime = 0.0f;

    /// <summary>
    /// Only the most recent cup to enter is kept.
    /// </summary>
    private Rigidbody2D m_cupInZone = null;
    private List<Rigidbody2D> m_ballInZone = null;
    private float m_timer = 0.0f;

    private bool m_on = true;

    /// <summary>
    /// Set once the on time has elapsed. While it is true, Update skips all phase logic until
    /// AnimEventFanLoopEnd clears it and calls StopFan.
    /// </summary>
    private bool m_requestingStopFan = false;
    private float m_forceMultiplier = 1.0f;

    private float m_fanVolume = 0.0f;
    private float m_fanTargetVolume = 0.0f;

    protected override void Awake()
    {
        base.Awake();

        m_ballInZone = new List<Rigidbody2D>();

	    // Removed again in OnDestroy so the event never calls back into a destroyed fan.
	    GameplayEvents.PlayableGameplayFinished += HandlePlayableGameplayFinished;
    }

    protected override void OnDestroy()
    {
		base.OnDestroy();

	    GameplayEvents.PlayableGameplayFinished -= HandlePlayableGameplayFinished;
    }

    public void Initialise(Vector2 forceBall, Vector2 forceBallInCup, Vector2 forceCup,
        Vector2 forceCupDropOff, float onTime, float offTime)
    {
        // Forces grow with the parent's horizontal scale, so a parent scaled by 2 doubles every
        // push. This requires the fan to have a parent.
        m_maxForceBall = forceBall * transform.parent.localScale.x;
        m_maxForceBallInCup = forceBallInCup * transform.parent.localScale.x;
        m_maxForceCup = forceCup * transform.parent.localScale.x;
        m_maxForceCupDropOff = forceCupDropOff * transform.parent.localScale.x;

        m_onTime = onTime;
        m_offTime = offTime;

        StartFan();
    }

    private void HandlePlayableGameplayFinished()
    {
	    m_particleParent.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Ball")
        {
            Rigidbody2D rb = col.gameObject.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                m_ballInZone.Add(rb);
            }
        }
        else if (col.gameObject.tag == "Cup")
        {
            // The cup's collider may sit on a child object, so the body is looked up through the
            // parents.
            Rigidbody2D rb = col.gameObject.GetComponentInParent<Rigidbody2D>();
            if (rb != null)
            {
                m_cupInZone = rb;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag == "Ball")
        {
            Rigidbody2D rb = col.gameObject.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                m_ballInZone.Remove(rb);
            }
        }
        else if (col.gameObject.tag == "Cup")
        {
            // Any Cup-tagged collider that leaves clears the tracked cup, without checking that it
            // is the same one.
            m_cupInZone = null;
        }
    }

    protected override void Update()
    {
        base.Update();
        m_timer += Time.deltaTime;

        if (m_requestingStopFan == false)
        {
            if (m_onTime >= 0.0f)
            {
                if (m_on)
                {
                    if (m_timer > m_onTime)
                    {
                        m_requestingStopFan = true;
                    }
                    else
                    {
                        // The force ramps in over START_TIME.
                        m_forceMultiplier = Mathf.Min(m_timer / START_TIME, 1.0f);

                        // With an on time of 3 s, emission drops to zero once the timer passes 1.8
                        // s, ahead of the stop.
                        if (m_timer > (m_onTime - TIME_PARTICLE_EFFECT_DELAY_END))
                        {
                            StartFanEffect(m_particleSystem1, false);
                            StartFanEffect(m_particleSystem2, false);
                        }
                    }
                }
                else
                {
                    if (m_on == false)
                    {
                        if (m_timer > m_offTime)
                        {
                            m_timer = 0.0f;
                            m_on = true;
                            StartFan();
                        }
                        else
                        {
                            // The force ramps out over STOP_TIME.
                            float interpA = Mathf.Min(m_timer / STOP_TIME, 1.0f);
                            m_forceMultiplier = 1.0f - interpA;

                            // With an off time of 2 s, emission restarts at 1000 once the timer
                            // passes 1.2 s, ahead of StartFan.
                            if (m_timer > (m_offTime - TIME_PARTICLE_EFFECT_DELAY_START))
                            {
                                StartFanEffect(m_particleSystem1, true);
                                StartFanEffect(m_particleSystem2, true);
                            }
                        }
                    }
                }
            }
        }

        // This runs every frame, even while a stop is pending.
        UpdateFanAudioVolume();
    }

    //Registered on animation event: ANIM_FANONLOOP
    public void AnimEventFanLoopEnd()
    {
        // The stop waits for the end of the loop clip. Until then m_on stays true, so the force
        // and the sound stay at their on levels.
        if(m_requestingStopFan == true)
        {
            m_requestingStopFan = false;
            StopFan();
        }
    }

    private void StartFan()
    {        
        // Both StartFan and StopFan reset the shared timer, so each phase measures its length from
        // zero.
        m_timer = 0.0f;
        m_on = true;

        m_uiAnimator.PlayAnimation(ANIM_STARTFAN, null, 0.0f, false);
    }

    private void StopFan()
    {
        m_timer = 0.0f;
        m_on = false;

        m_uiAnimator.PlayAnimation(ANIM_STOPFAN, null, 0.0f, false);
    }

    private void StartFanEffect(ParticleSystem particleSystem, bool start)
    {
        // rateOverTime returns a copy of the curve, so the changed curve has to be assigned back
        // before the new rate takes effect.
        ParticleSystem.EmissionModule emissionModule = particleSystem.emission;
        ParticleSystem.MinMaxCurve rate = emissionModule.rateOverTime;
        rate.constant = (start ? 1000 : 0.0f);
        emissionModule.rateOverTime = rate;
    }

    private void FixedUpdate()
    {
        // Once the off ramp has reached zero, no force is applied at all.
        if(m_forceMultiplier > 0.0f)
        {
            //Move balls
            foreach (Rigidbody2D rb in m_ballInZone)
            {
                // Destroyed bodies left in the list compare equal to null in Unity and are
                // skipped.
                if (rb != null)
                {
                    // Balls on the outside layer always get the ball force. Balls on any other
                    // layer count as in a cup and are pushed only when m_includeBallsInCup is set.
                    if (rb.gameObject.layer == m_outsideBallLayer)
                    {
                        rb.AddForce(m_maxForceBall * m_forceMultiplier);
                    }
                    else
                    {
                        if (m_includeBallsInCup)
                        {
                            rb.AddForce(m_maxForceBallInCup * m_forceMultiplier);
                        }
                    }
                }
            }

            //Work out how to imitate airflow on the cup
            if (m_cupInZone != null)
            {
                float width = Screen.width;
                Vector2 cupForcePos = Camera.main.WorldToScreenPoint(m_cupInZone.position);
                // screenFraction is the cup's horizontal screen fraction. At the left edge it gets
                // full m_maxForceCup, at the right edge full drop-off force, and mid-screen half
                // of each. Off-screen positions extrapolate past these.
                float screenFraction = cupForcePos.x / width;
                Vector2 force = m_maxForceCup * (1.0f - screenFraction) + m_maxForceCupDropOff * screenFraction;
                Vector2 pos = transform.position;
                // The force is applied at the fan's position rather than at the cup's centre of
                // mass, so it can also turn the cup.
                m_cupInZone.AddForceAtPosition(force * m_forceMultiplier, pos);
            }
        }
    }

    private void UpdateFanAudioVolume()
    {
        // The fan is silenced when sound effects are off, the background loop is paused or time is
        // stopped. Resetting m_fanVolume makes the sound fade in from zero afterwards.
        if (MonoSingleton<AudioManager>.Instance.SFXEnabled == false
			|| MonoSingleton<AudioManager>.Instance.GetChannel(CHANNEL.BGM_LOOP).GetChannelPaused() == true
			|| Time.timeScale == 0.0f)
        {
            m_fanVolume = 0.0f;
            m_fanAudioSource.volume = 0.0f;
            return;
        }

        CameraTracker cameraTracker = LevelManager.Instance.GetCameraTracker();
        float distanceAttenuation = cameraTracker.AudioDistanceAttenuation(gameObject.transform.position);

        m_fanTargetVolume = m_on ? 1.0f : 0.0f;

        if (m_fanVolume < m_fanTargetVolume)
        {
            m_fanVolume += Time.deltaTime * FAN_VOLUME_RATE_OF_CHANGE;
        }
        else if (m_fanVolume > m_fanTargetVolume)
        {
            m_fanVolume -= Time.deltaTime * FAN_VOLUME_RATE_OF_CHANGE;
        }

        m_fanVolume = Mathf.Clamp(m_fanVolume, 0.0f, 1.0f);

        // For example, at half fade with an attenuation of 0.5, the source plays at 0.25.
        m_fanAudioSource.volume = distanceAttenuation * m_fanVolume;
    }
}
