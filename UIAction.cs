/*
 * Drives one action button in the player's hand. It shows the action's label and three icon
 * states, mirrors the flags of an ActionSlot onto the button and its wound, poison and bad-fate
 * covers, and raises onAction or onCancel when the player acts. Awake captures the label's
 * localization key before Start binds the button and the two place states. Those place states form
 * a two-step placement flow that PlaceStart begins: placeState, then placeSelectedState, then
 * onAction. makeUse writes the Used flag back through ActionsTools, while Reset, UpdateView and
 * UpdateCovers redraw from a slot value the caller passes in.
 */
using UnityEngine;
using System;

public class UIAction : MonoBehaviour
{
    public static readonly bool ENABLED = true;
    public static readonly bool DISABLED = !ENABLED;

    /// <summary>
    /// Unknown is 0 and the other members are spaced by ten. GetIconKey, GetActivityIcon and
    /// OnTooltip build string keys from the member name, so renaming a member changes those keys.
    /// </summary>
    public enum ActionTag
    {
        Unknown,
        Development = 10,
        FastMove = 20,
        FirstWound = 30,
        Heal = 40,
        Investigation = 50,
        Move = 60,
        SecondWound = 70,
        Special = 80
    }

    // Exposed properties
    public UILabel actionLabel;
    public UISprite iconIdle;
    public UISprite iconDisabled;
    public UISprite iconInUse;
    public UIActionButton button;

    /// <summary>
    /// Interactive only marks the slot. Any other mode passes true as the third argument of
    /// SetActionSlotByTag, and Passive also runs onAction at once.
    /// </summary>
    public enum InUseMode
    {
        Interactive,
        Passive,
        Remote
    }

    /// <summary>
    /// Set in Awake from the label's UIDynamicLocalize key and replaced by SetLabel. It stays null
    /// when there is no label or no localizer on it.
    /// </summary>
    private string labelKey;
    public UIAction.ActionTag actionTag;
    public System.Action onAction;
    public System.Action onCancel;
    /// <summary>
    /// While an action is being taken, the button callbacks lower this cover with TempUpdate(false)
    /// and restore it with TempUpdate(true) on cancel.
    /// </summary>
    public UICoverState badFate;
    public UICoverState wound;
    public UICoverState poison;
    public UIButtonState placeState;
    public UIPlaceState placeSelectedState;
    public Vector3 tooltipOffset;

    // Initializer
    void Awake()
    {
        if (this.actionLabel != null)
        {
            var dynamicLabel = this.actionLabel.GetComponent<UIDynamicLocalize>();
            if (dynamicLabel != null)
            {
                this.labelKey = dynamicLabel.key;
            }
        }
    }

    void Start()
    {
        // Initializers
        if (this.button != null)
        {
            // The first delegate runs when the action is taken and the second on cancel. The
            // bad-fate cover is lowered or restored before the user callback runs.
            this.button.Bind(delegate
            {
                if (this.badFate != null)
                {
                    badFate.TempUpdate(false);
                }

                if (this.onAction != null)
                {
                    onAction();
                }
            }, delegate
                {
                    if (this.badFate != null)
                    {
                        badFate.TempUpdate(true);
                    }

                    if (this.onCancel != null)
                    {
                        onCancel();
                    }
                });
        }
        
        if (this.placeState != null)
        {
            // Clicking during placement moves to the selected state and disables every hand
            // action, so only this placement stays pending.
            this.placeState.Init(delegate
            {
                this.placeState.Exit();
                this.placeSelectedState.Enter();
                HandController.Get.disableAllActions();
            });
        }

        if (this.placeSelectedState != null)
        {
            // The selected state either confirms, running onAction, or cancels, asking
            // HandController to redraw all action icons.
            this.placeSelectedState.Init(delegate
            {
                this.placeSelectedState.Exit();
                if (this.onAction != null)
                {
                    onAction();
                }
            }, delegate
                {
                    this.placeSelectedState.Exit();
                    HandController.Get.updateActionIcons();
                });
        }
    }

