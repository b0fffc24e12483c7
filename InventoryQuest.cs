/*
 * Shows the top quest of a bound deck in a HUD panel, with its side and support quests, and opens
 * that quest in CardViewController when clicked. HandController calls OnClick and OnHideQuest
 * through the callbacks set in Start. activeCnt counts the active quest parts reported through
 * onActiveChanged, and a positive count lights the highlight while the panel is enabled. BindDeck
 * unsubscribes the old top quest and subscribes the new one, whose onChanged re-renders the panel.
 * isOpen tracks the open animation pose, and isEnabled blocks clicks until a close animation has
 * finished.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class InventoryQuest : MonoBehaviour
{
	public UILabel Name;
	public UILabel Resource;
	public UILabel VP;
	public UILabel Payment;
	public UISprite Flag;

	public List<InventorySubQuest> sideQuests;
	public InventorySubQuest supportQuests;

	public DeactivableParticleSystem highlite;

	public UIEventListener hideButtonListener;
	public UITweenable hideButton;

	public UITweenable disableApla;

	private UIDeck deck = null;
	private int activeCnt = 0;

	private bool isEnabled = false;	

	private bool activated = false;

	public void SetEnable(bool isEnable)
	{
		if(isEnable) 
		{
			disableApla.colapse();
		}
		else 
		{
			disableApla.expand(false);
		}
		RenderHiglite(isEnable);

		this.isEnabled = isEnable;
	}

	// Use this for initialization
	void Start ()
	{
		HandController.Get.onShowQuest = OnClick;
		HandController.Get.onHideQuest = OnHideQuest;
		NGUITools.SetActive(highlite.gameObject, false);
	}

	void OnEnable()
	{
		activated = true;

		// On enable, the panel opens if there is no deck or the deck is empty and closes
		// otherwise, jumping straight to that pose.
		isOpen = (deck == null || deck.GetCount() == 0);

		if(isOpen)
			animation.Reset("Open-1-1-Any", true);
		else
			animation.Reset("Close-1-1-Any", true);
	}
	void OnDisable()
	{
		activated = false;
	}

	/// <summary>
	/// Plays the close animation only while the object is active and open, and returns early,
	/// leaving the panel open, when the top quest is missing or completed. Only the animation's
	/// completion callback sets isEnabled back to true. isOpen is cleared whenever the early return
	/// is not taken.
	/// </summary>
	private void Hide()
	{
		if(activated && isOpen)
		{
			Card top = deck == null ? null : deck.GetModel().GetTop();
			if (top == null || (top as Quest).IsCompleted) {
				return;
			}
			StartCoroutine(animation.PlayWithOptions("Close-1-1-Any", () => isEnabled = true));
		}
			
		isOpen = false;
	}

	public void OnHideQuest()
	{
		hideButtonListener.onClick = null;
		hideButton.colapse();
		CardViewController.Get.Hide(UICardBase.Action.Close);
		RenderHiglite(true);
		Hide();
	}

	public Boolean isOpen{get; private set;}

	private void OnClick()
	{
		if(!isEnabled)
			return;
		// Clicks are ignored while HandController is disabled or in action mode. isOpen and
		// isEnabled are changed before the empty-deck check.
		if(!HandController.Get.IsEnabled() || HandController.Get.IsActionMode())
			return;
		isOpen = true;
		isEnabled = false;

		Card tcard = deck.GetTop();

		if(tcard == null)
		{
			Debug.LogWarning("InventoryQuest deck empty");
			return;
		}

		HUDController.Get.renderEmpty();
	
		UICardBase.State state = UICardBase.State.VIEW;

		// With any active part, the quest opens in USE_ACTIVE state and selecting it closes the
		// view.
		if(IsActive())
		{
			state = UICardBase.State.USE_ACTIVE;
			tcard.view.onCardSelected = (UICardBase c) =>
			{
				OnHideQuest();

				return true;
			};
		}
		
		CardViewController.Get.onShow = () =>
		{
			CardViewController.Get.onShow = null;

			hideButtonListener.onClick = (GameObject go) =>
			{
				OnHideQuest();
			};
		};
		CardViewController.Get.Show(
			deck,
			UICardBase.Action.Open, 
			UICardBase.Position.Any, 
			state);

		StartCoroutine(animation.PlayWithOptions("Open-1-1-Any", () => {}));

		hideButton.expand(false);
		RenderHiglite(false);
	}

	public void BindDeck(UIDeck deck)
	{
		// OnHideQuest runs first so any open view closes before the deck changes; activeCnt is
		// then zeroed and isEnabled set before rebinding.
		OnHideQuest();
		this.isEnabled = true;
		this.activeCnt = 0;
		if (this.deck != null) {
			Card card = this.deck.GetModel().GetTop();
			if(card != null)
				UnBindCard(card as Quest);
		}
		this.deck = deck;
		Card newCard = deck.GetModel().GetTop();
		if(newCard != null)
		{
			BindCard(newCard as Quest);
		}
		else
		{
			renderEmpty();
		}
	}
	private void renderEmpty(){
		Name.text = string.Empty;
		Resource.text = string.Empty;
		Payment.text = string.Empty;
		VP.text = string.Empty;
		Flag.enabled = false;
	
		foreach(InventorySubQuest sq in sideQuests)
		{
			sq.renderEmpty();
		}
		supportQuests.renderEmpty();

		RenderHiglite(false);
	}
	private void renderQuest(Quest quest){	
		if(quest == null)
		{
			renderEmpty();
			return;
		}

		Name.text = string.Format(DynamicLocalization.instance.Get ("GOTO"), quest.locationCondition);
		Resource.text = quest.resourceCondition;
		Payment.text = DynamicLocalization.Localize(quest.paymentShort);
		
		VP.text = string.Format("{0}", quest.currentVictoryPoints);
		
		Flag.enabled = true;
		Utils.setSprite(Flag, quest.description.flagMini, true);
		
		// Side quests fill the sideQuests slots in order, so the list needs at least as many
		// entries as the quest has side quests.
		int index = 0;
		foreach(SideQuest sideQuest in quest.sideQuests)
		{
			sideQuests[index++].render(sideQuest);
		}

		if(quest.supportQuest != null)
		{
			supportQuests.render(quest.supportQuest);
		}else
		{
			supportQuests.renderEmpty();
		}
		this.Hide();
	}

	public UIDeck GetDeck()
	{
		return deck;
	}

	public void BindCard(Quest quest)
	{
		// For the current character, the main quest and its side quests are tracked; for other
		// owners only the support quest is tracked. Parts that are already active add to activeCnt
		// at once.
		Character owner = quest.parentDeck.getView().owner;
		activeCnt = 0;
		
		if(owner == GameStateController.Get.currentCharacter)
		{
			quest.onActiveChanged += OnActiveChanged;
			if(quest.IsActive)
			{
				OnActiveChanged(quest);
			}
			
			foreach(SideQuest sideQuest in quest.sideQuests)
			{
				sideQuest.onActiveChanged += OnActiveChanged;
				if(sideQuest.IsActive)
				{
					OnActiveChanged(sideQuest);
				}
			}
		}else
		{
			SupportQuest supportQuest = quest.supportQuest;
			if(supportQuest != null)
			{
				supportQuest.onActiveChanged += OnActiveChanged;
				if(supportQuest.IsActive)
				{
					OnActiveChanged(supportQuest);
				}
			}
		}
		
		renderQuest(quest);
		// renderQuest ends in Hide, so each change to the quest also tries to close the panel.
		quest.onChanged += renderQuest;
	}
	public void UnBindCard(Quest quest)
	{
		quest.onActiveChanged -= OnActiveChanged;

		foreach(SideQuest sideQuest in quest.sideQuests)
		{
			sideQuest.onActiveChanged -= OnActiveChanged;
		}

		SupportQuest supportQuest = quest.supportQuest;
		if(supportQuest != null)
		{
			supportQuest.onActiveChanged -= OnActiveChanged;
		}

		quest.onChanged -= renderQuest;
	}

	private bool IsActive()
	{
		return activeCnt > 0;
	}

	private void OnActiveChanged(Card card)
	{
		OnActiveChanged(card as TaskPanert);
	}

	private void OnActiveChanged(SideQuest sideQest)
	{
		OnActiveChanged(sideQest as TaskPanert);
	}

	private void ActivateHighlite()
	{
		NGUITools.SetActive(highlite.gameObject, true);
	}

	/// <summary>
	/// The highlight turns on only when activeCnt is positive and the argument is true. Any pending
	/// delayed activation is cancelled first. If the object is active, activation waits 0.3 seconds
	/// through Invoke; otherwise it happens at once.
	/// </summary>
	private void RenderHiglite(bool isEnabled = true)
	{
		bool doActivate = IsActive() && isEnabled;
		CancelInvoke("ActivateHighlite");
		if(doActivate)
		{
			if(NGUITools.GetActive(this))
				Invoke("ActivateHighlite", 0.3f);
			else
				ActivateHighlite();
		}
		else
		{
			highlite.Deactivate();
		}
	}

	/// <summary>
	/// Each report of active adds one and each report of inactive removes one. Example: a quest and
	/// one side quest both active give 2, and one turning inactive leaves 1, which is still
	/// highlighted.
	/// </summary>
	private void OnActiveChanged(TaskPanert taksParent)
	{
		if(taksParent.IsActive)
		{
			activeCnt++;
		}else
		{
			activeCnt--;
		}

		RenderHiglite();
	}
}
