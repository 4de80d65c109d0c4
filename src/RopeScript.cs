using UnityEngine;

/// <summary>
/// A wire whose loose end, brought within reach of its machine, stays plugged there and starts it.
/// </summary>
public class RopeScript : MonoBehaviour {
	public Rigidbody end_joint;
	public MachineScript machine;
	public float reach = 1.5f;
	private Rigidbody plugged;
	private Vector3 plug_pos;
	
	void FixedUpdate () {
		if (plugged != null) {
			plugged.transform.position = plug_pos;
			return;
		}
		if (end_joint == null) return;
		if (Vector3.Distance(end_joint.transform.position, machine.transform.position) >= reach) return;
		plugged = end_joint;
		plug_pos = plugged.transform.position;
		plugged.isKinematic = true;
		// The player lets go once end_joint is null (CharacterScript.update_joint).
		end_joint = null;
		machine.activate();
	}
}
