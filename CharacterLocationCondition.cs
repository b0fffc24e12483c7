/*
 * Tests whether a chosen character stands in the same place as the current character. The
 * constructor resolves that character once from a parameter table, and evaluate compares either
 * location names or region names; a disconnected character never matches.
 */
using System;
using System.Collections;
using Logic;
using UnityEngine;

class CharacterLocationCondition : CurrentCharacterCondition
{
    
    private Character character;

    public CharacterLocationCondition() { }

    public CharacterLocationCondition(Hashtable parameters)
    {
        string characterName = null;
        if (parameters["character"] != null)
        {
            characterName = (string)parameters["character"];
        }

        // A missing "character" key passes null to GetCharacter, and the resolved character's type
        // name is then written back into the caller's table.
        character = GameStateController.Get.GetCharacter(characterName);
        
        if (parameters["character"] == null)
        {
            parameters.Add("character", character.characterType.ToString());
        }
        
        if (parameters["sameRegion"] != null)
        {
            matchByRegion = (bool)parameters["sameRegion"];
        }
        else
        {
            matchByRegion = false;
        }
    }

    public bool matchByRegion { get; private set; }

    public String LocationName
    {
        get { return character.location.name; }
    }

    public string RegionName
    {
        get { return character.location.region.name; }
    }

    public string TargetName
    {
        get
        {
            if (matchByRegion)
            {
                return RegionName;
            }
            else
            {
                return LocationName;
            }
        }
    }

	public override bool evaluate()
	{
        if (character.disconnected)
        {
            return false;
        }

        // Region matching applies when either this condition or the current character asks for it,
        // though TargetName follows matchByRegion alone.
        if (matchByRegion || GameStateController.Get.currentCharacter.isSupportMatchByRegion)
        {
            return character.location.region.name == GameStateController.Get.currentCharacter.location.region.name;
        }
        else
        {
            return character.location.name == GameStateController.Get.currentCharacter.location.name;
        }
	}
}
