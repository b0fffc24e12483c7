/*
 * Base view for a card, bound to a Card model. Init fills labels and sprites from the model's
 * description and enters DECK. Each Dispatch call sets the state, which decides the touch
 * collider, the highlight effects, the disabled overlay and whether the front or back is shown.
 * Show, Hide and Execute build an animation name from the action, deck size, index and position,
 * then play it as a coroutine. Their completion callbacks apply the requested state, bind the card
 * to a CardViewController, or return it to the inventory or despawn it. cardViewController is the
 * controller passed to Show, or the global one when none was given.
 */
using UnityEngine;
using System;

public abstract class UICardBase : MonoBehaviour
{
    /// <summary>
    /// Panel depth used while the card sits in an inventory pile.
    /// </summary>
    private const int DEFAULT_INVENTORY_DEPTH = 2;

    public UILabel Title;
    public UILabel Ribbon;
    public UILabel Subheader;
    public UILabel Body;
    public UILabel Footer;
    public UISprite FooterSeparator;
    public UISprite Background;
    public UISprite BackgroundRibbon;
    public UISprite Reverse;
    public DeactivableParticleSystem highlite;
    public DeactivableParticleSystem highliteInventory;
    public UITweenable disableApla;
    protected ColorablePlaygroundPresetLaserC cardHighlite;

    protected Card cardModel;
    protected GameObject goReverse;
    protected GameObject goFront;
    protected BoxCollider touchCollider;
    protected SpringPosition sp;
    protected CardViewController controller;
    protected UIDragScrollView cardContents;
    protected UIDragScrollView touchContents;
    /// <summary>
    /// False only for an unrevealed enemy outside PREVIEW, as set in Dispatch; the back is then
    /// shown instead of the front.
    /// </summary>
    private bool isRevealed = true;
    /// <summary>
    /// Defaults to DISABLED, value 0, until Init dispatches DECK.
    /// </summary>
    protected State state;
    public CardDelegate onCardSelected;
    public CardDelegate onAnimationFinished;

    /// <summary>
    /// Last action passed to Execute; LateUpdate reads it to detect Draw animations.
    /// </summary>
    private Action _currentAction;

    public enum State { DISABLED, DECK = 1, PREVIEW, VIEW, VIEW_PASIVE, VIEW_AUTO, SELECT_MULTI, SELECT_SIMPLE, USE_ACTIVE, SELECTED }

    public enum Action { Draw, Open, Close, Show, Hide, Discard }

    public enum Position { Any, Left2, Right2, Left3, Right3 }

    /// <summary>
    /// If onCardSelected returns true, OnClick clears it so it fires only once.
    /// </summary>
    public delegate bool CardDelegate(UICardBase card);

    protected UIPanel panel;
    protected Transform _transform;

	/// <summary>
	/// A child named "Touch" supplies the collider and drag view when present; otherwise the
	/// collider comes from the card itself and touchContents stays null. highlite must be assigned,
	/// because GetComponent is called on it unguarded.
	/// </summary>
	protected virtual void Awake () {
		_transform = transform;
		sp = GetComponent<SpringPosition> ();
		cardContents = GetComponent<UIDragScrollView> ();
        panel = GetComponent<UIPanel>();
        cardHighlite = highlite.GetComponent<ColorablePlaygroundPresetLaserC>();
		Transform touchT = transform.FindChild("Touch");
		if (touchT) {
			touchCollider = touchT.GetComponent<BoxCollider>();
			touchContents = touchT.GetComponent<UIDragScrollView>();
		} else {
			touchCollider = GetComponent<BoxCollider>();
		}

        goFront = Background.transform.parent.gameObject;
        goReverse = Reverse.gameObject;
        menuLayer = LayerMask.NameToLayer("Menu");
	}

	public Card GetModel() {
        return this.cardModel;
    }

