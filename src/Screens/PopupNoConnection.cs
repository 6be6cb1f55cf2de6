using Core.Localisation;
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player that the action needs a connection.
/// </summary>
public class PopupNoConnection : PopupBase
{
    [SerializeField]
    private Text m_message = null;

    protected override void OnEnable()
    {
        base.OnEnable();
        m_message.text = TextManager.Get("PopUpNoConnection.Message");
    }

    /// <summary>
    /// A copy that ShowPopup put on the canvas is closed; one kept in a screen (the start screen's)
    /// is only hidden, to be shown again.
    /// </summary>
    public void OnOkPressed()
    {
        if (transform.parent == MonoSingleton<ScreenManager>.Instance.GetCanvas().transform)
        {
            Close();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
