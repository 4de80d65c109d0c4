/*
 * Fires the character's rocket prefab, with a delay of 0.6 and no starting ammo.
 */
using UnityEngine;

public class RPGWeapon : WeaponBase {
	public RPGWeapon(CharacterScript character, GameObject hud) : base(character, hud) {
		id = WeaponID.RPG;
		shoot_delay = 0.6f;
	}
	
	protected override void fire() {
		shoot(character.rocket);
	}
}
