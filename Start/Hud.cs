// The start's scene: the HUD, the hand with its actions and inventory, notifications, card view, activity feed and player carousel.
using System.Linq;
using UnityEngine;

static partial class Scene
{
    static void Hud()
    {
        var hud = Single<HUDController>(ui, "HUD");
        var go = hud.gameObject;
        hud.panel = Add<UITweenable>(go, "Panel", false);
        hud.turnCountLabel = Text(hud.panel.gameObject, "Turn", "");
        hud.guestGoalLabel = Text(hud.panel.gameObject, "QuestGoal", "");
        hud.menuButton = Add<UIToggle>(hud.panel.gameObject, "GameMenu");
        hud.menuButton.onChange.Add(new EventDelegate(hud, "onToggleMenu"));
        Label(hud.menuButton.gameObject, "GameMenu");
        hud.ruleBookButton = Add<UIToggle>(hud.panel.gameObject, "RuleBook");
        Add<UIButtonDisabler>(hud.ruleBookButton.gameObject);
        // The in-game menu the menu toggle opens (offline or online): back to the main menu; offline, the auto-save toggle too.
        hud.menuOffliePanel = Add<UIAnimatedToogle>(go, "GameMenuOffline", false);
        hud.menuOnlinePanel = Add<UIAnimatedToogle>(go, "GameMenuOnline", false);
        foreach (var m in new[] { hud.menuOffliePanel, hud.menuOnlinePanel }) Button(m.gameObject, "Exit", hud, "onExit", "GameEndMenu");
        hud.autoSaveButton = Add<UIToggle>(hud.menuOffliePanel.gameObject, "AutoSave");
        hud.autoSaveButton.onChange.Add(new EventDelegate(hud, "onToggleAutoSave"));
        hud.autoSaveButton.activeSprite = Sprite(hud.autoSaveButton.gameObject, "Check", "Check");
        Label(hud.autoSaveButton.gameObject, "GameMenuAutoSave");
        hud.mapInfo = Add<UITweenable>(go, "MapInfo", false);
        Add<UIMessage>(hud.mapInfo.gameObject);
        hud.infoPanel = Add<InfoPanelController>(go, "Info");
        hud.infoPanel.hudMessagePrefab = Prefab("HudMessage");
        var msg = Add<HudMessage>(hud.infoPanel.hudMessagePrefab);
        msg.buttonListener = Add<UIButtonDisabler>(msg.gameObject, "Button").GetComponent<UIEventListener>();
        // The confirm of a card selection (e.g. the spell to charge): shown with the selector message, live once enough are chosen.
        Label((hud.infoPanel.confirmButto = Add<UIBasicButton>(hud.infoPanel.gameObject, "Confirm", false)).gameObject, "CONFIRM");
        Add<UIFixedTooltip>(go, "Tooltip");
        // The time-limit countdown: its label fades in and out with the panel the controller tweens.
        var idle = hud.inactivity = Add<InvactivityController>(go, "inactivity");
        idle.timeLabel = Add<UILabel>(idle.tweenTarget = Obj("Panel", idle.gameObject, null, false), "timeLabel");

        var note = hud.notificationSystem = Add<NotificationSystem>(go, "Notification");
        note.panel = Add<UITweenable>(note.gameObject, "Panel", false);
        note.view = Add<SpringPosition>(note.panel.gameObject, "View");
        Clips(note.view.gameObject, "ShowMessage", "HideMessage");
        note.title = Text(note.view.gameObject, "Title", "");
        note.content = Text(note.view.gameObject, "Content", "");
        note.turnMessage = Add<UITurnMessage>(note.view.gameObject, "TurnMessage");
        note.die = Add<UIDie>(note.view.gameObject, "Die");
        note.die.die = Add<MeshRenderer>(note.die.gameObject, "Model").gameObject;
        var act = note.action = Add<NotificationActionPanel>(note.view.gameObject, "Action");
        act.submitPanel = Add<NotificationActionSubmit>(act.gameObject, "Submit");
        act.confirmationPanel = Add<NotificationActionConfirmation>(act.gameObject, "Confirmation");
        act.leadsPanel = Add<NotificationActionLeads>(act.gameObject, "Leads");
        act.investigationPanel = Add<NotificationActionInvestigation>(act.gameObject, "Investigation");
        act.enemyPanel = Add<NotificationActionSelect>(act.gameObject, "Enemy");
        act.charactersPanel = Add<NotificationActionCharacters>(act.gameObject, "Characters");
        act.resultPanel = Add<NotificationActionResult>(act.gameObject, "Result");
        act.dicePanel = Add<NotificationActionDice>(act.gameObject, "Dice");
        act.drawPanel = Add<NotificationActionDraw>(act.gameObject, "Draw");
        // The dialogs' buttons: a click answers (submit, cancel or other, as each panel binds them).
        var submit = (NotificationActionSubmit)act.submitPanel;
        submit.submitLabel = Text((submit.submitButton = Choice(submit.gameObject, "Submit")).gameObject, "Label", "");
        var confirm = (NotificationActionConfirmation)act.confirmationPanel;
        confirm.confirmLabel = Text((confirm.confirmButton = Choice(confirm.gameObject, "Confirm")).gameObject, "Label", "");
        confirm.cancelLabel = Text((confirm.cancelButton = Choice(confirm.gameObject, "Cancel")).gameObject, "Label", "");
        foreach (var (panel, key) in new[] { (act.leadsPanel, "Lead"), (act.investigationPanel, "Trail") })
        {
            var leads = (NotificationActionLeadType)panel;
            leads.magicButton = Choice(leads.gameObject, "Magic", key + "Magic");
            leads.diplomacyButton = Choice(leads.gameObject, "Diplomacy", key + "Diplomacy");
            leads.combatButton = Choice(leads.gameObject, "Combat", key + "Combat");
        }
        var enemy = (NotificationActionSelect)act.enemyPanel;
        enemy.button1 = Choice(enemy.gameObject, "Small", "Small");
        enemy.button2 = Choice(enemy.gameObject, "Medium", "Medium");
        enemy.button3 = Choice(enemy.gameObject, "Big", "Big");
        // Characters and results show their choice as the button's sprite.
        foreach (var custom in new[] { (NotificationActionSelectCustom)act.charactersPanel, (NotificationActionSelectCustom)act.resultPanel })
        {
            custom.button1 = Choice(custom.gameObject, "Choice1", sprite: true);
            custom.button2 = Choice(custom.gameObject, "Choice2", sprite: true);
            custom.button3 = Choice(custom.gameObject, "Choice3", sprite: true);
        }
        var dice = (NotificationActionDice)act.dicePanel;
        dice.die_1 = Choice(dice.gameObject, "Die1", sprite: true);
        dice.die_2 = Choice(dice.gameObject, "Die2", sprite: true);
        dice.die_3 = Choice(dice.gameObject, "Die3", sprite: true);
        for (int i = 1; i <= 3; i++) dice.transform.Find("Die" + i).GetComponent<UISprite>().spriteName = "Die-Geralt-" + i;

        // The AI speed: in AI turns a button shows the speed and opens the panel of three speeds (1x, 2x, 5x).
        var speed = game.aiSpeedButton = Add<UITweenable>(hud.panel.gameObject, "AISpeed", false);
        game.aiSpeedLabel = Text(speed.gameObject, "Label", "");
        var speeds = game.aiSpeedPanel = Add<UIAnimatedToogle>(hud.panel.gameObject, "AISpeeds", false);
        Add<UIButton>(speed.gameObject).onClick.Add(new EventDelegate(speeds, "toogle"));
        var checks = new UISprite[3];
        foreach (var (n, m) in new[] { (0, "OnAiSpeedFirst"), (1, "OnAiSpeedSecond"), (2, "OnAiSpeedThird") })
        {
            var t = Add<UIToggle>(speeds.gameObject, "Speed" + (n + 1));
            t.group = 11;
            t.startsActive = n == 0;
            t.activeSprite = checks[n] = Sprite(t.gameObject, "Check", "Check");
            t.GetComponent<UIButton>().onClick.Add(new EventDelegate(game, m));
            Text(t.gameObject, "Label", new[] { game.aiSpeedFirst, game.aiSpeedSecond, game.aiSpeedThird }[n] + "x");
            if (n == 0) game.aiSpeedFirstToogle = t;
        }
        (game.aiSpeedSecondCheck, game.aiSpeedThirdCheck) = (checks[1], checks[2]);

        var hand = Single<HandController>(ui, "Hand");
        Add<UITweenable>(hand.gameObject);
        Add<UIPanel>(hand.gameObject);
        var actions = Obj("Actions", hand.gameObject);
        hand.moveActionSwitch = Action(actions, UIAction.ActionTag.Move);
        hand.fastMoveActionSwitch = Action(actions, UIAction.ActionTag.FastMove);
        hand.investigationActionSwitch = Action(actions, UIAction.ActionTag.Investigation);
        hand.developmentActionSwitch = Action(actions, UIAction.ActionTag.Development);
        hand.specialActionSwitch = Action(actions, UIAction.ActionTag.Special);
        hand.healActionSwitch = Action(actions, UIAction.ActionTag.Heal);
        hand.firstWoundSlotActionSwitch = Action(actions, UIAction.ActionTag.FirstWound);
        hand.secondWoundSlotActionSwitch = Action(actions, UIAction.ActionTag.SecondWound);
        var inv = hand.inventory = Add<Inventory>(hand.gameObject, "Inventory");
        inv.Fate = Pile(inv.gameObject, "Fate", Card.Type.Fate);
        inv.XP = Pile(inv.gameObject, "XP", Card.Type.XP);
        inv.Investigation = Pile(inv.gameObject, "Investigation", Card.Type.Trail);
        inv.Quest = Add<InventoryQuest>(inv.gameObject, "Quest");
        for (int i = 1; i <= 2; i++) inv.Quest.sideQuests.Add(Add<InventorySubQuest>(inv.Quest.gameObject, "SideQuest" + i));
        // The delay notice: its tween shows and hides the label with it.
        var delay = hand.delayedInfo = Add<DelayInfoController>(hand.gameObject, "delayedInfo");
        delay.label = Add<UILabel>((delay.tweener = Add<UITweenable>(delay.gameObject, "Panel", false)).gameObject, "label");

        var view = Single<CardViewController>(ui, "CardView");
        var scroll = Add<UIScrollView>(view.gameObject, "Scroll");
        Add<UIPanel>(scroll.gameObject);
        view.viewItems = Obj("Items", scroll.gameObject).transform;

        var feed = Single<ActivityController>(ui, "Activity");
        feed.activityPanel = Add<UIActivityPanel>(feed.gameObject, "Panel", false);
        feed.activityPanel.activityPrefab = Prefab("ActivityItem");
        Add<UIActivityItem>(feed.activityPanel.activityPrefab);
        // Who is thinking: in the header, which the panel shows only in a computer or online hero's turn.
        feed.activityPanel.status = Text((feed.activityPanel.header = Add<UITweenable>(feed.activityPanel.gameObject, "header", false)).gameObject, "status", "");

        var map = Single<MapSelectionInfoController>(ui, "MapSelectionInfo");
        map.moveInfoPrefab = Prefab("MoveInfo");
        var info = Add<UIMapSelectionInfo>(map.moveInfoPrefab);
        info.confirm = Add<UIEventListener>(Button(info.gameObject, "Confirm", key: "CONFIRM"));
        info.cancel = Add<UIEventListener>(Button(info.gameObject, "Cancel", key: "ActionButtonCancel"));
    }

