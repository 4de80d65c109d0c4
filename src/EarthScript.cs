/*
 * Turns the object around its renderer's bounds centre on a slightly tilted axis at 5 degrees per
 * second. It shrinks linearly to nothing over 50 seconds, since the scale factor is 1 - 0.02 t
 * clamped at 0.
 */
using UnityEngine;

public class EarthScript : MonoBehaviour
{
    private Vector3 start_scale;
    private float time_passed;

    void Start()
    {
        start_scale = transform.localScale;
        time_passed = 0f;
    }

    void Update()
    {
        transform.RotateAround(renderer.bounds.center, new Vector3(-0.1f, -1, 0), Time.deltaTime * 5f);
        float p = Mathf.Max(0f, 1f - (time_passed * 0.02f));
        transform.localScale = start_scale * p;
        time_passed += Time.deltaTime;
    }
}
