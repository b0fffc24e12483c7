// The start's scene: the options, more, credits, rule book, card gallery and video tutorial screens.
using UnityEngine;

static partial class Scene
{
    /// <summary>
    /// Options and More become inactive children of the menu object, while Credits, RuleBook,
    /// CardGallery and VideoTutorial are built only as prefabs; Build fills their remaining empty
    /// fields afterwards.
    /// </summary>
    static void Screens()
    {
        var go = setup.gameObject;
        // The menu lies under a UI root, so the language change (a UIRoot broadcast) reaches its labels.
        Add<UIRoot>(go);
        Add<SoundSetup>(go);

        // SetupOptions is listed in panels, so Add also gives it a UIAnimatedToogle (with
        // Animation clips Open and Close) and a UIWidget; the false keeps the screen hidden until
        // it is opened.
        var opt = setup.optionsPanel = Add<SetupOptions>(go, "Options", false);
        var o = opt.gameObject;
        Label(o, "MenuOptions");
        opt.menuButton = Back(o);
        var lang = Add<DynamicLanguageSelection>(o, "Language").gameObject;
        Label(lang, "OptionsLanguage");
        // Each language gets a toggle named after its code, with its native name as plain text
        // rather than a localized key.
        foreach (var (name, text) in new[] { ("EN", "English"), ("PL", "Polski") })
        {
            // UIToggle pulls in a UIButton through extras, so each language toggle is clickable
            // without a separate Add.
            var t = Add<UIToggle>(lang, name);
            // Both toggles share group 1, so NGUI lets only one language be checked at a time.
            t.group = 1;
            Text(t.gameObject, "Label", text);
            t.activeSprite = Sprite(t.gameObject, "Check", "Options-Selected");
        }
        opt.languagePopupList = Popup(o, "LanguageList", opt, "OnLanguageChange", "OptionsLanguage");
        // The resolution, quality and windowed controls are parented under this one object, not
        // directly under the screen.
        opt.graphicsWidget = Obj("Graphics", o);
        opt.resolutionPopupList = Popup(opt.graphicsWidget, "Resolution", opt, "OnResolutionChange", "OptionsResolution");
        opt.qualityPopupList = Popup(opt.graphicsWidget, "Quality", opt, "OnQualityChange", "OptionsQuality");
        opt.windowedToggle = Add<UIToggle>(opt.graphicsWidget, "Windowed");
        opt.windowedToggle.onChange.Add(new EventDelegate(opt, "OnWindowedChange"));
        Label(opt.windowedToggle.gameObject, "OptionsWindowed");
        opt.windowedToggle.activeSprite = Sprite(opt.windowedToggle.gameObject, "Check", "Options-Selected");
        opt.generalVolumeSlider = Slider(o, "GeneralVolume", opt, "OnGeneralVolumeChange");
        opt.musicVolumeSlider = Slider(o, "MusicVolume", opt, "OnMusicVolumeChange");
        opt.sfxVolumeSlider = Slider(o, "SfxVolume", opt, "OnSfxVolumeChange");
        opt.versionLabel = Text(o, "Version", "");

        var more = setup.morePanel = Add<SetupMore>(go, "More", false);
        Label(more.gameObject, "MenuMore");
        more.menuButton = Back(more.gameObject);
        more.w3MoreUrl = "MoreUrlW3";
        more.twbaMoreUrl = "MoreUrlTwba";
        Button(more.gameObject, "W3", more, "OnClickW3More", "MoreW3");
        Button(more.gameObject, "Twba", more, "OnClickTwbaMore", "MoreTwba");
        // Button is given no target here, so its only click behaviour comes from the
        // OpenUrlOnClick added to the returned object.
        Add<OpenUrlOnClick>(Button(more.gameObject, "Eula", key: "MoreEula")).url = "EulaUrl";

        var credits = setup.creditsPanelPrefab = Prefab("Credits");
        var c = Add<SetupCredits>(credits);
        Label(credits, "MenuCredits");
        c.menuButton = Back(credits);
        c.scrollView = Scroll(credits, "Text");
        c.html = Add<NGUIHTML>(c.scrollView.gameObject, "Html");
        c.scrollSpeed = 40;
        c.resumeTime = 2;
        c.defaultColor = Color.white;

        var book = setup.ruleBookPanelPrefab = Prefab("RuleBook");
        var r = Add<SetupRuleBook>(book);
        Label(book, "MenuRuleBook");
        r.menuButton = Back(book);
        r.rules = new[] { "Setup", "Turn", "Actions", "Fight", "Quests", "GameEnd" };
        r.itemsScrollView = Scroll(book, "Chapters");
        r.grid = Grid(r.itemsScrollView.gameObject);
        // The chapter template is its own prefab, not a child of the book; it gets a collider so
        // each chapter entry is clickable.
        r.itemPrefab = Prefab("Chapter");
        Add<BoxCollider>(r.itemPrefab);
        Label(r.itemPrefab, "Title");
        // The page gets a second scroll view beside the chapter list, and the HTML text is a child
        // of that scroll view.
        r.html = Add<NGUIHTML>(Scroll(book, "Page").gameObject, "Html");
        r.defaultColor = Color.white;
        r.defaultFontSize = 20;

        var gallery = setup.cardGalleryPanelPrefab = Prefab("CardGallery");
        var g = Add<SetupCardGallery>(gallery);
        Label(gallery, "MenuCardGallery");
        Button(gallery, "Back", g, "OnMenu", "SetupBack");
        g.popupList = Popup(gallery, "Deck", g, "OnDeckChange", "GalleryDeck");
        g.popupPanel = Add<UIPanel>(g.popupList.gameObject);
        var viewer = Add<CardGalleryCardViewController>(gallery, "Viewer");
        // The drag collider's object starts inactive.
        viewer.dragCollider = Add<BoxCollider>(viewer.gameObject, "DragCollider", false).gameObject;
        viewer.viewItems = Obj("Items", Scroll(viewer.gameObject, "Cards").gameObject).transform;

        var videos = setup.videoTutorialPrefab = Prefab("VideoTutorial");
        var v = Add<SetupVideoTutorial>(videos);
        v.tutorials = new[] { "1", "2", "3" };
        v.videoList = Add<UIWidget>(videos, "List").gameObject;
        Label(v.videoList, "MenuVideoTutorial");
        Button(v.videoList, "Back", v, "OnMenu", "SetupBack");
        v.itemsScrollView = Scroll(v.videoList, "Tutorials");
        v.grid = Grid(v.itemsScrollView.gameObject);
        v.itemPrefab = Prefab("Tutorial");
        var item = Add<VideoTutorialItem>(v.itemPrefab);
        Add<BoxCollider>(v.itemPrefab);
        item.titleLabel = Label(v.itemPrefab, "Title");
        item.descriptionLabel = Label(v.itemPrefab, "Description");
        // The tutorial's player starts inactive under the video screen and is wired by Video
        // before it is assigned.
        v.video = Video(Add<SetupVideo>(videos, "Video", false));
        // The intro screen's SetupVideo gets the same controls; setup.introPanel must already hold
        // it when Screens runs, or this dereference fails.
        Video(setup.introPanel.video);
    }

