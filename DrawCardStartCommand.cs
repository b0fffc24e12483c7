/*
 * Draws cards from a deck and hands them to a DrawCardCallbackCommand that resolves the chosen
 * card. execute records the deck on the current character and dispatches CardDraw triggers. Inside
 * a deferred delegate it then recomputes a variable amount, consumes a one-shot draw block for
 * this deck and falls through to the mode-specific path. The interactive path shows the cards and
 * routes each view's selection to the callback; the passive path lets the AI pick. create builds
 * the command from JSON, sends Investigation draws elsewhere and prefixes fate draws with a
 * notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;




/*
	
	Does
	1. Prepairs cards to be drawn, but doesn't fire any commands.
	2. DrawCardCallbackCommand holds all cards to be parced. Remember to set flag on what to do with cards when all are 
	3. local amount of cards if either amount or variable_amount are given.
*/
internal class DrawCardStartCommand : ModedCommand
{
	private int amount;
	private UIDeck deck;
	private Hashtable variableAmount;
	private bool isDrawDiscarded;
	private DrawCardCallbackCommand callback;
	private string cardId;
	/// <summary>
	/// The filter is handed to the deck's GetTop or GetBottom together with amount.
	/// </summary>
	private Predicate<Card> match;

	public DrawCardStartCommand(UIDeck deck, int amount, Command next = null, Hashtable variableAmount = null, bool isDiscardAllRemaing = true
	                            ,bool isResolveAllRemaingSetback = false,bool isResolveOneRemaingSetback = false, bool isDrawDiscarded = false, bool isResolveAll = false, Predicate<Card> match = null)
	{
		this.next = next;
		this.deck = deck;
		this.amount = amount;
		this.variableAmount = variableAmount;
		this.isDrawDiscarded = isDrawDiscarded;
		this.match = match;
		
		// The callback is built right away around next. A later setCallBack replaces it, and the
		// discard and resolve flags given here are lost.
		callback = new DrawCardCallbackCommand(next, true, isDiscardAllRemaing, isResolveAllRemaingSetback, isResolveOneRemaingSetback, isResolveAll);
	}

	/// <summary>
	/// Draws one specific card by id. amount stays 0 and every discard and resolve flag is off.
	/// </summary>
	public DrawCardStartCommand(UIDeck deck, string cardId, Command next = null)
	{
		this.next = next;
		this.deck = deck;
		this.cardId = cardId;
		
		callback = new DrawCardCallbackCommand(next, true, false, false, false, false);
	}
	
	// Replacing anonimous delegates with simple containers on heap/stack \
	// causes tough problems that we can't fullfill player expectations
	// For example see bug about asking for card object and number at the same time
	// Instead we'll use Combine filters for multiple filters
	public void setFilter( Predicate<Card> match)
	{
		this.match = match;
	}
	
	/// <summary>
	/// Must be called before execution, because GetCards writes allCards into whichever callback is
	/// current at that moment.
	/// </summary>
	public void setCallBack(DrawCardCallbackCommand callback)
	{
		this.callback = callback;
	}

	private List<Card> GetCards()
	{
		List<Card> cards = new List<Card>();
		// A card id takes precedence over amount. An id that is not found yields an empty list,
		// which both execution paths treat as an empty deck.
		if(string.IsNullOrEmpty(cardId))
		{
			// Drawing discarded cards takes them from the bottom of the deck instead of the top.
			cards = isDrawDiscarded ? deck.GetBottom(amount, match) : deck.GetTop(this.amount, match);
		}
		else
		{

			Card card = (Card)deck.FindById(cardId);
			if(card != null)
			{
				cards.Add(card);
			}
		}

		callback.allCards = cards;
		return cards;
	}
	
