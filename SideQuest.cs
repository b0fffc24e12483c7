/*
 * A side task attached to a quest, with its own text and victory points. It reports the owning
 * quest as its card and notifies subscribers when its active state changes.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SideQuest : TaskPanert {
	public delegate void SideQuestDelegate(SideQuest sideQuest);
	private event SideQuestDelegate activeChangedHandlers;
	public event SideQuestDelegate onActiveChanged {
		[MethodImpl( MethodImplOptions.Synchronized )]
		add {
			activeChangedHandlers += value;
		}
		[MethodImpl( MethodImplOptions.Synchronized )]
		remove {
			activeChangedHandlers -= value;
		}
	}
	
	private Quest parent;
	
	public string fullBody;
	public string shortBody;
	public string shortResource;
	public int victoryPoints = 0;
	
	public SideQuest(Quest parent) : base() {
		// parent is fixed at construction; the copy constructor takes a new parent instead of
		// copying the old one.
		this.parent = parent;
	}
	
	public SideQuest(SideQuest other, Quest parent) : base(other) {
		this.parent = parent;

		this.fullBody = other.fullBody;
		this.shortBody = other.shortBody;
		this.shortResource = other.shortResource;
		this.victoryPoints = other.victoryPoints;
	}

	public override Card getParentCard() {
		return this.parent;
	}

	public override bool IsActive {
		get {
			return base.IsActive;
		}
		set {
			// Handlers fire only on a real change.
			bool emit = base.IsActive != value;
			base.IsActive = value;

			if (emit && activeChangedHandlers != null) {
				activeChangedHandlers(this);
			}
		}
	}
}