    /// <summary>
    /// Reads the current slot for actionTag (null character argument) and ORs in Used, so flags
    /// such as Wound or BadFate are kept. With doActionSlot false, nothing is written and only the
    /// Passive callback can run.
    /// </summary>
    public void makeUse(UIAction.InUseMode inUseMode = InUseMode.Interactive, bool doActionSlot = true)
    {
        if (doActionSlot)
        {
            ActionSlot slot = ActionsTools.GetActionSlotByTag(actionTag, null);
            slot |= ActionSlot.Used;
            ActionsTools.SetActionSlotByTag(actionTag, slot, inUseMode != InUseMode.Interactive);
            button.DispatchInUse();
        }

        // In Passive mode no button click will run the callback, so it is run here directly.
        if (inUseMode == InUseMode.Passive && this.onAction != null)
        {
            onAction();
        }
    }

    /// <summary>
    /// Redraws from scratch: the covers use asInit true, so they are set through Init instead of
    /// Enter/Exit, and both place states are exited to drop any pending placement.
    /// </summary>
    public void Reset(ActionSlot slot)
    {
        if (this.button != null)
        {
            this.button.Init(slot);
        }
        UpdateCovers(slot);

        if (this.placeState != null)
        {
            this.placeState.Exit();
        }

        if (this.placeSelectedState != null)
        {
            this.placeSelectedState.Exit();
        }
    }

    public void completedInUse()
    {
        button.DispatchUsed(false);
    }

    // Custom methods
    public void SetLabel(string key)
    {
        this.labelKey = key;
        // Keeps labelKey in step with the shown text so GetLabelKey matches it.
        this.actionLabel.text  = DynamicLocalization.instance.Get(key);
    }

    /// <summary>
    /// Derives the other two sprite names by suffix. For example, "Move" gives "Move",
    /// "Move-Disabled" and "Move-InUse". Unassigned sprites are skipped by setSprite.
    /// </summary>
    public void SetIcons(string key)
    {
        setSprite(iconIdle, key);
        setSprite(iconDisabled, string.Format("{0}-Disabled", key));
        setSprite(iconInUse, string.Format("{0}-InUse", key));
    }

    protected void setSprite(UISprite sprite, string spriteName)
    {
        if (sprite == null)
        {
            return;
        }

        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect();
    }

    public string GetLabelKey()
    {
        return this.labelKey;
    }

    /// <summary>
    /// For example, Move gives "[ActionMove]". Special appends the current character's name, giving
    /// "[ActionSpecial" plus the name plus "]".
    /// </summary>
    public string GetIconKey()
    {
        return string.Format("[Action{0}{1}]",
                             actionTag.ToString(),
                             actionTag == ActionTag.Special ? HandController.Get.currentCharacter.name : string.Empty);
    }

    /// <summary>
    /// Same pattern as GetIconKey with a sprite-style prefix, e.g. Heal gives
    /// "Activity-Action-Heal".
    /// </summary>
    public string GetActivityIcon()
    {
        return string.Format("Activity-Action-{0}{1}",
                             actionTag.ToString(),
                             actionTag == ActionTag.Special ? HandController.Get.currentCharacter.name : string.Empty);
    }

    public string GetLabel()
    {
        return actionLabel.text;
    }

    /// <summary>
    /// Unlike Reset, the covers change with Enter/Exit here (asInit false).
    /// </summary>
    public void UpdateView(ActionSlot slot, bool enabled)
    {
        SetEnabled(slot, enabled);
        UpdateCovers(slot, false);
    }