    /// <summary>
    /// Adding UIButtonDisabler to the button's object reuses its UIButton, adds a UIEventListener
    /// through extras, and Add sets the disabler's button field to that UIButton.
    /// </summary>
    static UIButtonDisabler Back(GameObject parent) => Add<UIButtonDisabler>(Button(parent, "Back", key: "SetupBack"));

    // A popup list showing its choice, with a caption; picking calls method on target.
    static UIPopupList Popup(GameObject parent, string name, MonoBehaviour target, string method, string key)
    {
        var p = Add<UIPopupList>(parent, name);
        Label(p.gameObject, key);
        p.textLabel = Text(p.gameObject, "Value", "");
        p.onChange.Add(new EventDelegate(target, method));
        return p;
    }

    // A volume slider with its caption and a label showing the value (as the bar's fill would).
    static UISlider Slider(GameObject parent, string name, MonoBehaviour target, string method)
    {
        var s = Add<UISlider>(parent, name);
        Label(s.gameObject, "Options" + name);
        // The label reads 100% until the first change, which is when the slider's value is first
        // shown.
        var value = Text(s.gameObject, "Value", "100%");
        s.onChange.Add(new EventDelegate(target, method));
        // The handler rounds the value to a whole percent: 0.734 × 100 = 73.4, so the label shows
        // 73%.
        s.onChange.Add(new EventDelegate(() => value.text = Mathf.RoundToInt(s.value * 100) + "%"));
        return s;
    }

    static UIScrollView Scroll(GameObject parent, string name)
    {
        var s = Add<UIScrollView>(parent, name);
        s.movement = UIScrollView.Movement.Vertical;
        var p = Add<UIPanel>(s.gameObject);
        // Soft clipping hides content outside an 800 by 600 rectangle, so long text or lists
        // scroll instead of spilling over.
        p.clipping = UIDrawCall.Clipping.SoftClip;
        p.SetRect(0, 0, 800, 600);
        return s;
    }

    static GameObject Grid(GameObject parent)
    {
        var g = Add<UIGrid>(parent, "Grid");
        g.arrangement = UIGrid.Arrangement.Vertical;
        // Entries stack downward 80 units apart, so the third entry sits 160 below the first.
        g.cellHeight = 80;
        // The callers' grid fields take a GameObject, so the method returns the grid's object
        // rather than the UIGrid.
        return g.gameObject;
    }

    // A video player: the movie with its sound, a screen that shows or hides the controls, play/pause,
    // the progress bar, the time and a close button.
    static SetupVideo Video(SetupVideo v)
    {
        var go = v.video = v.gameObject;
        // With playOnAwake off, the movie's sound does not start when the player object is
        // activated.
        Add<AudioSource>(go).playOnAwake = false;
        v.movieTexture = Add<MMT.MobileMovieTexture>(go, "Movie");
        Add<UITexture>(v.movieTexture.gameObject);
        v.toggleControlsCollider = Add<BoxCollider>(go, "Screen").gameObject;
        v.controls = Obj("Controls", go);
        v.playPauseButton = Add<UIToggle>(v.controls, "PlayPause");
        // PlayPause already has a UIButton from the UIToggle extras, and Add returns that existing
        // one, so the click handler goes onto the toggle's own button.
        Add<UIButton>(v.playPauseButton.gameObject).onClick.Add(new EventDelegate(v, "onPlayPause"));
        // The Playing sprite shows only while the toggle is on, so it displays the pause icon
        // during playback.
        v.playPauseButton.activeSprite = Sprite(v.playPauseButton.gameObject, "Playing", "Video-Pause");
        v.progress = Add<UISlider>(v.controls, "Progress");
        // Moving the progress slider calls SetVideoProgressTime on the player.
        v.progress.onChange.Add(new EventDelegate(v, "SetVideoProgressTime"));
        v.timeLabel = Text(v.controls, "Time", "");
        Button(v.controls, "Close", v, "onClose", "VideoClose");
        return v;
    }
}
