/*
 * Spawns enemies in waves from a list of entries. In normal mode, once the player is within 50
 * units and any dialog or no-ammo gate allows it, the generator starts the wave matching
 * GameSceneScript.current_wave each time that number changes. A looping entry instead repeats
 * whenever every enemy it spawned is gone. The start_wave coroutine counts itself in the static
 * in_generate, which holds off the scene's wave advance. Dynamic generators start waves only
 * through start_dynamic_wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WaveData {
	public int wave;
	public bool loop;
	public GameObject enemy;
	public int count = 5;
}

public class GeneratorScript : MonoBehaviour {
	
	[System.NonSerialized]
	public static int in_generate = 0;
	
	public List<WaveData> waves;
	private bool in_create = false;
	private int loop_wave = -1;
	private List<GameObject> loop_wait = new List<GameObject>();
	private int current_wave = -1;
	public bool is_dynamic;
	public AudioClip generate_sound;
	public DialogZoneScript after_dialog;
	public bool on_no_ammo;
	
	private Animator animator;
	// Use this for initialization
	void Start () {
		animator = GetComponentInChildren<Animator>();
	}
	
	private IEnumerator start_wave(int wave) {
		in_create = true;
		in_generate ++;
		foreach (WaveData data in waves) {
			if (data.wave != wave) continue;
			// Each matching entry waits 3 seconds, so entries sharing a wave number spawn 3
			// seconds apart.
			yield return new WaitForSeconds(3.0f);
			if (animator) {
				animator.enabled = true;
				animator.Play("Generate");
			}
			for (int i = 0; i < data.count; i ++) {
				Vector3 enemy_pos = transform.position + 
							transform.up*3.0f;
				enemy_pos += Random.insideUnitSphere;
				var obj = 
					(GameObject)Instantiate(data.enemy, 
						enemy_pos, 
						Quaternion.identity);
				Rigidbody rb = obj.rigidbody;
				
				// Enemies are launched along the generator's down axis at 25 units per second.
				rb.velocity = -transform.up*25.0f;
				if (data.loop) {
					loop_wait.Add(obj);
				}
			}
			if (generate_sound) {
				AudioSource.PlayClipAtPoint(generate_sound, transform.position);
			}
			if (data.loop) {
				loop_wave = wave;
			}
		}
		in_create = false;
		in_generate --;
	}
	
	public void start_dynamic_wave(int wave) {
		StartCoroutine(start_wave(wave));
	}
	
	// Update is called once per frame
	void Update () {
		if (animator && animator.enabled && !animator.IsInTransition(0)) {
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("Empty")) {
				// The animator stays off until the next wave plays "Generate".
				animator.enabled = false;
			}
		}
		
		if (is_dynamic) return;
		if (after_dialog && !after_dialog.fired) {
			return;	
		}
		CharacterScript char_script = CharacterScript.current;
		if (on_no_ammo) {
			if (char_script.has_ammo()) {
				return;
			}
		}
		float dist = Vector3.Distance(transform.position, char_script.transform.position);
		if (dist >= 50.0f) return;
		
		if (loop_wave != -1) {
			if (in_create) return;
			foreach (GameObject enemy in loop_wait) {
				// Destroyed Unity objects compare equal to null, so only survivors block the
				// repeat.
				if (enemy != null) return;
			}
			loop_wait.Clear();
			StartCoroutine(start_wave(loop_wave));
		} else {
			if (GameSceneScript.current_wave != current_wave) {
				current_wave = GameSceneScript.current_wave;	
				StartCoroutine(start_wave(current_wave));
			}
		}
	}
}
