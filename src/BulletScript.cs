/*
 * A projectile that burns down its lifetime each fixed step and moves itself only when kinematic.
 * On its first trigger contact with a solid collider that is not on its own side, it damages what
 * it hit, leaves particles and destroys itself.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour {
	public AudioClip shoot_sound;
	public float damage = 1.0f;
	/// <summary>
	/// Enemy bullets hurt the player; the player's hurt enemies and crates.
	/// </summary>
	public bool hurts_player;
	public float speed = 20.0f;
	public float ttl = 3.0f;
	private bool has_hit;
	
	void FixedUpdate () {
		ttl -= Time.deltaTime;
		if (ttl <= 0) Destroy(gameObject);
		// Kinematic bullets move themselves; others fly by their velocity.
		if (rigidbody.isKinematic) {
			transform.position += transform.forward*speed*Time.deltaTime;
		}
	}
	
	void OnTriggerEnter (Collider other) {
		// has_hit stops a second contact, arriving before the delayed Destroy, from hitting again.
		if (has_hit || other.isTrigger) return;
		GameObject obj = other.gameObject;
		if (obj.tag == (hurts_player ? "Enemy" : "Player")) return;
		has_hit = true;
		if (hurts_player) {
			CharacterScript player = obj.GetComponent<CharacterScript>();
			if (player != null) player.apply_damage(gameObject, damage);
		} else {
			EnemyScript enemy = obj.GetComponent<EnemyScript>();
			if (enemy != null) enemy.apply_damage(gameObject, damage);
			CrateScript crate = obj.GetComponent<CrateScript>();
			if (crate != null) crate.apply_damage(damage);
		}
		GameSceneScript.create_particles(transform.position, 4, new Material[] { renderer.material }, 3.0f, 0.5f);
		Destroy(gameObject);
	}
}
