using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start panel of the daily challenge; its press starts the play and the clock.
/// </summary>
public class DailyChallengeStart : BaseBehaviour
{
    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private Text m_instructions = null;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_title.text = TextManager.Get("DailyChallenge.StartTitle");
        m_instructions.text = TextManager.Get("DailyChallenge.Instructions");
    }

    public void OnStartPressed()
    {
        gameObject.GetComponentInParent<GameplayScreen>().StarReqClicked();
    }
}
