// Stand-in for the engine's (UnityEngine) object model: Object, Component, Behaviour, MonoBehaviour, GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool dead, keep;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override string ToString() => (this ? name : "null") + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o == null && !this;
        public override int GetHashCode() => id;
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.dead, bn = b is null || b.dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.dead;

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) Engine.destroys.Add((obj, Time.time + t)); }
        public static void DestroyImmediate(Object obj) => Engine.Kill(obj);
        /// <summary>
        /// allowAssets is ignored in this stub, which destroys any object; Unity refuses to destroy
        /// an asset unless allowAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowAssets) => Engine.Kill(obj);
        public static void DontDestroyOnLoad(Object obj) { if (obj) obj.keep = true; }
        public static Object Instantiate(Object original) => Engine.Clone(original);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var c = Engine.Clone(original);
            var t = (c as GameObject)?.transform ?? (c as Component)?.transform;
            if (t) { t.position = position; t.rotation = rotation; }
            return c;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        internal Object Copy() { var c = (Object)MemberwiseClone(); c.id = ++nextId; c.keep = false; return c; }
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type)
        {
            var r = new List<Object>();
            foreach (var g in Engine.All())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) r.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// In this stub both overloads only construct the object, so no Awake or OnEnable runs on
        /// it, unlike Unity, which calls them on a new ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject creating;
        GameObject go = creating;
        internal bool awoken, started;
        public GameObject gameObject => go;
        internal void Attach(GameObject g) => go = g;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string m) => go.SendMessage(m, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string m, object v) => go.SendMessage(m, v, SendMessageOptions.RequireReceiver);
        public void SendMessage(string m, SendMessageOptions o) => go.SendMessage(m, null, o);
        public void SendMessage(string m, object v, SendMessageOptions o) => go.SendMessage(m, v, o);
        public void BroadcastMessage(string m) => go.BroadcastMessage(m, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string m, object v) => go.BroadcastMessage(m, v, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string m, object v, SendMessageOptions o) => go.BroadcastMessage(m, v, o);
        public void SendMessageUpwards(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(m, v, o);
        public Animation animation => go?.animation;
        public AudioSource audio => go?.audio;
        public Camera camera => go?.camera;
        public Renderer renderer => go?.renderer;
        public Collider collider => go?.collider;
        public ParticleSystem particleSystem => go?.particleSystem;
        internal virtual void Live(bool on) { }
        internal virtual void Tick() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject && gameObject.activeInHierarchy) Enabled(value);
            }
        }
        internal virtual void Enabled(bool on) { }
        public bool isActiveAndEnabled => _enabled && gameObject && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // OnDisable follows only an OnEnable that ran (an Awake that deactivates its object skips both).
        bool live;
        void Live1(bool on)
        {
            if (live == on) return;
            live = on;
            Engine.Call(this, on ? "OnEnable" : "OnDisable");
        }
        internal override void Enabled(bool on) => Live1(on);
        internal override void Live(bool on)
        {
            if (on)
            {
                if (!awoken) { awoken = true; Engine.Call(this, "Awake"); }
                if (enabled && gameObject.activeInHierarchy && !dead) Live1(true);
            }
            else
            {
                if (awoken && enabled) Live1(false);
                StopAllCoroutines();
            }
        }
        public static void print(object m) => Debug.Log(m);
        public void Invoke(string method, float time) => Engine.invokes.Add(new Engine.Inv { mb = this, name = method, time = Time.time + time, rate = -1 });
        public void InvokeRepeating(string method, float time, float rate) => Engine.invokes.Add(new Engine.Inv { mb = this, name = method, time = Time.time + time, rate = rate });
        public void CancelInvoke() { foreach (var i in Engine.invokes) if (i.mb == (object)this) i.dead = true; }
        public void CancelInvoke(string method) { foreach (var i in Engine.invokes) if (i.mb == (object)this && i.name == method) i.dead = true; }
        public bool IsInvoking(string method) => Engine.invokes.Any(i => !i.dead && i.mb == (object)this && i.name == method);
        public bool IsInvoking() => Engine.invokes.Any(i => !i.dead && i.mb == (object)this);
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCo(this, routine, null);
        public Coroutine StartCoroutine(string method) => StartCoroutine(method, null);
        public Coroutine StartCoroutine(string method, object value)
        {
            var r = Engine.Invoke(this, method, value, value != null, out bool found);
            if (!found) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
            return r is IEnumerator e ? Engine.StartCo(this, e, method) : null;
        }
        public void StopCoroutine(string method) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.name == method) c.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        bool _active = true;
        internal bool dying;
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Transform transform { get; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, (Transform)null) { }
        public GameObject(string name, params Type[] components) : this(name, (Transform)null)
        {
            if (components != null) foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, Transform parent)
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform), false);
            if (parent == null) Engine.roots.Add(this); else { transform.p = parent; parent.kids.Add(transform); }
        }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !dead && !dying && (transform.p == null || transform.p.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (_active == value || dead) return;
            bool before = activeInHierarchy;
            _active = value;
            if (before != activeInHierarchy) Engine.Propagate(this, !before);
        }
        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component => (T)Add(typeof(T), true);
        public Component AddComponent(Type t) => Add(t, true);
        internal Component Add(Type t, bool live)
        {
            if (t != typeof(Transform))
                foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (r != null && !r.IsAbstract && GetComponent(r) == null) Add(r, live);
            var prev = Component.creating;
            Component.creating = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            finally { Component.creating = prev; }
            c.Attach(this);
            comps.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (live && activeInHierarchy) c.Live(true);
            return c;
        }
        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.dead) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.dead) return c; return null; }
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r);
            return r.ToArray();
        }
        static void Collect<T>(GameObject g, bool inactive, List<T> r)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.comps) if (c is T t && !c.dead) r.Add(t);
            foreach (var k in g.transform.kids.ToArray()) Collect(k.gameObject, inactive, r);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.p) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public void SendMessage(string m) => SendMessage(m, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string m, object v) => SendMessage(m, v, SendMessageOptions.RequireReceiver);
        public void SendMessage(string m, SendMessageOptions o) => SendMessage(m, null, o);
        public void SendMessage(string m, object v, SendMessageOptions o)
        {
            bool any = false;
            foreach (var c in comps.ToArray()) if (c is MonoBehaviour mb && !mb.dead) any |= Engine.Message(mb, m, v);
            if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
        }
        public void BroadcastMessage(string m) => BroadcastMessage(m, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string m, object v) => BroadcastMessage(m, v, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string m, object v, SendMessageOptions o)
        {
            bool any = false;
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>(false)) if (!mb.dead) any |= Engine.Message(mb, m, v);
            if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + m + " has no receiver!");
        }
        public void SendMessageUpwards(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = transform; t != null; t = t.p)
                foreach (var c in t.gameObject.comps.ToArray()) if (c is MonoBehaviour mb && !mb.dead) any |= Engine.Message(mb, m, v);
            if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + m + " has no receiver!");
        }
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string head = i < 0 ? path : path.Substring(0, i);
                foreach (var r in Engine.roots.ToArray())
                {
                    if (r.name != head || !r.activeInHierarchy) continue;
                    var t = i < 0 ? r.transform : r.transform.Find(path.Substring(i + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.All().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.All().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        public Animation animation => GetComponent<Animation>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
        public Renderer renderer => GetComponent<Renderer>();
        public Collider collider => GetComponent<Collider>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
    }
}
