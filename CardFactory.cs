/*
 Card data: one JSON TextAsset per deck, Resources/Cards/<deck id>.json (ids as GameStateController
 names the decks: EnemyBig, EnemyMedium, EnemySmall, FateBad, FateGood, QuestCombat, QuestDiplomacy,
 QuestMagic, TrailCombat, TrailDiplomacy, TrailMagic, XPDandelion, XPGeralt, XPTriss, XPYarpen,
 XPYarpenTeam). A deck without a file starts empty. Decoded by JSON.JsonDecode: objects are Hashtables,
 arrays ArrayLists, whole numbers int.
   { "type": Card.Type name for every card (default: the deck id),
     "description": description keys shared by every card (e.g. "back"),
     "cards": [ card, ... ] }
 card:
   "id": string (unique); "type": Card.Type name (overrides the file's);
   "description": { "title", "ribbon", "subheader", "body", "footer": text,
                    "image", "front", "back", "flag", "flagMini": {"atlas": s, "sprite": s} };
   "aiMeta": table for AiMeta.Create;
   task keys (also in side and support quests): "drawTask", "useTask", "completeTask", "discardTask": steps;
     "triggerable", "chargeable", "dischargeOnUseLock", "active" (InitActive): bool;
     "chargeAmount", "removeChargeAmount", "maxUseCount" (InitMaxUseCount): int;
   quest: "victoryPoints": int; "locationCondition", "resourceCondition", "payment", "paymentShort",
     "paymentDescription": text; "sideQuests": [ {task keys, "id", "fullBody", "shortBody",
     "shortResource": text, "victoryPoints": int} ]; "supportQuest": {same, its "shortResource"
     "<text> [<icon>]" (the player carousel shows the text and the sprite Support-<icon>), "supporterVictoryPoints": int};
   enemy (type with the Enemy bit): "attack", "defense", "special": int.
 text: a localization key / literal string, or a {"English": s, "Polish": s, ...} table.
 steps: one step table or a list of them, run in order:
   { "step": "PlaceWound", "params": {...}, "fail": steps }
   "step" names the class with the static create(Hashtable, Command, Command): "X" finds class
   "XCommand", else class "X" (e.g. "SetPotionLockPerRoll"). The next steps of the list are its
   success; "fail" (optional) is its fail branch, which ends the task.
 conditions (params of "Test", "condition" of "BindTask"): see CurrentCharacterConditionSet.cs.
*/
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class CardFactory
{
    private static CardFactory instance;
    /// <summary>
    /// Maps a step name to its create delegate. An entry is filled the first time a name is parsed,
    /// so each class is looked up by reflection only once.
    /// </summary>
    private readonly Dictionary<string, Func<Hashtable, Command, Command, Command>> steps = new Dictionary<string, Func<Hashtable, Command, Command, Command>>();

    public static CardFactory Get
    {
        get { return instance ?? (instance = new CardFactory()); }
    }

    public List<Card> createCards(string deckId)
    {
        List<Card> cards = new List<Card>();
        // A null or empty id, or a deck with no file, gives an empty list.
        TextAsset asset = string.IsNullOrEmpty(deckId) ? null : Resources.Load<TextAsset>("Cards/" + deckId);
        if (asset == null)
        {
            return cards;
        }
        Hashtable json = (Hashtable)JSON.JsonDecode(asset.text);
        // Without a file-wide type, the deck id is parsed as the type, and unparsed names become
        // Card.Type.Unknown.
        Card.Type type = cardTypeParser((string)json["type"] ?? deckId);
        Hashtable shared = (Hashtable)json["description"];
        foreach (Hashtable card in (ArrayList)json["cards"])
        {
            cards.Add(createCard(card, type, shared));
        }
        return cards;
    }

    private Card createCard(Hashtable json, Card.Type type, Hashtable shared)
    {
        if (json["type"] != null)
        {
            type = cardTypeParser((string)json["type"]);
        }
        // The shared description is rebuilt for each card and used as defaults. Keys in the card's
        // own description override it, and absent keys keep it.
        CardDesctiption defaults = shared == null ? null : createCardDescription(shared, null);
        Card card = createCard(type, createCardDescription((Hashtable)json["description"], defaults), (string)json["id"]);
        card.aiMeta = AiMeta.Create((Hashtable)json["aiMeta"]);
        fillTasks(card, json);
        Quest quest = card as Quest;
        if (quest != null)
        {
            quest.victoryPoints = getInt(json, "victoryPoints");
            quest.locationCondition = text(json["locationCondition"]);
            quest.resourceCondition = text(json["resourceCondition"]);
            quest.payment = text(json["payment"]);
            quest.paymentShort = text(json["paymentShort"]);
            quest.paymentDescription = text(json["paymentDescription"]);
            if (json["sideQuests"] != null)
            {
                foreach (Hashtable sq in (ArrayList)json["sideQuests"])
                {
                    // Side quests keep their file order, and AutoSave saves and restores their
                    // state and triggers by this index.
                    quest.sideQuests.Add(fillSideQuest(new SideQuest(quest), sq));
                }
            }
            if (json["supportQuest"] != null)
            {
                Hashtable sq = (Hashtable)json["supportQuest"];
                // createCard already made the support quest, so it is filled in place.
                fillSideQuest(quest.supportQuest, sq).supporterVictoryPoints = getInt(sq, "supporterVictoryPoints");
            }
        }
        Enemy enemy = card as Enemy;
        if (enemy != null)
        {
            enemy.attack = getInt(json, "attack");
            enemy.defense = getInt(json, "defense");
            enemy.special = getInt(json, "special");
        }
        return card;
    }

    private T fillSideQuest<T>(T sideQuest, Hashtable json) where T : SideQuest
    {
        sideQuest.id = (string)json["id"];
        fillTasks(sideQuest, json);
        sideQuest.fullBody = text(json["fullBody"]);
        sideQuest.shortBody = text(json["shortBody"]);
        sideQuest.shortResource = text(json["shortResource"]);
        sideQuest.victoryPoints = getInt(json, "victoryPoints");
        return sideQuest;
    }

    private void fillTasks(TaskPanert task, Hashtable json)
    {
        if (json["drawTask"] != null) task.drawTask = new Task(json["drawTask"], task);
        if (json["useTask"] != null) task.useTask = new Task(json["useTask"], task);
        if (json["completeTask"] != null) task.completeTask = new Task(json["completeTask"], task);
        if (json["discardTask"] != null) task.discardTask = new Task(json["discardTask"], task);
        // Absent flags are false, absent charge amounts are 1, and an absent maxUseCount is 0.
        task.triggerable = json["triggerable"] != null && (bool)json["triggerable"];
        task.chargeable = json["chargeable"] != null && (bool)json["chargeable"];
        task.dischargeOnUseLock = json["dischargeOnUseLock"] != null && (bool)json["dischargeOnUseLock"];
        task.chargeAmount = getInt(json, "chargeAmount", 1);
        task.removeChargeAmount = getInt(json, "removeChargeAmount", 1);
        task.InitActive = json["active"] != null && (bool)json["active"];
        task.InitMaxUseCount = getInt(json, "maxUseCount");
    }

    private static int getInt(Hashtable json, string key, int value = 0)
    {
        // Values must be whole numbers, because the decoder boxes those as int and any other value
        // fails this unboxing cast.
        return json[key] != null ? (int)json[key] : value;
    }

    private string text(object value)
    {
        Hashtable table = value as Hashtable;
        // A language table becomes its localization key, and anything else is taken as a key or a
        // literal string.
        return table != null ? parseLocalizedValue(table, true) : (string)value;
    }

    public CardDesctiption createCardDescription(Hashtable json, CardDesctiption defaults)
    {
        CardDesctiption description = defaults == null ? new CardDesctiption() : new CardDesctiption(defaults);
        if (json == null)
        {
            return description;
        }
        if (json["title"] != null) description.title = text(json["title"]);
        if (json["ribbon"] != null) description.ribbon = text(json["ribbon"]);
        if (json["subheader"] != null) description.subheader = text(json["subheader"]);
        if (json["body"] != null) description.body = text(json["body"]);
        if (json["footer"] != null) description.footer = text(json["footer"]);
        if (json["image"] != null) description.image = Image.Create((Hashtable)json["image"]);
        if (json["front"] != null) description.front = Image.Create((Hashtable)json["front"]);
        if (json["back"] != null) description.back = Image.Create((Hashtable)json["back"]);
        if (json["flag"] != null) description.flag = Image.Create((Hashtable)json["flag"]);
        if (json["flagMini"] != null) description.flagMini = Image.Create((Hashtable)json["flagMini"]);
        return description;
    }

    public static Card createCard(Card.Type type, CardDesctiption description, string id)
    {
        Card card;
        if (Card.isQuest(type))
        {
            Quest quest = new Quest();
            quest.supportQuest = new SupportQuest(quest);
            card = quest;
        }
        else
        {
            card = Card.isEnemy(type) ? new Enemy() : new Card();
        }
        card.type = type;
        card.description = description;
        card.id = id;
        // Cards are registered so FindCardById finds them, which AutoSave and the remote messages
        // rely on; ids must be unique.
        GameStateController.Get.registerCard(card);
        return card;
    }

    public static Card.Type cardTypeParser(string type)
    {
        // A name that EnumUtils cannot parse gives Card.Type.Unknown.
        return EnumUtils.Parse<Card.Type>(type) ?? Card.Type.Unknown;
    }

    // The English text (or the first) is the key; every language's text is added under it.
    public string parseLocalizedValue(Hashtable value, bool asKey = false)
    {
        // Hashtable order is unspecified, so the fallback key is whichever entry is enumerated
        // first; English wins when present. For example, {"English": "Sword", "Polish": "Miecz"}
        // registers both texts under "Sword".
        string key = null;
        foreach (DictionaryEntry entry in value)
        {
            key = key ?? (string)entry.Value;
        }
        key = (string)value["English"] ?? key;
        foreach (DictionaryEntry entry in value)
        {
            DynamicLocalization.instance.Add((string)entry.Key, key, (string)entry.Value);
        }
        return asKey ? key : DynamicLocalization.Localize(key);
    }

    public Command parseCommand(object json, Command next)
    {
        ArrayList list = json as ArrayList;
        if (list == null)
        {
            // A missing step list leaves next unchanged, so an absent task or fail branch adds
            // nothing.
            return json == null ? next : parseStep((Hashtable)json, next);
        }
        // The list is built back to front so each step gets the already built rest as its next.
        // For [A, B, C], C is made first, then B before C, then A before B.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            next = parseCommand(list[i], next);
        }
        return next;
    }

    private Command parseStep(Hashtable json, Command next)
    {
        string name = (string)json["step"];
        Func<Hashtable, Command, Command, Command> create;
        if (!steps.TryGetValue(name, out create))
        {
            Assembly assembly = typeof(CardFactory).Assembly;
            Type type = assembly.GetType(name + "Command") ?? assembly.GetType(name);
            // DeclaredOnly means create must be declared on the step class itself; an inherited
            // create is not found.
            MethodInfo method = type == null ? null : type.GetMethod("create", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly,
                null, new[] { typeof(Hashtable), typeof(Command), typeof(Command) }, null);
            if (method == null)
            {
                // An unknown step name stops the whole deck from loading.
                throw new ArgumentException("Unknown card step: " + name);
            }
            create = (Func<Hashtable, Command, Command, Command>)method.CreateDelegate(typeof(Func<Hashtable, Command, Command, Command>));
            steps[name] = create;
        }
        // The fail branch is built with a null next, so the task ends after its steps.
        return create(json, next, parseCommand(json["fail"], null));
    }
}