	public override Command execute() {

		// The deck is recorded before the CardDraw triggers run, so triggered tasks can see which
		// deck type is being drawn.
		GameStateController.Get.currentCharacter.lastDeckTypeDrawed = deck.id;


        return new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.CardDraw,
            new CommandDelegateCommand(new CommandDelegate((Command command) =>
                {
                    // we dynamically calculate amount because previouse commands 
                    // might change amount value for example in the same HABIT card
                    if (variableAmount != null)
                    {
                        amount = ResourceSet.getAmount(variableAmount);
                    }

                    // A pending block for this deck is cleared and cancels one card. For example,
                    // amount 2 becomes 1 and the draw proceeds, while amount 1 becomes 0 and the
                    // draw is skipped by returning the delegate's command.
                    if (GameStateController.Get.currentCharacter.drawCardTypeBlock == deck.id)
                    {
                        GameStateController.Get.currentCharacter.drawCardTypeBlock = string.Empty;
                        if (--amount <= 0)
                        {
                            return command;
                        }
                    }

                    // Falls through to ModedCommand's own execution, which leads to the
                    // interactive or passive path below.
                    return base.execute();
                }), next), false);

	}

	public override Command executeInteractive() {

		// For variable amounts the fate notification is queued here, because create adds it up
		// front only for fixed amounts.
		if (variableAmount != null && amount > 0) {			
			if(deck == GameStateController.Get.FateBadDeck) {
				CommandDispatcher.Get.InsertCommand(new NotificationCommand(
					NotificationSystem.MessageFactory.createMsgDrawBadFateCard()));
			}  else if(deck == GameStateController.Get.FateGoodDeck) {
				CommandDispatcher.Get.InsertCommand(new NotificationCommand(
					NotificationSystem.MessageFactory.createMsgDrawGoodFateCard()));
			}
		}

		
		List<Card> cards = GetCards();

		if(cards.Count > 0) {
				// Every drawn card view reports its selection to the same callback.
				callback.MonitorTrapCard = true;
				foreach(Card card in cards) {
					card.view.onCardSelected = callback.OnCardSelected;
				}


			// The delegate shows the cards, and control then passes to the callback, which
			// continues the chain after a selection.
			return new HideCardViewCommand(new DelegateCommand(() => {				

				// Decks whose card prefab carries a UIQuest component skip the draw-cards HUD.
				if(deck.cardPrefab.GetComponent<UIQuest>() == null)  {
					HUDController.Get.renderDrawCards();
				}

		        CardViewController.Get.Show(cards, UICardBase.Action.Draw);
			},callback));
				
		}
			
		// With no cards, the callback never runs and the chain continues directly to next.
		Debug.LogWarning ("TODO: deck is empty, take card from the graveiard?");
		return next;
		
	}

	public override Command executePassive() {	
		List<Card> cards = GetCards();

		if(cards.Count > 0) {
			CharacterAI ai = GameStateController.Get.currentCharacter.getAI();
			
			// The AI reports its choice through the callback's handler, and the callback is
			// returned so the flow continues through it.
			ai.pickCard(cards, deck, callback.OnCardSelected);
			return callback;
		}
		
		Debug.LogWarning("TODO: deck is empty, take card from the graveiard?");
		return next;
	}




	/// <summary>
	/// json must contain a params table. Missing flags keep the defaults set below, which discard
	/// the remaining setbacks and resolve nothing.
	/// </summary>
	public new static Command create(Hashtable json, Command success, Command fail) {
		Hashtable paramaters = (Hashtable)json["params"];

		UIDeck deck = null;
		Command draw = null;

		bool isDiscardAllRemaingSetback = true;
		bool isResolveAllRemaingSetback = false;
		bool isResolveOneRemaingSetback = false;
		bool isDrawDiscarded = false;
		bool isDrawGoodFateCardDiscardedByNotDadnelion = false;
		bool resolveAll = false;


		if (paramaters["drawDiscarded"] != null) 
		{
			isDrawDiscarded = (bool)paramaters["drawDiscarded"];
		}

		if (paramaters["discardAllRemaing"] != null) 
		{
			isDiscardAllRemaingSetback = (bool)paramaters["discardAllRemaing"];
		}

		if (paramaters["resolveAllRemaingSetback"] != null) 
		{
			isResolveAllRemaingSetback = (bool)paramaters["resolveAllRemaingSetback"];
		}
		
		if (paramaters["resolveAll"] != null) 
		{
			resolveAll = (bool)paramaters["resolveAll"];
		}

		if (paramaters["resolveOneRemaingSetback"] != null) 
		{
			isResolveOneRemaingSetback = (bool)paramaters["resolveOneRemaingSetback"];
		}

		if (paramaters["drawGoodFateCardDiscardedByNotDandelion"] != null)
		{
			isDrawGoodFateCardDiscardedByNotDadnelion = (bool)paramaters["drawGoodFateCardDiscardedByNotDandelion"];
		}


		int amount = 1;
		string deck_type = string.Empty;
		
		bool isVariableAmount = false;
		// variable_amount wins over amount. The whole params table is later passed as
		// variableAmount, so ResourceSet.getAmount reads it at draw time.
		if (paramaters["variable_amount"] != null) {
			isVariableAmount = true;			
		} else if (paramaters["amount"] != null)  {
			amount = (int)paramaters["amount"];
		} 

		deck_type = (string)paramaters["deck"];
		// Investigation draws go through the investigation command, which has its own passive path.
		if(string.Compare(deck_type, "Investigation") == 0) {
			draw = new InvestigationCommand(success, amount, true, isDiscardAllRemaingSetback, isResolveAllRemaingSetback, isResolveOneRemaingSetback, isDrawDiscarded, resolveAll);
		} else {


			// XP maps to the current character's development deck, and every other name is looked
			// up with GetDeck.
			if(string.Compare(deck_type, "XP") == 0) {
				deck = GameStateController.Get.GetCharacterDevelopmentDeck(GameStateController.Get.currentCharacter.characterType);
			} else {
				deck = GameStateController.Get.GetDeck(deck_type);
			}
			
			// drawDiscarded
			// We need apropriete set of cards.
			// When we deal with general drawing, we want also collect previous effects.
			// For good fate cards we don't take it into consideration, if you're dealing with Dandelion.


			if(deck == GameStateController.Get.FateGoodDeck && isDrawGoodFateCardDiscardedByNotDadnelion != false)
			{
				// Takes one stored card id through Pop and draws exactly that card, ignoring
				// amount and the discard and resolve flags.
				draw = new DrawCardStartCommand(deck, GameStateController.Get.discardedGoodFateCardsByNotDadnelion.Pop(), success);
			}
			else 
			{
				draw = new DrawCardStartCommand(deck, amount, success,
				                                !isVariableAmount ? null : paramaters,
				                                isDiscardAllRemaingSetback, isResolveAllRemaingSetback,
				                                isResolveOneRemaingSetback, isDrawDiscarded, resolveAll);	
			}
		}

		// Investigation leaves deck null, so it matches neither fate deck and gets no notification
		// here.
		if(GameStateController.Get.currentCharacter.isInteractiveMode() && !isVariableAmount) {
			if(deck == GameStateController.Get.FateBadDeck) {
				draw = new NotificationCommand(
					NotificationSystem.MessageFactory.createMsgDrawBadFateCard(), 
					draw, null, null);
			}  else if(deck == GameStateController.Get.FateGoodDeck) {
				draw = new NotificationCommand(
					NotificationSystem.MessageFactory.createMsgDrawGoodFateCard(), 
					draw, null, null);
			}
		}
		
		return new HideCardViewCommand(draw);
	}
}
