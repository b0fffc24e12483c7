// The start's scene: UI root, splash, main menu, intro, offline setup and the game-end panel.
using UnityEngine;

static partial class Scene
{
    /// <summary>
    /// The UI root that Game, Hud and Online attach their widgets to; Menus assigns it, so Menus
    /// must run before those.
    /// </summary>
    static GameObject ui;
    /// <summary>
    /// Online reuses this object as the parent of its screens and stores its panels and prefabs
    /// here, so it also runs after Menus.
    /// </summary>
    static SetupMain setup;

    static void Menus()
    {
        // The two language files are loaded by name from Resources; Resources.Load returns null
        // when no asset with that name exists.
        Add<DynamicLocalization>(Root("Localization")).languages = new[] { Resources.Load<TextAsset>("English"), Resources.Load<TextAsset>("Polish") };
        var go = Root("Menu", "Setup");
        setup = Add<SetupMain>(go);
        // SetupMain is added with Add rather than Single, so it is entered in singles by hand;
        // lookups by type, such as Carusel's read of HUDController, go through this table.
        singles[typeof(SetupMain)] = setup;
        setup.resetShowIntro = false;
        ui = Root("Game Root");
        Add<UIRoot>(ui);
        Add<UICamera>(ui, "UI Camera");
        setup.menuCamera = Add<Camera>(ui, "Menu Camera");

        var splash = Add<SetupSplash>(go, "Splash").gameObject;
        Sprite(splash, "Logo", "Splash-Logo");

        setup.overlay = Add<BoardOverlay>(go, "Overlay");
        setup.overlay.blur = false;
        Add<UITexture>(setup.overlay.gameObject);
        Add<TweenAlpha>(setup.overlay.gameObject);
        Add<BoxCollider>(setup.overlay.gameObject);

        // Each main-menu button calls On<Name> on the menu and is labelled Menu<Name>, e.g.
        // "Offline" binds OnOffline with key MenuOffline.
        var menu = setup.menuPanel = Add<SetupMenu>(go, "MainMenu", false);
        var layout = menu.defaultLayout = Obj("Default", menu.gameObject);
        foreach (var b in new[] { "Offline", "Online", "Options", "More", "Credits", "RuleBook", "Achievements", "Leaderboards", "CardGallery", "VideoTutorial" })
            Button(layout, b, menu, "On" + b, "Menu" + b);
        // Quit is the one menu button not bound to a SetupMenu method; it carries a Quit component
        // instead.
        Add<Quit>(Button(layout, "Quit", key: "MenuQuit"));
        // Find looks children up by name, so these lines depend on the loop above having created
        // "Leaderboards" and "More"; renaming either there makes Find return null.
        menu.defaultLeaderboardsButton = layout.transform.Find("Leaderboards").gameObject;
        menu.defaultMore = layout.transform.Find("More").gameObject;
        menu.autosaveGameObject = Obj("AutoSave", menu.gameObject);
        menu.autosaveLabel = Text(menu.autosaveGameObject, "Label", "");

        var intro = setup.introPanel = Add<SetupIntro>(go, "Intro", false);
        Button(intro.gameObject, "Play", intro, "OnIntroduction", "IntroPlay");
        Button(intro.gameObject, "Skip", intro, "OnMenu", "IntroSkip");
        intro.video = Add<SetupVideo>(intro.gameObject, "Video", false);
        intro.video.video = intro.video.gameObject;

        // The offline setup: start and back buttons, one Human/AI/Off choice per hero, and the
        // quest goal picker of 1, 3 or 5.
        var off = setup.offlinePanel = Add<SetupOffline>(go, "Offline", false);
        off.startButton = Add<UIButtonDisabler>(Button(off.gameObject, "Start", key: "SetupStart"));
        off.menuButton = Add<UIButtonDisabler>(Button(off.gameObject, "Back", key: "SetupBack"));
        off.geralt = Mode(off.gameObject, Character.Type.GERALT);
        off.triss = Mode(off.gameObject, Character.Type.TRISS);
        off.yarpen = Mode(off.gameObject, Character.Type.YARPEN);
        off.dandelion = Mode(off.gameObject, Character.Type.DANDELION);
        var goal = off.questGoalSelector = Add<UIQuestGoal>(off.gameObject, "QuestGoal");
        var goalLabel = Text(goal.gameObject, "QuestGoalLabel", "");
        goal.one = Select(goal.gameObject, "Goal1", "1");
        goal.three = Select(goal.gameObject, "Goal3", "3");
        goal.five = Select(goal.gameObject, "Goal5", "5");
        // The label names the goal whose mark shows, filled as the game fills its format keys.
        foreach (var (s, n) in new[] { (goal.one, 1), (goal.three, 3), (goal.five, 5) })
            s.selectedState.icon.onStart = open => { if (open) goalLabel.text = string.Format(DynamicLocalization.instance.Get("QuestGoalLabel"), n); };

        // The game-end panel is a prefab that SetupMain instantiates, not a live object; it holds
        // one place per hero and four ordered Place anchors.
        var end = Prefab("GameEnd");
        var e = Add<SetupGameEnd>(end);
        setup.gameEndPanelPrefab = end;
        e.replyButton = Add<UIButtonDisabler>(Button(end, "Replay", key: "GameEndReplay"));
        e.menuButton = Add<UIButtonDisabler>(Button(end, "Menu", key: "GameEndMenu"));
        e.geralt = Place(end, "Geralt");
        e.triss = Place(end, "Triss");
        e.yarpen = Place(end, "Yarpen");
        e.dandelion = Place(end, "Dandelion");
        // placeTransforms gets Place1..Place4 in order, one per finishing position.
        for (int i = 1; i <= 4; i++) e.placeTransforms.Add(Obj("Place" + i, end).transform);

        // The resume panel shows the save's time, quest goal and turn, with Resume, NewGame and
        // Menu bound to On<Name> and labelled GameResume<Name>.
        var resume = Prefab("GameResume");
        var r = Add<SetupGameResume>(resume);
        setup.gameResumePanelPrefab = resume;
        r.autoSavedOnLabel = Text(resume, "SavedOn", "");
        r.questGoalLabel = Text(resume, "QuestGoal", "");
        r.actualTurnLabel = Text(resume, "Turn", "");
        foreach (var b in new[] { "Resume", "NewGame", "Menu" }) Button(resume, b, r, "On" + b, "GameResume" + b);
        r.geralt = Place(resume, "Geralt");
        r.triss = Place(resume, "Triss");
        r.yarpen = Place(resume, "Yarpen");
        r.dandelion = Place(resume, "Dandelion");
    }

