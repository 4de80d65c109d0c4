/*
 * Starts with 30 rounds and the character's shoot delay, and fires copies of its bullet prefab.
 */
using UnityEngine;

public class GunWeapon : WeaponBase {
	public GunWeapon(CharacterScript character, GameObject hud) : base(character, hud) {
		id = WeaponID.Gun;
		ammo = 30;
		shoot_delay = CharacterScript.shoot_delay;
	}
	
	protected override void fire() {
		shoot(character.bullet.gameObject);
	}
}
