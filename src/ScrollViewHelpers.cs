/*
 * Animates a ScrollRect's content to a target local position over a short time. A ScrollToPosition
 * call records the start and target positions. Update then moves the content by linear
 * interpolation each frame until the factor reaches 1 or StopScrolling clears the flag.
 */
using UnityEngine;

public class ScrollViewHelpers : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.ScrollRect   m_scrollView;
    private Vector2                     m_scrollToStartPos;
    private Vector2                     m_scrollToEndPos;
    private float                       m_scrollToLerpTime;
    private bool                        m_scrollingToPos;
    [SerializeField]
    private float                       m_scrollToSpeedFactor = 8.0f;

    protected void Update()
    {
        if (m_scrollingToPos)
        {
            // With the default speed factor of 8, each move takes 1/8 s whatever the distance.
            m_scrollToLerpTime += Time.deltaTime * m_scrollToSpeedFactor;
            if (m_scrollToLerpTime >= 1.0f)
            {
                // Clamping makes the last frame land exactly on the target before the flag clears.
                m_scrollToLerpTime = 1.0f;
                m_scrollingToPos = false;
            }

            Vector2 newPos = Vector2.Lerp(m_scrollToStartPos, m_scrollToEndPos, m_scrollToLerpTime);
            m_scrollView.content.localPosition = newPos;
        }
    }

    void ScrollToPositionBegin()
    {
        m_scrollToStartPos = m_scrollView.content.localPosition;
        m_scrollingToPos = true;
        m_scrollToLerpTime = 0.0f;
        // Zeroing the velocity stops any inertial scrolling from moving the content during the
        // animation.
        m_scrollView.velocity = Vector2.zero;
    }

	public void ScrollToPosition(Vector2 toPos)
    {
    	ScrollToPositionBegin();
        m_scrollToEndPos = toPos;
    }

    public void ScrollToPositionX(float toXPos)
    {
        ScrollToPositionBegin();
        // Only x changes. The y value is taken from the content's position when the call is made.
        m_scrollToEndPos = new Vector2(toXPos, m_scrollView.content.localPosition.y);
    }

    public void ScrollToPositionY(float toYPos)
    {
        ScrollToPositionBegin();
        m_scrollToEndPos = new Vector2(m_scrollView.content.localPosition.x, toYPos);
    }


    Vector2 GetContentOffset()
    {
        return m_scrollView.content.localPosition;
    }

    public bool GetScrollingToPos()
    {
        return m_scrollingToPos;
    }

    public void StopScrolling()
    {
        m_scrollingToPos = false;
    }
    
}
