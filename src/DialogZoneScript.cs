/*
 * A trigger that plays its dialogue the first time the player enters. It keeps its crates disabled
 * from Start, so they ignore damage until that dialogue fires.
 */
using System;
using UnityEngine;

public class DialogZoneScript : MonoBehaviour
{
    public DialogType[] dialog;
    public CrateScript[] crates;

    [NonSerialized]
    public bool fired;

    void Start()
    {
        foreach (CrateScript item in crates)
        {
            item.enabled = false;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (fired)
        {
            return;
        }

        GameObject obj = other.gameObject;
        if (obj.tag != "Player")
        {
            return;
        }

        DialogScript.show_text(dialog);
        fired = true;

        foreach (CrateScript item in crates)
        {
            item.enabled = true;
        }
    }
}
