/*
 * Shows one rolled dice side in the result grid and controls what the player can do with it
 * through a small state machine. Init stores the side and its owning panel, tints the background
 * by character and picks a start state. That state is used if the panel's used list holds this
 * side and no reroll is active; it is selectable for battle dodges or any reroll, and draggable
 * otherwise. Each state sets the collider, the drag component, the overlay sprite and the
 * highlight on entry. Confirming a selection, being placed in a slot or being spent reports back
 * through onPlacedOrUsed, whose flag is true only for a spend.
 */
using System;
using UnityEngine;

public class UIRollResultItem : MonoBehaviour
{

//======================================================================================================================================================
// States
//======================================================================================================================================================
    public static DodgeDiceSide dodge = new DodgeDiceSide(DiceController.Mode.NONE);
    /// <summary>
    /// Mode-less template sides, together with dodge above, serve as match patterns for IsDodge,
    /// IsSword, IsShield and IsMagic and for the panel's sword lookups.
    /// </summary>
    public static ShieldDiceSide shild = new ShieldDiceSide(DiceController.Mode.NONE);
    public static SwordDiceSide sword = new SwordDiceSide(DiceController.Mode.NONE);
    public static SpecialDiceSide magic = new SpecialDiceSide(DiceController.Mode.NONE);

//======================================================================================================================================================================
// Parent
//======================================================================================================================================================================
    protected UIRollResultPanel resultPanel;

//======================================================================================================================================================================
// UI components common
//======================================================================================================================================================================
    protected BoxCollider touchCollider;
    protected UIDragDropItem dragItem;
    /// <summary>
    /// Laser effect taken from the highlite object in Awake; it is switched on only for the
    /// selected look.
    /// </summary>
    protected ColorablePlaygroundPresetLaserC cardHighlite;

//======================================================================================================================================================================
// UI components
//======================================================================================================================================================================
    public DeactivableParticleSystem highlite;
    public UISprite background;
    public UISprite used;

//======================================================================================================================================================================
// States
//======================================================================================================================================================================
    public GenericDiceSide ds{ get; private set; } //Hold this dice side
    public Action<UIRollResultItem,bool> onPlacedOrUsed;//This will be called when this object is placed in the succes slot or used(spend)
    /// <summary>
    /// Set once the item is sent to reroll; the panel then keeps the item out of Disable and out of
    /// reselection.
    /// </summary>
    public bool isSelecterdToReroll;

    public Vector3 tooltipOffset;

    /// <summary>
    /// True only in the draggable or selectable state; the panel's Find and FindAll skip items that
    /// are not available when asked to.
    /// </summary>
    public bool available
    {
        get { return currentState == dragableState || currentState == selectableState; }
    }

	/// <summary>
	/// States are built once here and reused, so SetState can compare them by reference; only
	/// SelectedState is created anew for each selection. Awake must run before Init, because Init
	/// enters a state.
	/// </summary>
	private void Awake()
    {
        cardHighlite = highlite.GetComponent<ColorablePlaygroundPresetLaserC>();
        touchCollider = GetComponent<BoxCollider>();
        dragItem = GetComponent<UIDragDropItem>();

        selectableState = new SelectableState(this, OnSelectItem);
        idleState = new IdleState(this);
        dragableState = new DragableState(this);
        usedState = new UsedState(this);
        reRollState = new ReRollState(this);
    }

    /// <summary>
    /// Read through resultPanel, so it only works after Init.
    /// </summary>
    public bool isBattle { get {return resultPanel.isBattle;}}

//======================================================================================================================================================================
// Init
//======================================================================================================================================================================

    public void Init(GenericDiceSide ds,UIRollResultPanel resultPanel)
    {
        this.resultPanel = resultPanel;
        this.ds = ds;

        // The sprite name is built from the side's ToString, so each side type needs a sprite of
        // that name in the atlas.
        background.spriteName = string.Format("DiceResult{0}", ds.ToString());
        initColor(ds);
        initState(ds);
    }

