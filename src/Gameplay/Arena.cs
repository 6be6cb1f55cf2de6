using Core.Utils;
using UnityEngine;

/// <summary>
/// Holds one play: the level under the level container, the cup and the balls it spawns, and the
/// central spout. Subclasses build their own content (generated or endless blocks) in Configure.
/// </summary>
public class Arena : BaseBehaviour
{
    [SerializeField]
    protected Transform m_levelContainer;

    /// <summary>
    /// Parent of the balls when the arena has no level, as in endless.
    /// </summary>
    [SerializeField]
    protected Transform m_ballSpawnPoint;

    [SerializeField]
    protected CentralSpout m_centralSpout;

    /// <summary>
    /// Prefab of the bumper cup that SwapCup puts in place of the current cup.
    /// </summary>
    [SerializeField]
    protected GameObject m_helperCup;

    protected Cup m_cup;
    protected Level m_level;
    protected BallSpawner m_spawner;

    public Cup cup
    {
        get { return m_cup; }
    }

    public Level level
    {
        get { return m_level; }
    }

    /// <summary>
    /// The current cup's spawner; endless replaces the cup after a continue.
    /// </summary>
    public BallSpawner spawner
    {
        get { return m_cup.GetBallSpawner(); }
    }

    /// <summary>
    /// The cup spawns its balls under the level, so they scroll with it, or under the ball spawn
    /// point when there is no level. A boss level gets the cup for its hand.
    /// </summary>
    public virtual void Configure(Cup cup, Level level)
    {
        m_level = level;
        SetCup(cup);
    }

    public Transform GetLevelContainer()
    {
        return m_levelContainer;
    }

    public CentralSpout GetCentralSpout()
    {
        return m_centralSpout;
    }

    /// <summary>
    /// The spawner that fills the cup at the start of the play; the challenge spout pours into the
    /// same place.
    /// </summary>
    public BallSpawner GetChallengeBallSpawner()
    {
        return m_spawner;
    }

    /// <summary>
    /// Destroys the cup together with the balls it spawned, so a replacement cup starts alone.
    /// </summary>
    public void RemoveCurrentCup()
    {
        if (m_cup == null)
        {
            return;
        }

        Ball[] balls = m_cup.GetBalls();
        for (int i = 0; i < balls.Length; i++)
        {
            Destroy(balls[i].gameObject);
        }

        m_cup.gameObject.SetActive(false);
        Destroy(m_cup.gameObject);
        m_cup = null;
    }

    /// <summary>
    /// Replaces the cup with the helper cup at the same place in the same parent and fills it
    /// again.
    /// </summary>
    public virtual void SwapCup()
    {
        Transform parent = m_cup.transform.parent;
        Vector3 cupPos = m_cup.transform.localPosition;

        RemoveCurrentCup();

        GameObject cupObject = Instantiate(m_helperCup, parent, false);
        cupObject.transform.localPosition = cupPos;

        SetCup(cupObject.GetComponent<Cup>());
    }

    void SetCup(Cup cup)
    {
        m_cup = cup;
        m_cup.Configure(m_level != null ? m_level.transform : m_ballSpawnPoint);
        m_spawner = m_cup.GetBallSpawner();

        if (m_level != null)
        {
            m_level.SetCup(m_cup);
        }
    }
}
