/*
 * Fades a beam over ttl seconds while thinning it and stretching it along z by 150 units per
 * second, then destroys it.
 */
using UnityEngine;

public class LaserScript : MonoBehaviour {
	public float ttl = 0.5f;
	private float current_ttl;
	private MeshRenderer[] renders;
	// Use this for initialization
	void Start () {
		current_ttl = ttl;
		renders = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer render in renders) {
			render.material.shader = GameSceneScript.script.transparent_shader;
		}
	}
	// Update is called once per frame
	void Update () {
		current_ttl -= Time.deltaTime;
		if (current_ttl <= 0) {
			Destroy(gameObject);
			return;
		}
		// Halfway through a 0.5-second ttl, alpha is 0.5 and width is 0.2.
		float alpha = current_ttl/ttl;
		float scale = alpha*0.4f;
		Vector3 local_scale = transform.localScale;
		transform.localScale = new Vector3(scale, scale, local_scale.z+150f*Time.deltaTime);
		foreach (MeshRenderer render in renders) {
			Material mat = render.material;
			Color c = mat.color;
			c.a = alpha;
			mat.color = c;
		}
	}
}
