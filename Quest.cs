/*
 * A quest card with victory points, side quests and one support quest. Whether it counts as active
 * depends on whether the current character owns the deck view holding it. broadcastChange notifies
 * onChanged subscribers on demand.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class Quest : Card {
	public delegate void QuestDelegate(Quest quest);
	private event QuestDelegate changedHandlers;
	public event QuestDelegate onChanged {
		[MethodImpl( MethodImplOptions.Synchronized )]
		add {
			changedHandlers += value;
		}
		[MethodImpl( MethodImplOptions.Synchronized )]
		remove {
			changedHandlers -= value;
		}
	}
	
	public void broadcastChange() {
		if (changedHandlers != null) {
			changedHandlers(this);
		}
	}

	public int victoryPoints = 0;
	public int victoryPointsBonus = 0;
	/// <summary>
	/// Example: victoryPoints 3 with victoryPointsBonus 2 gives 5; Reset clears only the bonus.
	/// </summary>
	public int currentVictoryPoints {
		get {
			return this.victoryPoints + this.victoryPointsBonus;
		}
	}

	public List<SideQuest> sideQuests = new List<SideQuest>();
	
	public bool IsSideQuestActive {
		get {
			// For the owner, true when any side quest is active; for any other character, it
			// reports the support quest's state instead.
			if (this.parentDeck.getView().owner == GameStateController.Get.currentCharacter) {
				foreach (SideQuest sideQuest in sideQuests) {
					if (sideQuest.IsActive) {
						return true;
					}
				}
			} else {
				return this.IsSupportQuestActive;
			}
			return false;
		}
	}

	public bool IsSupportQuestActive {
		get {
			return this.supportQuest != null && this.supportQuest.IsActive;
		}
	}

	public override bool IsActive {
		get {
			// The owner check applies on read only; the stored value is untouched.
			return base.IsActive && this.parentDeck.getView().owner == GameStateController.Get.currentCharacter;
		}
		set {
			base.IsActive = value;
		}
	}

	public bool IsCompleted {get; set;}

	public string locationCondition;
	public string resourceCondition;

	public string payment;
	public string paymentShort;
	public string paymentDescription;
	public SupportQuest supportQuest = null;

	public Quest() {}

	public Quest(Quest other) : base(other) {
		this.victoryPoints = other.victoryPoints;
		this.victoryPointsBonus = other.victoryPointsBonus;

		this.locationCondition = other.locationCondition;
		this.resourceCondition = other.resourceCondition;

		this.payment = other.payment;
		this.paymentShort = other.paymentShort;
		this.paymentDescription = other.paymentDescription;

		// Side quests and the support quest are rebuilt with this quest as their parent, so they
		// do not point back at the source quest.
		foreach (SideQuest sq in other.sideQuests) {
			this.sideQuests.Add(new SideQuest(sq, this));
		}

		this.supportQuest = new SupportQuest(other.supportQuest, this);
	}

	public override void Reset() {
		base.Reset();
		this.victoryPointsBonus = 0;
		this.IsCompleted = false;
		foreach (SideQuest sideQuest in this.sideQuests) {
			sideQuest.Reset();
		}
		// Expects supportQuest to be set.
		this.supportQuest.Reset();
	}

	public override Card Clone() {
		return new Quest(this);
	}

	public int CountCompletedSideQuests() {
		int result = 0;
		foreach (SideQuest sq in this.sideQuests) {
			if (sq.state == State.DONE) {
				result++;
			}
		}
		return result;
	}

	public override string Print(string prefix = "") {
		// Reads aiMeta, so aiMeta must be non-null; each color label appears only when Recalculate
		// set its flag.
		return base.Print(prefix) + String.Format(", VP: {0}, res: {1} {2}{3}{4}{5}{6}{7}{8}", this.victoryPoints, this.resourceCondition, !this.aiMeta.isGold ? string.Empty : " Gold ", !this.aiMeta.isPurple ? string.Empty : " Purple ", !this.aiMeta.isPurpleRed ? string.Empty : " PuprpleRed ", !this.aiMeta.isBluePurple ? string.Empty : " BluePurple ", !this.aiMeta.isRed ? string.Empty : " Red ", !this.aiMeta.isBlueRed ? string.Empty : " BlueRed ", !this.aiMeta.isBlue ? string.Empty : " Blue ");
	}
}
