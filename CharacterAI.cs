/*
 * Drives an AI-controlled character. It turns card trigger conditions into goals, ranks them, and
 * uses them to steer location picks, lead choices, yes/no prompts and the use of triggers, while
 * also tracking dice rolls so that queued card triggers can be weighed against the roll's
 * conditions. Goal and GoalDispatcher hold the goal state; OnEnable subscribes to the character's
 * card dispatcher so that each bound trigger can become a goal, and subclasses supply action
 * priorities and card picks through abstract members. A roll runs in order: onBattleRollResult or
 * onSuccessRollResult binds the conditions and stores the roll, an optional reroll runs, trigger
 * commands are chained, and CompleteRoll, scheduled with Invoke, reports the result and clears all
 * roll state. Many choices fall back to a uniform random pick among the non-null commands offered.
 */
using Pathfinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// Abstract base class for AI Game logic
/// </summary>
public abstract class CharacterAI : MonoBehaviour
{
    /// <summary>
    /// Collects what one card trigger needs: a target location and lead or gold resources. The isX
    /// flags mean that need is still open and are flipped by the onEvaluateX callbacks. The isXType
    /// flags only record which kinds were ever added and are never cleared.
    /// </summary>
    public class Goal
    {
        /// <summary>
        /// Declaration order sets the numeric values, CARD 0 up to QUEST 3. GetCurrentGoal sorts by
        /// them: ascending in normal play puts CARD first, descending in rush mode puts QUEST
        /// first.
        /// </summary>
        public enum Priority
        {
            CARD,
            SUPPORTQUEST,
            SIDEQUEST,
            QUEST
        }

        public Priority priority;
        public TaskPanert taskParent;
        public string locationName;

        /// <summary>
        /// Open-need flags: addResource sets them true, and the matching onEvaluate callback later
        /// sets each one to the inverse of the evaluation result.
        /// </summary>
        public bool isGold { get; private set; }
        public bool isCombat { get; private set; }
        public bool isDiplomacy { get; private set; }
        public bool isMagic { get; private set; }
        /// <summary>
        /// True while any lead need (combat, diplomacy or magic) is still open.
        /// </summary>
        public bool isLead { get { return isCombat || isDiplomacy || isMagic; } }

        /// <summary>
        /// Kind flags stay true once addResource has seen a resource of that kind, whether or not
        /// the need is met. They are used to spot goals that compete for the same resource.
        /// </summary>
        public bool isGoldType { get; private set; }
        public bool isCombatType { get; private set; }
        public bool isDiplomacyType { get; private set; }
        public bool isMagicType { get; private set; }
        public bool isLeadType { get { return isCombatType || isDiplomacyType || isMagicType; } }

        /// <summary>
        /// Required gold as a positive number, since addResource stores the absolute value of the
        /// resource amount; an amount of -3 gives 3.
        /// </summary>
        public int gold { get; private set; }


        /// <summary>
        /// Resources grouped by kind; matchResources evaluates all four sets before it reads the
        /// open-need flags.
        /// </summary>
        public ResourceSet goldResource = new ResourceSet();
        public ResourceSet combatResource = new ResourceSet();
        public ResourceSet diplomacyResource = new ResourceSet();
        public ResourceSet magicResource = new ResourceSet();

        /// <summary>
        /// Required lead amounts for this goal, plus the character's evidence ratios as copied in
        /// addResource.
        /// </summary>
        public LeadModel lead = new LeadModel();

        /// <summary>
        /// Evaluates all four resource sets first, then reports whether no lead or gold need is
        /// left open. After creation, the flags are only changed by the onEvaluate methods that
        /// addResource hands to each resource. The getter therefore has side effects and runs again
        /// on every read, including inside sort keys.
        /// </summary>
        public bool matchResources
        {
            get
            {
                goldResource.evaluate();
                combatResource.evaluate();
                diplomacyResource.evaluate();
                magicResource.evaluate();
                return !isLead && !isGold;
            }
        }

        /// <summary>
        /// True only for a quest-priority goal whose resources are all met.
        /// </summary>
        public bool goCompleteMain
        {
            get
            {
                return priority == Priority.QUEST && matchResources;
            }
        }

        /// <summary>
        /// Creates the goal lazily, so ProcessConditionGoal can start with null and still end with
        /// null when it finds no location or resource condition.
        /// </summary>
        public static Goal createIfNull(ref Goal goal)
        {
            if (goal == null)
            {
                goal = new Goal();
            }
            return goal;
        }

        /// <summary>
        /// Evaluation callback: a successful check closes the diplomacy need and a failed one
        /// reopens it. The magic, combat and gold callbacks follow the same rule for their kind.
        /// </summary>
        public void onEvaluateDiplomacy(bool isSucces)
        {
            isDiplomacy = !isSucces;
        }

        public void onEvaluateMagic(bool isSucces)
        {
            isMagic = !isSucces;
        }


        public void onEvaluateCombat(bool isSucces)
        {
            isCombat = !isSucces;
        }

        public void onEvaluateGold(bool isSucces)
        {
            isGold = !isSucces;
        }

        /// <summary>
        /// Static with a ref parameter, so whichever location or resource condition is seen first
        /// creates the goal for the caller.
        /// </summary>
        public static void setLocationName(string locationName, ref Goal goal)
        {
            createIfNull(ref goal);
            goal.locationName = locationName;
        }

        /// <summary>
        /// Registers one resource on the goal, creating the goal if needed. Each kind is tested
        /// independently. For its kind, a resource marks the need open, records its amount as an
        /// absolute value, routes its onEvaluate to this goal and joins that kind's set. The
        /// character's evidence ratios are copied on every call, so the last call leaves the latest
        /// ratios.
        /// </summary>
        public static void addResource(Resource resource, ref Goal goal, Character character)
        {
            createIfNull(ref goal);

            goal.lead.isCharacter = true;
            goal.lead.combatEvidenceRatio = character.lead.combatEvidenceRatio;
            goal.lead.magicEvidenceRatio = character.lead.magicEvidenceRatio;
            goal.lead.diplomacyEvidenceRatio = character.lead.diplomacyEvidenceRatio;

            if (resource is GoldResource)
            {
                goal.isGold = true;
                goal.isGoldType = true;
                goal.gold = Mathf.Abs(resource.Amount);
                (resource as ActivityResource).onEvaluate = goal.onEvaluateGold;
                goal.goldResource.Add(resource);
            }

            // A lead resource and an evidence resource of the same kind share one open-need flag.
            // A lead resource sets the required lead amount, and an evidence resource sets the
            // recalculated evidence amount.
            if (resource is DiplomacyLeadResource || resource is DiplomacyEvidenceResource)
            {
                goal.isDiplomacy = true;
                goal.isDiplomacyType = true;
                if (resource is DiplomacyLeadResource)
                {
                    goal.lead.diplomacyLead = Mathf.Abs(resource.Amount);
                }
                else
                {
                    goal.lead.recalculatedDiplomacyEvidence = Mathf.Abs(resource.Amount);
                }
                (resource as ActivityResource).onEvaluate = goal.onEvaluateDiplomacy;
                goal.diplomacyResource.Add(resource);
            }

            if (resource is MagicLeadResource || resource is MagicEvidenceResource)
            {
                goal.isMagic = true;
                goal.isMagicType = true;
                if (resource is MagicLeadResource)
                {
                    goal.lead.magicLead = Mathf.Abs(resource.Amount);
                }
                else
                {
                    goal.lead.recalculatedMagicEvidence = Mathf.Abs(resource.Amount);
                }
                (resource as ActivityResource).onEvaluate = goal.onEvaluateMagic;
                goal.magicResource.Add(resource);
            }

            if (resource is CombatLeadResource || resource is CombatEvidenceResource)
            {
                goal.isCombat = true;
                goal.isCombatType = true;
                if (resource is CombatLeadResource)
                {
                    goal.lead.combatLead = Mathf.Abs(resource.Amount);
                }
                else
                {
                    goal.lead.recalculatedCombatEvidence = Mathf.Abs(resource.Amount);
                }
                (resource as ActivityResource).onEvaluate = goal.onEvaluateCombat;
                goal.combatResource.Add(resource);
            }
        }

        /// <summary>
        /// Builds a one-line description for logging. The card id falls back to the null marker
        /// when the task parent has no card.
        /// </summary>
        public override string ToString()
        {
            List<string> list = new List<string>();

            string str = " - null - ";
            Card card = taskParent.getParentCard();
            if (card != null)
            {
                str = card.id;
            }

            list.Add(String.Format("priority: {0}", priority));
            list.Add(String.Format("card id: {0}", str));
            list.Add(String.Format("locationName: {0}", locationName));
            // Reading matchResources here also runs the resource evaluations.
            list.Add(String.Format("Resource match: {0} Gold: {1}, Combat: {2}, Diplomacy: {3}, Magic: {4}", matchResources, isGold, isCombat, isDiplomacy, isMagic));

            return string.Join("\t - ", list.ToArray());
        }
    }

    /// <summary>
    /// Holds at most one goal per task parent and chooses the current goal. main is the last quest
    /// goal bound, and current is refreshed only by UpdateCurrentGoal, which GetTargetLocation
    /// calls. The location checks take an optional goal and fall back to current.
    /// </summary>
    public class GoalDispatcher
    {
        /// <summary>
        /// Keyed by task parent, so a trigger and its later unbind find the same entry.
        /// </summary>
        Dictionary<TaskPanert, CharacterAI.Goal> goals = new Dictionary<TaskPanert, CharacterAI.Goal>();
        CharacterAI parent;

