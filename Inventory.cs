/*
 * Shows the current character's inventory as Fate, XP and Investigation piles plus a Quest area,
 * routing each card to a pile by card type through a table that Start fills; GetPile returns null
 * until then. init binds the piles to the character's decks, installs BindCard as the character's
 * onBindCard callback and recounts chargeable cards. BindCard and UnBindCard then keep that count
 * current, so hasChargeableCards needs no deck scan, while SetEnable decides which piles accept
 * input.
 */
using System.Collections.Generic;
using Logic;
using UnityEngine;
using DarkTonic.MasterAudio;
using Object = UnityEngine.Object;
using System;


public class Inventory : MonoBehaviour
{
    public InventoryPile Fate;
    public InventoryPile XP;
    public InventoryPile Investigation;
    public InventoryQuest Quest;
    /// <summary>
    /// Counts chargeable cards held in the Fate, XP and Investigation decks; quest cards are never
    /// added or subtracted.
    /// </summary>
    private int cntChargeableCards =0;

    /// <summary>
    /// Several card types share one pile; types missing from this table have no pile and are looked
    /// up as null.
    /// </summary>
    private Dictionary<Card.Type, InventoryPile> inventoryPileDictionary = new Dictionary<Card.Type, InventoryPile>();

    private void Start()
    {
        initDictionary();
    }

    public void init()
    {
        Character ch = HandController.Get.currentCharacter;
        BindInventoryDecks(ch);
        CountCharchableCards(ch);
    }

    public void verifyQuest(){
        Character ch = GameStateController.Get.currentCharacter;
        // Only a local character with no quest card and an unfinished quest goal draws, so calls
        // while a quest is held do nothing.
        if (ch.inventoryQuset.GetCount() == 0 && !ch.isRemoteMode() && !ch.questGoalComplete) {
            // The draw runs inside QuestDraw trigger dispatch; with questType 0 it is wrapped
            // again in ChooseQuestTypeCommand, which receives the draw command.
            Command drawQuest = new DispatchTriggersCommand(TaskDispatcher.Trigger.Event.QuestDraw, new DrawQuestCommand());
            if (ch.questType == 0) {
                drawQuest = new ChooseQuestTypeCommand(drawQuest);
            }
            CommandDispatcher.Get.SubmitCommand(drawQuest);
        }
    }

    private void BindInventoryDecks(Character ch)
    {
        ch.onBindCard = BindCard;
        Fate.BindDeck(ch.inventoryFate);
        XP.BindDeck(ch.inventoryXP);
        Investigation.BindDeck(ch.inventoryTrail);
        Quest.BindDeck(ch.inventoryQuset);
    }

    private void initDictionary()
    {
        inventoryPileDictionary[Card.Type.FateBad] = Fate;
        inventoryPileDictionary[Card.Type.FateGood] = Fate;
        inventoryPileDictionary[Card.Type.TrailCombatInvestigation] = Investigation;
        inventoryPileDictionary[Card.Type.TrailCombatTrap] = Investigation;
        inventoryPileDictionary[Card.Type.TrailDiplomacyInvestigationValuableInformation] = Investigation;
        inventoryPileDictionary[Card.Type.TrailDiplomacyInvestigation] = Investigation;
        inventoryPileDictionary[Card.Type.TrailDiplomacyTrap] = Investigation;
        inventoryPileDictionary[Card.Type.TrailMagicInvestigationLodgeOfSorceresses] = Investigation;
        inventoryPileDictionary[Card.Type.TrailMagicInvestigationNilfgaard] = Investigation;
        inventoryPileDictionary[Card.Type.TrailMagicInvestigationAenSeidhe] = Investigation;
        inventoryPileDictionary[Card.Type.TrailMagicInvestigation] = Investigation;
        inventoryPileDictionary[Card.Type.TrailMagicTrap] = Investigation;
        inventoryPileDictionary[Card.Type.Trail] = Investigation;
        inventoryPileDictionary[Card.Type.Investigation] = Investigation;

        inventoryPileDictionary[Card.Type.XP] = XP;
        inventoryPileDictionary[Card.Type.XPYarpenArmor] = XP;
        inventoryPileDictionary[Card.Type.XPYarpenArmor] = XP;
        inventoryPileDictionary[Card.Type.XPYarpenArmor] = XP;
        inventoryPileDictionary[Card.Type.XPTrissSpell] = XP;
        inventoryPileDictionary[Card.Type.XPTrissMagicalObject] = XP;
        inventoryPileDictionary[Card.Type.XPGeraltSign] = XP;
        inventoryPileDictionary[Card.Type.XPGeraltPotion] = XP;
        inventoryPileDictionary[Card.Type.XPGeraltMedallion] = XP;
        inventoryPileDictionary[Card.Type.XPDandelionFriend] = XP;
        inventoryPileDictionary[Card.Type.XPDandelionSkill] = XP;
    }

	private InventoryPile GetPile(Card card)
	{
        return GetPile(card.type);
	}

    /// <summary>
    /// For unmapped types the result is null; the warning is skipped when Card.isYarpenTeam accepts
    /// the type, but null is still returned.
    /// </summary>
    public InventoryPile GetPile(Card.Type cardType)
    {
        InventoryPile res = null;

        if (!inventoryPileDictionary.TryGetValue(cardType, out res) && !Card.isYarpenTeam(cardType))
        {
            Debug.LogWarning("Inventory unsuported card type: " + cardType);
        }

        return res;

    }

