/*
 * Matches when the current character's type equals a type parsed once from a string at
 * construction.
 */
using System;

[SerializeAll]
class CharacterTypeCondition : CurrentCharacterCondition
{
    private Character.Type charcterType;

    public CharacterTypeCondition() { }


    public CharacterTypeCondition(string charcterTypeString)
    {
        this.charcterType = EnumUtils.Parse<Character.Type>(charcterTypeString).Value;
    }

    /// <summary>
    /// Exposes the parsed type read-only, so other code can inspect what this condition requires.
    /// </summary>
    public Character.Type CharacterType
    {
        get { return charcterType; }
    }

	public override bool evaluate()
	{
		return charcterType == GameStateController.Get.currentCharacter.characterType;
	}
}