    /// <summary>
    /// Placement is in progress when the slot lacks placeFlag, and reverse flips that. For example,
    /// a slot without placeFlag and reverse false enters placement: the button shows disabled and
    /// the collider is enabled so OnClick receives clicks on this object.
    /// </summary>
    public void PlaceStart(ActionSlot slot, ActionSlot placeFlag, bool reverse)
    {
        bool inProgress = (slot & placeFlag) == (ActionSlot)0;
        if (reverse)
        {
            inProgress = !inProgress;
        }

        UpdateCovers(slot, false);

        if (inProgress)
        {
            this.button.DispatchDisabled();
            this.placeState.Enter();
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Clicks are forwarded only while placement is in progress.
    /// </summary>
    void OnClick()
    {
        if (this.placeState != null && this.placeState.inProgress)
        {
            this.placeState.Click();
        }
    }

    // Private methods        
    private void UpdateCover(UICoverState cover, bool isActive, bool asInit = true)
    {
        if (cover != null)
        {
            if (asInit)
            {
                cover.Init(isActive);
            }
            else
            {
                if (isActive)
                {
                    cover.Enter();
                }
                else
                {
                    cover.Exit();
                }
            }
        }
    }


    private void UpdateCovers(ActionSlot slot, bool asInit = true)
    {
        // The wound cover is also set through Init when Poison is set without Wound. It is then
        // reset directly instead of leaving through Exit.
        var isWound = (slot & ActionSlot.Wound) == ActionSlot.Wound;
        UpdateCover(this.wound, isWound, asInit || !isWound && (slot & ActionSlot.Poison) == ActionSlot.Poison);
        UpdateCover(this.poison, (slot & ActionSlot.Poison) == ActionSlot.Poison, asInit);

        // Skipped while the button is in its cancel state, so the TempUpdate set by the bind
        // callbacks is not overwritten.
        if (this.button != null && !this.button.isCancel())
        {
            UpdateCover(this.badFate, (slot & ActionSlot.BadFate) == ActionSlot.BadFate, asInit);
        }

        // PassiveMode forces the disabled or used look, whatever enabled value UpdateView was
        // given.
        if ((slot & ActionSlot.PassiveMode) == ActionSlot.PassiveMode)
        {
            SetEnabled(slot, false);
        }
    }

    private void SetEnabled(ActionSlot slot, bool enabled)
    {
        if (this.button == null)
        {
            return;
        }

        // Available only when none of Used, Wound and Poison is set. For example, a slot with only
        // BadFate is available and goes idle if enabled.
        bool available = (slot & (ActionSlot.Used | ActionSlot.Wound | ActionSlot.Poison)) == 0;

        if (available && enabled != false)
        {
            this.button.DispatchIdle();            
        }
        else
        {

            // Used wins and shows the used look. Otherwise Wound, Poison or enabled false show
            // disabled. Either way any placement is left.
            if ((slot & ActionSlot.Used) == ActionSlot.Used) // handle ActionSlot.Used (arrow mark)
            {
                this.button.DispatchUsed(true);
            }
            else
            {
                this.button.DispatchDisabled();
            }

            if (this.placeState != null)
            {
                this.placeState.Exit();
            }
        }
    }

    // Tooltip event handler
    void OnTooltip(bool show)
    {
        if (show)
        {
            // Wound tags use a fixed key base and ActionSlot.Active instead of reading the slot.
            // Other tags read the slot for the current character and build "TooltipAction" plus
            // the tag, e.g. Heal gives "TooltipActionHealTitle" and "TooltipActionHealBody".
            // Special also appends the character name.
            ActionSlot slot = ActionSlot.Active;
            string keyBlase = "TooltipYarpenWoundSlots";

            if (actionTag != UIAction.ActionTag.FirstWound && actionTag != UIAction.ActionTag.SecondWound)
            {
                slot = ActionsTools.GetActionSlotByTag(actionTag, HandController.Get.currentCharacter);
                keyBlase = String.Format("TooltipAction{0}", actionTag);


                if (actionTag == ActionTag.Special)
                {
                    keyBlase += HandController.Get.currentCharacter.name;
                }
            }

            UIFixedTooltip.ShowAction(
                string.Format("{0}Title", keyBlase),
                string.Format("{0}Body", keyBlase),
                this.transform.localPosition + this.tooltipOffset,
                slot);
        }
        else
        {
            UIFixedTooltip.Hide();
        }
    }
}
