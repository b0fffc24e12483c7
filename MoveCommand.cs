/*
 * Builds the commands for a character's move and for what follows it. MoveCommand highlights
 * reachable locations and, in local play, returns a MoveSelectionCallbackCommand that holds the
 * queue until a location is picked or the action is cancelled. MoveAnimationCommand animates the
 * move and waits on MoveAnimationDoneCallbackCommand, which can chain lead collection and healing.
 * Further commands break a move, run or skip the obstacle phase, teleport, set the per-roll potion
 * lock and apply location leads. The static create methods build commands from a Hashtable, read
 * optional entries under "params" and pass success as the command to continue with.
 */
using System;
using System.Collections;
using UnityEngine;

class MoveCommand : ModedCommand
{
    private int radius;
    private bool isFastActionMove;
    private bool freeTravel;

    /// <summary>
    /// This overload leaves the current hand action alone. The other overload, which create uses,
    /// first cancels a pending Move or FastMove action and leaves isFastActionMove false.
    /// </summary>
    public MoveCommand(int radius = 1, bool isFastActionMove = false, Command next = null)
    {
        this.next = next;
        this.radius = radius;
        this.isFastActionMove = isFastActionMove;
    }

    public MoveCommand(int radius = 1, Command next = null, bool freeTravel = false)
    {
        this.next = next;
        this.radius = radius;
		this.freeTravel = freeTravel;

		if (HandController.Get.currentAction != null) {
			if (HandController.Get.currentAction.actionTag == UIAction.ActionTag.Move
				|| HandController.Get.currentAction.actionTag == UIAction.ActionTag.FastMove) {
				HandController.Get.OnCancelAction();
			}
		}
    }

	public override Command executeInteractive()
	{
		return createCommand(this.radius, this.isFastActionMove, false, this.next, freeTravel);
	}

	/// <summary>
	/// The AI picks a location only after createCommand has set up the highlight and its selection
	/// callback.
	/// </summary>
	public override Command executePassive()
	{
		Command done = createCommand(this.radius, this.isFastActionMove, false, this.next, freeTravel);

		CharacterAI ai = (CharacterAI)GameStateController.Get.currentCharacter.getAI();
        ai.pickLocation ();

		return done;
	}

    public static Command createCommand(int radius, bool isFastActionMove, bool isRemote = false, 
                                        Command next = null, bool freeTravel = false)
    {
        HUDController.Get.showAction(null);
		HUDController.Get.showSelectMoveMapInfo();

        // The remote path highlights locations without a selection callback. Its cancel hook
        // unregisters itself and idles the location. next is returned unchanged, so the chain does
        // not wait for a pick.
        if (isRemote)
        {
            GameStateController.Get.currentCharacter.location.SetOrgin(radius, isFastActionMove, null);
            HandController.Get.onCancelAction = delegate(GameObject go) {
                HandController.Get.onCancelAction = null;
                GameStateController.Get.currentCharacter.location.SetIdle(false);
            };
        }
        else
        {
			// In the local path the callback command replaces next as the return value, keeping
			// the original next inside it, so the queue polls it until a pick or a cancel.
			// Location.freeTravel is a static flag and is set before the highlight.
			MoveSelectionCallbackCommand callback = new MoveSelectionCallbackCommand(isFastActionMove, next);
            next = callback;
			Location.freeTravel = freeTravel;
            GameStateController.Get.currentCharacter.location.SetOrgin(radius, isFastActionMove, callback.OnDone);
        }
		BoardCameraController.Get.FlyToCurrentCharacter ();
        RemoteController.Get.BroadcastMessage(new MoveHighlightRemoteMessage(radius, isFastActionMove), false);
		return next;
	}

