using UnityEngine;

public class SpringScript : MonoBehaviour {
	public float speed = 20.0f;
	
	/// <summary>
	/// Throws the player along the pad's up once; landing clears last_spring.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		if (other.tag != "Player") return;
		CharacterScript player = other.GetComponent<CharacterScript>();
		if (player.last_spring == this) return;
		player.last_spring = this;
		player.rigidbody.velocity = transform.up*speed;
		player.on_velocity_change();
	}
}
