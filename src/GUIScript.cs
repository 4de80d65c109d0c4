using UnityEngine;

/// <summary>
/// Empty hooks.
/// </summary>
public class GUIScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnGUI () {
	
	}
}
