// Stand-in for the Unity engine (UnityEngine): the objects, components, frame loop, coroutines and scenes that the
// scripts in src/ use, run headless with no renderer. Engine is the stand-in's own host side: the start and the tests
// register the scenes with it and run its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SkiaSharp;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null ? b.destroyed : b is null && a.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        internal Object Copy() => (Object)MemberwiseClone();
        /// <summary>
        /// Only a GameObject is cloned here; Unity also takes a component, clones its whole object
        /// and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone(original as GameObject, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)Engine.Clone(original as GameObject, parent);
        /// <summary>
        /// Only a GameObject is removed; given a component this does nothing, where Unity removes
        /// that component from its object.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj as GameObject);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }
        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is called, as Unity would call on the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        /// <summary>
        /// Inactive children are searched too, where Unity's GetComponentInChildren skips inactive
        /// objects by default.
        /// </summary>
        public T GetComponentInChildren<T>() =>
            GetComponent<T>() is T c && c != null ? c : transform.children.Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(x => x != null);
        public T[] GetComponentsInChildren<T>() => !active ? new T[0] :
            components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Awake(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool started;
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(routine);
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent => parentTransform;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only direct children are matched by name; Unity's Find also follows slash-separated
        /// paths such as a/b.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public void SetParent(Transform p) => SetParent(p, true);
        /// <summary>
        /// worldPositionStays is ignored; Unity would adjust the local position, rotation and scale
        /// to keep the world ones.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parentTransform != null) parentTransform.children.Remove(this); else Engine.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null) p.children.Add(this); else Engine.roots.Add(gameObject);
        }
        public void SetAsFirstSibling() => MoveTo(0);
        public void SetAsLastSibling() => MoveTo(-1);
        void MoveTo(int i)
        {
            if (parentTransform == null) { Engine.roots.Remove(gameObject); Engine.roots.Insert(i < 0 ? Engine.roots.Count : i, gameObject); }
            else { var l = parentTransform.children; l.Remove(this); l.Insert(i < 0 ? l.Count : i, this); }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta, anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Anchors are ignored: the size is sizeDelta alone, which in Unity holds only when
        /// anchorMin equals anchorMax.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        internal void CopyFrom(RectTransform o) { anchoredPosition = o.anchoredPosition; sizeDelta = o.sizeDelta; anchorMin = o.anchorMin; anchorMax = o.anchorMax; pivot = o.pivot; }
    }

    public class Sprite : Object { }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool done; }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } = true; }

    public static class Engine
    {
        // Like Unity's, the main thread's context: awaits resume, and async void methods' exceptions are logged, in a frame.
        class MainThread : System.Threading.SynchronizationContext
        {
            internal readonly Queue<(System.Threading.SendOrPostCallback, object)> posted = new Queue<(System.Threading.SendOrPostCallback, object)>();
            public override void Post(System.Threading.SendOrPostCallback d, object state) { lock (posted) posted.Enqueue((d, state)); }
        }
        static readonly MainThread context = new MainThread();

        class Routine { public MonoBehaviour owner; public IEnumerator it; public object wait; public float due; public int frame; public Coroutine handle; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static List<Component> pendingAwake;
        static int? sceneToLoad;
        static bool framing;
        public static float deltaTime = 1f / 30f;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static readonly List<string> Errors = new List<string>();

        public static void Register(int index, Action build) => scenes[index] = build;

        // Keeps a root object out of the scene, as a prefab asset is: not updated, shown or found, only cloned.
        public static void Detach(GameObject prefab) => roots.Remove(prefab);

        public static void Load(int index)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            foreach (var go in roots.ToList()) DestroyNow(go);
            roots.Clear();
            routines.Clear();
            pendingAwake = new List<Component>();
            scenes[index]();
            var awake = pendingAwake;
            pendingAwake = null;
            foreach (var c in awake) Awake(c);
        }

        public static IEnumerable<GameObject> All(bool activeOnly)
        {
            IEnumerable<GameObject> Walk(GameObject g) =>
                activeOnly && !g.active ? Enumerable.Empty<GameObject>() : new[] { g }.Concat(g.transform.children.SelectMany(t => Walk(t.gameObject)));
            return roots.ToList().SelectMany(Walk);
        }

        public static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

        public static void Run(float seconds)
        {
            for (float end = time + seconds; time < end - 1e-4f;) Frame();
        }

        public static bool Frame()
        {
            framing = true;
            var live = All(true).SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.enabled).ToList();
            foreach (var b in live.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (var b in live) if (!b.destroyed) Call(b, "Update");
            while (true)
            {
                (System.Threading.SendOrPostCallback d, object state) next;
                lock (context.posted) { if (context.posted.Count == 0) break; next = context.posted.Dequeue(); }
                try { next.d(next.state); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var r in routines.ToList())
            {
                bool ready = r.wait switch
                {
                    WaitForSeconds _ => time >= r.due - 1e-4f,
                    AsyncOperation op => op.isDone && frameCount > r.frame,
                    Coroutine c => c.done,
                    WaitForEndOfFrame _ => false,
                    _ => frameCount > r.frame,
                };
                if (ready) Step(r);
            }
            foreach (var r in routines.Where(r => r.wait is WaitForEndOfFrame).ToList()) Step(r);
            foreach (var g in doomed.ToList()) DestroyNow(g);
            doomed.Clear();
            time += deltaTime;
            frameCount++;
            framing = false;
            if (sceneToLoad is not int s) return false;
            sceneToLoad = null;
            Load(s);
            return true;
        }

        internal static void LoadScene(int index) => sceneToLoad = index;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator it)
        {
            var r = new Routine { owner = owner, it = it, handle = new Coroutine() };
            routines.Add(r);
            // On an inactive owner the routine ends at once without running, where Unity refuses
            // to start it and logs an error.
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutine(Coroutine handle) => routines.RemoveAll(r => r.handle == handle);

        static void Step(Routine r)
        {
            if (!routines.Contains(r)) return; // stopped meanwhile
            bool more = false;
            if (r.owner != null && r.owner.gameObject.activeInHierarchy)
            {
                try { more = r.it.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            if (!more) { r.handle.done = true; routines.Remove(r); return; }
            r.wait = r.it.Current;
            r.frame = framing ? frameCount : frameCount - 1;
            if (r.wait is WaitForSeconds w) r.due = time + w.seconds;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static void Call(Component c, string method)
        {
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Awake(Component c)
        {
            // Awake runs on adding or once the scene is built, even on an inactive object; Unity
            // delays it until the object is first activated.
            if (pendingAwake != null) pendingAwake.Add(c);
            else if (c is MonoBehaviour) Call(c, "Awake");
        }

        internal static void Destroy(GameObject g) { if (g != null) doomed.Add(g); }

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var t in g.transform.children.ToList()) DestroyNow(t.gameObject);
            foreach (var c in g.components.ToList()) { if (c is MonoBehaviour) Call(c, "OnDestroy"); c.destroyed = true; }
            g.transform.SetParent(null);
            roots.Remove(g);
            g.destroyed = true;
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
                        else if (v is Events.UnityEventBase) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    }
            if (parent != null) copy.transform.SetParent(parent, false);
            foreach (var c in map.Values.OfType<Component>().ToList()) Awake(c);
            return copy;
        }

        static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(map.Count == 0 ? g.name + "(Clone)" : g.name) { active = g.active };
            map[g] = copy;
            map[g.transform] = copy.transform;
            ((RectTransform)copy.transform).CopyFrom((RectTransform)g.transform);
            foreach (var c in g.components.Skip(1))
            {
                // Every field is copied shallowly, so a list or array is shared with the original,
                // where Unity's Instantiate copies serialized fields only and leaves the rest at
                // their defaults.
                var n = (Component)c.Copy();
                n.gameObject = copy;
                if (n is Behaviour b) b.started = false;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (var t in g.transform.children) CloneTree(t.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts the same fixed step set in Engine, 1/30 second by default, where Unity
        /// measures each frame's real duration.
        /// </summary>
        public static float deltaTime => Engine.deltaTime;
    }

    public static class Debug
    {
        static void Write(string level, object message)
        {
            if (level != "Log") Engine.Errors.Add(level + ": " + message);
            Console.Error.WriteLine($"[{level}] {message}");
        }
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception e) => Write("Exception", e);
    }

    public static class Application
    {
        public static string version { get; set; } = "";
        /// <summary>
        /// The folder comes from FARM_DATA, or data under the working folder, where Unity gives a
        /// per-application folder of the platform.
        /// </summary>
        public static string persistentDataPath => Path.GetFullPath(Environment.GetEnvironmentVariable("FARM_DATA") ?? "data");
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        /// <summary>
        /// No prompt is shown and the request is done at once; the answer is no only for the mode
        /// named in FARM_DENY.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => new AsyncOperation();
        public static bool HasUserAuthorization(UserAuthorization mode) => Environment.GetEnvironmentVariable("FARM_DENY") != mode.ToString();
    }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes, unchanged when orientation is set, where Unity reports the display's
        /// current size.
        /// </summary>
        public static int width = 1080, height = 2280;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            using var bitmap = new SKBitmap(Screen.width, Screen.height);
            // Nothing is rendered, so the file is an all-black PNG of the screen size, where Unity
            // captures the rendered frame.
            bitmap.Erase(SKColors.Black);
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            File.WriteAllBytes(filename, data.ToArray());
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public Vector2 normalized { get { var m = (float)Math.Sqrt(x * x + y * y); return m > 1e-5f ? new Vector2(x / m, y / m) : new Vector2(0, 0); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }
    public struct LocationInfo { public float latitude, longitude; }

    // The phone's GPS, a device: FARM_LOCATION holds "latitude,longitude"; unset, the service is disabled.
    public class LocationService
    {
        LocationServiceStatus state;
        int startFrame;
        static string[] Setting => Environment.GetEnvironmentVariable("FARM_LOCATION")?.Split(',');
        public bool isEnabledByUser => Setting != null;
        static bool Fix => Setting?.Length == 2;
        public LocationServiceStatus status => state == LocationServiceStatus.Initializing && Engine.frameCount > startFrame && Fix ? LocationServiceStatus.Running : state;
        public LocationInfo lastData => Fix ? new LocationInfo { latitude = float.Parse(Setting[0]), longitude = float.Parse(Setting[1]) } : new LocationInfo();
        public void Start() { state = isEnabledByUser ? LocationServiceStatus.Initializing : LocationServiceStatus.Failed; startFrame = Engine.frameCount; }
        public void Stop() => state = LocationServiceStatus.Stopped;
    }

    public static class Input
    {
        public static readonly LocationService location = new LocationService();
        public static DeviceOrientation deviceOrientation =>
            Enum.TryParse(Environment.GetEnvironmentVariable("FARM_ORIENTATION"), out DeviceOrientation o) ? o : DeviceOrientation.Portrait;
    }

    // The phone's speaker: time advances with game time while it plays, and it stops at the clip's end.
    public class AudioSource : Behaviour
    {
        AudioClip current;
        public AudioClip clip { get => current; set { current = value; Stop(); } }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public void Play() => isPlaying = clip != null;
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; time = 0; }
        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time >= clip.length) Stop();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
    }
}

namespace UnityEngine.Android
{
    public static class Permission { }
}

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this UnityEngine.Component component) where T : UnityEngine.Component => component.gameObject.AddComponent<T>();
    }
}
