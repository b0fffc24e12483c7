/*
 * Keeps the ordered card list of one deck view and raises onChange after every insertion, removal
 * or reorder, so observers can redraw. GetAll and FindAll return new lists, so callers cannot
 * change the deck through them. Cards enter and leave only through AddTop, AddBottom and Remove,
 * which keep each card's parentDeck in step with the list.
 */
using System;
using System.Collections.Generic;

// The ordered cards of one UIDeck (index 0 is the top). Only Deck writes Card.parentDeck.
public class Deck
{
    private readonly List<Card> cards = new List<Card>();
    private readonly UIDeck view;

    public event Action onChange;

    public Deck(UIDeck view)
    {
        this.view = view;
    }

    public UIDeck getView()
    {
        return view;
    }

    public List<Card> GetAll()
    {
        return new List<Card>(cards);
    }

    public List<Card> FindAll(Predicate<Card> match)
    {
        return cards.FindAll(match);
    }

    public Card FindById(string id)
    {
        return cards.Find(card => card.id == id);
    }

    public int IndexOf(Card card)
    {
        return cards.IndexOf(card);
    }

    public int GetCount()
    {
        return cards.Count;
    }

    public Card GetTop()
    {
        return cards.Count == 0 ? null : cards[0];
    }

    public List<Card> GetTop(int n)
    {
        // n is clamped to the range 0 to Count, so GetTop(5) on a three-card deck returns all
        // three cards and a negative n returns an empty list.
        return cards.GetRange(0, Math.Min(Math.Max(n, 0), cards.Count));
    }

    public Card GetBottom()
    {
        return cards.Count == 0 ? null : cards[cards.Count - 1];
    }

    public void AddTop(Card card)
    {
        Insert(0, card);
    }

    public void AddBottom(Card card)
    {
        Insert(cards.Count, card);
    }

    private void Insert(int index, Card card)
    {
        cards.Insert(index, card);
        card.parentDeck = this;
        Changed();
    }

    public void Remove(Card card)
    {
        // A card that is not in the deck is ignored: its parentDeck stays as it is and no change
        // event fires.
        if (cards.Remove(card))
        {
            card.parentDeck = null;
            Changed();
        }
    }

    // Active cards go to the bottom, each group keeping its order.
    public void SortByActive()
    {
        List<Card> active = cards.FindAll(card => card.IsActive);
        cards.RemoveAll(card => card.IsActive);
        cards.AddRange(active);
        Changed();
    }

    private void Changed()
    {
        if (onChange != null)
        {
            onChange();
        }
    }
}