    // One hero's Human / AI / Off choice.
    static UIPlayerMode Mode(GameObject parent, Character.Type type)
    {
        // Title-cases the enum name, e.g. GERALT becomes "Geralt", which names the child and the
        // "Avatar-Geralt" sprite and matches the names Place uses.
        var name = type.ToString().Substring(0, 1) + type.ToString().Substring(1).ToLowerInvariant();
        var m = Add<UIPlayerMode>(parent, name);
        m.characterType = type;
        Sprite(m.gameObject, "Avatar", "Avatar-" + name);
        m.human = Select(m.gameObject, "Human", "SetupHuman");
        m.ai = Select(m.gameObject, "AI", "SetupAI");
        m.disabled = Select(m.gameObject, "Off", "SetupOff");
        return m;
    }

    // A radio button: its selected and idle states show a marker or not.
    static UISelectButton Select(GameObject parent, string name, string key)
    {
        // The Mark tweenable under Selected is what shows the check; the quest goal loop in Menus
        // hooks its onStart to rewrite the goal label.
        var s = Add<UISelectButton>(parent, name);
        Label(s.gameObject, key);
        s.selectedState = Add<UIButtonState>(s.gameObject, "Selected");
        s.selectedState.icon = Add<UITweenable>(s.selectedState.gameObject, "Mark", false);
        Sprite(s.selectedState.icon.gameObject, "Check", "Game-Setup-Selected");
        s.idleState = Add<UIButtonState>(s.gameObject, "Idle");
        return s;
    }

    static UIPlayerPlace Place(GameObject parent, string name)
    {
        var p = Add<UIPlayerPlace>(parent, name);
        // The avatar sprite is "Character-<name>", unlike Mode's "Avatar-<name>".
        Sprite(p.gameObject, "Avatar", "Character-" + name);
        // Only the flag's GameObject is kept, so the panel can switch it on and off as a whole.
        p.completAsFirstFlag = Sprite(p.gameObject, "completAsFirstFlag", "Game-End-Flag-First").gameObject;
        return p;
    }
}
