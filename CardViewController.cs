/*
 * Shows a horizontal, scrollable row of card views and hides it again, acting as a scene-wide
 * singleton reached through Get. Each public Show overload appends UICardBase items to the cards
 * list and starts the Show coroutine. The coroutine waits for the end of the frame, filters the
 * list by card type, resets the scroll panel and asks every card to animate in, counting
 * completions down before firing onShow. Hide moves the list into cardsToHide and counts hide
 * completions the same way, then restores the roll-result panel and the hand and fires onHide.
 * Both onShow and onHide are cleared after they run, so each assignment fires at most once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CardViewController : MonoBehaviour
{
    public static readonly float autoHideDelay = 2.0f;

    private static CardViewController instance;

    public static CardViewController Get
    {
        get { return instance; }
    }

    private void Awake()
    {
        // The first instance claims the static slot. Any later one logs a warning and destroys its
        // whole GameObject, so Get keeps returning the first.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning(String.Format("Duplicated singleton: {0} on: {1}", instance, this));
            Destroy(this.gameObject);
        }
    }

	public bool isVisible { get; private set; }

    public Action onHide;
    public Action onShow;

    public GameObject dragCollider;
    public Transform viewItems;

    private UIScrollView scrollView;
    private List<UICardBase> cards;

    private Vector4 clipRegion;

    /// <summary>
    /// Holds the cards of a hide in progress and is emptied by onViewHideComplet once every one of
    /// them has reported its hide finished.
    /// </summary>
    public List<UICardBase> cardsToHide;

    void Start()
    {
        scrollView = viewItems.parent.GetComponent<UIScrollView>();
        cards = new List<UICardBase>();
        clipRegion = scrollView.panel.finalClipRegion;
        // The stored clip width is replaced by the screen width read once here, so every later
        // Show resets the panel to that width.
        clipRegion.z = GetWindowSize().x;
    }

    public void Show(UIDeck deck, UICardBase.Action action = UICardBase.Action.Draw, UICardBase.Position position = UICardBase.Position.Any, UICardBase.State state = UICardBase.State.VIEW, Card.Type filter = Card.Type.Unknown, bool reversFilter = false)
    {
        // Cards are appended to any already in the list. Only Hide and RemoveCard take cards out
        // of it.
        foreach (Transform item in deck.items)
        {
            this.cards.Add(item.GetComponent<UICardBase>());
        }

        StartCoroutine(Show(action, position, state, filter, reversFilter));
    }

    public void Show(Card card, UICardBase.Action action = UICardBase.Action.Draw, UICardBase.Position position = UICardBase.Position.Any, UICardBase.State state = UICardBase.State.VIEW, Card.Type filter = Card.Type.Unknown, bool reversFilter = false)
    {
        var uiCard = card.Instatiate();
        uiCard.gameObject.layer = this.gameObject.layer;
        this.cards.Add(uiCard);
        StartCoroutine(Show(action, position, state, filter, reversFilter));
    }

    public void Show(List<Card> cardsToShow, UICardBase.Action action = UICardBase.Action.Draw, UICardBase.Position position = UICardBase.Position.Any, UICardBase.State state = UICardBase.State.VIEW, Card.Type filter = Card.Type.Unknown, bool reversFilter = false)
    {
        foreach (Card card in cardsToShow)
        {
            this.cards.Add(card.Instatiate());
        }

        StartCoroutine(Show(action, position, state, filter, reversFilter));
    }

    private Vector2 GetWindowSize()
    {
        return NGUITools.screenSize;
    }

    private IEnumerator Show(UICardBase.Action action, UICardBase.Position position, UICardBase.State state, Card.Type filter, bool reversFilter)
    {
        yield return new WaitForEndOfFrame();
        if (RollDiceController.Get.isOpen)
        {
			RollDiceController.Get.rollResultPanel.colapse(false);
        }

        this.isVisible = true;

        // Card.Type is tested with a bitwise AND, so a card matches when its type contains every
        // bit of filter. With filter A|B, a card of type A gives A, not A|B: it is removed in the
        // normal case and kept when reversFilter is true. A filter of Unknown skips filtering
        // entirely.
        if (filter != Card.Type.Unknown)
        {
            if (reversFilter)
            {
                this.cards.RemoveAll(item => ((item.GetModel().type & filter) == filter));
            }
            else
            {
                this.cards.RemoveAll(item => ((item.GetModel().type & filter) != filter));
            }
        }

        // The panel is put back to the stored clip region with zero offset, and the scroll view is
        // moved back to its start, so each Show begins unscrolled.
        this.scrollView.panel.SetRect(clipRegion.x, clipRegion.y, clipRegion.z, clipRegion.w);
        this.scrollView.panel.clipOffset = Vector2.zero;
        this.scrollView.transform.localPosition = new Vector3(-clipRegion.x, 0, 0);

        int cnt = this.cards.Count;
        // Every card's callback shares showCnt and decrements it. The completion block runs when
        // the count reaches zero, which is after as many callbacks as there were cards, in
        // whatever order they finish.
        int showCnt = cnt;
        bool areCardsToShow = cnt > 0;
        if (areCardsToShow)
        {
            NGUITools.SetActive(dragCollider, true);
            for (var i = 0; i < cnt; i++)
            {
                // Each card gets the total count and its 1-based position; for three cards that
                // gives (3,1), (3,2) and (3,3).
                cards[i].Show(action, cnt, i + 1, position, state, delegate()
                {
                    if ((--showCnt) == 0)
                    {
                        this.FixCardPostion();
                        if (this.onShow != null)
                        {
                            this.onShow();
                        }
                        this.onShow = null;
                        scrollView.Press(true);
                        scrollView.Press(false);
                    }
                }, this);
            }
        }

        // Hand input is disabled while cards are on show. With no cards the hand is re-enabled
        // instead, and onShow is not invoked because no card callback ever runs.
        HandController.Get.SetEnabled(!areCardsToShow, this, false);
    }

    private void FixCardPostion()
    {
		if (this.cards.Count == 0) {
			return;
		}
		UICardBase firstCard = this.cards[0];
		// Cards from index firstCard.AnimationDeckSizeClamp onward are placed on a straight line,
		// using the spacing between the first two cards. For example, with a clamp of 5 and eight
		// cards, card 0 at x 0 and card 1 at x 100, cards 5, 6 and 7 move to 500, 600 and 700.
		// Earlier cards keep their animated places.
		if (this.cards.Count > firstCard.AnimationDeckSizeClamp) {
            Vector3 firstCardPosition = firstCard.transform.localPosition;
			Vector3 stepPosition = this.cards[1].transform.localPosition - firstCardPosition;
			for (int i = firstCard.AnimationDeckSizeClamp; i < this.cards.Count; i++) {
				Vector3 newPosition = firstCardPosition + (i * stepPosition);
				this.cards[i].transform.localPosition = newPosition;
			}
		}
    }

    public void Hide()
    {
        this.Hide(UICardBase.Action.Hide);
    }

	public void Hide(UICardBase.Action action)
	{
        // Repeated Hide calls do nothing until the next Show coroutine sets isVisible again.
        if (!this.isVisible)
        {
            return;
        }

        this.isVisible = false;
		NGUITools.SetActive (dragCollider, false);

        // The copy lets cards be cleared at once, so a new Show can fill it while the old cards
        // are still animating out.
        this.cardsToHide = new List<UICardBase>(this.cards);
        this.cards.Clear();
        int cnt = this.cardsToHide.Count;
        int hideCnt = cnt;
        bool areCardsToHide = cnt > 0;
        if (areCardsToHide)
        {
			// Cards hide from last to first. hideCnt counts their callbacks down, so
			// onViewHideComplet runs after the final one, or straight away when there were no
			// cards.
			for (int i = cnt - 1; i >= 0; i--) {				
				this.cardsToHide[i].Hide(action, delegate() {
					if((--hideCnt) == 0)
						onViewHideComplet();
				});
            }
        }
        else
        {
            this.onViewHideComplet();
        }
    }

    private void onViewHideComplet()
    {
		if (RollDiceController.Get.isOpen)
			RollDiceController.Get.rollResultPanel.expand (false);
        HandController.Get.SetEnabled(true, this, false);

        this.TriggerOnHide();
		this.cardsToHide.Clear();
	}

    /// <summary>
    /// Public, so the hide callback can also be fired outside a hide. The field is nulled after
    /// invoking.
    /// </summary>
    public void TriggerOnHide()
    {
        if (this.onHide != null)
        {
            this.onHide();
        }
        this.onHide = null;
    }

    public void BindCard(UICardBase card)
    {
        Transform tr = card.transform;
        // Parenting under viewItems places the card in the scroll view's content.
        // SetDraggablePanel ties dragging the card to that same scroll view.
        tr.parent = this.viewItems;
        card.SetDraggablePanel(this.scrollView);
    }

    public void RemoveCard(UICardBase card)
    {
        this.cards.Remove(card);
    }

    public bool Contains(UICardBase card)
    {
        return this.cards.IndexOf(card) >= 0;
    }

    /// <summary>
    /// Despite its name, this puts every card currently in the list into the VIEW state through
    /// Dispatch.
    /// </summary>
    public void DisableCards()
    {
		foreach (UICardBase card in this.cards)
		{
			card.Dispatch(UICardBase.State.VIEW);
		}
	}

	public void CardDispatch(UICardBase.State setState, UICardBase.State matchState)
	{
		foreach (UICardBase card in this.cards)
		{
			card.Dispatch(setState, matchState);
		}
	}
}
