/*
 * Tints a plane's material by event. Flash takes the colour at the FlashEvent's index in
 * flashColors, so the array needs one entry per value, in declaration order. Fade then steps the
 * alpha up by 0.05 to 0.5 and back down to zero, waiting about 0.01 s per step.
 */
using System.Collections;
using UnityEngine;

public enum FlashEvent { GOT_APPLE, GOT_POWERUP, USED_SHIELD, CRASHED }

public class FlashPlane : MonoBehaviour {
    public static FlashPlane me;
    public Color[] flashColors;
    private Material mat;
    private float waitTime = 0.01f;
    private bool done = true;

    private void Awake() {
        me = this;
        mat = renderer.material;
    }

    public static void Flash(FlashEvent flashEvent) {
        me.mat.color = me.flashColors[(int)flashEvent];
        me.StartCoroutine(me.Fade());
    }

    public IEnumerator Fade() {
        // A Fade started mid-flash only logs a warning, but Flash has already swapped in its new
        // colour.
        if(done) {
            done = false;

            while(mat.color.a < 0.5f) {
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, mat.color.a + 0.05f);
                yield return new WaitForSeconds(waitTime);
            }

            while(mat.color.a > 0.0f) {
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, mat.color.a - 0.05f);
                yield return new WaitForSeconds(waitTime);
            }

            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 0.0f);

            done = true;
            Debug.Log("Finished flash, alpha: " + mat.color.a);
        }
        else
            Debug.LogWarning("Already fading", this);
    }
}