    // One action button of the hand; its label key is ActionButton<Tag>.
    static UIAction Action(GameObject parent, UIAction.ActionTag tag)
    {
        var a = Add<UIAction>(parent, tag.ToString());
        a.actionTag = tag;
        // The special action's label is the hero's (HandController sets it), so it has no key of its own.
        a.actionLabel = tag == UIAction.ActionTag.Special ? Text(a.gameObject, "ActionButtonSpecial", "") : Label(a.gameObject, "ActionButton" + tag);
        if (tag != UIAction.ActionTag.Special) a.actionLabel.GetComponent<UIDynamicLocalize>().key = "ActionButton" + tag;
        // The button sits on the action itself: a click runs it, or places a wound or bad fate there in place mode.
        var b = a.button = Add<UIActionButton>(a.gameObject);
        b.label = a.actionLabel;
        // What look shows of the action's state: its icon (idle, disabled, in use), a used mark, wound, poison and bad fate covers.
        string icon = "Action-Icon-" + tag;
        b.idleState = State(a.gameObject, "iconIdle", icon, out a.iconIdle);
        b.disabledState = State(a.gameObject, "iconDisabled", icon + "-Disabled", out a.iconDisabled);
        b.inUseState = State(a.gameObject, "iconInUse", icon + "-InUse", out a.iconInUse);
        b.cancelState = Add<UIButtonState>(a.gameObject, "cancel");
        b.cancelState.icon = b.inUseState.icon;
        b.usedState = State(a.gameObject, "used", "Action-Used", out _);
        a.wound = Cover(a.gameObject, "wound", "Wound");
        a.poison = Cover(a.gameObject, "poison", "Poison");
        a.badFate = Cover(a.gameObject, "badFate", "BadFate");
        // Placing a wound or bad fate: a click on the action selects it, then Confirm or Cancel.
        var place = a.placeSelectedState = Add<UIPlaceState>(a.gameObject, "place");
        place.confirm = Add<UIEventListener>(Button(place.gameObject, "Confirm", key: "CONFIRM"));
        place.cancel = Add<UIEventListener>(Button(place.gameObject, "Cancel", key: "ActionButtonCancel"));
        return a;
    }

