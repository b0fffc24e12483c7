/*
 * Commands for map selection and enemy placement. Each callback command registers itself as the
 * single static Region.onSelected handler when constructed and moves each chosen region from the
 * caller's regionsOfInterest list into its own list. On OnDone it unhooks from placing-finished
 * and from Region.onSelected, hides the map info and builds follow-up commands around a trigger
 * dispatch. Because the handler is one static field, constructing another such callback replaces
 * the previous one. ReplaceEnemyCommand and PlacePenaltyCommand are plain chain steps that remove
 * and re-place enemies or charge victory points.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

class SelectLocationCommand : Command
	{
	Location location;

	public SelectLocationCommand(Location location, Command next = null)
		{
		this.next = next;
		this.location = location;
		}
		
	public override Command execute()
		{
		location.SetIdle(false);
		location.SetSelected();
		return next;
		}
	}

class PlacingCallBackCommand : CallbackCommand
	{
	public PlacingCallBackCommand(Command next)
		{
		this.next = next;
		}
		
	public void OnDone()
		{
		HandController.Get.onPlacingActionFinished -= OnDone;
		// The place-action triggers are dispatched before the original next continues.
		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.ActionPlace, next);
		this.isDone = true;
		}
	}

class PlacingEnemyCallBackCommand : CallbackCommand
	{
	List<Region> regions;
	Stack<Enemy> enemies;
	List<Region> regionsOfInterest;

	Stack<Enemy> autoAttackEnemies;

	public PlacingEnemyCallBackCommand(Stack<Enemy> enemies, List<Region> regionsOfInterest, Command next)
		{
		this.enemies = enemies;
		this.next = next;
		
		regions = new List<Region>();
		this.regionsOfInterest = regionsOfInterest;
		
		autoAttackEnemies = new Stack<Enemy>();

		Region.onSelected = onSelected;
		}

	private void onSelected(Region region)
		{
		regionsOfInterest.Remove(region);
		regions.Add(region);

		// The loop empties the stack, so all remaining enemies go to the first region selected;
		// later selections only record the region.
		while(enemies.Count > 0)
			{
			Enemy enemy = enemies.Pop();
			region.enemies.Bind(enemy);

			// Auto-attacking enemies are pushed in pop order so that OnDone can turn each of them
			// into a fight.
			if(enemy.autoAttack)
				autoAttackEnemies.Push(enemy);
			}
		}
		
	public void OnDone()
		{
		HUDController.Get.hideMapInfo();
		HandController.Get.onPlacingActionFinished -= OnDone;
		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.PlaceRegionEnemy, next);
		Region.onSelected = null;

		// Each pop wraps outside the previous fight, so fights run in placement order. For
		// example, placing A, B, C gives fights A, B, C, and all of them run before the
		// PlaceRegionEnemy triggers.
		while(autoAttackEnemies.Count > 0)
			next = new EnemyFightCommand(autoAttackEnemies.Pop(), next, false);

		this.isDone = true;
		}
	}

class RemoveEnemyCallBackCommand : CallbackCommand
	{
	List<Region> regions;
	List<Region> regionsOfInterest;

	public RemoveEnemyCallBackCommand(List<Region> regionsOfInterest, Command next)
		{
		this.next = next;
		
		regions = new List<Region>();
		this.regionsOfInterest = regionsOfInterest;
		
		Region.onSelected = onSelected;
		}

	private void onSelected(Region region)
		{
		regionsOfInterest.Remove(region);
		regions.Add(region);
		}
		
	public void OnDone()
		{
		HUDController.Get.hideMapInfo();
		HandController.Get.onPlacingActionFinished -= OnDone;
		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.PlaceRegionEnemy, next);
		Region.onSelected = null;

		// Each selected region gets a choice step wrapped outside the triggers. The last selected
		// region is therefore handled first, and the triggers run after all of them.
		foreach(Region region in regions)
			next = new ChooseFateOrEnemyCommand(region, next, true, false, true, false, RegionDirection.NEIGHBOURS);
		
		this.isDone = true;
		}
	}

class ReplaceEnemyCallBackCommand : CallbackCommand
	{
	List<Region> regions;
	List<Region> regionsOfInterest;
	Card.Type removeType;
	Card.Type replaceType;

	public ReplaceEnemyCallBackCommand(List<Region> regionsOfInterest, Command next, Card.Type removeType, Card.Type replaceType)
		{
		this.next = next;
		
		regions = new List<Region>();
		this.regionsOfInterest = regionsOfInterest;
		
		Region.onSelected = onSelected;

		this.removeType = removeType;
		this.replaceType = replaceType;
		}

	private void onSelected(Region region)
		{
		regionsOfInterest.Remove(region);
		regions.Add(region);
		}
		
	public void OnDone()
		{
		HUDController.Get.hideMapInfo();
		HandController.Get.onPlacingActionFinished -= OnDone;
		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.PlaceRegionEnemy, next);
		Region.onSelected = null;

		// As in the remove case, replacements run in reverse selection order and ahead of the
		// PlaceRegionEnemy triggers.
		foreach(Region region in regions)
			next = new ReplaceEnemyCommand(region, removeType, replaceType, next);
		
		isDone = true;
		}
	}

class ReplaceEnemyCommand : Command
	{
	Region region;
	Card.Type removeType;
	Card.Type replaceType;

	public ReplaceEnemyCommand(Region region, Card.Type removeType, Card.Type replaceType, Command next)
		{
		this.next = next;
		this.region = region;
		this.removeType = removeType;
		this.replaceType = replaceType;
		}

	/// <summary>
	/// Kills the enemy card, then logs its removal from this region, then continues with next.
	/// </summary>
	private Command getRemoveCommand(Enemy enemy, Command next)
		{
		return new KillCardCommand(enemy, new DelegateCommand(()=>
		   		{
				ActivityController.Get.Submit(enemy.getActivityIcon(), 
				                              string.Format(DynamicLocalization.instance.Get("ActivityRemovedEnemyFromRegion"), region.regionIcon),
					false);
				},
                next));
		}

	public override Command execute()
		{
		List<Region> regionsOfInterest = new List<Region>();
		// The placement step is built first, around an empty list that the loop fills afterwards.
		// Because the same list object is shared, the placement step sees every entry when it runs
		// after all the kills.
		next = new RegionPlaceEnemyCommand(replaceType, regionsOfInterest, next);

		foreach(Enemy enemy in region.enemies.enemyDeck.GetModel().FindAll(item => item.type == removeType))
			{
			// The region is added once per matching enemy, so two matching enemies put it in the
			// list twice. With no match the list stays empty and only the placement step remains.
			regionsOfInterest.Add(region);
			next = getRemoveCommand(enemy, next);
			}

		return next;
		}
	}

class PlacingBadFateCallBackCommand : CallbackCommand
	{
	List<Region> regions;
	List<Region> regionsOfInterest;
	bool value;

	public PlacingBadFateCallBackCommand(List<Region> regionsOfInterest, Command next, bool value = true)
		{
		this.next = next;
		
		regions = new List<Region>();
		this.regionsOfInterest = regionsOfInterest;

		this.value = value;

		Region.onSelected = onSelected;
		}

	private void onSelected(Region region)
		{
		regionsOfInterest.Remove(region);
		regions.Add(region);
		// A value of true marks the region as fate and false clears the mark. The flag is set at
		// selection time, not in OnDone.
		region.isFate = value;
		}
		
	public void OnDone()
		{
		HUDController.Get.hideMapInfo();
		HandController.Get.onPlacingActionFinished -= OnDone;
		next = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.PlaceRegionBadFate, next);
		Region.onSelected = null;
		
		isDone = true;
		}
	}

class PlacePenaltyCommand : Command
	{
	HandPlaceType placeType;
	IPlaceable amountSource;
	int rate;
	int amount;

	public PlacePenaltyCommand(HandPlaceType placeType, IPlaceable amountSource, Command next = null, int rate = -2)
		{
		this.next = next;
		this.amountSource = amountSource;
		this.rate = rate;
		this.placeType = placeType;
		}

	public override Command execute ()
		{
		amount = amountSource.getAmount();
		// A non-positive amount adds no penalty and passes straight to next.
		if(amount > 0)
			{
			// With the default rate of -2, an amount of 3 gives -6 victory points.
			int total = rate * amount;
			next = new ResourceCommand(new VictoryPointsResource(total), next, true);

			// Only interactive characters see the penalty notification before the points change.
			if(GameStateController.Get.currentCharacter.isInteractiveMode())
				return new NotificationCommand(NotificationSystem.MessageFactory.createMsgPlacePenalty(placeType, total, amount, amountSource.getAction()), next);
			}

		return next;
		}
	}
