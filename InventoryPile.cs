/*
 * Shows a pile of cards in the HUD as one top card plus a count label, and opens the whole deck
 * through CardViewController when that top card is selected. BindDeck resets the pile and attaches
 * a UIDeck, and BindCard and UnBindCard add and remove cards. Each of these ends in UpdateCnt and
 * UpdateTopCard, so the counter and the shown top card follow the deck. The isShow flag marks the
 * open view: while it is set, UpdateTopCard does nothing and the counter stays collapsed.
 * OnHideInventory closes the view and queues the top-card refresh on CardViewController's onHide,
 * so the refresh runs after the close.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryPile : MonoBehaviour
{
	public UILabel counterLabel;
	public UITweenable counterLabelTweener;

	public Vector3 scale;

	public UIEventListener hideButtonListener;
	public UITweenable hideButton;

	public Card.Type type = Card.Type.Unknown;

	private Card topCard = null;

	private UIDeck deck = null;
	private Character owner;

	private int counter;

	private bool isEnabled = false;

	public int Counter
	{
		get { return counter; }
		set
		{
			// Negative values are clamped to zero before the label is written, so the label never
			// shows a negative count.
			counter = Mathf.Max(0, value);
			counterLabel.text = string.Format("{0}", counter);
		}
	}

	/// <summary>
	/// Maps each detailed card type to the group it is counted under. It is filled in Start, so it
	/// is empty before Start runs, and GetGroupType indexes it directly, so a type with no entry
	/// throws KeyNotFoundException.
	/// </summary>
	private Dictionary<Card.Type, Card.Type> typeToGroupTypeDictionary = new Dictionary<Card.Type, Card.Type>();

	private void initDictionary()
	{
		typeToGroupTypeDictionary[Card.Type.FateBad] = Card.Type.FateBad;
		typeToGroupTypeDictionary[Card.Type.FateGood] = Card.Type.FateGood;
		typeToGroupTypeDictionary[Card.Type.TrailCombatInvestigation] = Card.Type.TrailCombat;
		typeToGroupTypeDictionary[Card.Type.TrailCombatTrap] = Card.Type.TrailCombat;
		typeToGroupTypeDictionary[Card.Type.TrailDiplomacyInvestigationValuableInformation] = Card.Type.TrailDiplomacy;
		typeToGroupTypeDictionary[Card.Type.TrailDiplomacyInvestigation] = Card.Type.TrailDiplomacy;
		typeToGroupTypeDictionary[Card.Type.TrailDiplomacyTrap] = Card.Type.TrailDiplomacy;
		typeToGroupTypeDictionary[Card.Type.TrailMagicInvestigationLodgeOfSorceresses] = Card.Type.TrailMagic;
		typeToGroupTypeDictionary[Card.Type.TrailMagicInvestigationNilfgaard] = Card.Type.TrailMagic;
		typeToGroupTypeDictionary[Card.Type.TrailMagicInvestigationAenSeidhe] = Card.Type.TrailMagic;
		typeToGroupTypeDictionary[Card.Type.TrailMagicInvestigation] = Card.Type.TrailMagic;
		typeToGroupTypeDictionary[Card.Type.TrailMagicTrap] = Card.Type.TrailMagic;
		typeToGroupTypeDictionary[Card.Type.XPYarpenArmor] = Card.Type.XPYarpen;
		typeToGroupTypeDictionary[Card.Type.XPYarpenArmor] = Card.Type.XPYarpen;
		typeToGroupTypeDictionary[Card.Type.XPYarpenArmor] = Card.Type.XPYarpen;
		typeToGroupTypeDictionary[Card.Type.XPTrissSpell] = Card.Type.XPTriss;
		typeToGroupTypeDictionary[Card.Type.XPTrissMagicalObject] = Card.Type.XPTriss;
		typeToGroupTypeDictionary[Card.Type.XPGeraltSign] = Card.Type.XPGeralt;
		typeToGroupTypeDictionary[Card.Type.XPGeraltPotion] = Card.Type.XPGeralt;
		typeToGroupTypeDictionary[Card.Type.XPGeraltMedallion] = Card.Type.XPGeralt;
		typeToGroupTypeDictionary[Card.Type.XPDandelionFriend] = Card.Type.XPDandelion;
		typeToGroupTypeDictionary[Card.Type.XPDandelionSkill] = Card.Type.XPDandelion;
	}

	private Card.Type GetGroupType(Card.Type type)
	{
		Debug.Log("InventoryPile:GetGroupType: " + type);
		return typeToGroupTypeDictionary[type];
	}

	private bool IsCardView(Card card)
	{
		return card != null && card.isViewBinded();
	}

	public void SetEnable(bool isEnable)
	{
		this.isEnabled = isEnable;
		// While the deck view is open, the top card's state is left to that view; the flag is
		// still stored and the next UpdateTopCard applies it.
		if (IsCardView(topCard) && !this.isShow)
			topCard.view.Dispatch(isEnable ? UICardBase.State.USE_ACTIVE : UICardBase.State.VIEW);
	}

	// Use this for initialization
	void Start()
    {
		initDictionary();
    }

	public void OnHideInventory()
	{
		this.OnHideInventory(null);
	}

	private void HideButton()
	{
		hideButtonListener.onClick = null;
		hideButton.colapse();
		isShow = false;
	}

	public void OnHideInventory(GameObject go)
	{
		this.HideButton();
		// The refresh is added with += and runs when CardViewController reports that the close has
		// finished; the counter label comes back only if cards remain.
		CardViewController.Get.onHide += () =>
		{
			if(Counter > 0)
				counterLabelTweener.expand(false);
			UpdateTopCard();
		};
		CardViewController.Get.Hide(UICardBase.Action.Close);
	}

	public bool isShow{get;private set;}

	/// <summary>
	/// Called by name from the top card's selection handler after a short delay. isShow is set
	/// first, so updates that arrive while the view is open skip the top-card refresh; on an empty
	/// deck the method only logs, and isShow stays set.
	/// </summary>
	private void OnShowInventory()
	{
		isShow = true;
		List<Card> cards = deck.GetAll();
		if(cards.Count == 0)
		{
			Debug.LogWarning("InventoryPile deck empty");
			return;
		}

		// remove input lock from active cards
		if((topCard != null) && topCard.IsActive)
		{
			foreach(Card card in cards)
			{
				if(card.IsActive)
				{
					card.view.onCardSelected = (c) => 
					{
						if(deck.GetCount() > 0)
							OnHideInventory();
						else
							HideButton();

						return true;
					};
				}
				else
				{
					break;
				}
			}
		}
		
		// The handler removes itself on its first call and only then wires the hide button, so the
		// button is live only once the view reports that it has opened.
		CardViewController.Get.onShow = () =>
		{
			CardViewController.Get.onShow = null;

			hideButtonListener.onClick = this.OnHideInventory;
		};
		CardViewController.Get.Show(
			deck,
			UICardBase.Action.Open, 
			UICardBase.Position.Any, 
			UICardBase.State.USE_ACTIVE);
		// The hide button takes the place of the counter label while the deck is open.
		hideButton.expand(false);
		this.counterLabelTweener.colapse();
	}

	/// <summary>
	/// Returns the pile to its unbound state: zero count, hidden counter label, destroyed top-card
	/// view, and cleared open and enabled flags. BindDeck calls this before it attaches a new deck.
	/// </summary>
	private void Reset()
	{
		Counter = 0;
		counterLabelTweener.Reset(true, true);
		NGUITools.SetActive(counterLabelTweener.gameObject, false);
		DestroyCard(topCard);
		topCard = null;

		isShow = false;
		isEnabled = false;
	}

	private void DestroyCard(Card card)
	{
		if(IsCardView(card))
		{
			card.view.Destroy();
		}
	}

	/// <summary>
	/// After SortByActive, the card that GetBottom returns becomes the top card. Its view is bound
	/// or rebound at the pile's scale, the enabled state is applied, and selecting it opens the
	/// deck. The old top card's view is destroyed last, and only when that card differs from the
	/// new one.
	/// </summary>
	private void UpdateTopCard()
	{
		if(isShow)
			return;

		deck.SortByActive();
		Card newTopCard = deck.GetModel().GetBottom(); // in current order bottom is top card / random
		Card oldTopCard = null;

		if(topCard != null && topCard != newTopCard)
		{
			oldTopCard = topCard;
		}

		topCard = newTopCard;

		if(topCard != null)
		{
			// A card with no view gets one instantiated, and a view still in DECK state is moved
			// into the pile; views in any other state are kept as they are.
			if(!topCard.isViewBinded())
				deck.InstantiateCard(topCard, true, scale);
			else if(topCard.view.GetState() == UICardBase.State.DECK)
				topCard.view.OnInventoryBind(scale);
		
			topCard.view.Dispatch(isEnabled ? UICardBase.State.USE_ACTIVE : UICardBase.State.VIEW);

			topCard.view.onCardSelected = (c) => 
			{
				// Opening is deferred with Invoke by 0.01 seconds rather than called directly
				// inside the selection callback.
				Invoke("OnShowInventory", 0.01f);

				return true;
			};
		}

		DestroyCard(oldTopCard);
	}

	/// <summary>
	/// Reset must run before the new deck is stored. Cards that are already active and not in the
	/// Yarpen team go through OnActiveChanged, which only refreshes the top card while the view is
	/// closed; UpdateCnt and UpdateTopCard then run once more.
	/// </summary>
	public void BindDeck(UIDeck deck)
	{
		Reset();
		this.deck = deck;
		List<Card> tmpCards = deck.GetModel().GetAll();

		foreach(var tmpCard in tmpCards)
		{
			if (!tmpCard.isYarpenTeam())
			{
				if (tmpCard.IsActive) {
					OnActiveChanged(tmpCard);
				}
			}
		}

		UpdateCnt();
		UpdateTopCard();
	}

	public UIDeck GetDeck()
	{
		return deck;
	}

	/// <summary>
	/// Subscribes the card to active changes and refreshes the count and top card. It then destroys
	/// the card's own view unless that card became the top card, so in the pile only the top card
	/// keeps a view.
	/// </summary>
	private void Bind(Card card)
	{
		if(card.IsActive)
		{
			OnActiveChanged(card);
		}

		card.onActiveChanged += OnActiveChanged;

		UpdateCnt();
		UpdateTopCard();

		// port from previous state;
		if (card != topCard && card.isViewBinded()) {
			card.view.Destroy();
		}
	}

	public void BindCard(Card card)
	{
		// In interactive mode, or while the deck is open, binding waits for CardViewController's
		// onHide; if the deck is open it is closed first so that event fires.
		if(HandController.Get.isInteractiveMode() || isShow)
		{
			if(this.isShow)
				OnHideInventory();

			CardViewController.Get.onHide += () =>
			{
				Bind(card);
			};
		}
		else
		{
			Bind(card);
		}
	}

	public void UnBindCard(Card card)
	{
		// The card is unsubscribed even when it is not in the deck; removal and clearing of
		// topCard happen only when GetIndex finds it.
		card.onActiveChanged -= OnActiveChanged;
		if(deck.GetIndex(card) >= 0)
		{
			deck.Remove(card);
			if(topCard == card) topCard = null;
		}

		UpdateCnt();
		UpdateTopCard();
	}

	public bool IsTopCard(Card card)
	{
		return topCard == card;
	}

	void UpdateCnt()
	{
		Counter = deck.GetCount();
		// The counter label shows only when the pile holds cards and the deck view is closed.
		if(Counter > 0 && !isShow)
			counterLabelTweener.expand(false);
		else
			counterLabelTweener.colapse();
	}

	void OnActiveChanged(Card card)
	{
		if(!isShow)
		{
			UpdateTopCard();
		}
	}

	public Vector3 tooltipOffset;
	public string tooltipTitle;

	public void OnTooltip(bool show)
	{
		if(show)
			UIFixedTooltip.Show(tooltipTitle, BuiltTootltipBody(), transform.localPosition + tooltipOffset);
		else
			UIFixedTooltip.Hide();
	}

	/// <summary>
	/// Builds one line per non-empty group, joined by newlines. For XP the localization key
	/// includes the deck owner's name. Example: a Fate pile with 2 FateGood cards and 3 others
	/// gives the good-fortune line with 2 and the foul-fate line with 3. For Trail, cards that are
	/// neither TrailCombat nor TrailMagic count as diplomacy. Any other pile type gives an empty
	/// string.
	/// </summary>
	string BuiltTootltipBody(){
		List<string> lines = new List<string>();
		if (type == Card.Type.XP) {
			lines.Add(string.Format(DynamicLocalization.instance.Get(string.Format("TooltipDeckDevelop{0}Title", deck.owner.name)), Counter));
		} else if (type == Card.Type.Fate) {
			int badCount = 0;
			int goodCount = 0;
			foreach (Card tmpCard in deck.GetModel().GetAll()) {
				if (tmpCard.isType(Card.Type.FateGood)) {
					goodCount += 1;	
				} else {
					badCount += 1;
				}
			}

			if (goodCount > 0) {
				lines.Add(string.Format(DynamicLocalization.instance.Get("TooltipDeckGoodFortuneTitle"), goodCount));
			}
			if (badCount > 0) {
				lines.Add(string.Format(DynamicLocalization.instance.Get("TooltipDeckFoulFateTitle"), badCount));
			}
		} else if (type == Card.Type.Trail) {
			
			int combatCount = 0;
			int magicCount = 0;
			int diploCount = 0;
			
			foreach (Card tmpCard in deck.GetModel().GetAll()) {
				if (tmpCard.isType(Card.Type.TrailCombat)) {
					combatCount += 1;	
				} else if (tmpCard.isType(Card.Type.TrailMagic)) {
					magicCount += 1;	
				} else {
					diploCount += 1;
				}
			}
			
			if (combatCount > 0) {
				lines.Add(string.Format(DynamicLocalization.instance.Get("TooltipDeckInvestigateCombatTitle"), combatCount));
			}
			if (magicCount > 0) {
				lines.Add(string.Format(DynamicLocalization.instance.Get("TooltipDeckInvestigateMagicTitle"), magicCount));
			}
			if (diploCount > 0) {
				lines.Add(string.Format(DynamicLocalization.instance.Get("TooltipDeckInvestigateDiplomacyTitle"), diploCount));
			}
		}
		return string.Join("\n",lines.ToArray());
	}
}
