/*
 * Base for amounts tied to an optional character, where subclasses supply the icon, label,
 * evaluate and applay. The character is stored only as its type, and NONE means whoever is
 * GameStateController's current character at the moment of lookup.
 */
using UnityEngine;

[SerializeAll]
public abstract class Resource {

	protected int amount = 0;

	protected bool reset = false;

	protected Character.Type characterType = Character.Type.NONE;

	public abstract string activityIcon{get;}

	public abstract string activityLabel{get;}

	public abstract bool evaluate ();

	public abstract void applay ();

	public Resource(){}

	public Resource(int amount, 
	                Character character,
	                bool reset = false)
	{
		this.amount = amount;
		this.reset = reset;
		// A null character stores NONE, so getCharacter later resolves to whichever character is
		// current at that time.
		this.characterType = (character == null) ? Character.Type.NONE : character.characterType;
	}
	
	public virtual string msgSfx 
	{
		get 
		{
			return "Loot-Receive-Thing";
		}
	}

	public int Amount {
		get {
			return this.amount;
		}
	}

	protected Character getCharacter ()
	{
		return (characterType == Character.Type.NONE) ? GameStateController.Get.currentCharacter : 
			GameStateController.Get.GetCharacterByType(characterType);
	}

	/// <summary>
	/// With no argument this compares the stored character with the current one, which is always
	/// true when the stored type is NONE.
	/// </summary>
	protected bool isCurrentCharacter(Character character = null)
	{
		if (character == null)
			character = getCharacter ();
			
		return (character == GameStateController.Get.currentCharacter);
	}
}
