// Stand-in for the engine core: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform,
// ScriptableObject, inspector attributes, Time, coroutines, Application, Debug, Resources, Screen, Cursor, and the
// host's frame loop (PlayerLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    /// <summary>Base of every engine object; a destroyed object compares equal to null and converts to false.</summary>
    public class Object
    {
        private string _name = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.gameObject is object ? c.gameObject.name : _name;
            set
            {
                if (this is Component c && c.gameObject is object)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        private static bool Alive(Object o) => o is object && !o.destroyed;

        public static implicit operator bool(Object o) => Alive(o);

        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        /// <summary>Destroys at the end of the frame, or once <paramref name="t"/> more seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => PlayerLoop.QueueDestroy(obj, t);

        /// <summary>Moves the object's GameObject to a root that survives scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }

            // A child object is moved to the root here, keeping its world pose, and is then kept.
            // Unity instead warns that DontDestroyOnLoad only works on root objects and leaves the
            // object where it is.
            if (go.transform.parent is object)
            {
                go.transform.SetParent(null, true);
            }

            go.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            List<T> found = PlayerLoop.FindLive<T>(false, true);
            return found.Count > 0 ? found[0] : null;
        }

        public static Object FindObjectOfType(Type type) => PlayerLoop.FindLive<Object>(false, false).Find(type.IsInstanceOfType);

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return PlayerLoop.FindLive<T>(includeInactive, false).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset;
        internal bool kept;
        private bool _activeSelf = true;

        /// <summary>
        /// Any string is accepted as a tag here, and CompareTag simply compares strings. Unity
        /// reports an error when a tag that is not defined in its tag list is set or compared.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(typeof(Transform), name)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            isAsset = PlayerLoop.assetDepth > 0;
            transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.go = this;
            components.Add(transform);
            if (!isAsset)
            {
                PlayerLoop.objects.Add(this);
            }
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Whether the object runs: in the scene (not an asset) and not destroyed.</summary>
        internal bool Live => !isAsset && !destroyed;

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                PlayerLoop.Sync(this);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds required components first, gives serialized fields their empty values, then Awake/OnEnable.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // Asking for the Transform type the object already has returns that same
                // transform. Unity refuses to add a second Transform, logs an error and returns
                // null.
                return type.IsInstanceOfType(transform) ? transform : ReplaceTransform(type);
            }

            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in req.types)
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }

            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Serializer.Fill(c, 0);
            PlayerLoop.Sync(this);
            return c;
        }

        private Transform ReplaceTransform(Type type)
        {
            Transform old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.go = this;
            t.TakeOver(old);
            old.destroyed = true;
            components[0] = t;
            transform = t;
            return t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive, false);
            return list.ToArray();
        }

        private void Collect<T>(List<T> into, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }

            foreach (Component c in components)
            {
                if (c is T t)
                {
                    into.Add(t);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }

            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(into, includeInactive, firstOnly);
                if (firstOnly && into.Count > 0)
                {
                    return;
                }
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t is object; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        /// <summary>Calls the named method (public or not, no or one parameter) on every MonoBehaviour here.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= Messages.Send(c, methodName, value, 1);
                }
            }

            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awakened;
        internal bool started;
        internal bool enabledState;
        internal MethodInfo[] messages;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        /// <summary>Engine-side per-frame hook for stand-in components, run after MonoBehaviour.Update.</summary>
        internal virtual void EngineUpdate(float deltaTime)
        {
        }

        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            go.SendMessage(methodName, value, options);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    PlayerLoop.Sync(this);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    /// <summary>Script base; the engine finds Awake, OnEnable, Start, Update... by name, public or not.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now; stops when this object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }

            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + name + " is inactive");
                return null;
            }

            var c = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(c);
            c.Step();
            return c;
        }

        /// <summary>
        /// Only the Coroutine overload exists here. Unity can also stop a routine by its
        /// IEnumerator or by its method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in PlayerLoop.coroutines)
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.done = true;
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// Only fills serialized fields. Awake and OnEnable are never sent to the new object, while
        /// Unity calls both during CreateInstance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.Fill(so, 0);
            return so;
        }
    }

    /// <summary>Position, rotation and scale relative to the parent, plus the child hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent is null ? this : _parent.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>Re-parents; with worldPositionStays the world pose is kept, else the local one.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent))
            {
                return;
            }

            for (Transform t = p; t is object; t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Can't parent " + name + " under itself");
                    return;
                }
            }

            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            if (p is null)
            {
                go.kept = root.go.kept;
            }

            Attach(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = p is null ? ws : Div(ws, p.lossyScale);
            }

            PlayerLoop.Sync(go);
        }

        /// <summary>Links the parent without keeping the world pose or sending messages.</summary>
        internal void Attach(Transform p)
        {
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
        }

        /// <summary>Takes pose and hierarchy links from the transform it replaces (Transform to RectTransform).</summary>
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            _parent = old._parent;
            if (_parent is object)
            {
                _parent.children[_parent.children.IndexOf(old)] = this;
            }

            children.AddRange(old.children);
            foreach (Transform c in children)
            {
                c._parent = this;
            }
        }

        /// <summary>
        /// A root object is left in place here because it has no parent list to reorder. Unity also
        /// reorders root objects within their scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (_parent is object)
            {
                _parent.children.Remove(this);
                _parent.children.Insert(Math.Max(0, Math.Min(index, _parent.children.Count)), this);
            }
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.x * dir.x + dir.y * dir.y + dir.z * dir.z > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return _parent is null ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent is null ? point : _parent.InverseTransformPoint(point);
            return Div(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
        }

        private static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    /// <summary>UI transform; AddComponent&lt;RectTransform&gt;() or new GameObject(name, typeof(RectTransform)) swaps it in.</summary>
    public class RectTransform : Transform
    {
    }

    // ---- Inspector attributes (no behaviour) ----

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped here. Unity keeps it in a public header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        /// <summary>
        /// Both constructors drop their value here. Unity keeps it in a public height field, which
        /// the parameterless constructor sets to 8.
        /// </summary>
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The bounds are dropped here. Unity keeps them in public min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        /// <summary>
        /// Only the one-type constructor exists here. Unity also accepts two or three required
        /// types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    // ---- Time and coroutines ----

    public static class Time
    {
        /// <summary>Scaled frame time (0 while timeScale is 0); fixedDeltaTime during FixedUpdate.</summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        /// <summary>Waits in scaled time.</summary>
        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>A running routine; yields of null, WaitFor*, IEnumerator, Coroutine and AsyncOperation are understood.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _routine;
        internal bool done;
        private object _wait;
        private float _resumeAt;
        private int _frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        internal void Step()
        {
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }

            if (!more)
            {
                done = true;
                return;
            }

            _wait = _routine.Current;
            _frame = Time.frameCount;
            if (_wait is IEnumerator nested)
            {
                var child = new Coroutine(owner, nested);
                PlayerLoop.coroutines.Add(child);
                child.Step();
                _wait = child;
            }
            else if (_wait is WaitForSeconds w)
            {
                _resumeAt = Time.time + w.seconds;
            }
        }

        internal bool Ready(PlayerLoop.Phase phase)
        {
            switch (_wait)
            {
                case WaitForEndOfFrame _:
                    return phase == PlayerLoop.Phase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == PlayerLoop.Phase.Fixed;
                case Coroutine c:
                    return phase == PlayerLoop.Phase.Frame && c.done;
                case AsyncOperation op:
                    return phase == PlayerLoop.Phase.Frame && op.isDone;
                case WaitForSeconds _:
                    return phase == PlayerLoop.Phase.Frame && Time.frameCount > _frame && Time.time >= _resumeAt;
                default:
                    return phase == PlayerLoop.Phase.Frame && Time.frameCount > _frame;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }

        /// <summary>While false, a scene load waits at progress 0.9.</summary>
        public bool allowSceneActivation { get; set; } = true;
    }

    // ---- Small engine services ----

    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>Settable by the host.</summary>
        public static string version { get; set; } = "1.0";
        public static bool isPlaying => true;
        public static bool quitRequested { get; internal set; }
        public static string openedUrl { get; internal set; }

        /// <summary>Settable by the host; defaults to a per-process folder under the temp directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    // Unity's persistentDataPath is read-only and fixed for each application and
                    // platform. Here the default folder changes with each process id, so saved
                    // files are not found by a later process unless the host sets the path.
                    _persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Environment.ProcessId);
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
            set => _persistentDataPath = value;
        }

        /// <summary>
        /// Only records the request in quitRequested and keeps running. Unity closes the player,
        /// and ignores the call in the editor.
        /// </summary>
        public static void Quit() => quitRequested = true;

        /// <summary>
        /// Only stores the address in openedUrl. Unity hands the address to the system to open.
        /// </summary>
        public static void OpenURL(string url) => openedUrl = url;
    }

    public static class Debug
    {
        /// <summary>Silences Log, LogWarning and LogError (exceptions from messages are always printed).</summary>
        public static bool quiet;

        public static void Log(object message)
        {
            if (!quiet)
            {
                Console.WriteLine(message);
            }
        }

        public static void LogWarning(object message)
        {
            if (!quiet)
            {
                Console.WriteLine("Warning: " + message);
            }
        }

        public static void LogError(object message)
        {
            if (!quiet)
            {
                Console.Error.WriteLine("Error: " + message);
            }
        }

        /// <summary>Host API: the last exception a message, coroutine or tween threw (tests check it stays null).</summary>
        public static Exception lastException;

        public static void LogException(Exception exception)
        {
            lastException = exception;
            Console.Error.WriteLine(exception);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>Host API: makes <paramref name="asset"/> loadable under <paramref name="path"/>.</summary>
        public static void Register(string path, Object asset) => Assets[path] = asset;

        /// <summary>The registered asset, or the component T on a registered prefab; else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Paths resolve only to assets the host passed to Register. Unity loads assets from
            // Resources folders in the project.
            Assets.TryGetValue(path, out Object asset);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)))
            {
                return go.GetComponent<T>();
            }
            return asset as T;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These stay at 1920 by 1080 unless the host sets them. Unity's width and height are
        /// read-only and report the real window or display size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    // ---- Engine internals ----

    internal enum Msg
    {
        Awake,
        OnEnable,
        Start,
        Update,
        FixedUpdate,
        LateUpdate,
        OnDisable,
        OnDestroy
    }

    /// <summary>Finds and calls message methods by name; the most derived declaration wins, public or not.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<Type, MethodInfo[]> Tables = new Dictionary<Type, MethodInfo[]>();
        private static readonly Dictionary<(Type, string, int), (MethodInfo, bool)> Cache = new Dictionary<(Type, string, int), (MethodInfo, bool)>();

        /// <summary>Calls a lifecycle message (parameterless), looked up once per type.</summary>
        internal static void Send(Component target, Msg msg)
        {
            if (target.messages == null && !Tables.TryGetValue(target.GetType(), out target.messages))
            {
                string[] names = Enum.GetNames(typeof(Msg));
                target.messages = Array.ConvertAll(names, n => Find(target.GetType(), n, 0).method);
                Tables[target.GetType()] = target.messages;
            }

            MethodInfo m = target.messages[(int)msg];
            if (m != null)
            {
                Invoke(target, m, false, null);
            }
        }

        private static (MethodInfo method, bool hasArg) Find(Type type, string name, int maxParams)
        {
            if (Cache.TryGetValue((type, name, maxParams), out (MethodInfo, bool) cached))
            {
                return cached;
            }

            MethodInfo found = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxParams)
                    {
                        found = m;
                        break;
                    }
                }
            }

            return Cache[(type, name, maxParams)] = (found, found != null && found.GetParameters().Length == 1);
        }

        /// <summary>Calls the message if the component has it; exceptions are logged, as the engine does.</summary>
        internal static bool Send(Component target, string name, object arg, int maxParams)
        {
            (MethodInfo m, bool hasArg) = Find(target.GetType(), name, maxParams);
            if (m != null)
            {
                Invoke(target, m, hasArg, arg);
            }
            return m != null;
        }

        private static void Invoke(Component target, MethodInfo m, bool hasArg, object arg)
        {
            try
            {
                object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, hasArg ? new[] { arg } : null, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>What the engine's serializer does: empty values for fresh objects, and deep copies for Instantiate.</summary>
    internal static class Serializer
    {
        private const int MaxDepth = 10;
        private static readonly object Keep = new object();
        private static readonly Dictionary<Type, FieldInfo[]> CopyFields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> SerializedFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Instance fields below the engine base class (Transform, Component, ScriptableObject, Object).</summary>
        private static FieldInfo[] Fields(Type type)
        {
            if (CopyFields.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }

            Type stop = typeof(Transform).IsAssignableFrom(type) ? typeof(Transform)
                : typeof(Component).IsAssignableFrom(type) ? typeof(Component)
                : typeof(ScriptableObject).IsAssignableFrom(type) ? typeof(ScriptableObject)
                : typeof(Object).IsAssignableFrom(type) ? typeof(Object) : typeof(object);
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != stop; t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }

            return CopyFields[type] = list.ToArray();
        }

        private static FieldInfo[] Serialized(Type type)
        {
            if (!SerializedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                fields = Array.FindAll(Fields(type), f => !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)));
                SerializedFields[type] = fields;
            }
            return fields;
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A [Serializable] class of the game's own (not an engine object, event, delegate or system type).</summary>
        private static bool IsPlain(Type t)
        {
            return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0
                && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t)
                && !typeof(UnityEventBase).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Null serialized events, arrays, lists, strings and plain classes get empty values.</summary>
        internal static void Fill(object target, int depth)
        {
            foreach (FieldInfo f in Serialized(target.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        v = Activator.CreateInstance(ft, true);
                    }
                    else if (ft == typeof(string))
                    {
                        v = "";
                    }
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        v = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (IsList(ft))
                    {
                        v = Activator.CreateInstance(ft);
                    }
                    else if (IsPlain(ft) && depth < MaxDepth)
                    {
                        v = New(ft);
                        Fill(v, depth + 1);
                    }

                    if (v != null)
                    {
                        f.SetValue(target, v);
                    }
                }
                else if (IsPlain(v.GetType()) && depth < MaxDepth)
                {
                    Fill(v, depth + 1);
                }
            }
        }

        /// <summary>
        /// Copies fields from <paramref name="src"/> to <paramref name="dst"/>: values, engine-object references
        /// (through <paramref name="map"/>), events, arrays, lists and plain classes; other references keep dst's own.
        /// </summary>
        internal static void Copy(object src, object dst, Dictionary<object, object> map, int depth)
        {
            // Every instance field below the engine base class is copied, private fields without
            // SerializeField included. Unity's Instantiate carries over only serialized fields, so
            // a private plain field here keeps the source's value where Unity would leave the
            // field initializer's value.
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                object v = Value(f.GetValue(src), map, depth);
                if (v != Keep)
                {
                    f.SetValue(dst, v);
                }
            }
        }

        private static object Value(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null)
            {
                return Keep;
            }

            Type t = v.GetType();
            if (v is Object || t.IsValueType || v is string)
            {
                return v is Object && map.TryGetValue(v, out object clone) ? clone : v;
            }

            if (v is UnityEventBase e)
            {
                return e.CloneForInstantiate(o => o is object && map.TryGetValue(o, out object c) ? c : o);
            }

            if (v is Array a && t.GetArrayRank() == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object item = Value(a.GetValue(i), map, depth);
                    copy.SetValue(item == Keep ? a.GetValue(i) : item, i);
                }
                return copy;
            }

            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v)
                {
                    object item = Value(x, map, depth);
                    copy.Add(item == Keep ? x : item);
                }
                return copy;
            }

            if (IsPlain(t) && depth < MaxDepth)
            {
                object copy = New(t);
                Copy(v, copy, map, depth + 1);
                return copy;
            }

            return Keep;
        }
    }

    /// <summary>Instantiate: copies a hierarchy, pointing references inside it at the copies.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                Serializer.Copy(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone;
            using (PlayerLoop.Loading())
            {
                clone = CloneTree(src, map);
                foreach (KeyValuePair<object, object> pair in map)
                {
                    if (pair.Key is Component)
                    {
                        Serializer.Copy(pair.Key, pair.Value, map, 0);
                    }
                }

                clone.name = src.name + "(Clone)";
                if (parent is object)
                {
                    clone.transform.SetParent(parent, false);
                }
                else
                {
                    clone.transform.localPosition = src.transform.position;
                    clone.transform.localRotation = src.transform.rotation;
                }

                if (hasPose)
                {
                    clone.transform.position = position;
                    clone.transform.rotation = rotation;
                }

                PlayerLoop.Sync(clone);
            }

            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.transform.GetType(), src.name);
            dst.SetActive(src.activeSelf);
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.go = dst;
                    dst.components.Add(copy);
                    map[c] = copy;
                }
            }

            foreach (Transform child in src.transform.children)
            {
                CloneTree(child.gameObject, map).transform.Attach(dst.transform);
            }
            return dst;
        }
    }

    /// <summary>
    /// Host API for the frame loop: Tick/RunFor advance frames, Loading() defers Awake/OnEnable while objects are
    /// built, Assets() builds prefabs kept out of the scene, Reset() clears everything for a fresh test.
    /// </summary>
    public static class PlayerLoop
    {
        internal enum Phase
        {
            Fixed,
            Frame,
            EndOfFrame
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int assetDepth;
        private static int _loadingDepth;
        private static float _fixedAccumulator;
        private static bool _startsPending;
        private static readonly List<GameObject> PendingSync = new List<GameObject>();
        private static readonly List<Object> DestroyQueue = new List<Object>();
        private static readonly List<(Object obj, float at)> TimedDestroys = new List<(Object, float)>();

        private sealed class Scope : IDisposable
        {
            private Action _onDispose;

            public Scope(Action onDispose)
            {
                _onDispose = onDispose;
            }

            public void Dispose()
            {
                _onDispose?.Invoke();
                _onDispose = null;
            }
        }

        /// <summary>Awake/OnEnable of objects built inside wait until the outermost scope ends.</summary>
        public static IDisposable Loading()
        {
            _loadingDepth++;
            return new Scope(() =>
            {
                if (--_loadingDepth == 0)
                {
                    while (PendingSync.Count > 0)
                    {
                        GameObject[] pending = PendingSync.ToArray();
                        PendingSync.Clear();
                        foreach (GameObject go in pending)
                        {
                            Sync(go);
                        }
                    }
                }
            });
        }

        /// <summary>GameObjects created inside are assets (prefabs): no messages, no frames, not found.</summary>
        public static IDisposable Assets()
        {
            assetDepth++;
            return new Scope(() => assetDepth--);
        }

        public static void RunFor(float seconds, float step = 0.02f)
        {
            for (float left = seconds; left > step * 1e-3f; left -= step)
            {
                Tick(Math.Min(step, left));
            }
        }

        public static void Tick(float deltaSeconds)
        {
            Time.frameCount++;
            float dt = deltaSeconds * Time.timeScale;
            Time.deltaTime = dt;
            Time.time += dt;

            SceneManager.EngineTick();
            CallAll(Msg.Start);
            _fixedAccumulator += dt;
            // The catch-up loop has no cap. For example, Tick(1) at the default fixedDeltaTime of
            // 0.02 runs 50 FixedUpdate calls in one frame, while Unity limits the time caught up
            // per frame with Time.maximumDeltaTime.
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                // Only deltaTime switches to the fixed step here. Time.time keeps the frame value,
                // already advanced by the whole dt, whereas Unity reports Time.fixedTime from
                // inside FixedUpdate.
                Time.deltaTime = Time.fixedDeltaTime;
                CallAll(Msg.FixedUpdate);
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(Phase.Fixed);
            }

            Time.deltaTime = dt;
            CallAll(Msg.Start);
            CallAll(Msg.Update);
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    for (int i = 0; i < go.components.Count; i++)
                    {
                        if (!(go.components[i] is Behaviour b) || b.enabled)
                        {
                            go.components[i].EngineUpdate(dt);
                        }
                    }
                }
            }

            ResumeCoroutines(Phase.Frame);
            LeanTween.EngineTick(dt, deltaSeconds);
            CallAll(Msg.LateUpdate);
            ResumeCoroutines(Phase.EndOfFrame);

            for (int i = TimedDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.time >= TimedDestroys[i].at)
                {
                    DestroyQueue.Add(TimedDestroys[i].obj);
                    TimedDestroys.RemoveAt(i);
                }
            }

            FlushDestroys();
            Input.EndFrame();
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and resets time, input and coroutines.</summary>
        public static void Reset()
        {
            _loadingDepth = 0;
            assetDepth = 0;
            PendingSync.Clear();
            DestroyRoots(go => true);
            objects.Clear();
            coroutines.Clear();
            DestroyQueue.Clear();
            TimedDestroys.Clear();
            _fixedAccumulator = 0f;
            _startsPending = false;
            Time.deltaTime = Time.time = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Input.Reset();
            LeanTween.EngineReset();
            Debug.lastException = null;
            Application.quitRequested = false;
            Application.openedUrl = null;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            SceneManager.Reset();
        }

        /// <summary>Scene change: destroys every root not kept by DontDestroyOnLoad now, then runs the builder.</summary>
        internal static void LoadScene(Action build)
        {
            DestroyRoots(go => !go.kept);
            using (Loading())
            {
                build();
            }
        }

        private static void DestroyRoots(Predicate<GameObject> which)
        {
            // As a scene unloads, every object is disabled before any is destroyed.
            var roots = objects.FindAll(go => go.transform.parent is null && which(go));
            var all = new List<Component>();
            foreach (GameObject go in roots)
            {
                Subtree(go, all);
            }

            foreach (Component c in all)
            {
                Disable(c);
            }

            foreach (GameObject go in roots)
            {
                DestroyNow(go);
            }
            objects.RemoveAll(g => g.destroyed);
        }

        /// <summary>Brings messages up to date for the object's subtree: Awake, OnEnable, OnDisable.</summary>
        internal static void Sync(GameObject go)
        {
            if (!go.Live)
            {
                return;
            }

            if (_loadingDepth > 0)
            {
                PendingSync.Add(go);
                return;
            }

            foreach (Component c in go.components.ToArray())
            {
                SyncComponent(c);
            }

            foreach (Transform child in go.transform.children.ToArray())
            {
                Sync(child.gameObject);
            }
        }

        internal static void Sync(Component c)
        {
            if (_loadingDepth > 0)
            {
                Sync(c.gameObject);
            }
            else if (c.gameObject.Live)
            {
                SyncComponent(c);
            }
        }

        private static void SyncComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed)
            {
                return;
            }

            GameObject go = c.gameObject;
            if (!c.awakened)
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }

                c.awakened = true;
                Messages.Send(c, Msg.Awake);
            }

            if (!go.activeInHierarchy)
            {
                mb.StopAllCoroutines();
            }

            bool want = go.activeInHierarchy && mb.enabled && !c.destroyed;
            if (want != c.enabledState)
            {
                c.enabledState = want;
                _startsPending |= want && !c.started;
                Messages.Send(c, want ? Msg.OnEnable : Msg.OnDisable);
            }
        }

        /// <summary>Start for enabled behaviours not yet started; other messages for started ones.</summary>
        private static void CallAll(Msg message)
        {
            if (message == Msg.Start)
            {
                if (!_startsPending)
                {
                    return;
                }
                _startsPending = false;
            }

            foreach (GameObject go in objects.ToArray())
            {
                List<Component> list = go.components;
                for (int i = 0; i < list.Count; i++)
                {
                    Component c = list[i];
                    if (c.enabledState && !c.destroyed && c.started == (message != Msg.Start))
                    {
                        c.started = true;
                        Messages.Send(c, message);
                    }
                }
            }
        }

        private static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy))
                {
                    c.done = true;
                }

                if (!c.done && c.Ready(phase))
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }

            if (delay > 0f)
            {
                TimedDestroys.Add((obj, Time.time + delay));
            }
            else if (!DestroyQueue.Contains(obj))
            {
                DestroyQueue.Add(obj);
            }
        }

        private static void FlushDestroys()
        {
            while (DestroyQueue.Count > 0)
            {
                Object[] queue = DestroyQueue.ToArray();
                DestroyQueue.Clear();
                foreach (Object o in queue)
                {
                    DestroyNow(o);
                }
            }
            objects.RemoveAll(g => g.destroyed);
        }

        /// <summary>OnDisable then OnDestroy for the subtree (or the one component), then marks it destroyed.</summary>
        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }

            if (obj is GameObject go)
            {
                var all = new List<Component>();
                Subtree(go, all);
                foreach (Component c in all)
                {
                    Disable(c);
                }

                foreach (Component c in all)
                {
                    if (c.awakened && c is MonoBehaviour)
                    {
                        Messages.Send(c, Msg.OnDestroy);
                    }
                }

                go.transform.Attach(null);
                foreach (Component c in all)
                {
                    c.destroyed = true;
                    c.gameObject.destroyed = true;
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                // A Transform passed to Destroy matches none of these branches, so it is silently
                // left alone. Unity logs an error that destroying the transform component is not
                // permitted.
                Disable(c);
                if (c.awakened && c is MonoBehaviour)
                {
                    Messages.Send(c, Msg.OnDestroy);
                }

                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.destroyed = true;
            }
        }

        private static void Disable(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (c.enabledState)
                {
                    c.enabledState = false;
                    Messages.Send(c, Msg.OnDisable);
                }
            }
        }

        private static void Subtree(GameObject go, List<Component> into)
        {
            into.AddRange(go.components);
            foreach (Transform child in go.transform.children)
            {
                Subtree(child.gameObject, into);
            }
        }

        /// <summary>Live scene objects (GameObjects or components) of the type; active ones only unless asked.</summary>
        internal static List<T> FindLive<T>(bool includeInactive, bool firstOnly) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in objects)
            {
                if (go.destroyed)
                {
                    continue;
                }

                if (go is T g && (includeInactive || go.activeInHierarchy))
                {
                    found.Add(g);
                }

                foreach (Component c in go.components)
                {
                    if (c is T t && (includeInactive || go.activeInHierarchy))
                    {
                        found.Add(t);
                    }
                }

                if (firstOnly && found.Count > 0)
                {
                    break;
                }
            }
            return found;
        }
    }
}

namespace UnityEngine.Playables
{
}

namespace UnityEngine.Assertions
{
}

namespace UnityEngine.Serialization
{
}
