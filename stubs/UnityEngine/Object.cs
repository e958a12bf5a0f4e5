// Stand-in for the Unity engine: scene objects and their components, only the members the scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        // Copies a GameObject with its components; the copy is in play even when the original is kept out of it.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            GameObject source = (GameObject)original, copy = new GameObject(source.name + "(Clone)");
            copy.layer = source.layer;
            // Only the object's own components are copied, and shallowly. Children are left
            // behind, and fields pointing into the original still point there. Unity copies the
            // children and repoints those fields.
            foreach(Component c in source.components)
                if(!(c is Transform))
                    copy.Add((Component)c.MemberwiseClone());
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = source.transform.localScale;
            return copy;
        }

        public static void Destroy(Object obj) {
            // In this stub the object counts as gone at once, not at the end of the frame as in
            // Unity. A destroyed component is only flagged, so its object keeps getting messages.
            obj.destroyed = true;
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool active = true;
        public int layer;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal bool Alive { get { return active && !destroyed; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : Component {
            foreach(Component c in components)
                if(c is T found)
                    return found;
            return null;
        }

        public T AddComponent<T>() where T : Component, new() {
            T c = new T();
            Add(c);
            return c;
        }

        internal void Add(Component c) {
            c.gameObject = this;
            components.Add(c);
        }

        // This object and every object whose parent chain leads to it.
        public void SetActiveRecursively(bool state) {
            foreach(GameObject o in Engine.objects)
                for(Transform t = o.transform; t != null; t = t.parent)
                    if(t == transform) {
                        o.active = state;
                        break;
                    }
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    // Positions are world positions: parent only links the objects.
    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent;
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) {
            Engine.StartCoroutine(this, routine);
        }
    }

    public class Renderer : Component {
        public Material sharedMaterial;
        private Renderer owner; // whose own copy sharedMaterial is: Instantiate's copies still name the original

        public Material material {
            get {
                if(owner != this) {
                    sharedMaterial = new Material { color = sharedMaterial.color };
                    owner = this;
                }
                return sharedMaterial;
            }
            set {
                sharedMaterial = value;
                owner = this;
            }
        }
    }

    public class Material : Object {
        public Color color;
    }

    public class Rigidbody : Component {
        public bool freezeRotation;
    }

    // A sphere of half the largest localScale component.
    public class Collider : Component {
        public bool isTrigger;
    }
}
