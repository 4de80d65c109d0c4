/*
 * A breakable crate. apply_damage subtracts health and plays a hit effect while the crate
 * survives. At zero or below it shatters through GameSceneScript.explode, releases its content and
 * destroys itself. A disabled component ignores damage, which DialogZoneScript relies on until its
 * dialogue fires.
 */
using UnityEngine;

public class CrateScript : MonoBehaviour
{
    public GameObject[] content;
    public AudioClip destroy_sound;
    public AudioClip hit_sound;
    public float health = 2f;
    public bool permanence;
    private AnimateScript anim;

    void Start()
    {
        anim = GetComponent<AnimateScript>();
        anim.set("Stopped");
    }

    public void apply_damage(float damage)
    {
        if (!enabled)
        {
            return;
        }

        health -= damage;

        if (health <= 0f)
        {
            Vector3 pos = transform.position;
            AudioSource.PlayClipAtPoint(destroy_sound, pos);

            GameSceneScript.explode(anim.current, anim.get_meta(), 15f, 2f, permanence);

            foreach (GameObject item in content)
            {
                // Inactive content is switched on where it stands; active content is treated as a
                // template and copied within 0.75 units of the crate.
                if (!item.activeSelf)
                {
                    item.SetActive(true);
                }
                else
                {
                    Instantiate(item, pos + Random.insideUnitSphere * 0.75f, item.transform.rotation);
                }
            }
            enabled = false; // Destroy waits for the frame's end; a second hit this frame does nothing
            Destroy(gameObject);
        }
        else
        {
            AudioSource.PlayClipAtPoint(hit_sound, transform.position);
            anim.show_hit();
        }
    }
}
