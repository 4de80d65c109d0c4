using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Voxel frame animation: each child whose children carry VoxelData is an animation named by its
/// state, and those children are its frames in order; only the frame shown is active.
/// </summary>
public class AnimateScript : MonoBehaviour {
	public float frame_time = 0.1f;
	private const float hit_time = 0.1f;
	[System.NonSerialized]
	public string anim_name;
	[System.NonSerialized]
	public int animation_index;
	[System.NonSerialized]
	public GameObject current;
	private Dictionary<string, Transform> animations = new Dictionary<string, Transform>();
	private List<Renderer> renders = new List<Renderer>();
	private List<Material> materials = new List<Material>();
	private Transform frames;
	private float time;
	
	// Gathered in Awake, since other scripts call set in their Start.
	void Awake () {
		anim_name = null;
		current = null;
		foreach (Transform child in transform) {
			if (child.childCount == 0 || child.GetChild(0).GetComponent<VoxelData>() == null) continue;
			animations[child.name] = child;
			foreach (Transform frame in child) {
				frame.gameObject.SetActive(false);
				renders.Add(frame.renderer);
				materials.Add(frame.renderer.sharedMaterial);
			}
		}
	}
	
	public void set(string name) {
		Transform t;
		if (name == anim_name || !animations.TryGetValue(name, out t)) return;
		anim_name = name;
		frames = t;
		time = 0;
		show(0);
	}
	
	private void show(int index) {
		if (current != null) current.SetActive(false);
		animation_index = index;
		current = frames.GetChild(index).gameObject;
		current.SetActive(true);
	}
	
	public VoxelData get_meta() {
		return current.GetComponent<VoxelData>();
	}
	
	public void show_hit() {
		StartCoroutine(flash());
	}
	
	private IEnumerator flash() {
		foreach (Renderer r in renders) {
			r.sharedMaterial = GameSceneScript.script.flash_material;
		}
		yield return new WaitForSeconds(hit_time);
		for (int i = 0; i < renders.Count; i++) {
			renders[i].sharedMaterial = materials[i];
		}
	}
	
	void Update () {
		if (frames == null) return;
		time += Time.deltaTime;
		if (time < frame_time) return;
		time -= frame_time;
		show((animation_index+1) % frames.childCount);
	}
}
