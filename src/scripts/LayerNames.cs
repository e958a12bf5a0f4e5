/*
 * Resolves the HurtPlayer and Pickup layers by name to raycast bit masks or a layer index.
 */
using UnityEngine;

public class LayerNames : MonoBehaviour {
    public const string HURT_LAYER = "HurtPlayer", PICKUP_LAYER = "Pickup";
    /// <summary>
    /// Layer 8, for example, gives the mask 1 &lt;&lt; 8 = 256.
    /// </summary>
    public static LayerMask HURT_LAYER_MASK { get { return 1 << LayerMask.NameToLayer(HURT_LAYER); } }
    public static LayerMask PICKUP_LAYER_MASK { get { return 1 << LayerMask.NameToLayer(PICKUP_LAYER); } }
    public static int PICKUP_LAYER_NUM { get { return LayerMask.NameToLayer(PICKUP_LAYER); } }
}
