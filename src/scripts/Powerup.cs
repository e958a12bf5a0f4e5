/*
 * Base for collectables; DoPower does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class Powerup : MonoBehaviour {
    public virtual void DoPower() { }
}
