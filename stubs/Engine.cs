// A stand-in for Unity's player loop, for the host (the example and the tests): one scene, a fixed
// 0.02 s frame, messages found by name, coroutines, copies of objects and the 2D physics step.
// Two objects with the same tag never touch: that stands in for the game's layer collision
// matrix, so a ship is not hit by its own bullets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private static int frame;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float resumeAt;
        }

        // One frame: Start, FixedUpdate, physics, Update, coroutines, then what was destroyed goes.
        public static void Step()
        {
            frame++;
            Time.time = frame * Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate and the physics step run exactly once per frame, whereas Unity may run
            // them zero or several times in one frame.
            Each("FixedUpdate");
            PhysicsStep();
            Each("Update");
            foreach (Routine r in routines.ToList())
            {
                if (r.owner.destroyed)
                {
                    routines.Remove(r);
                }
                else if (frame > r.frame && Time.time >= r.resumeAt - 0.001f)
                {
                    Advance(r);
                }
            }
            foreach (GameObject go in destroyQueue.ToList())
            {
                DestroyNow(go);
            }
            destroyQueue.Clear();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            {
                Step();
            }
        }

        // Empties the scene (its objects then count as destroyed), zeroes the clock, releases the
        // keys and forgets unsaved PlayerPrefs, as a restart would.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                DestroyNow(go);
            }
            destroyQueue.Clear();
            routines.Clear();
            touching.Clear();
            frame = 0;
            Time.time = 0;
            Input.Clear();
            PlayerPrefs.Reload();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Object.FindObjectsOfType<MonoBehaviour>().ToList();
        }

        private static void Each(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && b.gameObject.activeInHierarchy)
                {
                    Send(b, message);
                }
            }
        }

        private static void Send(MonoBehaviour b, string message, params object[] args)
        {
            if (!messages.TryGetValue((b.GetType(), message), out MethodInfo method))
            {
                method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(b.GetType(), message)] = method;
            }
            // DoNotWrapExceptions lets an exception thrown by a message escape and end the whole
            // Step. Unity logs such an exception and goes on with the next script.
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private static void SendAll(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, message, arg);
            }
        }

        internal static void Wake(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        // The constructor and field initialisers run; Awake waits for the caller.
        internal static Component Attach(GameObject go, Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = go;
            go.components.Add(component);
            return component;
        }

        private static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void FillNulls(object target)
        {
            foreach (FieldInfo f in Serialized(target.GetType()).Where(f => f.GetValue(target) == null))
            {
                Type t = f.FieldType;
                if (t.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(string))
                {
                    object value = Activator.CreateInstance(t);
                    FillNulls(value);
                    f.SetValue(target, value);
                }
            }
        }

        // Copies the object, its children and their components; serialized fields are copied, with
        // references into the copied hierarchy pointing at the copies. Awake runs here, Start next frame.
        internal static GameObject Clone(GameObject original, Transform parent, (Vector3, Quaternion)? placement)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                foreach (FieldInfo f in Serialized(pair.Key.GetType()))
                {
                    object value = f.GetValue(pair.Key);
                    // Values that are not Objects are assigned as they are, so a list or
                    // serializable class instance ends up shared by the original and the copy,
                    // whereas Unity's Instantiate gives the copy its own.
                    f.SetValue(pair.Value, value is Object o && copies.TryGetValue(o, out Object mapped) ? mapped : value);
                }
            }
            copy.transform.SetParent(parent, false);
            if (placement.HasValue)
            {
                copy.transform.position = placement.Value.Item1;
                copy.transform.rotation = placement.Value.Item2;
            }
            Wake(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            Transform from = original.transform;
            copy.transform.localPosition = from.localPosition;
            copy.transform.localRotation = from.localRotation;
            copy.transform.localScale = from.localScale;
            copies[original] = copy;
            copies[from] = copy.transform;
            foreach (Component c in original.components)
            {
                copies[c] = Attach(copy, c.GetType());
            }
            foreach (Transform child in from.children)
            {
                CopyTree(child.gameObject, copies).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Objects leave the scene with no OnDisable or OnDestroy message, unlike Unity.
        /// </summary>
        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            go.transform.SetParent(null, false);
            go.destroyed = go.transform.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            objects.Remove(go);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Advance(new Routine { owner = owner, body = body });
        }

        // Runs to the next yield: null waits a frame, WaitForSeconds until that much time has passed.
        private static void Advance(Routine r)
        {
            routines.Remove(r);
            if (r.body.MoveNext())
            {
                r.frame = frame;
                // Any yield other than WaitForSeconds, such as a nested IEnumerator, only waits
                // one frame here, whereas Unity runs a yielded IEnumerator as a nested coroutine.
                r.resumeAt = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
                routines.Add(r);
            }
        }

        // Bodies move by their velocity (there is no gravity); colliders that start to overlap,
        // one of them with a body, get OnTriggerEnter2D or OnCollisionEnter2D.
        private static void PhysicsStep()
        {
            // Bodies only move. There is no collision response, and isKinematic is ignored.
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.transform.position += (Vector3)(body.linearVelocity * Time.fixedDeltaTime);
            }
            // Only CircleCollider2D takes part in collisions, so other collider types never touch
            // anything.
            CircleCollider2D[] colliders = Object.FindObjectsOfType<CircleCollider2D>();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    if (a.CompareTag(b.gameObject.tag) || a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null
                        || ((Vector2)(a.transform.position - b.transform.position)).magnitude >= a.radius + b.radius)
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        SendAll(a.gameObject, "OnTriggerEnter2D", b);
                        SendAll(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D(b.gameObject));
                        SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D(a.gameObject));
                    }
                }
            }
            // Only enter messages are sent. Nothing is sent when a pair stays in contact or
            // separates, unlike Unity's Stay and Exit messages.
            touching = now;
        }
    }
}
