using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the active cup of a mode and steps through the mode's cups. A chosen cup is equipped,
/// becomes the mode's active cup and the level manager's current cup, and the delegate is told.
/// </summary>
public class CupSelectionWidget : BaseBehaviour
{
    public interface IDelegate
    {
        void CupSelectionChanged();
    }

    [SerializeField]
    private Text m_cupName = null;
    [SerializeField]
    private Image m_cupIcon = null;

    private Cup[] m_cups;
    private int m_activeCupIndex;
    private bool m_isAR;
    private bool m_isEndless;
    private IDelegate m_delegate;
    private bool m_refreshPending;

    public void Initialise(bool isAR, bool isEndless, IDelegate cupDelegate)
    {
        m_isAR = isAR;
        m_isEndless = isEndless;
        m_delegate = cupDelegate;
        CupPurchased();
    }

    /// <summary>
    /// Reads the mode's cups again, so a cup just bought is among them, and shows the active one,
    /// equipped as the level manager's current cup, so the mode plays the cup it shows.
    /// </summary>
    public void CupPurchased()
    {
        m_cups = MonoSingleton<LevelManager>.Instance.GetCups(m_isAR);
        string activeCupId = SpillzSaveManager.Instance.GetActiveCup(m_isAR, m_isEndless);
        m_activeCupIndex = 0;
        for (int i = 0; i < m_cups.Length; i++)
        {
            if (m_cups[i].Identifier == activeCupId)
            {
                m_activeCupIndex = i;
            }
        }
        MonoSingleton<InventoryItemThemeManager>.Instance.EquipItem(m_cups[m_activeCupIndex].GetDetails());
        MonoSingleton<LevelManager>.Instance.SetCurrentCup(m_cups[m_activeCupIndex]);
        ShowActiveCup();
    }

    /// <summary>
    /// Shown again (back from the customise screen), it shows the cup chosen meanwhile, on the next
    /// frame, once the screen beneath has taken it.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        m_refreshPending = m_cups != null;
    }

    protected override void Update()
    {
        base.Update();
        if (m_refreshPending)
        {
            m_refreshPending = false;
            CupPurchased();
        }
    }

    public int GetActiveCupIndex()
    {
        return m_activeCupIndex;
    }

    public void OnNextCupPressed()
    {
        SelectCup((m_activeCupIndex + 1) % m_cups.Length);
    }

    public void OnPreviousCupPressed()
    {
        SelectCup((m_activeCupIndex + m_cups.Length - 1) % m_cups.Length);
    }

    void SelectCup(int index)
    {
        m_activeCupIndex = index;
        Cup cup = m_cups[index];
        MonoSingleton<InventoryItemThemeManager>.Instance.EquipItem(cup.GetDetails());
        MonoSingleton<LevelManager>.Instance.SetCurrentCup(cup);
        SpillzSaveManager.Instance.SetActiveCup(m_isAR, m_isEndless, cup.Identifier);
        ShowActiveCup();
        m_delegate.CupSelectionChanged();
    }

    void ShowActiveCup()
    {
        SpillzInventoryItemAccessor details = m_cups[m_activeCupIndex].GetDetails();
        m_cupName.text = TextManager.Get(details.localisationKey);
        m_cupIcon.sprite = details.displayImage;
    }
}
