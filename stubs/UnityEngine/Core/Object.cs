// Stand-in for the Unity engine (objects, components, transforms): no engine source recalled; written from the scripts' calls and Unity's public documentation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => id;

        // A destroyed object equals null and is false, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        internal Object CloneAsset() { var c = (Object)MemberwiseClone(); c.id = ++nextId; c.name = name + "(Clone)"; return c; }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, position, rotation);

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects."); return; }
            go.keepOnLoad = true;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Engine.objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.comps) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal Transform _transform;
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfField = true, assetRoot, keepOnLoad;
        string _tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            base.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.go = this;
            comps.Add(_transform);
            Engine.Register(this);
            if (components != null) foreach (var t in components) if (t != typeof(RectTransform)) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public bool CompareTag(string tag) => _tag == tag;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (_transform.par == null ? !assetRoot : _transform.par.go.activeInHierarchy);
        internal bool IsAsset => _transform.par == null ? assetRoot : _transform.par.go.IsAsset;
        // active as far as the object's own hierarchy goes (a prefab's parts count as active)
        internal bool ActiveChain => activeSelfField && (_transform.par == null || _transform.par.go.ActiveChain);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            Engine.ChangeActive(this, () => activeSelfField = value);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

        public T GetComponent<T>() { foreach (var c in comps) if (c is T x) return x; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T x) l.Add(x); return l.ToArray(); }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(GameObject g, bool all, List<T> l)
        {
            if (!all && !g.ActiveChain) return;
            foreach (var c in g.comps) if (c is T x) l.Add(x);
            foreach (var k in g._transform.kids) Collect(k.go, all, l);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.par)
                if (t.go.ActiveChain) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            if (activeInHierarchy)
                foreach (var c in comps.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                    var m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
                    if (m == null) continue;
                    any = true;
                    Engine.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name) => Engine.Find(name);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
        /// <summary>
        /// No tag list exists here, so an undefined tag gives an empty array (and null from
        /// FindGameObjectWithTag and FindWithTag), unlike Unity, which throws a UnityException for
        /// a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.FindAll(g => g.activeInHierarchy && g._tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledCalled, started, blanksDone;

        public GameObject gameObject => go;
        public Transform transform => go?._transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.CompareTag(tag);
        public T GetComponent<T>() => go != null ? go.GetComponent<T>() : default;
        public Component GetComponent(Type type) => go?.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);

        // Hooks: MEDIA overrides these for the host's `screen` command.
        internal virtual string ScreenText => null;
        internal virtual string ScreenSprite => null;
        // Lifecycle hooks for engine components (MonoBehaviour turns them into script messages).
        internal virtual bool EngineEnabled => true;
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
        internal override bool EngineEnabled => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal Engine.Messages Msg => Engine.MessagesOf(GetType());
        internal override void EngineAwake() => Engine.Call(this, Msg.Awake, null);
        internal override void EngineEnable() => Engine.Call(this, Msg.OnEnable, null);
        internal override void EngineDisable() => Engine.Call(this, Msg.OnDisable, null);
        internal override void EngineDestroy() => Engine.Call(this, Msg.OnDestroy, null);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Engine.FindMethod(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = Engine.Call(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return Engine.StartRoutine(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopRoutines(this, c => c.root == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopRoutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Engine.StopRoutines(this, c => c.method == methodName);
        public void StopAllCoroutines() => Engine.StopRoutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.invokes.ForEach(p => { if (p.target == this) p.cancelled = true; });
        public void CancelInvoke(string methodName) => Engine.invokes.ForEach(p => { if (p.target == this && p.name == methodName) p.cancelled = true; });
        public bool IsInvoking() => Engine.invokes.Exists(p => p.target == this && !p.cancelled);
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(p => p.target == this && !p.cancelled && p.name == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform par;
        internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.Safe(); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => par == null ? lp : par.TransformPoint(lp);
            set => lp = par == null ? value : par.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => par == null ? lr : par.rotation * lr;
            set => lr = par == null ? value.Safe() : Quaternion.Inverse(par.rotation) * value.Safe();
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return par == null ? v : par.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var v = par == null ? w : par.InverseTransformPoint(w);
            return Div(Quaternion.Inverse(lr) * (v - lp), ls);
        }
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        /// <summary>
        /// Adds the translation in world space, unlike Unity, where Translate(Vector3) defaults to
        /// Space.Self and moves along the transform's own rotated axes, so under any rotation a
        /// script expecting local movement moves differently here.
        /// </summary>
        public void Translate(Vector3 translation) => position = position + translation;
        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public Transform parent { get => par; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.par != null) t = t.par; return t; } }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        /// <summary>
        /// A root transform always reports 0 here, unlike Unity, which gives its index among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => par == null ? 0 : par.kids.IndexOf(this);
        public void SetSiblingIndex(int index) { if (par == null) return; par.kids.Remove(this); par.kids.Insert(Math.Max(0, Math.Min(index, par.kids.Count)), this); }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.par) if (t == p) return true; return false; }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.kids.Find(k => k.go.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform can't be its own ancestor."); return; }
            Engine.ChangeActive(go, () =>
            {
                Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
                par?.kids.Remove(this);
                par = p;
                p?.kids.Add(this);
                if (worldPositionStays) { position = wp; rotation = wr; ls = Div(ws, p == null ? Vector3.one : p.lossyScale); }
            });
        }

        internal virtual void CopyFrom(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        // Anchored position is kept as the local position (anchors at the parent's pivot).
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (par is RectTransform pr) size += Vector2.Scale(pr.rect.size, anchorMax - anchorMin);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        internal override void CopyFrom(Transform s)
        {
            base.CopyFrom(s);
            if (s is RectTransform r) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header, range and tooltip arguments are discarded in this stub, unlike Unity, which
    /// keeps them in public fields of these attributes (header; min and max; tooltip).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(params Type[] requiredComponents) { types = requiredComponents; }
    }
}