        public GoalDispatcher(CharacterAI parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// current keeps the last computed goal and main keeps the last bound quest goal; UnBind
        /// and Clear reset neither.
        /// </summary>
        public CharacterAI.Goal current { get; private set; }
        public CharacterAI.Goal main { get; private set; }

        /// <summary>
        /// Binding a second goal for the same task parent throws ArgumentException, as
        /// Dictionary.Add does.
        /// </summary>
        public void Bind(Goal goal)
        {
            if (goal.priority == Goal.Priority.QUEST)
            {
                main = goal;
            }

            goals.Add(goal.taskParent, goal);
        }

        public void UnBind(TaskPanert taskParent)
        {
            goals.Remove(taskParent);
        }

        /// <summary>
        /// Chooses the goal to work on from a copy of the bound goals. In rush mode, non-quest
        /// goals that share any resource kind with the quest goal are dropped so they don't compete
        /// with it. With onlyLocationTarget, goals without a location name are dropped too. The
        /// rest are sorted with already-matched goals first, then by priority. Returns null when
        /// nothing remains.
        /// </summary>
        private Goal GetCurrentGoal(bool onlyLocationTarget = true)
        {
            if (goals.Count == 0)
            {
                return null;
            }

            List<Goal> list = new List<Goal>(goals.Values);

            if (parent.isRushQuests)
            {
                // This local main shadows the dispatcher's property; it is the first quest goal in
                // the copied list.
                CharacterAI.Goal main = list.Find(g => g.priority == CharacterAI.Goal.Priority.QUEST);
                if (main != null)
                {
                    list.RemoveAll(g => g.priority != CharacterAI.Goal.Priority.QUEST 
                        && ((g.isCombatType && main.isCombatType) 
                        || (g.isMagicType && main.isMagicType) 
                        || (g.isDiplomacyType && main.isDiplomacyType)
                        || (g.isGoldType && main.isGoldType)));
                }
            }

            if (onlyLocationTarget)
            {
                list.RemoveAll(g => string.IsNullOrEmpty(g.locationName));
            }



            if (list.Count == 0)
            {
                return null;
            }

            // A single candidate needs no sort. Example: if a quest goal has open needs and a side
            // quest's needs are met, the side quest comes first in either mode, because a true
            // matchResources sorts ahead. Between two unmet goals, rush mode prefers QUEST and
            // normal mode prefers the lower priority value.
            if (list.Count > 1)
            {
                IOrderedEnumerable<Goal> orderedEnumerable;
                if (parent.isRushQuests)
                {
                    IOrderedEnumerable<Goal> matchResoursGoals = list.OrderByDescending(g => g.matchResources).ThenByDescending(g => g.priority);
                    orderedEnumerable = matchResoursGoals;
                }
                else
                {
                    orderedEnumerable = list
                        .OrderByDescending(g => g.matchResources)
                        .ThenBy(g => g.priority);
                }

                list = orderedEnumerable.ToList();
            }

            return list[0];
        }

        /// <summary>
        /// True when any bound goal satisfies the predicate; false when no goals are bound.
        /// </summary>
        public bool isGoalMatching(Predicate<Goal> match)
        {
            List<Goal> list = new List<Goal>(goals.Values);
            return list.Find(match) != null;
        }

        public List<Goal> getGoals()
        {
            return new List<Goal>(goals.Values);
        }

        /// <summary>
        /// Formats the list it is given, not the bound goals. An empty list prints the empty
        /// marker.
        /// </summary>
        public string Print(List<CharacterAI.Goal> goals)
        {
            if (goals.Count > 0)
            {
                List<string> list = new List<string>();
                list.Add("GOALS:");

                foreach (Goal goal in goals)
                {
                    list.Add(goal.ToString());
                }

                return string.Join("\n\t", list.ToArray());
            }

            return " - empty - ";
        }

        public void UpdateCurrentGoal(bool onlyLocationTarget = true)
        {
            this.current = GetCurrentGoal(onlyLocationTarget);
        }

        /// <summary>
        /// Returns the first neighbour, across the location's waypoints, that passes
        /// isGoleResourceValidLocation for the goal. When no neighbour passes, it returns the
        /// location itself, so callers detect success by comparing the result with the input.
        /// </summary>
        public Location FindGoleResourceValidNeighboringLocation(Location location, CharacterAI.Goal goal = null)
        {
            if (goal == null)
            {
                goal = current;
            }

            foreach (LocationPath item in location.waypoints)
            {
                Location targetLocation = item.getConection(location);
                if (isGoleResourceValidLocation(targetLocation, goal))
                {
                    return targetLocation;
                }
            }

            return location;
        }

        /// <summary>
        /// Picks where to move among the reachable locations, after recomputing current with goals
        /// that have no location included. If current has no location, or has open needs that its
        /// named location plus the character's lead can't cover, the pick is made among reachable
        /// locations by region threat. Otherwise it heads for the named location, or for a valid
        /// neighbour when that location can't supply an open lead need.
        /// </summary>
        public Location GetTargetLocation(List<Location> rechableLocations)
        {
            UpdateCurrentGoal(false);

            if (current == null)
            {
                return null;
            }

            // && binds tighter than ||, so the lead check only matters once a location name is
            // set.
            if (String.IsNullOrEmpty(current.locationName) || !current.matchResources && !isGoleResourceValidMatchLocation(Location.GetLocationByName(current.locationName)))
            {

                List<Location> sortedLocation;
                // When gold is needed, or the character should flee after a lost battle, every
                // reachable location stays in the list, least threatening region first and valid
                // locations first within equal rank. Otherwise only valid locations are kept.
                // Example: with ranks 2 and 0 and the rank-0 location invalid, the first branch
                // returns the rank-0 location and the second returns the rank-2 one.
                if (current.isGold || (parent.shouldRunAway() && parent.character.lastBattleLost))
                {
                    sortedLocation = rechableLocations.OrderBy(l => RegionThreat.getRank(l.region, parent.character.characterType)).ThenByDescending(l => isGoleResourceValidLocation(l)).ToList();
                }
                else
                {
                    sortedLocation = rechableLocations.Where(l => isGoleResourceValidLocation(l)).OrderBy(l => RegionThreat.getRank(l.region, parent.character.characterType)).ToList();
                }
                
                // Null when the reachable list is empty, or when the second branch finds no valid
                // location.
                return sortedLocation.FirstOrDefault();
            }
            else
            {
                Location target = Location.GetLocationByName(current.locationName);
                if (!isGoleResourceValidLocation(target))
                {
                    target = FindGoleResourceValidNeighboringLocation(target);
                }

                return target;
            }
        }

        public void Clear()
        {
            goals.Clear();
        }

        /// <summary>
        /// For a goal with an open lead need, a location is valid when it offers a positive lead of
        /// any kind still needed. Otherwise it is valid unless the goal still needs gold, so this
        /// check rejects every location for a goal whose only open need is gold. With no goal at
        /// all, every location is valid.
        /// </summary>
        public bool isGoleResourceValidLocation(Location target, CharacterAI.Goal goal = null)
        {
            if (goal == null)
            {
                goal = current;
            }

            if (goal != null && !goal.matchResources && goal.isLead)
            {

                if ((goal.isMagic && target.leadMagic > 0)
                    || (goal.isDiplomacy && target.leadDiplomacy > 0)
                    || (goal.isCombat && target.leadCombat > 0))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return goal == null || !goal.isGold;
            }

        }

        /// <summary>
        /// Like isGoleResourceValidLocation, but compares amounts: a needed lead kind passes when
        /// the required lead is at most the location's lead plus the character's. Example: a need
        /// of 3 magic, a location offering 1 and a character holding 2 give 3 &lt;= 3, which
        /// passes.
        /// </summary>
        public bool isGoleResourceValidMatchLocation(Location target, CharacterAI.Goal goal = null)
        {
            if (goal == null)
            {
                goal = current;
            }

            // Read before the goal check, so the character is needed even when no goal applies.
            LeadModel char_lead = parent.getCharacter().lead;

            if (goal != null && !goal.matchResources && goal.isLead)
            {

                if ((goal.isMagic && goal.lead.magicLead <= (target.leadMagic + char_lead.magicLead))
                    || (goal.isDiplomacy && goal.lead.diplomacyLead <= (target.leadDiplomacy + char_lead.diplomacyLead))
                    || (goal.isCombat && goal.lead.combatLead <= (target.leadCombat + char_lead.combatLead)))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return goal == null || !goal.isGold;
            }
        }
    }

    /// <summary>
    /// Created in Awake; holds the goals built from the character's card triggers.
    /// </summary>
    protected GoalDispatcher goalDispatcher;
    protected Character character;
    protected Seeker seeker;
    /// <summary>
    /// Minimum charge levels used when choosing cards to charge and in some card decisions; Reset
    /// restores them from the init properties.
    /// </summary>
    public int currentMinAttackCharge;
    public int currentMinDefenseCharge;
    /// <summary>
    /// Turn number seen by the last isNewTurn call; -1 after Reset.
    /// </summary>
    private int lastTurn;
    /// <summary>
    /// Set once the triggers present at load time have been bound, so a later enable doesn't bind
    /// them twice.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Dice of the roll in progress. Non-null from SetRollResult until CompleteRoll, which is what
    /// hasRollResult reports.
    /// </summary>
    private DiceSidesSet currentRollResult;
    /// <summary>
    /// Conditions of the roll in progress. A battle roll sets the three battle conditions and a
    /// success roll sets successCondition; CompleteRoll clears all four.
    /// </summary>
    private DiceRollCondition attackCondition;
    private DiceRollCondition defenseCondition;
    private DiceRollCondition magicCondition;
    private DiceRollCondition successCondition;
    // Roll condition evaluate results
    private bool attackWin;
    private bool defenseWin;
    private bool magicWin;
    private bool successWin;
    /// <summary>
    /// Counts of swords and shields already chosen as optional rerolls, compared against each
    /// condition's resultAbove; execReRoll sets both to zero.
    /// </summary>
    private int swordsToReroll;
    private int shieldsToReroll;
    /// <summary>
    /// Reroll deferred by onReRoll until the roll arrives; cleared when it runs or when the roll
    /// completes.
    /// </summary>
    private Action onReRollAction;
    /// <summary>
    /// Completion callback passed in with the roll and invoked by CompleteRoll.
    /// </summary>
    private Action<DiceSidesSet> onRoleDone;
    /// <summary>
    /// Set by an end-roll command created with setEnd true. Later end-roll commands schedule
    /// CompleteRoll only while it is set.
    /// </summary>
    private bool readyToEnd;

    /// <summary>
    /// One item per die in currentRollResult, tracking which dice are still available.
    /// </summary>
    private List<RollItem> currentRollResultItems = new List<RollItem>();
    /// <summary>
    /// Dice kept from the previous roll during a reroll; SetRollResult merges them into the next
    /// result and then empties the list.
    /// </summary>
    private List<GenericDiceSide> beforeRollReults = new List<GenericDiceSide>();
    /// <summary>
    /// Dice not picked for rerolling; during a reroll they are carried over into the new result.
    /// </summary>
    public List<GenericDiceSide> notAssignedToReRoll = new List<GenericDiceSide>();
    /// <summary>
    /// Card ids registered through RegisterUse. The roll list is emptied by CompleteRoll and the
    /// battle list by ClearBattleUse.
    /// </summary>
    private List<string> usedCardRollIds = new List<string>();
    private List<string> usedCardBattleIds = new List<string>();

    /// <summary>
    /// Roll triggers deferred by shouldExecuteTrigger, at most one per task parent id.
    /// getAiTriggerCommands evaluates and clears them.
    /// </summary>
    private List<TaskDispatcher.Trigger> triggersQueue = new List<TaskDispatcher.Trigger>();

    /// <summary>
    /// Set by getAiTriggerCommands when the chosen card has diceSelect on; pickResult then prefers
    /// these result types.
    /// </summary>
    protected bool selectSword;
    protected bool selectShield;
    protected bool selectSpecial;

    protected CharacterAI()
    {

    }

    /// <summary>
    /// Event raised when all AI channels are completed and it is safe to yield control back to game
    /// </summary>
    public event Action onDone;

    public delegate bool CardDeckDelegate(UICardBase card, UIDeck deck);
    public delegate bool CardDelegate(UICardBase card);

    public abstract Command selectFateOrEnemy(Command fate, Command enemy);

    public abstract Command getNextActionCommand();

    /// <summary>
    /// Gets character for this ai character
    /// </summary>
    protected abstract Character getCharacter();

    /// <summary>
    /// Unity calls Awake before OnEnable, so character is already set when OnEnable reads its card
    /// dispatcher.
    /// </summary>
    private void Awake()
    {
        character = getCharacter();
        seeker = GetComponent<Seeker>();
        goalDispatcher = new GoalDispatcher(this);
    }

    /// <summary>
    /// Starting values for the minimum charges, applied by Reset; derived classes may override
    /// them.
    /// </summary>
    protected virtual int initMinAttackCharge {
        get {
            return 1;
        }
    }

