/*
 * Takes enemy cards off the top of a deck, sets their reveal and auto-attack flags from the
 * constructor, and pushes them onto a stack shared with the command that places them. When showing
 * is on and something was drawn, the cards are displayed first, and the chain reaches the original
 * next command only through a callback tied to the card view being hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

class DrawEnemyCommand : ModedCommand
{
    int amount;
    bool isAttack, isShow, isReveal;
    UIDeck deck;
    Stack<Enemy> enemies;

    public DrawEnemyCommand(Stack<Enemy> enemies, Card.Type type, int amount = 1, 
        bool isAttack = false, bool isShow = false, bool isReveal = false, Command next = null)
    {
        this.enemies = enemies;
        this.amount = amount;
        this.isShow = isShow;
        this.isAttack = isAttack;
        this.isReveal = isReveal;
        this.next = next;
        this.deck = GameStateController.Get.GetDeck(type);
    }

    Command executeInternal(bool isInteractive)
    {
        // Without showing, cards come from the deck's model; with showing, they come from the UI
        // deck itself.
        List<Card> cards = !this.isShow ? deck.GetModel().GetTop(amount) : this.deck.GetTop(amount);

        for (int i = 0; i < cards.Count; i++)
        {
            Enemy enemy = cards[i] as Enemy;
            enemy.isRevealed = isReveal;
            enemy.autoAttack = isAttack;
            this.enemies.Push(enemy);
        }

        if (cards.Count > 0 && this.isShow)
        {
            var callback = new DelegateCallbackCommand(null, next);

            // next is rewritten so the shown cards come before the rest of the chain; the callback
            // subscribed to the view's onHide event leads on to the original next.
            next = new HideCardViewCommand(new DelegateCommand(delegate ()
            {
                HUDController.Get.renderEnemyPreview(true, delegate () { CardViewController.Get.Hide(); });
                CardViewController.Get.onHide += callback.OnDone;
                CardViewController.Get.Show(cards, UICardBase.Action.Draw, UICardBase.Position.Any, isInteractive ? UICardBase.State.PREVIEW : UICardBase.State.VIEW_AUTO); }, callback));
        }

        return next;
    }

    public override Command executeInteractive()
    {
        return executeInternal(true);
    }

    public override Command executePassive()
    {
        return executeInternal(false);
    }
}
