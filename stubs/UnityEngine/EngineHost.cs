// Stand-in for the Unity player loop: frames, lifecycle messages, coroutines, deferred destroys and
// scene loads, driven by the host program (the start program or a test). Renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static event Action FrameStarted;
        public static bool QuitRequested;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        internal static bool Building;
        internal static string ActiveScene = "";
        internal static string PendingScene;

        static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly List<Object> PendingDestroy = new List<Object>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> SceneObjects => Roots.ToArray().Where(r => !r._prefab).SelectMany(Walk);

        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform._children.ToArray())
                foreach (var c in Walk(child.gameObject)) yield return c;
        }

        internal static void AddRoot(GameObject go) => Roots.Add(go);
        internal static void RemoveRoot(GameObject go) => Roots.Remove(go);

        public static void MakePrefab(GameObject go)
        {
            foreach (var g in Walk(go)) g._prefab = true;
        }

        public static void LoadScene(string name)
        {
            foreach (var root in Roots.ToArray())
                if (!root._prefab && !root._keep) DestroyNow(root);
            PendingScene = null;
            ActiveScene = name;
            Time.LevelLoaded();
            var before = Roots.ToArray();
            Building = true;
            try { Scenes[name](); }
            finally { Building = false; }
            foreach (var root in Roots.Except(before).ToArray())
            {
                foreach (var c in root.GetComponentsInChildren<Component>(true)) Cloner.Deserialized(c);
                if (!root._prefab && root.activeSelf) Activate(root);
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < frames && !QuitRequested; i++) RunFrame(1f / 60f);
        }

        public static void RunFrame(float seconds)
        {
            FrameStarted?.Invoke();
            float dt = Math.Min(seconds, Time.maximumDeltaTime) * Time.timeScale;
            float target = Time._time + dt;
            while (Time.fixedDeltaTime > 0f && Time._fixedTime + Time.fixedDeltaTime <= target + 1E-5f)
            {
                Time._fixedTime += Time.fixedDeltaTime;
                Time._inFixed = true;
                RunStarts();
                Broadcast("FixedUpdate");
                Resume(c => c.Waiting is WaitForFixedUpdate);
                Time._inFixed = false;
            }
            Time._time = target;
            Time._deltaTime = dt;
            RunStarts();
            Broadcast("Update");
            Resume(c => c.SteppedFrame != Time.frameCount && !(c.Waiting is WaitForFixedUpdate)
                && (!(c.Waiting is WaitForSeconds) || Time._time >= c.ResumeAt) && (!(c.Waiting is Coroutine w) || w.Done));
            Broadcast("LateUpdate");
            foreach (var obj in PendingDestroy.ToArray()) DestroyNow(obj);
            PendingDestroy.Clear();
            if (PendingScene != null) LoadScene(PendingScene);
            Input.EndFrame();
            Time.frameCount++;
        }

        public static void Trigger(GameObject a, GameObject b, bool enter)
        {
            var method = enter ? "OnTriggerEnter" : "OnTriggerExit";
            var colliderA = a.GetComponent<Collider>() ?? a.AddComponent<Collider>();
            var colliderB = b.GetComponent<Collider>() ?? b.AddComponent<Collider>();
            if (a.activeInHierarchy && b.activeInHierarchy)
            {
                a.SendMessage(method, colliderB);
                b.SendMessage(method, colliderA);
            }
        }

        public static void Collide(GameObject a, GameObject b)
        {
            var colliderA = a.GetComponent<Collider>() ?? a.AddComponent<Collider>();
            var colliderB = b.GetComponent<Collider>() ?? b.AddComponent<Collider>();
            a.SendMessage("OnCollisionEnter", new Collision(colliderB));
            b.SendMessage("OnCollisionEnter", new Collision(colliderA));
        }

        public static void Reset()
        {
            foreach (var root in Roots.ToArray()) DestroyNow(root);
            Roots.Clear();
            PendingDestroy.Clear();
            Coroutines.Clear();
            PendingScene = null;
            QuitRequested = false;
            Exceptions.Clear();
            Input.Reset();
            Time.Reset();
        }

        // Lifecycle.

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go._destroyed) return;
            foreach (var c in go._components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject._activeSelf) Activate(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (c._destroyed) return;
            if (!c._awoken)
            {
                c._awoken = true;
                Send(c, "Awake", null);
            }
            if (c is Behaviour b && b._enabled && !c._enabledCalled && c.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            b._enabledCalled = true;
            Send(b, "OnEnable", null);
        }

        internal static void Disable(Behaviour b)
        {
            b._enabledCalled = false;
            Send(b, "OnDisable", null);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is MonoBehaviour m) StopCoroutines(m);
                if (c is Behaviour b && b._enabledCalled) Disable(b);
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject._activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!PendingDestroy.Contains(obj)) PendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go._components.ToArray()) DestroyComponent(c);
                go._destroyed = true;
                if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
                else Roots.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject?._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour m) StopCoroutines(m);
            if (c is Behaviour b && b._enabledCalled) Disable(b);
            if (c._awoken) Send(c, "OnDestroy", null);
            c._destroyed = true;
        }

        static bool Pending(Component c) => PendingDestroy.Contains(c) || PendingDestroy.Contains(c.gameObject);

        static IEnumerable<Component> Live() =>
            SceneObjects.Where(go => go.activeInHierarchy).SelectMany(go => go._components.ToArray())
                .Where(c => c is Behaviour b && b._enabled && c._awoken && !c._destroyed);

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var waiting = Live().Where(c => !c._started && !Pending(c)).ToArray();
                if (waiting.Length == 0) return;
                foreach (var c in waiting)
                {
                    if (c._started || c._destroyed || !((Behaviour)c).isActiveAndEnabled) continue;
                    c._started = true;
                    Send(c, "Start", null);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (var c in Live().Where(c => c._started && Find(c.GetType(), message) != null).ToArray())
                if (!c._destroyed && ((Behaviour)c).isActiveAndEnabled && !Pending(c)) Send(c, message, null);
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out var method)) return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return Methods[(type, name)] = method;
        }

        internal static void Send(Component c, string name, object value)
        {
            var method = Find(c.GetType(), name);
            if (method == null) return;
            var args = method.GetParameters().Length == 0 ? null : new[] { value };
            try
            {
                var result = method.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour m) StartCoroutine(m, routine);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Exceptions.Add(e.InnerException);
                Console.Error.WriteLine(e.InnerException);
            }
        }

        // Coroutines.

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner, Routine = routine };
            Step(co);
            if (!co.Done) Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Coroutines.Where(c => c.Owner == (object)owner).ToArray()) StopCoroutine(co);
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.Done = true;
            Coroutines.Remove(co);
        }

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.Done || !ready(co)) continue;
                if (!co.Owner || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Done = true;
                    Coroutines.Remove(co);
                    continue;
                }
                Step(co);
                if (co.Done) Coroutines.Remove(co);
            }
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.Routine.MoveNext())
                {
                    co.Done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
                Console.Error.WriteLine(e);
                co.Done = true;
                return;
            }
            // Resume only waits on WaitForSeconds, WaitForFixedUpdate or a Coroutine. Any other
            // yielded value, including WaitForEndOfFrame or a nested IEnumerator, just resumes on
            // the next frame, whereas Unity runs a yielded IEnumerator to its end before
            // continuing.
            co.Waiting = co.Routine.Current;
            co.SteppedFrame = Time.frameCount;
            if (co.Waiting is WaitForSeconds wait) co.ResumeAt = Time._time + wait.Seconds;
        }
    }

    public static class Time
    {
        internal static float _time, _fixedTime, _deltaTime, _levelLoadTime;
        internal static bool _inFixed;

        public static float time => _inFixed ? _fixedTime : _time;
        public static float deltaTime => _inFixed ? fixedDeltaTime : _deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// Any value is stored here, negative ones included, whereas Unity refuses a negative time
        /// scale and logs an error instead.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad => time - _levelLoadTime;
        public static int frameCount { get; internal set; }

        internal static void LevelLoaded() => _levelLoadTime = _time;

        internal static void Reset()
        {
            _time = _fixedTime = _deltaTime = _levelLoadTime = 0f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The name is not checked here. At the end of the frame, EngineHost.LoadScene destroys the
        /// current scene's objects and then throws KeyNotFoundException for an unknown name, which
        /// also skips the rest of that RunFrame. Unity instead logs an error and keeps the current
        /// scene.
        /// </summary>
        public static void LoadScene(string sceneName) => EngineHost.PendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = EngineHost.ActiveScene };
    }
}
