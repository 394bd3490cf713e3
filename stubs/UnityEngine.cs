// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), not the engine itself: only the
// members the game calls, plus Engine, through which a host program builds scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destruction takes effect within this call here, whereas Unity delays the actual
        /// destruction of a GameObject or component until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                    Destroy(child.gameObject);
                go.transform.parent = null;
                go.components.ForEach(c => c.destroyed = true);
                GameObject.All.Remove(go);
            }
            else if (obj is Component component)
                component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        /// <summary>
        /// Only a GameObject is accepted here, and a component argument throws an invalid cast,
        /// whereas Unity also takes a component and keeps its GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).persistent = true;

        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.Live().SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        // Copies a GameObject with its children and components; references inside the copy point at the copy.
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // The original is cast to GameObject, so passing a component throws here, whereas
            // Unity clones that component's whole GameObject and returns the matching component of
            // the copy.
            var copy = Copy((GameObject)(Object)original, parent, map);
            copy.name += "(Clone)";
            // Every instance field declared below MonoBehaviour is copied, serialized or not,
            // whereas Unity carries only serialized fields over into the clone.
            foreach (var (source, target) in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (var type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(target, Remap(field.GetValue(source), map));
            Engine.Awake(map.Values.OfType<GameObject>());
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, active = source.active };
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
                map[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
            foreach (var child in source.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var mapped))
                return mapped;
            if (!(value is IList list) || value is Array)
                return value;
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (var item in list)
                copy.Add(Remap(item, map));
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, persistent;
        internal float shownAt = Time.time;
        public bool isPrefab; // stand-in only: the host marks a prefab's root; prefabs don't run, their copies do
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            All.Add(this);
            Add(new Transform());
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool isLive => !transform.root.gameObject.isPrefab;

        public void SetActive(bool value)
        {
            if (value && !active)
                shownAt = Time.time;
            active = value;
        }

        public T AddComponent<T>() where T : Component => (T)Add((Component)Activator.CreateInstance(typeof(T)));

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Components on inactive children are included here, whereas Unity's
        /// GetComponentsInChildren and GetComponentInChildren called without includeInactive skip
        /// inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public void SendMessage(string methodName, object value)
        {
            // A method name that no behaviour defines is silently ignored here, whereas Unity's
            // SendMessage by default logs an error when it finds no receiver.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Call(methodName, value);
        }

        public static GameObject Find(string name) => Live().FirstOrDefault(g => g.name == name);
        internal static IEnumerable<GameObject> Live() => All.Where(g => g.isLive && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() =>
            transform.GetComponent<T>() is T own ? own : transform.parent == null ? default : transform.parent.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            if (coroutine.Next())
                Engine.Coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => Engine.Coroutines.RemoveAll(c => c.owner == this);

        internal void Call(string message, params object[] args)
        {
            try
            {
                GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine($"[error] {e.InnerException}");
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        private int _frame;
        private float _resumeAt;

        internal bool Ready => Time.frameCount > _frame && Time.time >= _resumeAt;

        internal bool Next()
        {
            if (!routine.MoveNext())
                return false;
            _frame = Time.frameCount;
            _resumeAt = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Stand-in: setting the parent keeps the local values.
        public Transform parent
        {
            get => _parent;
            set
            {
                // Unity's parent setter keeps the world position by default, adjusting the local
                // values instead.
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Transform root => parent == null ? this : parent.root;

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

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var half = angle * Math.PI / 360;
            var scale = (float)(Math.Sin(half) / Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z));
            return new Quaternion(axis.x * scale, axis.y * scale, axis.z * scale, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var turned = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(turned.x, turned.y, turned.z);
        }

        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2}, {w:F2})");
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => 0.1f; // stand-in: every frame is a tenth of a second of game time
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode { None, Space, Return, Escape, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        public static void Press(KeyCode key) => keys.Add(key); // stand-in only: the host presses a key this frame
        public static bool anyKey => keys.Count > 0;
        public static bool anyKeyDown => keys.Any(k => !lastKeys.Contains(k));
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity, centerOfMass;
        public bool freezeRotation;
        public RigidbodyConstraints constraints;
        public Vector3 position => transform.position;
        /// <summary>
        /// Torque becomes angular velocity directly, ignoring mass and inertia, and nothing here
        /// turns the transform, applies freezeRotation or constraints, or caps the speed, all of
        /// which Unity's physics does.
        /// </summary>
        public void AddTorque(Vector3 torque) => angularVelocity += torque * Time.deltaTime;
    }

    public class Collider : Component
    {
    }

    public class SphereCollider : Collider
    {
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var value) ? value : default;
    }

    public class Renderer : Component
    {
        private MaterialPropertyBlock _properties = new MaterialPropertyBlock();
        public Material material;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => _properties = properties;

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            foreach (var color in _properties.colors)
                dest.SetColor(color.Key, color.Value);
        }
    }

    public struct AnimatorStateInfo
    {
        internal bool running;
        public bool IsName(string name) => running && name == "running";
    }

    public class Animator : Behaviour
    {
        public float length; // stand-in only: how long its animation runs from when its object is shown
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { running = Time.time < gameObject.shownAt + length };
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public void Play() => Console.WriteLine($"[audio] {clip.name} ({(loop ? "looped" : "once")})");
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"[audio] {clip.name} (once)");
    }

    public class SerializeField : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored here, whereas Unity adds the named component when this
        /// behaviour is added to a GameObject.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }

    // Stand-in only: the engine's player loop, which the host program drives.
    public static class Engine
    {
        public static readonly List<(string Name, Action Build)> Scenes = new List<(string Name, Action Build)>();
        public static int Current { get; private set; } = -1;
        public static IEnumerable<GameObject> Objects => GameObject.Live();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static int pending = -1;

        public static void Clear()
        {
            GameObject.All.ToList().ForEach(Object.Destroy);
            Coroutines.Clear();
            Input.keys.Clear();
            Input.lastKeys.Clear();
            pending = -1;
        }

        public static void Load(int index)
        {
            Console.WriteLine($"[scene] {index} {Scenes[index].Name}");
            GameObject.All.Where(g => !g.transform.root.gameObject.persistent).ToList().ForEach(Object.Destroy);
            Current = index;
            var kept = GameObject.All.Count;
            Scenes[index].Build();
            Awake(GameObject.All.Skip(kept).ToList());
        }

        internal static void Awake(IEnumerable<GameObject> objects)
        {
            foreach (var behaviour in objects.Where(g => g.isLive).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (behaviour)
                    behaviour.Call("Awake");
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Time.deltaTime;
            var behaviours = GameObject.Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => b && !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b && b.gameObject.activeInHierarchy))
                behaviour.Call("Update");
            // A coroutine ends here only when its owner is destroyed or its routine finishes,
            // whereas Unity also stops a behaviour's coroutines when its GameObject is
            // deactivated.
            foreach (var coroutine in Coroutines.ToList())
                if (!coroutine.owner || (coroutine.Ready && !coroutine.Next()))
                    Coroutines.Remove(coroutine);
            Input.lastKeys = Input.keys;
            Input.keys = new HashSet<KeyCode>();
            Rewired.ReInput.players.EndFrame();
            if (pending >= 0)
            {
                var index = pending;
                pending = -1;
                Load(index);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pending = sceneBuildIndex;
        public static void LoadScene(string sceneName) => LoadScene(Engine.Scenes.FindIndex(s => s.Name == sceneName));
    }
}
