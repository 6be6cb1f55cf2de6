using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using SpillzServerObjects;
using UnityEngine;

/// <summary>
/// The cup the player brings down to the finish. Its ball spawner fills it, and the balls it
/// spawned count as in the cup until they leave its trigger or are destroyed.
/// </summary>
public class Cup : BaseBehaviour
{
    private const string CUP_THEME_CATEGORY = "cup";
    private const string AR_CUP_THEME_CATEGORY = "ar_cup";

    /// <summary>
    /// Low gravity scales the pull on the balls by this factor.
    /// </summary>
    private const float LOW_GRAVITY_SCALE = 0.5f;

    [SerializeField]
    private string m_identifier;

    /// <summary>
    /// Closes the cup while the lid power-up runs.
    /// </summary>
    [SerializeField]
    private GameObject m_lid;

    private BallSpawner m_ballSpawner;
    private readonly HashSet<Ball> m_ballsOut = new HashSet<Ball>();
    private bool m_lowGravity;
    private IEnumerator m_lidTimer;

    public string Identifier
    {
        get { return m_identifier; }
    }

    public void Configure(Transform spawnPoint)
    {
        GetBallSpawner().Configure(spawnPoint);
    }

    /// <summary>
    /// The entry of the difficulty level in force: in challenge levels, and in endless when the
    /// settings use the challenge difficulty there too; null in other modes.
    /// </summary>
    public static SpillzGameSettings.DifficultySettings.SingleDifficultySetting GetDifficulty()
    {
        LevelManager levelManager = MonoSingleton<LevelManager>.Instance;
        SpillzGameSettings.DifficultySettings settings = SpillzGameSettingsManager.Instance.GetGameSettings().difficultySettings;
        if (levelManager.GetGameMode() == LevelManager.GameMode.CHALLENGE || (levelManager.IsCurrentLevelEndless() && settings.difficultyUseChallengeSettingsInEndless))
        {
            return settings.difficultyLevels[levelManager.CurrentDifficultyLevel()];
        }

        return null;
    }

    /// <summary>
    /// Run once the play's mode is set: the difficulty level in force moves the centre of mass
    /// along y by its centreOfGravity.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        SpillzGameSettings.DifficultySettings.SingleDifficultySetting difficulty = GetDifficulty();
        if (difficulty != null)
        {
            GetComponent<Rigidbody2D>().centerOfMass = new Vector2(0f, difficulty.centreOfGravity);
        }
    }

    public BallSpawner GetBallSpawner()
    {
        if (m_ballSpawner == null)
        {
            m_ballSpawner = GetComponentInChildren<BallSpawner>();
        }

        return m_ballSpawner;
    }

    /// <summary>
    /// Every ball under the spawner's spawn point, in the cup or not.
    /// </summary>
    public Ball[] GetBalls()
    {
        Transform spawnPoint = GetBallSpawner().GetSpawnPoint();

        return spawnPoint != null ? spawnPoint.GetComponentsInChildren<Ball>() : new Ball[0];
    }

    public int GetNumBallsInCup()
    {
        int count = 0;
        Ball[] balls = GetBalls();

        for (int i = 0; i < balls.Length; i++)
        {
            if (!m_ballsOut.Contains(balls[i]))
            {
                count++;
            }
        }

        return count;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Ball ball = other.gameObject.GetComponent<Ball>();
        if (ball)
        {
            m_ballsOut.Remove(ball);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Ball ball = other.gameObject.GetComponent<Ball>();
        if (ball)
        {
            m_ballsOut.Add(ball);
        }
    }

    /// <summary>
    /// The inventory item of this cup, found by its identifier among the cup and AR cup items.
    /// </summary>
    public SpillzInventoryItemAccessor GetDetails()
    {
        List<InventoryItemAccessor> items = MonoSingleton<InventoryItemThemeManager>.Instance.GetAllAccessorsOfCategory(CUP_THEME_CATEGORY);
        // The AR cup is listed apart, so that it is not one of the cups to choose from.
        items.AddRange(MonoSingleton<InventoryItemThemeManager>.Instance.GetAllAccessorsOfCategory(AR_CUP_THEME_CATEGORY));

        for (int i = 0; i < items.Count; i++)
        {
            SpillzInventoryItemAccessor item = items[i] as SpillzInventoryItemAccessor;
            Cup cup = item != null && item.themeItem != null ? item.themeItem.GetComponent<Cup>() : null;

            if (cup != null && cup.Identifier == m_identifier)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// The lid closes at once; StartLidTimer opens it again.
    /// </summary>
    public void ActivateLid()
    {
        m_lid.SetActive(true);
    }

    public void StartLidTimer(int duration)
    {
        if (m_lidTimer != null)
        {
            StopCoroutine(m_lidTimer);
        }

        m_lidTimer = LidTimer(duration);
        StartCoroutine(m_lidTimer);
    }

    IEnumerator LidTimer(int duration)
    {
        yield return new WaitForSeconds(duration);

        m_lid.SetActive(false);
        m_lidTimer = null;
    }

    public void ActivateLowGravity()
    {
        m_lowGravity = true;
    }

    public void CancelLowGravity()
    {
        m_lowGravity = false;
    }

    /// <summary>
    /// While low gravity is on, each ball in the cup is held up against part of its weight.
    /// </summary>
    void FixedUpdate()
    {
        if (!m_lowGravity)
        {
            return;
        }

        Ball[] balls = GetBalls();
        for (int i = 0; i < balls.Length; i++)
        {
            Rigidbody2D body = balls[i].GetComponent<Rigidbody2D>();
            if (body != null && !m_ballsOut.Contains(balls[i]))
            {
                body.AddForce(new Vector2(0, -LevelManager.GRAVITY * (1.0f - LOW_GRAVITY_SCALE) * body.mass));
            }
        }
    }
}
