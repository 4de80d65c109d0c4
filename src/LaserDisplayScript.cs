/*
 * Start switches every child mesh to the scene's transparent shader, and Update pulses their alpha
 * between 0.5 and 1 on a cosine with a period of about 1.26 seconds.
 */
using UnityEngine;

public class LaserDisplayScript : MonoBehaviour {
	private MeshRenderer[] renders;

	// Use this for initialization
	void Start () {
		renders = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer render in renders) {
			render.material.shader = GameSceneScript.script.transparent_shader;
		}
	}
	
	// Update is called once per frame
	void Update () {
		float alpha = (Mathf.Cos(Time.time*5)+1f)*0.5f;
		float true_alpha = alpha*0.5f+0.5f;
		foreach (MeshRenderer render in renders) {
			Material mat = render.material;
			Color c = mat.color;
			c.a = true_alpha;
			mat.color = c;
		}
	}
}
