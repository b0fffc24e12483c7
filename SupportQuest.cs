/*
 * A side quest offered to other players. It counts as active only when the parent quest's deck
 * view belongs to someone other than the current character, the reverse of Quest.IsActive.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SupportQuest : SideQuest {
	public int supporterVictoryPoints = 0;

	public SupportQuest(Quest parent) : base(parent) {
	}
	
	public SupportQuest(SupportQuest other, Quest parent) : base(other, parent) {
		this.supporterVictoryPoints = other.supporterVictoryPoints;
	}
	
	public override bool IsActive {
		get {
			return base.IsActive && this.getParentCard().parentDeck.getView().owner != GameStateController.Get.currentCharacter;
		}
		set {
			base.IsActive = value;
		}
	}
}