    //======================================================================================================================================================================
    // Color
    //======================================================================================================================================================================

    private void initColor(GenericDiceSide ds)
    {
        Color color = Color.white;

        // Sides tied to a character take that character's colour; all others stay white.
        if (ds.characterType != Character.Type.NONE)
            color = GameStateController.Get.GetCharacterByType(ds.characterType).color;

        background.color = color;
    }

//======================================================================================================================================================================
// State
//======================================================================================================================================================================

    private void SelectForReRoll(bool brotcastPlace = false)
    {
        // Registers the item with the panel first, which removes its side from notAssignedToReRoll
        // and widens the reroll mode mask, then locks the item in the reroll look.
        resultPanel.AddDiceToReRoll(this);

        isSelecterdToReroll = true;
        SetState(reRollState);

        // Defaults to false, so the confirm path, which reports on its own, does not report twice.
        if (brotcastPlace && onPlacedOrUsed != null)
        {
            onPlacedOrUsed(this, false);
        }
    }

    /// <summary>
    /// Click action of the selectable state. In reroll mode the panel first re-checks which items
    /// may still be picked; the item then moves to a new SelectedState whose prompt text depends on
    /// whether this is a reroll or a dodge.
    /// </summary>
    private void OnSelectItem()
    {
        if (resultPanel.isReRoll)
            resultPanel.validateRerollStatus();

        SetState(new SelectedState(this, resultPanel.isReRoll ? "MsgRollResultInfoReroll" : "MsgRollResultInfoDodge", OnSelectionConfirmed, OnSelectionCanceled));
    }

    private void OnSelectionConfirmed()//On Confirmed
    {
        // Confirming in reroll mode queues the die for reroll; otherwise, as a dodge, it is marked
        // used. Either way the panel is told with isSpend false, so a confirmed dodge still turns
        // an available sword into a shield.
        if (resultPanel.isReRoll)
            SelectForReRoll();
        else
            SetState(usedState);

        if (onPlacedOrUsed != null)
        {
            onPlacedOrUsed(this, false);
        }
    }

    private void OnSelectionCanceled()//On Canceled
    {
        SetState(selectableState);
    }

    private void initState(GenericDiceSide ds)
    {
        // A side found in the panel's used list starts as used, except during a reroll, where
        // every side is checked again.
        GenericDiceSide used = resultPanel.used.Find(obj => obj == ds);

        if (used != null && !resultPanel.isReRoll)
        {
            SetState(usedState);
        }
        else
        {
            // && binds tighter than ||, so this reads as a battle dodge or any reroll. Example: a
            // battle, a sword side and no reroll give false, so the item is draggable.
            setSelectable( isBattle && IsDodge(ds)  || resultPanel.isReRoll);
        }
    }

    public void setSelectable(bool value)
    {
        if(value)
            SetState(selectableState);
        else
            SetState(dragableState);
    }

    public bool IsDodge(GenericDiceSide ds) { return dodge.matchWith(ds); }
    public bool IsSword(GenericDiceSide ds) { return sword.matchWith(ds); }
    public bool IsShield(GenericDiceSide ds) { return shild.matchWith(ds); }
    public bool IsMagic(GenericDiceSide ds) { return magic.matchWith(ds); }

    /// <summary>
    /// Active and selected turns the laser on; active alone turns it off but keeps the particle
    /// highlight; inactive turns the particles off and leaves the laser as it was.
    /// </summary>
    protected void SetHighlite(bool active, bool selected = false)
    {
        if (active)
        {
            if (selected)
                cardHighlite.ToggleOn();
            else
                cardHighlite.ToggleOff();

            highlite.Activate();
        }
        else{
            highlite.Deactivate();
        }
    }


    //==========================================
    // State machine
    //==========================================

    abstract class State
    {
        protected UIRollResultItem parent;

        /// <summary>
        /// Only SelectableState passes a click action, and Click runs it only while the state is
        /// current.
        /// </summary>
        protected Action onClick;

