// Stand-in for the Unity engine: rays against sphere colliders, and the layer table.
using System;

namespace UnityEngine {
    public struct RaycastHit {
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public struct LayerMask {
        public int value;
        public static string[] names = new string[32]; // filled by the host

        public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public static class Physics {
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, distance, layerMask);
        }

        // The nearest collider in play on the mask within distance; one that holds the origin is not hit, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) {
            hit = new RaycastHit();
            direction = direction * (1 / MathF.Sqrt(Dot(direction, direction)));

            foreach(GameObject o in Engine.objects) {
                Collider c = o.GetComponent<Collider>();
                if(c == null || !o.Alive || (layerMask & 1 << o.layer) == 0)
                    continue;

                float r = Radius(o.transform);
                Vector3 toCenter = o.transform.position - origin;
                float along = Dot(toCenter, direction), apart = Dot(toCenter, toCenter) - along * along;
                if(Dot(toCenter, toCenter) < r * r || apart > r * r)
                    continue;

                float at = along - MathF.Sqrt(r * r - apart);
                if(at >= 0 && at <= distance) {
                    distance = at;
                    hit.collider = c;
                }
            }

            return hit.collider != null;
        }

        /// <summary>
        /// Unity also needs a Rigidbody on one of the two before a trigger fires. The overlap test
        /// here asks for none.
        /// </summary>
        internal static bool Overlap(Collider a, Collider b) {
            Vector3 apart = a.transform.position - b.transform.position;
            float reach = Radius(a.transform) + Radius(b.transform);
            return Dot(apart, apart) < reach * reach;
        }

        private static float Radius(Transform t) { return MathF.Max(t.localScale.x, MathF.Max(t.localScale.y, t.localScale.z)) / 2; }
        private static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    }
}
