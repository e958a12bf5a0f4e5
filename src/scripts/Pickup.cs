/*
 * On spawn, logs a warning when a two-unit ray through the pickup hits a hurt-layer object; the
 * pickup stays where it is.
 */
using System.Collections;
using UnityEngine;

public class Pickup : MonoBehaviour {
    private void Awake() {
        StartCoroutine(FindFreeSpace());
    }

    private IEnumerator FindFreeSpace() {
        if(Physics.Raycast(transform.position + transform.forward, transform.forward * -1, 2f, LayerNames.HURT_LAYER_MASK))
            Debug.LogWarning("Appeared on some other stuff", this);

        yield return null;
    }
}
