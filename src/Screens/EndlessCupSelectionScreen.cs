/*
 * Sets up the endless, non-AR cup picker with this screen as its delegate, and keeps the
 * best-score label in step with the saved active cup. Play replaces this screen with the gameplay
 * screen and loads an endless level for the widget's cup.
 */
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opened by the start screen's endless button: the player picks the cup, sees its endless best
/// and starts an endless run on the gameplay screen.
/// </summary>
public class EndlessCupSelectionScreen : UI.Screen, CupSelectionWidget.IDelegate
{
    [SerializeField]
    private CupSelectionWidget m_cupSelectionWidget = null;
    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private Text m_highScore = null;

    protected override void Start()
    {
        base.Start();
        m_title.text = TextManager.Get("EndlessCupSelection.Title");
        m_cupSelectionWidget.Initialise(false, true, this);
        // Called once here because the widget tells its delegate only about later presses, not
        // about its first setup.
        CupSelectionChanged();
    }

    public void CupSelectionChanged()
    {
        // SelectCup saves the new active cup before telling the delegate, so this already reads
        // the cup just chosen.
        string cupId = SpillzSaveManager.Instance.GetActiveCup(false, true);
        m_highScore.text = string.Format(TextManager.Get("EndlessCupSelection.Best"), SpillzSaveManager.Instance.GetEndlessScore(cupId));
    }

    public void OnPlayPressed()
    {
        GameplayScreen gameplayScreen = (GameplayScreen)SpillzScreenManager.ReplaceScreen(ScreenID.GAMEPLAY_SCREEN, false);
        LevelManager levelManager = MonoSingleton<LevelManager>.Instance;
        // The index counts within the non-AR cups the widget read. It is set before
        // LoadEndlessLevel runs.
        levelManager.SetCurrentCupIndex(m_cupSelectionWidget.GetActiveCupIndex());
        gameplayScreen.Configure(levelManager.LoadEndlessLevel(), false, true);
    }

    public void OnBackPressed()
    {
        SpillzScreenManager.ReplaceScreen(ScreenID.START_SCREEN, false);
    }
}
