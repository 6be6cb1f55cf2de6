/*
 * Plays the tutorial hand's animations through the shared animator: a take-go prompt that reports
 * back through its callback when it is done, and the FTUE and spout loops. SetPosition moves the
 * child hand object, not this widget's own transform.
 */
using System;
using UnityEngine;

public class FtueHand : SpillzBaseBehaviour
{
    private const string ANIM_STARTSTATE = "StartState";
    private const string ANIM_TAKEGOPROMPT = "TakeGoPrompt";
    private const string ANIM_FTUELOOP = "FtueLoop";
    private const string ANIM_SPOUTLOOP = "SpoutLoop";

    [SerializeField]
    private GameObject
        m_hand = null;

    public void ShowAsTakeGoPrompt(Action finished)
    {         
        m_uiAnimator.PlayAnimation(ANIM_TAKEGOPROMPT, finished);
    }

    public void ShowAsFTUELoop()
    {
        m_uiAnimator.PlayAnimation(ANIM_FTUELOOP);
    }

    public void PlaySpoutAnim()
    {
        m_uiAnimator.PlayAnimation(ANIM_SPOUTLOOP);
    }

    public void SetPosition(Vector3 position)
    {
        m_hand.transform.position = position;
    }
}
