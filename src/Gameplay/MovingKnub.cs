using UnityEngine;

/// <summary>
/// A knub that slides back and forth between its start and start plus m_offset, taking
/// m_travelTime seconds each way.
/// </summary>
public class MovingKnub : ArenaObject
{
    [SerializeField]
    private Vector3 m_offset;

    [SerializeField]
    private float m_travelTime = 2.0f;

    private Vector3 m_start;
    private float m_timer;

    protected override void Start()
    {
        base.Start();
        m_start = transform.localPosition;
    }

    protected override void Update()
    {
        base.Update();

        if (m_travelTime <= 0)
        {
            return;
        }

        // The timer runs over two legs; the second half of the cycle walks back.
        m_timer = (m_timer + Time.deltaTime) % (2 * m_travelTime);
        float t = m_timer < m_travelTime ? m_timer / m_travelTime : 2 - m_timer / m_travelTime;
        transform.localPosition = Vector3.Lerp(m_start, m_start + m_offset, t);
    }
}
