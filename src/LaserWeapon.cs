using UnityEngine;

public class LaserWeapon : WeaponBase {
	private const float damage = 3.0f;
	
	public LaserWeapon(CharacterScript character, GameObject hud) : base(character, hud) {
		id = WeaponID.Laser;
		shoot_delay = 0.5f;
	}
	
	/// <summary>
	/// Shows a beam and hurts the first enemy or crate on the ray along the facing.
	/// </summary>
	protected override void fire() {
		Transform t = character.transform;
		Vector3 origin = character.shoot_point.position;
		Object.Instantiate(character.laser_beam, origin, t.rotation);
		RaycastHit hit;
		if (!Physics.Raycast(origin, t.forward, out hit)) return;
		GameObject obj = hit.collider.gameObject;
		EnemyScript enemy = obj.GetComponent<EnemyScript>();
		if (enemy != null) enemy.apply_damage(character.gameObject, damage);
		CrateScript crate = obj.GetComponent<CrateScript>();
		if (crate != null) crate.apply_damage(damage);
	}
}
