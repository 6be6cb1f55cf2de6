/*
 * Daily challenge invitation popup whose go button starts today's challenge through
 * DailyChallenges, then closes itself.
 */
using UnityEngine;


public class PopUpDailyChallenge : Core.Utils.PopupBase
{
    public const string PREFAB_NAME = "Prefabs/Popups/PopUpDailyChallenge";

    public void OnGoNowPressed()
    {
        Core.Utils.MonoSingleton<DailyChallenges>.Instance.PlayTodaysChallenge();
        Close();
    }
    public void ClosePopup()
    {
        Close();
    }
}
