// The start's scene: small helpers that make the objects, components and inspector fields in code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

static partial class Scene
{
    static readonly List<GameObject> roots = new List<GameObject>(), prefabs = new List<GameObject>();
    static readonly Dictionary<Type, Component> singles = new Dictionary<Type, Component>();

    // Components a component expects beside it on its object (GetComponent in the code).
    static readonly (Type key, Type[] also)[] extras =
    {
        (typeof(UITweenable), new[] { typeof(TweenAlpha) }),
        (typeof(UIAnimatedToogle), new[] { typeof(Animation) }),
        (typeof(UIButtonDisabler), new[] { typeof(UIButton), typeof(UIEventListener) }),
        (typeof(UIEventListener), new[] { typeof(UIButton) }),
        (typeof(UIToggle), new[] { typeof(UIButton) }),
        (typeof(UIBasicButton), new[] { typeof(UITweenable), typeof(BoxCollider) }),
        (typeof(UIAction), new[] { typeof(BoxCollider) }),
        (typeof(UIChat), new[] { typeof(UIAnimatedToogle) }),
        (typeof(UIActivityPanel), new[] { typeof(UIAnimatedToogle) }),
        (typeof(DeactivableParticleSystem), new[] { typeof(ParticleSystem) }),
        (typeof(NotificationAction), new[] { typeof(UICenterableContainer) }),
        (typeof(UICamera), new[] { typeof(Camera) }),
    };
    // Animation clips a component plays on its own object.
    static readonly (Type key, string[] names)[] clips =
    {
        (typeof(UIAnimatedToogle), new[] { "Open", "Close" }), (typeof(UISelectionInfo), new[] { "Open", "Close" }),
        (typeof(HudMessage), new[] { "Message-Open", "Message-Close" }), (typeof(InventoryQuest), new[] { "Open-1-1-Any", "Close-1-1-Any" }),
        (typeof(PlayerCaruselVerticalElement), new[] { "V-Mini-Avatar-Open", "V-Mini-Avatar-Close" }),
        (typeof(PlayerCaruselHorizontalElement), new[] { "01-H-Mini-Avatar", "02-H-Mini-Avatar", "03-H-Mini-Avatar", "04-H-Mini-Avatar" }),
    };
    // Menu screens: each shows and hides with a UIAnimatedToogle on a widget, and starts hidden.
    static readonly Type[] panels =
    {
        typeof(SetupMenu), typeof(SetupIntro), typeof(SetupOffline), typeof(SetupGameEnd), typeof(SetupGameResume), typeof(SetupMore),
        typeof(SetupOptions), typeof(MenuOnline), typeof(SetupMatchmaking), typeof(SetupOnline), typeof(SetupRuleBook), typeof(SetupCredits),
        typeof(SetupAchievements), typeof(SetupLeaderboards), typeof(SetupCardGallery), typeof(SetupVideoTutorial), typeof(SetupLogin), typeof(SetupTutorial),
    };
    // Abstract field types and the plain component that fills them.
    static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
    {
        [typeof(UITweener)] = typeof(TweenAlpha), [typeof(UIRect)] = typeof(UIWidget), [typeof(Collider)] = typeof(BoxCollider),
        [typeof(Renderer)] = typeof(MeshRenderer), [typeof(UIStateBase)] = typeof(UIButtonState),
    };
    // Scene parts that are placed by hand, never made for an empty field.
    static readonly Type[] keep = { typeof(Character), typeof(Location), typeof(Region), typeof(LocationPath) };

    public static void Build()
    {
        Menus();
        Screens();
        Online();
        Achievements();
        Game();
        Hud();
        Board();
        Carusel();
        Dice();
        Play();
        foreach (var go in prefabs.ToArray()) FillTree(go);
        foreach (var go in roots.ToArray()) FillTree(go);
        // Each hero owns its inventories and its development deck.
        foreach (var h in game.GetComponent<PlayerTurnSwitcher>().characters)
            foreach (var d in h.GetComponentsInChildren<UIDeck>(true).Append(h.XPDeck)) d.owner = h;
        // The localization wakes first, then the menu (tagged Setup), for the game state to find it; then the
        // game state, which the other controllers reach from their Awake and OnEnable.
        roots[0].SetActive(true);
        setup.gameObject.SetActive(true);
        game.transform.root.gameObject.SetActive(true);
        foreach (var go in roots) go.SetActive(true);
    }

