/*
 * A door that opens once, when its machine is activated or the current wave equals end_wave,
 * panning the camera to itself and playing its child animation. When the player enters its
 * trigger, it hands next to GameSceneScript.set_next, or loads the following level if next is
 * unset.
 */
using UnityEngine;

public class DoorScript : MonoBehaviour
{
    public Transform next;
    public MachineScript machine;
    public int end_wave = -1;
    private bool is_open;

    void Update()
    {
        if (is_open)
        {
            return;
        }

        if (machine && machine.is_activated)
        {
            open();
            return;
        }

        if (GameSceneScript.current_wave == end_wave)
        {
            open();
            return;
        }
    }

    private void open()
    {
        CameraScript.set_target(transform.position, 3);
        is_open = true;
        audio.PlayOneShot(GameSceneScript.script.finish_sound);

        var anim = gameObject.GetComponentInChildren<Animation>();
        anim.Play();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag != "Player")
        {
            return;
        }

        if (next == null)
        {
            Application.LoadLevel(Application.loadedLevel + 1);
            return;
        }

        GameSceneScript.set_next(next);
    }
}
