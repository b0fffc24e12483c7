// The start's scene: the in-game panels of the activity feed filters, card views, the quest rows and the debug card draw.
using System.Linq;
using UnityEngine;

static partial class Scene
{
    static void Play()
    {
        // Card views and list entries carry their card id or value as their name, so the console clicks one of many.
        Add<Named>(cardPrefab);
        Add<Named>(questPrefab);

        // The quest's side quest rows and its support quest row: a click uses the row's task while it is active.
        var quest = ((HandController)singles[typeof(HandController)]).inventory.Quest;
        quest.supportQuests = Add<InventorySubQuest>(quest.gameObject, "supportQuests");
        foreach (var row in quest.sideQuests.Append(quest.supportQuests)) { Add<BoxCollider>(row.gameObject); Add<QuestRow>(row.gameObject); }

        // The deck choice shows the two decks' backs on its buttons.
        var draw = (NotificationActionDraw)((HUDController)singles[typeof(HUDController)]).notificationSystem.action.drawPanel;
        draw.cardButton = Add<UIEventListener>(draw.gameObject, "cardButton");
        draw.cardReverse = Add<UISprite>(draw.cardButton.gameObject, "Reverse");
        draw.cardOtherButton = Add<UIEventListener>(draw.gameObject, "cardOtherButton");
        draw.cardOtherReverse = Add<UISprite>(draw.cardOtherButton.gameObject, "Reverse");

        // The activity feed: its toggle button, its alert, the card viewer, and one filter toggle per hero.
        var feed = (ActivityController)singles[typeof(ActivityController)];
        feed.activityButton = Add<UIToggle>(feed.gameObject, "ActivityButton");
        feed.activityButton.GetComponent<UIButton>().tweenTarget = feed.activityButton.gameObject;
        feed.activityCardViewer = Add<UIActivityCardViewer>(feed.gameObject, "CardViewer");
        var panel = feed.activityPanel;
        panel.scrollView = Add<UIScrollView>(panel.gameObject, "Scroll");
        Add<UIPanel>(panel.scrollView.gameObject);
        panel.grid = Add<UIGrid>(panel.scrollView.gameObject, "Items");
        var item = panel.activityPrefab.GetComponent<UIActivityItem>();
        item.label = Text(item.gameObject, "Label", "");
        item.likeLabel = Text(item.gameObject, "LikeLabel", "");
        item.likeButton = Add<UIButton>(item.gameObject, "Like");
        item.likeButton.onClick.Add(new EventDelegate(item, "OnLike"));
        Add<BoxCollider>(item.gameObject);
        panel.filter = Add<UIActivityFilter>(panel.gameObject, "Filter");
        panel.filter.container = Add<UICenterableContainer>(panel.filter.gameObject);
        foreach (var (hero, type) in new[] { ("Geralt", Character.Type.GERALT), ("Triss", Character.Type.TRISS), ("Yarpen", Character.Type.YARPEN), ("Dandelion", Character.Type.DANDELION) })
        {
            var f = Add<UIActivityFilterItem>(panel.filter.gameObject, hero);
            f.characterType = type;
            f.toggle = Add<UIToggle>(f.gameObject);
            f.toggle.group = 7;
            f.toggle.optionCanBeNone = true;
            f.toggle.onChange.Add(new EventDelegate(panel.filter, "handleFilter"));
            Label(f.gameObject, hero);
            panel.filter.items.Add(f);
        }

        // The debug card draw: a toggle that opens the panel, a deck list, a card list of the chosen deck, and Draw.
        var test = Add<TestCards>(ui, "TestCards");
        test.GameStateController = game;
        test.shwoToogle = Add<UIToggle>(test.gameObject, "Show");
        Text(test.shwoToogle.gameObject, "Label", "Test cards");
        test.tweenPanel = Add<UITweenable>(test.gameObject, "Panel", false);
        test.deckScrollList = List(test.tweenPanel.gameObject, "Deck");
        test.cardScrollList = List(test.tweenPanel.gameObject, "Card");
        test.UIDrawButton = Add<UIButton>(test.tweenPanel.gameObject, "Draw");
        test.UIDrawButton.onClick.Add(new EventDelegate(test, "HandleDrawCardClick"));
        Text(test.UIDrawButton.gameObject, "Label", "Draw");
    }

    static GameObject listItem;

    // A drop-down list: the button showing the choice opens the entries, each a clickable sprite with a label.
    static ButtonScrollList List(GameObject parent, string name)
    {
        if (listItem == null)
        {
            listItem = Prefab("ListItem");
            Add<UISprite>(listItem);
            Add<BoxCollider>(listItem);
            Add<UIEventListener>(listItem);
            Add<UILabel>(listItem, "Label");
            Add<ScrollDropDownItem>(listItem);
            Add<Named>(listItem);
        }
        var l = Add<ButtonScrollList>(parent, name);
        l.itemPrefab = listItem;
        l.parentButton = Add<UIWidget>(l.gameObject);
        Add<UIButton>(l.gameObject);
        Add<BoxCollider>(l.gameObject);
        l.label = Text(l.gameObject, "Label", "");
        l.scrollView = Add<UIScrollView>(l.gameObject, "Items");
        Add<UIPanel>(l.scrollView.gameObject);
        l.scrollBar = Add<UIScrollBar>(l.gameObject, "ScrollBar");
        Add<UIWidget>(l.scrollBar.gameObject);
        return l;
    }

    // Runs the current hero's trigger of the row's active side quest (of the shown quest) or of an active support quest (of another's quest).
    class QuestRow : MonoBehaviour
    {
        void OnClick()
        {
            var hand = HandController.Get;
            if (!hand.IsEnabled() || hand.IsActionMode()) return;
            var q = hand.inventory.Quest.GetDeck().GetTop() as Quest;
            int i = hand.inventory.Quest.sideQuests.IndexOf(GetComponent<InventorySubQuest>());
            var d = GameStateController.Get.currentCharacter.cardDispatcher;
            var t = d.GetAllTriggers().Find(x => x.taskParent.IsActive && (i < 0 ? x.taskParent is SupportQuest : q != null && i < q.sideQuests.Count && x.taskParent == q.sideQuests[i]));
            if (t != null) CommandDispatcher.Get.InsertCommand(d.executeTrigger(t, null));
        }
    }

    // Names its object after the card it shows or the value it stands for.
    class Named : MonoBehaviour
    {
        void LateUpdate()
        {
            var card = GetComponent<UICardBase>();
            var n = card != null ? card.GetModel()?.id : GetComponent<ScrollDropDownItem>().value;
            if (!string.IsNullOrEmpty(n) && name != n) name = n;
        }
    }
}
