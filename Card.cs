/*
 * Models one game card: its type flags, description, optional AI hints, its current and previous
 * deck and its optional view. Type tests reduce to bit masks over Card.Type. Copies made by Clone
 * share description and aiMeta with the source. Charging and using the card play effects through
 * HandController and report activity through ActivityController, looking up the deck for the
 * card's type in GameStateController. Subclasses override Clone and Reset to copy and clear their
 * own fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class Card : TaskPanert {
	public Type type;
	public AiMeta aiMeta = null;
	
	/// <summary>
	/// Backing field, written only through the parentDeck setter so the previous deck is recorded
	/// on each change.
	/// </summary>
	private Deck _parentDeck = null;
	public Deck lastParentDeck { get; private set; }

	public Deck parentDeck {
		get {
			return _parentDeck;
		}
		// Every assignment, even of the same deck, shifts the old value into lastParentDeck.
		// Example: moving from deck A to null leaves lastParentDeck as A, which Instatiate falls
		// back on.
		set {
			lastParentDeck = this._parentDeck;
			this._parentDeck = value;
		}
	}

	public CardDesctiption description = null;
	public UICardBase view = null;

	public delegate void CardDelegate(Card card);
	/// <summary>
	/// Subscription goes through the synchronized add and remove accessors below; the IsActive
	/// setter raises it.
	/// </summary>
	private event CardDelegate activeChangedHandlers;
	public event CardDelegate onActiveChanged {
		[MethodImpl( MethodImplOptions.Synchronized )]
		add {
			activeChangedHandlers += value;
		}
		[MethodImpl( MethodImplOptions.Synchronized )]
		remove {
			activeChangedHandlers -= value;
		}
	}

	public Card() {}

	public Card(Card other) : base(other) {
		this.type = other.type;

		this.description = other.description;
		// lastParentDeck is assigned after parentDeck because the parentDeck setter overwrites it
		// with the previous value, which is null for a new object.
		this.parentDeck = other.parentDeck;
		this.lastParentDeck = other.lastParentDeck;
		// description and aiMeta are shared references, not copies.
		this.aiMeta = other.aiMeta;
	}

	public virtual Card Clone() {
		return new Card(this);
	}

	public bool isAIMeta {
		get {
			return this.aiMeta != null;
		}
	}

	public override Card getParentCard() {
		return this;
	}

	/// <summary>
	/// Enemy cards return the base command unchanged. Other cards have it wrapped in a
	/// DelegateCommand that submits a used-card activity with the deck of this card's type and its
	/// title.
	/// </summary>
	public override Command createUseCommand(Command next = null) {
		var cmd = base.createUseCommand(next);

		if (!isEnemy()) {
			cmd = new DelegateCommand(() => {
				ActivityController.Get.SubmitCardAndBrodcast(this.id, "Activity-Drew-Card", "ActivityUsedCard", false, GameStateController.Get.GetDeck(this.type).id, this.description.title);
			}, cmd);
		}

		return cmd;
	}

	/// <summary>
	/// Applies the charge change through the base overload first, then optionally plays one effect,
	/// chosen in the order XP, Fate, Trail; other types get none. The effect receives true when a
	/// charge is added. Adding always reports an activity, "bribed" for Friend cards and "charged"
	/// otherwise. Removing reports one only when activityOnRemove is set.
	/// </summary>
	public void Charge(bool removeCharge, bool showFx, bool activityOnRemove = false) {
		this.Charge(removeCharge);

		if (showFx) {
			if (isXP()) {
				HandController.Get.fxDispatcher.DispatchXP(!removeCharge);
			} else if (isFate()) {
				HandController.Get.fxDispatcher.DispatchFate(!removeCharge);
			} else if (isTrail()) {
				HandController.Get.fxDispatcher.DispatchInvestigation(!removeCharge);
			}
		}

		if (!removeCharge) {
			ActivityController.Get.SubmitCardAndBrodcast(this.id, "Activity-Drew-Card", isType(Type.Friend) ? "ActivityBribedCard" : "ActivityChargedCard", false, GameStateController.Get.GetDeck(this.type).id, this.description.title);
		} else if (activityOnRemove) {
			ActivityController.Get.SubmitCardAndBrodcast(this.id, "Activity-Drew-Card", "ActivityRemovedCharge", false, GameStateController.Get.GetDeck(this.type).id, this.description.title);
		}
	}

	public static bool isXP(Type type) {
		return isType(type, Type.XP);
	}

	public bool isXP() {
		return isXP(this.type);
	}

	public static bool isEvent(Type type) {
		return isType(type, Type.Event);
	}
	
	public bool isEvent() {
		return isEvent(this.type);
	}

	public static bool isFate(Type type) {
		return isType(type, Type.Fate);
	}

	public bool isFate() {
		return isFate(this.type);
	}

	public static bool isTrail(Type type) {
		return isType(type, Type.Trail);
	}

	public bool isTrail() {
		return isTrail(this.type);
	}

	public static bool isYarpenTeam(Type type) {
		return isType(type, Type.XPYarpenTeam);
	}

	public bool isYarpenTeam() {
		return isYarpenTeam(this.type);
	}

	public static bool isEnemy(Type type) {
		return isType(type, Type.Enemy);
	}

	public bool isEnemy() {
		return isEnemy(this.type);
	}

	public static bool isQuest(Type type) {
		return (type & Type.Quest) == Type.Quest;
	}

	public bool isQuest() {
		return isQuest(this.type);
	}

	public static bool isTrap(Type type) {
		return (type & Type.Trap) == Type.Trap;
	}

	public bool isTrap() {
		return isTrap(this.type);
	}

	/// <summary>
	/// True when every bit of typeMatch is set in type. Example: TrailMagicTrap tested against Trap
	/// gives true, but against TrailCombat gives false because the Combat bit is missing. Unknown
	/// (0) matches any type.
	/// </summary>
	public static bool isType(Type type, Type typeMatch) {
		return (type & typeMatch) == typeMatch;
	}

	public bool isType(Type type) {
		return isType(this.type, type);
	}

	/// <summary>
	/// Exact negation of isType: false only when all bits of typeMatch are present.
	/// </summary>
	public static bool isNotType(Type type, Type typeMatch) {
		return (type & typeMatch) != typeMatch;
	}

	public bool isNotType(Type type) {
		return isNotType(this.type, type);
	}

	public bool isViewBinded() {
		return this.view != null;
	}

	public bool isDeckBinded() {
		return this.parentDeck != null;
	}

	/// <summary>
	/// Set by Bind and cleared by Reset; IsBindToInventory is not touched by either.
	/// </summary>
	public bool IsInventory { get; set; }
	public bool IsBindToInventory { get; set; }
	
	private bool isBinded(Deck deck) {
		return this.parentDeck == deck;
	}

	/// <summary>
	/// Removes the card from its current deck first, then appends it to the bottom of the given
	/// deck and records the inventory flag.
	/// </summary>
	public void Bind(Deck deck, bool inventory = false) {
		if (this.isDeckBinded()) {
			this.parentDeck.Remove(this);
		}
		deck.AddBottom(this);
		this.IsInventory = inventory;
	}

	public void Bind(UICardBase view) {
		this.view = view;
	}

	public override bool IsActive {
		get {
			return base.IsActive;
		}
		set {
			// Handlers run only when the value actually changes, and only after the new value is
			// stored.
			bool emit = base.IsActive != value;
			base.IsActive = value;

			if (emit && activeChangedHandlers != null) {
				activeChangedHandlers(this);
			}
		}
	}

	public override void Reset() {
		base.Reset();
		this.IsInventory = false;
	}

	public UICardBase Instatiate() {
		// When no view is bound, asks the view of the current deck, or of the previous deck if
		// there is no current one, to instantiate the card; at least one of the two must be set.
		// Returns whatever view is then bound, which may still be null.
		if (!isViewBinded()) {
			(isDeckBinded() ? this.parentDeck : this.lastParentDeck).getView().InstantiateCard(this);
		}
		return this.view;
	}

	public void Destroy() {
		if (isViewBinded()) {
			this.view.Destroy();
		}
	}

	public virtual string Print(string prefix = "") {
		// Line shape: prefix, [id], localized title on one line, then the charge value when the
		// card is chargeable or currently charged.
		return String.Format("{0}[{1}] {2} {3}", prefix, id, DynamicLocalization.Localize(description.title).Replace("\n", " "), (!this.chargeable && !this.IsCharge ? string.Empty : "Charge: " + this.ChargeValue));
	}

	/// <summary>
	/// Concatenates each card's line with no separator between them.
	/// </summary>
	public static string Print(List<Card> cards, string prefix = "") {
		string c = string.Empty;
		foreach (Card card in cards) {
			c += card.Print(prefix);
		}
		return c;
	}

	[Serializable]
	public enum Type {
		Unknown                            =           0,

		Fate                               = 1 << 0,
		Enemy                              = 1 << 1,
		Quest                              = 1 << 2,
		Trail                              = 1 << 3,
		Friend                             = 1 << 4,
		XP                                 = 1 << 5,

		Bad                                = 1 << 6,
		Good                               = 1 << 7,

		Big                                = 1 << 8,
		Medium                             = 1 << 9,
		Small                              = 1 << 10,

		Combat                             = 1 << 11,
		Diplomacy                          = 1 << 12,
		Magic                              = 1 << 13,

		Yarpen                             = 1 << 14,
		Triss                              = 1 << 15,
		Geralt                             = 1 << 16,
		Dandelion                          = 1 << 17,

		Item                               = 1 << 18,
		Team                               = 1 << 19,
		Spell                              = 1 << 20,
		MagicObject                        = 1 << 21,
		Potion                             = 1 << 22,
		Sign                               = 1 << 23,
		Skill                              = 1 << 24,

		Trap                               = 1 << 25,
		Investigation                      = 1 << 26,
		ValuableInformation                = 1 << 27,
		LodgeOfSorceresses                 = 1 << 28,
		Nilfgaard                          = 1 << 29,
		AenSeidhe                          = 1 << 30,

		Event                              = 1 << 31,

		// Not flags:
		FateBad                            = Fate | Bad,
		FateGood                           = Fate | Good,

		EnemyBig                           = Enemy | Big,
		EnemyMedium                        = Enemy | Medium,
		EnemySmall                         = Enemy | Small,

		QuestCombat                        = Quest | Combat,
		QuestDiplomacy                     = Quest | Diplomacy,
		QuestMagic                         = Quest | Magic,

		TrailCombat                        = Trail | Combat,
		TrailDiplomacy                     = Trail | Diplomacy,
		TrailMagic                         = Trail | Magic,

		TrailCombatInvestigation           = Trail | Combat      | Investigation,
		TrailCombatTrap                    = Trail | Combat      | Trap,

		TrailDiplomacyInvestigation        = Trail | Diplomacy   | Investigation,
		TrailDiplomacyTrap                 = Trail | Diplomacy   | Trap,
		TrailDiplomacyInvestigationValuableInformation = Trail | Diplomacy | Investigation | ValuableInformation,

		TrailMagicInvestigation            = Trail | Magic       | Investigation,
		TrailMagicTrap                     = Trail | Magic       | Trap,
		TrailMagicInvestigationLodgeOfSorceresses = Trail | Magic | Investigation | LodgeOfSorceresses,
		TrailMagicInvestigationNilfgaard   = Trail | Magic       | Investigation | Nilfgaard,
		TrailMagicInvestigationAenSeidhe   = Trail | Magic       | Investigation | AenSeidhe,

		XPYarpen                           = XP | Yarpen,
		XPTriss                            = XP | Triss,
		XPGeralt                           = XP | Geralt,
		XPDandelion                        = XP | Dandelion,

		/// <summary>
		/// These three members have the same value, so a stored type cannot be told apart among
		/// them.
		/// </summary>
		XPYarpenArmor                      = XP | Yarpen | Item,
		XPYarpenWeapon                     = XP | Yarpen | Item,
		XPYarpenItem                       = XP | Yarpen | Item,
		XPYarpenTeam                       = XP | Yarpen | Team,
		XPTrissSpell                       = XP | Triss | Spell,
		XPTrissMagicalObject               = XP | Triss | MagicObject,
		XPGeraltSign                       = XP | Geralt | Sign,
		XPGeraltPotion                     = XP | Geralt | Potion,
		XPGeraltMedallion                  = XP | Geralt | Item,
		XPDandelionFriend                  = XP | Dandelion | Friend,
		XPDandelionSkill                   = XP | Dandelion | Skill
	}
}
