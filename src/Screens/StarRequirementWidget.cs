using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-play star bar: the stars the balls now in the cup would earn.
/// </summary>
public class StarRequirementWidget : BaseBehaviour
{
    private const int NUM_STARS = 3;

    [SerializeField]
    private Image[] m_stars = null;
    [SerializeField]
    private Text[] m_requirements = null;

    private Arena m_arena;
    private int m_currentStars;

    public void Configure(Arena arena)
    {
        m_arena = arena;
        for (int i = 0; i < NUM_STARS; i++)
        {
            m_requirements[i].text = arena.level.GetStarRequirement(i).ToString();
        }
        CountStars();
    }

    public int GetCurrentStars()
    {
        return m_currentStars;
    }

    protected override void Update()
    {
        base.Update();
        // The arena is gone between a quit and the next screen.
        if (m_arena != null && m_arena.cup != null)
        {
            CountStars();
        }
    }

    void CountStars()
    {
        int balls = m_arena.cup.GetNumBallsInCup();
        m_currentStars = 0;
        for (int i = 0; i < NUM_STARS; i++)
        {
            if (balls >= m_arena.level.GetStarRequirement(i))
            {
                m_currentStars++;
            }
            m_stars[i].enabled = balls >= m_arena.level.GetStarRequirement(i);
        }
    }
}
