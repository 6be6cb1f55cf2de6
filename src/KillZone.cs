/*
 * Clears out objects that leave this 2D trigger area: balls are destroyed, and shapes run
 * KillShape.
 */
using UnityEngine;

public class KillZone : MonoBehaviour
{
    void OnTriggerExit2D(Collider2D other)
    {
        var ball = other.gameObject.GetComponent<Ball>();
        if (ball)
        {
            Destroy(ball.gameObject);
            // Returning here stops a ball from also being checked as a shape.
            return;
        }

        var shape = other.gameObject.GetComponent<Shape>();
        if (shape)
        {
            shape.KillShape();
        }
    }
}
