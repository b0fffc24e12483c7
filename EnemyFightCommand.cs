/*
 * Reveals an enemy card and hands control to EnemyFightCallbackCommand once the card is dismissed.
 * The interactive path waits for the player to select the card; if the enemy is already revealed
 * and skipShowIfReveal is set, OnDone runs at once and the card is not shown. The passive path
 * shows the card automatically and hooks OnDone to the view's hide event.
 */
using System;

using UnityEngine;

internal class EnemyFightCommand : ModedCommand {

	private Enemy enemy;
	private bool skipShowIfReveal;

	public EnemyFightCommand(Enemy enemy, Command next = null, bool skipShowIfReveal = false)
	{
		this.next = next;
		this.enemy = enemy;
		this.skipShowIfReveal = skipShowIfReveal;
	}

	private Command executeInternal(bool isInteractive)
	{
		// The callback captures next before it is reassigned, so the chain runs the show step,
		// then the callback, then the original next.
		EnemyFightCallbackCommand callback = new EnemyFightCallbackCommand(enemy, next);

		next = new HideCardViewCommand(new DelegateCommand(delegate()
		{
			bool isSkipShowEnemy = false;
			if (isInteractive)
			{
				UICardBase cardView = enemy.Instatiate();
				if (enemy.isRevealed && skipShowIfReveal)
				{
					callback.OnDone();
					isSkipShowEnemy = true;
				}
				else
				{
					cardView.onCardSelected = delegate(UICardBase card)
					{
						callback.OnDone();
						return true;
					};
				}
			}
			else
			{
				// auto hide cards
				CardViewController.Get.onHide += callback.OnDone;
			}

			// this need to come before next call;
			enemy.isRevealed = true;
			// ignore passive sake action 
			enemy.autoAttack = false;

			HUDController.Get.renderFightEnemy();
			if (!isSkipShowEnemy)
			{
				CardViewController.Get.Show(
					enemy,
					UICardBase.Action.Draw,
					UICardBase.Position.Any,
					!isInteractive ? UICardBase.State.VIEW_AUTO : UICardBase.State.SELECT_SIMPLE);
			}
			ActivityController.Get.SubmitCardAndBrodcast(
				enemy.id,
				enemy.getActivityIcon(),
				"ActivityBattlesEnemy",
				false,
				enemy.description.title);


		}, callback));

		return next;

	} 


	public override Command executeInteractive() {
		return executeInternal(true);
	}

	public override Command executePassive() {
		return executeInternal(false);
	}



}