    // A root starts inactive, so every Awake runs once the fields are set, when Build activates it.
    public static GameObject Root(string name, string tag = null)
    {
        var go = Obj(name, null, tag);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    // A prefab: an inactive tree that Instantiate and NGUITools.AddChild clone.
    public static GameObject Prefab(string name)
    {
        var go = Engine.MakePrefab(new GameObject(name));
        prefabs.Add(go);
        return go;
    }

    public static GameObject Obj(string name, GameObject parent, string tag = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        if (tag != null) go.tag = tag;
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

    public static T Add<T>(GameObject parent, string name, bool active = true) where T : Component => Add<T>(Obj(name, parent, null, active));

    static Component Add(GameObject go, Type t)
    {
        var c = go.GetComponent(t);
        if (c != null) return c;
        c = go.AddComponent(t);
        Fill(c, 0, false);
        foreach (var (key, also) in extras)
            if (key.IsAssignableFrom(t)) foreach (var e in also) Add(go, e);
        if (Array.IndexOf(panels, t) >= 0) { Add(go, typeof(UIAnimatedToogle)); Add(go, typeof(UIWidget)); }
        if (c is UITweener tw) tw.duration = 0.25f;
        foreach (var (key, names) in clips) if (key.IsAssignableFrom(t)) Clips(go, names);
        if (c is UIDeck deck && deck.cardPrefab == null) deck.cardPrefab = cardPrefab;
        // A disabler greys out the button it sits on (the field left empty in the scene, as its Awake expects).
        if (c is UIButtonDisabler d) d.button = go.GetComponent<UIButton>();
        return c;
    }

    // A scene singleton: fields of its type anywhere get this one (a part that fills it first makes it).
    public static T Single<T>(GameObject parent, string name) where T : Component
    {
        if (singles.TryGetValue(typeof(T), out var s)) return (T)s;
        var c = Add<T>(parent, name);
        singles[typeof(T)] = c;
        return c;
    }

    public static void Clips(GameObject go, params string[] names)
    {
        var a = Add<Animation>(go);
        foreach (var n in names) a.AddClip(new AnimationClip { name = n, length = 0.25f }, n);
    }

    // A label shows its key (the object's name) through the game's localization.
    public static UILabel Label(GameObject parent, string key)
    {
        var l = Add<UILabel>(parent, key);
        Add<UIDynamicLocalize>(l.gameObject);
        return l;
    }

    public static UILabel Text(GameObject parent, string name, string text)
    {
        var l = Add<UILabel>(parent, name);
        l.text = text;
        return l;
    }

    public static UISprite Sprite(GameObject parent, string name, string sprite)
    {
        var s = Add<UISprite>(parent, name);
        s.spriteName = sprite;
        return s;
    }

    // A button that calls method on target when clicked, with a label showing key.
    public static GameObject Button(GameObject parent, string name, MonoBehaviour target = null, string method = null, string key = null)
    {
        var b = Add<UIButton>(parent, name);
        if (target != null) b.onClick.Add(new EventDelegate(target, method));
        Label(b.gameObject, key ?? name);
        return b.gameObject;
    }

    static void FillTree(GameObject root)
    {
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) Fill(c, 0);
    }

    // Gives empty inspector fields what the engine's loader gives them: "" for strings, empty lists and arrays
    // and new serializable objects (at once), and, at the end of the build, a child object named after the
    // field for each component reference still empty.
    static void Fill(Component c, int depth, bool refs = true)
    {
        if (c.GetType().Assembly != typeof(Scene).Assembly) return;
        for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || f.IsInitOnly || f.GetValue(c) != null) continue;
                var v = refs ? Ref(c.gameObject, f, depth) : Plain(f.FieldType);
                if (v != null) f.SetValue(c, v);
            }
    }

    static object Plain(Type t)
    {
        if (t == typeof(string)) return "";
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
        if (t.IsClass && !t.IsGenericType && t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(t);
        return null;
    }

    static object Ref(GameObject owner, FieldInfo f, int depth)
    {
        var t = f.FieldType;
        if (singles.TryGetValue(t, out var s)) return s;
        if (depth > 6) return null;
        if (t == typeof(GameObject)) return !f.Name.EndsWith("refab") ? Obj(f.Name, owner) : f.Name.StartsWith("fx") ? fxPrefab : null;
        if (!typeof(Component).IsAssignableFrom(t) || Array.Exists(keep, k => k.IsAssignableFrom(t)) || (t.IsAbstract && !concrete.TryGetValue(t, out t))) return null;
        bool hidden = !f.Name.StartsWith("fx") && (typeof(UITweenable).IsAssignableFrom(t) || typeof(UIAnimatedToogle).IsAssignableFrom(t) || Array.IndexOf(panels, t) >= 0);
        var go = Obj(f.Name, owner, null, !hidden);
        var c = Add(go, t);
        foreach (var k in go.GetComponents<MonoBehaviour>()) Fill(k, depth + 1);
        return c;
    }
}
