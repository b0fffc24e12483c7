// Stand-in for the engine's (UnityEngine) player loop: frames, simulated clock, messages by name, coroutines, Invoke, clone and destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
    /// <summary>
    /// Drives the scene in fixed frames: each Step advances the clock, then runs pending Start
    /// calls, FixedUpdate, physics, Update, coroutines, Invoke timers, queued actions, tickers,
    /// LateUpdate, end-of-frame coroutines and due destroys, in that order. Methods are found by
    /// name through a reflection cache. Instantiate rebuilds the object tree, then copies component
    /// fields, with references into the tree remapped to their clones.
    /// </summary>
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal string name; internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait; internal int frame; internal float until; internal bool done, eof;
    }

    public static class Time
    {
        /// <summary>
        /// Each Step advances time by 1/30 s times timeScale and realtimeSinceStartup by 1/30 s,
        /// whatever real time has passed, unlike Unity, whose clock follows real time.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    /// <summary>
    /// Not part of Unity: the host calls Run, or calls Step once per frame, to drive every object
    /// in the scene.
    /// </summary>
    public static class Engine
    {
        public const float StepTime = 1f / 30f;
        public static int Frame { get; private set; }
        /// <summary>
        /// Unless STANDIN_PACE is "0", Step sleeps so that frames come at a real 30 per second;
        /// once it falls more than a second behind, the baseline moves forward instead of catching
        /// up.
        /// </summary>
        public static bool Paced = Environment.GetEnvironmentVariable("STANDIN_PACE") != "0";
        internal static bool quit;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Inv> invokes = new List<Inv>();
        internal static readonly List<(Object o, float t)> destroys = new List<(Object, float)>();
        internal static readonly List<Component> tickers = new List<Component>();
        internal static readonly List<Action> later = new List<Action>();
        static Stopwatch wall;
        static long paceBase;
        internal class Inv { public MonoBehaviour mb; public string name; public float time, rate; public bool dead; }

        public static void Run()
        {
            while (!quit) Step();
            foreach (var mb in behaviours.ToArray()) if (!mb.dead && mb.awoken) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            foreach (var r in roots.ToArray()) Kill(r);
        }

        public static void Step()
        {
            wall ??= Stopwatch.StartNew();
            Frame++;
            Time.unscaledDeltaTime = StepTime;
            Time.deltaTime = StepTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += StepTime;
            Input.NextFrame();
            for (int n = 0; n < 10; n++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.started && mb.awoken && !mb.dead && mb.enabled && mb.gameObject.activeInHierarchy) { mb.started = true; any = true; Call(mb, "Start"); }
                if (!any) break;
            }
            // FixedUpdate and one physics step run exactly once per frame here, while Unity runs
            // them zero or more times per frame to keep a fixed timestep.
            Each("FixedUpdate");
            Physics.Simulate();
            Each("Update");
            RunCoroutines(false);
            foreach (var i in invokes.ToArray())
            {
                for (int n = 0; n < 100 && !i.dead && Time.time >= i.time; n++)
                {
                    if (i.mb.dead) { i.dead = true; break; }
                    if (i.rate < 0) i.dead = true; else i.time += Math.Max(i.rate, 1e-4f);
                    Invoke(i.mb, i.name, null, false, out bool found);
                    if (!found) { Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called."); i.dead = true; }
                }
            }
            invokes.RemoveAll(i => i.dead);
            var run = later.ToArray(); later.Clear(); foreach (var a in run) try { a(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var t in tickers.ToArray()) t.Tick();
            Each("LateUpdate");
            RunCoroutines(true);
            var due = destroys.Where(d => d.t <= Time.time).ToList();
            destroys.RemoveAll(d => d.t <= Time.time);
            foreach (var d in due) Kill(d.o);
            if (Paced)
            {
                long target = paceBase + (long)(StepTime * 1000 * Frame), now = wall.ElapsedMilliseconds;
                if (target > now) System.Threading.Thread.Sleep((int)(target - now));
                else if (now - target > 1000) paceBase += now - target;
            }
        }

        static readonly Dictionary<string, Dictionary<Type, bool>> has = new Dictionary<string, Dictionary<Type, bool>>();
        static void Each(string m)
        {
            if (!has.TryGetValue(m, out var h)) has[m] = h = new Dictionary<Type, bool>();
            foreach (var mb in behaviours.ToArray())
            {
                var t = mb.GetType();
                if (!h.TryGetValue(t, out bool any)) h[t] = any = Methods(t, m).Length > 0;
                if (any && mb.started && !mb.dead && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, m);
            }
        }

        internal static IEnumerable<GameObject> All()
        {
            var st = new Stack<Transform>();
            foreach (var r in roots.ToArray())
            {
                st.Push(r.transform);
                while (st.Count > 0)
                {
                    var t = st.Pop();
                    if (t.dead) continue;
                    yield return t.gameObject;
                    for (int i = t.kids.Count - 1; i >= 0; i--) st.Push(t.kids[i]);
                }
            }
        }

        // ---- messages by name ----
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] Methods(Type t, string name)
        {
            if (cache.TryGetValue((t, name), out var r)) return r;
            var l = new List<MethodInfo>();
            for (var b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                foreach (var m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !l.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) l.Add(m);
            return cache[(t, name)] = l.ToArray();
        }

        internal static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg, out bool found)
        {
            MethodInfo pick = null;
            foreach (var m in Methods(mb.GetType(), name))
            {
                var ps = m.GetParameters();
                if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
                if (ps.Length == 0 && (pick == null || !hasArg)) { pick = m; if (!hasArg) break; }
                if (!hasArg && ps.Length == 1 && pick == null) pick = m;
            }
            found = pick != null;
            if (pick == null) return null;
            object r = null;
            try
            {
                var ps = pick.GetParameters();
                r = pick.Invoke(mb, ps.Length == 0 ? null : new[] { hasArg ? arg : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return r;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            if (Methods(mb.GetType(), name).Length == 0) return;
            if (Invoke(mb, name, null, false, out _) is IEnumerator e) StartCo(mb, e, name);
        }

        internal static bool Message(MonoBehaviour mb, string name, object arg)
        {
            var r = Invoke(mb, name, arg, arg != null, out bool found);
            if (r is IEnumerator e) StartCo(mb, e, name);
            return found;
        }

        // ---- coroutines ----
        internal static Coroutine StartCo(MonoBehaviour mb, IEnumerator e, string name)
        {
            if (e == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, name = name, root = e };
            c.stack.Push(e);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator n) { c.stack.Push(n); continue; }
                c.wait = y; c.eof = y is WaitForEndOfFrame; c.frame = Frame + 1;
                if (y is WaitForSeconds w) c.until = Time.time + w.s;
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.dead) { c.done = true; continue; }
                bool ready = endOfFrame ? c.eof : !c.eof && Frame >= c.frame && c.wait switch
                {
                    WaitForSeconds _ => Time.time >= c.until,
                    Coroutine o => o.done,
                    WWW w => w.isDone,
                    AsyncOperation a => a.isDone,
                    _ => true
                };
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- activation ----
        internal static void Propagate(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray())
            {
                if (c.dead || g.activeInHierarchy != on) continue;
                c.Live(on);
            }
            foreach (var k in g.transform.kids.ToArray())
                if (k.gameObject.activeSelf && !k.dead && g.activeInHierarchy == on) Propagate(k.gameObject, on);
        }

        // ---- destroy ----
        internal static void Kill(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                bool was = g.activeInHierarchy;
                g.dying = true;
                if (was) Propagate(g, false);
                KillTree(g);
                var t = g.transform;
                if (t.p != null) t.p.kids.Remove(t); else roots.Remove(g);
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) mb.Enabled(false);
                    End(mb);
                }
                c.dead = true;
                c.gameObject.comps.Remove(c);
                tickers.Remove(c);
            }
            else if (!(o is Transform)) o.dead = true;
        }

        static void KillTree(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) { if (c is MonoBehaviour mb) End(mb); c.dead = true; tickers.Remove(c); }
            foreach (var k in g.transform.kids.ToArray()) KillTree(k.gameObject);
            g.dead = true;
        }

        static void End(MonoBehaviour mb)
        {
            if (mb.awoken) Call(mb, "OnDestroy");
            mb.StopAllCoroutines();
            mb.CancelInvoke();
            mb.dead = true;
            behaviours.Remove(mb);
        }

        // ---- instantiate: deep clone with references inside the tree remapped ----
        internal static Object Clone(Object original)
        {
            if (original is Component oc) { Clone(oc.gameObject, out var m); return (Object)m[oc]; }
            if (!(original is GameObject src)) { var c = original.Copy(); c.name = original.name + "(Clone)"; return c; }
            return Clone(src, out _);
        }

        static GameObject Clone(GameObject src, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Build(src, null, map);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = src.transform.position;
            root.transform.localRotation = src.transform.rotation;
            foreach (var kv in map.ToArray())
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, typeof(Component), map);
            if (root.activeInHierarchy) Propagate(root, true);
            return root;
        }

        // Prefabs are inactive trees in the scene; their clones come out active, as an asset's do.
        static readonly HashSet<GameObject> prefabs = new HashSet<GameObject>();
        public static GameObject MakePrefab(GameObject go) { go.SetActive(false); prefabs.Add(go); return go; }

        static GameObject Build(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, parent) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf && (parent != null || !prefabs.Contains(src))) g.SetActive(false);
            map[src] = g; map[src.transform] = g.transform;
            g.transform.CopyLocal(src.transform);
            foreach (var c in src.comps)
                if (!(c is Transform) && !c.dead) map[c] = g.Add(c.GetType(), false);
            foreach (var k in src.transform.kids) if (!k.dead) Build(k.gameObject, g.transform, map);
            return g;
        }

        /// <summary>
        /// Every instance field is copied, private and non-serialized ones included, whereas
        /// Unity's Instantiate copies only serialized fields.
        /// </summary>
        static void CopyFields(object s, object d, Type stop, Dictionary<object, object> map)
        {
            for (var t = s.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(d, CopyValue(f.GetValue(s), map));
        }

        /// <summary>
        /// Lists, arrays, dictionaries, hash sets and [Serializable] classes are copied deep, and a
        /// single-target delegate aimed at an object in the tree is rebound to its clone; Unity's
        /// Instantiate carries no dictionaries, hash sets or plain delegates over.
        /// </summary>
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var et = t.GetElementType();
                if (et.IsPrimitive || et.IsEnum || et == typeof(string)) return a.Clone();
                var na = Array.CreateInstance(et, a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                map[v] = l;
                foreach (var x in (IList)v) l.Add(CopyValue(x, map));
                return l;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
            {
                var n = Activator.CreateInstance(t);
                map[v] = n;
                var add = t.GetMethod("Add");
                foreach (var x in (IEnumerable)v)
                    add.Invoke(n, x is DictionaryEntry || x.GetType().IsGenericType && x.GetType().GetGenericTypeDefinition() == typeof(KeyValuePair<,>)
                        ? new[] { CopyValue(x.GetType().GetProperty("Key").GetValue(x), map), CopyValue(x.GetType().GetProperty("Value").GetValue(x), map) }
                        : new[] { CopyValue(x, map) });
                return n;
            }
            if (v is Delegate dg)
                return dg.GetInvocationList().Length == 1 && dg.Target is Object to && map.TryGetValue(to, out var nt)
                    ? Delegate.CreateDelegate(t, nt, dg.Method) : v;
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                var n = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, typeof(object), map);
                return n;
            }
            return v;
        }
    }
}
