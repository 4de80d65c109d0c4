using UnityEngine;

public class ListenerScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Transform parent = transform.parent;
		// Unparented briefly so the facing is set in world space, then reattached.
		transform.parent = null;
		
		Vector3 dir = Camera.main.transform.TransformDirection(Vector3.forward);
		// Faces the camera's horizontal forward, ignoring its pitch.
		dir.y = 0;
		transform.LookAt(transform.position + dir);
		transform.parent = parent;
	}
}
