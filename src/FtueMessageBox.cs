/*
 * Fills a tutorial prompt's text, shows or hides its close button and plays a popup sound.
 * Pressing close plays a back sound and runs the stored callback if there is one. The box does not
 * hide itself, so closing it is left to that callback.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Core.Utils;
using Core.Audio;

/// <summary>
/// A prompt to give the player context regarding their 
/// one time tasks in the first level
/// </summary>
public class FtueMessageBox : SpillzBaseBehaviour
{
    [SerializeField]
    private Text m_textBody = null;
    [SerializeField]
    private GameObject m_closeButtonObject = null;

    private const string SFX_MESSAGE_APPEARS = "dialogPopup";
    private const string SFX_CLOSE_MESSAGE = "back";

    private Action m_closedCallback = null;

    public void Initialise(string textBody, bool showClose, Action closedCallback)
    {
        m_textBody.text = textBody;
        m_closedCallback = closedCallback;
        m_closeButtonObject.SetActive(showClose);
        
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_MESSAGE_APPEARS, CHANNEL.UI);
    }

    public void OnClosePress()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_CLOSE_MESSAGE, CHANNEL.UI);

        if(m_closedCallback != null)
        {
            m_closedCallback();
        }
    }
}
