// A stand-in for Unity: the components, assets, attributes and services that the game calls. The
// keyboard (Input) and the speakers (AudioSource) have members for the host in their place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // Kept in PlayerPrefs.txt in the working directory, a "key=value" line each.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        /// <summary>
        /// This stub keeps only int values, whereas Unity's PlayerPrefs also stores floats and
        /// strings. The file is read once on first use and then cached.
        /// </summary>
        private static Dictionary<string, int> Values => values ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(line => line.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            values = new Dictionary<string, int>();
            File.Delete(FileName);
        }

        internal static void Reload() => values = null;
    }

    /// <summary>
    /// Only the two keys the game reads exist here, while Unity's KeyCode lists every key.
    /// </summary>
    public enum KeyCode
    {
        Space,
        LeftShift
    }

    // The keyboard's stand-in: the host presses and releases keys and sets the axes.
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        // A press shows in GetKeyDown during the next frame only.
        public static void Press(KeyCode key)
        {
            if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        public static void Release(KeyCode key) => held.Remove(key);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        internal static void EndFrame() => pressed.Clear();

        internal static void Clear()
        {
            held.Clear();
            pressed.Clear();
            axes.Clear();
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    // The speakers' stand-in: each call prints one line.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"Audio: play {clip?.name} at volume {volume}");
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine($"Audio: stop {clip?.name}");
        }

        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"Audio: one shot {clip?.name} at volume {volume}");
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum ForceMode2D
    {
        Impulse
    }

    public enum CollisionDetectionMode2D
    {
        Discrete,
        Continuous
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float angularVelocity;
        /// <summary>
        /// Nothing reads gravityScale, because this stub's physics applies no gravity, unlike
        /// Unity.
        /// </summary>
        public float gravityScale = 1f;
        public bool isKinematic;
        public CollisionDetectionMode2D collisionDetectionMode;

        // An impulse at mass 1 adds to the velocity.
        public void AddForce(Vector2 force, ForceMode2D mode) => linearVelocity += force;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// Unlike Unity's Collision2D, this class gives only the other object and its transform, with
    /// no contact points, colliders or relative velocity.
    /// </summary>
    public class Collision2D
    {
        internal Collision2D(GameObject other) => gameObject = other;

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class Header : Attribute
    {
        public Header(string header)
        {
        }
    }

    public class Range : Attribute
    {
        public Range(float min, float max)
        {
        }
    }
}
