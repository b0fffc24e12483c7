// The start's scene: the online menu, matchmaking and online setup screens, and the chat.
using UnityEngine;

static partial class Scene
{
    /// <summary>
    /// Online runs after Menus: it uses setup as the parent of its screens, ui for the chat, and
    /// Menus' Select for the vote choices.
    /// </summary>
    static void Online()
    {
        var go = setup.gameObject;
        var menu = setup.menuOnlinePanel = Add<MenuOnline>(go, "OnlineMenu", false);
        var m = menu.gameObject;
        // The public row: a listener on the Public button, a Customize button bound to
        // OnCustomizePublic, and a filters panel whose three variant lists land straight in the
        // menu's public fields through the out parameters.
        menu.publicButtonListener = Add<UIEventListener>(Button(m, "Public", key: "OnlinePublic"));
        Button(m, "CustomizePublic", menu, "OnCustomizePublic", "OnlineCustomize");
        menu.customizePanelPublicToogle = Filters(m, "PublicFilters", out menu.playersPublicVariant, out menu.questGoalPublicVariant, out menu.timeLimitPublicVariant);
        // The menu keeps the filters both as the toggle and as its GameObject.
        menu.customizePanelPublic = menu.customizePanelPublicToogle.gameObject;
        menu.GameNameInput = Field(m, "GameName", "OnlineGameName");
        // Each edit of the game name calls OnValidate on the menu.
        menu.GameNameInput.onChange.Add(new EventDelegate(menu, "OnValidate"));
        menu.privateButton = Add<UIButtonDisabler>(Button(m, "Private", key: "OnlinePrivate"));
        // The private button's listener is read from the button's own object instead of being
        // added here, unlike the Public button's.
        menu.privateButtonListener = menu.privateButton.GetComponent<UIEventListener>();
        Button(m, "CustomizePrivate", menu, "OnCustomizePrivate", "OnlineCustomize");
        // The private row mirrors the public one, with its own filters and variant fields.
        menu.customizePanelPrivateToogle = Filters(m, "PrivateFilters", out menu.playersPrivateVariant, out menu.questGoalPrivateVariant, out menu.timeLimitPrivateVariant);
        menu.customizePanelPrivate = menu.customizePanelPrivateToogle.gameObject;
        menu.menuButton = Add<UIButtonDisabler>(Button(m, "Back", key: "SetupBack"));

        var mm = setup.matchmakingPanel = Add<SetupMatchmaking>(go, "Matchmaking", false);
        var g = mm.gameObject;
        mm.messageController = Add<SetupMessageController>(g, "Message");
        // The message prefab is created, stored in the controller and given its SetupMessage in
        // one expression; it carries Open and Close clips, three labels and a fading spinner.
        var msg = Add<SetupMessage>(mm.messageController.setupMessagePrefab = Prefab("SetupMessage"));
        Clips(msg.gameObject, "Open", "Close");
        msg.labelHeadline = Text(msg.gameObject, "Headline", "");
        msg.labelTitle = Text(msg.gameObject, "Title", "");
        msg.labelDescription = Text(msg.gameObject, "Description", "");
        msg.tweenSpinner = Add<TweenAlpha>(Sprite(msg.gameObject, "Spinner", "Spinner").gameObject);
        mm.players = Add<UITweenable>(g, "Players", false);
        Label(mm.players.gameObject, "MatchmakingPlayers");
        mm.playersCnt = Text(mm.players.gameObject, "Count", "");
        mm.playerNames = Text(mm.players.gameObject, "Names", "");
        mm.vote = Add<UITweenable>(g, "Vote", false);
        Label(mm.vote.gameObject, "MatchmakingVote");
        // The start button is built with a tweenable and then deactivated, so it stays hidden
        // until code shows it.
        mm.startButtonListener = Add<UIEventListener>(Button(g, "StartGame", key: "MatchmakingStart"));
        Add<UITweenable>(mm.startButtonListener.gameObject);
        mm.startButtonListener.gameObject.SetActive(false);
        mm.inviteButtonListener = Add<UIEventListener>(Button(g, "Invite", key: "MatchmakingInvite"));
        mm.menuButton = Add<UIButtonDisabler>(Button(g, "Back", key: "SetupBack"));

        // The online setup panel is a prefab that SetupMain instantiates: four player slots, a
        // confirm panel with the quest goal and time limit votes, their results, and help,
        // tutorial and back buttons.
        var panel = Prefab("OnlineSetup");
        var on = Add<SetupOnline>(panel);
        setup.onlinePanelPrefab = panel;
        on.playersContainer = Add<UICenterableContainer>(panel, "Players");
        // Each slot receives its order 1–4, which also sets the toggle groups of its hero picker.
        on.slot1 = Slot(on.playersContainer.gameObject, 1);
        on.slot2 = Slot(on.playersContainer.gameObject, 2);
        on.slot3 = Slot(on.playersContainer.gameObject, 3);
        on.slot4 = Slot(on.playersContainer.gameObject, 4);
        on.confirmPanel = Add<UIAnimatedToogle>(panel, "ConfirmPanel", false);
        var c = on.confirmPanel.gameObject;
        on.questGoalContainer = Obj("QuestGoalVote", c);
        var goal = on.questGoalSelector = Add<UIQuestGoal>(on.questGoalContainer, "QuestGoal");
        Label(goal.gameObject, "QuestGoalVoteLabel");
        goal.one = Select(goal.gameObject, "Goal1", "1");
        goal.three = Select(goal.gameObject, "Goal3", "3");
        goal.five = Select(goal.gameObject, "Goal5", "5");
        on.timeLimitContainer = Obj("TimeLimitVote", c);
        var limit = on.timeLimitSelector = Add<UITimeLimit>(on.timeLimitContainer, "TimeLimit");
        Label(limit.gameObject, "TimeLimitVoteLabel");
        // The child names say 3 and 5 while the labels come from the InactivityLimitFirstShort and
        // InactivityLimitSecondShort keys.
        limit.first = Select(limit.gameObject, "Limit3", "InactivityLimitFirstShort");
        limit.second = Select(limit.gameObject, "Limit5", "InactivityLimitSecondShort");
        limit.none = Select(limit.gameObject, "NoLimit", "OnlineNoTimeLimit");
        on.confirmButton = Add<UIButtonDisabler>(Button(c, "Confirm", key: "SetupConfirm"));
        // The vote results start hidden, each with a caption and a value label the panel fills in.
        on.questGoalResult = Add<UITweenable>(panel, "QuestGoalResult", false);
        Label(on.questGoalResult.gameObject, "OnlineQuestGoal");
        on.questGoalResultLabel = Text(on.questGoalResult.gameObject, "Value", "");
        on.timeLimitResult = Add<UITweenable>(panel, "TimeLimitResult", false);
        Label(on.timeLimitResult.gameObject, "OnlineTimeLimit");
        on.timeLimitResultLabel = Text(on.timeLimitResult.gameObject, "Value", "");
        on.helpButton = Add<UIButtonDisabler>(Button(panel, "Help", key: "SetupHelp"));
        on.tutorialButton = Add<UIButtonDisabler>(Button(panel, "Tutorial", key: "SetupTutorial"));
        on.menuButton = Add<UIButtonDisabler>(Button(panel, "Back", key: "SetupBack"));

        var chat = Single<ChatController>(ui, "Chat");
        // The chat window starts hidden; its text list writes into the Text label and the input
        // shows the ChatInputHint key until typed into.
        chat.chat = Add<UIChat>(chat.gameObject, "Window", false);
        chat.chat.textList = Add<UITextList>(chat.chat.gameObject, "Lines");
        chat.chat.textList.textLabel = Text(chat.chat.textList.gameObject, "Text", "");
        chat.chat.ChatInput = Field(chat.chat.gameObject, "ChatInput", "ChatInputHint");
        chat.chatButton = Add<UIToggle>(Button(chat.gameObject, "ChatButton", key: "ChatButton"));
        chat.chatAlert = Add<UITweenable>(chat.gameObject, "ChatAlert", false);
        Sprite(chat.chatAlert.gameObject, "Icon", "Chat-Alert");
        // The chat has its own UICamera under the Chat object.
        chat.chatCamera = Add<UICamera>(chat.gameObject, "Chat Camera");
    }