	public static Command create (Hashtable json, Command success, Command fail)
	{
		// Defaults are radius 1, skipConsumeAction true and freeTravel false. The casts expect a
		// boxed int for "radius" and bools for the others. For example, params {"radius": 2} give
		// a move of radius 2 that does not consume an action.
		Hashtable parameters = (Hashtable)json [ "params"] ?? new Hashtable();
        int radius = 1;
        bool skipConsumeAction = true;
		bool freeTravel = false;
        if (parameters["radius"] != null)
        {
            radius = (int)parameters["radius"];
        }
        if (parameters["skipConsumeAction"] != null)
        {
            skipConsumeAction = (bool)parameters["skipConsumeAction"];
        }
		if (parameters["freeTravel"] != null)
		{
			freeTravel = (bool)parameters["freeTravel"];
		}

		return new CommandDelegateCommand(delegate(Command command) {
			// If a Move or FastMove action is already chosen in the hand and this move should
			// consume it, the highlight is simply redrawn with the new radius. The delegate's
			// command is then returned without building a new move.
			if (HandController.Get.currentAction != null) {
				if (HandController.Get.currentAction.actionTag == UIAction.ActionTag.Move
					|| HandController.Get.currentAction.actionTag == UIAction.ActionTag.FastMove) {
					if (!skipConsumeAction)
					{
						Location.freeTravel = freeTravel;
						GameStateController.Get.currentCharacter.location.SetOrgin(radius, false, null);
						RemoteController.Get.BroadcastMessage(new MoveHighlightRemoteMessage(radius, false), false);
						return command;
					}
				}
			}
			// Otherwise the HUD shows the Move action and the hand enters action mode with all
			// actions disabled, storing skipConsumeAction. A MoveCommand then runs, followed by a
			// delegate that clears skipConsumeAction before continuing with command.
			return new DelegateCommand(delegate() {
				HUDController.Get.showAction(ActionsTools.GetUIActionByTag(UIAction.ActionTag.Move));
				HandController.Get.SetActionMode(true, true);
				HandController.Get.disableAllActions();
                HandController.Get.skipConsumeAction = skipConsumeAction;
			}, 
				new MoveCommand(radius, new DelegateCommand(delegate() {
                    HandController.Get.skipConsumeAction = false;
            }, command), freeTravel)
			);
		}, success);


	}
}

class MoveSelectionCallbackCommand : CallbackCommand
{
    private bool isFastActionMove;

    /// <summary>
    /// Construction puts this command's cancel handler into HandController, replacing any earlier
    /// one.
    /// </summary>
    public MoveSelectionCallbackCommand(bool isFastActionMove, Command next)
    {
        this.next = next;
        this.isFastActionMove = isFastActionMove;
		HandController.Get.onCancelAction = this.OnCancel;
    }

	/// <summary>
	/// Cancelling clears next, so once done the callback returns null and its chain ends without a
	/// move.
	/// </summary>
	private void OnCancel(GameObject go)
	{
        GameStateController.Get.currentCharacter.location.SetIdle(false);
		next = null;
		isDone = true;
	}

	/// <summary>
	/// The next held so far is appended to the dispatcher's root queue, so it runs after everything
	/// already queued there. The command passed in becomes what this callback returns. Unless
	/// skipConsumeAction is set, an ActionSubmitCommand for the move or fast-move switch is placed
	/// in front of it.
	/// </summary>
	public void OnDone(Command command)
	{
        if (this.next != null)
        {
            CommandDispatcher.Get.SubmitCommand(next);
        }
		this.next = command;
        if (!HandController.Get.skipConsumeAction)
        {
            this.next = new ActionSubmitCommand(!this.isFastActionMove ? HandController.Get.moveActionSwitch : HandController.Get.fastMoveActionSwitch, this.next);
        }
		HandController.Get.onCancelAction = null;
		isDone = true;		
	}
}

class VerifyBreakMoveCommand : Command
{
    private Command endMove;
    public VerifyBreakMoveCommand(Command makeMove, Command endMove)
    {
        this.next = makeMove;
        this.endMove = endMove;
    }

    public override Command execute()
    {
        // The flag set by BreakMoveCommand is cleared and the location idled. The chain then jumps
        // to endMove instead of makeMove, and next keeps that redirection.
        if (GameStateController.Get.currentCharacter.isBreakMoveAction)
        {
            GameStateController.Get.currentCharacter.isBreakMoveAction = false;
            GameStateController.Get.currentCharacter.location.SetIdle(false);

            this.next = endMove;
        }
        return next;
    }
}

class BreakMoveCommand : Command
{
    public BreakMoveCommand(Command next = null)
    {
        this.next = next;
    }

    public override Command execute()
    {
        GameStateController.Get.currentCharacter.isBreakMoveAction = true;
        return this.next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        return new BreakMoveCommand(success);
    }
}

class MoveAnimationCommand : Command
{
	private Character character;
	private Location location;

	public MoveAnimationCommand(Location location, Character character, Command next = null)
	{
		this.location = location;
		this.character = character;
		this.next = next;
	}

	public override Command execute()
	{
        // Both names are read before the animation starts, so the source is where the character
        // began. The activity entry is placed in front of the existing next and runs only after
        // the animation completes.
        string activityIcon = !HandController.Get.isFastActionMove ? "Activity-Action-Move" : "Activity-Action-FastMove";
        string activitySrcLocation = this.character.location.name;
        string activityDstLocation = this.location.name;
        this.next = new DelegateCommand(delegate()
        {
            ActivityController.Get.Submit(activityIcon, string.Format(DynamicLocalization.instance.Get("ActivityMoved"), activitySrcLocation, activityDstLocation));
        }, this.next);

		MoveAnimationDoneCallbackCommand moveCommand = new MoveAnimationDoneCallbackCommand(character, next);
		location.MoveAnimation(character, moveCommand.OnDone);
		
		HUDController.Get.hideMapInfo();

		RemoteController.Get.BroadcastMessage(new MoveAnimationRemoteMessage(location), false);
		// Returning the callback command holds the queue until the location's animation calls
		// OnDone.
		return moveCommand;
	}
}

