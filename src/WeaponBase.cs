using UnityEngine;

/// <summary>
/// One of the player's weapons: ammo, delay and HUD icon; subclasses do the firing.
/// </summary>
public abstract class WeaponBase {
	public WeaponID id;
	public int ammo;
	public float shoot_delay;
	protected CharacterScript character;
	private GameObject hud;
	private bool active;
	
	public WeaponBase(CharacterScript character, GameObject hud) {
		this.character = character;
		this.hud = hud;
		hud.SetActive(false);
	}
	
	public bool is_usable() {
		return ammo > 0;
	}
	
	public bool use() {
		if (ammo <= 0) return false;
		ammo--;
		fire();
		show_ammo();
		return true;
	}
	
	public void activate() {
		active = true;
		hud.SetActive(true);
		show_ammo();
	}
	
	public void deactivate() {
		active = false;
		hud.SetActive(false);
	}
	
	public void add_ammo(int change) {
		ammo += change;
		if (active) show_ammo();
	}
	
	private void show_ammo() {
		character.ammo_label.text = ammo.ToString();
	}
	
	protected abstract void fire();
	
	/// <summary>
	/// Fires a copy of a BulletScript prefab from the shoot point along the facing.
	/// </summary>
	protected void shoot(GameObject prefab) {
		Transform t = character.transform;
		GameObject obj = (GameObject)Object.Instantiate(prefab, character.shoot_point.position, t.rotation);
		if (!obj.rigidbody.isKinematic) {
			obj.rigidbody.velocity = obj.transform.forward*20.0f;
		}
		AudioSource.PlayClipAtPoint(obj.GetComponent<BulletScript>().shoot_sound, t.position);
	}
}
