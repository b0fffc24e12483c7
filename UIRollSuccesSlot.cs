/*
 * Acts as one drop target in a roll-success row. Init picks its type, which names both its
 * background sprite and whether dice may be dropped on it, and can bind the die side the slot
 * expects. Place turns a dropped die into a key, looks it up in the table filled in Awake, and
 * accepts the die only when the result equals this slot's type. On a real placement the slot stops
 * accepting drops and reports through onPlace.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRollSuccesSlot : MonoBehaviour
{
    /// <summary>
    /// Member names double as sprite names, and only names starting with "Slot", other than
    /// SlotEmpty, accept drops.
    /// </summary>
    public enum Type
    {
        SlotEmpty,
        HeaderAttack,
        HeaderDefense,
        HeaderSpecial,
        HeaderYarpen,
        HeaderTriss,
        HeaderGeralt,
        HeaderDandelion,
        DiceResultOr,
        SlotSword,
        SlotShield,
        SlotSpecial,


        SlotSuccessTriss,
        SlotSuccessGeralt,
        SlotSuccessDandelion,
        SlotSuccessYarpenDoubleShield,
        SlotSuccessYarpenDoubleShieldDodge,
    }

    public UISprite background;
    public UIDragDropContainer dropContainer;

    public GenericDiceSide ds { get; private set; }
    public bool available { get { return dropContainer.enabled; } }

    public System.Action<GenericDiceSide, bool> onPlace;

    public Type type;
    private bool secondCondition;

    private Dictionary<string, Type?> mapping = new Dictionary<string, Type?>();
    protected ColorablePlaygroundPresetLaserC cardHighlite;
    public DeactivableParticleSystem highlite;

    private void Awake()
    {
        dropContainer = GetComponent<UIDragDropContainer>();
        if (highlite != null)
            cardHighlite =
                highlite.GetComponent<ColorablePlaygroundPresetLaserC>();

        mapping.Add("Shield", Type.SlotShield);
        mapping.Add("Sword", Type.SlotSword);
        mapping.Add("Special", Type.SlotSpecial);
        mapping.Add("SuccessSpecial", Type.SlotSuccessTriss);
        mapping.Add("SuccessSign", Type.SlotSuccessGeralt);
        mapping.Add("SuccessDodge", Type.SlotSuccessDandelion);
        mapping.Add("SuccessDoubleShield", Type.SlotSuccessYarpenDoubleShield);
        mapping.Add("SuccessDoubleShieldDodge", Type.SlotSuccessYarpenDoubleShieldDodge);
    }

    public void SetHighlite(bool active, bool selected = false)
    {
        if (active)
        {
            // The selected flag switches the laser effect on or off before the particle highlight
            // is shown.
            if (selected)
                cardHighlite.ToggleOn();
            else
                cardHighlite.ToggleOff();

            highlite.Activate();
        }
        else
        {
            highlite.Deactivate();
        }
    }

    public void Init(Type type, bool secondCondition = false, GenericDiceSide diceSide = null)
    {
        this.secondCondition = secondCondition;
        this.type = type;
        var spriteName = type.ToString();
        background.spriteName = spriteName;
        dropContainer.enabled = type != Type.SlotEmpty && spriteName.StartsWith("Slot");
        ds = diceSide;
    }

    public void Clear()
    {
        // Reopens only slots that are bound to a die side, so headers and markers stay closed.
        if (ds != null)
            dropContainer.enabled = true;
    }

     public bool Place(GenericDiceSide ds, bool onlyTest = false)
    {
        Type? current = null;

        // Outside battle the key gets a "Success" prefix, so a Dodge die gives SuccessDodge and
        // matches only SlotSuccessDandelion; in battle a Sword die gives Sword and matches
        // SlotSword.
        var key = string.Format("{0}{1}", RollDiceController.Get.isBattle ? string.Empty : "Success", ds.ToString());
        if ( mapping.TryGetValue(key, out current) &&
             type == current.Value)
        {
            // With onlyTest the match is reported without closing the slot or calling onPlace.
            if (!onlyTest)
            {
                dropContainer.enabled = false;
                if (onPlace != null)
                {
                    onPlace(ds, secondCondition);
                }
            }
            return true;
        }

        return false;
    }
}
