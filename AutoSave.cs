/*
 * Captures a running game into plain serializable lists and puts it back: the constructor reads
 * the standings, each playing character, its dispatcher triggers, every deck's card order, the
 * fate regions and the discarded good fate stack from GameStateController, and Load writes them
 * back after Init. Cards are named by id and tasks by card id plus TaskIndex, which FindTask
 * reverses, so no live object reference is stored. SaveDecks and LoadDecks are the matching pair
 * for decks. The nested CharacterSave is also sent by itself to sync one character between
 * machines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Snapshot of an offline game, taken at each character switch: the standings, the card order of
/// every deck with each card's state, the bound tasks and the board.
/// </summary>
[SerializeAll]
public class AutoSave
{
    public int questGoal;
    public int turn;
    public int warTrackState;
    /// <summary>
    /// Holds DateTime.ToBinary, which keeps the DateTimeKind, so getTimeString shows the same local
    /// clock time.
    /// </summary>
    public long time;
    /// <summary>
    /// One entry per playing character in play order; Load appends each to orderedPlaingCharacters
    /// in this order, which rebuilds the turn order.
    /// </summary>
    public List<CharacterSave> data = new List<CharacterSave>();
    public List<DeckSave> decks = new List<DeckSave>();
    /// <summary>
    /// Triggers from every playing character's dispatcher, each tagged with its owner so Load binds
    /// it to that character's dispatcher again.
    /// </summary>
    public List<TriggerSave> triggers = new List<TriggerSave>();
    /// <summary>
    /// Names of the regions with the flag set; Load sets isFate on every region from membership
    /// here, so a region not listed ends with isFate false.
    /// </summary>
    public List<string> fateRegions = new List<string>();
    public List<string> discardedGoodFate = new List<string>();

    /// <summary>
    /// Ids given to game.GetDeck for decks no hero owns; SaveDecks writes them in this order under
    /// their id, and LoadDecks looks each one up again by that key.
    /// </summary>
    private static readonly string[] sharedDecks = {
        "FateBad", "FateGood", "XPYarpenTeam", "XPYarpen", "XPGeralt", "XPTriss", "XPDandelion",
        "QuestCombat", "QuestMagic", "QuestDiplomacy", "TrailCombat", "TrailMagic", "TrailDiplomacy",
        "EnemyBig", "EnemyMedium", "EnemySmall", "RegionCintraDeck", "RegionDolBlathanaDeck",
        "RegionDuenCanellDeck", "RegionMahakamDeck", "RegionTretogorDeck", "RegionWyzimaDeck", "Graveyard", "Event"
    };

    /// <summary>
    /// Heroes whose inventories SaveDecks stores; one not found by GetCharacterByType is skipped.
    /// </summary>
    private static readonly Character.Type[] heroes = {
        Character.Type.GERALT, Character.Type.TRISS, Character.Type.YARPEN, Character.Type.DANDELION
    };

    /// <summary>
    /// Parameterless constructor for the serializer; the lists start empty.
    /// </summary>
    public AutoSave()
    {
    }

    public AutoSave(GameStateController game)
    {
        questGoal = game.questGoal;
        turn = game.turnCounter;
        warTrackState = game.warTrack.state;
        time = DateTime.Now.ToBinary();
        // Walks orderedPlaingCharacters, so data and triggers follow the play order.
        foreach (Character.Type type in game.orderedPlaingCharacters)
        {
            Character ch = game.GetCharacterByType(type);
            data.Add(new CharacterSave(ch));
            foreach (TaskDispatcher.Trigger trigger in ch.cardDispatcher.GetAllTriggers())
            {
                triggers.Add(new TriggerSave(type, trigger));
            }
        }
        // Replaces the empty list set by the field initializer.
        decks = SaveDecks();
        foreach (Region region in Region.GetRegionsWithFlag(true))
        {
            fateRegions.Add(region.name);
        }
        // The stack enumerates from its top, so index 0 holds the top card.
        discardedGoodFate.AddRange(game.discardedGoodFateCardsByNotDadnelion);
    }

    public string getTimeString()
    {
        return DateTime.FromBinary(time).ToString("yyyy-MM-dd HH:mm");
    }

    /// <summary>
    /// Puts the saved game back on the board; GameStateController.Init() then starts it.
    /// </summary>
    public void Load()
    {
        GameStateController game = GameStateController.Get;
        // Init receives the whole save first; the characters, decks and other state are applied on
        // top of what it sets up.
        game.Init(this);
        game.timeLimit = -1;
        foreach (CharacterSave save in data)
        {
            Character ch = game.GetCharacterByType(save.type);
            ch.playerMode = save.mode;
            // Emptied because the restored game is played on this machine only.
            ch.remoteName = string.Empty;
            // Reset again now that the mode is known, so a playing figurine is shown.
            ch.Reset();
            // Apply leaves mode, order and location alone, so those three are set separately
            // around it.
            save.Apply(ch);
            ch.orderIndex = save.order;
            // Placement goes through the location found by the saved name.
            Location.GetLocationByName(save.location).PlaceCharacterInLocation(ch);
            game.orderedPlaingCharacters.Add(save.type);
            game.numberOfPlayers++;
        }
        // Runs after the characters are set up, since hero decks are rebound through those
        // characters' BindCard.
        LoadDecks(decks);
        foreach (TriggerSave trigger in triggers)
        {
            // FindTask returns null for an id the game does not know, and such a trigger is
            // dropped instead of bound.
            TaskPanert task = FindTask(trigger.card, trigger.task);
            if (task != null)
            {
                game.GetCharacterByType(trigger.owner).cardDispatcher.Bind(
                    new TaskDispatcher.Trigger(task, trigger.mode, trigger.condition, trigger.bindEvent, trigger.isIndicator));
            }
        }
        foreach (Region region in Region.GetAllRegions())
        {
            region.isFate = fateRegions.Contains(region.name);
        }
        // Pushing from the last index back to 0 makes index 0 the last pushed, so the saved top is
        // on top again. Example: saved [a, b, c] pushes c, b, a, leaving a on top.
        for (int i = discardedGoodFate.Count - 1; i >= 0; i--)
        {
            game.discardedGoodFateCardsByNotDadnelion.Push(discardedGoodFate[i]);
        }
    }

    /// <summary>
    /// The order and state of the cards of every deck: shared decks by id, region enemy decks by
    /// "@" + region name, and each hero's inventories under the hero's type.
    /// </summary>
    public static List<DeckSave> SaveDecks()
    {
        GameStateController game = GameStateController.Get;
        List<DeckSave> result = new List<DeckSave>();
        foreach (string name in sharedDecks)
        {
            // Owner NONE tells LoadDecks to fetch the deck by key instead of through a hero.
            result.Add(new DeckSave(Character.Type.NONE, name, game.GetDeck(name)));
        }
        foreach (Region region in Region.GetAllRegions())
        {
            // The "@" prefix tells LoadDecks to strip it and look the region up by name, e.g.
            // region Cintra gives key "@Cintra".
            result.Add(new DeckSave(Character.Type.NONE, "@" + region.name, region.enemies.enemyDeck));
        }
        foreach (Character.Type type in heroes)
        {
            Character ch = game.GetCharacterByType(type);
            if (ch != null)
            {
                // All four inventories go into one DeckSave in this order, keyed by the hero type
                // and owned by the hero, so LoadDecks hands every card to that hero.
                DeckSave save = new DeckSave(type, type.ToString(), ch.inventoryXP, ch.inventoryTrail, ch.inventoryFate, ch.inventoryQuset);
                // Yarpen's team deck; for the other heroes this is their XP inventory, already listed.
                if (ch.GetDeck(Card.Type.XPYarpenTeam) != ch.inventoryXP)
                {
                    save.Add(ch.GetDeck(Card.Type.XPYarpenTeam));
                }
                result.Add(save);
            }
        }
        return result;
    }

    /// <summary>
    /// Binds every saved card, in saved order, to the bottom of its deck (a hero's cards through
    /// the hero), which leaves each deck in the saved order, and restores the card states.
    /// </summary>
    public static void LoadDecks(List<DeckSave> decks)
    {
        GameStateController game = GameStateController.Get;
        foreach (DeckSave save in decks)
        {
            // A hero's cards need no deck lookup; ch stays null for shared and region decks.
            Character ch = save.owner == Character.Type.NONE ? null : game.GetCharacterByType(save.owner);
            Deck deck = null;
            if (ch == null)
            {
                // Key "@Name" selects that region's enemy deck, any other key a shared deck by id.
                UIDeck view = save.key.StartsWith("@") ? Region.GetRegionByName(save.key.Substring(1)).enemies.enemyDeck : game.GetDeck(save.key);
                deck = view.GetModel();
            }
            foreach (CardSave cardSave in save.cards)
            {
                Card card = game.FindCardById(cardSave.id);
                // A card id no longer registered is logged and skipped; the remaining cards keep
                // their relative order.
                if (card == null)
                {
                    Debug.LogWarning("AutoSave: unknown card " + cardSave.id);
                    continue;
                }
                if (ch != null)
                    ch.BindCard(card);
                else
                    card.Bind(deck);
                // The saved use count, state and quest details are put back once the card sits in
                // its deck.
                cardSave.Apply(card);
            }
        }
    }

    /// <summary>
    /// A task by its card: -1 is the card itself, -2 a quest's support quest, 0.. its side quests.
    /// </summary>
    public static int TaskIndex(TaskPanert task)
    {
        // Example: a quest's third side quest gives 2, its support quest -2, and the quest card
        // itself -1.
        Quest quest = task.getParentCard() as Quest;
        if (task == task.getParentCard())
            return -1;
        if (quest != null && task == quest.supportQuest)
            return -2;
        return quest.sideQuests.IndexOf(task as SideQuest);
    }

    public static TaskPanert FindTask(string cardId, int index)
    {
        Card card = GameStateController.Get.FindCardById(cardId);
        // An unknown id returns null whatever the index, and -1 returns the card itself; any other
        // index requires the card to be a Quest.
        if (card == null || index == -1)
            return card;
        Quest quest = (Quest)card;
        // -2 picks the support quest; 0 and up index sideQuests, e.g. 1 is the second side quest.
        return index == -2 ? quest.supportQuest : quest.sideQuests[index];
    }

    /// <summary>
    /// Serializable copy of one character's standings; as an ICharacterModel it answers the model
    /// getters from the saved values instead of a live character.
    /// </summary>
    [SerializeAll]
    public class CharacterSave : ICharacterModel
    {
        public Character.Type type;
        public Character.PlayerMode mode;
        public int order;
        public string location;
        public int gold;
        public int victoryPoints;
        public int completedQuests;
        public int magicLead;
        public int diplomacyLead;
        public int combatLead;
        public int battleWon;
        public int battleEngaded;
        public bool isDelayed;
        public bool first;
        public QuestType questType;
        public CharacterActions actions;

        public CharacterSave()
        {
        }

        public CharacterSave(Character ch)
        {
            type = ch.characterType;
            mode = ch.playerMode;
            order = ch.orderIndex;
            // Null when the character has no location.
            location = ch.location != null ? ch.location.name : null;
            gold = ch.gold;
            victoryPoints = ch.victoryPoints;
            completedQuests = ch.completedQuests;
            magicLead = ch.lead.magicLead;
            diplomacyLead = ch.lead.diplomacyLead;
            combatLead = ch.lead.combatLead;
            battleWon = ch.battleWon;
            battleEngaded = ch.battleEngaded;
            isDelayed = ch.isDelayed;
            first = ch.gameCompletedAsFirst;
            questType = ch.questType;
            actions = ch.characterActions;
        }

        /// <summary>
        /// Copies the standings, leads and action slots onto the character (not mode, order or
        /// position, which differ between machines or move by animation).
        /// </summary>
        public void Apply(Character ch)
        {
            ch.gold = gold;
            ch.victoryPoints = victoryPoints;
            ch.completedQuests = completedQuests;
            ch.lead.magicLead = magicLead;
            ch.lead.diplomacyLead = diplomacyLead;
            ch.lead.combatLead = combatLead;
            ch.battleWon = battleWon;
            ch.battleEngaded = battleEngaded;
            ch.isDelayed = isDelayed;
            ch.gameCompletedAsFirst = first;
            ch.questType = questType;
            ch.characterActions = actions;
        }

        public Character.Type getCharacterType() { return type; }
        public int getVictoryPoints() { return victoryPoints; }
        public int getCompletedQuests() { return completedQuests; }
        /// <summary>
        /// Builds a new LeadModel on each call from the three saved leads.
        /// </summary>
        public LeadModel getLeads() { return new LeadModel { magicLead = magicLead, diplomacyLead = diplomacyLead, combatLead = combatLead }; }
        public int getGold() { return gold; }
        public bool GetIsMarkedAsFirst() { return first; }
        public Character.PlayerMode getPlayerMode() { return mode; }
    }

    /// <summary>
    /// Cards of one key in deck order; for a hero, several inventories are concatenated under the
    /// hero's type.
    /// </summary>
    [SerializeAll]
    public class DeckSave
    {
        public Character.Type owner;
        public string key;
        public List<CardSave> cards = new List<CardSave>();

        public DeckSave()
        {
        }

        /// <summary>
        /// params takes a hero's several inventories; Add skips a null view or a view without a
        /// model, so only existing cards are listed.
        /// </summary>
        public DeckSave(Character.Type owner, string key, params UIDeck[] views)
        {
            this.owner = owner;
            this.key = key;
            foreach (UIDeck view in views)
            {
                Add(view);
            }
        }

        public void Add(UIDeck view)
        {
            if (view != null && view.GetModel() != null)
            {
                // GetAll's order is what LoadDecks replays by binding each card to the bottom in
                // turn.
                foreach (Card card in view.GetModel().GetAll())
                {
                    cards.Add(new CardSave(card));
                }
            }
        }
    }

    /// <summary>
    /// State of one card; a quest also keeps its bonus, completion and each sub-quest's state,
    /// while a plain card keeps its active flag.
    /// </summary>
    [SerializeAll]
    public class CardSave
    {
        public string id;
        public int useCount;
        public int maxUseCount;
        public bool isActive;
        public TaskPanert.State state;
        public int victoryPointsBonus;
        public bool isCompleted;
        /// <summary>
        /// One entry per side quest followed by the support quest's, while subActive has only the
        /// side quests. Example: two side quests give subStates [s0, s1, support] and subActive
        /// [a0, a1].
        /// </summary>
        public List<TaskPanert.State> subStates = new List<TaskPanert.State>();
        public List<bool> subActive = new List<bool>();

        public CardSave()
        {
        }

        public CardSave(Card card)
        {
            id = card.id;
            useCount = card.useCount;
            maxUseCount = card.maxUseCount;
            state = card.state;
            Quest quest = card as Quest;
            // A quest's own flag is read through its owner check, so only plain cards keep it.
            if (quest == null)
            {
                isActive = card.IsActive;
                return;
            }
            victoryPointsBonus = quest.victoryPointsBonus;
            isCompleted = quest.IsCompleted;
            foreach (SideQuest sideQuest in quest.sideQuests)
            {
                subStates.Add(sideQuest.state);
                subActive.Add(sideQuest.IsActive);
            }
            // Appended last, so Apply reads it from the final index.
            subStates.Add(quest.supportQuest.state);
        }

        public void Apply(Card card)
        {
            card.useCount = useCount;
            card.maxUseCount = maxUseCount;
            card.state = state;
            Quest quest = card as Quest;
            if (quest == null)
            {
                card.IsActive = isActive;
                return;
            }
            quest.victoryPointsBonus = victoryPointsBonus;
            quest.IsCompleted = isCompleted;
            // Indexed by position, so the quest must have the same side quests in the same order
            // as when it was saved.
            for (int i = 0; i < quest.sideQuests.Count; i++)
            {
                quest.sideQuests[i].state = subStates[i];
                quest.sideQuests[i].IsActive = subActive[i];
            }
            quest.supportQuest.state = subStates[subStates.Count - 1];
        }
    }

    /// <summary>
    /// A dispatcher binding with its task named by card id and TaskIndex, which FindTask turns back
    /// into the task on load.
    /// </summary>
    [SerializeAll]
    public class TriggerSave
    {
        public Character.Type owner;
        public string card;
        public int task;
        public TaskDispatcher.Mode mode;
        public TaskDispatcher.Trigger.Event bindEvent;
        public bool isIndicator;
        public CurrentCharacterConditionSet condition;

        public TriggerSave()
        {
        }

        public TriggerSave(Character.Type owner, TaskDispatcher.Trigger trigger)
        {
            this.owner = owner;
            card = trigger.taskParent.getParentCard().id;
            task = TaskIndex(trigger.taskParent);
            mode = trigger.mode;
            bindEvent = trigger.bindEvent;
            isIndicator = trigger.isIndicator;
            condition = trigger.condition;
        }
    }
}
