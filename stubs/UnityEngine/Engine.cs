// Stand-in for Unity's player loop (the stand-in's own driver, no Unity counterpart).
// Host-facing API:
//   Engine.LoadScene(index) loads a scene now (the host's start: Engine.LoadScene(0)): destroys the roots not kept with
//     DontDestroyOnLoad, calls SceneBuilder(index); objects made while it runs wake (Awake/OnEnable) only after it returns,
//     so the host may set fields first. Game code's SceneManager/Application.LoadLevel* load at the end of the frame.
//   Engine.Step() one frame of FrameTime (0.05 s) game time. Frame order: time advances;
//     pending Start()s; Update; due Invokes; coroutines; LateUpdate; OnFrame; WaitForEndOfFrame coroutines; end-of-frame
//     Destroy; scene load; PlayerPrefs written if changed. An exception in one call is printed and the loop goes on.
//   Engine.SceneBuilder, SaveDir (prefs.json, device-id.txt), NetworkOn, AdsReady: set by the host.
//   Engine.TapScreen(): mouse button 0 + one touch Began at the screen centre during the next Step only.
//   Engine.PressBack(): KeyCode.Escape down during the next Step only.
//   Engine.ClickingUI: the host sets it true around a `click` (EventSystem.IsPointerOverGameObject answers it).
//   Engine.TapObject(go) OnMouseDown on go's components when it has an enabled collider in the camera's view, else why not; Engine.Pause(bool) OnApplicationPause; Engine.Quit() OnApplicationQuit.
//   Engine.QuitRequested: set by Application.Quit().
//   Engine.Prefab(name): a template root kept out of the scene (no lifecycle, not found); build children with
//     prefab.transform.Find("A/B") and add components; Resources.Register(path, asset) makes it loadable by path.
//   Resources.Root: folder of TextAssets/names lists (default <app dir>/Resources).
//   Engine.AllRoots: live scene roots in creation order; GameObject.Find takes paths. Engine.Reset() clears every state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.05f;
        public static event Action OnFrame;
        public static Action<int> SceneBuilder;
        public static string SaveDir = "save";
        public static bool NetworkOn = true, AdsReady = true, ClickingUI, QuitRequested;

        internal static GameObject constructingFor;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Behaviour> toStart = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double due)> toDestroy = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int sceneIndex, pendingScene = -1;
        static AsyncOperation pendingOp;
        internal static double time, levelLoadTime;
        internal static int frameCount;
        internal static bool tapNext, backNext, tapNow, backNow;

        public static IReadOnlyList<GameObject> AllRoots => roots.Where(g => !g.destroyed).ToList();

        public static void Reset()
        {
            // As a new process: the last run's objects are gone for whatever still holds them
            foreach (var r in roots) Forget(r);
            building = false; roots.Clear(); behaviours.Clear(); toStart.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); pendingOp = null;
            OnFrame = null; SceneBuilder = null; NetworkOn = AdsReady = true; ClickingUI = QuitRequested = false;
            sceneIndex = 0; pendingScene = -1; time = levelLoadTime = 0; frameCount = 0;
            tapNext = backNext = tapNow = backNow = false;
            Time.timeScale = 1f;
            Resources.Clear(); PlayerPrefs.Forget(); Screen.orientation = ScreenOrientation.Portrait;
            Application.systemLanguage = SystemLanguage.English; GUIUtility.systemCopyBuffer = "";
        }

        public static void Step()
        {
            frameCount++;
            time += FrameTime * Time.timeScale;
            tapNow = tapNext; backNow = backNext; tapNext = backNext = false;
            RunStarts();
            foreach (var b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var b in behaviours.ToArray()) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            if (OnFrame != null) foreach (Action h in OnFrame.GetInvocationList()) { try { h(); } catch (Exception e) { LogException(e); } }
            RunCoroutines(true);
            EndOfFrame();
            PlayerPrefs.Flush();
            tapNow = backNow = false;
        }

        static void RunStarts()
        {
            for (int guard = 0; toStart.Count > 0 && guard < 100; guard++)
            {
                var list = toStart.ToArray(); toStart.Clear();
                foreach (var b in list)
                    if (!b.started && !b.destroyed && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            }
        }

        static void EndOfFrame()
        {
            var due = toDestroy.Where(d => d.due <= time + 1e-6).ToList();
            toDestroy.RemoveAll(d => d.due <= time + 1e-6);
            foreach (var d in due) DestroyNow(d.obj);
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene >= 0 && (pendingOp == null || pendingOp.allowSceneActivation)) { int idx = pendingScene; pendingScene = -1; DoLoadScene(idx); }
        }

        public static void LoadScene(int index) { pendingScene = -1; DoLoadScene(index); }
        internal static AsyncOperation RequestScene(int index) { pendingScene = index; return pendingOp = new AsyncOperation(); }
        static void DoLoadScene(int index)
        {
            foreach (var g in roots.ToArray()) if (!g.keep) DestroyNow(g);
            toDestroy.RemoveAll(d => d.obj == null || d.obj.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            sceneIndex = index; levelLoadTime = time;
            building = true;
            try { SceneBuilder?.Invoke(index); } catch (Exception e) { LogException(e); }
            finally { building = false; }
            // As Unity loads a scene: every object of it is in the scene before the first Awake runs
            var built = roots.Where(r => r.pendingBuild).ToArray();
            foreach (var r in built) { r.pendingBuild = false; r.inScene = true; }
            foreach (var r in built) if (r.activeInHierarchy) Propagate(r, true);
            if (pendingOp != null) pendingOp.done = true;
            pendingOp = null;
        }

        public static GameObject Prefab(string name) => new GameObject(name, true);
        internal static Transform Blank(string name, Transform parent)
        {
            var g = new GameObject(name, true);
            g.transform.SetParent(parent, false);
            return g.transform;
        }
        internal static void RemoveRef<T>(List<T> l, T item) where T : class { int i = l.FindIndex(x => ReferenceEquals(x, item)); if (i >= 0) l.RemoveAt(i); }
        internal static bool building;
        internal static void AddRoot(GameObject g) { g.inScene = !building; g.pendingBuild = building; roots.Add(g); }

        // ---- Input from the host
        public static void TapScreen() => tapNext = true;
        public static void PressBack() => backNext = true;
        // As Unity's mouse events: only an enabled collider within the main camera's view takes the touch. Answers why not, or null.
        public static string TapObject(GameObject go)
        {
            if (!go.comps.Any(c => c is Collider2D c2 ? c2.enabled : c is Collider c3 && c3.enabled)) return "has no enabled collider";
            if (Camera.main == null || !Camera.main.Sees(go.transform.position)) return "is out of the camera's view";
            // No raycast is made, so a collider or UI element in front of go does not stop the
            // tap, as it would in Unity.
            foreach (var c in go.comps.ToArray()) if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Call(mb, "OnMouseDown");
            return null;
        }
        public static void Pause(bool paused) { SendAll("OnApplicationPause", paused); PlayerPrefs.Flush(); }
        public static void Quit() { SendAll("OnApplicationQuit", null); PlayerPrefs.Flush(); }
        static void SendAll(string msg, object arg) { foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.isActiveAndEnabled) Call(b, msg, arg); }

        // ---- Lifecycle
        internal static void Activate(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledFlag && !b.destroyed && b.go.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b) { Call(b, "OnEnable"); if (!b.started && !toStart.Any(x => ReferenceEquals(x, b))) toStart.Add(b); }
        internal static void Disable(Behaviour b) => Call(b, "OnDisable");
        internal static void Propagate(GameObject g, bool now)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed) continue;
                if (now) { if (g.activeInHierarchy) Activate(b); }
                else
                {
                    if (b.awoken && b.enabledFlag) Disable(b);
                    if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
            }
            foreach (var ch in g.transform.children.ToArray())
                if (ch.go.activeFlag && !ch.go.destroyed && (!now || g.activeInHierarchy)) Propagate(ch.go, now);
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var x = t; x != null && m == null && x != typeof(MonoBehaviour); x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
            methods[(t, name)] = m;
            return m;
        }
        internal static object Call(Behaviour b, string name, object arg = null)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return null;
            try
            {
                var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // A message whose method returns an IEnumerator runs as a coroutine here, Update
                // and LateUpdate included. Unity allows this only for Start and some event
                // messages and refuses it for Update.
                if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
                return r;
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }
        internal static void LogException(Exception e)
        {
            var f = new System.Diagnostics.StackTrace(e, false).GetFrames()?.FirstOrDefault(fr => fr.GetMethod() != null);
            var where = f == null ? "" : "\n  at " + f.GetMethod().DeclaringType?.FullName + "." + f.GetMethod().Name;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + where);
        }

        // ---- Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, routine = routine };
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                co.done = true; return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines) if (c.owner == owner && !c.done && match(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }
        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more)
            {
                co.done = true;
                foreach (var p in coroutines.ToArray()) if (!p.done && p.child == co && !(p.owner.destroyed || !p.owner.go.activeInHierarchy)) Advance(p);
                return;
            }
            var y = co.routine.Current;
            co.wait = y; co.child = null;
            co.waitFrame = frameCount; co.until = 0;
            switch (y)
            {
                case WaitForSeconds w: co.until = time + w.seconds; break;
                case Coroutine c: co.child = c; break;
                case CustomYieldInstruction _: break;
                case IEnumerator e: co.child = StartCoroutine(co.owner, e); break;
            }
        }
        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var y = co.wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (y)
            {
                case null: return frameCount > co.waitFrame;
                case WaitForSeconds _: return time >= co.until - 1e-6;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
                default: return co.child != null ? co.child.done : frameCount > co.waitFrame;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool ready;
                try { ready = Ready(co, endOfFrame); } catch (Exception e) { LogException(e); co.done = true; continue; }
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- Invoke
        internal class InvokeEntry { public MonoBehaviour owner; public string method; public double due; public float rate; }
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
            => invokes.Add(new InvokeEntry { owner = owner, method = method, due = time + delay, rate = rate });
        static void RunInvokes()
        {
            foreach (var i in invokes.OrderBy(x => x.due).ToArray())
            {
                if (!invokes.Contains(i) || i.due > time + 1e-6) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                if (FindMethod(i.owner.GetType(), i.method) == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, i.method);
            }
        }

        // ---- Destroy
        internal static void ScheduleDestroy(Object o, float t) => toDestroy.Add((o, time + Math.Max(0, t)));
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Propagate(g, false);
                DestroyTree(g);
                if (g.transform.parentT != null) RemoveRef(g.transform.parentT.children, g.transform);
                RemoveRef(roots, g);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.awoken && b.enabledFlag && c.go.activeInHierarchy) Disable(b);
                    if (b.awoken) Call(b, "OnDestroy");
                    if (b is MonoBehaviour mb) { StopCoroutines(mb, x => true); invokes.RemoveAll(i => i.owner == mb); }
                }
                RemoveRef(c.go.comps, c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
        static void Forget(GameObject g)
        {
            foreach (var ch in g.transform.children) Forget(ch.go);
            foreach (var c in g.comps) c.destroyed = true;
            g.destroyed = true;
        }
        static void DestroyTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c is Behaviour b && b.awoken)
                {
                    Call(b, "OnDestroy");
                    if (b is MonoBehaviour mb) { StopCoroutines(mb, x => true); invokes.RemoveAll(i => i.owner == mb); }
                }
            foreach (var ch in g.transform.children.ToArray()) DestroyTree(ch.go);
            foreach (var c in g.comps) c.destroyed = true;
            g.destroyed = true;
        }

        // ---- Find
        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var stack = new List<GameObject>();
            foreach (var r in roots.ToArray()) if (!r.destroyed && (r.inScene || r.pendingBuild)) Walk(r.transform, stack);
            return stack;
        }
        static void Walk(Transform t, List<GameObject> l) { l.Add(t.go); foreach (var c in t.children) Walk(c, l); }
        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var g in AllSceneObjects())
            {
                if (!g.activeChain) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }
        internal static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            bool rooted = path.StartsWith("/");
            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            var all = AllSceneObjects().Where(g => g.activeChain).ToList();
            var first = all.FirstOrDefault(g => g.name == parts[0] && g.transform.parentT == null)
                     ?? (rooted ? null : all.FirstOrDefault(g => g.name == parts[0]));
            if (first == null) return null;
            if (parts.Length == 1) return first;
            var t = first.transform.Find(string.Join("/", parts.Skip(1)));
            return t.go.activeChain ? t.go : null;
        }

        // ---- Instantiate
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                // An asset that is neither a GameObject nor a component gets a shallow copy with a
                // fresh id, so its arrays, lists and nested objects stay shared with the original.
                // Unity's Instantiate copies the serialized data instead.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.id = new Object().id; copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var newGo = CopyTree(srcGo.transform, map);
            newGo.name = srcGo.name + "(Clone)";
            foreach (var kv in map.ToArray()) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            var tr = newGo.transform;
            AddRoot(newGo); tr.localPosition = srcGo.transform.position; tr.localRotation = srcGo.transform.rotation;
            if (pos.HasValue) tr.position = pos.Value;
            if (rot.HasValue) tr.rotation = rot.Value;
            if (newGo.activeInHierarchy) Propagate(newGo, true);
            return (Object)map[original];
        }
        static GameObject CopyTree(Transform src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.go.name, true) { tag = src.go.tag, layer = src.go.layer, activeFlag = src.go.activeFlag };
            map[src.go] = g; map[src] = g.transform;
            g.transform.localPosition = src.localPosition; g.transform.localRotation = src.localRotation; g.transform.localScale = src.localScale;
            if (src is RectTransform sr && g.transform is RectTransform dr) { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
            foreach (var c in src.go.comps)
            {
                if (c is Transform) continue;
                constructingFor = g;
                Component nc;
                try { nc = (Component)Activator.CreateInstance(c.GetType(), true); } finally { constructingFor = null; }
                nc.go = g; g.comps.Add(nc);
                if (nc is Behaviour nb) nb.enabledFlag = ((Behaviour)c).enabledFlag;
                if (nc is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = nc;
            }
            foreach (var ch in src.children)
            {
                var cg = CopyTree(ch, map);
                cg.transform.parentT = g.transform; g.transform.children.Add(cg.transform);
            }
            return g;
        }
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(object) };
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field declared below the engine base types is copied, private and
            // non-serialized ones too. Unity copies only serialized fields and leaves the others
            // at their initial values in the clone.
            for (var t = src.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(src);
                    var vt = v?.GetType();
                    if (vt != null && vt.IsGenericType && vt.Namespace == "System.Collections.Generic" && vt.GetGenericTypeDefinition() != typeof(List<>)) continue;
                    f.SetValue(dst, CopyValue(v, map, 0));
                }
        }
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate d)
            {
                Delegate r = null;
                foreach (var x in d.GetInvocationList())
                    r = Delegate.Combine(r, x.Target is Object to && map.TryGetValue(to, out var nt) && !x.Method.IsStatic ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x);
                return r;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 8) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length); map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t); map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType) return v;
            bool ours = t.Assembly != typeof(object).Assembly && !t.FullName.StartsWith("System.");
#pragma warning disable SYSLIB0050
            // A class object is deep-copied only when it is marked Serializable or defined in the
            // same assembly as Object. Library types, and anything nested deeper than 8 levels,
            // are shared with the original. Unity's clone gets fresh copies of serializable
            // objects and does not copy the rest.
            if (!ours || !((t.Attributes & TypeAttributes.Serializable) != 0 || t.Assembly == typeof(Object).Assembly)) return v;
#pragma warning restore SYSLIB0050
            object n;
            try { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); } catch { return v; }
            map[v] = n;
            for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
            return n;
        }
    }
}
