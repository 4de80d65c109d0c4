using UnityEngine;

/// <summary>
/// Follows the player at its starting offset, or a target point for a while, plus a shake.
/// </summary>
public class CameraScript : MonoBehaviour {
	private static CameraScript script;
	private Transform player;
	private Vector3 offset;
	private Vector3 shake;
	private Vector3 target;
	private float target_time;
	
	// Awake, not Start: GameSceneScript.Start may move the player to a checkpoint first.
	void Awake () {
		script = this;
		player = GameObject.FindWithTag("Player").transform;
		offset = transform.position - player.position;
	}
	
	public void set_shake(Vector3 v) {
		shake = v;
	}
	
	public static void set_target(Vector3 position, float seconds) {
		script.target = position;
		script.target_time = seconds;
	}
	
	public static void reset() {
		script.target_time = 0;
		script.LateUpdate();
	}
	
	void LateUpdate () {
		target_time -= Time.deltaTime;
		Vector3 pos = target_time > 0 ? target : player.position;
		transform.position = pos + offset + shake;
	}
}