class ObsticlePhaseCommand : Command
{
	public ObsticlePhaseCommand(Command next = null)
	{
		this.next = next;
	}

	public override Command execute()
	{
        Region region = GameStateController.Get.currentCharacter.location.region;
		// The completion delegate wraps next, so the phase is marked DONE and the HUD redrawn only
		// when the chain reaches it, after any fate or enemy choice.
		this.next = new DelegateCommand(delegate() {
			GameStateController.Get.currentCharacter.obsticlePhase = Character.ObsticlePhase.DONE;
            HUDController.Get.renderDefaultDelayed();
            ActivityController.Get.SubmitAndBrodcast("Activity-Obstacle-Phase", "ActivityCompletedObstaclePhase");
		}, this.next);

        if (region.areEnemies || region.isFate)
        {
            // A choice is offered unless the only obstacle present is ignored. With enemies only
            // and ignoreEnemy set, the first test passes through areEnemies, but the second fails
            // because ignoreEnemy is set and there is no fate, so no choice is made. With both
            // obstacles present and ignoreFate set, both tests pass and the choice receives the
            // ignore flags.
            if (!GameStateController.Get.currentCharacter.ignoreFate || region.areEnemies)
            {
                if (!GameStateController.Get.currentCharacter.ignoreEnemy || region.isFate)
                {
                    this.next = new ChooseFateOrEnemyCommand(region, this.next, false, false, GameStateController.Get.currentCharacter.ignoreFate, GameStateController.Get.currentCharacter.ignoreEnemy);
                }
            }
            // The ignore flags last for one obstacle region only: they are cleared once such a
            // region has been processed.
            GameStateController.Get.currentCharacter.ignoreEnemy = false;
            GameStateController.Get.currentCharacter.ignoreFate = false;
        }
        else
        {
            // A region with neither enemies nor fate advances the war track and then reaches the
            // completion delegate.
            this.next = new AdvanceWarTrackCommand(next);
        }

        // The "entered" activity is submitted now, before the returned chain runs, so it appears
        // ahead of the "completed" one.
        ActivityController.Get.SubmitAndBrodcast("Activity-Obstacle-Phase", "ActivityEnteredObstaclePhase");
		return this.next;
	}
}

class IgnoreObsticlePhaseCommand : Command
{
    private bool ignoreEnemy = true;
    private bool ignoreFate = true;
    public IgnoreObsticlePhaseCommand(bool ignoreEnemy = true, bool ignoreFate = true, Command next = null)
	{
		this.next = next;
        this.ignoreFate = ignoreFate;
        this.ignoreEnemy = ignoreEnemy;
    }

    public override Command execute()
    {
        Region region = GameStateController.Get.currentCharacter.location.region;
        // The phase ends at once when the ignored kinds cover everything in the region, for
        // example ignoreFate in a region without enemies. Otherwise the flags are stored on the
        // character for ObsticlePhaseCommand to read.
        if ((ignoreEnemy && ignoreFate) || (ignoreFate && !region.areEnemies) || (ignoreEnemy && !region.isFate))
        {
            GameStateController.Get.currentCharacter.obsticlePhase = Character.ObsticlePhase.DONE;
			HUDController.Get.renderDefault();
        }
        else
        {
            GameStateController.Get.currentCharacter.ignoreEnemy = ignoreEnemy;
            GameStateController.Get.currentCharacter.ignoreFate = ignoreFate;
        }

        // A notification appears only when at least one kind is ignored. With both flags false the
        // chain simply continues.
        if (ignoreEnemy || ignoreFate)
        {
            return new NotificationCommand(NotificationSystem.MessageFactory.createMsgIgnoredObsticles(ignoreEnemy, ignoreFate), next);
        }
        else
        {
            return next;
        }
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        Hashtable parameters = (Hashtable)json["params"];
        bool ignoreEnemy = true;
        bool ignoreFate = true;
        // Missing params or missing entries keep the defaults, which ignore both enemies and fate.
        if (parameters != null)
        {
            if (parameters["ignoreEnemy"] != null)
	            {
	                ignoreEnemy = (bool)parameters["ignoreEnemy"];
	            }
            if (parameters["ignoreFate"] != null)
            {
                ignoreFate = (bool)parameters["ignoreFate"];
            }
        }
        return new IgnoreObsticlePhaseCommand(ignoreEnemy, ignoreFate, success);
    }
}

class MoveAnimationDoneCallbackCommand : CallbackCommand
{
	private Character character;

	public MoveAnimationDoneCallbackCommand(Character character, Command next)
	{
		this.character = character;
		this.next = next;
	}

