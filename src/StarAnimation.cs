using Core.Utils;
using UnityEngine;

public class StarAnimation : BaseBehaviour
{
    [SerializeField]
    private StarsWidget m_starsWidget;

    [SerializeField]
    private int m_starID;

    public void AnimEventOnFinish()
    {
        // Called from an animation event; m_starID must match the star index that StarsWidget
        // expects.
        m_starsWidget.OnStarFinished(m_starID);
    }
}
