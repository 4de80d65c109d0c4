/*
 * Keeps a particle effect in step with is_activated. Activating also enables every pad, while
 * deactivating leaves the pads as they are.
 */
using UnityEngine;

public class MachineScript : MonoBehaviour {
	
	public bool is_activated;
	private ParticleSystem particles;
	public GameObject[] pads;
	// Use this for initialization
	void Start () {
		particles = GetComponentInChildren<ParticleSystem>();
		if (is_activated) {
			activate();
		} else {
			deactivate();
		}
	}
	
	public void deactivate() {
		is_activated = false;
		particles.Stop();			
	}
	
	public void activate() {
		is_activated = true;
		particles.Play();		
		foreach (GameObject pad in pads) {
			pad.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
