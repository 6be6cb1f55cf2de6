using UnityEngine;

public class ShapeOffScreen : MonoBehaviour
{
    void OnTriggerExit2D(Collider2D other)
    {
        Shape shape = other.gameObject.GetComponent<Shape>();

        if (shape)
        {
            Vector3 direction = (other.gameObject.transform.position - gameObject.transform.position).normalized;

            // Only shapes leaving above this trigger are killed; those leaving below survive.
            if(direction.y > 0.0f)
            {
                shape.KillShape();
            }
        }
    }
}
