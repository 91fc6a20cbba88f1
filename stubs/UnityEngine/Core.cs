// Stand-in for the Unity engine: objects, components, the transform hierarchy and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Clones the whole GameObject and hands back the clone's matching component.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var copy = Clone(source, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return original is Component oc ? (T)(Object)copy.components[source.components.IndexOf(oc)] : (T)(Object)copy;
        }

        static GameObject Clone(GameObject source, Transform parent)
        {
            // The clone keeps the source's name, while Unity's Instantiate adds "(Clone)" to it.
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.transform.Attach(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour b) b.started = false;
                copy.components.Add(clone);
            }
            foreach (Transform child in source.transform) Clone(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>Destroys a GameObject at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Destroying a component does nothing in this stub, while Unity removes that component
            // from its GameObject.
            if (obj is GameObject g) Engine.doomed.Add(g);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => transform.Tree().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Console.WriteLine(message);

        /// <summary>Calls the named method, private ones too, on every script of this object and its children.</summary>
        public void BroadcastMessage(string methodName)
        {
            // A method name that no script has is skipped silently here, while Unity by default
            // logs an error when nothing receives the message.
            foreach (var b in GetComponentsInChildren<MonoBehaviour>()) Engine.Call(b, methodName);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                Attach(value);
                Vector3 ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
                position = p;
                rotation = r;
                localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
            }
        }

        internal void Attach(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);

        public Vector3 lossyScale => parentTransform == null ? localScale : Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => new Quaternion { z = localRotation.z + (parentTransform == null ? 0 : parentTransform.rotation.z) };
            set => localRotation = new Quaternion { z = value.z - (parentTransform == null ? 0 : parentTransform.rotation.z) };
        }

        public Vector3 localEulerAngles
        {
            get => new Vector3(0, 0, (localRotation.z % 360 + 360) % 360);
            set => localRotation = new Quaternion { z = value.z };
        }

        /// <summary>Turns about the object's own axes; only z is turned.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = new Quaternion { z = localRotation.z + zAngle };

        /// <summary>Moves along the object's own axes, unscaled.</summary>
        public void Translate(float x, float y, float z) => position += rotation.Turn(new Vector3(x, y, z));

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRotation.Turn(Scale(localScale, p));
            return parentTransform == null ? q : parentTransform.TransformPoint(q);
        }

        Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 q = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
            Vector3 r = new Quaternion { z = -localRotation.z }.Turn(q - localPosition);
            return new Vector3(r.x / localScale.x, r.y / localScale.y, r.z / localScale.z);
        }

        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    /// <summary>The host's side of the engine: the scene, the frame loop, a new launch and a normal end.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        internal static bool quitting;
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        static readonly RenderTexture source = new RenderTexture(), destination = new RenderTexture();

        public const float FrameTime = 1f / 60;
        public static IReadOnlyList<GameObject> Scene => scene;
        /// <summary>The material the last frame was drawn through.</summary>
        public static Material LastBlit { get; internal set; }

        /// <summary>Takes the object out of the scene: it serves only to be cloned.</summary>
        public static void Prefab(GameObject asset)
        {
            foreach (var t in asset.transform.Tree()) scene.Remove(t.gameObject);
        }

        /// <summary>Runs one frame with these keys held.</summary>
        public static void Frame(params KeyCode[] keys)
        {
            heldBefore = held;
            held = new HashSet<KeyCode>(keys);
            Time.deltaTime = FrameTime;
            var scripts = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            // Start is called on disabled scripts too, with no Awake or OnEnable before it, unlike
            // Unity, which calls Awake and OnEnable first and holds Start until a script is
            // enabled.
            foreach (var b in scripts.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            // Update runs on disabled scripts too, while Unity skips them; LateUpdate is never
            // called here.
            foreach (var b in scripts) Call(b, "Update");
            var camera = Camera.main;
            if (camera != null)
                foreach (var b in camera.gameObject.components.OfType<MonoBehaviour>()) Call(b, "OnRenderImage", source, destination);
            foreach (var g in doomed)
            {
                foreach (var t in g.transform.Tree()) scene.Remove(t.gameObject);
                g.transform.Attach(null);
            }
            doomed.Clear();
            Time.time += FrameTime;
            if (quitting)
            {
                Quit();
                Environment.Exit(0);
            }
        }

        /// <summary>Clears the scene, time and keys for a new launch; prefs are read again.</summary>
        public static void Reset()
        {
            scene.Clear();
            doomed.Clear();
            held.Clear();
            heldBefore.Clear();
            Time.time = 0;
            LastBlit = null;
            PlayerPrefs.Unload();
        }

        /// <summary>A normal end of the program: prefs are written.</summary>
        public static void Quit() => PlayerPrefs.Save();

        internal static void Call(MonoBehaviour b, string method, params object[] args)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}