    // The filters of a public or private game: players, quest goal and time limit, each stepped with Prev and Next.
    static UIAnimatedToogle Filters(GameObject parent, string name, out UIVariantList players, out UIVariantList goal, out UIVariantList limit)
    {
        // It stays active and fades in when opened (MenuOnline tweens its alpha).
        var t = Add<UIAnimatedToogle>(parent, name);
        t.deactivateOnColapse = false;
        // The widget starts fully transparent, so the filters stay invisible while active until
        // their alpha is tweened up.
        Add<UIWidget>(t.gameObject).alpha = 0;
        players = Variant(t.gameObject, "Players", "OnlinePlayers");
        goal = Variant(t.gameObject, "QuestGoal", "OnlineQuestGoal");
        limit = Variant(t.gameObject, "TimeLimit", "OnlineTimeLimit");
        return t;
    }

    /// <summary>
    /// One stepped setting: a caption by key, a value label the list fills, and Prev and Next bound
    /// to its OnPrev and OnNext; the UIButton is read back from each returned object.
    /// </summary>
    static UIVariantList Variant(GameObject parent, string name, string key)
    {
        var v = Add<UIVariantList>(parent, name);
        v.label = Label(v.gameObject, key);
        v.valueLabel = Text(v.gameObject, "Value", "");
        v.prevButton = Button(v.gameObject, "Prev", v, "OnPrev", "OnlinePrev").GetComponent<UIButton>();
        v.nextButton = Button(v.gameObject, "Next", v, "OnNext", "OnlineNext").GetComponent<UIButton>();
        return v;
    }

