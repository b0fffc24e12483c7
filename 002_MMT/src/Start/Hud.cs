// The start's scene: the HUD, the hand with its actions and inventory, notifications, card view and activity feed.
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
        hud.ruleBookButton = Add<UIToggle>(hud.panel.gameObject, "RuleBook");
        Add<UIButtonDisabler>(hud.ruleBookButton.gameObject);
        hud.autoSaveButton = Add<UIToggle>(hud.panel.gameObject, "AutoSave");
        hud.mapInfo = Add<UITweenable>(go, "MapInfo", false);
        Add<UIMessage>(hud.mapInfo.gameObject);
        hud.infoPanel = Add<InfoPanelController>(go, "Info");
        hud.infoPanel.hudMessagePrefab = Prefab("HudMessage");
        var msg = Add<HudMessage>(hud.infoPanel.hudMessagePrefab);
        msg.buttonListener = Add<UIButtonDisabler>(Button(msg.gameObject, "Button")).GetComponent<UIEventListener>();
        Add<UIFixedTooltip>(go, "Tooltip");

        var note = hud.notificationSystem = Add<NotificationSystem>(go, "Notification");
        note.panel = Add<UITweenable>(note.gameObject, "Panel", false);
        note.view = Add<SpringPosition>(note.panel.gameObject, "View");
        Clips(note.view.gameObject, "ShowMessage", "HideMessage");
        note.title = Text(note.view.gameObject, "Title", "");
        note.content = Text(note.view.gameObject, "Content", "");
        note.turnMessage = Add<UITurnMessage>(note.view.gameObject, "TurnMessage");
        note.die = Add<UIDie>(note.view.gameObject, "Die");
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

        var view = Single<CardViewController>(ui, "CardView");
        var scroll = Add<UIScrollView>(view.gameObject, "Scroll");
        Add<UIPanel>(scroll.gameObject);
        view.viewItems = Obj("Items", scroll.gameObject).transform;

        var feed = Single<ActivityController>(ui, "Activity");
        feed.activityPanel = Add<UIActivityPanel>(feed.gameObject, "Panel", false);
        feed.activityPanel.activityPrefab = Prefab("ActivityItem");
        Add<UIActivityItem>(feed.activityPanel.activityPrefab);

        var map = Single<MapSelectionInfoController>(ui, "MapSelectionInfo");
        map.moveInfoPrefab = Prefab("MoveInfo");
        Add<UIMapSelectionInfo>(map.moveInfoPrefab);
    }

    // One action button of the hand; its label key is ActionButton<Tag>.
    static UIAction Action(GameObject parent, UIAction.ActionTag tag)
    {
        var a = Add<UIAction>(parent, tag.ToString());
        a.actionTag = tag;
        a.actionLabel = Label(a.gameObject, "ActionButton" + tag);
        a.actionLabel.GetComponent<UIDynamicLocalize>().key = "ActionButton" + tag;
        // The button sits on the action itself: a click runs it, or places a wound or bad fate there in place mode.
        a.button = Add<UIActionButton>(a.gameObject);
        return a;
    }

    static InventoryPile Pile(GameObject parent, string name, Card.Type type)
    {
        var p = Add<InventoryPile>(parent, name);
        p.type = type;
        return p;
    }
}