        protected State(UIRollResultItem parent, Action onClick = null)
        {
            this.onClick = onClick;
            this.parent = parent;
        }

        protected void SetActive(MonoBehaviour target, bool state)
        {
            if (target != null)
                NGUITools.SetActive(target.gameObject, state);
        }

        /// <summary>
        /// Each Execute overload maps entering to expand or Activate and leaving to colapse or
        /// Deactivate, and skips null targets.
        /// </summary>
        protected void Execute(UITweenable target, bool isEnter)
        {
            if (target != null)
            {
                if (isEnter)
                    target.expand();
                else
                    target.colapse();
            }
        }

        protected void Execute(UIAnimatedToogle target, bool isEnter)
        {
            if (target != null)
            {
                if (isEnter)
                    target.expand();
                else
                    target.colapse();
            }
        }

        protected void Execute(DeactivableParticleSystem target, bool isEnter)
        {
            if (target != null)
            {
                if (isEnter)
                    target.Activate();
                else
                    target.Deactivate();
            }
        }
		
		protected void PlaySound(string sfxName)
        {
            if (!String.IsNullOrEmpty(sfxName))
                DarkTonic.MasterAudio.MasterAudio.PlaySound(sfxName);
        }

        /// <summary>
        /// inProgress marks the current state. SetState calls Exit and Enter in pairs, and
        /// OnTriggerExit calls Enter on the selectable state directly to redo its setup.
        /// </summary>
        public void Enter()
        {
            inProgress = true;
            OnEnter();
        }

        public void Exit()
        {
            inProgress = false;
            OnExit();
        }


        protected virtual void OnEnter(){}
        protected virtual void OnExit(){}

        public virtual void Click()
        {
            if (inProgress)
                if (onClick != null)
                {
                    onClick();
                }
        }

        public bool inProgress { get; protected set; }

        /// <summary>
        /// By default the tooltip is hidden; only the draggable state shows one.
        /// </summary>
        public virtual void OnTooltip(bool show)
        {
            UIFixedTooltip.Hide();
        }
    }

    class DragableState : State
    {
        public DragableState(UIRollResultItem parent) : base(parent)
        {
        }

        protected override void OnEnter()
        {
            parent.touchCollider.enabled = true;
            parent.dragItem.enabled = true;
            SetActive(parent.used, false);
            parent.SetHighlite(false);

            parent.resultPanel.HideSelectionInfo();
        }

        public override void OnTooltip(bool show)
        {
            if (show)
            {
                // Subtracts the scroll panel's clip offset so the tooltip follows the item's
                // scrolled position inside the grid.
                Vector3 clipOffset = parent.resultPanel.grid.transform.parent.GetComponent<UIPanel>().clipOffset;

                UIFixedTooltip.Show("TooltipRollpanelTitle", "TooltipRollpanelBody", parent.transform.localPosition + parent.tooltipOffset - clipOffset);
            }
            else
            {
                UIFixedTooltip.Hide();
            }
        }
    }

    class UsedState : State
    {
        public UsedState(UIRollResultItem parent) : base(parent)
        {
        }

        protected override void OnEnter()
        {
            // The used and reroll states differ only in their overlay sprite; both turn off touch
            // and drag so the item can no longer be acted on.
            parent.touchCollider.enabled = false;
            parent.dragItem.enabled = false;
            parent.used.spriteName = "DiceResultUsedDice";

            SetActive(parent.used, true);
            parent.SetHighlite(false);

            parent.resultPanel.HideSelectionInfo();
        }
    }

    class ReRollState : State
    {
        public ReRollState(UIRollResultItem parent) : base(parent)
        {
        }


        protected override void OnEnter()
        {
            parent.touchCollider.enabled = false;
            parent.dragItem.enabled = false;
            parent.used.spriteName = "DiceResultRerollDice";

            SetActive(parent.used, true);
            parent.SetHighlite(false);

            parent.resultPanel.HideSelectionInfo();
        }
    }

