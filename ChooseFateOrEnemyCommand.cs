/*
 * Offers the current region's bad fate and its enemies as alternatives. Each option is a command
 * chain that ends at next, and the move and remove flags decide whether the fate is drawn, removed
 * or moved and whether the enemy is fought, killed or moved. When both options exist, the
 * interactive path asks the player through a notification and the passive path lets the current
 * character's AI choose; with one option it runs directly. The static create reads the flags from
 * JSON and looks up the region only when the command runs.
 */
using UnityEngine;
using System.Collections;


/*
	BADFATE OR FIGHT ENEMY
	If ChooseEnemyCommand is bottom then bottom

	ALGORYTHM
		ChooseEnemyCommand 
		BUT
		IN THE CHOISE MENU INSTEAD OF FIGHT IS BAD FATE
		1.Check if enemy does exists cur region
		2.if not return go to BadFateCommand.cs
		3.If verion there is bad fate is need to add another ChoisePanel and 
		HUD button
		4. If just one version is included just execute proper 

*/
internal class ChooseFateOrEnemyCommand : ModedCommand {

	private readonly Region region;
	private readonly bool ignoreEnemy;
	private readonly bool ignoreFate;

	private readonly bool remove;
	private readonly bool move;
	private RegionDirection direction;

	public ChooseFateOrEnemyCommand(Region region, Command next, bool remove = false, bool move = false, bool ignoreFate = false, bool ignoreEnemy = false, 
		RegionDirection direction = RegionDirection.NEIGHBOURS)
	{
		this.next = next;
		this.region = region;
		this.ignoreFate = ignoreFate;
		this.ignoreEnemy = ignoreEnemy;
		this.remove = remove;
		this.move = move;
		this.direction = direction;
	}

	/// <summary>
	/// Both options are built before choosing, and each one continues to the same next. With
	/// neither, it returns next.
	/// </summary>
	public Command execute(bool isInteractive) {
		Command enemy = getEnemyCommand();
		Command fate = getBadFateCommand();

		if (enemy != null && fate != null) 
		{
			if (isInteractive) 
			{
				// move is tested before remove, so with both set the move message is shown. Fate
				// fills the first option slot and enemy the third, with the middle slot left null.
				next = new NotificationCommand(!move ? !remove ? NotificationSystem.MessageFactory.createMsgRegionDrawBadFateCardOrFightEnemy(region) : NotificationSystem.MessageFactory.createMsgRegionRemoveBadFateOrEnemy(region) : NotificationSystem.MessageFactory.createMsgRegionMoveBadFateOrEnemy(region), fate,
				                               null, enemy);
			}
			else 
			{
				CharacterAI ai = GameStateController.Get.currentCharacter.getAI();

				next = ai.selectFateOrEnemy(fate, enemy );
			}
		}
		else if (enemy != null)
		{
			next = enemy;
		} 
		else if (fate != null)
		{
			next = fate;
		} 
		else 
		{
			return next;
		}

		return next;	
	}


	private Command getBadFateCommand() 
	{
		// All three fate variants share the same precedence, move over remove. The command is
		// built even when the region has no fate and is then discarded by the return below.
		Command fate = !move ? !remove ? (Command)new BadFateCommand(next, region)
			: new ExecuteRemoveBadFateRegionCommand(next, region) : new MoveBadFateRegionCommand(null, direction, next);
		return !region.isFate || ignoreFate ? null : fate;
	}

	
	private Command getEnemyCommand() 
	{
		// Both operands are plain bools, so the non-short-circuit & gives the same result as &&.
		if(region.areEnemies & ignoreEnemy == false)
		{
			if( region.EnemyCount == 1)
			{
				// With exactly one enemy, the top card of the region's enemy deck is the target,
				// and the delegates below capture it.
				Enemy enemy = region.enemies.enemyDeck.GetModel().GetTop() as Enemy;

				if (move)
					return new CommandDelegateCommand(new CommandDelegate((Command command) => {

						return new RegionMoveCurrentEnemyCommand(
							enemy,
							null,
							direction, 
							command);
					}), next); 
				
				if (remove)
					return new CommandDelegateCommand(new CommandDelegate((Command command) => {

						// The activity entry is submitted only after the kill command, and the
						// chain then continues to the delegate's command.
						return new KillCardCommand(enemy, new DelegateCommand(() => {
							ActivityController.Get.Submit(
								enemy.getActivityIcon(),
								string.Format(DynamicLocalization.instance.Get("ActivityRemovedEnemyFromRegion"), region.regionIcon),
								false,
								true,
								Character.Type.NONE);
						}, command));
					}), next);
				
				return new EnemyCommand(enemy, next);
	
			}	

			// With several enemies, the whole enemy deck is drawn. SelectEnamyCallbackCommand,
			// which carries the same flags, replaces the default draw callback so that the picked
			// enemy gets the same handling.
			DrawCardStartCommand cd = new DrawCardStartCommand(region.enemies.enemyDeck, region.enemies.enemyDeck.GetCount(), null);
			cd.setCallBack(new SelectEnamyCallbackCommand(next, remove, region, move, direction));
			return cd;
		}

		return null;
	}
 
	public override Command executeInteractive() {
		return execute(true);
	}
	
	public override Command executePassive() {
		return execute(false);
	}

	/// <summary>
	/// A missing params table or key leaves every flag false and the direction NEIGHBOURS; an
	/// absent character name is passed to GetCharacter as null.
	/// </summary>
	public new static Command create(Hashtable json, Command success, Command fail) 
	{
		Hashtable paramaters = (Hashtable)json["params"];
		string character = null;
		bool ignoreEnemy = false;
		bool ignoreFate = false;
		bool remove = false;
		bool move = false;
		RegionDirection? direction = null;

		if (paramaters != null)
		{
			if (paramaters["character"] != null)
				character = (string)paramaters["character"];
			if (paramaters["ignoreEnemy"] != null)
				ignoreEnemy = (bool)paramaters["ignoreEnemy"];
			if (paramaters["ignoreFate"] != null)
				ignoreFate = (bool)paramaters["ignoreFate"];
			if (paramaters["remove"] != null)
				remove = (bool)paramaters["remove"];
			if (paramaters["move"] != null)
				move = (bool)paramaters["move"];
			if (paramaters["direction"] != null)
				direction = EnumUtils.Parse<RegionDirection>((string)paramaters["direction"]);


		}

		if (direction == null)
			direction = RegionDirection.NEIGHBOURS;

		return new CommandDelegateCommand( new CommandDelegate((Command command) => 
			{
				// The region is resolved at run time, so it reflects where the character stands
				// when the command executes, not when the JSON was parsed.
				Region region = GameStateController.Get.GetCharacter(character).location.region;

				// When the region holds neither enemies nor fate, the chooser is skipped entirely
				// and control passes straight to success.
				if (region.areEnemies || region.isFate)
				{
					return new ChooseFateOrEnemyCommand(region, command, remove, move, ignoreFate, ignoreEnemy, direction.Value);
				}
				return command; 
			}), success);
	}
}