    protected virtual int initMinDefenseCharge {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// Rush setting used for quest handling; by default it is the same as isRushMode.
    /// </summary>
    protected virtual bool isRushQuests
    {
        get
        {
            return isRushMode;
        }
    }

    /// <summary>
    /// True in the last-quest game, or when another player is ahead by enough victory points.
    /// </summary>
    public virtual bool isRushMode
    {
        get
        {
            return GameStateController.Get.isLastQuestGame || HasOtherPlayerSufficientAdvantage();
        }
    }

    /// <summary>
    /// Compares against the other character with the most completed quests. Outside all-quest mode,
    /// the check applies only when that character has completed more quests. Each side's victory
    /// points are added to the current victory points of the top quest in its quest inventory. The
    /// lead must be at least 5 in all-quest mode and 10 otherwise. Example: other 12 + 4 = 16 and
    /// self 8 + 2 = 10 give a lead of 6, which is true only in all-quest mode.
    /// </summary>
    private bool HasOtherPlayerSufficientAdvantage()
    {
        bool isAllQuestMode = GameStateController.Get.questGoal == 3;
        int advantage = (isAllQuestMode ? 5 : 10);
        var otherCharacter = GameStateController.Get.GetOtherCharacters(GameStateController.CharacterFilter.ALL).OrderByDescending(arg => arg.completedQuests).FirstOrDefault();
  
        if (otherCharacter != null)
        {
            if (isAllQuestMode || (otherCharacter.completedQuests - character.completedQuests) > 0)
            {
                var myTop = (character.inventoryQuset.GetModel().GetTop() as Quest);
                var otherTop = (otherCharacter.inventoryQuset.GetModel().GetTop() as Quest);

                // If either side has no quest on top, the check fails.
                if (myTop != null && otherTop != null && (otherCharacter.victoryPoints + otherTop.currentVictoryPoints - (character.victoryPoints + myTop.currentVictoryPoints)) >= advantage)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True on the first call after the turn counter changes. The counter is stored on every call,
    /// so a second call in the same turn returns false.
    /// </summary>
    protected bool isNewTurn()
    {
        var result = GameStateController.Get.turnCounter != lastTurn;
        lastTurn = GameStateController.Get.turnCounter;
        return result;
    }

    /// <summary>
    /// Clears goals and resets primitive member variables to default values
    /// </summary>
    public void Reset()
    {
        // goalDispatcher is null before Awake has run, so the check lets Reset be called at any
        // time.
        if (goalDispatcher != null)
        {
            goalDispatcher.Clear();
        }

        currentMinAttackCharge = initMinAttackCharge;
        currentMinDefenseCharge = initMinDefenseCharge;
        // -1 makes the next isNewTurn report a new turn.
        lastTurn = -1;
        // Lets the next OnEnable during a load bind the existing triggers again.
        this.loaded = false;
    }

    /// <summary>
    /// During a game load, the dispatcher's existing triggers are bound once, except those whose
    /// parent card isYarpenTeam. The loaded flag stops a second enable from binding them again.
    /// Subscriptions are added on each enable and removed in OnDisable.
    /// </summary>
    void OnEnable()
    {
        if (GameStateController.Get.isLoad && !this.loaded)
        {
            this.loaded = true;
            foreach (TaskDispatcher.Trigger trigger in character.cardDispatcher.GetAllTriggers())
            {
                if (!trigger.taskParent.getParentCard().isYarpenTeam())
                {
                    onBindCardTrigger(trigger);
                }
            }
        }
        
        character.cardDispatcher.onBind += onBindCardTrigger;
        character.cardDispatcher.onUnBind += onUnBindCardTrigger;
    }

    void OnDisable()
    {
        character.cardDispatcher.onBind -= onBindCardTrigger;
        character.cardDispatcher.onUnBind -= onUnBindCardTrigger;
    }

    /// <summary>
    /// Turns a newly bound trigger into a goal. A trigger whose conditions give no location or
    /// resource produces no goal. Support quest and plain card triggers get a priority but return
    /// before Bind, so only quest and side quest goals reach the dispatcher.
    /// </summary>
    private void onBindCardTrigger(TaskDispatcher.Trigger trigger)
    {
        Goal goal = null;
        // Starts as null; ProcessConditionGoal creates the goal on the first useful condition.
        ProcessConditionGoal(trigger.condition, ref goal);

        if (goal == null)
        {
            return;
        }

        goal.taskParent = trigger.taskParent;

        if (trigger.taskParent is Quest)
        {
            goal.priority = Goal.Priority.QUEST;
        }
        else if (trigger.taskParent is SupportQuest)
        {
            goal.priority = Goal.Priority.SUPPORTQUEST;
            return;
        }
        else if (trigger.taskParent is SideQuest)
        {
            goal.priority = Goal.Priority.SIDEQUEST;
        }
        else
        {
            goal.priority = Goal.Priority.CARD;
            return;
        }

        goalDispatcher.Bind(goal);
    }

    /// <summary>
    /// Walks the condition tree depth first. Sets recurse into each child, location conditions set
    /// the goal's location name (the last one wins) and resource conditions add their resource. Any
    /// other condition type is ignored.
    /// </summary>
    private void ProcessConditionGoal(CurrentCharacterCondition condition, ref Goal goal)
    {
        if (condition is CurrentCharacterConditionSet)
        {
            foreach (CurrentCharacterCondition item in (condition as CurrentCharacterConditionSet).Conditions)
            {
                ProcessConditionGoal(item, ref goal);
            }
        }
        else if (condition is LocationCondition)
        {
            Goal.setLocationName((condition as LocationCondition).LocationName, ref goal);
        }
        else if (condition is ResourceCondition)
        {
            Goal.addResource((condition as ResourceCondition).Resource, ref goal, character);
        }
    }

    /// <summary>
    /// A task parent with no goal is ignored, as Dictionary.Remove simply returns false.
    /// </summary>
    private void onUnBindCardTrigger(TaskPanert taskParent)
    {
        goalDispatcher.UnBind(taskParent);
    }

    /// <summary>
    /// pickInvestigationDeck can be overridden by derived classes
    /// </summary>
    /// <remarks>
    /// this method is called after Investigation (Magic, Diplomacy, Combat) buttons are visible to player and it picks one randomly, it is safe to yield control back to game
    /// </remarks>
    public virtual Command pickInvestigationDeck(Command magic, Command diplomacy, Command combat)
    {
        // Any of the three may be null. The pick is uniform over the non-null ones; when all are
        // null, an error is logged and null is returned.
        List<Command> commands = new List<Command>();

        if (magic != null)
        {
            commands.Add(magic);
        }
        if (diplomacy != null)
        {
            commands.Add(diplomacy);
        }
        if (combat != null)
        {
            commands.Add(combat);
        }

        if (commands.Count == 0)
        {
            Debug.LogError("No commands for AI");
            return null;
        }

        // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Count
        // - 1.
        return commands[UnityEngine.Random.Range(0, commands.Count)];
    }

    /// <summary>
    /// pickQuestDeck can be overridden by derived classes
    /// </summary>
    /// <remarks>
    /// this method is called after Questing (Magic, Diplomacy, Combat) buttons are visible to player and it picks one randomly, it is safe to yield control back to game
    /// </remarks>
    public virtual Command pickQuestDeck(Command magic, Command diplomacy, Command combat)
    {
        // Same rule as pickInvestigationDeck: a uniform pick over the non-null commands, or null
        // with an error log when there are none.
        List<Command> commands = new List<Command>();

        if (magic != null)
        {
            commands.Add(magic);
        }
        if (diplomacy != null)
        {
            commands.Add(diplomacy);
        }
        if (combat != null)
        {
            commands.Add(combat);
        }

        if (commands.Count == 0)
        {
            Debug.LogError("No commands for AI");
            return null;
        }

        return commands[UnityEngine.Random.Range(0, commands.Count)];
    }

    /// <summary>
    /// Picks one of the given dice
    /// </summary>
    /// <remarks>
    /// this method is called after Primary (sword, shield, magi) dice are visible to player and it picks one randomly, it is safe to yield control back to game 
    /// </remarks>
    public Command pickDie(Command die_1, Command die_2, Command die_3)
    {
        // Same rule as the deck pickers: a uniform pick over the non-null dice, or null with an
        // error log when there are none.
        List<Command> commands = new List<Command>();

        if (die_1 != null)
        {
            commands.Add(die_1);
        }
        if (die_2 != null)
        {
            commands.Add(die_2);
        }
        if (die_3 != null)
        {
            commands.Add(die_3);
        }

        if (commands.Count == 0)
        {
            Debug.LogError("No commands for AI");
            return null;
        }

        return commands[UnityEngine.Random.Range(0, commands.Count)];
    }

    #region Pick card to be played

    /// <summary>
    /// Picks trail card from list
    /// </summary>
    protected Card pickTrail(List<Card> cards)
    {
        // OrderBy puts false before true and is stable, so the first non-trap card in list order
        // wins. A trap is picked only when all cards are traps, and an empty list gives null.
        return cards.OrderBy(card => card.isTrap()).FirstOrDefault();
    }

    /// <summary>
    /// Picks card from select list
    /// </summary>
    public void pickCard(List<Card> cards, UIDeck deck, CardDelegate onCardSelected)
    {
        // The list must hold at least one card. A random card decides which strategy runs: with
        // more than one card, the enemy, quest or trail picker then chooses from the whole list,
        // while any other kind keeps the random card.
        Card selected = cards[UnityEngine.Random.Range(0, cards.Count)];
        if (cards.Count > 1)
        {
            if (selected.isEnemy())
            {
                selected = pickEnemy(cards);
            }
            else if (selected.isQuest())
            {
                selected = pickQuest(cards);
            }
            else if (selected.isTrail())
            {
                selected = pickTrail(cards);
            }
        }

        // The selection goes through the callback before onDone is raised.
        onCardSelected(selected.view);
        fireOnDone();
    }

    /// <summary>
    /// Picks card from select list
    /// </summary>
    /// <remarks>can be overridden by derived classes</remarks>
    protected abstract Card pickQuest(List<Card> cards);

    /// <summary>
    /// Picks fate-card from select list
    /// </summary>
    /// <remarks>can be overridden by derived classes</remarks>
    protected abstract Card pickEnemy(List<Card> cards);

    #endregion

    #region Pick cards in select mode

    /// <summary>
    /// Selects up to count cards from select list
    /// </summary>
    public void pickCardSelection(List<Card> cards, CardDelegate onCardSelected, int count, UIDeck deck, SelectInventoryCardCommand.Mode mode)
    {
        // Takes the first count cards of the ordered list and passes each one to the callback. It
        // then clears every offered view: views of cards on top of the inventory go back to the
        // deck state and the others are destroyed.
        List<Card> selectedCards = new List<Card>();
        List<Card> availableCards = getOrderedInvetyoryCardsForSelection(mode, deck, cards);

        // Stops at count or when the list runs out; a count of zero or less selects nothing.
        while (availableCards.Count > 0)
        {
            if (selectedCards.Count >= count)
            {
                break;
            }

            selectedCards.Add(availableCards[0]);
            availableCards.RemoveAt(0);
        }

        foreach (Card item in selectedCards)
        {
            onCardSelected(item.view);
        }

        // Every offered card is handled here, selected or not.
        foreach (var item in cards)
        {
            if (!HandController.Get.inventory.IsTopCard(item))
            {
                item.view.Destroy();
            }
            else
            {
                item.view.Dispatch(UICardBase.State.DECK);
            }
        }

        fireOnDone();
    }

    /// <summary>
    /// Flag test that is true when every bit of mode is set in src. Example: src CHARGE_ADD|DISCARD
    /// with mode DISCARD gives true.
    /// </summary>
    private bool isMode(SelectInventoryCardCommand.Mode src, SelectInventoryCardCommand.Mode mode)
    {
       return (src & mode) == mode;
    }

    /// <summary>
    /// can be overridden by derived classes
    /// </summary>
    protected virtual List<Card> getOrderedTeamUseSelection(List<Card> cards)
    {
        return cards;
    }

    protected List<Card> getOrderedInvetyoryCardsForSelection(SelectInventoryCardCommand.Mode mode, UIDeck deck, List<Card> cards)
    {
        // CHARGE_ADD is tested first, so it wins when combined with other modes. It keeps cards
        // whose IsCharge is false, shield cards charged below currentMinDefenseCharge and sword
        // cards charged below currentMinAttackCharge, highest chargePriority first. Example: with
        // a minimum of 1, a charged sword card at 0 stays and one at 1 is dropped.
        if (isMode(mode, SelectInventoryCardCommand.Mode.CHARGE_ADD))
        {
            return cards.FindAll(card => {
                return !card.IsCharge || (card.aiMeta.shield > 0 && card.ChargeValue < currentMinDefenseCharge) || (card.aiMeta.sword > 0 && card.ChargeValue < currentMinAttackCharge);
            }).OrderByDescending(card => card.aiMeta.chargePriority).ToList();
        }
        else if (isMode(mode, SelectInventoryCardCommand.Mode.CHARGE_REMOVE) || isMode(mode, SelectInventoryCardCommand.Mode.DISCARD))
        {
            // Removing charge or discarding offers every card, lowest chargePriority first.
            return cards.OrderBy(card => card.aiMeta.chargePriority).ToList();
        }
        else
        {
            // Any other mode keeps cards that are not triggerable or are active, in the given
            // order. The team deck is reordered by getOrderedTeamUseSelection only when more than
            // two such cards remain.
            var avalibleForUseCard = cards.FindAll(obj => !obj.triggerable || obj.IsActive);

            if (deck.name == "Team" && avalibleForUseCard.Count > 2)
            {
                return getOrderedTeamUseSelection(avalibleForUseCard);
            }

            return avalibleForUseCard;
        }
    }

    #endregion

    /// <summary>
    /// Raises <see cref="onDone"/> once and clears its handlers
    /// </summary>
    private void fireOnDone()
    {
        if (this.onDone != null)
        {
            this.onDone();
            // Handlers are dropped after one call, so each caller must subscribe again before the
            // next pick.
            this.onDone = null;
        }
    }

    #region Pick Locations

    /// <summary>
    /// Selects one location at random for the character; returns false when the list is empty.
    /// </summary>
    private bool selectRandomLocation(List<Location> locations)
    {
        if (locations.Count > 0)
        {
            locations[UnityEngine.Random.Range(0, locations.Count)].Select(character, true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// When the threat rank calls for running away, a random more secure location is tried first.
    /// Otherwise, or when none is more secure, any highlighted location is chosen at random.
    /// </summary>
    private void pickLocation(List<Location> locations)
    {
        if (shouldRunAway() && selectRandomLocation(locations.FindAll(l => isMoreSecureRegion(l))))
        {
            return;
        }

        selectRandomLocation(locations);
    }

    /// <summary>
    /// Entry point for choosing a move target. A goal target that differs from the current location
    /// is reached through a path search whose result arrives in OnPathComplete; otherwise a random
    /// pick is made at once.
    /// </summary>
    public void pickLocation()
    {
        List<Location> locations = Location.getHightlightedLocations();
        Location targetLocation = GetTargetLocation(locations);

        if (targetLocation != character.location && targetLocation != null) //find path for choosing
        {
            // Seeker.StartPath from the A* Pathfinding library computes the path and calls
            // OnPathComplete when it is ready.
            seeker.StartPath(character.location.transform.position, targetLocation.transform.position, OnPathComplete);
            // OnPathComplete continue to execute the rest of the method
        }
        else
        {
            pickLocation(locations);
        }
    }

    private Location GetTargetLocation(List<Location> rechableLocations)
    {
        return goalDispatcher.GetTargetLocation(rechableLocations);
    }


    /// <summary>
    /// Selects the highlighted location that lies on the path within reach of one move, or two with
    /// fast move. Node 0 is the character's own position, so nodes from the maximum down to 1 are
    /// checked. Example: a five-node path with fast move checks nodes 2 then 1; a one-node path
    /// checks only node 0. The outer loop runs over locations, so the first location in list order
    /// that matches any allowed node wins.
    /// </summary>
    private void OnPathComplete(Path _p)
    {
        ABPath p = _p as ABPath;
        if (p == null)
        {
            throw new Exception("This function only handles ABPaths, do not use special path types");
        }

        var actionsMaxCount = Mathf.Min((HandController.Get.isFastActionMove ? 2 : 1), p.path.Count - 1); // we can move over 1(2) nodes, because first position in path - node where we are already

        var minActionCount = Mathf.Min(1, p.path.Count - 1); // we can execute on current position first positon in path - node where we are already, because of that 1(or 0) step. 
        var locations = Location.getHightlightedLocations();

        foreach (Location location in locations)
        {              
            for (int i = actionsMaxCount; i >= minActionCount; i--)
            {
                GraphNode node = p.path[i];

                if (AstarPath.active.GetNearest(location.transform.position).node == node)
                {
                    location.Select(character, true);
                    return;
                }
            }
        }

        // No highlighted location lies on the reachable part of the path.
        Debug.LogWarning("Fallback to random selection !!!!!");
        pickLocation(locations);
    }
    #endregion

    /// <summary>
    /// Hook for XP cards; null means no preference, and makeDecision then falls back to a random
    /// choice.
    /// </summary>
    protected virtual Command makeDecisionXP(Card card, Command submit, Command cancel)
    {
        return null;
    }

    /// <summary>
    /// Answers a yes/no prompt for the card being resolved, taken from the card dispatcher or,
    /// failing that, from the currently played task. Known card ids map to fixed rules. Every other
    /// case, including an unrecognised message id on GFC_16, picks randomly between the non-null
    /// commands.
    /// </summary>
    public Command makeDecision(NotificationSystem.MessageBody msg, Command submit, Command cancel)
    {
        var card = character.cardDispatcher.currentCard;
        if (card == null)
        {
            card = GameStateController.Get.currentlyPlayedTask.CurrentCard();
        }

        if (card != null)
        {
            if (card.isXP())
            {
                var ret = makeDecisionXP(card, submit, cancel);
                if (ret != null)
                {
                    return ret;
                }
            } 
            else
            {
                // These ids are always accepted.
                if (card.id == "GFC_1"
                    || card.id == "GFC_10"
                    || card.id == "GFC_17"
                    || card.id == "GFC_18"
                    || card.id == "GFC_19"
                    || card.id == "BFC_4")
                {
                    return submit;
                }

                // Accepted only for GERALT.
                if (card.id == "GFC_13")
                {
                    if (character.characterType == Character.Type.GERALT)
                    {
                        return submit;
                    }
                    return cancel;
                }

                if (card.id == "GFC_16")
                {
                    // Accepted when no goal still needs gold.
                    if (msg.id == "GFC_16_BODY")
                    {
                        if (!needGold())
                        {
                            return submit;
                        }
                        else
                        {
                            return cancel;
                        }
                    }

                    // Accepted while any goal has an open resource need.
                    if (msg.id == "GFC_16_DECISION_0")
                    {
                        if (goalDispatcher.isGoalMatching(goal => !goal.matchResources))
                        {
                            return submit;
                        }
                        else
                        {
                            return cancel;
                        }
                    }

                    // Accepted when the character holds a lead kind that no goal uses; see
                    // canTradeResources.
                    if (msg.id == "GFC_16_DECISION_1")
                    {
                        if (canTradeResources())
                        {
                            return submit;
                        }
                        else
                        {
                            return cancel;
                        }
                    }
                }

                if (card.id == "BFC_9")
                {
                    // Declined for GERALT, or when hasXPDefenceCharged returns true for
                    // currentMinDefenseCharge; accepted otherwise.
                    if (character.characterType == Character.Type.GERALT || InvenotoryCards.hasXPDefenceCharged(Card.Type.XP, character, currentMinDefenseCharge))
                    {
                        return cancel;
                    }
                    return submit;
                }

                if (card.id == "BFC_11")
                {
                    // Declined when there is neither an XP attack nor an XP defence card, or when
                    // no wound slot is free.
                    if ((!InvenotoryCards.anyXPAttack(Card.Type.XP, character) && !InvenotoryCards.anyXPDefence(Card.Type.XP, character)) || character.getCharacterActions().getWoundsFreeSlotsNumber() == 0)
                    {
                        return cancel;
                    }
                    return submit;
                }

                if (card.id == "BFC_35")
                {
                    // The attack counterpart of BFC_9: declined for GERALT, or when
                    // hasXPAttackCharged returns true for currentMinAttackCharge.
                    if (character.characterType == Character.Type.GERALT || InvenotoryCards.hasXPAttackCharged(Card.Type.XP, character, currentMinAttackCharge))
                    {
                        return cancel;
                    }
                    return submit;
                }

                if (card.id == "BFC_40")
                {
                    // Declined with zero victory points or with no free bad fate slot.
                    if (character.victoryPoints == 0 || character.getCharacterActions().getBadFateFreeSlotsNumber() == 0)
                    {
                        return cancel;
                    }
                    return submit;
                }
            }
        }


        // Fallback: a uniform choice between the non-null commands, or null when both are null.
        List<Command> list = new List<Command>();

        if (submit != null)
        {
            list.Add(submit);
        }
        if (cancel != null)
        {
            list.Add(cancel);
        }

        if (list.Count > 0)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        return null;
    }

    /// <summary>
    /// Chooses a lead kind. When gaining (isDiscard false), a kind is returned at once if some goal
    /// still needs it, counting only quest goals in rush mode. When discarding, a kind is returned
    /// at once if no goal uses it at all. Kinds are checked in the order magic, diplomacy, combat,
    /// so the earlier kind wins when several qualify; otherwise the pick is random among those
    /// offered.
    /// </summary>
    public Command pickLead(bool isDiscard, Command magic, Command diplomacy, Command combat)        
    {
        // Read once, because isRushMode queries the game state on every access.
        bool isRush = isRushMode;

        List<Command> list = new List<Command>();
        if (magic != null)
        {
            // We must pick one of this type if goal need if or all lead types
            if (!isDiscard && goalDispatcher.isGoalMatching((goal) => !goal.matchResources && goal.isMagic && (!isRush || goal.priority == Goal.Priority.QUEST)) 
                || (isDiscard && !goalDispatcher.isGoalMatching(goal => goal.isMagicType)))
            {
                return magic;
            }

            list.Add(magic);
        }
        if (diplomacy != null)
        {
            // We must pick one of this type if goal need if or all lead types
            if (!isDiscard && goalDispatcher.isGoalMatching((goal) => !goal.matchResources && goal.isDiplomacy && (!isRush || goal.priority == Goal.Priority.QUEST))
                || (isDiscard && !goalDispatcher.isGoalMatching(goal => goal.isDiplomacyType)))
            {
                return diplomacy;
            }
            list.Add(diplomacy);
        }
        if (combat != null)
        {
            // We must pick one of this type if goal need if or all lead types
            if (!isDiscard && goalDispatcher.isGoalMatching((goal) => !goal.matchResources && goal.isCombat && (!isRush || goal.priority == Goal.Priority.QUEST))
                || (isDiscard && !goalDispatcher.isGoalMatching(goal => goal.isCombatType)))
            {
                return combat;
            }
            list.Add(combat);
        }

        if (list.Count > 0)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        return null;
    }

    /// <summary>
    /// Uniform random pick among the non-null arguments; null when there are none.
    /// </summary>
    public Command pickCharacter(Command first = null, Command secound = null, Command third = null)
    {
        List<Command> list = new List<Command>();
        if (first != null)
        {
            list.Add(first);
        }
        if (secound != null)
        {
            list.Add(secound);
        }
        if (third != null)
        {
            list.Add(third);
        }
        if (list.Count > 0)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        return null;
    }

    /// <summary>
    /// Same rule as pickCharacter; pickResult uses it as its fallback.
    /// </summary>
    public Command pick(Command first = null, Command secound = null, Command third = null)
    {
        List<Command> list = new List<Command>();
        if (first != null)
        {
            list.Add(first);
        }
        if (secound != null)
        {
            list.Add(secound);
        }
        if (third != null)
        {
            list.Add(third);
        }
        if (list.Count > 0)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
        return null;
    }

    /// <summary>
    /// Prefers the result types flagged by getAiTriggerCommands through selectSword, selectShield
    /// and selectSpecial, choosing randomly among them. When no offered command is flagged, it
    /// chooses among all offered commands.
    /// </summary>
    public virtual Command pickResult(Command sword = null, Command shield = null, Command special = null)
    {
        List<Command> list = new List<Command>();
        if (sword != null && selectSword)
        {
            list.Add(sword);
        }
        if (shield != null && selectShield)
        {
            list.Add(shield);
        }
        if (special != null && selectSpecial)
        {
            list.Add(special);
        }

        if (list.Count > 0)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        return pick(sword, shield, special);
    }

    public Command pickFate(Command good = null, Command bad = null)
    {
        List<Command> list = new List<Command>();
        if (good != null)
        {
            list.Add(good);
        }
        if (bad != null)
        {
            list.Add(bad);
        }

        if (list.Count > 0)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        return null;
    }

    /// <summary>
    /// Chooses up to count action slots to take new wounds. Candidates are slots with neither the
    /// wound nor the poison bit, plus the two extra wound slots when available, lowest
    /// getActionPrioryty first. Returns null when no slot is free. Because the size check follows
    /// the add, a count of zero or less still returns one slot.
    /// </summary>
    public List<UIAction> placeWound(int count)
    {
        List<UIAction> list = new List<UIAction>();

        HandController hc = HandController.Get;
        CharacterActions ca = character.characterActions;

        // WoundAndPoison is tested as a mask, so any of its bits marks the slot as taken.
        if ((ca.actionMove & ActionSlot.WoundAndPoison) == 0)
        {
            list.Add(hc.moveActionSwitch);
        }

        if ((ca.actionFastMove & ActionSlot.WoundAndPoison) == 0)
        {
            list.Add(hc.fastMoveActionSwitch);
        }

        if ((ca.actionInvestigation & ActionSlot.WoundAndPoison) == 0)
        {
            list.Add(hc.investigationActionSwitch);
        }

        if ((ca.actionDevelopment & ActionSlot.WoundAndPoison) == 0)
        {
            list.Add(hc.developmentActionSwitch);
        }

        if ((ca.actionSpecial & ActionSlot.WoundAndPoison) == 0)
        {
            list.Add(hc.specialActionSwitch);
        }

        if (ca.additionalWoundSlotsAvailable)
        {
            if ((ca.actionFirstWoundSlot & ActionSlot.WoundAndPoison) == 0)
            {
                list.Add(hc.firstWoundSlotActionSwitch);
            }

            if ((ca.actionSecondWoundSlot & ActionSlot.WoundAndPoison) == 0)
            {
                list.Add(hc.secondWoundSlotActionSwitch);
            }
        }

        if (list.Count == 0)
        {
            return null;
        }

        list = list.OrderBy(arg => getActionPrioryty(arg)).ToList();

        List<UIAction> wounds = new List<UIAction>();

        while (list.Count > 0)
        {
            wounds.Add(list[0]);
            list.RemoveAt(0);

            if (wounds.Count >= count)
            {
                break;
            }
        }

        return wounds;
    }

    /// <summary>
    /// Chooses up to count slots that carry the Wound bit, lowest priority first, with the same
    /// null and minimum-one rules as placeWound.
    /// </summary>
    public List<UIAction> posionWound(int count)
    {
        List<UIAction> list = new List<UIAction>();

        HandController hc = HandController.Get;
        CharacterActions ca = character.characterActions;

        if ((ca.actionMove & ActionSlot.Wound) != 0)
        {
            list.Add(hc.moveActionSwitch);
        }

        if ((ca.actionFastMove & ActionSlot.Wound) != 0)
        {
            list.Add(hc.fastMoveActionSwitch);
        }

        if ((ca.actionInvestigation & ActionSlot.Wound) != 0)
        {
            list.Add(hc.investigationActionSwitch);
        }

        if ((ca.actionDevelopment & ActionSlot.Wound) != 0)
        {
            list.Add(hc.developmentActionSwitch);
        }

        if ((ca.actionSpecial & ActionSlot.Wound) != 0)
        {
            list.Add(hc.specialActionSwitch);
        }

        if (ca.additionalWoundSlotsAvailable)
        {
            if ((ca.actionFirstWoundSlot & ActionSlot.Wound) != 0)
            {
                list.Add(hc.firstWoundSlotActionSwitch);
            }

            if ((ca.actionSecondWoundSlot & ActionSlot.Wound) != 0)
            {
                list.Add(hc.secondWoundSlotActionSwitch);
            }
        }

        if (list.Count == 0)
        {
            return null;
        }

        list = list.OrderBy(arg => getActionPrioryty(arg)).ToList();

        List<UIAction> poison = new List<UIAction>();

        while (list.Count > 0)
        {
            poison.Add(list[0]);
            list.RemoveAt(0);

            if (poison.Count >= count)
            {
                break;
            }
        }

        return poison;
    }

    protected abstract int getActionPrioryty(UIAction action);

    /// <summary>
    /// Whoever it is good idea to heal something witch hurts ? .
    /// Yes healing one severe wound is more valuable than one regular wound,
    /// but half of severe wound is more than half of regular wound.
    /// we sort by battle skill affect one wound slot.
    /// </summary>
    /// <param name="amountRegularWounds"></param>
    /// <param name="amountSevereWounds"></param>
    /// <returns></returns>
    public List<UIAction> healWound(int amountRegularWounds, int amountSevereWounds)
    {
        // Each slot goes to the poisoned list when its Poison bit is set, and to the wound list
        // only otherwise, so a slot appears in at most one list. Both lists put the highest
        // priority first.
        List<UIAction> woundList = new List<UIAction>();
        List<UIAction> poisonedList = new List<UIAction>();

        HandController hc = HandController.Get;
        CharacterActions ca = character.characterActions;

        if ((ca.actionMove & ActionSlot.Poison) != 0)
        {
            poisonedList.Add(hc.moveActionSwitch);
        }
        else if ((ca.actionMove & ActionSlot.Wound) != 0)
        {
            woundList.Add(hc.moveActionSwitch);
        }

        if ((ca.actionFastMove & ActionSlot.Poison) != 0)
        {
            poisonedList.Add(hc.fastMoveActionSwitch);
        }
        else if ((ca.actionFastMove & ActionSlot.Wound) != 0)
        {
            woundList.Add(hc.fastMoveActionSwitch);
        }

        if ((ca.actionInvestigation & ActionSlot.Poison) != 0)
        {
            poisonedList.Add(hc.investigationActionSwitch);
        }
        else if ((ca.actionInvestigation & ActionSlot.Wound) != 0)
        {
            woundList.Add(hc.investigationActionSwitch);
        }

        if ((ca.actionDevelopment & ActionSlot.Poison) != 0)
        {
            poisonedList.Add(hc.developmentActionSwitch);
        }
        else if ((ca.actionDevelopment & ActionSlot.Wound) != 0)
        {
            woundList.Add(hc.developmentActionSwitch);
        }

        if ((ca.actionSpecial & ActionSlot.Poison) != 0)
        {
            poisonedList.Add(hc.specialActionSwitch);
        }
        else if ((ca.actionSpecial & ActionSlot.Wound) != 0)
        {
            woundList.Add(hc.specialActionSwitch);
        }

        if (ca.additionalWoundSlotsAvailable)
        {
            if ((ca.actionFirstWoundSlot & ActionSlot.Poison) != 0)
            {
                poisonedList.Add(hc.firstWoundSlotActionSwitch);
            }
            else if ((ca.actionFirstWoundSlot & ActionSlot.Wound) != 0)
            {
                woundList.Add(hc.firstWoundSlotActionSwitch);
            }

            if ((ca.actionSecondWoundSlot & ActionSlot.Poison) != 0)
            {
                poisonedList.Add(hc.secondWoundSlotActionSwitch);
            }
            else if ((ca.actionSecondWoundSlot & ActionSlot.Wound) != 0)
            {
                woundList.Add(hc.secondWoundSlotActionSwitch);
            }
        }

        woundList = woundList.OrderByDescending(arg => getActionPrioryty(arg)).ToList();
        poisonedList = poisonedList.OrderByDescending(arg => getActionPrioryty(arg)).ToList();

        // There is nothing to heal when neither kind has both a slot and a positive amount.
        if ((woundList.Count == 0 || amountRegularWounds == 0) && (poisonedList.Count == 0 || amountSevereWounds == 0))
        {
            return null;
        }

        // Regular wounds are healed when possible and either severe healing isn't possible or the
        // best wounded slot has strictly higher priority than the best poisoned one. Example: best
        // priorities 5 and 3 heal regular wounds, while 3 and 3 heal the poisoned slots. The
        // earlier check guarantees the severe branch has a slot and a positive amount.
        if (woundList.Count > 0 && amountRegularWounds > 0 && (poisonedList.Count == 0 || amountSevereWounds == 0 || getActionPrioryty(woundList[0]) > getActionPrioryty(poisonedList[0])))
        {
            return heal(amountRegularWounds, woundList);
        }

        return heal(amountSevereWounds, poisonedList);
    }

    /// <summary>
    /// Takes the first amount slots and removes them from the given list; at least one is taken
    /// whenever the list isn't empty.
    /// </summary>
    private List<UIAction> heal(int amount, List<UIAction> woundedActions)
    {
        List<UIAction> wounds = new List<UIAction>();

        while (woundedActions.Count > 0)
        {
            wounds.Add(woundedActions[0]);
            woundedActions.RemoveAt(0);

            if (wounds.Count >= amount)
            {
                break;
            }
        }
        return wounds;
    }

    /// <summary>
    /// Picks count distinct regions at random and removes each one from the caller's list, so that
    /// list shrinks as a side effect. At least one region is returned when any is available, even
    /// for a count of zero.
    /// </summary>
    public List<Region> placeBadFateInRegion(List<Region> emptyRegions, int count = 1)
    {
        List<Region> selectedRegions = new List<Region>();
        while (emptyRegions.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, emptyRegions.Count);
            selectedRegions.Add(emptyRegions[index]);
            emptyRegions.RemoveAt(index);

            if (selectedRegions.Count >= count)
            {
                break;
            }
        }

        return selectedRegions;
    }

    /// <summary>
    /// Same random draw as placeBadFateInRegion, also removing each pick from the caller's list.
    /// </summary>
    public List<Region> placeEnemyInRegion(List<Region> emptyRegions, int count = 1)
    {
        List<Region> selectedRegions = new List<Region>();
        while (emptyRegions.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, emptyRegions.Count);
            selectedRegions.Add(emptyRegions[index]);
            emptyRegions.RemoveAt(index);

            if (selectedRegions.Count >= count)
            {
                break;
            }
        }

        return selectedRegions;
    }

    /// <summary>
    /// Chooses up to count slots without a bad fate, lowest priority first; the extra wound slots
    /// are not considered. Returns null when every slot already has one.
    /// </summary>
    public List<UIAction> placeBadFateAction(int count)
    {
        List<UIAction> list = new List<UIAction>();

        HandController hc = HandController.Get;
        CharacterActions ca = character.characterActions;

        if ((ca.actionMove & ActionSlot.BadFate) == 0)
        {
            list.Add(hc.moveActionSwitch);
        }

        if ((ca.actionFastMove & ActionSlot.BadFate) == 0)
        {
            list.Add(hc.fastMoveActionSwitch);
        }

        if ((ca.actionInvestigation & ActionSlot.BadFate) == 0)
        {
            list.Add(hc.investigationActionSwitch);
        }

        if ((ca.actionDevelopment & ActionSlot.BadFate) == 0)
        {
            list.Add(hc.developmentActionSwitch);
        }

        if ((ca.actionSpecial & ActionSlot.BadFate) == 0)
        {
            list.Add(hc.specialActionSwitch);
        }

        if (list.Count == 0)
        {
            return null;
        }

        list = list.OrderBy(arg => getActionPrioryty(arg)).ToList();

        List<UIAction> badFates = new List<UIAction>();

        while (list.Count > 0)
        {
            badFates.Add(list[0]);
            list.RemoveAt(0);

            if (badFates.Count >= count)
            {
                break;
            }
        }

        return badFates;
    }

    /// <summary>
    /// Chooses slots that carry a bad fate, highest getActionPrioryty first, which is the reverse
    /// of placeBadFateAction's order.
    /// </summary>
    public List<UIAction> removeBadFateAction(int count)
    {
        List<UIAction> list = new List<UIAction>();

        HandController hc = HandController.Get;
        CharacterActions ca = character.characterActions;

        if ((ca.actionMove & ActionSlot.BadFate) != 0)
        {
            list.Add(hc.moveActionSwitch);
        }

        if ((ca.actionFastMove & ActionSlot.BadFate) != 0)
        {
            list.Add(hc.fastMoveActionSwitch);
        }

        if ((ca.actionInvestigation & ActionSlot.BadFate) != 0)
        {
            list.Add(hc.investigationActionSwitch);
        }

        if ((ca.actionDevelopment & ActionSlot.BadFate) != 0)
        {
            list.Add(hc.developmentActionSwitch);
        }

        if ((ca.actionSpecial & ActionSlot.BadFate) != 0)
        {
            list.Add(hc.specialActionSwitch);
        }

        if (list.Count == 0)
        {
            return null;
        }

        list = list.OrderByDescending(arg => getActionPrioryty(arg)).ToList();

        List<UIAction> badFates = new List<UIAction>();

        while (list.Count > 0)
        {
            badFates.Add(list[0]);
            list.RemoveAt(0);

            if (badFates.Count >= count)
            {
                break;
            }
        }

        return badFates;
    }

    /// <summary>
    /// Returns null when the game is quitting or the quest goal is complete. Otherwise it returns a
    /// command that, when run, ends the turn if the obstacle phase is done. If not, it runs the
    /// obstacle phase followed by a fresh call to this method, so the check repeats until the phase
    /// is done.
    /// </summary>
    public Command getCommandOnNoMoreActionsInTurn()
    {
        if (GameStateController.Get.quitGame)
        {
            return null;
        }

        if (character.questGoalComplete)
        {
            return null;
        }

        return new CommandDelegateCommand(command =>
        {
            if (GameStateController.Get.currentCharacter.obsticlePhase == Character.ObsticlePhase.DONE)
            {
                // Ends the turn by submitting a separate command, and returns null so that nothing
                // follows.
                CommandDispatcher.Get.SubmitCommand(new EndTurnCommand());
                return null;
            }

            //Needed when regions was changed in EncounterSwitches because of disabled obsticle phase
            return new ObsticlePhaseCommand(getCommandOnNoMoreActionsInTurn());
        });
    }

    /// <summary>
    /// True when the character's region has big or medium enemies; the bitwise | evaluates both
    /// checks.
    /// </summary>
    protected bool shouldLeaveRegion()
    {
        Region linRegion = character.location.region;
        var isInEnemyRegion = linRegion.areEnemiesOfType(Card.Type.EnemyBig) | linRegion.areEnemiesOfType(Card.Type.EnemyMedium);
        return isInEnemyRegion;
    }

    /// <summary>
    /// A target with no enemies is always more secure. The character's own region counts only when
    /// sameRegion is set. Otherwise the target must have no more big, medium or small enemies than
    /// the current region, in every size. Example: a current region with 1 big and 2 small against
    /// a target with 1 big and 3 small fails on small.
    /// </summary>
    protected bool isMoreSecureRegion(Location targetLocation, bool sameRegion = false)
    {
        Region target = targetLocation.region;
        Region src = character.location.region;

        if (!target.areEnemies)
        {
            return true;
        }

        if (target == src)
        {
            return sameRegion;
        }

        Enemies.Info sInfo = src.enemies.info;
        Enemies.Info tInfo = target.enemies.info;

        var res = !(sInfo.bigCnt < tInfo.bigCnt || sInfo.mediumCnt < tInfo.mediumCnt || sInfo.smallCnt < tInfo.smallCnt);
        return res;
    }

    /// <summary>
    /// Adds the command priority + 1 times, weighting it within the list: priority 2 adds three
    /// copies and a negative priority adds none. Without a command, a plain execute command is
    /// built for the action.
    /// </summary>
    protected void AddToExecute(List<Command> targetCommands, UIAction action, Command command = null)
    {
        int prority = getActionPrioryty(action);
        if (command == null)
        {
            command = executeAction(action, null);
        }

        for (int i = 0; i <= prority; i++)
        {
            targetCommands.Add(command);
        }
    }

    protected Command executeAction(UIAction actionSwitch, Command next = null)
    {
        return new AIExecuteActionCommand(actionSwitch, next);
    }

    /// <summary>
    /// Builds the set of actions worth trying now: special when active and possible, investigation
    /// when active, development when active and the XP deck isn't empty, fast move when a
    /// destination within two steps exists and no move was used, move when no move was used, and
    /// heal when active and something can be healed.
    /// </summary>
    protected PossibleActions GetPossibleActions()
    {
        var actions = new PossibleActions();
        var characterActions = character.characterActions;

        var isXpDeck = character.XPDeck.GetCount() > 0;
        var isMoveActionAvailable = character.location.CountMoveDestinations(2, true, 0) > 0;
        var isSpecialActionPossible = character.isSpecialActionPossible; //one in region action and another for unique character...

        if (characterActions.isActive(characterActions.actionSpecial))
        {
            if (isSpecialActionPossible)
            {
                actions.setPossible(HandController.Get.specialActionSwitch);
            }
        }

        if (characterActions.isActive(characterActions.actionInvestigation))
        {
            actions.setPossible(HandController.Get.investigationActionSwitch);
        }

        if (characterActions.isActive(characterActions.actionDevelopment))
        {
            if (isXpDeck)
            {
                actions.setPossible(HandController.Get.developmentActionSwitch);
            }
        }

        if (isMoveActionAvailable && !characterActions.isMoveUsed())
        {
            actions.setPossible(HandController.Get.fastMoveActionSwitch);
        }

        if (!characterActions.isMoveUsed())
        {
            actions.setPossible(HandController.Get.moveActionSwitch);
        }

        if (characterActions.isActive(characterActions.actionHeal) && characterActions.anyActionToHeal())
        {
            actions.setPossible(HandController.Get.healActionSwitch);
        }

        return actions;
    }

    /// <summary>
    /// True when actionsInThisTurn is above 1.
    /// </summary>
    protected bool isLastActionInTurn()
    {
        return GameStateController.Get.actionsInThisTurn > 1;
    }

    protected abstract int runAwayRegionLvl { get; }

    /// <summary>
    /// Without an argument, the character's own threat rank is used; running away is advised once
    /// the rank reaches runAwayRegionLvl.
    /// </summary>
    protected bool shouldRunAway(int threatLvl = -1)
    {       
        if (threatLvl < 0)
        {
            threatLvl = RegionThreat.getRank(character); ;
        }

        return threatLvl >= runAwayRegionLvl;
    }

    /// <summary>
    /// Compares the lowest region threat rank within one step with the lowest within two steps.
    /// True when two steps reach a lower rank, for example 3 against 1.
    /// </summary>
    private bool isFastMoveRegionSafer()
    {
        List<Location> smallRegion = new List<Location>();
        character.location.GetLocationsInRadius(1, smallRegion);

        List<Location> largeRegion = new List<Location>();
        character.location.GetLocationsInRadius(2, largeRegion);

        int smallRank = RegionThreat.getRank(smallRegion.OrderBy(l => RegionThreat.getRank(l.region, character.characterType)).First().region, character.characterType);
        int largeRank = RegionThreat.getRank(largeRegion.OrderBy(l => RegionThreat.getRank(l.region, character.characterType)).First().region, character.characterType);

        return smallRank > largeRank;
    }

    /// <summary>
    /// Lowest region threat rank among locations within two steps.
    /// </summary>
    protected int getSafestRechableRegionLvl()
    {
        List<Location> largeRegion = new List<Location>();
        character.location.GetLocationsInRadius(2, largeRegion);

        return RegionThreat.getRank(largeRegion.OrderBy(l => RegionThreat.getRank(l.region, character.characterType)).First().region, character.characterType);
    }

    /// <summary>
    /// True when the goal has a location name and either its resources match or that location plus
    /// the character's lead covers its lead needs. The match check is called with null, so it tests
    /// the dispatcher's current goal.
    /// </summary>
    private bool isGoleLocationWithMatchigResources(Goal goal = null)
    {
        if (goal == null)
        {
            goal = goalDispatcher.current;
        }

        return goal != null && !String.IsNullOrEmpty(goal.locationName) && (goal.matchResources || goalDispatcher.isGoleResourceValidMatchLocation(Location.GetLocationByName(goal.locationName), null)); ;
    }

    /// <summary>
    /// True when some goal has an open non-gold need and the character also holds lead of a kind
    /// that no goal uses.
    /// </summary>
    protected bool shouldTradeResources()
    {
        return goalDispatcher.isGoalMatching(goal => !goal.matchResources && !goal.isGoldType)
            && ((character.lead.combatLead > 0 && !goalDispatcher.isGoalMatching(goal => goal.isCombatType))
            || (character.lead.magicLead > 0 && !goalDispatcher.isGoalMatching(goal => goal.isMagicType))
            || (character.lead.diplomacyLead > 0 && !goalDispatcher.isGoalMatching(goal => goal.isDiplomacyType)));
    }

    /// <summary>
    /// Only the spare-lead part of shouldTradeResources, without requiring an open need.
    /// </summary>
    protected bool canTradeResources()
    {
        return (character.lead.combatLead > 0 && !goalDispatcher.isGoalMatching(goal => goal.isCombatType))
            || (character.lead.magicLead > 0 && !goalDispatcher.isGoalMatching(goal => goal.isMagicType))
            || (character.lead.diplomacyLead > 0 && !goalDispatcher.isGoalMatching(goal => goal.isDiplomacyType));
    }

    /// <summary>
    /// True while any goal with a gold resource still needs gold.
    /// </summary>
    protected bool needGold()
    {
        return goalDispatcher.isGoalMatching(goal => !goal.matchResources && goal.isGoldType);
    }

    /// <summary>
    /// Enemies in the region count as obstacles. In a fate region, having a neighbour within one
    /// step that lies outside a fate region also counts.
    /// </summary>
    protected bool areObsticlesInRegion()
    {
        if (character.location.region.areEnemies)
        {
            return true;
        }

        if (character.location.region.isFate)
        {
            List<Location> locationInRegion = new List<Location>();
            character.location.GetLocationsInRadius(1, locationInRegion);

            return locationInRegion.Find(obj => !obj.region.isFate) != null;
        }

        return false;
    }

    /// <summary>
    /// True when the main goal has a valid neighbouring location other than the current and the
    /// last location. FindGoleResourceValidNeighboringLocation returns the input location when it
    /// finds none.
    /// </summary>
    private bool connectsWithResourceValidLocationForMainGoal()
    {
        var l = goalDispatcher.FindGoleResourceValidNeighboringLocation(character.location, goalDispatcher.main);
        return l != character.location && l != character.lastLocation;
    }

    /// <summary>
    /// Fast move is advised in two cases. It is necessary when the current goal's location can be
    /// matched but isn't directly connected, unless the current goal isn't the quest and the main
    /// goal has a valid neighbour to stop at. It is better when no matchable goal location is
    /// adjacent and, with a threat present, two steps reach a safer region.
    /// </summary>
    protected bool ShouldUseFastMove(bool isThread)
    {
        var isValidGoalLocationExists = isGoleLocationWithMatchigResources();
        var isCurrentGoalLocationRechable = goalDispatcher.current != null && character.location.ConnectsWith(goalDispatcher.current.locationName);

        // isValidGoalLocationExists is only true when current is set, so current.priority is read
        // only in that case.
        bool isNecessaryToSkip =
            isValidGoalLocationExists &&
            !isCurrentGoalLocationRechable &&
            !(goalDispatcher.current.priority != Goal.Priority.QUEST && connectsWithResourceValidLocationForMainGoal());

        bool isBetterToNotStopOnMatchLocations = (!isValidGoalLocationExists || !isCurrentGoalLocationRechable) && (isThread && isFastMoveRegionSafer());

        return isNecessaryToSkip || isBetterToNotStopOnMatchLocations;
    }

    /// <summary>
    /// True when the goal's location can be matched and lies within two steps, compared by location
    /// name.
    /// </summary>
    protected bool isRechableCurrentGoalLocation(Goal goal = null)
    {
        if (goal == null)
        {
            goal = goalDispatcher.current;
        }

        if (!isGoleLocationWithMatchigResources(goal))
        {
            return false;
        }

        List<Location> list = new List<Location>();
        character.location.GetLocationsInRadius(2, list);

        return list.Find(obj => obj.name == goal.locationName) != null;
    }

    /// <summary>
    /// Wraps one die of the current roll with an available flag that Use clears. The static sides
    /// are templates compared through matchWith.
    /// </summary>
    public class RollItem{
        public RollItem(GenericDiceSide ds)
        {
            this.ds = ds;
            this.available = true;
        }

        public static DodgeDiceSide dodge = new DodgeDiceSide(DiceController.Mode.NONE);
        public static ShieldDiceSide shild = new ShieldDiceSide(DiceController.Mode.NONE);
        public static SwordDiceSide sword = new SwordDiceSide(DiceController.Mode.NONE);
        public static SpecialDiceSide magic = new SpecialDiceSide(DiceController.Mode.NONE);
        public static EmptyDiceSide empty = new EmptyDiceSide(DiceController.Mode.NONE);

        public bool IsDodge(GenericDiceSide ds)
        {
            return dodge.matchWith(ds, true);
        }

        public bool IsSword(GenericDiceSide ds)
        {
            return sword.matchWith(ds, true);
        }

        public bool IsShield(GenericDiceSide ds)
        {
            return shild.matchWith(ds, true);
        }

        public bool IsMagic(GenericDiceSide ds)
        {
            return magic.matchWith(ds, true);
        }

        public bool IsEmpty(GenericDiceSide ds)
        {
            return empty.matchWith(ds, true);
        }

        public bool available { get; private set; }
        public GenericDiceSide ds { get; private set; }

        public void Use()
        {
            this.available = false;
        }
    }

    /// <summary>
    /// True when this card id was already registered during the current roll.
    /// </summary>
    public bool ValidateRollUse(Card card)
    {
        var res = usedCardRollIds.Exists(obj => obj == card.id);
        return res;
    }

    /// <summary>
    /// True when this card id was already registered during the current battle.
    /// </summary>
    public bool ValidateBattleUse(Card card)
    {
        var res = usedCardBattleIds.Exists(obj => obj == card.id);
        return res;
    }

    public void ClearBattleUse()
    {
        this.usedCardBattleIds.Clear();
    }

    /// <summary>
    /// Every use counts for the roll, and also for the battle when the current character is in
    /// battle.
    /// </summary>
    public void RegisterUse(Card card)
    {
        usedCardRollIds.Add(card.id);
        if (GameStateController.Get.currentCharacter.isInBattle)
        {
            usedCardBattleIds.Add(card.id);
        }
    }

    public bool hasRollResult
    {
        get
        {
            return currentRollResult != null;
        }
    }

    /// <summary>
    /// A roll in progress with no success condition is treated as a battle roll.
    /// </summary>
    public bool isBattleRoll
    {
        get
        {
            return hasRollResult && successCondition == null;
        }
    }

    /// <summary>
    /// Set by execReRoll and cleared by onReRollResult and CompleteRoll.
    /// </summary>
    public bool isReRoll { get; set; }

    /// <returns> true if roll result match least one target roll condition </returns>
    public bool isWin
    {
        get
        {
            if (!hasRollResult)
            {
                return false;
            }

            return evaluateRoll(currentRollResult);
        }
    }

    /// <summary>
    /// ResetMark clears earlier marks before re-evaluating. In a battle, only conditions not yet
    /// won are evaluated again. The return value of evaluate is ignored there, because the win
    /// flags are written only by the onEvaluate callbacks that BindCondtion attaches. A success
    /// roll counts as won when it was already won or when its condition passes now.
    /// </summary>
    private bool evaluateRoll(DiceSidesSet rollResult)
    {
        rollResult.ResetMark();

        if (successCondition == null)
        {
            if (!attackWin)
            {
                evaluate(attackCondition, rollResult);// use attackWin result become -> && attackWin;
            }

            if (!defenseWin)
            {
                evaluate(defenseCondition, rollResult);// use defenseWin result become -> && defenseWin;
            }

            if (!magicWin)
            {
                evaluate(magicCondition, rollResult);// use magicWin result become -> && magicWin;
            }

            return attackWin && defenseWin && magicWin;
        }
        else
        {
            return successWin || evaluate(successCondition, rollResult);
        }
    }

    /// <summary>
    /// A missing condition or roll counts as passed.
    /// </summary>
    private bool evaluate(DiceRollCondition condition, DiceSidesSet rollResult)
    {
        if (condition == null || rollResult == null)
        {
            return true;
        }


        return condition.evaluate(rollResult);
    }

    /// <summary>
    /// Returns 0 when there is no condition; getResultMatch follows the same rule.
    /// </summary>
    private int getResultShort(DiceRollCondition condition)
    {
        if (condition == null)
        {
            return 0;
        }

        return condition.resultShort;
    }

    private int getResultMatch(DiceRollCondition condition)
    {
        if (condition == null)
        {
            return 0;
        }

        return condition.resultMatch;
    }

    /// <summary>
    /// Records the attack result. After a win the callback is detached, so later evaluations of
    /// that condition no longer set attackWin back to false. The defence, magic and success
    /// handlers follow the same rule.
    /// </summary>
    private void onEvaluateAttack(bool result)
    {
        if (result)
        {
            attackCondition.onEvaluate = null;
        }
        attackWin = result;
    }

    private void onEvaluateDefense(bool result)
    {
        if (result)
        {
            defenseCondition.onEvaluate = null;
        }
        defenseWin = result;
    }

    private void onEvaluateMagic(bool result)
    {
        if (result)
        {
            magicCondition.onEvaluate = null;
        }

        magicWin = result;
    }

    private void onEvaluateSucces(bool result)
    {
        if (result)
        {
            successCondition.onEvaluate = null;
        }

        successWin = result;
    }

    /// <summary>
    /// A missing condition counts as won at once; otherwise the callback is attached and the
    /// condition is evaluated against the roll.
    /// </summary>
    private void BindCondtion(DiceSidesSet rollResult, DiceRollCondition condition, Action<bool> onEvaluate)
    {
        if (condition == null)
        {
            onEvaluate(true);
        }
        else
        {
            condition.onEvaluate = onEvaluate;
            condition.evaluate(rollResult);
        }
    }

    /// <summary>
    /// Returns the first die matching the side, by default only among dice not yet used; returns
    /// null for a null side.
    /// </summary>
    public RollItem Find(GenericDiceSide ds, bool onlyAvaiable = true)
    {
        if (ds == null)
        {
            return null;
        }

        return currentRollResultItems.Find((obj) => obj.ds.matchWith(ds, true) && (!onlyAvaiable || obj.available));
    }

    /// <summary>
    /// Returns null rather than an empty list for a null side; Count turns that into 0.
    /// </summary>
    public List<RollItem> FindAll(GenericDiceSide ds, bool onlyAvaialbe = true)
    {
        if (ds == null)
        {
            return null;
        }

        return currentRollResultItems.FindAll((obj) => obj.ds.matchWith(ds, true) && (!onlyAvaialbe || obj.available));
    }

    public int Count(GenericDiceSide ds, bool onlyAvaialbe = true)
    {
        var diceCards = FindAll(ds, onlyAvaialbe);
        return diceCards == null ? 0 : diceCards.Count;
    }

    /// <summary>
    /// Battle Action (battle 2 enemy Decks).
    /// </summary>
    /// <param name="rollResult">result for roll (sword, sheld, magic), aka dice result</param>
    /// <param name="attack">condition for attack part of battle (sword + magic)</param>
    /// <param name="defense">condition for defend part of battle (sheld + magic)</param>
    /// <param name="magic">condition for whole roll</param>
    /// <param name="onDone">call when all done</param>
    public void onBattleRollResult(DiceSidesSet rollResult, DiceRollCondition attack, DiceRollCondition defense, DiceRollCondition magic, Action<DiceSidesSet> onDone)
    {
        // Stored before binding, so the callbacks and later evaluations see this roll's
        // conditions.
        attackCondition = attack;
        defenseCondition = defense;
        magicCondition = magic;

        BindCondtion(rollResult, attackCondition, onEvaluateAttack);
        BindCondtion(rollResult, defenseCondition, onEvaluateDefense);
        BindCondtion(rollResult, magicCondition, onEvaluateMagic);

        onRollResult(rollResult, onDone);
    }

    /// <summary>
    /// Roll dice by check of adventure card (quest type challenge),  equals to roll for danger
    /// </summary>
    /// <param name="rollResult">result for roll (sword, sheld, magic), aka dice result</param>
    /// <param name="condition">condition for roll (sword, sheld, magic), this roll type works with sum any of dice result of sword, sheld, magic.</param>
    /// <param name="onDone">call when all done</param>
    public void onSuccessRollResult(DiceSidesSet rollResult, DiceRollCondition condition, Action<DiceSidesSet> onDone)
    {
        // A non-null condition here makes isBattleRoll false for this roll.
        successCondition = condition;
        BindCondtion(rollResult, successCondition, onEvaluateSucces);

        onRollResult(rollResult, onDone);
    }

    /// <summary>
    /// The reroll may be skipped when the roll already wins or when no empty die is among the
    /// options.
    /// </summary>
    private bool valideateSkipReroll(List<RollItem> reRollOptions)
    {
        return isWin || reRollOptions.Find(obj => obj.ds.matchWith(new EmptyDiceSide(DiceController.Mode.NONE), true)) == null;
    }

    /// <summary>
    /// Picks one die to reroll, taking an empty die first. Otherwise a required pick is a random
    /// option. An optional pick is a sword while the attack's resultAbove exceeds the swords
    /// already picked, else a shield by the same rule with the defence condition, else null.
    /// Example: resultAbove 2 allows two optional swords.
    /// </summary>
    private RollItem FindDiceToReroll(List<RollItem> reRollOptions, bool optional = false)
    {
        if (reRollOptions.Count == 0)
        {
            return null;
        }

        var item = reRollOptions.Find(obj => obj.ds.matchWith(new EmptyDiceSide(DiceController.Mode.NONE), true));

        if (item == null)
        {
            if (optional)
            {
                if (attackCondition != null && attackCondition.resultAbove - swordsToReroll > 0)
                {
                    item = reRollOptions.Find(obj => obj.ds.matchWith(new SwordDiceSide(DiceController.Mode.NONE), true));
                    swordsToReroll++;
                }
                else if (defenseCondition != null && defenseCondition.resultAbove - shieldsToReroll > 0)
                {
                    item = reRollOptions.Find(obj => obj.ds.matchWith(new ShieldDiceSide(DiceController.Mode.NONE), true));
                    shieldsToReroll++;
                }
            }
            else
            {
                item = reRollOptions[UnityEngine.Random.Range(0, reRollOptions.Count)];
            }
        }

        return item;
    }

    /// <summary>
    /// Returns all options when there are no more than minAmount. Otherwise the first minAmount
    /// picks are required and later ones optional, stopping at the first null; each chosen item is
    /// removed from the given list.
    /// </summary>
    private List<RollItem> FindAllDiceToReroll(int minAmount, List<RollItem> reRollOptions)
    {
        if (reRollOptions.Count <= minAmount)
        {
            return reRollOptions;
        }

        var resultReceprion = new List<RollItem>();
        while (reRollOptions.Count > 0)
        {
            var rollItem = FindDiceToReroll(reRollOptions, resultReceprion.Count >= minAmount);
            if (rollItem != null)
            {
                resultReceprion.Add(rollItem);
                reRollOptions.Remove(rollItem);
            }
            else
            {
                break;
            }
        }

        return resultReceprion;
    }

    /// <summary>
    /// Runs a requested reroll on the current roll, using as options the dice whose type overlaps
    /// reRollableDices. With amount 0 and orMore, the reroll is skipped when valideateSkipReroll
    /// allows it. Otherwise every die starts in notAssignedToReRoll, and chosen dice are removed
    /// from it while their types are OR-ed into the mode of a ReRollCommand. Dice left in the list
    /// are carried into the new result by onReRollResult.
    /// </summary>
    private void execReRoll(DiceController.Mode reRollableDices, int amount, bool orMore)
    {
        onReRollAction = null;
        notAssignedToReRoll.Clear();
        this.isReRoll = true;

        swordsToReroll = 0;
        shieldsToReroll = 0;

        // A completion scheduled by an earlier end-roll command must not fire while the reroll is
        // pending.
        CancelInvoke("CompleteRoll");

        var rerollOptions = currentRollResultItems.FindAll(obj => (obj.ds.diceType & reRollableDices) != 0);
        if (amount == 0 && orMore && valideateSkipReroll(rerollOptions))
        {
            onReRollResult(currentRollResult);
            return;
        }

        notAssignedToReRoll.AddRange(currentRollResult.diceSet);

        var mode = DiceController.Mode.NONE;

        var chosenRerollOptions = new List<RollItem>();
        if (orMore)
        {
            chosenRerollOptions = FindAllDiceToReroll(amount, rerollOptions);
        }
        else
        {
            // Exactly amount dice are wanted; when there are no more options than that, all of
            // them are taken.
            if (rerollOptions.Count <= amount)
            {
                chosenRerollOptions = rerollOptions;
            }
            else
            {
                while (chosenRerollOptions.Count < amount)
                {
                    var rollItem = FindDiceToReroll(rerollOptions);
                    if (rollItem != null)
                    {
                        chosenRerollOptions.Add(rollItem);
                        rerollOptions.Remove(rollItem);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        if (chosenRerollOptions.Count > 0)
        {
            foreach (var item in chosenRerollOptions)
            {
                var cur = item.ds.diceType;
                notAssignedToReRoll.Remove(item.ds);

                if (mode == DiceController.Mode.NONE)
                {
                    mode = cur;
                }
                else
                {
                    mode |= cur;
                }
            }

            var command = new ReRollCommand(mode);
            CommandDispatcher.Get.InsertCommand(command);

        }
        else
        {
            // Nothing was chosen, so the current roll is treated as the reroll result.
            notAssignedToReRoll.Clear();
            onReRollResult(currentRollResult);
        }
    }

    /// <summary>
    /// Stores the reroll request. When no roll is present yet, it runs from onRollResult as soon as
    /// the roll arrives.
    /// </summary>
    public void onReRoll(DiceController.Mode reRollableDices, int amount, bool orMore = false)
    {
        onReRollAction = () => execReRoll(reRollableDices, amount, orMore);

        if (hasRollResult)
        {
            onReRollAction();
        }
    }

    /// <summary>
    /// Finishes a reroll: kept dice are queued for merging, and the new roll plus the kept dice
    /// becomes the current roll. Roll-start triggers are then dispatched, followed by an end-roll
    /// command that marks the roll ready to end.
    /// </summary>
    public void onReRollResult(DiceSidesSet rollResult)
    {
        // Cleared before SetRollResult, so in a battle the rerolled dice are split into elementary
        // sides like those of a first roll.
        isReRoll = false;

        AddBeforeRollResult(notAssignedToReRoll);
        notAssignedToReRoll.Clear();

        SetRollResult(rollResult);

        var command = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollResultStart, getEndRollCommand(true));
        CommandDispatcher.Get.InsertCommand(command);
    }

    /// <summary>
    /// Appends the carried dice to the given set, which changes the caller's set, then rebuilds the
    /// current roll and its items. currentRollResult is assigned before the loop, so isBattleRoll
    /// already sees a roll in progress. In a battle with isReRoll false, each die is split into its
    /// elementary sides.
    /// </summary>
    private void SetRollResult(DiceSidesSet rollResult)
    {
        rollResult.diceSet.AddRange(beforeRollReults);

        currentRollResult = new DiceSidesSet();
        beforeRollReults.Clear();
        currentRollResultItems.Clear();
        foreach (GenericDiceSide ds in rollResult.diceSet)
        {
            if (isBattleRoll && !isReRoll)
            {
                foreach (GenericDiceSide ss in ds.getElementar())
                {
                    AddRollResult(ss);
                }
            }
            else
            {
                AddRollResult(ds);
            }
        }
    }

    /// <summary>
    /// Entry point for a new roll. It resets the carry-over list, stores the roll and its
    /// completion callback, then either runs a pending reroll or dispatches roll-start triggers
    /// followed by the end-roll command.
    /// </summary>
    private void onRollResult(DiceSidesSet rollResult, Action<DiceSidesSet> onDone = null)
    {
        notAssignedToReRoll.Clear();
        SetRollResult(rollResult);

        this.onRoleDone = onDone;

        if (onReRollAction != null)
        {
            onReRollAction();
        }
        else
        {
            var command = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollResultStart, getEndRollCommand(true));
            CommandDispatcher.Get.InsertCommand(command);
        }
    }

    /// <summary>
    /// Cancels any scheduled completion immediately and returns a command that, when run, schedules
    /// CompleteRoll one second later if the roll has been marked ready to end. Only commands
    /// created with setEnd true set that mark, so the commands built by getAiTriggerCommands
    /// complete the roll only once such a command has run.
    /// </summary>
    private Command getEndRollCommand(bool setEnd, Command next = null)
    {
        CancelInvoke("CompleteRoll");
        return new DelegateCommand(delegate
        {
            if (setEnd)
            {
                readyToEnd = true;
            }
            
            if (readyToEnd)
            {
                // Invoke calls the method by name after a delay in seconds; CancelInvoke with the
                // same name drops the call again.
                Invoke("CompleteRoll", 1);
            }
        }, next);
    }

    /// <summary>
    /// Ends the roll. It applies a final dodge conversion without the XP test and hands the result
    /// to the stored callback. It then clears all roll state, the used roll card ids, the
    /// conditions and the per-roll potion lock.
    /// </summary>
    private void CompleteRoll()
    {
        EvaluateDodge(false, false);

        if (this.onRoleDone != null)
        {
            this.onRoleDone(currentRollResult);
        }

        this.onReRollAction = null;
        this.isReRoll = false;
        this.readyToEnd = false;
        this.onRoleDone = null;
        this.currentRollResultItems.Clear();
        this.usedCardRollIds.Clear();
        this.currentRollResult = null;
        attackCondition = null;
        defenseCondition = null;
        magicCondition = null;
        successCondition = null;
        RollDiceController.Get.potionLockPerRoll = RollDiceController.PotionLockType.NONE;
    }

    /// <summary>
    /// Each new die is added to the set, gets an available item and starts out as not assigned to a
    /// reroll.
    /// </summary>
    public void AddRollResult(GenericDiceSide ds)
    {
        currentRollResult.diceSet.Add(ds);
        currentRollResultItems.Add(new RollItem(ds));
        notAssignedToReRoll.Add(ds);
    }

    public void AddBeforeRollResult(List<GenericDiceSide> list)
    {
        beforeRollReults.AddRange(list);
    }

    /// <summary>
    /// Consumes a die: marks its item used and removes the side from the roll and from the
    /// carry-over list.
    /// </summary>
    public void Use(RollItem item)
    {
        item.Use();
        currentRollResult.diceSet.Remove(item.ds);
        notAssignedToReRoll.Remove(item.ds);
    }

    /// <summary>
    /// Tries the dodge conversion only during a battle roll that is not won and whose defence is
    /// not won. In addition, the attack must be unwon, or the attack must have resultAbove above 0,
    /// or the defence must be short by exactly 1.
    /// </summary>
    private bool EvaluateDodge(bool testXP = true, bool onlyEvaluate = false)
    {

        return isBattleRoll && !isWin && !defenseWin 
            && ((!attackWin || ((attackCondition != null && attackCondition.resultAbove > 0) || (defenseCondition != null && defenseCondition.resultShort == 1))) 
            && UseDodge(testXP, onlyEvaluate));
    }

    /// <summary>
    /// Turns an available dodge plus an available sword into a shield of the sword's character
    /// type. With testXP, it declines when the XP inventory holds a usable card with negative dodge
    /// meta and shield above 1. With onlyEvaluate, it only reports whether the conversion is
    /// possible. Example: dodge, sword, empty becomes empty, shield.
    /// </summary>
    private bool UseDodge(bool testXP = true, bool onlyEvaluate = false)
    {
        var isDodge = Find(RollItem.dodge);
        if (isBattleRoll && isDodge != null)
        {
            if (testXP)
            {
                var evalute = character.inventoryXP.GetModel().FindAll(card => card.aiMeta.dodge < 0 && card.aiMeta.shield > 1 && (!card.chargeable || card.IsCharge)); 
                if (evalute.Any())
                {
                    return false;
                }
            }


            var isSword = this.Find(RollItem.sword);
            if (isSword != null)
            {
                if (!onlyEvaluate)
                {
                    Use(isDodge);
                    Use(isSword);
                    AddRollResult(new ShieldDiceSide(isSword.ds.characterType, DiceController.Mode.NONE));
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Nothing runs directly while a roll is in progress. Roll triggers of cards with AI meta are
    /// queued once per task parent while the roll isn't won, and the scheduled completion is
    /// cancelled so getAiTriggerCommands can weigh them. Outside a roll, quest triggers follow
    /// shouldUseTrigeredQuest and others follow shouldUseTrigeredCard, and nothing runs once the
    /// quest goal is complete.
    /// </summary>
    public bool shouldExecuteTrigger(TaskDispatcher.Trigger trigger, TaskDispatcher.Trigger.Event triggerEvent)
    {
        if (GameStateController.Get.quitGame)
        {
            return false;
        }

        if (this.hasRollResult)
        {
            if ((triggerEvent & TaskDispatcher.Trigger.Event.AnyRoll) != 0 && !isWin && trigger.taskParent.getParentCard().isAIMeta)
            {
                if (!this.triggersQueue.Exists(obj => obj.taskParent.id == trigger.taskParent.id))
                {
                    this.triggersQueue.Add(trigger);
                }

                CancelInvoke("CompleteRoll");
            }

            return false;
        }

        var isQuest = trigger.taskParent.getParentCard().isQuest();

        bool shoudl = this.character != null && !this.character.questGoalComplete && ((isQuest && shouldUseTrigeredQuest(trigger)) || (!isQuest && shouldUseTrigeredCard(trigger.taskParent.getParentCard())));

        return shoudl;
    }

    /// <summary>
    /// In rush mode, a quest trigger is allowed when its goal is the main goal, or when it doesn't
    /// overdraw any resource kind it shares with the main goal. Example: if both need combat lead 2
    /// and the character holds 3, then 3 &lt; 4 and the trigger is refused.
    /// </summary>
    protected virtual bool shouldUseTrigeredQuest(TaskDispatcher.Trigger trigger)
    {
        if (isRushQuests)
        {
            List<Goal> goals = goalDispatcher.getGoals();
            Goal main = goalDispatcher.main;
            Goal current = goals.Find(g => g.taskParent == trigger.taskParent);

            if (current == null)
            {
                // With no bound goal for this trigger, a goal is built from its condition for this
                // check only and is never bound.
                ProcessConditionGoal(trigger.condition, ref current); // not a valid goal, when we alredy complete it, but trigger still wate from registration.
            }

            var isGoalValid = current != null && main != null && (current == main || (!(current.isCombatType && main.isCombatType && character.lead.combatLead < (current.lead.combatLead + main.lead.combatLead))
                && !(current.isMagicType && main.isMagicType && character.lead.magicLead < (current.lead.magicLead + main.lead.magicLead))
                && !(current.isDiplomacyType && main.isDiplomacyType && character.lead.diplomacyLead < (current.lead.diplomacyLead + main.lead.diplomacyLead))
                && !(current.isGoldType && main.isGoldType && character.gold < (current.gold + main.gold))));

            // After game over with the quest goal not complete, a refused trigger runs anyway
            // unless the main goal can be finished instead. That requires its resources to match,
            // the move to be unused and its location to be within two steps.
            if (!isGoalValid && GameStateController.Get.gameOver && !character.questGoalComplete)
            {
                var shouldCompeteCurrent = main != null && main.matchResources
                    && !character.characterActions.isMoveUsed() && isRechableCurrentGoalLocation(main);

                return !shouldCompeteCurrent;
            }

            return isGoalValid;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// GFC_16 is skipped when needGold and shouldTradeResources agree, whether both are true or
    /// both are false.
    /// </summary>
    protected virtual bool shouldUseTrigeredCard(Card card)
    {
        if (card.id == "GFC_16" && needGold() == shouldTradeResources())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A reusable card with a charge above 1 counts once per charge; every other card counts once.
    /// Example: charge 3 and not once gives 3.
    /// </summary>
    private int calculatePosibleUse(Card card)
    {
        int posibleUse;
        if (!card.aiMeta.once && card.ChargeValue > 1)
        {
            posibleUse = card.ChargeValue;
        }
        else
        {
            posibleUse = 1;
        }

        return posibleUse;
    }

    /// <summary>
    /// Multiplier for a card's dice contribution: 1 without diceForeach, the attack or defence
    /// resultMatch for sword or shield, and 0 for any other value.
    /// </summary>
    private int calculateDiceForEachMultiplayer(string diceType)
    {
        if (string.IsNullOrEmpty(diceType))
        {
            return 1;
        }

        switch (diceType)
        {
            case "sword": return getResultMatch(attackCondition);
            case "shield": return getResultMatch(defenseCondition);
            default:
                return 0;
        }
    }

    private void resetDiceConsumable()
    {
    }

    private bool updateDiceConsumable(AiMeta ai)
    {
        return true;
    }

    /// <summary>
    /// Builds the command chain that follows the roll-start triggers. With queued triggers, it
    /// first tries a dodge. If the roll is still lost, it looks for one trigger per unwon part
    /// whose total contribution covers that part's shortfall, and for a reroll trigger when some
    /// part has none and an empty die is left. One candidate is chosen at random, and the queue is
    /// always cleared.
    /// </summary>
    public Command getAiTriggerCommands(Command next, TaskDispatcher dispatcher)
    {
        if (GameStateController.Get.quitGame)
        {
            return null;
        }

        List<TaskDispatcher.Trigger> triggersWinnedRace = new List<TaskDispatcher.Trigger>();
        // The select flags are reset on every call and set only for candidates whose card has
        // diceSelect.
        this.selectSword = false;
        this.selectShield = false;
        this.selectSpecial = false;

        if (this.triggersQueue.Count > 0)
        {
            this.EvaluateDodge();

            if (!this.character.questGoalComplete && hasRollResult && !isWin)
            {
                List<TaskDispatcher.Trigger> additionsTriggersWinnedRace = new List<TaskDispatcher.Trigger>();

                TaskDispatcher.Trigger middleSword = null;
                if (!this.attackWin)
                {
                    this.resetDiceConsumable();
                    // Sword triggers are ordered by regularWound ascending, then by contribution
                    // descending; the first one is the candidate.
                    var triggerSwords = triggersQueue.FindAll(obj => obj.taskParent.getParentCard().aiMeta.sword > 0).OrderBy(obj => obj.taskParent.getParentCard().aiMeta.regularWound).ThenByDescending(obj =>
                    {
                        var aiMeta = obj.taskParent.getParentCard().aiMeta;
                        return aiMeta.sword * calculateDiceForEachMultiplayer(aiMeta.diceForeach);
                    }).ToList();

                    if (triggerSwords != null && triggerSwords.Count > 0)
                    {
                        // The sum counts every sword trigger, each multiplied by its possible
                        // uses, and the candidate is kept when the sum reaches the attack's
                        // resultShort. Example: a shortfall of 2 with one card of sword 1 and
                        // charge 3 gives 3, which is enough.
                        int sum = 0;
                        foreach (var item in triggerSwords)
                        {
                            var parentCard = item.taskParent.getParentCard();
                            var aiMeta = parentCard.aiMeta;

                            if (updateDiceConsumable(aiMeta))
                            {
                                var posibleUse = this.calculatePosibleUse(parentCard);
                                for (int i = 0; i < posibleUse; i++)
                                {
                                    sum += aiMeta.sword * calculateDiceForEachMultiplayer(aiMeta.diceForeach);
                                }
                            }
                        }

                        if (sum >= getResultShort(attackCondition))
                        {
                            middleSword = triggerSwords[0];
                            if (middleSword.taskParent.getParentCard().aiMeta.diceSelect)
                            {
                                selectSword = true;
                            }
                        }
                    }
                }

                TaskDispatcher.Trigger middleShield = null;
                if (!this.defenseWin)
                {
                    this.resetDiceConsumable();
                    // Shield candidates are ordered by contribution only; the sum rule is the same
                    // as for swords, measured against the defence shortfall.
                    var triggerShilds = triggersQueue.FindAll(obj => obj.taskParent.getParentCard().aiMeta.shield > 0).OrderByDescending(obj =>
                    {
                        var aiMeta = obj.taskParent.getParentCard().aiMeta;
                        return aiMeta.shield * calculateDiceForEachMultiplayer(aiMeta.diceForeach);
                    }).ToList();

                    if (triggerShilds != null && triggerShilds.Count > 0)
                    {
                        int sum = 0;
                        foreach (var item in triggerShilds)
                        {
                            var parentCard = item.taskParent.getParentCard();
                            var aiMeta = parentCard.aiMeta;

                            if (updateDiceConsumable(aiMeta))
                            {
                                var posibleUse = this.calculatePosibleUse(parentCard);
                                for (int i = 0; i < posibleUse; i++)
                                {
                                    sum += aiMeta.shield * calculateDiceForEachMultiplayer(aiMeta.diceForeach);
                                }
                            }
                        }

                        if (sum >= getResultShort(defenseCondition))
                        {
                            middleShield = triggerShilds[0];
                            if (middleShield.taskParent.getParentCard().aiMeta.diceSelect)
                            {
                                selectShield = true;
                            }
                        }
                    }
                } 

                TaskDispatcher.Trigger middleMagic = null;
                if (!this.magicWin)
                {
                    this.resetDiceConsumable();
                    // Special triggers follow the shield rule, measured against the magic
                    // condition.
                    var triggerMagic = triggersQueue.FindAll(obj => obj.taskParent.getParentCard().aiMeta.special > 0).OrderByDescending(obj =>
                    {
                        var aiMeta = obj.taskParent.getParentCard().aiMeta;
                        return aiMeta.special * calculateDiceForEachMultiplayer(aiMeta.diceForeach);
                    }).ToList();

                    if (triggerMagic != null && triggerMagic.Count > 0)
                    {
                        int sum = 0;
                        foreach (var item in triggerMagic)
                        {
                            var parentCard = item.taskParent.getParentCard();
                            var aiMeta = parentCard.aiMeta;

                            if (updateDiceConsumable(aiMeta))
                            {
                                var posibleUse = this.calculatePosibleUse(parentCard);
                                for (int i = 0; i < posibleUse; i++)
                                {
                                    sum += aiMeta.special * calculateDiceForEachMultiplayer(aiMeta.diceForeach);
                                }
                            }
                        }

                        if (sum >= getResultShort(magicCondition))
                        {
                            middleMagic = triggerMagic[0];
                            if (middleMagic.taskParent.getParentCard().aiMeta.diceSelect)
                            {
                                selectSpecial = true;
                            }
                        }
                    }
                }

                TaskDispatcher.Trigger middleReroll = null;
                // A bust means some unwon part has no candidate. In that case the first reroll
                // trigger is used, provided an unused empty die exists.
                bool isBust = (!magicWin && middleMagic == null) || (!defenseWin && middleShield == null) || (!attackWin && middleSword == null);
                if (isBust)
                {
                    this.resetDiceConsumable();
                    var triggersReroll = this.triggersQueue.FindAll(obj => obj.taskParent.getParentCard().aiMeta.reroll != AiMeta.ReRoll.NONE);
                    if (triggersReroll != null && triggersReroll.Count > 0 && Find(RollItem.empty) != null)
                    {
                        middleReroll = triggersReroll[0];
                    }
                }

                if (middleReroll != null)
                {
                    additionsTriggersWinnedRace.Add(middleReroll);
                }

                if (middleMagic != null)
                {
                    additionsTriggersWinnedRace.Add(middleMagic);
                }

                if (middleShield != null)
                {
                    additionsTriggersWinnedRace.Add(middleShield);
                }

                if (middleSword != null)
                {
                    additionsTriggersWinnedRace.Add(middleSword);
                }

                if (additionsTriggersWinnedRace.Count > 0)
                {
                    // Shuffling and then taking a random index picks each candidate with equal
                    // chance.
                    additionsTriggersWinnedRace.Shuffle();
                    triggersWinnedRace.Add(additionsTriggersWinnedRace[UnityEngine.Random.Range(0, additionsTriggersWinnedRace.Count)]);
                }
            }

            this.triggersQueue.Clear();
        }

        if (triggersWinnedRace.Count > 0)                
        {
            // executeTrigger receives the roll-place dispatch, with its end-roll command, as the
            // next step; that end-roll command doesn't mark the roll ready itself.
            next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.RollResultPlace, getEndRollCommand(false, next));
            foreach (var item in triggersWinnedRace)
            {
                next = dispatcher.executeTrigger(item, next, false);
            }
        }
        else
        {
            // With no winner, only the end-roll command precedes the given next command.
            next = getEndRollCommand(false, next);
        }

        return next;
    }
}
