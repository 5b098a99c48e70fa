// Stand-in for the Unity engine (namespace UnityEngine): a plain scene of GameObjects, components and
// transforms, the Animator's parameters, renderer property blocks, asset bundles in the stand-in text
// format, key input and the player's frame. Only what the viewer's scripts and its host call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal virtual bool alive => true;
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && o.alive;
        /// <summary>
        /// Only a GameObject is removed, and at once; Unity also destroys components and waits
        /// until the end of the frame.
        /// </summary>
        public static void Destroy(Object o) => (o as GameObject)?.Remove();
        // Every LoadAsset builds afresh, so the built object is the instance.
        public static Object Instantiate(Object o) => o;
        internal static string Format(params float[] values) =>
            "(" + string.Join(", ", values.Select(v => (MathF.Round(v, 2) + 0f).ToString("0.00", CultureInfo.InvariantCulture))) + ")";
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        bool destroyed;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        internal override bool alive => !destroyed;
        public static GameObject Find(string name) => scene.Find(g => g.name == name);
        public static GameObject[] roots => scene.Where(g => !g.transform.parent).ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) MonoBehaviour.all.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() =>
            GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        internal void Remove()
        {
            destroyed = true;
            scene.Remove(this);
            transform.SetParent(null, false);
            foreach (var child in transform.children.ToList()) child.gameObject.Remove();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool alive => gameObject;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // The local pose is kept either way.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // Unity instead keeps the world pose when worldPositionStays is true.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? parent.rotation.Inverse() * value : value;
        }
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool started;
    }

    // Unity's player loop: the host calls Frame once a frame.
    public static class Player
    {
        public static void Frame()
        {
            for (int i = 0; i < MonoBehaviour.all.Count; i++)
            {
                var behaviour = MonoBehaviour.all[i];
                if (behaviour && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var step in new[] { "Update", "LateUpdate" })
                foreach (var behaviour in MonoBehaviour.all.ToList())
                    if (behaviour) Call(behaviour, step);
            Input.pressed.Clear();
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => Object.Format(x, y, z);
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => Object.Format(x, y, z, w);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Unity's order: about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            float sin = MathF.Sin(degrees * MathF.PI / 360), cos = MathF.Cos(degrees * MathF.PI / 360);
            return new Quaternion(ax * sin, ay * sin, az * sin, cos);
        }

        internal Quaternion Inverse() => new Quaternion(-x, -y, -z, w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public override string ToString() => Object.Format(x, y, z, w);
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public enum AnimatorCullingMode { AlwaysAnimate }

    public class Animator : Component
    {
        static readonly List<string> names = new List<string>();
        public readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorCullingMode cullingMode;
        public float speed = 1;

        // Each name gets its own id, its place in the list, so the name can be shown again.
        public static int StringToHash(string name)
        {
            // Unity returns a hash of the name, not a list index.
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }

        public static string NameOf(int id) => names[id];
        public void SetInteger(int id, int value) => parameters[id] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        // No state machine consumes it: a trigger stays set.
        public void SetTrigger(int id) => parameters[id] = true;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Vector4> values = new Dictionary<string, Vector4>();
        public void SetVector(string name, Vector4 value) => values[name] = value;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Dictionary<string, Vector4> properties { get; private set; } = new Dictionary<string, Vector4>();
        public void GetPropertyBlock(MaterialPropertyBlock block) => block.values = new Dictionary<string, Vector4>(properties);
        public void SetPropertyBlock(MaterialPropertyBlock block) => properties = new Dictionary<string, Vector4>(block.values);
    }

    // A bundle file holds a line `path [Type …]` for each object, parents first.
    public class AssetBundle : Object
    {
        string[] lines;

        public static AssetBundle LoadFromFile(string path) =>
            File.Exists(path) ? new AssetBundle { lines = File.ReadAllLines(path) } : null;

        public Object LoadAsset(string name)
        {
            // Unlike Unity, where a loaded prefab is an asset outside the scene, each object is
            // built straight into the scene, its components found by type name.
            var built = new Dictionary<string, GameObject>();
            foreach (var fields in lines.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
            {
                if (fields.Length == 0 || fields[0] != name && !fields[0].StartsWith(name + "/")) continue;
                int cut = fields[0].LastIndexOf('/');
                var gameObject = new GameObject(fields[0].Substring(cut + 1));
                if (cut > 0) gameObject.transform.SetParent(built[fields[0].Substring(0, cut)].transform, false);
                built[fields[0]] = gameObject;
                foreach (var type in fields.Skip(1))
                {
                    var component = gameObject.AddComponent(typeof(AssetBundle).Assembly.GetTypes().First(t => t.Name == type));
                    if (component is Animator animator) animator.runtimeAnimatorController = new RuntimeAnimatorController { name = gameObject.name };
                }
            }
            return built.GetValueOrDefault(name);
        }

        /// <summary>
        /// Unity reads the asset from the bundle; here a line that is exactly the name yields a
        /// new, empty object bearing that name, else null.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object, new() => lines.Contains(name) ? new T { name = name } : null;

        /// <summary>
        /// Does nothing here; Unity frees the bundle and, with true, also destroys the objects
        /// loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public enum KeyCode { A, B, D, F, G, M, N, S, V, X, Z, Space, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6 }

    public static class Input
    {
        // The keys the host pressed for the current frame.
        public static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }
}