    /// <summary>
    /// Binds the view to the model, fills each optional label that is assigned, and shows the
    /// footer separator only when the footer text is non-empty.
    /// </summary>
    public virtual void Init(Card cardModel)
    {
        this.cardModel = cardModel;
		this.cardModel.Bind (this);
		
        CardDesctiption description = cardModel.description;

        if (Title != null)
        {
            Title.text = DynamicLocalization.Localize(description.title);
        }

        if (Ribbon != null)
        {
            Ribbon.text = DynamicLocalization.Localize(description.ribbon);
        }

        if (Subheader != null)
        {
            Subheader.text = DynamicLocalization.Localize(description.subheader);
        }

        if (Body != null)
        {
            Body.text = DynamicLocalization.Localize(description.body);
        }

        if (Footer != null)
        {
            Footer.text = DynamicLocalization.Localize(description.footer);
        }

        if (FooterSeparator != null)
        {
            FooterSeparator.enabled = !string.IsNullOrEmpty(description.footer);
        }

        Utils.setSprite(BackgroundRibbon, description.flag);
        Utils.setSprite(Background, description.front);
        Utils.setSprite(Reverse, description.back);

        Dispatch(State.DECK);
    }
    
    /// <summary>
    /// Forwards tooltip requests to the inventory only while the card sits in the DECK state.
    /// </summary>
    private void OnTooltip(bool show)
    {
        if (state == State.DECK)
        {
            HandController.Get.inventory.OnTooltip(cardModel, show);
        }
    }

    public State GetState()
    {
        return state;
    }

    /// <summary>
    /// selected toggles the laser effect on or off. In DECK the inventory highlight is used and in
    /// other states the main one. Passing false turns both off.
    /// </summary>
    public void SetHighlite(bool active, bool selected = false)
    {
        if (active)
        {
            if (selected)
            {
                if (cardHighlite != null) {
                    cardHighlite.ToggleOn();
                }
            }
            else
            {
                if (cardHighlite != null)
                {
                    cardHighlite.ToggleOff();
                }
            }
            
            if (state == State.DECK)
            {
                if (highliteInventory != null)
                {
                    highliteInventory.Activate();
                }
            }
            else
            {
                highlite.Activate();
            }
        }
        else
        {
            if (highliteInventory != null)
            {
                highliteInventory.Deactivate();
            }

            highlite.Deactivate();
        }
    }
    
    /// <summary>
    /// The overlay is expanded only in DISABLED and collapsed in every other state.
    /// </summary>
    private void UpdateApla()
    {
        if (disableApla == null)
        {
            return;
        }

        if (state == State.DISABLED)
        {
            disableApla.expand(false);
        }
        else
        {
            disableApla.colapse();
        }
    }

    /*********************************************************************************************/
    /*************************************** Animation *******************************************/
    /*********************************************************************************************/

    private bool blockAnimationReveale = false;
    /// <summary>
    /// Layer index for "Menu", resolved in Awake.
    /// </summary>
    private int menuLayer;
    private State lastState;
    /// <summary>
    /// True from the start of PlayAnimation until its coroutine completes.
    /// </summary>
    private bool isAnimating = false;

    private void SetActive(GameObject go, bool isActive)
    {
        if (go != null && go.activeSelf != isActive)
        {
            NGUITools.SetActive(go, isActive);
        }
    }

    /// <summary>
    /// Runs after each frame's animation update. For a hidden enemy it overrides the rotation and
    /// the front/back visibility that the animation set, so the card stays face down. During a Draw
    /// on the Menu layer it offsets the animated position by fixed amounts every frame.
    /// </summary>
    void LateUpdate()
    {
        if (isAnimating && blockAnimationReveale)
        {
            _transform.localRotation = Quaternion.identity;
            SetActive(goReverse, !isRevealed);
            SetActive(goFront, isRevealed);

            if (Reverse != null)
            {
                Reverse.color = Color.white;
            }
        }

        if (isAnimating && gameObject.layer == menuLayer && _currentAction == Action.Draw)
        {
            Vector3 pos = _transform.localPosition;
            pos.x += 1346;
            pos.y -= 642;
            _transform.localPosition = pos;
        }
    }
    
    /// <summary>
    /// Applies newState only when the current state equals matchState.
    /// </summary>
    public virtual void Dispatch(State newState, State matchState)
    {
        if (state == matchState)
        {
            Dispatch(newState);
        }
    }

