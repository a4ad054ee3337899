// Stand-in for the Unity engine (the player loop and the host's part: scenes, lifecycle, coroutines, cloning, host commands): no engine source recalled; written from the scripts' calls and Unity's public documentation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // settings and host API
        public static string DataPath = Path.GetFullPath(Env("GAME_DATA_DIR") ?? "save");
        public static string ResourcesPath = Env("GAME_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string ServerAddress = Env("GAME_SERVER");
        public static TextWriter Out = Console.Out;
        public static bool QuitRequested;
        /// <summary>Exceptions thrown by scripts (messages, coroutines, invokes, clicks); each is also written to stderr.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, AllMethods = Fields | BindingFlags.Static;
        static string Env(string n) { var v = Environment.GetEnvironmentVariable(n); return string.IsNullOrEmpty(v) ? null : v; }

        public static void Print(string line) => Out.WriteLine(line);

        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        public static void RegisterScene(string name, Action build)
        {
            int i = SceneIndex(name);
            if (i >= 0) scenes[i] = new KeyValuePair<string, Action>(name, build);
            else scenes.Add(new KeyValuePair<string, Action>(name, build));
        }
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.Key == name);
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].Key : "#" + index;

        public static void Reset()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.comps) c.destroyed = true; }
            objects.Clear(); routines.Clear(); invokes.Clear(); pendingDestroy.Clear(); pendingLoads.Clear(); touchQueue.Clear();
            touchesNow = new Touch[0]; keysNow.Clear(); keysQueued.Clear();
            frames = 0; scaledTime = 0; timeScale = 1f; frameDelta = 1f / 30f;
            QuitRequested = false; activeScene = null; building = false; built = null; inEof = false;
            Exceptions.Clear();
            // Random is seeded with 1 on every reset, so runs repeat, while Unity starts from an
            // arbitrary seed.
            Random.InitState(1);
            PlayerPrefs.Reload();
        }

        public static void LoadFirst(string scene)
        {
            SceneManager.LoadScene(scene);
            ProcessLoads();
        }

        public static GameObject Prefab(string name) => new GameObject(name) { assetRoot = true };

        /// <summary>Sends OnApplicationPause(paused) to the active scripts (the app going to or coming back from the background).</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var go in objects.ToArray())
                foreach (var c in go.comps.ToArray())
                    if (c is MonoBehaviour mb && go.activeInHierarchy && !mb.destroyed && mb.Msg.OnApplicationPause != null)
                        Call(mb, mb.Msg.OnApplicationPause, new object[] { paused });
        }

        // time and the frame
        internal static int frames;
        internal static double scaledTime;
        internal static float frameDelta = 1f / 30f, timeScale = 1f;
        static bool inEof;

        public static void Frame()
        {
            frames++;
            // Each frame advances time by exactly timeScale/30 seconds, so deltaTime is fixed at
            // 1/30 s when timeScale is 1, unlike Unity, where it follows real elapsed time.
            frameDelta = timeScale / 30f;
            scaledTime += timeScale / 30.0;
            touchesNow = touchQueue.Count > 0 ? touchQueue.Dequeue() : new Touch[0];
            keysNow.Clear(); keysNow.UnionWith(keysQueued); keysQueued.Clear();

            var snapshot = objects.ToArray();
            foreach (var go in snapshot)
                foreach (var c in go.comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.started && mb.awoken && mb._enabled && !mb.destroyed && go.activeInHierarchy)
                    {
                        mb.started = true;
                        if (Call(mb, mb.Msg.Start, null) is IEnumerator e) StartRoutine(mb, e, "Start");
                    }
            Pass(snapshot, m => m.Update);
            RunInvokes();
            RunRoutines(false);
            Pass(snapshot, m => m.LateUpdate);
            inEof = true;
            RunRoutines(true);
            inEof = false;
            FlushDestroys();
            ProcessLoads();
        }

        static void Pass(GameObject[] snapshot, Func<Messages, MethodInfo> which)
        {
            foreach (var go in snapshot)
                foreach (var c in go.comps.ToArray())
                    if (c is MonoBehaviour mb && mb.started && mb._enabled && !mb.destroyed && go.activeInHierarchy)
                    {
                        var m = which(mb.Msg);
                        if (m != null) Call(mb, m, null);
                    }
        }

        public static void Wait(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds * 30.0));
            for (int i = 0; i < n; i++) Frame();
        }

        // objects and lifecycle
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        static List<GameObject> built;

        internal static void Register(GameObject go) { objects.Add(go); built?.Add(go); }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Console.Error.WriteLine("exception: " + e);
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(m.IsStatic ? null : target, args); }
            catch (Exception e) { Report(e); return null; }
        }

        internal sealed class Messages { internal MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy, OnApplicationPause; }
        static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();
        internal static Messages MessagesOf(Type t)
        {
            if (!messages.TryGetValue(t, out var m))
                messages[t] = m = new Messages
                {
                    Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), OnDisable = FindMethod(t, "OnDisable", 0),
                    Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
                    OnDestroy = FindMethod(t, "OnDestroy", 0), OnApplicationPause = FindMethod(t, "OnApplicationPause", 1),
                };
            return m;
        }

        // A method of a script (public or not, also inherited), by name and number of parameters.
        internal static MethodInfo FindMethod(Type t, string name, int paramCount)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(AllMethods))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) return m;
            return null;
        }

        internal static void ChangeActive(GameObject go, Action change)
        {
            bool before = go.activeInHierarchy;
            change();
            bool after = go.activeInHierarchy;
            if (before == after || building) return;
            if (after) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.comps.ToArray()) Wake(c);
            foreach (var t in go._transform.kids.ToArray()) if (t.go.activeSelfField) Activate(t.go);
        }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; c.EngineAwake(); }
            if (!c.destroyed && c.go.activeInHierarchy && c.EngineEnabled && !c.enabledCalled) { c.enabledCalled = true; c.EngineEnable(); }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
            {
                if (c.enabledCalled) { c.enabledCalled = false; c.EngineDisable(); }
                if (c is MonoBehaviour mb) StopRoutines(mb, r => true);
            }
            foreach (var t in go._transform.kids.ToArray()) if (t.go.activeSelfField) Deactivate(t.go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building || b.destroyed || !b.awoken || !b.go.activeInHierarchy) return;
            if (b._enabled && !b.enabledCalled) { b.enabledCalled = true; b.EngineEnable(); }
            else if (!b._enabled && b.enabledCalled) { b.enabledCalled = false; b.EngineDisable(); }
        }

        internal static Component AddComponent(GameObject go, Type t)
        {
            if (t == typeof(Transform)) return go._transform;
            if (t == typeof(RectTransform)) return go._transform as RectTransform ?? ToRect(go);
            if (t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("AddComponent: can't add " + t); return null; }
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in rc.types)
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = go;
            go.comps.Add(c);
            if (!building && go.activeInHierarchy) Wake(c);
            return c;
        }

        static RectTransform ToRect(GameObject go)
        {
            var old = go._transform;
            var r = new RectTransform { go = go, par = old.par, kids = old.kids };
            r.CopyFrom(old);
            foreach (var k in r.kids) k.par = r;
            if (old.par != null) old.par.kids[old.par.kids.IndexOf(old)] = r;
            go.comps[0] = r;
            go._transform = r;
            old.destroyed = true;
            return r;
        }

        internal static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (var go in objects)
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go._transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.go.name == parts[i]) { t = t.par; i--; }
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }

        // destroy
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, scaledTime + Math.Max(0f, t)));
        }

        static void FlushDestroys()
        {
            var due = pendingDestroy.FindAll(p => p.Value <= scaledTime + 1e-5);
            pendingDestroy.RemoveAll(p => p.Value <= scaledTime + 1e-5);
            foreach (var p in due) DestroyNow(p.Key);
            objects.RemoveAll(g => g.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (var g in all)
                    foreach (var c in g.comps.ToArray())
                    {
                        if (c.enabledCalled) { c.enabledCalled = false; c.EngineDisable(); }
                        if (c.awoken && !c.destroyed) c.EngineDestroy();
                    }
                go._transform.par?.kids.Remove(go._transform);
                go._transform.par = null;
                foreach (var g in all) { g.destroyed = true; foreach (var c in g.comps) Gone(c); }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component comp)
            {
                if (comp.enabledCalled) { comp.enabledCalled = false; comp.EngineDisable(); }
                if (comp.awoken) comp.EngineDestroy();
                comp.go.comps.Remove(comp);
                Gone(comp);
            }
            else obj.destroyed = true;
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { StopRoutines(mb, r => true); invokes.ForEach(p => { if (p.target == mb) p.cancelled = true; }); }
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var k in go._transform.kids) Subtree(k.go, into);
        }

        // coroutines
        static readonly List<Coroutine> routines = new List<Coroutine>();

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string method)
        {
            if (e == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!building && !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = e, method = method };
            co.stack.Push(e);
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in routines) if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                var e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Report(ex); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    // a coroutine waiting on this one (yield return StartCoroutine(...)) goes on at once
                    foreach (var parent in routines.ToArray()) if (parent.wait == (object)co && !parent.done) Step(parent);
                    return;
                }
                object y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.waitFrame = frames;
                co.waitEof = inEof;
                if (y is WaitForSeconds w) co.until = scaledTime + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case null: return true;
                case WaitForSeconds _: return scaledTime >= co.until - 1e-5;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool eof = co.wait is WaitForEndOfFrame;
                if (eof != endOfFrame) continue;
                if (eof ? (co.waitFrame == frames && co.waitEof) : co.waitFrame >= frames) continue;
                bool ready;
                try { ready = Ready(co); } catch (Exception ex) { Report(ex); co.done = true; continue; }
                if (ready) Step(co);
            }
            routines.RemoveAll(c => c.done);
        }

        // invokes
        internal sealed class Pending { internal MonoBehaviour target; internal string name; internal MethodInfo method; internal double due, rate; internal int frame; internal bool cancelled; }
        internal static readonly List<Pending> invokes = new List<Pending>();

        internal static void AddInvoke(MonoBehaviour target, string name, float time, float rate)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new Pending { target = target, name = name, method = m, due = scaledTime + time, rate = rate, frame = frames });
        }

        static void RunInvokes()
        {
            foreach (var p in invokes.ToArray())
            {
                if (p.cancelled) continue;
                if (p.target.destroyed) { p.cancelled = true; continue; }
                if (p.frame >= frames || scaledTime < p.due - 1e-5) continue;
                if (p.rate > 0) p.due += p.rate; else p.cancelled = true;
                Call(p.target, p.method, null);
            }
            invokes.RemoveAll(p => p.cancelled);
        }

        // scenes
        internal static string activeScene;
        internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

        static void ProcessLoads()
        {
            foreach (var op in pendingLoads.ToArray())
            {
                if (!op.allowSceneActivation || !pendingLoads.Contains(op)) continue;
                pendingLoads.Remove(op);
                LoadNow(op.sceneName, op.sceneMode);
                op.sceneDone = true;
                op.InvokeCompleted();
            }
        }

        static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in objects.ToArray())
                    if (!go.destroyed && go._transform.par == null && !go.assetRoot && !go.keepOnLoad) DestroyNow(go);
                objects.RemoveAll(g => g.destroyed);
                activeScene = name;
            }
            built = new List<GameObject>();
            building = true;
            try { scenes[SceneIndex(name)].Value(); }
            catch (Exception e) { Report(e); }
            try { FillBlanks(built); }
            catch (Exception e) { Report(e); }
            building = false;
            var list = built;
            built = null;
            foreach (var go in list)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.comps.ToArray()) Wake(c);
            FlushDestroys();
        }

        // blanks: what a scene file would give a script's unset engine-typed fields
        static bool IsEngineType(Type t) => t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine."));
        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static void FillBlanks(List<GameObject> list)
        {
            for (int i = 0; i < list.Count; i++)
                if (!list[i].destroyed)
                    foreach (var c in list[i].comps.ToArray())
                        if (c is MonoBehaviour mb && !mb.blanksDone) FillBlanks(mb);
        }

        /// <summary>
        /// In Unity, a serialized object field left unassigned reads as null. Here, each such field
        /// of an engine type that is still null gets a new child object, a component on that child,
        /// or a blank asset named after the field.
        /// </summary>
        static void FillBlanks(MonoBehaviour mb)
        {
            mb.blanksDone = true;
            if (IsEngineType(mb.GetType())) return;
            for (var t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (!Serialized(f) || f.IsInitOnly || !typeof(Object).IsAssignableFrom(f.FieldType) || !IsEngineType(f.FieldType)) continue;
                    if (!(f.GetValue(mb) is null)) continue;
                    var blank = MakeBlank(mb.go, f.Name, f.FieldType);
                    if (!(blank is null)) f.SetValue(mb, blank);
                }
        }

        static Object MakeBlank(GameObject owner, string name, Type ft)
        {
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                bool ui = ft == typeof(RectTransform) || ft.Namespace == "UnityEngine.UI" || owner._transform is RectTransform;
                var child = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                child._transform.SetParent(owner._transform, false);
                if (ft == typeof(GameObject)) return child;
                if (ft == typeof(Transform) || ft == typeof(RectTransform)) return child._transform;
                return child.AddComponent(ft);
            }
            if (ft.IsAbstract) return null;
            try { var a = (Object)Activator.CreateInstance(ft, true); a.name = name; return a; }
            catch (Exception) { return null; }
        }

        // Instantiate
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null) return original.CloneAsset();
            if (src.IsAsset)
            {
                var parts = new List<GameObject>();
                Subtree(src, parts);
                // Before an asset prefab is cloned, its empty engine-typed fields are filled,
                // unlike Unity, which copies them as null.
                FillBlanks(parts);
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneTree(src, map, pairs);
            clone.name = src.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            var t = clone._transform;
            if (parent != null) { t.par = parent; parent.kids.Add(t); }
            if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent == null) { t.lp = src._transform.position; t.lr = src._transform.rotation; }
            else if (worldStays) { t.position = src._transform.position; t.rotation = src._transform.rotation; }
            if (!building && clone.activeInHierarchy) Activate(clone);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = src._transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            g.tag = src.tag; g.layer = src.layer; g.activeSelfField = src.activeSelfField;
            map[src] = g; map[src._transform] = g._transform;
            g._transform.CopyFrom(src._transform);
            for (int i = 1; i < src.comps.Count; i++)
            {
                var c = src.comps[i];
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g; n.blanksDone = true;
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                g.comps.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (var k in src._transform.kids)
            {
                var kc = CloneTree(k.go, map, pairs);
                kc._transform.par = g._transform;
                g._transform.kids.Add(kc._transform);
            }
            return g;
        }

        static readonly HashSet<Type> coreBases = new HashSet<Type> { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        // Engine components: every field but [NonSerialized]; scripts: public or [SerializeField] fields.
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            bool engine = IsEngineType(s.GetType());
            for (var t = s.GetType(); !coreBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || (!engine && (!Serialized(f) || f.IsInitOnly))) continue;
                    if (MapValue(f.GetValue(s), map, engine, 0, out var v)) f.SetValue(d, v);
                }
        }

        static bool MapValue(object v, Dictionary<Object, Object> map, bool engine, int depth, out object r)
        {
            r = v;
            if (v == null) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
            var t = v.GetType();
            if (t.IsValueType || v is string) return true;
            if (v is Array a && t.GetArrayRank() == 1)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (MapValue(a.GetValue(i), map, engine, depth + 1, out var e)) na.SetValue(e, i);
                r = na; return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(MapValue(x, map, engine, depth + 1, out var e) ? e : null);
                r = nl; return true;
            }
            if (depth < 8 && t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); } catch (Exception) { n = RuntimeHelpers.GetUninitializedObject(t); }
                bool eng = IsEngineType(t);
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(Fields))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || (!eng && !Serialized(f))) continue;
                        if (MapValue(f.GetValue(v), map, eng, depth + 1, out var fv)) f.SetValue(n, fv);
                    }
                r = n; return true;
            }
            return engine;
        }

        // input fed by the host
        internal static Touch[] touchesNow = new Touch[0];
        static readonly Queue<Touch[]> touchQueue = new Queue<Touch[]>();
        internal static readonly HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysQueued = new HashSet<KeyCode>();

        // host commands
        public static void Run(string firstScene, TextReader input)
        {
            LoadFirst(firstScene);
            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Execute(line);
            }
        }

        public static string Execute(string command)
        {
            var captured = new StringWriter();
            var prev = Out;
            Out = new Tee(prev, captured);
            try { Exec(command.Trim()); }
            finally { Out = prev; }
            return captured.ToString();
        }

        sealed class Tee : TextWriter
        {
            readonly TextWriter a, b;
            public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char value) { a.Write(value); b.Write(value); }
            public override void Write(string value) { a.Write(value); b.Write(value); }
            public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
            public override void Flush() { a.Flush(); }
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static void Exec(string command)
        {
            var tok = Tokens(command);
            if (tok.Count == 0) return;
            string verb = tok[0].ToLowerInvariant();
            float secs;
            switch (verb)
            {
                case "screen": PrintScreen(); return;
                case "wait" when tok.Count == 2 && float.TryParse(tok[1], NumberStyles.Float, Inv, out secs):
                    Wait(secs); return;
                case "key" when tok.Count == 2 && Enum.TryParse(tok[1], true, out KeyCode key):
                    keysQueued.Add(key); Frame(); return;
                case "tap" when tok.Count >= 2:
                    Touch(string.Join(" ", tok.GetRange(1, tok.Count - 1)), 1); return;
                case "hold" when tok.Count >= 3 && float.TryParse(tok[tok.Count - 1], NumberStyles.Float, Inv, out secs):
                    Touch(string.Join(" ", tok.GetRange(1, tok.Count - 2)), Math.Max(1, (int)Math.Round(secs * 30.0))); return;
                case "click" when tok.Count >= 3:
                    Click(tok[1], tok[2], tok.GetRange(3, tok.Count - 3)); Frame(); return;
            }
            Print("unknown command: " + command);
            Frame();
        }

        static List<string> Tokens(string s)
        {
            var l = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char ch in s)
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted) { if (any) l.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(ch); any = true; }
            }
            if (any) l.Add(sb.ToString());
            return l;
        }

        // A touch at the object's place: began, held for `frames` frames, ended the frame after.
        static void Touch(string name, int frames)
        {
            var go = Find(name);
            var cam = Camera.main;
            if (go == null || cam == null) { Print(go == null ? "not found: " + name : "no main camera"); Frame(); return; }
            Vector2 p = cam.WorldToScreenPoint(go._transform.position);
            for (int i = 0; i < frames; i++)
                touchQueue.Enqueue(new[] { new Touch { position = p, phase = i == 0 ? TouchPhase.Began : TouchPhase.Stationary, tapCount = 1 } });
            touchQueue.Enqueue(new[] { new Touch { position = p, phase = TouchPhase.Ended, tapCount = 1 } });
            while (touchQueue.Count > 0) Frame();
        }

        static void Click(string name, string method, List<string> args)
        {
            var go = Find(name);
            if (go == null) { Print("not found: " + name); return; }
            for (var t = go._transform; t != null; t = t.par)
                foreach (var c in t.go.comps.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    for (var ty = c.GetType(); ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
                        foreach (var m in ty.GetMethods(AllMethods))
                        {
                            var ps = m.GetParameters();
                            if (m.Name != method || m.IsGenericMethodDefinition || args.Count > ps.Length || args.Count < Array.FindAll(ps, x => !x.IsOptional).Length) continue;
                            var values = new object[ps.Length];
                            try
                            {
                                for (int i = 0; i < ps.Length; i++)
                                    values[i] = i < args.Count ? Parse(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
                            }
                            catch (Exception) { continue; }
                            if (Call(mb, m, values) is IEnumerator e) StartRoutine(mb, e, method);
                            return;
                        }
                }
            Print("no method " + method + " on " + name);
        }

        static object Parse(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(bool)) return s == "1" || (s != "0" && bool.Parse(s));
            if (t.IsEnum) return Enum.Parse(t, s, true);
            return Convert.ChangeType(s, t, Inv);
        }

        static void PrintScreen()
        {
            Print("scene: " + activeScene);
            foreach (var go in objects.ToArray())
                if (go._transform.par == null) ScreenLines(go, "");
        }

        static void ScreenLines(GameObject go, string prefix)
        {
            if (!go.activeInHierarchy) return;
            string path = prefix + go.name;
            Vector3 p = go._transform.position;
            var sb = new StringBuilder(path).Append(" (").Append(Num(p.x)).Append(", ").Append(Num(p.y)).Append(')');
            string text = null, sprite = null;
            foreach (var c in go.comps) if (!(c is Behaviour b) || b.enabled) { text = text ?? c.ScreenText; sprite = sprite ?? c.ScreenSprite; }
            if (text != null) sb.Append(" text=\"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
            if (sprite != null) sb.Append(" sprite=").Append(sprite);
            Print(sb.ToString());
            foreach (var k in go._transform.kids.ToArray()) ScreenLines(k.go, path + "/");
        }

        static string Num(float f) { string s = f.ToString("F2", Inv); return s == "-0.00" ? "0.00" : s; }
    }
}
