using UnityEngine;

/// <summary>
/// Base of the screens that show the player's XP bar.
/// </summary>
public class XPBarScreen : UI.Screen
{
    [SerializeField]
    protected XPBar m_XPBarGO;

    public void HideXPBar(bool hide)
    {
        m_XPBarGO.gameObject.SetActive(!hide);
    }
}
