// Stand-in for the engine's (UnityEngine) rendering, physics and animation parts: textures, materials, cameras, colliders, raycasts, Animation; they keep state and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }
        /// <summary>
        /// This stub only checks for a PNG signature and reads width and height from the header. It
        /// decodes no pixels and returns false for JPG data, whereas Unity decodes both PNG and JPG
        /// into the texture.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        bool created;
        public RenderTextureFormat format { get; }
        public int depth { get; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; name = ""; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int w, int h) => GetTemporary(w, h, 0);
        /// <summary>
        /// Each call here makes a new texture, and ReleaseTemporary only marks it released. Unity
        /// hands out textures from a pool that ReleaseTemporary returns them to.
        /// </summary>
        public static RenderTexture GetTemporary(int w, int h, int depth) { var r = new RenderTexture(w, h, depth); r.Create(); return r; }
        public static void ReleaseTemporary(RenderTexture rt) => rt.Release();
        public bool IsCreated() => created && !dead;
        public bool Create() { created = true; return true; }
        public void Release() => created = false;
        public void DiscardContents() { }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        public bool isSupported => true;
        /// <summary>
        /// An unknown name creates and caches a new shader in this stub, whereas Unity's
        /// Shader.Find returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name }; return s; }
    }

    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; props = new Dictionary<string, object>(source.props); }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 3000;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetColor(string n, Color c) => props[n] = c;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
    }

    public static class Graphics
    {
        /// <summary>
        /// Both Blit methods have empty bodies, so nothing is copied or drawn into dest, unlike in
        /// Unity.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
    }

    public static class GL { public static void IssuePluginEvent(int eventID) { } }

    public class Renderer : Component
    {
        Material shared;
        bool own;
        public bool enabled { get; set; } = true;
        public Material material
        {
            get { if (!own && shared != null) { shared = new Material(shared) { name = shared.name + " (Instance)" }; own = true; } return shared; }
            set { shared = value; own = false; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class ParticleRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Only BoxCollider overrides this, so raycasts here never hit any other collider type.
        /// Those types also report a zero-sized box at the transform position instead of Unity's
        /// shape-based world bounds.
        /// </summary>
        internal virtual bool Hit(Ray r, out float d) { d = 0; return false; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Rigidbody() { all.Add(this); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
                for (int i = 0; i < 8; i++) b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }
        internal override bool Hit(Ray r, out float d)
        {
            var m = transform.worldToLocalMatrix;
            Vector3 o = m.MultiplyPoint3x4(r.origin), v = m.MultiplyVector(r.direction), lo = center - size * 0.5f, hi = center + size * 0.5f;
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(v[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) { d = 0; return false; } continue; }
                float a = (lo[i] - o[i]) / v[i], b = (hi[i] - o[i]) / v[i];
                t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
            }
            d = Math.Max(t0, 0) * 1;
            if (t1 < Math.Max(t0, 0)) return false;
            d = (transform.localToWorldMatrix.MultiplyPoint3x4(o + v * Math.Max(t0, 0)) - r.origin).magnitude;
            return true;
        }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        /// <summary>
        /// Unlike Unity's physics step, this moves nothing and sends no collision or OnTriggerStay
        /// messages. It only compares the world bounding boxes of enabled collider pairs where one
        /// has a Rigidbody and either is a trigger. It then sends OnTriggerEnter or OnTriggerExit
        /// to both objects.
        /// </summary>
        internal static void Simulate()
        {
            Rigidbody.all.RemoveAll(r => r.dead);
            if (Rigidbody.all.Count == 0 && touching.Count == 0) return;
            var now = new HashSet<(Collider, Collider)>();
            var cols = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            foreach (var a in cols)
            {
                if (a.attachedRigidbody == null) continue;
                foreach (var b in cols)
                {
                    if (b == a || !(a.isTrigger || b.isTrigger) || b.attachedRigidbody == a.attachedRigidbody) continue;
                    Bounds x = a.bounds, y = b.bounds;
                    if (x.min.x < y.max.x && y.min.x < x.max.x && x.min.y < y.max.y && y.min.y < x.max.y && x.min.z <= y.max.z && y.min.z <= x.max.z)
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            }
            foreach (var p in now) if (!touching.Contains(p)) Send(p, "OnTriggerEnter");
            foreach (var p in touching) if (!now.Contains(p)) Send(p, "OnTriggerExit");
            touching = now;
        }
        static void Send((Collider a, Collider b) p, string m)
        {
            if (p.a && p.b) { p.a.gameObject.SendMessage(m, p.b, SendMessageOptions.DontRequireReceiver); p.b.gameObject.SendMessage(m, p.a, SendMessageOptions.DontRequireReceiver); }
        }
        /// <summary>
        /// Passing -1 tests every layer, including Ignore Raycast, whereas Unity's default mask
        /// leaves that layer out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity, -1);
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
        {
            hit = default;
            float best = distance;
            bool any = false;
            // The hit normal is set to the reverse of the ray direction, not the surface normal
            // that Unity reports.
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Hit(ray, out float d) && d <= best)
                { best = d; any = true; hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c, normal = -ray.direction }; }
            return any;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public float pixelWidth => (targetTexture ? targetTexture.width : Screen.width) * rect.width;
        public float pixelHeight => (targetTexture ? targetTexture.height : Screen.height) * rect.height;
        public Rect pixelRect => new Rect(rect.x * (pixelWidth / rect.width), rect.y * (pixelHeight / rect.height), pixelWidth, pixelHeight);
        public float aspect => pixelWidth / pixelHeight;
        /// <summary>
        /// This method renders nothing, unlike Unity's Camera.Render.
        /// </summary>
        public void Render() { }
        Vector2 Half(float z) { float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); return new Vector2(h * aspect, h); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var h = Half(v.z);
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * h.x, (v.y * 2 - 1) * h.y, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            var a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(a, orthographic ? transform.forward : a - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time) continue;
                float dt = b.time - a.time, s = dt > 0 ? (t - a.time) / dt : 1, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>
    /// This class is empty here: it has none of the colour keys, alpha keys or Evaluate method that
    /// Unity's Gradient has.
    /// </summary>
    public class Gradient
    {
    }

    public class AnimationClip : Object
    {
        internal readonly List<(string path, Type type, string prop, AnimationCurve curve)> curves = new List<(string, Type, string, AnimationCurve)>();
        float len;
        public AnimationClip() { name = ""; }
        public float length { get => Math.Max(len, curves.Count == 0 ? 0 : curves.Max(c => c.curve.keys.Length == 0 ? 0 : c.curve.keys[c.curve.keys.Length - 1].time)); set => len = value; }
        public WrapMode wrapMode { get; set; }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves.RemoveAll(c => c.path == relativePath && c.type == type && c.prop == propertyName);
            if (curve != null) curves.Add((relativePath, type, propertyName, curve));
        }
        internal void SampleAt(GameObject root, float t)
        {
            foreach (var (path, type, prop, curve) in curves)
            {
                var tr = path == "" ? root.transform : root.transform.Find(path);
                if (tr == null) continue;
                float v = curve.Evaluate(t);
                int dot = prop.LastIndexOf('.');
                string member = dot < 0 ? prop : prop.Substring(0, dot), axis = dot < 0 ? null : prop.Substring(dot + 1);
                if (type == typeof(Transform))
                {
                    if (member == "localPosition") tr.localPosition = Set(tr.localPosition, axis, v);
                    else if (member == "localScale") tr.localScale = Set(tr.localScale, axis, v);
                    else if (member == "localEulerAngles" || member == "localEulerAnglesBaked") tr.localEulerAngles = Set(tr.localEulerAngles, axis, v);
                    continue;
                }
                var c = tr.gameObject.GetComponent(type);
                if (c == null || axis != null) continue;
                var f = type.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null && f.FieldType == typeof(float)) f.SetValue(c, v);
                else { var p = type.GetProperty(member); if (p != null && p.CanWrite && p.PropertyType == typeof(float)) p.SetValue(c, v); }
            }
        }
        static Vector3 Set(Vector3 a, string axis, float v) { a[axis == "x" ? 0 : axis == "y" ? 1 : 2] = v; return a; }
    }

    [Serializable]
    public class AnimationState
    {
        internal Animation owner;
        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1;
        public WrapMode wrapMode { get; set; }
        public float length => clip.length;
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name) ?? (clip != null && clip.name == name ? Add(clip, name) : null);
        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
        public AnimationClip GetClip(string name) => this[name]?.clip;
        public void AddClip(AnimationClip c, string name) { RemoveClip(name); Add(c, name); }
        AnimationState Add(AnimationClip c, string name) { var s = new AnimationState { owner = this, name = name, clip = c, wrapMode = c.wrapMode }; states.Add(s); return s; }
        public void RemoveClip(string name) => states.RemoveAll(s => s.name == name);
        public bool isPlaying => states.Any(s => s.enabled);
        public bool IsPlaying(string name) => this[name]?.enabled == true;
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string name)
        {
            var s = this[name];
            if (s == null || !gameObject.activeInHierarchy) return false;
            foreach (var o in states) if (o != s) { o.enabled = false; o.time = 0; }
            Start(s);
            return true;
        }
        /// <summary>
        /// This only enables the state and leaves all other states as they are. There are no
        /// weights or fading, unlike Unity's Blend, which moves towards a target weight.
        /// </summary>
        public bool Blend(string name) { var s = this[name]; if (s == null || !gameObject.activeInHierarchy) return false; Start(s); return true; }
        void Start(AnimationState s) { s.enabled = true; if (!Engine.tickers.Contains(this)) Engine.tickers.Add(this); }
        public void Rewind() { foreach (var s in states) s.time = 0; }
        public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0; }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0; } }
        public void Sample() { foreach (var s in states) if (s.enabled) s.clip.SampleAt(gameObject, s.time); }
        internal override void Live(bool on) { if (on && enabled && playAutomatically) Play(); }
        internal override void Enabled(bool on) { if (on && playAutomatically) Play(); }
        internal override void Tick()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            foreach (var s in states.ToArray())
            {
                if (!s.enabled) continue;
                s.time += Time.deltaTime * s.speed;
                var w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                float len = s.length;
                if ((w == WrapMode.Loop || w == WrapMode.PingPong) && len > 0) s.clip.SampleAt(gameObject, w == WrapMode.Loop ? Mathf.Repeat(s.time, len) : Mathf.PingPong(s.time, len));
                else if (s.time >= len && w != WrapMode.ClampForever) { s.clip.SampleAt(gameObject, len); s.enabled = false; s.time = 0; }
                else s.clip.SampleAt(gameObject, Math.Min(s.time, len));
            }
            if (!isPlaying) Engine.tickers.Remove(this);
        }
    }
}

// The engine's UI namespace, imported by the game and not used.
namespace UnityEngine.UI { static class Namespace { } }
