/*
 * Fills the daily challenge history popup once, in Start, from saved data: a best rank and the
 * values saved under top_5, top_10, top_100 and top_1000. Each value is shown as a number, or as a
 * dash when nothing was saved.
 */
using UnityEngine;
using Core.Localisation;
using UnityEngine.UI;
using Core.Utils;

public class PopupDailyChallengeHistory : Core.Utils.PopupBase
{
    public const string PREFAB_NAME = "Prefabs/Popups/PopupDailyChallengeHistory";

    [SerializeField]
    Text m_bestRank;
    [SerializeField]
    Text m_top5;
    [SerializeField]
    Text m_top10;
    [SerializeField]
    Text m_top100;
    [SerializeField]
    Text m_top1000;
    protected override void Start()
    {
        base.Start();

        // -1 is the default returned for a missing key, so a missing key and a stored -1 both show
        // "-"; for example, best_rank 42 shows "42".
        int bestRank = SaveDataManager.GetInt("best_rank", -1);
        m_bestRank.text = (bestRank == -1) ? "-" : bestRank.ToString();

        int top = SaveDataManager.GetInt("top_5", -1);
        m_top5.text = (top == -1) ? "-" : top.ToString();

        top = SaveDataManager.GetInt("top_10", -1);
        m_top10.text = (top == -1) ? "-" : top.ToString();

        top = SaveDataManager.GetInt("top_100", -1);
        m_top100.text = (top == -1) ? "-" : top.ToString();

        top = SaveDataManager.GetInt("top_1000", -1);
        m_top1000.text = (top == -1) ? "-" : top.ToString();
    }
    public void ClosePopup()
    {
        Close();
    }
}
