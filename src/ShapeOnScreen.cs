using UnityEngine;

public class ShapeOnScreen : MonoBehaviour 
{
    /// <summary>
    /// Shapes entering this trigger are ignored; the handler has no effect.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
    }
}