	public void OnDone(Location location)
	{
        // With no current character this returns without setting isDone, so the command keeps
        // returning itself.
        if (GameStateController.Get.currentCharacter == null)
        {
            return;
        }

        // Each wrap goes in front of the current next. Leads, added last, therefore run before
        // healing, and healing runs before the original next. Healing is added only on a heal
        // location when the character has wounds, and leads only when the current character is not
        // in remote mode.
        if (location.isHeal && this.character.characterActions.getRegularAndSevereWoundNumber(true) > 0)
        {
            this.next = new HealCommand(1, 1, false, this.next, false, true);
        }		
        
        if (!GameStateController.Get.currentCharacter.isRemoteMode())
        {
            this.next = new ApplayLocationLeadsCommand(location, character, this.next);
        }

		isDone = true;
	}
}

class TeleportCommand : Command
{
    private string locationName;
    private bool isRemote;

    public TeleportCommand(string locationName, bool isRemote = false, Command next = null)
	{
		this.next = next;
        this.locationName = locationName;
        this.isRemote = isRemote;
	}

	public override Command execute()
	{
        Character character = GameStateController.Get.currentCharacter;
        // An empty or unknown name yields null. The error is logged and the character stays put,
        // but the teleport message is still broadcast.
        Location location = this.GetTargetLocation(this.locationName);
        string activitySrcLocation = character.location.name;
        if (location != null)
        {
            location.PlaceCharacterInLocation(character);
            BoardCameraController.Get.FlyToCurrentCharacter();
            this.next = new DelegateCommand(delegate()
            {
                ActivityController.Get.Submit("Activity-Action-Move", string.Format(DynamicLocalization.instance.Get("ActivityWasMoved"), activitySrcLocation, location.name));
            }, this.next);
            if (!this.isRemote)
            {
                // The notification wraps the activity entry, so local players see the notification
                // before the entry is submitted.
                this.next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgTeleported(activitySrcLocation, location.name), this.next);
            }
        }
        else
        {
            Debug.LogError("Invalid location name: " + this.locationName);
        }

        RemoteController.Get.BroadcastMessage(new TeleportRemoteMessage(this.locationName), false);
        return this.next;
	}
	
    private Location GetTargetLocation(string locationName)
    {
        if( System.String.IsNullOrEmpty(locationName) ) {
            return null;
        }
        
		return Location.GetLocationByName(locationName);
	}

	public static Command create (Hashtable json, Command success, Command fail)
	{
		Hashtable parameters = (Hashtable)json [ "params"];
        // The empty default sends execute down its invalid-location path.
        string locationName = string.Empty;
        if (parameters["location"] != null)
        {
            locationName = (string)parameters["location"];
        }

		return new TeleportCommand(locationName, false, success);
	}
}

class SetPotionLockPerRoll : Command
{
    private RollDiceController.PotionLockType lockType;

    public SetPotionLockPerRoll(RollDiceController.PotionLockType lockType, Command next = null)
	{
		this.next = next;
        this.lockType = lockType;
	}

	public override Command execute()
	{
		RollDiceController.Get.potionLockPerRoll = lockType;
		return next;
	}
	
	public static Command create (Hashtable json, Command success, Command fail)
	{
		Hashtable parameters = (Hashtable)json [ "params"];
		RollDiceController.PotionLockType lockType = RollDiceController.PotionLockType.NONE;
		if (parameters["lockType"] != null)
		{
			// The string is parsed by EnumUtils.Parse and its Value is read directly. When
			// "lockType" is absent the lock is NONE.
			lockType = EnumUtils.Parse<RollDiceController.PotionLockType>((string)parameters["lockType"]).Value;
		}
		
		return new SetPotionLockPerRoll(lockType, success);
	}
}

class ApplayLocationLeadsCommand : Command
{
	private Character character;
	private Location location;
	
	public ApplayLocationLeadsCommand(Location location, Character character, Command next = null)
	{
		this.location = location;
		this.character = character;
		this.next = next;
	}
	
	public override Command execute()
	{
		if (location.hasLeads())
        {
            // The LeadModel starts from the character's current lead and takes the location's
            // three lead values. A selectable location lets the player choose through
            // SelectLeadsCommand; otherwise everything is granted as a resource. A location
            // without leads goes straight to next.
            LeadModel leadModel = new LeadModel(character.lead);
            leadModel.diplomacyLead = location.leadDiplomacy;
            leadModel.combatLead = location.leadCombat;
            leadModel.magicLead = location.leadMagic;

            if (location.leadSelectable)
            {
                return new SelectLeadsCommand(leadModel, true, this.next);
            }
            else
            {
                return new ResourceCommand(ResourceSet.create(leadModel), this.next);
            }
        }
		return this.next;
	}
}
