using System;
using System.Collections.Generic;
using UnityEngine;

// Scene view of one Deck: creates the card views under `items` and holds the deck's own cards,
// loaded once from the card data named by `id` (none for inventories, regions and graveyard).
public class UIDeck : MonoBehaviour
{
    public GameObject cardPrefab;
    public string reverseSpriteName;
    public Transform items;
    public Character owner;

    public string id { get; set; }

    private Deck model;
    private List<Card> ownCards;

    private void Awake()
    {
        if (items == null)
        {
            items = transform;
        }
    }

    private void Start()
    {
        if (ownCards == null)
        {
            Reset();
        }
    }

    public Deck GetModel()
    {
        return model ?? (model = new Deck(this));
    }

    public int GetCount()
    {
        return GetModel().GetCount();
    }

    // From the bottom (the card a pile shows) up, each with its view.
    public List<Card> GetAll()
    {
        List<Card> cards = GetModel().GetAll();
        cards.Reverse();
        return WithViews(cards);
    }

    public Card GetTop()
    {
        Card card = GetModel().GetTop();
        if (card != null)
        {
            InstantiateCard(card);
        }
        return card;
    }

    public List<Card> GetTop(int amount, Predicate<Card> match = null)
    {
        List<Card> cards = GetModel().FindAll(match ?? (card => true));
        return WithViews(cards.GetRange(0, Math.Min(amount, cards.Count)));
    }

    public List<Card> GetBottom(int amount, Predicate<Card> match = null)
    {
        List<Card> cards = GetModel().FindAll(match ?? (card => true));
        cards.Reverse();
        return WithViews(cards.GetRange(0, Math.Min(amount, cards.Count)));
    }

    private List<Card> WithViews(List<Card> cards)
    {
        foreach (Card card in cards)
        {
            InstantiateCard(card);
        }
        return cards;
    }

    public Card FindById(string cardId)
    {
        Card card = GetModel().FindById(cardId);
        if (card != null)
        {
            InstantiateCard(card);
        }
        return card;
    }

    // Each with its view: a selection (SelectInventoryCardCommand) hands the views on.
    public List<Card> FindAll(Predicate<Card> match)
    {
        return WithViews(GetModel().FindAll(match));
    }

    public int GetIndex(Card card)
    {
        return GetModel().IndexOf(card);
    }

    public void AddTop(Card card)
    {
        if (card.parentDeck != null)
        {
            card.parentDeck.Remove(card);
        }
        GetModel().AddTop(card);
    }

    public void Remove(Card card)
    {
        GetModel().Remove(card);
    }

    public void RemoveAll()
    {
        foreach (Card card in GetModel().GetAll())
        {
            card.Destroy();
            GetModel().Remove(card);
        }
    }

    // Empties the deck, then takes back its own cards, wherever they are, reset and shuffled.
    public void Reset()
    {
        RemoveAll();
        if (ownCards == null)
        {
            ownCards = CardFactory.Get.createCards(id);
        }
        else
        {
            ownCards.ForEach(GameStateController.Get.registerCard);
        }
        List<Card> cards = new List<Card>(ownCards);
        cards.Shuffle();
        foreach (Card card in cards)
        {
            card.Destroy();
            card.Reset();
            card.Bind(GetModel());
        }
    }

    public void SortByActive()
    {
        GetModel().SortByActive();
    }

    // Discards a card: its view goes, the card is reset and lies at the bottom of this deck
    // (or of the graveyard), where a draw of discarded cards finds it.
    public void KillCard(Card card, bool toGraveyard)
    {
        card.Destroy();
        card.Reset();
        card.Bind((toGraveyard ? GameStateController.Get.GraveyardDeck : this).GetModel());
    }

    public void BindCard(UICardBase view)
    {
        view.Reparent(items);
    }

    public UICardBase InstantiateCard(Card card)
    {
        return card.view != null ? card.view : InstantiateCard(cardPrefab, items, card);
    }

    public UICardBase InstantiateCard(Card card, bool inventory, Vector3 scale)
    {
        UICardBase view = InstantiateCard(card);
        if (inventory)
        {
            view.initInventory();
            view.transform.localScale = scale;
        }
        return view;
    }

    public static UICardBase InstantiateCard(GameObject prefab, Transform parent, Card card)
    {
        UICardBase view = NGUITools.AddChild(parent.gameObject, prefab).GetComponent<UICardBase>();
        view.Init(card);
        return view;
    }
}
