// Stands in for the Unity engine, which no registry serves: only what the scripts, the start and the tests
// call. It runs frames of a fixed step, coroutines, velocities, sphere colliders with trigger messages,
// raycasts, Instantiate, Destroy and Find, so that the shop's scripts run as they would in a scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// A zero vector gives NaN here, whereas Unity's normalized returns the zero vector.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }
        static Quaternion AngleAxis(double radians, Vector3 axis)
        {
            float s = (float)System.Math.Sin(radians / 2);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)System.Math.Cos(radians / 2));
        }
        // Turns forward (z) towards the direction: a turn about up, then a tilt about right.
        public static Quaternion LookRotation(Vector3 d) =>
            AngleAxis(System.Math.Atan2(d.x, d.z), Vector3.up) * AngleAxis(-System.Math.Atan2(d.y, System.Math.Sqrt(d.x * d.x + d.z * d.z)), Vector3.right);
    }

    public class Object
    {
        public virtual string name { get; set; }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
        public static void Destroy(GameObject obj, float t = 0) => Engine.destroying.Add((obj, Engine.frame + Engine.Frames(t)));
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal bool active = true, destroyed;
        internal List<Component> components = new List<Component>();
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); Engine.objects.Add(this); }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only flips the flag. Unity also sends OnEnable and OnDisable, which this stub never
        /// calls.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T AddComponent<T>() where T : Component, new() { T c = new T { gameObject = this }; components.Add(c); return c; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Matches names only, whereas Unity's Find also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// Gives at most one component per object, the first, where Unity returns every matching
        /// one.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            Engine.Tree(transform).Where(t => t.gameObject.activeInHierarchy).Select(t => t.GetComponent<T>()).Where(c => c != null).ToArray();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Transform parent { get => parentTransform; set => SetParent(value); }
        // Keeps the world position and rotation, as Unity does.
        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Transform GetChild(int index) => children[index];
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
        public void Translate(Vector3 translation) => position += rotation * translation;
        // Walks the children by index as they stand at each step, as the engine does.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public static void print(object message) => System.Console.WriteLine(message);
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class HideInInspector : System.Attribute { }

    // A sphere: the one shape the shop needs.
    public class Collider : Component
    {
        public bool isTrigger;
        /// <summary>
        /// Unity's base Collider has no radius; only SphereCollider does.
        /// </summary>
        public float radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Bodies here only drift by velocity, with no gravity and no collision response, unlike
        /// Unity's Rigidbody.
        /// </summary>
        public bool isKinematic;
    }

    public class Animator : Component
    {
        // What was set: a bool's value, or how often a trigger was set.
        public Dictionary<string, object> parameters;
        public void SetBool(string name, bool value) => (parameters ??= new Dictionary<string, object>())[name] = value;
        public void SetTrigger(string name) =>
            (parameters ??= new Dictionary<string, object>())[name] = parameters.TryGetValue(name, out object n) ? (int)n + 1 : 1;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public int plays;
        public void Play() => plays++;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault();
        // The cursor is locked at the middle of the screen, so the ray goes straight ahead.
        public Ray ScreenPointToRay(Vector3 pos) => new Ray { origin = transform.position, direction = transform.forward };
    }

    public struct Ray { public Vector3 origin, direction; }

    public struct RaycastHit { public Collider collider; }

    public static class Physics
    {
        // The nearest solid collider that the ray enters within the distance; triggers are not hit.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            float nearest = maxDistance;
            foreach (Collider c in Engine.Colliders().Where(c => !c.isTrigger))
            {
                Vector3 to = c.transform.position - ray.origin;
                float along = Vector3.Dot(to, ray.direction), off = Vector3.Dot(to, to) - along * along;
                float enter = along - (float)System.Math.Sqrt(System.Math.Max(0, c.radius * c.radius - off));
                if (off <= c.radius * c.radius && enter > 0 && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>
    /// Always 0.02, where Unity's deltaTime is the last frame's real length.
    /// </summary>
    public static class Time { public static float deltaTime => Engine.step; }

    public enum KeyCode { F, Q, E, Z, Escape, Mouse0, Mouse1 }

    public static class Input
    {
        public static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    // The engine's loop: the scene's objects, frames, coroutines, physics and the loading of scene 0.
    public static class Engine
    {
        public const float step = 0.02f;
        public static int frame, loads;
        public static System.Action scene;
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<(GameObject obj, int at)> destroying = new List<(GameObject, int)>();
        internal static bool loading;
        static List<(MonoBehaviour owner, IEnumerator routine, int at)> waiting = new List<(MonoBehaviour, IEnumerator, int)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static int Frames(float seconds) => (int)System.Math.Ceiling(seconds / step - 0.001);
        internal static IEnumerable<Transform> Tree(Transform t) => new[] { t }.Concat(t.children.SelectMany(Tree));
        internal static IEnumerable<Collider> Colliders() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>());

        // Runs the routine up to its next wait.
        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                waiting.Add((owner, routine, frame + Frames((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        static void Call(MonoBehaviour b, string message, params object[] args) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);

        // Sends a trigger message to the scripts of both objects.
        static void Send(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour s in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(s, message, b);
            foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(s, message, a);
        }

        // Empties the scene and builds scene 0 again.
        public static void Load()
        {
            objects.Clear();
            waiting.Clear();
            destroying.Clear();
            touching.Clear();
            Input.held.Clear();
            loading = false;
            loads++;
            scene();
        }

        /// <summary>
        /// Runs Start, Update and coroutines before moving bodies and sending trigger messages.
        /// Unity runs physics and OnTrigger messages in its fixed step ahead of Update.
        /// </summary>
        public static void Step()
        {
            frame++;
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            bool Runs(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.destroyed;
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && Runs(b)) { b.started = true; Call(b, "Start", null); }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && Runs(b)) Call(b, "Update", null);
            foreach (var w in waiting.ToList())
                if (w.at <= frame && waiting.Remove(w) && !w.owner.gameObject.destroyed) Resume(w.owner, w.routine);

            foreach (Rigidbody body in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null && !r.isKinematic))
                body.transform.position += body.velocity * step;
            List<Collider> colliders = Colliders().ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    // Unlike Unity, a trigger pair needs no Rigidbody on either side, and
                    // OnTriggerExit is never sent.
                    if ((a.isTrigger || b.isTrigger) && d.magnitude < a.radius + b.radius) now.Add((a, b));
                }
            foreach ((Collider a, Collider b) in now)
            {
                if (!touching.Contains((a, b))) Send(a, b, "OnTriggerEnter");
                Send(a, b, "OnTriggerStay");
            }
            touching = now;

            foreach (var d in destroying.Where(d => d.at <= frame).ToList())
            {
                destroying.Remove(d);
                foreach (Transform t in Tree(d.obj.transform).ToList())
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                d.obj.transform.parent?.children.Remove(d.obj.transform);
            }
            Input.down.Clear();
            Input.up.Clear();
            if (loading) Load();
        }

        // Copies the whole hierarchy; the copy's scripts point at the copy's own parts.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>();
            GameObject Copy(Transform t, Transform parent)
            {
                GameObject o = new GameObject(t.name) { tag = t.gameObject.tag, active = t.gameObject.active };
                copies[t.gameObject] = o;
                copies[t] = o.transform;
                o.transform.SetParent(parent);
                o.transform.localPosition = t.localPosition;
                o.transform.localRotation = t.localRotation;
                foreach (Component c in t.gameObject.components.Where(c => !(c is Transform)))
                {
                    // A shallow copy: lists and arrays other than GameObject[] stay shared with
                    // the original, whereas Unity's Instantiate copies serialized fields.
                    Component copy = c.Copy();
                    copy.gameObject = o;
                    o.components.Add(copy);
                    copies[c] = copy;
                }
                foreach (Transform child in t.children) Copy(child, o.transform);
                return o;
            }
            GameObject clone = Copy(original.transform, null);
            clone.name += "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (MonoBehaviour b in copies.Values.OfType<MonoBehaviour>())
                foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object value = f.GetValue(b);
                    if (value is GameObject[] list)
                        f.SetValue(b, list.Select(g => copies.TryGetValue(g, out object c) ? c : g).Cast<GameObject>().ToArray());
                    else if (value != null && copies.TryGetValue(value, out object copy))
                        f.SetValue(b, copy);
                }
            return clone;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }

    /// <summary>
    /// A plain Action set by assignment, where Unity's onClick is an event object that listeners
    /// are added to.
    /// </summary>
    public class Button : MonoBehaviour { public System.Action onClick; }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        public GameObject currentSelectedGameObject;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame; the shop is the only scene.
        public static void LoadScene(int sceneBuildIndex) => Engine.loading = true;
    }
}
