/*
 * Runs the card gallery menu. Reset fills a popup with sixteen deck groups, each with a localized
 * label and the group name as data. Picking a new group stores its name, and 0.1 s later
 * ChangeDeck loads that deck from GameStateController and shows all its cards. If cards are
 * already visible, they are hidden first and the new ones appear when the hide finishes. Escape or
 * an invite collapses the panel and raises onMenu; on destroy, the deck name is cleared so no deck
 * is shown.
 */
using UnityEngine;
using System;

public class SetupCardGallery : MonoBehaviour
{
    public UIPopupList popupList;
    public UIPanel popupPanel;

	private string deckName = string.Empty;
	private UIEventListener menuButtonListener;
	private UIAnimatedToogle toogle;
	private UIDeck deck;

	public event Action onMenu;

	void Awake()
	{
		toogle = GetComponent<UIAnimatedToogle>();
	}

	public void Reset()
	{
	    string[] deckGroupNames = new[] {
            "EnemyBig",
            "EnemyMedium",
            "EnemySmall",
            "FateBad",
            "FateGood",
            "QuestCombat",
            "QuestDiplomacy",
            "QuestMagic",
            "TrailCombat",
            "TrailDiplomacy",
            "TrailMagic",
            "XPDandelion",
            "XPGeralt",
            "XPTriss",
            "XPYarpen",
            "XPYarpenTeam"
        };

        popupList.Clear();

	    foreach (string groupName in deckGroupNames) {
            popupList.AddItem(DynamicLocalization.Localize("Deck" + groupName), groupName);
	    }

        // Shows the localized label of the first item added, so the popup text matches its first
        // entry.
        popupList.value = DynamicLocalization.Localize("DeckEnemyBig");
	}

	public void setupGui()
	{

	}
	
	private void Hide() {
		toogle.colapse(false);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnMenu();
		}
	}

	private void OnEnable()
	{
		OnlineGameController.Get.inviteReceived += OnMenu;
		toogle.onFinished += onFinished;
		TweenAlpha.Begin(popupPanel.gameObject, 0.3f, 1);
	}
	
	private void OnDisable()
	{
		OnlineGameController.Get.inviteReceived -= OnMenu;
		toogle.onFinished -= onFinished;
	}

    private void OnDestroy()
	{
		
		deckName = string.Empty;
		ChangeDeck();
	}

	void onFinished(bool isExpand)
	{
		if (isExpand)
			setupGui();
	}

	public void OnMenu()
	{
		Hide();

		if (onMenu != null) onMenu();
	}


	public void OnDeckChange()
	{
		// Only a changed name schedules a reload, so picking the current deck again does nothing.
		var newName = (string)(UIPopupList.current.data);

		if (deckName != newName)
		{
			deckName = newName;
			Invoke("ChangeDeck", 0.1f);
		}
	}

	private void ChangeDeck()
	{
		// An empty name sets deck to null, which ShowCards treats as nothing to show.
		if (string.IsNullOrEmpty(deckName)) deck = null;
		else deck = GameStateController.Get.GetDeck(deckName);

		CardGalleryCardViewController cgc = CardGalleryCardViewController.Get;
        // Without a gallery controller there is nowhere to show cards, so nothing else happens.
        if (cgc == null) return;

        if (cgc.isVisible)
        {
            CardGalleryCardViewController.Get.onHide += () => {
                ShowCards();
            };
            CardGalleryCardViewController.Get.Hide();
        }
        else ShowCards();
	}

    private void ShowCards()
    {
        if (deck == null) return;
        
        var cards = deck.GetAll();

        foreach (var card in cards)
        {
            // Moves each card's view under the gallery's item container before Show lays the cards
            // out as previews.
            card.view.Reparent(CardGalleryCardViewController.Get.viewItems);
        }

        CardGalleryCardViewController.Get.Show(cards, UICardBase.Action.Draw, UICardBase.Position.Any, UICardBase.State.PREVIEW, Card.Type.Unknown, false);
    }
}
