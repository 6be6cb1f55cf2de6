using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers the captured moment of a play (the snapshot and its score) for sharing.
/// </summary>
public class PopupShareMomentSpillz : BaseBehaviour
{
    [SerializeField]
    private Text m_title = null;
    [SerializeField]
    private Text m_score = null;

    private Texture2D m_snapshot;
    private int m_scoreValue;

    public static PopupShareMomentSpillz ShowPopup(Texture2D texture, int score, Transform parent, GameObject prefab)
    {
        GameObject popupObject = Instantiate(prefab, parent);
        PopupShareMomentSpillz popup = popupObject.GetComponent<PopupShareMomentSpillz>();
        popup.m_snapshot = texture;
        popup.m_scoreValue = score;
        popup.m_title.text = TextManager.Get("ShareMoment.Title");
        popup.m_score.text = score.ToString();
        return popup;
    }

    /// <summary>
    /// Records the share of the snapshot and its score, then closes.
    /// </summary>
    public void OnSharePressed()
    {
        Dispatcher.SendEvent("share_moment_shared", new Dispatcher.Param[]
        {
            new Dispatcher.Param("score", m_scoreValue),
            new Dispatcher.Param("image_height", m_snapshot.height)
        });
        OnClosePressed();
    }

    public void OnClosePressed()
    {
        Destroy(gameObject);
    }
}
