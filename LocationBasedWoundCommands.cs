/*
 * Handles wounds tied to a location for a character type. ApplyLocationBasedWoundCommand registers
 * a new wound on a location, and CheckLocationBasedWoundsCommand turns the wounds a character
 * meets there into wound placements. AdvanceWarTrackCommand queues the war track's command and
 * logs it. The create methods read their settings from a json "params" table.
 */
using System;

class CheckLocationBasedWoundsCommand : Command
	{
	Character character;
	Location location;

	public CheckLocationBasedWoundsCommand(Character character, Location location, Command next = null)
		{
		this.character = character;
		this.location = location;
		this.next = next;
		}

	public override Command execute ()
		{
		var locsBasedWounds = location.getLocationBasedWoundsFor(character.characterType);

		// Nothing happens at a healing location or when no wounds exist for this character type;
		// in both cases next is returned unchanged.
		if(!location.isHeal && locsBasedWounds != null && locsBasedWounds.Count > 0)
			{
			//damage
			foreach(var w in locsBasedWounds)
				{
				// Each entry places exactly one wound and counts one use. Because every step wraps
				// the previous next, the last entry's wound is placed first.
				next = new PlaceWoundCommand(w.WoundState, 1, next);
				w.inceraseWoundUsed();
				}

			// The notification wraps outside all the placements, so it is shown first. Its count
			// is taken before inactive entries are removed.
			if(GameStateController.Get.currentCharacter.isInteractiveMode())
				next = new NotificationCommand(NotificationSystem.MessageFactory.createMsgLocationBasedWound(locsBasedWounds.Count), next);

			//remove old ones
			locsBasedWounds.RemoveAll(w=>!w.woundsActive);
			}

		return next;
		}
	}

class ApplyLocationBasedWoundCommand : Command
	{
	Character.Type characterType;
	Location location;
	WoundState woundState;
	int amount;

	public ApplyLocationBasedWoundCommand(Character.Type characterType, Location location, WoundState woundState, int amount, Command next = null)
		{
		this.characterType = characterType;
		this.location = location;
		this.woundState = woundState;
		this.amount = amount;
		this.next = next;
		}
		
	public override Command execute ()
		{
		var wound = new LocationBasedWound(woundState, amount);

		//apply new wound
		location.applyLocationBasedWounds(characterType, wound);

		return next;
		}

	public static Command create(System.Collections.Hashtable json, Command success, Command fail)
		{
		System.Collections.Hashtable args = (System.Collections.Hashtable)json["params"];

		Character.Type type = EnumUtils.Parse<Character.Type>((string)args["character"]).Value;
		Location location = Location.GetLocationByName((string)args["location"]);

		// The wound value must be stored as an int: 1 gives REGULAR, 2 gives POISONED and any
		// other value throws ArgumentException.
		int woundInt = (int)args["wound"];
		WoundState wound = WoundState.NONE;
		switch (woundInt)
			{
			case 1:
				wound = WoundState.REGULAR;
				break;
			case 2:
				wound = WoundState.POISONED;
				break;
			default:
				throw new ArgumentException();
			}

		// amount is optional and defaults to a single wound.
		int amount = 1;
		if(args["amount"] != null)
			amount = (int)args["amount"];

		return new ApplyLocationBasedWoundCommand(type, location, wound, amount, success);
		}
	}

class AdvanceWarTrackCommand : Command
	{
	public AdvanceWarTrackCommand(Command next)
		{
		this.next = next;
		}

	public override Command execute()
		{
		CommandDispatcher.Get.InsertCommand(GameStateController.Get.warTrack.getCommand());
		ActivityController.Get.SubmitAndBrodcast("Activity-Wartrack", "ActivityAdvancedWarTrack");
		return next;
		}

	public static Command create(System.Collections.Hashtable json, Command success, Command fail)
		{
		return new AdvanceWarTrackCommand(success);
		}
	}