    public void OnTooltip(Card card, bool show)
	{
		InventoryPile pile = this.GetPile(card);
		if (pile != null)
		{
			pile.OnTooltip(show);
		}
	}

    /// <summary>
    /// Called through the character's onBindCard once init has run. Non-quest cards raise the
    /// chargeable count even when no pile matches their type, though the loot sound plays only when
    /// a pile takes the card.
    /// </summary>
    void BindCard(Card card)
    {
        if (card.isQuest())
        {
            Quest.BindCard(card as Quest);
            MasterAudio.PlaySound("New-Quest");
        }
        else
        {
            InventoryPile pile = GetPile(card);
            // Unity's object truth test is false for a null pile.
            if (pile)
            {
                pile.BindCard(card);
                MasterAudio.PlaySound("Loot-Receive-Thing");
            }
            if (card.chargeable)
            {
                cntChargeableCards++;
            }
        }
    }

    /// <summary>
    /// If the card view is open, onDone is subscribed to its onHide and the view closes through the
    /// piles when any is showing, or directly otherwise; if it is already closed, onDone runs at
    /// once.
    /// </summary>
    public void Hide(Action onDone = null)
    {
        if (CardViewController.Get.isVisible)
        {
            CardViewController.Get.onHide += onDone;
            if (Fate.isShow || XP.isShow || Investigation.isShow)
            {
                Fate.OnHideInventory();
                XP.OnHideInventory();
                Investigation.OnHideInventory();
            }
            else
            {
                CardViewController.Get.Hide();
            }
            HandController.Get.HideQuest();
        }
        else if (onDone != null)
        {
            onDone();
        }

    }

    /// <summary>
    /// Undoes BindCard's routing and count change; the optional unbind message goes to remote peers
    /// before the local change, and a character state sync is broadcast afterwards in every case.
    /// </summary>
    public void UnBindCard(Card card, bool brodcast = false)
    {
        if (brodcast) {
            RemoteController.Get.BroadcastMessage( new InventoryUnbindCardRemoteMessage(card));
        }
        if (card.isQuest())
        {
            Quest.UnBindCard( card as Quest);
        }
        else
        {
            InventoryPile pile = GetPile(card);
            if (pile)
            {
                pile.UnBindCard(card);
            }
            if (card.chargeable)
            {
                cntChargeableCards--;
            }
        }
        RemoteController.Get.BroadcastMessage( new CharacterStateSyncRemoteMessage(GameStateController.Get.currentCharacter));
    }

    public bool IsTopCard(Card card)
    {
        if (!card.isQuest())
        {
            InventoryPile pile = GetPile(card);
            if (pile)
            {
                return pile.IsTopCard(card);
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces any earlier count: two chargeable Fate cards and one chargeable Investigation card
    /// give 3; quest cards are ignored.
    /// </summary>
    private void CountCharchableCards(Character ch)
    {
        cntChargeableCards = FindChargeableCards(ch.inventoryFate.GetModel()).Count;
        cntChargeableCards += FindChargeableCards(ch.inventoryXP.GetModel()).Count;
        cntChargeableCards += FindChargeableCards(ch.inventoryTrail.GetModel()).Count;
    }

    private List<Card> FindChargeableCards(Deck deck)
    {
        return deck.FindAll(item =>
        {
            bool validator = true;
            return item.chargeable == validator;
        });
    }

    public bool hasChargeableCards()
    {
        return cntChargeableCards > 0;
    }

    public void SetEnable(bool isEnable, bool isActionMode)
    {
        if (GameStateController.Get.currentCharacter == null)
        {
            return;
        }

        bool isRollMode = !DiceController.Get.IsRollDiceMode(DiceController.Mode.IDLE);
        // Fate and XP open when enabled with no action chosen, or during a non-idle dice mode with
        // no placement, card view, notification or re-roll in progress, and never for an AI
        // character.
        bool fateAndXPEnable =
            (
                (isEnable && HandController.Get.currentAction == null) ||
                (isRollMode && !HandController.Get.isPlaceInProgress && !CardViewController.Get.isVisible && !HUDController.Get.notificationSystem.isOpen() && !RollDiceController.Get.resultPanel.isReRoll)
            ) &&
            !GameStateController.Get.currentCharacter.isAIMode();

        // Quest and Investigation need isEnable outside action mode, again only for non-AI
        // characters.
        bool tooltipAndInvestigationEnable = isEnable && !isActionMode && !GameStateController.Get.currentCharacter.isAIMode();

        Quest.SetEnable(tooltipAndInvestigationEnable);
        Investigation.SetEnable(tooltipAndInvestigationEnable);
        XP.SetEnable(fateAndXPEnable);
        // During a Move or FastMove action a non-AI character gets the Fate pile regardless of the
        // checks above; otherwise Fate follows fateAndXPEnable.
        if (HandController.Get.currentAction != null)
        {
            if ((HandController.Get.currentAction.actionTag == UIAction.ActionTag.Move || HandController.Get.currentAction.actionTag == UIAction.ActionTag.FastMove))
            {
                if (!GameStateController.Get.currentCharacter.isAIMode())
                {
                    Fate.SetEnable(true);
                }
                else
                {
                    Fate.SetEnable(fateAndXPEnable);
                }
            }
            else
            {
                Fate.SetEnable(fateAndXPEnable);
            }
        }
        else
        {
            Fate.SetEnable(fateAndXPEnable);
        }
    }
}
