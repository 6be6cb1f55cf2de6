/*
 * A trigger circle grows from a size set by the exploding shape's area and pushes each rigidbody
 * it overlaps away from its centre, then destroys itself after its lifetime.
 */
using UnityEngine;
using Core.Audio;
using Core.Utils;

[RequireComponent(typeof(CircleCollider2D))]
public class ExplosionVFX : BaseBehaviour {


    private const string BOMB_SFX = "BombSFX";

	private float m_force;
	private float m_lifeTime;
	private float m_area;
	private float m_radius;
	private float m_timer;
	private Vector3 m_initialScale;
	private Vector3 m_targetScale;

	// Use this for initialization
	public void Initialize (float deltaSize, float lifeTime, float force, float area) {
		m_lifeTime = Mathf.Max (lifeTime, Mathf.Epsilon);
		m_area = area;
		// The radius is half the square root of the area: a 4 by 4 rect gives area 16 and radius
		// 2, which is also the starting scale.
		m_radius = Mathf.Sqrt (m_area) * 0.5f;
		m_force = force * m_radius ;
		m_initialScale = Vector3.one * m_radius;
		m_targetScale = m_initialScale + Vector3.one * deltaSize;
		Invoke (Die, lifeTime);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(BOMB_SFX);
	}

	protected override void Update() {
		// Expand according to lifetime.
		transform.localScale = Vector3.Lerp( m_initialScale, m_targetScale, m_timer / m_lifeTime);
		// Update timer
		m_timer += Time.deltaTime;
	}

	private void Die() {
		Destroy (gameObject);
	}

	//Apply force to all shapes in explosion area.
	void OnTriggerStay2D( Collider2D other) {
		Rigidbody2D rb2d = other.gameObject.GetComponent<Rigidbody2D> ();
		if (rb2d != null) {
			Vector2 dir = (Vector2) ((rb2d.transform.position - transform.position) * transform.localScale.x);
			// The distance is clamped to at least the radius, so inside it the impulse peaks at
			// the stored force times mass, and outside it the impulse falls with the square of the
			// distance.
			float dist = Mathf.Max (dir.magnitude, m_radius);
			dir.Normalize ();
			float power = m_force * rb2d.mass * m_radius * m_radius;
			power /= (dist * dist);
			rb2d.AddForce (dir * power, ForceMode2D.Impulse);		
		}
	}
}