    // A dialog button, labelled by key, or showing a sprite the dialog sets.
    static UIEventListener Choice(GameObject parent, string name, string key = null, bool sprite = false)
    {
        var b = key != null ? Button(parent, name, key: key) : Add<UIButton>(parent, name).gameObject;
        if (sprite) Add<UISprite>(b);
        return Add<UIEventListener>(b);
    }

    // A hidden sprite that a state shows while it is entered.
    static UIButtonState State(GameObject parent, string name, string sprite, out UISprite s)
    {
        s = Sprite(parent, name, sprite);
        s.gameObject.SetActive(false);
        var state = Add<UIButtonState>(s.gameObject);
        state.icon = Add<UITweenable>(s.gameObject);
        return state;
    }

    static UICoverState Cover(GameObject parent, string name, string sprite)
    {
        var s = Sprite(parent, name, sprite);
        s.gameObject.SetActive(false);
        var c = Add<UICoverState>(s.gameObject);
        c.cover = Add<UITweenable>(s.gameObject);
        return c;
    }

    static InventoryPile Pile(GameObject parent, string name, Card.Type type)
    {
        var p = Add<InventoryPile>(parent, name);
        p.type = type;
        return p;
    }

    // The player carousel on the HUD: the hero whose turn it is (Current, one slot shown) and the others in turn order
    // (Others, a row the code fits to the number of players); one element in each for each hero, named after it.
    static void Carusel()
    {
        var panel = ((HUDController)singles[typeof(HUDController)]).panel.gameObject;
        Carusel<PlayerCaruselVerticalElement>(panel, "Current", "y", 140, 0);
        Carusel<PlayerCaruselHorizontalElement>(panel, "Others", "x", -140, 0, 140, 280).updateClip = true;
    }

