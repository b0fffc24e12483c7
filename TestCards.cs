/*
 * A debug panel for testing cards: the user picks a deck, then a card from that deck, and submits
 * a command for it. It stays hidden unless UtilsSingleton.Get.debug is true when a game starts.
 * Choosing a deck resolves it in ResolveDeck and refills the card list in ResetCards. Choosing a
 * card stores cardId and enables the draw button. Pressing draw builds a command from the id's
 * prefix, submits it, and refills the list. HandController's enable-change event gates all of
 * these controls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TestCards : MonoBehaviour {

    /// <summary>
    /// Toggle whose change handler OnShowToogle expands tweenPanel when on and collapses it when
    /// off.
    /// </summary>
    public UIToggle shwoToogle;
    public UITweenable tweenPanel;
    
	public UIButton UIDrawButton;
	public GameStateController GameStateController;

	public ButtonScrollList deckScrollList;
	public ButtonScrollList cardScrollList;

	/// <summary>
	/// Placeholder entries placed in each list; selecting one clears the matching selection instead
	/// of choosing an item.
	/// </summary>
	private  String SELECT_CARD = "Select Card";
	private  String SELECT_DECK = "Select Deck";

    /// <summary>
    /// Deck whose cards fill cardScrollList; null while the deck placeholder is selected.
    /// </summary>
    private UIDeck deck;
    /// <summary>
    /// An empty string means no card is chosen; ResetCards sets it to empty.
    /// </summary>
    private string cardId;

    private void Awake()
    {
		// The panel starts hidden and is shown again only through the onStartGame subscription
		// below.
		Hide();

		GameStateController.Get.onStartGame += Show;
		GameStateController.Get.onEndGame += Hide;
		GameStateController.Get.onMenu += Hide;
    }

	private void Hide(){
		NGUITools.SetActive(gameObject, false);
	}

	private void Show(){
		NGUITools.SetActive(gameObject, UtilsSingleton.Get.debug);
	}
	
	void Start () {
        deckScrollList.Clear();
        deckScrollList.Add(SELECT_DECK, true);
        deckScrollList.Add("Foul Fate", "FateBad");
		deckScrollList.Add ("Good Fortune", "FateGood");
        deckScrollList.Add("Golden Monster", "EnemyBig");
        deckScrollList.Add("Silver Monster", "EnemyMedium");
        deckScrollList.Add("Bronze Monster", "EnemySmall");
		deckScrollList.Add("Red Investigation", "TrailCombat");
		deckScrollList.Add("Purple Investigation", "TrailDiplomacy");
		deckScrollList.Add("Blue Investigation", "TrailMagic");
        // This entry has no separate value argument; ResolveDeck maps "Development" to the current
        // character's XP deck instead of calling GetDeck.
        deckScrollList.Add("Development");
		deckScrollList.value = SELECT_DECK;
		
		// The draw button and card list stay disabled until HandController reports that it is
		// enabled.
		SetEnabled(false);

        deckScrollList.GetParentButon().isEnabled = false;
		
		HandController.Get.onEnableChange += onEnableChange;
	}

    void OnEnable()
    {
        deckScrollList.onSelect += HandleDeckScrollList;
        cardScrollList.onSelect += HandleCardScrollList;
        EventDelegate.Add(shwoToogle.onChange, OnShowToogle);
    }

    void OnDisable()
    {
        // HandController.Get is checked for null before unsubscribing.
        if (HandController.Get != null)
        {
            HandController.Get.onEnableChange -= onEnableChange;
        }
        deckScrollList.onSelect -= HandleDeckScrollList;
        cardScrollList.onSelect -= HandleCardScrollList;
        EventDelegate.Remove(shwoToogle.onChange, OnShowToogle);
    }

    void OnShowToogle()
    {
        if (UIToggle.current.value)
        {
            tweenPanel.expand(false);
        }
        else
        {
            tweenPanel.colapse();
        }
    }

    /// <summary>
    /// When enabled with a deck and no card, the card list is rebuilt; when enabled with a chosen
    /// card, only the controls are re-enabled; with no deck, nothing changes except the deck list.
    /// When disabled, all of it is greyed out.
    /// </summary>
    private void onEnableChange() {
		bool isEnabled =  HandController.Get.IsEnabled();

		if (isEnabled == true) {
            if (deck != null) {
                if (string.IsNullOrEmpty(cardId))
                {
                    ResetCards();
                }
                else
                {
                    SetEnabled(true);
                }
            }
		} else {
			SetEnabled(false);
		}

		deckScrollList.GetParentButon().isEnabled = isEnabled;
	}

	private void SetEnabled (bool value) {
		UIDrawButton.isEnabled = value;
		cardScrollList.GetParentButon().isEnabled = value;
	}

	public void HandleDrawCardClick() {
        // Disabled first so the button cannot be pressed again while the command is built;
        // ResetCards then clears cardId and refills the list.
        UIDrawButton.isEnabled = false;
        ExecuteDrawCard();

		ResetCards();
	}

	/// <summary>
	/// Command type is chosen by id prefix: "XPYTC" ids wrap the card's own use command in
	/// AutoShowCardCommand, "EMC", "ESC" or "EBC" ids start an enemy fight, and any other id,
	/// including an empty one, becomes a DrawCardStartCommand for the deck.
	/// </summary>
	private void ExecuteDrawCard() {
        Command cmd = null;

        if (cardId.StartsWith("XPYTC"))
        {
            Card card = deck.FindById(cardId);
            cmd = new AutoShowCardCommand(card, card.createUseCommand());
        }
        else if (cardId.StartsWith("EMC") || cardId.StartsWith("ESC") || cardId.StartsWith("EBC"))
        {
            Card card = deck.FindById(cardId);
            cmd = new EnemyFightCommand(card as Enemy, null, false);

        }
        else
        {
            cmd = new DrawCardStartCommand(deck, cardId);
        }

        CommandDispatcher.Get.SubmitCommand(cmd);

	}

    public void HandleDeckScrollList()
    {
        if (ButtonScrollList.current.value == SELECT_DECK)
        {
            deck = null;
            // Passing false leaves the card list empty except for its placeholder, and greys out
            // its parent button.
            ResetCards(false);
        } else
        {
            deck = ResolveDeck(ButtonScrollList.current.value);
            ResetCards();
        }
    }

	public void HandleCardScrollList() {
        if (ButtonScrollList.current.value == SELECT_CARD)
        {
			cardId = string.Empty;
			// The draw button is enabled even for the placeholder, leaving cardId empty.
			UIDrawButton.isEnabled = true;
		}
        else
        {
			cardId = ButtonScrollList.current.value;
			UIDrawButton.isEnabled = true;
		}
	}
    
    private UIDeck ResolveDeck(String label)
	{
        if (label == "Development")
        {
            return GameStateController.Get.currentCharacter.XPDeck;
        }
		return this.GameStateController.GetDeck (ButtonScrollList.current.value);
	}
    
	/// <summary>
	/// Clears the selection, refills the list from the deck's model when add is true and a deck
	/// exists, then appends and selects the placeholder.
	/// </summary>
	private void ResetCards(bool add = true) {
        cardScrollList.GetParentButon().isEnabled = add;
        
		UIDrawButton.isEnabled = false;
		cardId = string.Empty;
		cardScrollList.Clear ();
		
        if (add && deck != null)
        {
            List<Card> cards = deck.GetModel().GetAll();
            foreach(Card card in cards) {
                AddCard(card);
            }
            // Sorted with a logical string comparison of labels; the placeholder is added after
            // the sort, so the sort never moves it.
            cardScrollList.mButtonList.Sort((item1, item2) => StringLogicalComparer.Compare(item1.labelText, item2.labelText));
        }
		cardScrollList.Add(SELECT_CARD, true);
		cardScrollList.value = SELECT_CARD;
	}
	
	private void AddCard(Card card) {
        // For example, id "A1" with localized title "Big\nRat" gives the label "[A1] Big Rat", and
        // the id is stored as the entry's value.
        string label = string.Format("[{0}] {1}", card.id, DynamicLocalization.Localize(card.description.title).Replace("\n", " "));
        cardScrollList.Add(label, card.id);
    }
}
