// Stand-in for the Unity engine: the frame loop that plays the engine's part, for the host to call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        private const float step = 0.02f;
        public static List<GameObject> objects = new List<GameObject>(); // the scene, in the order the objects were made
        private static int frame;
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private class Coroutine {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public int frame;
            public float until;
        }

        // Plays one frame, then loads the level that Application.LoadLevel asked for.
        public static void Frame() {
            // Every frame is 0.02 s and runs FixedUpdate exactly once, unlike Unity, where frame
            // time varies and a frame may run no or several physics steps.
            Time.time = ++ frame * step;

            foreach(MonoBehaviour b in Behaviours())
                if(!b.awoken) {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            foreach(MonoBehaviour b in Behaviours())
                if(b.enabled && !b.started) {
                    b.started = true;
                    Send(b, "Start");
                }

            Send("FixedUpdate");
            Triggers();
            Send("Update");

            foreach(Coroutine c in coroutines.ToArray())
                if(!c.owner.gameObject.Alive || (frame > c.frame && Time.time >= c.until && !Resume(c)))
                    coroutines.Remove(c);

            Send("LateUpdate");
            if(GUI.click != null)
                Send("OnGUI"); // the click's own event, before the repaint, as in Unity
            GUI.lines.Clear();
            Send("OnGUI");
            GUI.click = null;
            Input.before = new HashSet<string>(Input.keys);
            objects.RemoveAll(o => o.destroyed);

            if(Application.level != null) {
                foreach(GameObject o in objects)
                    o.destroyed = true;
                objects.Clear();
                coroutines.Clear();
                touching.Clear();
                string level = Application.level;
                Application.level = null;
                Application.levels[level]();
            }
        }

        // Runs to the first yield at once, as Unity does.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if(Resume(c))
                coroutines.Add(c);
        }

        // null waits one frame, WaitForSeconds until Time.time reaches its end.
        private static bool Resume(Coroutine c) {
            if(!c.routine.MoveNext())
                return false;
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            c.frame = frame;
            c.until = Time.time + (wait != null ? wait.seconds : 0);
            return true;
        }

        // OnTriggerEnter to both objects when two colliders in play, one of them a trigger, start to overlap.
        private static void Triggers() {
            List<Collider> live = new List<Collider>();
            foreach(GameObject o in objects)
                if(o.Alive && o.GetComponent<Collider>() != null)
                    live.Add(o.GetComponent<Collider>());

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for(int i = 0; i < live.Count; i ++)
                for(int j = i + 1; j < live.Count; j ++) {
                    Collider a = live[i], b = live[j];
                    // Only OnTriggerEnter is sent, and no rigidbody is needed, unlike Unity, which
                    // also sends OnTriggerStay and OnTriggerExit and needs a rigidbody on one
                    // side.
                    if((a.isTrigger || b.isTrigger) && Physics.Overlap(a, b) && now.Add((a, b)) && !touching.Contains((a, b))) {
                        Send(a.gameObject, "OnTriggerEnter", b);
                        Send(b.gameObject, "OnTriggerEnter", a);
                    }
                }
            touching = now;
        }

        private static List<MonoBehaviour> Behaviours() {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach(GameObject o in objects.ToArray())
                if(o.Alive)
                    foreach(Component c in o.components)
                        if(c is MonoBehaviour b)
                            found.Add(b);
            return found;
        }

        private static void Send(string message) {
            foreach(MonoBehaviour b in Behaviours())
                if(b.started)
                    Send(b, message);
        }

        private static void Send(GameObject o, string message, Collider other) {
            foreach(Component c in o.components.ToArray())
                if(c is MonoBehaviour b && b.started)
                    Send(b, message, other);
        }

        // Only to enabled behaviours of objects in play; an exception is logged and the frame goes on, as in Unity.
        private static void Send(MonoBehaviour b, string message, params object[] args) {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if(method == null || !b.gameObject.Alive || (!b.enabled && message != "Awake"))
                return;

            try {
                method.Invoke(b, args);
            }
            catch(TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