    // Each of the element's clips, in the clip table's order, leaves it at a slot (the code's 140 apart): V-Mini-Avatar-Open
    // above the shown slot, Close in it; 0N-H-Mini-Avatar in the row's slot N, the first left of the row.
    static PlayerCaruselController Carusel<T>(GameObject parent, string name, string axis, params float[] slots) where T : PlayerCaruselElement
    {
        var c = Add<PlayerCaruselController>(parent, name);
        var panel = Add<UIPanel>(c.gameObject);
        panel.clipping = UIDrawCall.Clipping.SoftClip;
        panel.SetRect(0, 0, 140, 140);
        Add<CaruselView>(c.gameObject);
        c.elements = game.GetComponent<PlayerTurnSwitcher>().characters.Select(h =>
        {
            var e = Add<T>(c.gameObject, h.name);
            e.character = h;
            Add<UIWidget>(e.gameObject);
            e.supportQuestLabel = Add<UILabel>(e.supportQuestLabelParent = Obj("supportQuestLabelParent", e.gameObject), "supportQuestLabel");
            e.supportQuestUsedSprite = Sprite(e.gameObject, "supportQuestUsedSprite", "Support-Done");
            int i = 0;
            foreach (AnimationState s in e.animation) s.clip.SetCurve("", typeof(Transform), "localPosition." + axis, new AnimationCurve(new Keyframe(s.length, slots[i++])));
            // The hint that this hero's support quest can be helped: shown until the code deactivates it.
            if (e is PlayerCaruselHorizontalElement o)
            {
                o.highlite = Add<DeactivableParticleSystem>(Sprite(e.gameObject, "highlite", "Highlight").gameObject);
                o.highlite.autoDeactivateAfterActivation = false;
                o.highlite.gameObject.SetActive(false);
            }
            return (PlayerCaruselElement)e;
        }).ToArray();
        return c;
    }

    // NGUI draws only what lies within a clipping panel: a carousel panel shows the elements inside its clip region.
    class CaruselView : MonoBehaviour
    {
        void LateUpdate()
        {
            var clip = GetComponent<UIPanel>().baseClipRegion;
            foreach (var e in GetComponent<PlayerCaruselController>().elements)
            {
                var p = e.transform.localPosition;
                e.GetComponent<UIWidget>().alpha = Mathf.Abs(p.x - clip.x) <= clip.z / 2 && Mathf.Abs(p.y - clip.y) <= clip.w / 2 ? 1 : 0;
            }
        }
    }
}