    /// <summary>
    /// A request for DISABLED is ignored while in VIEW. SELECT_MULTI turns into DISABLED for cards
    /// that are triggerable, inactive and isYarpenTeam. Any pending HideCardView invoke is
    /// cancelled, so only a new VIEW_AUTO schedules it again.
    /// </summary>
    public virtual void Dispatch(State newState)
    {
        if (newState == State.DISABLED && state == State.VIEW)
        {
            return;
        }

        if (newState == State.SELECT_MULTI && cardModel.triggerable && !cardModel.IsActive && cardModel.isYarpenTeam())
        {
            newState = State.DISABLED;
        }

        lastState = state;
        state = newState;

        CancelInvoke("HideCardView");

        switch (state)
        {
            case State.USE_ACTIVE:
                // Clickable only when active and, for quests, completed; highlighted when active
                // or when a side quest is active. For example, an active but uncompleted quest is
                // highlighted but not clickable.
                touchCollider.enabled = cardModel.IsActive && (!cardModel.isQuest() || (cardModel as Quest).IsCompleted);

                if (cardModel.IsActive || (cardModel.isQuest() && (cardModel as Quest).IsSideQuestActive))
                {
                    SetHighlite(true);
                }
                break;
            case State.SELECT_SIMPLE:
                touchCollider.enabled = true;
                SetHighlite(true);
                break;
            case State.SELECT_MULTI:
                touchCollider.enabled = true;
                // The collider was just enabled, so the highlight is always turned on here.
                SetHighlite(touchCollider.enabled);
                break;
            case State.SELECTED:
                touchCollider.enabled = true;
                SetHighlite(true, true);
                break;
            case State.DISABLED:
            case State.PREVIEW:
            case State.VIEW:
                touchCollider.enabled = false;
                SetHighlite(false);
                break;
            case State.VIEW_PASIVE:
                touchCollider.enabled = false;
                SetHighlite(cardModel.isQuest() && (cardModel as Quest).IsSupportQuestActive);
                break;
            case State.VIEW_AUTO:
                touchCollider.enabled = false;
                SetHighlite(false);
                Invoke("HideCardView", CardViewController.autoHideDelay);
                break;
            case State.DECK:
                // Quests cannot be clicked in the inventory; the highlight needs a clickable,
                // active card.
                touchCollider.enabled = !cardModel.isQuest();
                SetHighlite(touchCollider.enabled && cardModel.IsActive);
                break;
        }

        UpdateApla();

        // The front is shown by default. An enemy uses its own isRevealed flag unless the card is
        // entering or leaving PREVIEW. A hidden enemy sets blockAnimationReveale so LateUpdate
        // keeps it face down during animations.
        isRevealed = true;
        blockAnimationReveale = false;
        if (cardModel.isEnemy() && state != State.PREVIEW && lastState != State.PREVIEW)
        {
            isRevealed = (cardModel as Enemy).isRevealed;
            if (!isRevealed)
            {
                blockAnimationReveale = true;
            }
        }

        SetActive(Reverse.gameObject, !isRevealed);
        SetActive(Background.transform.parent.gameObject, isRevealed);
    }
    
    /*********************************************************************************************/
    /********************************* CardView Controll *****************************************/
    /*********************************************************************************************/

    public bool isVisible { get; private set; }

    /// <summary>
    /// Only inventory cards that are deck-bound, not quests and not isYarpenTeam can count as the
    /// front card, and only when their id matches parentDeck.GetBottom(). Every call also clears
    /// IsBindToInventory, which Execute reads, so the order of calls matters.
    /// </summary>
    private bool isInventoryFrontCard()
    {
        bool isFrontCard = false;
        string topCardId = string.Empty;

        if (cardModel.IsInventory && !GetModel().isQuest() && !GetModel().isYarpenTeam() && cardModel.isDeckBinded())
        {
            Card topCard = cardModel.parentDeck.GetBottom();
            if (topCard != null) {
                topCardId = topCard.id;
            } else {
                Debug.LogError(string.Format("Inventory card ({0}) is binded to deck ({1}), but cannot be find", cardModel.id, cardModel.parentDeck.getView().name));
            }

            isFrontCard = topCardId == cardModel.id;
        }

        cardModel.IsBindToInventory = false;

        return isFrontCard;
    }

