/*
 * Shows a localized title for one success category and a description that switches between a
 * localized success text and a fail text. Init resolves all three strings once, building the title
 * key from the type name, and starts with the fail text; UpdateState only swaps the stored
 * strings.
 */
using System;
using UnityEngine;

public class UIRollSuccesHeader : MonoBehaviour
{
    public enum Type { ATTACK, DEFENSE, SPECIAL, SUCCESS }

    public UILabel title;

    public UILabel description;

    private string success;

    private string fail;

//======================================================================================================================================================
// Init
//======================================================================================================================================================

    public void Init(Type type, string success, string fail)
    {
        title.text = DynamicLocalization.instance.Get("MsgRollHeader" + Utils.UppercaseFirst(type.ToString()));
        this.success = DynamicLocalization.instance.Get(success);
        this.fail = DynamicLocalization.instance.Get(fail);

        // Shows the fail text until a condition reports success.
        UpdateState(false);
    }

//======================================================================================================================================================
// Update
//======================================================================================================================================================

    public void UpdateState(bool isSucces)
    {
        description.text = isSucces ? success : fail;
    }
}
