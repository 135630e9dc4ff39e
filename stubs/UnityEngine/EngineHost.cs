// Stand-in for the Unity player loop (no Unity counterpart as a class): scenes, frames, life cycle, coroutines, invokes,
// destroys, trigger contacts, inspector-field filling and Instantiate. The player (player/) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class MainThreadScheduler : System.Threading.Tasks.TaskScheduler
    {
        readonly System.Collections.Concurrent.ConcurrentQueue<System.Threading.Tasks.Task> queue = new System.Collections.Concurrent.ConcurrentQueue<System.Threading.Tasks.Task>();
        System.Threading.Thread owner;
        protected override void QueueTask(System.Threading.Tasks.Task t) => queue.Enqueue(t);
        protected override bool TryExecuteTaskInline(System.Threading.Tasks.Task t, bool queued) => System.Threading.Thread.CurrentThread == owner && TryExecuteTask(t);
        protected override IEnumerable<System.Threading.Tasks.Task> GetScheduledTasks() => queue.ToArray();
        public void Drain() { owner = System.Threading.Thread.CurrentThread; while (queue.TryDequeue(out var t)) TryExecuteTask(t); }
    }

    public static class EngineHost
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Component> pending = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour b, string m, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object o, float at)> destroys = new List<(Object, float)>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), (MethodInfo m, int n)> msgCache = new Dictionary<(Type, string), (MethodInfo, int)>();
        static bool building;
        static int batch;
        internal static int assetDepth;
        internal static string pendingScene, loadedLevel = "";
        internal static string resourcesRoot;
        static float fixedAccum;

        // ---------- public API for the player ----------
        public static void Init(string dataDir)
        {
            mainThread = System.Threading.Thread.CurrentThread;
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = Application.dataPath = dataDir;
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            resourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
            PlayerPrefs.Load();
        }
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string name)
        {
            foreach (var g in all.ToArray()) if (!g.destroyed && !g.asset && !g.keep && g.transform.parent == null) DestroyNow(g);
            Compact();
            loadedLevel = name;
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not registered"); return; }
            building = true;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            Flush();
        }
        // Continuations handed to the main thread (Firebase's ContinueWithOnMainThread) run here at the start of each frame.
        // A plain ContinueWith runs on a pool thread, as in Unity, where the engine's API throws (MainThreadOnly).
        public static readonly MainThreadScheduler MainThread = new MainThreadScheduler();
        static System.Threading.Thread mainThread;
        internal static void MainThreadOnly(string api)
        {
            if (System.Threading.Thread.CurrentThread != mainThread) throw new UnityException(api + " can only be called from the main thread.");
        }
        public static void Frame()
        {
            MainThread.Drain();
            // Unity takes deltaTime and realtimeSinceStartup from wall-clock time. Here every
            // frame counts as exactly 1/60 s, so Run(1) is 60 frames and Run(0.5f) is 30, however
            // fast the host actually runs.
            float dt = 1f / 60f;
            Time.frameCount++;
            Time.deltaTime = dt * Time.timeScale;
            Time.realtimeSinceStartup += dt;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            RunStarts();
            // Unity steps FixedUpdate by Time.fixedDeltaTime of scaled time, which is 0.02 s by
            // default. Here there is one step per frame at timeScale 1, and fixedAccum carries the
            // remainder, so timeScale 0.5 gives a step every second frame (0.5, then 1.0 ≥ 0.999)
            // and timeScale 2 gives two steps per frame.
            fixedAccum += Time.timeScale;
            while (fixedAccum >= 0.999f)
            {
                fixedAccum -= 1;
                foreach (var b in Live()) if (b.started && b.onEnabled) Send(b, "FixedUpdate");
                Physics();
            }
            RunStarts();
            foreach (var b in Live()) if (b.started && b.onEnabled) Send(b, "Update");
            RunInvokes();
            StepCoroutines(false);
            foreach (var b in Live()) if (b.started && b.onEnabled) Send(b, "LateUpdate");
            StepCoroutines(true);
            Input.EndFrame();
            foreach (var d in destroys.ToArray()) if (d.at <= Time.time) { destroys.Remove(d); DestroyNow(d.o); }
            Compact();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
        }
        public static void Run(float seconds) { for (int i = 0, n = (int)Math.Round(seconds * 60); i < n; i++) Frame(); }
        public static void Quit()
        {
            foreach (var b in behaviours.ToArray()) if (b) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
        public static void Pause(bool paused)
        {
            foreach (var b in behaviours.ToArray()) if (b) Send(b, "OnApplicationPause", paused);
            foreach (var b in behaviours.ToArray()) if (b) Send(b, "OnApplicationFocus", !paused);
        }
        public static IEnumerable<GameObject> AllObjects => all.Where(g => !g.destroyed && !g.asset && g.transform.root.gameObject.asset == false).ToArray();
        public static void PointerDown(float x, float y) => Input.Down(x, y);
        public static void PointerMove(float x, float y) => Input.Move(x, y);
        public static void PointerUp() => Input.Up();
        public static void PressKey(KeyCode key) => Input.Press(key);
        /// <summary>A call stored in the scene or prefab (the inspector's event list): kept by copies made with Instantiate.</summary>
        public static void AddPersistentListener(Events.UnityEventBase e, Object target, string method) => e.persistent.Add((target, method));

        // ---------- objects and components ----------
        internal static void Register(GameObject g) => all.Add(g);
        static void Compact() { all.RemoveAll(g => g.destroyed); behaviours.RemoveAll(b => b.destroyed); coroutines.RemoveAll(c => c.done); }
        static MonoBehaviour[] Live() => behaviours.Where(b => b.onEnabled && !b.destroyed).ToArray();

        internal static Transform NewChild(Transform parent, string name)
        {
            var g = new GameObject(name, parent.go.asset || parent.root.go.asset);
            if (parent is RectTransform) MakeRect(g);
            g.transform.parent_ = parent; parent.children.Add(g.transform);
            return g.transform;
        }
        static bool IsUI(Type t) { for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.UI") return true; return false; }
        static void MakeRect(GameObject g)
        {
            if (g.transform is RectTransform) return;
            var old = g.transform; var r = new RectTransform { go = g };
            r.CopyFrom(old); r.parent_ = old.parent_; r.children = old.children;
            if (old.parent_ != null) old.parent_.children[old.parent_.children.IndexOf(old)] = r;
            foreach (var c in r.children) c.parent_ = r;
            g.components[0] = r;
        }
        internal static Component AddComponent(GameObject g, Type t)
        {
            if (t == typeof(RectTransform) || IsUI(t)) MakeRect(g);
            if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = g;
            g.components.Add(c);
            pending.Add(c);
            if (!building && batch == 0) Flush();
            return c;
        }
        static void Flush()
        {
            batch++;
            try { for (int i = 0; i < pending.Count; i++) Fill(pending[i]); }
            finally { batch--; }
            var list = pending.ToArray(); pending.Clear();
            foreach (var c in list) Sync(c);
        }
        internal static void Sync(Component c)
        {
            if (c is not MonoBehaviour b || b.destroyed || building || b.go == null || pending.Contains(b)) return;
            bool active = b.go.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true; behaviours.Add(b);
                Send(b, "Awake");
                if (b.destroyed) return;
                Send(b, "OnApplicationPause", false); // as Unity: every behaviour gets it (running) just after Awake
                if (b.destroyed) return;
                active = b.go.activeInHierarchy;
            }
            bool on = active && b.enabled && b.awoken;
            if (on && !b.onEnabled) { b.onEnabled = true; Send(b, "OnEnable"); }
            else if (!on && b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
            if (!active) StopCoroutines(b);
        }
        internal static void SyncTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) Sync(c);
            foreach (var t in g.transform.children.ToArray()) SyncTree(t.go);
        }
        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = behaviours.Where(b => b.onEnabled && !b.started && !b.destroyed).ToArray();
                if (todo.Length == 0) return;
                foreach (var b in todo) if (b.onEnabled && !b.started) { b.started = true; Send(b, "Start"); }
            }
        }
        internal static IEnumerable<Object> Find(Type t, bool activeOnly)
        {
            foreach (var g in all.ToArray())
                if (!g.destroyed && (activeOnly ? g.activeInHierarchy : !g.transform.root.go.asset))
                {
                    if (t == typeof(GameObject)) { yield return g; continue; }
                    foreach (var c in g.components) if (t.IsInstanceOfType(c) && !c.destroyed) yield return c;
                }
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object o, float t) => destroys.Add((o, Time.time + t));
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var gos = new List<GameObject>();
                void Walk(GameObject x) { gos.Add(x); foreach (var t in x.transform.children) Walk(t.go); }
                Walk(g);
                foreach (var x in gos) foreach (var c in x.components.ToArray()) EndComponent(c);
                foreach (var x in gos) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
                g.transform.parent_?.children.Remove(g.transform);
                g.transform.parent_ = null;
            }
            else if (o is Component c)
            {
                // Unity logs an error when asked to destroy a Transform; this stub returns
                // silently.
                if (c is Transform) return;
                EndComponent(c);
                c.destroyed = true; c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void EndComponent(Component c)
        {
            if (c is not MonoBehaviour b || b.destroyed) return;
            if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
            StopCoroutines(b);
            invokes.RemoveAll(i => i.b == (object)b);
            if (b.awoken) Send(b, "OnDestroy");
        }

        // ---------- messages ----------
        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                if (m != null) return m;
            }
            return null;
        }
        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            var key = (b.GetType(), name);
            if (!msgCache.TryGetValue(key, out var e)) { var m = FindMethod(b.GetType(), name); msgCache[key] = e = (m, m?.GetParameters().Length ?? 0); }
            if (e.m == null) return;
            try
            {
                var r = e.m.Invoke(b, e.n == 0 ? null : args);
                if (r is IEnumerator it) StartCoroutine(b, it);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        // ---------- coroutines and invokes ----------
        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator e)
        {
            MainThreadOnly("StartCoroutine");
            if (e == null) return null;
            if (!b.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!"); return null; }
            var c = new Coroutine { owner = b };
            c.stack.Push(e);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
                var y = top.Current;
                if (y is IEnumerator ie) { c.stack.Push(ie); continue; }
                c.wait = y; c.waitFrame = Time.frameCount;
                c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
                return;
            }
        }
        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var y = c.wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (y)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt - 1e-5f;
                case WWW w: return w.isDone;
                case Coroutine other: return other.done;
                default: return Time.frameCount > c.waitFrame;
            }
        }
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (Ready(c, endOfFrame)) Step(c);
            }
        }
        internal static void StopCoroutines(MonoBehaviour b) { foreach (var c in coroutines) if (c.owner == (object)b) c.done = true; }
        internal static void AddInvoke(MonoBehaviour b, string m, float delay) => invokes.Add((b, m, Time.time + delay));
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time + 1e-5f || !invokes.Remove(i) || !i.b) continue;
                var m = FindMethod(i.b.GetType(), i.m);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.b.GetType().Name + "." + i.m + " couldn't be called."); continue; }
                try { m.Invoke(i.b, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            }
        }

        // ---------- trigger contacts: world boxes, rotation ignored ----------
        static void Physics()
        {
            // Unlike Unity, this needs no Rigidbody for trigger events and ignores rotation. It
            // sends only OnTriggerEnter, with no OnTriggerStay or OnTriggerExit, and pairs where
            // neither collider is a trigger are skipped, so solid colliders get no collision
            // messages.
            var cols = new List<(Collider c, Vector3 min, Vector3 max)>();
            foreach (var g in all)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var comp in g.components)
                    if (comp is Collider col && col.enabled)
                    {
                        var s = g.transform.lossyScale; var size = Vector3.Scale(col.BoxSize, s) * 0.5f;
                        size = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z));
                        var ctr = g.transform.position + Vector3.Scale(col.BoxCenter, s);
                        cols.Add((col, ctr - size, ctr + size));
                    }
            }
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i]; var b = cols[j];
                    if (!a.c.isTrigger && !b.c.isTrigger || a.c.go == b.c.go) continue;
                    if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y || a.max.z < b.min.z || b.max.z < a.min.z) continue;
                    now.Add((a.c, b.c));
                    if (contacts.Contains((a.c, b.c)) || contacts.Contains((b.c, a.c))) continue;
                    Trigger(a.c, b.c); Trigger(b.c, a.c);
                }
            contacts = now;
        }
        static void Trigger(Collider self, Collider other)
        {
            if (!self || !other) return;
            foreach (var c in self.go.components.ToArray()) if (c is MonoBehaviour b && b.awoken && !b.destroyed) Send(b, "OnTriggerEnter", other);
        }

        // ---------- inspector fields (what Unity's deserialiser would give still-null fields) ----------
        const int MaxDepth = 3;
        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;
        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        static void Fill(Component c)
        {
            if (c.filled) return;
            c.filled = true;
            if (c is MonoBehaviour && !IsEngine(c.GetType())) FillFields(c, c.GetType(), c, c.fillDepth);
        }
        static void FillFields(object target, Type type, Component owner, int depth)
        {
            for (var t = type; t != null && t != typeof(object) && !IsEngine(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.IsDefined(typeof(HideInInspector), true) || f.GetValue(target) != null) continue;
                    var v = Make(f.FieldType, f.Name, owner, depth);
                    if (v != null) f.SetValue(target, v);
                }
        }
        /// <summary>
        /// Unity leaves an unassigned object-reference field null. Here a GameObject or Component
        /// field instead gets a new child of the owner, or an object not parented to it when the
        /// field name contains "prefab". An engine asset type gets a Placeholder, so code that
        /// would meet a null in Unity meets an empty object.
        /// </summary>
        static object Make(Type ft, string name, Component owner, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft.IsValueType || ft.IsInterface || ft.IsAbstract) return null;
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (depth >= MaxDepth || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                GameObject g;
                if (prefab) { assetDepth++; try { g = new GameObject(name); } finally { assetDepth--; } }
                else g = NewChild(owner.transform, name).go;
                if (ft == typeof(GameObject)) return g;
                if (typeof(Transform).IsAssignableFrom(ft)) return ft == typeof(RectTransform) ? g.AddComponent<RectTransform>() : g.transform;
                var comp = AddComponent(g, ft);
                comp.fillDepth = depth + 1;
                return comp;
            }
            if (typeof(Object).IsAssignableFrom(ft)) return IsEngine(ft) ? Placeholder(ft, name) : null;
            if (typeof(Delegate).IsAssignableFrom(ft) || ft.Namespace?.StartsWith("System") == true || !ft.IsDefined(typeof(SerializableAttribute), false)) return null;
            if (depth >= MaxDepth + 2 || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = Activator.CreateInstance(ft, true);
            FillFields(o, ft, owner, depth + 1);
            return o;
        }
        internal static Object Placeholder(Type t, string name)
        {
            var o = t == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        // ---------- Instantiate ----------
        internal static Object Clone(Object o, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = o as GameObject ?? (o as Component)?.go;
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(o.GetType(), true);
                CopyFields(o, copy, null);
                copy.name = o.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<(Component s, Component d)>();
            GameObject Copy(GameObject s, Transform p)
            {
                var d = new GameObject(s.name, false) { tag = s.tag, isStatic = s.isStatic };
                d.activeSelf_ = s.activeSelf_;
                if (s.transform is RectTransform) MakeRect(d);
                d.transform.CopyFrom(s.transform);
                map[s] = d; map[s.transform] = d.transform;
                if (p != null) { d.transform.parent_ = p; p.children.Add(d.transform); }
                foreach (var c in s.components.Skip(1))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = d; n.filled = true; d.components.Add(n);
                    map[c] = n; made.Add((c, n));
                }
                foreach (var ch in s.transform.children.ToArray()) Copy(ch.go, d.transform);
                return d;
            }
            var root = Copy(src, parent);
            root.name = src.name + "(Clone)";
            if (pos.HasValue) root.transform.position = pos.Value;
            if (rot.HasValue) root.transform.rotation = rot.Value;
            foreach (var (s, d) in made) CopyFields(s, d, map);
            foreach (var (s, d) in made) pending.Add(d);
            if (!building && batch == 0) Flush();
            return o is GameObject ? root : map[o];
        }
        static readonly HashSet<Type> baseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
        static void CopyFields(object s, object d, Dictionary<Object, Object> map)
        {
            if (s is Behaviour sb) ((Behaviour)d).enabled = sb.enabled;
            for (var t = s.GetType(); t != null && !baseTypes.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsEngine(t) ? !f.IsInitOnly : Serialized(f)) f.SetValue(d, Remap(f.GetValue(s), map));
        }
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object u) return map != null && map.TryGetValue(u, out var m) ? m : u;
            if (v is Events.UnityEventBase e)
            {
                var n = (Events.UnityEventBase)Activator.CreateInstance(v.GetType());
                foreach (var (t, m) in e.persistent) n.persistent.Add((map != null && map.TryGetValue(t, out var c) ? c : t, m));
                return n;
            }
            if (v is Array a) { var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length); for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i); return n; }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            { var n = (IList)Activator.CreateInstance(v.GetType()); foreach (var x in l) n.Add(Remap(x, map)); return n; }
            return v;
        }
    }
}
