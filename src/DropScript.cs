/*
 * A pickup: when the player touches it, it adds ammo of drop_type (which may switch weapon), shows
 * the pickup flash and destroys itself.
 */
using UnityEngine;

public class DropScript : MonoBehaviour
{
    public int ammo;
    public WeaponID drop_type = WeaponID.Laser;

    void Start()
    {

    }

    void OnCollisionEnter(Collision col)
    {
        GameObject obj = col.gameObject;
        if (obj.tag != "Player")
        {
            return;
        }

        var chr = obj.GetComponent<CharacterScript>();
        chr.add_ammo(ammo, drop_type);
        chr.show_heal(false);
        Destroy(gameObject);
    }

    void Update()
    {

    }
}
