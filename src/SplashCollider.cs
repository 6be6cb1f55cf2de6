using UnityEngine;
public class SplashCollider : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects tagged exactly "Ball" are destroyed.
        if (other.gameObject.tag == "Ball")
        {
            Destroy(other.gameObject);
        }
    }
}
