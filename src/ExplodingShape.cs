/*
 * When this shape dies it spawns an explosion effect beside it, sized from the shape's own rect
 * area and tuned by the game settings' explosion radius, lifetime and force, then runs the base
 * death.
 */
using UnityEngine;
using SpillzServerObjects;

public class ExplodingShape : Shape {
	//Visual effect to spawn when the shape dies.
	[SerializeField]
	private ExplosionVFX m_vfxPrefab;
	private float m_explosionRadius;
	private float m_explosionLifeTime;
	private float m_explosionForce;
	protected override void Die() {
		MakeExplosionVFX();
		base.Die();
	}
	private void MakeExplosionVFX() {
		if(m_vfxPrefab != null) { 
			// The effect is parented to the shape's parent, not to the shape itself, and then
			// moved onto the shape's world position.
			ExplosionVFX vfx = Instantiate(m_vfxPrefab, transform.parent, false);
             vfx.transform.position = transform.position;
            SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
            SpillzGameSettings.GamePlaySettings play = settings.gamePlaySettings;
            m_explosionRadius = play.explosionVFXRadius;
            m_explosionLifeTime = play.explosionVFXLifetime;
            m_explosionForce = play.explosionVFXForce;
            Rect explosionRect =  ((RectTransform)transform).rect;
			vfx.Initialize(m_explosionRadius, m_explosionLifeTime, m_explosionForce, explosionRect.width * explosionRect.height);
		}
	} 
}
