/// <summary>
/// The three weapon kinds, set on weapons and on drops.
/// </summary>
public enum WeaponID {
	Gun,
	Laser,
	RPG
}