    class IdleState : State
    {
        public IdleState(UIRollResultItem parent) : base(parent)
        {
        }

        protected override void OnEnter()
        {
            // Placed and disabled items land here, with no input and no overlay.
            parent.touchCollider.enabled = false;
            parent.dragItem.enabled = false;
            SetActive(parent.used, false);
            parent.SetHighlite(false);

            parent.resultPanel.HideSelectionInfo();
        }
    }


    class SelectableState : State
    {
        public SelectableState(UIRollResultItem parent, Action onClick) : base(parent, onClick)
        {
        }

        protected override void OnEnter()
        {
            parent.touchCollider.enabled = true;
            // Touch stays on for clicks but drag is off, so a selectable item acts only through
            // the confirm prompt.
            parent.dragItem.enabled = false;
            SetActive(parent.used, false);
            parent.SetHighlite(true);

            parent.resultPanel.HideSelectionInfo();
        }
    }
    class SelectedState : State
    {
        private string info;
        private Action onConfirm;
        private Action onCancel;

        public SelectedState(UIRollResultItem parent, string info, Action onConfirm, Action onCancel) : base(parent)
        {
            this.info = info;
            this.onCancel = onCancel;
            this.onConfirm = onConfirm;
        }

        protected override void OnEnter()
        {
            parent.touchCollider.enabled = true;
            parent.dragItem.enabled = false;
            SetActive(parent.used, false);
            parent.SetHighlite(true,true);

            // Shows the prompt anchored at this item. Every other state's entry hides it, so
            // leaving the selected state closes the prompt.
            parent.resultPanel.ShowSelectionInfo(parent.transform, info, onConfirm, onCancel);
        }
    }
//======================================================================================================================================================
// Events
//======================================================================================================================================================
    State currentState;

    SelectableState selectableState;
    IdleState idleState;
    DragableState dragableState;
    UsedState usedState;
    ReRollState reRollState;

    /// <summary>
    /// Setting the state that is already current does nothing, so repeated calls with a shared
    /// state do not rerun Enter; a new SelectedState is always a new instance and always enters.
    /// </summary>
    void SetState(State newState)
    {
        if(currentState == newState)
            return;

        if (currentState != null)
            currentState.Exit();

        currentState = newState;

        newState.Enter();
    }

    /// <summary>
    /// Selection events go to the current state; only states with a click action respond.
    /// </summary>
    private void OnSelect()
    {
        if(currentState != null)
            currentState.Click();
    }

    /// <summary>
    /// Called by the drop handler once a slot has accepted the side; it reports with isSpend false.
    /// </summary>
    public void Place()
    {
        SetState(idleState);
        if (onPlacedOrUsed != null)
        {
            onPlacedOrUsed(this, false);
        }
    }

    public void Disable()
    {
        SetState(idleState);
    }

    /// <summary>
    /// A spend reports isSpend true, which stops the panel from turning a sword into a shield when
    /// this item is a dodge.
    /// </summary>
    public void Use()
    {
        SetState(usedState);
        if (onPlacedOrUsed != null)
        {
            onPlacedOrUsed(this, true);
        }
    }

    public bool isUsed()
    {
        // Used status comes from the state alone, so an item moved back to another state no longer
        // counts as used.
        return currentState == usedState;
    }

    public void OnTooltip(bool show)
    {
        if (currentState != null)
            currentState.OnTooltip(show);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Entering a Result-tagged collider cancels an open selection and removes the selectable
        // highlight while something is over this item.
        if (other.tag == "Result")
        {
            if (currentState is SelectedState)
            {
                SetState(selectableState);
            }
            if (currentState == selectableState)//Detect the dropping
            {
                SetHighlite(false);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if ( other.tag == "Result" && currentState == selectableState)
        {
            // Calls Enter directly because SetState would ignore the same state; this restores the
            // highlight.
            currentState.Enter();
        }
    }
}
