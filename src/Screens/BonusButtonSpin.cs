using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bonus spin button of endless; its press is GameplayScreen.OnBonusSpinPressed.
/// </summary>
public class BonusButtonSpin : BaseBehaviour
{
    [SerializeField]
    private GameObject m_videoIcon = null;
    [SerializeField]
    private Text m_label = null;

    /// <summary>
    /// The video icon shows that the spin costs a rewarded video.
    /// </summary>
    public void ShowVideoIcon(bool show)
    {
        m_videoIcon.SetActive(show);
        m_label.text = TextManager.Get(show ? "BonusSpin.Video" : "BonusSpin.Free");
    }
}
