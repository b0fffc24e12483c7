// The start's scene: the game state with its decks, the card views, the board camera and the global controllers.
using System;
using UnityEngine;

static partial class Scene
{
    /// <summary>
    /// Hud.cs reads this field (the AI speed widgets, and PlayerTurnSwitcher in Carusel), so Game
    /// must run before Hud and Carusel or those reads hit null.
    /// </summary>
    static GameStateController game;
    static GameObject cardPrefab, questPrefab, fxPrefab, particlePrefab;

    /// <summary>
    /// Game reads ui and setup.overlay, which Menus assigns, so Menus must run first; otherwise the
    /// UI parents and the capture-camera assignment below dereference null.
    /// </summary>
    static void Game()
    {
        var ctl = Root("Controllers");
        Single<UtilsSingleton>(ctl, "Utils");
        Single<OnlineGameController>(ctl, "OnlineGameController");
        Single<Galaxy.RemoteController>(ctl, "GalaxyRemoteController");
        Single<RemoteController>(ctl, "RemoteController");
        Single<AchievementManager>(ctl, "AchievementManager");
        Single<KeyNavigationController>(ctl, "KeyNavigation");
        Single<PlaylistSwitcher>(ctl, "PlaylistSwitcher");
        // One PlaylistController instance per name (MenuPlaylistController,
        // GamePlaylistController, BattlePlaylistController), all under Controllers, added through
        // Add rather than Single.
        foreach (var p in new[] { "Menu", "Game", "Battle" }) Add<DarkTonic.MasterAudio.PlaylistController>(ctl, p + "PlaylistController");
        // Chat hangs under ui rather than the controllers root; Online.cs calls
        // Single<ChatController> with the same parent and name and builds its window, button and
        // camera.
        Single<ChatController>(ui, "Chat");

        var cam = Single<BoardCameraController>(Root("Board Camera"), "Main Camera");
        // The Camera component is added before cam.camera is read, so the overlay receives this
        // board camera as its capture camera.
        cam.tag = "MainCamera";
        Add<Camera>(cam.gameObject);
        setup.overlay.captureCamera = cam.camera;

        cardPrefab = CardView("Card", typeof(UICard));
        questPrefab = CardView("QuestCard", typeof(UIQuest));
        fxPrefab = Prefab("Fx");
        Add<UIAnimatedToogle>(fxPrefab);
        Add<ParticleSystem>(fxPrefab);
        particlePrefab = Prefab("Waypoint");
        Add<ParticleSystem>(particlePrefab);

        game = Single<GameStateController>(Root("GameState"), "GameStateController");
        // Card views are destroyed when discarded: nothing takes them back out of a pool.
        game.enablePool = false;
        Add<PlayerTurnSwitcher>(game.gameObject);
        var decks = Obj("Decks", game.gameObject);
        foreach (var f in typeof(GameStateController).GetFields())
            if (f.FieldType == typeof(UIDeck))
            {
                var d = Add<UIDeck>(decks, f.Name);
                d.reverseSpriteName = "Reverse-" + f.Name.Replace("Deck", "");
                f.SetValue(game, d);
            }
        game.QuestCombatDeck.cardPrefab = game.QuestMagicDeck.cardPrefab = game.QuestDiplomacyDeck.cardPrefab = questPrefab;
        game.hudCamera = Add<Camera>(ui, "HUD Camera");
        game.warTrack = Add<WarTrack>(game.gameObject, "WarTrack");
        // The war track gets three events, in this order: BadFate, SmallEnemy, MediumEnemy.
        game.warTrack.events = new System.Collections.Generic.List<WarTrack.Event> { WarTrack.Event.BadFate, WarTrack.Event.SmallEnemy, WarTrack.Event.MediumEnemy };
        game.gameStartTransition = Add<UIAnimatedToogle>(ui, "GameStartTransition");
        game.orderRollTransition = Add<UIAnimatedToogle>(ui, "OrderRollTransition");
        // Both transitions stay active when collapsed instead of being deactivated.
        game.gameStartTransition.deactivateOnColapse = game.orderRollTransition.deactivateOnColapse = false;
    }

    // A card view: its own collider (clicks) and a Touch collider, front with background, reverse, and the Draw/Open/Close/Show/Hide/Discard clips per deck size and position.
    static GameObject CardView(string name, Type type)
    {
        var go = Prefab(name);
        // The type passed must derive from UICardBase, or this cast throws; UICard and UIQuest are
        // the two used here.
        var card = (UICardBase)Add(go, type);
        Add<SpringPosition>(go);
        Add<UIDragScrollView>(go);
        Add<UIPanel>(go);
        Add<BoxCollider>(go);
        var touch = Add<BoxCollider>(go, "Touch");
        Add<UIDragScrollView>(touch.gameObject);
        card.Background = Add<UISprite>(Obj("Front", go), "Background");
        card.Reverse = Add<UISprite>(go, "Reverse");
        // For each action and position, n runs over deck sizes 1–4 and i over 1..n, giving 1+2+3+4
        // = 10 clips per pair, named like "Draw-3-2-<Position>".
        foreach (var a in Enum.GetNames(typeof(UICardBase.Action)))
            foreach (var p in Enum.GetNames(typeof(UICardBase.Position)))
                for (int n = 1; n <= 4; n++)
                    for (int i = 1; i <= n; i++) Clips(go, $"{a}-{n}-{i}-{p}");
        return go;
    }
}