    /// <summary>
    /// Checks run in this order: no current character gives false, a missing model logs an error
    /// and gives false, and an interactive hand gives true. Otherwise the deck view must exist, be
    /// owned by the current character, and that character must be interactive.
    /// </summary>
    public bool isInteractiveMode()
    {
        if (GameStateController.Get.currentCharacter == null)
        {
            return false;
        }

        if (GetModel() == null)
        {
            Debug.LogError("Missing model for: " + name);
            return false;
        }

        if (HandController.Get.isInteractiveMode())
        {
            return true;
        }

        if (GetModel().parentDeck == null)
        {
            return false;
        }

        if (GetModel().parentDeck.getView() == null)
        {
            return false;
        }

        return GameStateController.Get.currentCharacter.isInteractiveMode() && GetModel().parentDeck.getView().owner == GameStateController.Get.currentCharacter;
    }

    /// <summary>
    /// The state parameter shadows the field. In non-interactive mode a requested state is demoted
    /// to VIEW_PASIVE, except VIEW_AUTO and PREVIEW. During the animation the card stays in PREVIEW
    /// or VIEW, with no collider and no highlight. The completion callback applies the requested
    /// state, binds the card again and marks it visible.
    /// </summary>
    public void Show(Action action, int deckSize, int index, Position position, State state, System.Action onComplet, CardViewController controller)
    {
        this.controller = controller;

        if (!isInteractiveMode() && state != State.VIEW_AUTO && state != State.PREVIEW)
        {
            state = State.VIEW_PASIVE;
        }

        Dispatch(state == State.PREVIEW ? State.PREVIEW : State.VIEW);

        UtilsSingleton.Log(new object[] { string.Format("[{0}] {1}", GetModel().id, DynamicLocalization.Localize(GetModel().description.title)) });
        if (action == Action.Show || action == Action.Discard)
        {
            cardViewController.BindCard(this);
        }
        
        Execute(action, deckSize, index, position, () =>
        {
			Dispatch(state);
            cardViewController.BindCard(this);
            this.isVisible = true;
            onComplet();
        });
    }
    
    /// <summary>
    /// Action queued for the next Hide call, which plays it instead of its own action and then
    /// clears it.
    /// </summary>
    private Action? killAction;
    /// <summary>
    /// An invisible card that is not in remote mode is shown first; onShow clears itself and
    /// retries this call. A card held by the controller stores the action and hides through its
    /// inventory quest, its inventory pile or the controller. Any other card is hidden directly.
    /// </summary>
    public void KillAction(Action action)
    {
        if (!isVisible && !GameStateController.Get.currentCharacter.isRemoteMode())
        {
            cardViewController.onShow = () =>
            {
                cardViewController.onShow = null;
                KillAction(action);
            };
            cardViewController.Show(GetModel(), Action.Show, Position.Any, State.VIEW, Card.Type.Unknown, false);
        }
        else if (cardViewController.Contains(this))
        {
            killAction = action;

            if (cardModel.IsInventory)
            {
				if (cardModel.isQuest()) {
                    HandController.Get.inventory.Quest.OnHideQuest();
                }
                else
                {
                    HandController.Get.inventory.GetPile(cardModel.type).OnHideInventory();
                }
            }
            else
            {
                cardViewController.Hide();
            }
        }
        else
        {
            Hide(action, cardViewController.Hide);
        }
    }
    
