using UnityEngine;
using Core.Audio;
using Core.Utils;

public class Shape : ArenaObject
{
    /// <summary>
    /// Static, so the debounce is shared by every shape, not per instance.
    /// </summary>
    static float m_timeOfLastSFX = 0;

    public bool IsPin()
    {
        return m_pin;
    }

    [SerializeField]
    bool m_pin = false;

    private const float DEBOUNCE_TIMEOUT = 0.1f;

    private const float MIN_IMPACT_FOR_SHAPE_SFX = 2f;
    private const float MAX_IMPACT_FOR_SHAPE_SFX = 8f;

    /// <summary>
    /// 3D contact speeds are scaled down before the sound thresholds; 5 becomes 3.
    /// </summary>
    public const float IMPACT_SPEED_MODIFIER_FOR_AR = 0.6f;

    private ParticleSystem m_explosion;
    private MeshRenderer m_renderer;
    private Collider[] m_colliders;
    private Rigidbody m_rigidBody;
    private Rigidbody2D m_rigidBody2D;
    private bool m_paused = false;

    /// <summary>
    /// Rows are impact buckets 0 to 4 matching lengthArray in CollisionSFX; columns are three
    /// interchangeable variants.
    /// </summary>
    private string[,] shapeCollisionSFX = { { "blockHit1A", "blockHit1B", "blockHit1C" }, { "blockHit2A", "blockHit2B", "blockHit2C" }, { "blockHit3A", "blockHit3B", "blockHit3C" }, { "blockHit4A", "blockHit4B", "blockHit4C" }, { "blockHit5A", "blockHit5B", "blockHit5C" } };

    private string[] shapeDisappearsSFX = { "blockDisappears1", "blockDisappears2", "blockDisappears3"};

    protected override void Awake()
    {
        m_explosion = GetComponentInChildren<ParticleSystem>();
        m_renderer = GetComponent<MeshRenderer>();
        m_rigidBody = GetComponent<Rigidbody>();
        m_rigidBody2D = GetComponent<Rigidbody2D>();
        m_colliders = GetComponents<Collider>();

        // A pin's 2D body is kinematic, so collisions cannot move it.
        if (m_pin && m_rigidBody2D != null)
        {
            m_rigidBody2D.isKinematic = true;
        }

        foreach (Collider collider in m_colliders)
        {
            collider.material = SpillzAR.Instance.ShapePhysicsMaterial();
        }

        // These subscriptions must stay paired with the removals in OnDestroy, or destroyed shapes
        // keep receiving events.
        GameplayEvents.GamePaused += HandleGamePaused;
        GameplayEvents.SetInteraction += HandleInteraction;
    }

    protected override void OnDestroy()
    {
        GameplayEvents.GamePaused -= HandleGamePaused;
        GameplayEvents.SetInteraction -= HandleInteraction;
    }

    private void HandleGamePaused(bool paused)
    {
        m_paused = paused;
    }

    /// <summary>
    /// Both HandleInteraction and SetSelectionAllowed write this flag, so the last caller wins.
    /// </summary>
    private bool m_selectionAllowed = true;
    private void HandleInteraction(bool allowInteraction)
    {
        m_selectionAllowed = allowInteraction;
    }

    public void SetSelectionAllowed(bool allowed)
    {
        m_selectionAllowed = allowed;
    }

    // For powerups (i.e. destroy them before the block is popped by click)
    public void KillShape()
    {
        // Unlike Tapped, this plays no effect, sound or haptic and raises no ShapePressed event.
        if (m_block != null)
        {
            m_block.ShapeDestoryed(this);
        }

        for (int i = 0; i < m_colliders.Length; i++)
        {
            Destroy(m_colliders[i]);
        }
        Destroy(m_rigidBody);

        Destroy(gameObject);
    }

    public void OnMouseDown()
    {
        if (!m_paused && m_selectionAllowed)
        {
            Tapped();
        }
    }

    public void Tapped(bool byBoss = false)
    {
        if (m_block != null)
        {
            m_block.ShapeDestoryed(this);
        }

        // Boss pops skip ShapePressed, so they neither start power-up timers nor hide the skip
        // button.
        if (!byBoss)
        {
            GameplayEvents.SendShapePressedEvent(this);
        }

        Die();
    }

    /// <summary>
    /// The shape is kept, with its renderer hidden, until the particles finish, so the effect is
    /// not cut short.
    /// </summary>
    System.Collections.IEnumerator WaitAndDestroy()
    {
        while (m_explosion.IsAlive())
        {
            yield return null;
        }

        Destroy(gameObject);
    }

    //Anim event
    protected virtual void Die()
    {
        if (m_explosion != null && m_renderer != null && m_colliders != null)
        {
            m_renderer.enabled = false;
            m_explosion.gameObject.SetActive(true);
            for (int i = 0; i < m_colliders.Length; i++)
            {
                Destroy(m_colliders[i]);
            }
            Destroy(m_rigidBody);

            StartCoroutine(WaitAndDestroy());
        }
        else
        {
            // Without a child particle system, renderer or colliders, a "VFX" prefab from
            // Resources is spawned at the shape's position instead.
            GameObject prefab = Resources.Load("VFX") as GameObject;
            GameObject clone = Instantiate(prefab, transform.parent, false);
            clone.transform.position = transform.position;
            Destroy(gameObject);
        }

        AudioManager.Instance.PlayOneShot(shapeDisappearsSFX[Random.Range(0, shapeDisappearsSFX.Length)], (int)GameAudioGroups.UI);
        HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Hits from balls and the cup make no block sound.
        if (col.gameObject.GetComponent<Ball>() != null || col.gameObject.GetComponent<Cup>() != null)
        {
            return;
        }

        float mag = col.relativeVelocity.magnitude;

        CollisionSFX(mag);
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.GetComponent<Ball>() != null || col.gameObject.GetComponent<Cup>() != null)
        {
            return;
        }

        float mag = col.relativeVelocity.magnitude;

        CollisionSFX(mag * IMPACT_SPEED_MODIFIER_FOR_AR);
    }

    private void CollisionSFX(float mag)
    {
        if (mag < MIN_IMPACT_FOR_SHAPE_SFX)
        {
            return;
        }

        int lengthArray = 5;
        // With a range of 2 to 8, a speed of 5 gives (5 * 3) / 6 = 2.5, which truncates to bucket
        // 2. A speed of 8 or more gives 5, which is clamped to 4.
        int impact = (int)((lengthArray * (mag - MIN_IMPACT_FOR_SHAPE_SFX)) / (MAX_IMPACT_FOR_SHAPE_SFX - MIN_IMPACT_FOR_SHAPE_SFX));//bigger the impact the higher the number
        if (impact >= lengthArray)
        {
            impact = lengthArray - 1;
        }

        // The integer Random.Range excludes its upper bound, so the variant is 0 to 2.
        string blockHitAudio = shapeCollisionSFX[impact, Random.Range(0, 3)];
        PlaySoundWithDebounce(blockHitAudio);
    }

    private void PlaySoundWithDebounce(string sfxName)
    {
        if(Time.timeSinceLevelLoad - m_timeOfLastSFX < DEBOUNCE_TIMEOUT)
        {
            return;
        }

        m_timeOfLastSFX = Time.timeSinceLevelLoad;
        AudioManager.Instance.PlayOneShot(sfxName, (int)GameAudioGroups.SHAPES);
    }
}

//Per pixel masking based off ratio of icon to png mask size
//Not that clever shader, just need to mask as UI cant use sprite mask
//Texture rescales when box does so need to build in offsets to make sure it lines up when resized
