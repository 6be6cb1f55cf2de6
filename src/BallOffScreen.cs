/*
 * Destroys any Ball whose collider leaves this 2D trigger and ignores every other collider.
 */
using UnityEngine;

public class BallOffScreen : MonoBehaviour
{
    private void OnTriggerExit2D(Collider2D other)
    {
        Ball ball = other.gameObject.GetComponent<Ball>();

        if (ball)
        {
            Destroy(ball.gameObject);
        }
    }
}