    /// <summary>
    /// Close is kept only for inventory cards and otherwise becomes Hide, and a queued killAction
    /// overrides both. Close first rebinds the card to its deck view. Afterwards the inventory
    /// front card returns to DECK, and any other card is destroyed or despawned.
    /// </summary>
    public void Hide(Action action = Action.Hide, System.Action onComplet = null)
    {
        Dispatch(State.VIEW);
        isVisible = false;

        if (action == Action.Close && !GetModel().IsInventory)
        {
            action = Action.Hide;
        }

        if (killAction != null)
        {
            action = (Action)killAction;
            killAction = null;
        }

        if (action == Action.Close)
        {
            ReparentDeck();
        }

        Execute(action, Position.Any, () =>
        {
            if (isInventoryFrontCard())
            {
                Dispatch(State.DECK);
            }
            else
            {
                Destroy();
            }
            
            if (onComplet != null)
            {
                onComplet();
            }
        });
    }

    /// <summary>
    /// Scheduled by name through Invoke when entering VIEW_AUTO, after
    /// CardViewController.autoHideDelay.
    /// </summary>
    private void HideCardView()
    {
        this.CancelInvoke("HideCardView");
        cardViewController.Hide();
    }

    void OnClick()
    {
        if (GameStateController.Get.currentCharacter.isAIMode())
        {
            return;
        }

        // Blocks further clicks until a later Dispatch enables the collider again.
        touchCollider.enabled = false;

        if (cardModel.IsActive && state == State.USE_ACTIVE)
        {
            OnUseCard();
        }

        if(onCardSelected != null && onCardSelected(this)) {
            onCardSelected = null;
        }
    }

    protected void OnUseCard()
    {
        // The use command is created before the card is unbound from the inventory and removed
        // from the view.
        Command cmd = cardModel.createUseCommand();
        HandController.Get.inventory.UnBindCard(cardModel);
        cardViewController.RemoveCard(this);
        CommandDispatcher.Get.InsertCommand(cmd);
    }

    private CardViewController cardViewController
    {
        get { return controller == null ? CardViewController.Get : controller; }
    }

    public virtual void MakePixelPerfect()
    {
        if (Title != null)
        {
            Title.MakePixelPerfect();
        }

        if (Ribbon != null)
        {
            Ribbon.MakePixelPerfect();
        }

        if (Subheader != null)
        {
            Subheader.MakePixelPerfect();
        }

        if (Body != null)
        {
            Body.MakePixelPerfect();
        }

        if (Background != null)
        {
            Background.MakePixelPerfect();
        }

        if (Reverse != null)
        {
            Reverse.MakePixelPerfect();
        }
    }

    public float GetWidth()
    {
        return Background.width;
    }

	public void SetDraggablePanel (UIScrollView panel) {
		if (cardContents != null) {
		    cardContents.scrollView = panel;
		}

		if (touchContents != null) {
		    touchContents.scrollView = panel;
		}
	}

