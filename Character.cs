/*
 * Holds one player's character state for a board game: resources, quest progress, mode flags,
 * inventory decks and the tasks bound from its cards. Setters clamp values at zero and raise
 * change events only when a value really changes. Reset returns everything to its starting state
 * and rebuilds the per-game helpers. Cards bound into the inventory register their tasks with a
 * TaskDispatcher. On each game event, the dispatcher turns the matching triggers into a chain of
 * commands that runs, activates or hands the tasks to the AI.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public abstract class Character : MonoBehaviour, ICharacterModel {
    /// <summary>
    /// The values are separate bits, so ALL (15) equals GERALT|TRISS|YARPEN|DANDELION and NONE is
    /// the empty set.
    /// </summary>
    public enum Type {
        GERALT=1,
        TRISS=2,
        YARPEN=4,
        DANDELION=8,
        ALL=15,
        NONE = 0
    }

    /// <summary>
    /// Modes combine as bits. The is...Mode helpers below test single bits, so a value such as
    /// AI|Auto (20) counts as both AI and Auto.
    /// </summary>
    [Flags]
    public enum PlayerMode {
        Unknown = 0,
        Local = 1,
        Remote = 2,
        AI = 4,
        Disabled = 8,
		Auto = 16,

        /// <summary>
        /// These are aliases rather than extra bits. Passive is Remote|AI (6), the mask that
        /// isInteractiveMode checks against.
        /// </summary>
        Interactive = Local,
        Passive = Remote | AI
	}

	public enum ObsticlePhase
    {
        PENDING,
        READY,
        INPROGESS,
        DONE
    }

    public abstract Type  characterType { get; }
    public abstract string SpecialActionLabelKey { get; }
    public abstract string SpecialActionIconName { get; }
    public abstract bool isSpecialActionPossible { get; }
    
    public string avatarName { get { return DynamicLocalization.instance.Get(avatarNameKey);}}
    public abstract string avatarNameKey{ get;} 
    /// <summary>
    /// Takes the first space-separated word of the localized name, so a two-word name yields only
    /// its first word.
    /// </summary>
    public string avatarNameShort { get { return avatarName.Split(' ').FirstOrDefault(); }}
    public abstract string avatarIcon{ get;} 
    
    	
	/// <summary>
	/// -1 is the value that Reset restores before a turn order is assigned.
	/// </summary>
	private int _orderIndex = -1;    

    public int orderIndex
    {
        get { return _orderIndex; }
        set { _orderIndex = value; }
    }

    public UIAnimatedToogle characterInfoPanel;
    public GameObject figurine;
	public abstract CharacterAI getAI();
	
	public Color color;
	public string backgroundSprite;
	public bool gameCompletedAsFirst = false;

    private Location _location;

    /// <summary>
    /// Every assignment first copies the old value into lastLocation, even when the new value is
    /// the same location.
    /// </summary>
    public Location location
    {
        get { return _location; }
        set {
            lastLocation = _location;
            _location = value;
        }
    }

	public Location lastLocation {get; set;}

	private int _completedQuests = 0;
    private int _victoryPoints = 0;
    private bool _isInBattle = false;

    /// <summary>
    /// default location
    /// </summary>
    public Location initLocation;

    public int initGold = 0;

    public ObsticlePhase obsticlePhase = ObsticlePhase.PENDING;

    public bool ignoreEnemy = false;
    public bool ignoreFate = false;
    public bool ignoreBadFateOnAction = false;

    /// <summary>
    /// Leaving battle also lifts any dice block set by getBattleDiceBlockCommand by returning
    /// blockedDice to IDLE.
    /// </summary>
    public bool isInBattle
    {
        get { return _isInBattle; }
        set {
            _isInBattle = value;
            if (!value)
            {
                blockedDice = DiceController.Mode.IDLE;
            }
        }
    }

    private int _battleEngaded = 0;
    private int _battleWon = 0;
    private int _gold;

    /// <summary>
    /// Negative values clamp to 0, and onGoldChanged fires only on a real change, with true for a
    /// gain. For example, going from 3 to -2 stores 0 and fires false; setting 0 again fires
    /// nothing.
    /// </summary>
    public int gold
    {
        get { return _gold; }
        set {
            int normalized = Mathf.Max(0, value);
            if (_gold != normalized)
            {
                bool isAdd = normalized > _gold;   
                _gold = normalized;
                if (onGoldChanged != null)
                    onGoldChanged(isAdd);
            }           
        }
    }

    /// <summary>
    /// Clamps at 0 and, on any real change, fires onCompletedQuestChanged (always passing true,
    /// even for a decrease) and notifies GameStateController. Resetting a non-zero count to 0
    /// therefore also calls OnCharacterCompletedQuest.
    /// </summary>
    public int completedQuests
    {
        get { return _completedQuests; }
        set {
            int normalized = Mathf.Max(0, value);
            if (_completedQuests != normalized)
            {
                _completedQuests = normalized;
                if (onCompletedQuestChanged != null)
                    onCompletedQuestChanged(true);
                GameStateController.Get.OnCharacterCompletedQuest(this);                 
            }
        }
    }

    public int timeLimitReachedCounter { get; set; }

    public bool questGoalComplete
    {
        get { return this.completedQuests >= GameStateController.Get.questGoal; }
    }

    /// <summary>
    /// With a quest goal of 3 and 2 completed quests, this is true while questGoalComplete is still
    /// false.
    /// </summary>
    public bool isLastQuest
    {
        get { return this.completedQuests + 1 >= GameStateController.Get.questGoal; }
    }

    private bool _isDelayed = false;

    public bool isDelayed {
        get { return _isDelayed; }
        set {
            _isDelayed = value;
        }
    }

    public int victoryPoints {
        get { return _victoryPoints; }
        set {
            int normalized = Mathf.Max(0, value);
            if (_victoryPoints != normalized)
            {
                bool isAdd = normalized > _victoryPoints;
                _victoryPoints = normalized;
                if (onVictoryPointsChanged != null)
                    onVictoryPointsChanged(isAdd);
            }        
        }
    }

    public int battleWon
    {
        get { return _battleWon; }
        set
        {
            _battleWon = value;
        }
    }

    public int battleEngaded
    {
        get { return _battleEngaded;  }
        set
        {
            _battleEngaded = value;
        }
    }

    //tasks' handling flags
    public bool monitorSetbaks { get; set; }

    public bool discardAllSetbaks { get; set; }

    public bool drawInvestigationForEachDiscardedSetback { get; set; }

    public bool resolveAllDrawn { get; set; }

    public bool ignoreBeforeRoll { get; set; }

    public bool isSupportMatchByRegion { get; set; }

    public int drawAdditionalQuest { get; set; }

    public int drawAdditionalInvestigation { get; set; }

    public int additionalCharge { get; set; }


    public CommandsList enqueuedCommands = new CommandsList();
    /// <summary>
    /// Holds the ids of cards used this turn. Ids are appended without any duplicate check and
    /// cleared only by ResetCardUseInTurn.
    /// </summary>
    private List<string> usedInTurnCardIds = new List<string>();

    public UIDeck GetDeck(Card card)
    {
        return GetDeck(card.type);
    }

    /// <summary>
    /// Returns true when the card's id has already been registered this turn, and false for a card
    /// not yet used.
    /// </summary>
    public bool ValidateCardUseInTurn(Card card)
    {
        return usedInTurnCardIds.Exists(obj => { return obj == card.id; });
    }
    public void RegisterCardUseInTurn(Card card)
    {
        usedInTurnCardIds.Add(card.id);
    }
    public void ResetCardUseInTurn()
    {
        usedInTurnCardIds.Clear();
    }

    public UIDeck inventoryXP;
    public UIDeck inventoryTrail;
    public UIDeck inventoryFate;
    public UIDeck inventoryQuset;
    public UIDeck XPDeck;

    /// <summary>
    /// The checks run in order, so a type that matches several tests goes to the first match:
    /// quest, then Fate, then Trail, then XP.
    /// </summary>
    public virtual UIDeck GetDeck(Card.Type type){
        if (Card.isQuest(type))
        {
            return inventoryQuset;
        }
        if (Card.isType(type, Card.Type.Fate))
        {
            return inventoryFate;
        }
        if (Card.isType(type, Card.Type.Trail))
        {
            return inventoryTrail;
        }
        if (Card.isXP(type))
        {
            return inventoryXP;
        }
        // An unmatched type logs an error and returns null. Callers such as BindCard and
        // GetCardCount call GetModel on the result without checking it.
        UnityEngine.Debug.LogError("GetDeck @ inventory: Unknown type " + type);

        return null;
    }

    public int GetCardCount(string param)
    {
        // Converts the type's name to Card.Type and counts through the overload below.
        return GetCardCount(EnumUtils.Parse<Card.Type>(param).Value);
    }

    /// <summary>
    /// Reads only the top card of the quest inventory. A null or empty param counts both completed
    /// side quests and a finished support quest. For example, 2 side quests plus a DONE support
    /// quest gives 3; "COMPLETE_SIDEQUEST" gives 2; any other string gives 0.
    /// </summary>
    public int GetQuestCount(string param = null)
    {
        int count = 0;
        var quest = inventoryQuset.GetModel().GetTop() as Quest;

        if (string.IsNullOrEmpty(param) || param == "COMPLETE_SIDEQUEST")
        {
            count += quest.CountCompletedSideQuests();        
        }

        if (string.IsNullOrEmpty(param) || param == "COMPLETE_SUPPORTQUEST")
        {
            if (quest.supportQuest.state == TaskPanert.State.DONE)
            {
                count += 1;
            }
        }

        return count;
    }

    /// <summary>
    /// Counts only the cards in the chosen deck whose own type matches, so cards of other types
    /// kept in the same deck are not included.
    /// </summary>
    public int GetCardCount(Card.Type card_type)
    {
        UIDeck deck = GetDeck(card_type);
        List<Card> cards = deck.GetModel().FindAll(delegate(Card item)
        {
            return item.isType(card_type);
        }); 
        return cards.Count;
    }
    #region contractors
    public bool isBeforeMainQuestCompleted
    {
        get { return _isBeforeMainQuestCompleted; }
        set
        {
            _isBeforeMainQuestCompleted = value;
        }
    }

    public bool isMainQuestCompleted    
    {
        get { return _isMainQuestCompleted; }
        set
        {
            _isMainQuestCompleted = value;
        }
    }

    public bool isSideQuestCompleted
    {
        get { return _isSideQuestCompleted; }
        set
        {
            _isSideQuestCompleted = value;
        }
    }

    public bool isSupportQuestCompleted
    {
        get { return _isSupportQuestCompleted; }
        set
        {
            _isSupportQuestCompleted = value;
        }
    }
    #endregion
    
    void Awake()
    {
        // If the figurine has no child named Highlight, highlite stays null and SetHighlite does
        // nothing.
        highlite = figurine.transform.Find("Highlight");
    }

    /// <summary>
    /// Returns the character to its starting state for a new game. Counters go through their
    /// setters, so their change events fire. The dispatcher, wound prevention and action helpers
    /// are replaced with new instances, and the four inventory decks are emptied.
    /// </summary>
    public virtual void Reset()
    {
        NGUITools.SetActive(figurine, !isDisabledMode());
        lead.Reset(true);
        battelInCurrentTurn = false;
        lastBattleLost = false;
        isBreakMoveAction = false;
        isBreakRestAction = false;
        isBreakSpecialAction = false;
        isGoodFateCardBlock = false;

        isBeforeMainQuestCompleted = false;
        isMainQuestCompleted = false;
        isSideQuestCompleted = false;
        isSupportQuestCompleted = false;

        isSupportMatchByRegion = false;

        ignoreBeforeRoll = false;
        resolveAllDrawn = false;
        discardAllSetbaks = false;
        drawInvestigationForEachDiscardedSetback = false;
        monitorSetbaks = false;

        drawAdditionalQuest = 0;
        drawAdditionalInvestigation = 0;
        additionalCharge = 0;

        disconnected = false;
        lastDiscardedCardType = Card.Type.Unknown;
        drawCardTypeBlock = String.Empty;
        lastDeckTypeDrawed = String.Empty;
        orderIndex = -1;
        gameCompletedAsFirst = false;
        timeLimitReachedCounter = 0;
        completedQuests = 0;
        victoryPoints = 0;
        battleWon = 0;
        battleEngaded = 0;
        isDelayed = false;

        obsticlePhase = ObsticlePhase.PENDING;

        ignoreEnemy = false;
        ignoreFate = false;
        ignoreBadFateOnAction = false;
        isInBattle = false;

        preventWound = new PreventWound();
        cardDispatcher = new TaskDispatcher();
        // Only YARPEN builds its actions with the flag set to true.
        characterActions = new CharacterActions(this.characterType == Type.YARPEN);
        enqueuedCommands.Clear();     


        ResetDeck(inventoryXP);
        ResetDeck(inventoryTrail);
        ResetDeck(inventoryFate);
        ResetDeck(inventoryQuset);

        //gotta reset it when deck is reseted

        getAI().Reset();

        // The move slot is released at the old location before location is reassigned, while
        // _location still points there.
        if (location != null)
        {
            location.ResetMoveSlotForCharacter(this);
        }

        // The setter would put the pre-reset location into lastLocation, so lastLocation is
        // overwritten straight after.
        location = initLocation;
        lastLocation = initLocation;

        // Writes the field directly, skipping the clamp and onGoldChanged, so no gold event fires
        // during Reset.
        _gold = initGold;

        // Before the first Start call, Unity's own Start places the figurine. After that, Reset
        // calls Start itself to place the character at initLocation again.
        if (!started)
        {
            return;
        }
        Start();
    }
    
	/// <summary>
	/// A deck with no model is skipped. Unless onlyReset is set, each card is unbound from this
	/// character and removed through the game-wide deck for its type before the UI deck is reset.
	/// </summary>
	protected void ResetDeck(UIDeck uideck, bool onlyReset = false)
	{
		Deck deck = uideck.GetModel();
		if (deck == null)
		{
			return;
		}

		if (!onlyReset)
		{		
			// Loops over a copy, so the loop is not affected if UnBindCard or KillCard change the
			// deck's contents.
			var cachedCards = new List<Card>(deck.GetAll());
			foreach (Card card in cachedCards)
			{
	            UnBindCard(card);
	            UIDeck uiDeck = GameStateController.Get.GetDeck(card.type);
	            uiDeck.KillCard(card, false);
			}
		}        

		uideck.Reset();
	}

    /// <summary>
    /// A disabled character is never placed on the board, but started is still set so that later
    /// Resets call Start.
    /// </summary>
    private void Start()
    {
        if (!isDisabledMode())
        {
            location.PlaceCharacterInLocation(this);
        }
        started = true;
    }

	public event Action<bool> onCompletedQuestChanged;
    public event Action<bool> onVictoryPointsChanged;
    public event Action<bool> onGoldChanged;
	public event Action<bool> onCombatLeadChanged;
	public event Action<bool> onMagicLeadChanged;
	public event Action<bool> onDiplomacyLeadChanged;
	public event Action<bool> onCombatEvidenceChanged;
	public event Action<bool> onMagicEvidenceChanged;
	public event Action<bool> onDiplomacyEvidenceChanged;
    public Action<Card> onBindCard;
    public Action<bool> onSupportActiveChange;


    private void OnCombatEvidenceChanged(bool isAdd)
    {
        if (onCombatEvidenceChanged != null)
            onCombatEvidenceChanged(isAdd);
    }

  
    private void OnMagicEvidenceChanged(bool isAdd)
    {
        if (onMagicEvidenceChanged != null)
            onMagicEvidenceChanged(isAdd);
    }

    private void OnDiplomacyEvidenceChanged(bool isAdd)
    {
        if (onDiplomacyEvidenceChanged != null)
            onDiplomacyEvidenceChanged(isAdd);
    }

	private void OnCombatLeadChanged(bool isAdd){
		if (onCombatLeadChanged != null) {
			onCombatLeadChanged(isAdd);
		}
	}
    
  
	private void OnMagicLeadChanged(bool isAdd){
		if (onMagicLeadChanged != null) {
			onMagicLeadChanged(isAdd);
		}
	}
    
  
	private void OnDiplomacyLeadChanged(bool isAdd){
		if (onDiplomacyLeadChanged != null) {
			onDiplomacyLeadChanged(isAdd);
		}
	}

    /// <summary>
    /// Relays the lead model's six evidence and lead events through this character's own events.
    /// OnDisable removes exactly the same handlers, so a disabled character forwards nothing.
    /// </summary>
    protected virtual  void OnEnable(){
        lead.onCombatEvidenceChanged += OnCombatEvidenceChanged;
        lead.onMagicEvidenceChanged += OnMagicEvidenceChanged;
        lead.onDiplomacyEvidenceChanged += OnDiplomacyEvidenceChanged;
        
        lead.onCombatLeadChanged += OnCombatLeadChanged;
        lead.onMagicLeadChanged += OnMagicLeadChanged;
        lead.onDiplomacyLeadChanged += OnDiplomacyLeadChanged;
    }

    protected virtual void OnDisable(){
        lead.onCombatEvidenceChanged -= OnCombatEvidenceChanged;
        lead.onMagicEvidenceChanged -= OnMagicEvidenceChanged;
        lead.onDiplomacyEvidenceChanged -= OnDiplomacyEvidenceChanged;
        
        lead.onCombatLeadChanged -= OnCombatLeadChanged;
        lead.onMagicLeadChanged -= OnMagicLeadChanged;
        lead.onDiplomacyLeadChanged -= OnDiplomacyLeadChanged;
    }

    /// <summary>
    /// True when neither the Remote nor the AI bit is set. Local|Auto (17) &amp; 6 = 0 gives true,
    /// AI|Auto (20) &amp; 6 = 4 gives false, and Unknown or Disabled alone also give true.
    /// </summary>
    public bool isInteractiveMode()
    {
        return (playerMode & PlayerMode.Passive) == 0;
    }

    public bool anyQuestCompleted()
    {
        return isMainQuestCompleted || isSupportQuestCompleted || isSideQuestCompleted;
    }

    public bool isRemoteMode()
    {
        return (playerMode & PlayerMode.Remote) != 0;
    }
    public bool isAIMode()
    {
        return (playerMode & PlayerMode.AI) != 0;
    }

    public bool isAutoMode()
    {
        return (playerMode & PlayerMode.Auto) != 0;
    }

    public bool isDisabledMode()
    {
        return (playerMode & PlayerMode.Disabled) != 0;
    }
        
    public PlayerMode playerMode;
    public string remoteName;
    public bool disconnected = false;

    private Transform highlite;
    private bool started = false;

    public void SetHighlite(bool isActive)
    {
        if (highlite != null)
            NGUITools.SetActive(highlite.gameObject, isActive);
    }


    public Card.Type lastEnemySlained;

    public QuestType questType;

    public LeadModel lead;
	public CharacterActions characterActions;

    //block parameters
    public DiceController.Mode blockedDice;

    public string drawCardTypeBlock;
    public string lastDeckTypeDrawed;
    public Card.Type lastDiscardedCardType;
    public bool isGoodFateCardBlock = false;
    public bool isBreakMoveAction = false;
    public bool isBreakRestAction = false;
    public bool isBreakSpecialAction = false;

    public bool lastBattleLost = false;
    public bool battelInCurrentTurn = false;

    private bool _isBeforeMainQuestCompleted = false;

    private bool _isMainQuestCompleted = false;

    private bool _isSideQuestCompleted = false;
    private bool _isSupportQuestCompleted = false;

    public TaskDispatcher cardDispatcher = new TaskDispatcher();
    public PreventWound preventWound = new PreventWound();
    public abstract DiceController.Mode DiceMode{get;}

    /// <summary>
    /// Blocks this character's dice mode for the battle and returns a notification about the block,
    /// chained before next. Setting isInBattle to false later lifts the block.
    /// </summary>
    public virtual Command getBattleDiceBlockCommand(Command next = null)
    {
        blockedDice = DiceMode;
        return new NotificationCommand(NotificationSystem.MessageFactory.createMsgDiceBlocked(blockedDice), next);
    }

    public abstract Command getSpecialCommand(Command next = null);

    /// <summary>
    /// The base version records that a battle happened this turn and treats it as lost whenever the
    /// attack failed. The defense and special results are left to overrides.
    /// </summary>
    public virtual void UpdateLastBattleLost(bool isAttackWin, bool isDefenseWin, bool isSpecialWin)
    {
        battelInCurrentTurn = true;
        lastBattleLost = !isAttackWin;
    }

    public int getGold(){
        return gold;
    }

    public LeadModel getLeads(){
        return lead;
    }

    public int getCompletedQuests(){
        return completedQuests;
    }

    public int getVictoryPoints(){
        return victoryPoints;
    }

    public bool getIsDelayed(){
        return isDelayed;
    }

    public abstract QuestType[] getAllowedQuestTypes();

    public abstract DiceSidesSet getCharacterDiceSuccess();

	public CharacterActions getCharacterActions(){
		return characterActions;
	}
	
	public Character.Type getCharacterType()
	{
		return characterType;
	}
	
	public Character.PlayerMode getPlayerMode(){
		return playerMode;
	}
	
	public bool GetIsMarkedAsFirst(){
		return gameCompletedAsFirst;
	}

    private void OnSupportActivityChange(SideQuest supportQuest)
    {
        if (onSupportActiveChange != null)
            onSupportActiveChange(supportQuest.IsActive);
    }

    /// <summary>
    /// False while no quest has been bound, or after its support quest has been unbound.
    /// </summary>
    public bool isSupportActive()
    {
        if (null == supportQuest)
            return false;
        return supportQuest.IsActive;
    }

    public event Action onSupportQuestChanged;
    private SideQuest supportQuest;

    /// <summary>
    /// A card whose id is already in its target deck is ignored, so binding twice neither
    /// duplicates it nor raises events again. A bound quest makes its support quest the current
    /// one, and this character now follows that quest's active-state changes.
    /// </summary>
    public void BindCard(Card card)
    {
        var deck = GetDeck(card);
        if (null == deck.GetModel().FindById(card.id))
        {
            card.Bind(deck.GetModel());
            if (onBindCard != null)
                onBindCard(card);
            if (card.isQuest())
            {
                this.supportQuest = (card as Quest).supportQuest;
                this.supportQuest.onActiveChanged += OnSupportActivityChange;
                if (null != this.onSupportQuestChanged)
                    this.onSupportQuestChanged();
            }
        }
    }


    /// <summary>
    /// Removes the support quest's trigger from every character's dispatcher, not only this one's.
    /// The local supportQuest field is cleared only if it refers to the same quest.
    /// </summary>
    public void UnBindSupport(SupportQuest supportQuest)
    {
        cardDispatcher.UnBind(supportQuest);
        //we gotta unbind event from all player as well, cuz it's too hard to determine who's bound to this event before
        supportQuest.onActiveChanged -= OnSupportActivityChange;
        if (this.supportQuest == supportQuest)
            this.supportQuest = null;

        var otherPlayers = GameStateController.Get.GetOtherCharacters();
        foreach (var character in otherPlayers)
        {
            character.cardDispatcher.UnBind(supportQuest);            
        }

        if (null != this.onSupportQuestChanged)
            this.onSupportQuestChanged();
    }

    /// <summary>
    /// For a quest, this also removes the triggers of each of its side quests and of its support
    /// quest.
    /// </summary>
    public void UnBindCard(Card card)
    {
        cardDispatcher.UnBind(card);
        if (card.isQuest())
        {
            var quest = (card as Quest);
            foreach (var sideQuest in quest.sideQuests)
            {                
                cardDispatcher.UnBind(sideQuest);
            }
            this.UnBindSupport(quest.supportQuest);
        }
    }
}

/// <summary>
/// Keeps one trigger per task and turns matching game events into command chains. Each call wraps
/// the incoming next command, so the chain grows in front of what is already there.
/// </summary>
[SerializeAll]
public class TaskDispatcher
{
    [SerializeAll]
    public class Trigger
	{
		/// <summary>
		/// Each event uses its own bit, so one trigger can listen to several events, and an event
		/// matches a trigger when the two share any bit.
		/// </summary>
		[Flags]
		public enum Event
		{
			None = 0,
			
			Resource = 1 << 0,
			Location = 1 << 1,						
			
			TurnStart = 1 << 2,
			TurnResolve = 1 << 3,
			BattleStart = 1 << 4,
			DrawSetbeck = 1 << 5,
			
			//rolls
			RollStart = 1 << 6,
			RollEnd = 1 << 7,
			RollResultStart = 1 << 22,
			RollResultPlace = 1 << 23,
			RollResultEnd = 1 << 24,
            RollRollingStart = 1 << 25,
            RollRollingEnd = 1 << 26,
            
			CardDraw = 1 << 8,
			CardKill = 1 << 9,
            CardKillInventry = 1 << 10,
            																						
			QuestComplete = 1 << 11,
			BeforeQuestComplete = 1 << 27,
            SideQuestComplete = 1 << 20,
            SupportQuestComplete = 1 << 21,
            QuestDraw = 1 << 12,
			
			ActionSelect = 1 << 13,
            ActionCancel = 1 << 28,
            ActionSubmit = 1 << 29,
			ActionExecute = 1 << 14,
			ActionEnd = 1 << 15,
            /// <summary>
            /// 1 &lt;&lt; 31 is the sign bit of int, so this value is negative. All (~0) sets every
            /// bit.
            /// </summary>
            ActionBadFate = 1 << 31,
						
			PlaceRegionEnemy = 1 << 16,
			PlaceRegionBadFate = 1 << 17,
			ActionPlace = 1 << 18,
			BeforeObstaclesResolve = 1 << 19,
            EnemyFight = 1 << 30,
 
            AnyQuestComplete = QuestComplete | SideQuestComplete | SupportQuestComplete,
            ActionBadFateOrBeforeObstaclesResolve = ActionBadFate | BeforeObstaclesResolve,
            RollStartOrAnyQuestComplete = RollStart | AnyQuestComplete,
            /// <summary>
            /// Includes every roll bit except RollResultStart.
            /// </summary>
            AnyRoll = RollStart | RollEnd | RollResultEnd | RollResultPlace | RollRollingStart | RollRollingEnd,
            
            All = ~0
		}

        public Trigger(TaskPanert taskParent, Mode mode, CurrentCharacterConditionSet condition, Event bindEvent, bool isIndicator)
        {
            this.bindEvent = bindEvent;
            this.taskParent = taskParent;
            this.mode = mode;
            this.condition = condition;
            this.isIndicator = isIndicator;
        }


		public Event bindEvent;
        public TaskPanert taskParent;
        //execute or activate logic
        public Mode mode;
        public CurrentCharacterConditionSet condition;
        /// <summary>
        /// Indicator triggers only mark a location: executeTrigger does not wrap them in an
        /// execution command.
        /// </summary>
        public bool isIndicator = false;
		public bool isExecuting = false;
	}

    public enum Mode
    {
        EXECUTE,
        ACTIVATE,
        EXECUTE_SHADOW
    }

    /// <summary>
    /// Keyed by task, so each task has at most one trigger. Dictionary.Add in Bind throws if the
    /// task is already bound.
    /// </summary>
    private Dictionary<TaskPanert, Trigger> triggers = new Dictionary<TaskPanert, Trigger>();
    public Card currentCard;
    /// <summary>
    /// To be called only on READ-ONLY objects
    /// </summary>
    /// <returns></returns>
    public List<Trigger> GetAllTriggers()
    {
        return new List<Trigger>(triggers.Values);
    }

	#region delegates
	public delegate void BindDelegate(Trigger trigger);
	public delegate void UnBindDelegate(TaskPanert taskParent);
	
	public event BindDelegate onBind;
	public event UnBindDelegate onUnBind;
 
	#endregion
    /// <summary>
    /// Marks the task as triggerable and announces it. Returns true only when the trigger has a
    /// location condition and an indicator was shown for it.
    /// </summary>
    public bool Bind(Trigger trigger)
    {
        triggers.Add(trigger.taskParent, trigger);

        trigger.taskParent.triggerable = true;
        if (onBind != null)
        {
            onBind(trigger);
        }
        return ShowLocationIdicator(trigger);            
    }

    /// <summary>
    /// An unbound task is tolerated: no indicator is hidden and nothing is removed, but onUnBind
    /// still fires.
    /// </summary>
    public void UnBind(TaskPanert taskParent)
    {                
        Trigger trigger = null;
        triggers.TryGetValue(taskParent, out trigger);
        HideLocationIdicator(trigger);

        triggers.Remove(taskParent);
            
        if (onUnBind != null)
            onUnBind(taskParent);
    }

    private bool isYarpenTeam(TaskPanert taskParent)
    {
        Card card = taskParent.getParentCard();
        return card != null && card.isYarpenTeam();
    }

    /// <summary>
    /// Skips a trigger already in progress by returning next unchanged. Otherwise it marks the
    /// trigger as busy and chains the task execution, followed by a step that clears the flag,
    /// ahead of next.
    /// </summary>
    public Command executeTrigger(Trigger trigger, Command next, bool unBind = true, bool isShadow = false)
    {
		if (!trigger.isIndicator)
		{
			if (trigger.isExecuting)
			{
				return next;
			}

			trigger.isExecuting = true;
			next = new ExecuteTaskCommand(trigger.taskParent, new DelegateCommand(() => {
				trigger.isExecuting = false;
			}, next), isShadow);
		}

        // Shadow runs and calls with unBind false keep the trigger bound, so it can fire again on
        // later events.
        if (unBind && !isShadow)
        {
            UnBind(trigger.taskParent);
        }
        return next;
    }

    /// <summary>
    /// Builds the response to one matching trigger. The checks of the current character's mode all
    /// refer to GameStateController's current character, not to the dispatcher's owner.
    /// </summary>
    private Command getCommand(Trigger trigger, Command next, Trigger.Event triggerEvent)
    {
        // While the condition is evaluated and commands are built, currentCard exposes the
        // trigger's card. It is reset to null before returning.
        currentCard = trigger.taskParent.getParentCard();
        if (trigger.condition.evaluate())
        {
            if (trigger.mode == Mode.EXECUTE || trigger.mode == Mode.EXECUTE_SHADOW)
            {
                next = executeTrigger(trigger, next , isShadow: trigger.mode == Mode.EXECUTE_SHADOW);
            }
            else if (trigger.mode == Mode.ACTIVATE)
            {
                // An interactive player, or a Yarpen-team card, only gets the task marked active
                // so it can be chosen. Remote players and AI in Auto mode get nothing here.
                if (GameStateController.Get.currentCharacter.isInteractiveMode() || isYarpenTeam(trigger.taskParent))
                {
                    trigger.taskParent.IsActive = true;                                        
                }
                else if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
                {
                    // For AI, a main quest is unbound at once, and its completion command is
                    // created lazily when the chain reaches it.
                    if (trigger.taskParent is Quest)
                    {
                        this.UnBind(trigger.taskParent);
                        var quest = trigger.taskParent as Quest;
                        next = new CommandDelegateCommand((Command command) =>
                        {
                            return quest.createCompleteCommand(command);
                        }, next);
                    }
                    else if (GameStateController.Get.currentCharacter.getAI().shouldExecuteTrigger(trigger, triggerEvent))
                    {
                        // Other tasks run only if the AI agrees, and they stay bound (unBind
                        // false).
                        next = executeTrigger(trigger, next, false);
                    }
                }
            }
        }
        else if (trigger.mode == Mode.ACTIVATE && trigger.taskParent.IsActive)
        {
            // A failed condition deactivates an ACTIVATE task that was active before, so a task
            // offered earlier is withdrawn once its condition stops holding.
            trigger.taskParent.IsActive = false;
        }
        currentCard = null;
        return next;
    }

    /// <summary>
    /// Every trigger whose event bits overlap triggerEvent gets a turn. For example, a trigger
    /// bound to AnyQuestComplete answers SideQuestComplete.
    /// </summary>
    public Command getCommand(Trigger.Event triggerEvent, Command next = null)
    {
        // The inner if is the body of the outer one: only a non-Auto AI with at least one trigger
        // gets the AI's trigger commands, added first so they are chained after the triggers'
        // commands.
        if (GameStateController.Get.currentCharacter.isAIMode() && !GameStateController.Get.currentCharacter.isAutoMode())
        if (this.triggers.Count > 0)
        {
            next = new CommandDelegateCommand((Command command) =>
            {
                return GameStateController.Get.currentCharacter.getAI().getAiTriggerCommands(command, this);
            }, next);
        } 

        // Loops over a copy because executeTrigger and the quest branch can call UnBind, which
        // removes entries from the dictionary.
        foreach (var trigger in new List<Trigger>(this.triggers.Values))
        {     
            if ((trigger.bindEvent & triggerEvent) != 0)
            {
                next = getCommand(trigger, next, triggerEvent);
            }
        }

        return next;
    }        

	/// <summary>
	/// Clears the busy flag on every trigger, so a trigger whose clearing step never ran can
	/// execute again.
	/// </summary>
	public void resetExecuting(){
		foreach (Trigger trigger in new List<Trigger>(triggers.Values)){
				trigger.isExecuting = false;
		}
	}

    #region indicators

    /// <summary>
    /// Only a trigger with a location condition shows an indicator. A Quest gets MainQuest, a
    /// SideQuest gets SideQuest, and any other task gets Task.
    /// </summary>
    private bool ShowLocationIdicator(Trigger trigger)
    {
        LocationCondition loc = trigger.condition.locationCondition;
        if (loc != null)
        {
            Indicator.Type type;
            if (trigger.taskParent is Quest)
            {
                type = Indicator.Type.MainQuest;
            }
            else if (trigger.taskParent is SideQuest)
            {
                type = Indicator.Type.SideQuest;
            }
            else
            {
                type = Indicator.Type.Task;
            }
            Location.GetLocationByName(loc.LocationName).ShowIndicator(type);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides whatever indicator the location shows, without checking which trigger put it there. A
    /// null trigger, as from UnBind on an unknown task, is ignored.
    /// </summary>
    private void HideLocationIdicator(Trigger trigger)
    {            
        if (trigger != null)
        {
            LocationCondition loc = trigger.condition.locationCondition;
            if (loc != null)
            {
                Location.GetLocationByName(loc.LocationName).HideIndicator();                    
            }
        }            
    }

    /// <summary>
    /// Hides indicators on all locations through Location's static method, then redraws only this
    /// dispatcher's location triggers.
    /// </summary>
    public void UpdateLocationIndicators()
    {
        Location.HideAllIndicators();
        foreach (Trigger trigger in GetAllTriggers())
        {
            ShowLocationIdicator(trigger);
        }
    }
    #endregion
}
