/*
 * Once the popup animation ends, pauses the background loop channel and freezes game time.
 */
using Core.Audio;
using Core.Utils;

using UnityEngine;

public class PausePopUp : MonoBehaviour
{
    public void OnAnimationFinished()
    {
        AudioManager.Instance.PauseChannel(CHANNEL.BGM_LOOP);
        Time.timeScale = 0;
    }
}