    /// <summary>
    /// Unbinds the model, then returns the object to the "Cards" pool or destroys it. The inner
    /// Destroy call has an argument, so it resolves to the engine's static Destroy rather than to
    /// this method.
    /// </summary>
    public virtual void Destroy()
    {
		cardModel.Bind(null);

        if (GameStateController.Get.enablePool)
        {
            PathologicalGames.PoolManager.Pools["Cards"].Despawn(transform);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Stops every running coroutine before starting. Coroutines cannot run on an inactive object,
    /// so in that case the completion callback runs at once without any animation.
    /// </summary>
    public void PlayAnimation(string animationName, System.Action onComplet)
    {
        StopAllCoroutines();

        if (NGUITools.GetActive(this))
        {
            isAnimating = true;
            StartCoroutine(animation.PlayWithOptions(animationName, () =>
            {
                isAnimating = false;
                if (onComplet != null)
                {
                    onComplet();
                }
            }));
        }
        else if (onComplet != null)
        {
            onComplet();
        }
    }

    public virtual int AnimationDeckSizeClamp
    {
        get
        {
            return 4;
        }
    }

    /// <summary>
    /// Deck size is clamped to 1..AnimationDeckSizeClamp and the index to 1..deckSize. For example,
    /// Draw with size 7, index 0 and Left2 gives "Draw-4-1-Left2".
    /// </summary>
    public string BuildAnimationName(Action action, int deckSize, int index, Position postion)
    {
        deckSize = Mathf.Clamp(deckSize, 1, AnimationDeckSizeClamp);
        index = Mathf.Clamp(index, 1, deckSize);
        return string.Format("{0}-{1}-{2}-{3}", action, deckSize, index, postion);
    }

    /// <summary>
    /// Returns a 1-based index. With hide it is the position in cardsToHide, and 0 if the card is
    /// absent. Otherwise it is the position among the UICardBase components under the parent,
    /// matched by model id, and 0 if no match is found.
    /// </summary>
    public int GetIndex(bool hide = false)
    {
        if (hide)
        {
            return cardViewController.cardsToHide.IndexOf(this) + 1;
        }

        var parant = this._transform.parent;

        var list = parant.GetComponentsInChildren<UICardBase>();

        for (int i = 0, size = list.Length; i < size; i++)
        {
            if (list[i].cardModel.id == cardModel.id)
            {
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// With hide it counts cardsToHide; otherwise it counts the parent transform's direct children.
    /// </summary>
    public int GetParentSize(bool hide = false)
    {
        if (hide)
        {
            return cardViewController.cardsToHide.Count;
        }

        return this._transform.parent.childCount;
    }

    public void initInventory()
    {
        this._transform.localPosition = Vector3.zero;
        this.panel.depth = DEFAULT_INVENTORY_DEPTH;
    }

    public void OnInventoryBind(Vector3 scale)
    {
        this._transform.localScale = scale;
        this._transform.localPosition = Vector3.zero;
        this.panel.depth = DEFAULT_INVENTORY_DEPTH;
        this.panel.enabled = false;
        this.panel.enabled = true;
    }

    /// <summary>
    /// Close measures size and index against the controller's hide list; other actions measure them
    /// against the parent. Inventory-bound cards, and Hide, Show or Discard, always use the
    /// single-card animation, 1 of 1.
    /// </summary>
    public bool Execute(Action action, Position postion, System.Action onComplet)
    {
        int deckSize = GetParentSize(action == Action.Close);
        int index = GetIndex(action == Action.Close);

        if (cardModel.IsBindToInventory || action == Action.Hide || action == Action.Show || action == Action.Discard)
        {
            deckSize = 1;
            index = 1;
        }

        return Execute(action, deckSize, index, postion, onComplet);
    }

    public bool Execute(Action action, int deckSize, int index, Position postion, System.Action onComplet)
    {
        if (action == Action.Hide || action == Action.Show || action == Action.Discard)
        {
            deckSize = 1;
            index = 1;
        }
 
        // Depth is set only for Draw and Open; Show also qualifies, but it is forced to 1 of 1
        // above.
        bool checkDepth = action != Action.Hide && action != Action.Close && action != Action.Discard;

        if (checkDepth)
        {
            // Earlier cards draw above later ones: with size 4, index 1 gets depth 6 and index 4
            // gets depth 3.
            this.panel.depth = 3 + deckSize - index; 
        }

        // The raw index is checked before clamping. An index above the clamp, for example 6 of 6,
        // skips the animation, runs the completion at once and returns false.
        if (index > AnimationDeckSizeClamp)
        {
            onComplet();
            return false;
        }

        this._currentAction = action;
        PlayAnimation(BuildAnimationName(action, deckSize, index, postion), onComplet);

        return true;
    }

    /// <summary>
    /// Called when the card is returned to the pool; it resets the reveal flags, color, transform
    /// and highlights so a reused card starts clean.
    /// </summary>
    void OnDespawned() {
        if (this.panel != null) {
            this.panel.alpha = 1F;
        }
        isRevealed = true;
        blockAnimationReveale = false;
        lastState = State.DECK;
        Background.color = Color.white;
        _transform.position = Vector3.zero;
        _transform.rotation = Quaternion.identity;
        _transform.localScale = Vector3.one;
        SetHighlite(false);
    }

    private void ReparentDeck()
    {
        if (cardModel.isDeckBinded())
        {
            cardModel.parentDeck.getView().BindCard(this);
        }
    }

	public void Reparent (Transform parent) {
		// The card takes the parent's layer, which LateUpdate compares against the Menu layer.
		transform.gameObject.layer = parent.gameObject.layer;
		_transform.parent = parent;
	}
}
