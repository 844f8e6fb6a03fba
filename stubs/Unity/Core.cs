// Stand-in for the Unity engine's core (UnityEngine): objects and components, the scene and the player loop,
// scenes and prefabs that the host registers, input, time and the engine services that the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Photon.Pun;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastId;
        private readonly int _id = ++_lastId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() => _id;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object o)
        {
            if (o) PlayerLoop.doomed.Add(o);
        }

        public static Object Instantiate(Object original) => Instantiate(original, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = (GameObject)Instantiate(original, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        // A prefab is built anew, so that its references point into the copy.
        public static Object Instantiate(Object original, Transform parent)
        {
            // Only a GameObject that has a build function can be copied here, and Resources.Load
            // gives prefabs one. A component original fails the cast, and a GameObject made with
            // new has no build and throws. Unity's Instantiate copies any object and, for a
            // component, returns the copy's component.
            var prefab = (GameObject)original;
            var copy = prefab.build();
            copy.name = prefab.name + "(Clone)";
            if (parent) copy.transform.SetParent(parent, false);
            return copy;
        }

        public static Object[] FindObjectsOfType(Type type) =>
            PlayerLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Func<GameObject> build;
        private bool _active = true;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object", params Type[] types)
        {
            this.name = name;
            AddComponent(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (var type in types.Where(t => t != typeof(RectTransform))) AddComponent(type);
            if (!PlayerLoop.inPrefab) PlayerLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// SetActive only sets the flag here, and OnEnable or OnDisable follows at the start of the
        /// next frame. Unity sends them during the call.
        /// </summary>
        public void SetActive(bool value) => _active = value;

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Neither Awake nor OnEnable is sent while adding here, whereas Unity sends both at
            // once on an active object.
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            foreach (var field in type.GetFields().Where(f => f.FieldType == typeof(Events.UnityEvent) && f.GetValue(component) == null))
                field.SetValue(component, new Events.UnityEvent());
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) =>
            PlayerLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            PlayerLoop.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => this && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started, wasEnabled;
        internal readonly List<(string name, float wake, Func<float> run)> timers = new List<(string, float, Func<float>)>();

        public void StartCoroutine(IEnumerator routine)
        {
            float Run() => !routine.MoveNext() ? float.NaN
                : Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0.01f);
            float wake = Run();
            if (!float.IsNaN(wake)) timers.Add((null, wake, Run));
        }

        public void Invoke(string methodName, float time) =>
            timers.Add((methodName, Time.time + time, () => { PlayerLoop.Send(this, methodName); return float.NaN; }));

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            float Run()
            {
                PlayerLoop.Send(this, methodName);
                return Time.time + repeatRate;
            }
            timers.Add((methodName, Time.time + time, Run));
        }

        public void CancelInvoke(string methodName) => timers.RemoveAll(t => t.name == methodName);

        internal void RunTimers()
        {
            foreach (var timer in timers.ToArray())
            {
                if (timer.wake > Time.time || !timers.Remove(timer)) continue;
                float wake = timer.run();
                if (!float.IsNaN(wake)) timers.Add((timer.name, wake, timer.run));
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }
        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// Only world position and rotation are kept here when worldPositionStays is true; Unity
        /// also adjusts localScale to keep the world scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var (worldPosition, worldRotation) = (position, rotation);
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
            if (!worldPositionStays) return;
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 position
        {
            get => parent ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent ? parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;
        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent ? parent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(localRotation) * ((parent ? parent.InverseTransformPoint(point) : point) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation *= Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void LookAt(Transform target, Vector3? worldUp = null) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 point, Vector3? worldUp = null)
        {
            if ((point - position).sqrMagnitude > 0) rotation = Quaternion.LookRotation(point - position, worldUp ?? Vector3.up);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    // The player loop, which the host (Start/) and the tests drive frame by frame.
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static bool inPrefab;
        internal static int pendingScene = -1;
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Run(int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                Time.time += Time.deltaTime;
                Input.NextFrame();
                SyncEnabled();
                PhotonNetwork.Dispatch();
                Each("FixedUpdate");
                Physics.Step();
                Each("Update");
                foreach (var behaviour in Live()) behaviour.RunTimers();
                Each("LateUpdate");
                EndFrame();
            }
        }

        private static MonoBehaviour[] Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();

        private static void Each(string message)
        {
            var live = Live();
            foreach (var behaviour in live.Where(b => !b.started && b.isActiveAndEnabled))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in live.Where(b => b.started && b.isActiveAndEnabled)) Send(behaviour, message);
        }

        private static void SyncEnabled()
        {
            foreach (var behaviour in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray())
            {
                bool on = behaviour.isActiveAndEnabled;
                if (on == behaviour.wasEnabled) continue;
                behaviour.wasEnabled = on;
                Send(behaviour, on ? "OnEnable" : "OnDisable");
            }
        }

        private static void EndFrame()
        {
            foreach (var o in doomed.ToArray()) Kill(o);
            doomed.Clear();
            if (pendingScene >= 0)
            {
                foreach (var o in objects.ToArray()) Kill(o);
                var scene = pendingScene;
                pendingScene = -1;
                SceneManagement.SceneManager.scenes[scene]();
            }
        }

        private static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject gameObject)
            {
                for (var i = gameObject.transform.childCount - 1; i >= 0; i--) Kill(gameObject.transform.GetChild(i).gameObject);
                foreach (var component in gameObject.components.ToArray().Reverse()) Kill(component);
                gameObject.transform.SetParent(null, false);
                objects.Remove(gameObject);
            }
            else if (o is Component component)
            {
                // Only OnDisable is sent to a destroyed script here; Unity also sends OnDestroy.
                if (component is MonoBehaviour { wasEnabled: true } behaviour) Send(behaviour, "OnDisable");
                if (!(component is Transform)) component.gameObject.components.Remove(component);
            }
            o.destroyed = true;
        }

        // Calls a script's message method (private or public, with or without its one parameter) by name.
        internal static void Send(MonoBehaviour behaviour, string message, object arg = null)
        {
            var type = behaviour.GetType();
            if (!Methods.TryGetValue((type, message), out var method))
                Methods[(type, message)] = method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void SendAll(GameObject target, string message, object arg)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToArray()) Send(behaviour, message, arg);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// The step is a fixed 0.02 s here, whereas Unity's deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Input
    {
        private static readonly HashSet<string> Held = new HashSet<string>(), Now = new HashSet<string>(), Before = new HashSet<string>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static void SetButton(string name, bool down)
        {
            if (down) Held.Add(name);
            else Held.Remove(name);
        }

        public static void SetAxis(string name, float value) => Axes[name] = value;

        public static void ResetInputAxes()
        {
            Held.Clear();
            Axes.Clear();
        }

        internal static void NextFrame()
        {
            Before.Clear();
            Before.UnionWith(Now);
            Now.Clear();
            Now.UnionWith(Held);
        }

        /// <summary>
        /// A button or axis name that was never set reads as false or 0 here, whereas Unity throws
        /// for a name missing from its input settings.
        /// </summary>
        public static bool GetButton(string name) => Now.Contains(name);
        public static bool GetButtonDown(string name) => Now.Contains(name) && !Before.Contains(name);
        public static bool GetButtonUp(string name) => !Now.Contains(name) && Before.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static float GetAxis(string name) => Axes.GetValueOrDefault(name);
    }

    public static class Resources
    {
        public static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> Loaded = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            if (Loaded.TryGetValue(path, out var prefab) || !prefabs.TryGetValue(path, out var build)) return prefab;
            bool wasInPrefab = PlayerLoop.inPrefab;
            PlayerLoop.inPrefab = true;
            prefab = Loaded[path] = build();
            PlayerLoop.inPrefab = wasInPrefab;
            prefab.name = path;
            prefab.build = build;
            return prefab;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        private static string _persistentDataPath;
        public static bool quitRequested;

        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(_persistentDataPath ??= Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Blast Project")).FullName;
            set => _persistentDataPath = value;
        }

        /// <summary>
        /// Quit only raises a flag here; Unity's closes the running player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        public static int Range(int min, int max) => Source.Next(min, max);
        /// <summary>
        /// The float range excludes max here because NextDouble stays below 1, whereas Unity's
        /// float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (v.sqrMagnitude > 1);
                return v;
            }
        }
    }

    public static class JsonUtility
    {
        // Public fields only, as Unity writes them.
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { info => { foreach (var p in info.Properties.Where(x => x.AttributeProvider is PropertyInfo).ToArray()) info.Properties.Remove(p); } }
            }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.pendingScene = sceneBuildIndex;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private event Action Listeners;

        public void AddListener(Action call) => Listeners += call;
        public void Invoke() => Listeners?.Invoke();
    }
}
