/*
 * Deals 100 damage to any player or enemy entering this trigger.
 */
using UnityEngine;

public class KillScript : MonoBehaviour {
	void OnTriggerEnter (Collider other) {
		if (other.tag == "Player") {
			CharacterScript script = other.gameObject.GetComponent<CharacterScript>();
			script.apply_damage(gameObject, 100.0f);
		} else if (other.tag == "Enemy") {
			EnemyScript script = other.gameObject.GetComponent<EnemyScript>();
			script.apply_damage(gameObject, 100.0f);
		}
	}
}
