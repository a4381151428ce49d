// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour: objects, components, active flags, lifecycle hooks, Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string objName = "";
        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && destroyed);
        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); if (an || bn) return an && bn; return ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindAll(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T)).Cast<T>().ToArray();
        // As Unity's, the array is of the type asked for (the code casts it: `as Tripulation[]`)
        public static Object[] FindObjectsOfType(Type type) { var a = Engine.FindAll(type).ToArray(); var r = (Object[])Array.CreateInstance(type, a.Length); Array.Copy(a, r, a.Length); return r; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeFlag = true, inScene, keep, pendingBuild;
        string goName;
        public string tag = "Untagged";
        public int layer;
        public override string name { get => goName; set => goName = value; }
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool detached)
        {
            goName = name;
            Engine.constructingFor = this;
            // Every GameObject built here, detached or not, gets a RectTransform as its transform,
            // whereas a plain new GameObject in Unity carries a Transform; constructingFor is set
            // around the call so the Component constructor picks up its owner.
            transform = new RectTransform();
            Engine.constructingFor = null;
            transform.go = this;
            comps.Add(transform);
            if (!detached) Engine.AddRoot(this);
        }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && !destroyed && (transform.parentT == null ? inScene : transform.parentT.go.activeInHierarchy);
        internal bool activeChain => activeFlag && (transform.parentT == null || transform.parentT.go.activeChain);
        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.Propagate(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var rt = rc.m_Type0;
                if (rt != null && !rt.IsAbstract && !comps.Any(c => rt.IsInstanceOfType(c))) AddComponent(rt);
            }
            Engine.constructingFor = this;
            Component comp;
            try { comp = (Component)Activator.CreateInstance(type, true); }
            finally { Engine.constructingFor = null; }
            comp.go = this;
            comps.Add(comp);
            if (comp is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (comp is Behaviour b && activeInHierarchy) Engine.Activate(b);
            return comp;
        }

        internal static bool MayPlaceholder(Type t) =>
            typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.Assembly == typeof(Object).Assembly && !typeof(Transform).IsAssignableFrom(t);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            // Unlike Unity, where GetComponent gives null when the object has no component of that
            // type, a missing concrete component type from this stub assembly other than Transform
            // is added on the spot and returned; null comes only for other types or once the
            // object is destroyed.
            if (MayPlaceholder(type) && !destroyed) return AddComponent(type);
            return null;
        }
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var a = Collect(typeof(T), includeInactive, true); return a.Count > 0 ? (T)(object)a[0] : default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect(typeof(T), includeInactive, false).Cast<T>().ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parentT)
                if (includeInactive || t.go.activeChain) foreach (var c in t.go.comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        List<Component> Collect(Type type, bool includeInactive, bool firstOnly)
        {
            var l = new List<Component>();
            void Walk(Transform t)
            {
                if (firstOnly && l.Count > 0) return;
                if (!includeInactive && !t.go.activeChain) return;
                foreach (var c in t.go.comps) if (type.IsInstanceOfType(c)) { l.Add(c); if (firstOnly) return; }
                foreach (var ch in t.children.ToArray()) Walk(ch);
            }
            Walk(transform);
            return l;
        }

        public static GameObject Find(string name) => Engine.Find(name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.AllSceneObjects().FirstOrDefault(g => g.activeChain && g.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject go;
        protected Component() { go = Engine.constructingFor; }
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true, awoken, started;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (!awoken || destroyed || go == null || !go.activeInHierarchy) return;
                if (value) Engine.Enable(this); else Engine.Disable(this);
            }
        }
        public bool isActiveAndEnabled => enabledFlag && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return Engine.StartCoroutine(this, e);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.routine == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }
}
