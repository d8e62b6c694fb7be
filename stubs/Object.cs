// A stand-in for Unity: Object, GameObject, Component, MonoBehaviour and Transform, with only the
// members that the game and its host call. All objects live in one scene, kept by Engine.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        /// <summary>
        /// A component keeps a name of its own here, apart from its GameObject's; in Unity a
        /// component's name reads and sets its GameObject's name.
        /// </summary>
        public string name { get; set; }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        /// <summary>
        /// Only the same reference is equal here, so a destroyed object's Equals(null) is false,
        /// while Unity's Equals treats a destroyed object as equal to null.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Goes at the end of the frame, with its children.
        public static void Destroy(GameObject obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        // No scene loads here: there is nothing to do.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Engine.Clone(original, null, null);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, null, (position, rotation));
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Engine.Clone(original, parent, null);
        }

        // Active objects only, as in Unity.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T FindFirstObjectByType<T>() where T : Object
        {
            return FindObjectOfType<T>();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // Any tag with no active match gives null here, while Unity throws when the tag is not
            // defined in the project.
            return Engine.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        // Awake runs on the first activation, as when Unity loads a scene object.
        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake(this);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // Null arrays, lists and [Serializable] fields come filled, as Unity's serializer leaves them.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)Engine.Attach(this, typeof(T));
            Engine.FillNulls(component);
            Engine.Wake(this);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        internal Transform()
        {
        }

        // A child's position is its parent's plus its localPosition.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // Rotations don't compose with the parent's: the game's ships never turn.
        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform value, bool keepWorldPosition)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            if (keepWorldPosition)
            {
                position = world;
            }
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }
    }
}
