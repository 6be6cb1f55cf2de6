using Core.Localisation;
using UnityEngine;

/// <summary>
/// The tutorial level. A message box tells the player to tap the blocks and a hand points at the
/// next one, for the first m_handSteps taps; then the box asks them to guide the cup to the
/// finish. A replay after a failed first attempt opens with a try-again message.
/// </summary>
public class FtueLevel : Level
{
    private const string TEXT_TAP_BLOCKS = "FTUE.TapBlocks";
    private const string TEXT_TRY_AGAIN = "FTUE.TryAgain";
    private const string TEXT_REACH_FINISH = "FTUE.ReachFinish";

    [SerializeField]
    private FtueMessageBox m_messageBoxPrefab;

    [SerializeField]
    private FtueHand m_handPrefab;

    [SerializeField]
    private int m_handSteps = 2;

    private static bool s_failedFirstAttempt;

    private Transform m_messageBoxContainer;
    private FtueMessageBox m_messageBox;
    private FtueHand m_hand;
    private int m_shapesTapped;

    public static void SetFailedFirstAttempt(bool failed)
    {
        s_failedFirstAttempt = failed;
    }

    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.ShapePressed += HandleShapePressed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.ShapePressed -= HandleShapePressed;
        RemoveTutorialUI();
    }

    /// <summary>
    /// The tutorial UI lives in this container, outside the level. The level can be built before
    /// the screen has a container (null), and shows its first step once one is set.
    /// </summary>
    public void SetMessageBoxContainer(Transform container)
    {
        if (container == null)
        {
            return;
        }

        RemoveTutorialUI();
        m_messageBoxContainer = container;
        m_messageBoxContainer.gameObject.SetActive(true);
        m_shapesTapped = 0;

        ShowMessage(s_failedFirstAttempt ? TEXT_TRY_AGAIN : TEXT_TAP_BLOCKS, false);

        m_hand = Instantiate(m_handPrefab, m_messageBoxContainer, false);
        m_hand.ShowAsFTUELoop();
        PointHandAtNextShape();
    }

    void HandleShapePressed(Shape shape)
    {
        if (m_messageBoxContainer == null)
        {
            return;
        }

        m_shapesTapped++;

        if (m_shapesTapped < m_handSteps)
        {
            PointHandAtNextShape(shape);
        }
        else if (m_shapesTapped == m_handSteps)
        {
            RemoveHand();
            ShowMessage(TEXT_REACH_FINISH, true);
        }
    }

    /// <summary>
    /// The hand goes to the first shape still standing, skipping pins and the one just tapped,
    /// which is destroyed only at the end of the frame.
    /// </summary>
    void PointHandAtNextShape(Shape tapped = null)
    {
        Shape[] shapes = GetComponentsInChildren<Shape>();

        for (int i = 0; i < shapes.Length; i++)
        {
            if (shapes[i] != tapped && !shapes[i].IsPin())
            {
                m_hand.SetPosition(shapes[i].transform.position);
                return;
            }
        }

        RemoveHand();
    }

    void ShowMessage(string textKey, bool showClose)
    {
        if (m_messageBox == null)
        {
            m_messageBox = Instantiate(m_messageBoxPrefab, m_messageBoxContainer, false);
        }

        m_messageBox.gameObject.SetActive(true);
        m_messageBox.Initialise(TextManager.Get(textKey), showClose, OnMessageClosed);
    }

    void OnMessageClosed()
    {
        m_messageBox.gameObject.SetActive(false);
    }

    void RemoveHand()
    {
        if (m_hand != null)
        {
            Destroy(m_hand.gameObject);
            m_hand = null;
        }
    }

    void RemoveTutorialUI()
    {
        RemoveHand();

        if (m_messageBox != null)
        {
            Destroy(m_messageBox.gameObject);
            m_messageBox = null;
        }
    }
}
