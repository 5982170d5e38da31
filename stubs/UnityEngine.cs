// Stand-in for the Unity engine, not Unity itself: only the members that the scripts in src/ and the
// host in example/ call. Engine runs the frames (Awake, Start, FixedUpdate, box physics, Update,
// coroutines, destroys, scene loads); nothing is drawn or sounded, and PlayerPrefs is a text file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static double now;
        internal static string pending;
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<Routine> routines = new List<Routine>();
        static Dictionary<GameObject, double> destroys = new Dictionary<GameObject, double>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double at;
        }

        public static string SceneName { get; private set; }

        public static void Register(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void Load(string name)
        {
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            routines.Clear();
            destroys.Clear();
            pending = null;
            SceneName = name;
            scenes[name]();
        }

        public static void Press(KeyCode key)
        {
            Input.down.Add(key);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            now += Time.deltaTime;
            MonoBehaviour b;
            // Awake and Start run at the next Frame, not inside AddComponent or Instantiate as
            // Awake does in Unity. A disabled behaviour is marked awoken without its Awake being
            // called, whereas Unity calls Awake on a disabled script of an active object.
            while ((b = Behaviours().Find(x => !x.awoken)) != null || (b = Behaviours().Find(x => !x.started)) != null)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                else
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame, and Time.deltaTime is a fixed 0.02. In
            // Unity, deltaTime varies and FixedUpdate may run zero or several times in one frame.
            Behaviours().FindAll(x => x.started).ForEach(x => Call(x, "FixedUpdate"));
            Physics2D.Step();
            Behaviours().FindAll(x => x.started).ForEach(x => Call(x, "Update"));

            foreach (var r in routines.ToList())
            {
                // A coroutine started during this frame's Update is already in the list, so if it
                // yielded null it is advanced again in the same frame. Unity resumes it at the
                // next frame at the earliest.
                if (!r.owner.gameObject.activeInHierarchy || now + 1e-6 >= r.at && !Advance(r))
                {
                    routines.Remove(r);
                }
            }
            foreach (var d in destroys.Where(d => now + 1e-6 >= d.Value).ToList())
            {
                destroys.Remove(d.Key);
                d.Key.transform.parent?.children.Remove(d.Key.transform);
                Remove(d.Key);
            }
            Input.down.Clear();
            if (pending != null)
            {
                Load(pending);
            }
        }

        internal static List<GameObject> Active()
        {
            return objects.FindAll(o => o.activeInHierarchy);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Object.FindObjectsOfType<MonoBehaviour>().ToList();
        }

        static void Call(MonoBehaviour b, string message, object arg = null)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && b.enabled && b.gameObject.activeInHierarchy)
            {
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
            }
        }

        internal static void Send(GameObject target, string message, object arg)
        {
            target.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, message, arg));
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Advance(r))
            {
                routines.Add(r);
            }
        }

        static bool Advance(Routine r)
        {
            if (!r.body.MoveNext())
            {
                return false;
            }
            r.at = now + ((r.body.Current as WaitForSeconds)?.seconds ?? 0);
            return true;
        }

        internal static void Destroy(GameObject o, float t)
        {
            destroys[o] = Math.Min(destroys.TryGetValue(o, out double at) ? at : double.MaxValue, now + t);
        }

        static void Remove(GameObject o)
        {
            o.destroyed = true;
            objects.Remove(o);
            o.transform.children.ForEach(c => Remove(c.gameObject));
        }
    }

    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool Gone
        {
            get { return destroyed; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.Gone;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The copy is always set active, while Unity keeps the original's active state.
            // Rotation is ignored, and a non-GameObject original fails.
            GameObject copy = Copy(original as GameObject, null);
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.SetActive(true);
            return copy as T;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            foreach (var c in original.components.Skip(1))
            {
                // The clone is shallow: fields that refer to objects inside the original's
                // hierarchy still point at the original's objects, where Unity would point them at
                // the clone's counterparts.
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b)
                {
                    b.awoken = b.started = false;
                }
                copy.components.Add(clone);
            }
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            original.transform.children.ForEach(c => Copy(c.gameObject, copy.transform));
            return copy;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            // Only GameObjects can be destroyed; passing a component throws InvalidCastException,
            // whereas Unity removes just that component.
            Engine.Destroy((GameObject)obj, t);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Active().SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        /// <summary>
        /// No OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Active().Find(o => o.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal override bool Gone
        {
            get { return gameObject.destroyed; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // World position is just the sum of local offsets; parent rotation and scale, which
            // Unity applies, are not modelled.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 up
        {
            // Always world up, whatever the rotation; in Unity this follows the transform's
            // rotation.
            get { return new Vector3(0, 1); }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
            position = world;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform FindChild(string childName)
        {
            return children.Find(c => c.name == childName);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(); }
        }

        public static Vector2 down
        {
            get { return new Vector2(0, -1); }
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return a + -b;
        }

        public static Vector3 operator -(Vector3 a)
        {
            return a * -1;
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator /(Vector3 a, float d)
        {
            return a * (1 / d);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black
        {
            get { return new Color(0, 0, 0); }
        }

        public static Color white
        {
            get { return new Color(1, 1, 1); }
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Sprite : Object
    {
        public Bounds bounds;

        public Sprite(float width, float height)
        {
            bounds.size = new Vector3(width, height);
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
        public float mass = 1;
        public float gravityScale = 1;

        public void AddForce(Vector2 force)
        {
            velocity = new Vector2(velocity.x + force.x / mass * Time.deltaTime, velocity.y + force.y / mass * Time.deltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>
        /// Every collider here is an axis-aligned box of this size, including CircleCollider2D,
        /// which has no radius. In Unity, only BoxCollider2D has a size.
        /// </summary>
        public Vector2 size = new Vector2(1, 1);
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        public Collider2D collider;

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (var c in Colliders())
            {
                Vector2 p = c.transform.position;
                float t0 = 0, t1 = float.MaxValue;
                if (Slab(origin.x, direction.x, p.x, c.size.x, ref t0, ref t1) && Slab(origin.y, direction.y, p.y, c.size.y, ref t0, ref t1) && t0 < nearest)
                {
                    nearest = t0;
                    hit.collider = c;
                    hit.point = new Vector2(origin.x + direction.x * t0, origin.y + direction.y * t0);
                }
            }
            return hit;
        }

        static bool Slab(float origin, float direction, float centre, float size, ref float t0, ref float t1)
        {
            float min = centre - size / 2, max = centre + size / 2;
            if (direction == 0)
            {
                return origin >= min && origin <= max;
            }
            float a = (min - origin) / direction, b = (max - origin) / direction;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, LayerMask layerMask)
        {
            return Colliders().Find(c =>
            {
                Vector2 p = c.transform.position;
                float dx = Math.Max(Math.Abs(point.x - p.x) - c.size.x / 2, 0), dy = Math.Max(Math.Abs(point.y - p.y) - c.size.y / 2, 0);
                return (layerMask.value & 1 << c.gameObject.layer) != 0 && dx * dx + dy * dy <= radius * radius;
            });
        }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            List<Collider2D> colliders = Colliders();
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                bool dynamic = body.bodyType == RigidbodyType2D.Dynamic;
                if (dynamic)
                {
                    body.velocity.y -= 9.81f * body.gravityScale * dt;
                }
                Vector3 p = body.transform.position;
                float oldY = p.y;
                p.x += body.velocity.x * dt;
                p.y += body.velocity.y * dt;
                var box = body.GetComponent<Collider2D>();
                // Only a downward landing on the top edge of a solid box is resolved; sides and
                // ceilings do not block, unlike Unity's contact solver.
                if (dynamic && box && box.enabled && !box.isTrigger && body.velocity.y <= 0)
                {
                    float half = box.size.y / 2;
                    foreach (var c in colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject))
                    {
                        float top = c.transform.position.y + c.size.y / 2;
                        if (Math.Abs(p.x - c.transform.position.x) < (box.size.x + c.size.x) / 2 && oldY - half >= top - 0.001f && p.y - half < top)
                        {
                            p.y = top + half;
                            body.velocity.y = 0;
                        }
                    }
                }
                body.transform.position = p;
            }

            var now = new HashSet<(Collider2D, Collider2D)>();
            var bodied = colliders.Select(c => c.GetComponent<Rigidbody2D>() != null).ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!bodied[i] && !bodied[j] || !Touch(a, b))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    // Only Enter messages are sent; there is no Stay or Exit as in Unity.
                    if (touching.Contains((a, b)) || !a.enabled || !b.enabled)
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                        Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                        Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                    }
                }
            }
            touching = now;
        }

        static bool Touch(Collider2D a, Collider2D b)
        {
            Vector3 p = a.transform.position, q = b.transform.position;
            return Math.Abs(p.x - q.x) <= (a.size.x + b.size.x) / 2 && Math.Abs(p.y - q.y) <= (a.size.y + b.size.y) / 2;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        public string state;
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Play and SetBool only record the state name or value; nothing animates, and no animation
        /// events fire.
        /// </summary>
        public void Play(string stateName)
        {
            state = stateName;
        }

        public void SetBool(string parameter, bool value)
        {
            bools[parameter] = value;
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        public void Play()
        {
            // isPlaying is never cleared, while Unity's turns false when the clip ends.
            isPlaying = true;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // The first active Camera found is returned whatever its tag; Unity returns the first
            // enabled camera tagged MainCamera.
            get { return Object.FindObjectOfType<Camera>(); }
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return 0.02f; }
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (random.Next(0x1000001) / (float)0x1000000);
        }
    }

    public enum KeyCode { D, F, R, Space }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class PlayerPrefs
    {
        const string Path = "PlayerPrefs.txt";
        static Dictionary<string, string> keys;

        static Dictionary<string, string> Keys
        {
            get
            {
                // The store is a text file in the working directory, rewritten on every Set and on
                // DeleteAll. A key cannot contain '=', since each line is split at its first '='.
                return keys ??= File.Exists(Path)
                    ? File.ReadAllLines(Path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
        }

        public static bool HasKey(string key)
        {
            return Keys.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return HasKey(key) ? int.Parse(Keys[key], CultureInfo.InvariantCulture) : 0;
        }

        public static float GetFloat(string key)
        {
            return HasKey(key) ? float.Parse(Keys[key], CultureInfo.InvariantCulture) : 0;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void DeleteAll()
        {
            Keys.Clear();
            Save();
        }

        static void Set(string key, string value)
        {
            Keys[key] = value;
            Save();
        }

        static void Save()
        {
            File.WriteAllLines(Path, Keys.Select(k => k.Key + "=" + k.Value));
        }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HideInInspectorAttribute : Attribute
    {
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            // The load happens at the end of the current Frame, after Update, coroutines and
            // destroys. An unregistered name throws KeyNotFoundException there, while Unity logs
            // an error and stays in the current scene.
            Engine.pending = sceneName;
        }
    }
}
