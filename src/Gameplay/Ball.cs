using SpillzServerObjects;
using UnityEngine;

/// <summary>
/// A ball spilled from the cup; the physics body does the rest.
/// </summary>
public class Ball : MonoBehaviour
{
    /// <summary>
    /// The difficulty level in force (Cup.GetDifficulty) gives the ball its bounciness.
    /// </summary>
    void Start()
    {
        SpillzGameSettings.DifficultySettings.SingleDifficultySetting difficulty = Cup.GetDifficulty();
        if (difficulty != null)
        {
            PhysicsMaterial2D material = new PhysicsMaterial2D();
            material.bounciness = difficulty.bounciness;
            GetComponent<Collider2D>().sharedMaterial = material;
        }
    }

    /// <summary>
    /// Changes the ball's velocity by the given amount at once, whatever its mass.
    /// </summary>
    public void AddVelocity2D(Vector2 velocity)
    {
        Rigidbody2D body = GetComponent<Rigidbody2D>();
        if (body != null)
        {
            body.AddForce(velocity * body.mass, ForceMode2D.Impulse);
        }
    }
}
