using UnityEngine;

/// <summary>
/// Sends the level finished event the first time the cup enters the trigger.
/// </summary>
public class Finish : MonoBehaviour {

    /// <summary>
    /// The shared flag means the event fires once in total across both the 2D and 3D triggers.
    /// </summary>
    private bool m_hasTriggered = false;
    void OnTriggerEnter2D(Collider2D other) {
        // Only colliders tagged "Cup" finish the level.
        if(other.tag == "Cup" && !m_hasTriggered) {
            GameplayEvents.SendLevelFinishedEvent();
            m_hasTriggered = true;
        }
    }
    void OnTriggerEnter(Collider other) {
        if(other.tag == "Cup" && !m_hasTriggered) {
            GameplayEvents.SendLevelFinishedEvent();
            m_hasTriggered = true;
        }
    }
}