    // A text field whose label shows the hint (by key) until something is typed.
    static UIInput Field(GameObject parent, string name, string key)
    {
        var i = Add<UIInput>(parent, name);
        // NGUI's UICamera delivers clicks through colliders, so the field needs a BoxCollider to
        // be focused.
        Add<BoxCollider>(i.gameObject);
        i.label = Label(i.gameObject, key);
        return i;
    }

    // One player's place in the online setup: name and turn order, status with votes, the hero picker and the chosen hero.
    static UISetupCharacterSlot Slot(GameObject parent, int order)
    {
        // Slots start hidden; the order is kept on the slot and passed to Hero for the grouping.
        var s = Add<UISetupCharacterSlot>(parent, "Slot" + order, false);
        s.order = order;
        s.player = Add<UISetupPlayer>(s.gameObject, "Player");
        Add<UIAnimatedToogle>(s.player.gameObject);
        s.player.nameLable = Text(s.player.gameObject, "Name", "");
        s.player.orderLabel = Text(s.player.gameObject, "Order", "");
        s.status = Add<UISetupChooseStatus>(s.gameObject, "Status");
        s.status.statusLabel = Text(s.status.gameObject, "State", "");
        s.status.questsLabel = Text(s.status.gameObject, "Votes", "");
        s.status.ready = Add<UITweenable>(s.status.gameObject, "Ready", false);
        Sprite(s.status.ready.gameObject, "Mark", "Game-Setup-Selected");
        s.status.speener = Add<UITweenable>(s.status.gameObject, "Spinner", false);
        var sel = s.selector = Add<UISetupCharterSelector>(s.gameObject, "Hero", false);
        Add<UITweenable>(sel.gameObject);
        // The grid arranges the four hero toggles of the picker.
        sel.gird = Add<UIGrid>(sel.gameObject);
        sel.geralt = Hero(sel.gameObject, "Geralt", order);
        sel.triss = Hero(sel.gameObject, "Triss", order);
        sel.yarpen = Hero(sel.gameObject, "Yarpen", order);
        sel.dandelion = Hero(sel.gameObject, "Dandelion", order);
        s.avatar = Add<UISetupAvatar>(s.gameObject, "Avatar", false);
        Add<UIAnimatedToogle>(s.avatar.gameObject);
        s.avatar.avatarName = Text(s.avatar.gameObject, "Name", "");
        s.avatar.avatarFace = Sprite(s.avatar.gameObject, "Face", "");
        return s;
    }

    static UIToggle Hero(GameObject parent, string name, int group)
    {
        var t = Add<UIToggle>(parent, name);
        // NGUI toggles that share a nonzero group act as one radio set, so 100 + order keeps each
        // slot's picks separate: slot 2 uses group 102. This also keeps them apart from the AI
        // speed toggles' group 11.
        t.group = 100 + group;
        // Uses the same "Avatar-<name>" sprite naming as the offline Mode choice.
        Sprite(t.gameObject, "Avatar", "Avatar-" + name);
        Label(t.gameObject, "AvatarName" + name);
        return t;
    }
}
