/*
 * Passes when the current character's location name equals the name given at construction; string
 * equality here is ordinal, so case must match exactly.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[SerializeAll]
public class LocationCondition : CurrentCharacterCondition
{
    private string locationName;
    public LocationCondition() { }

    public LocationCondition(string locationName)
    {
        this.locationName = locationName;
    }

    public string LocationName
    {
        get { return locationName; }
    }

    public override bool evaluate()
    {
        return locationName == GameStateController.Get.currentCharacter.location.name;
    }
}
