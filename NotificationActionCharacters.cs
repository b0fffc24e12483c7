/*
 * Sets up to three button sprite names from the first three characters, each as "Character-" plus
 * the character's name; further characters are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationActionCharacters : NotificationActionSelectCustom
{
	public void Init(List<Character> characters)
	{
		int count = characters.Count;
		if (count > 0)
		{
			spriteName1 = GetSpriteName(characters[0]);
		}
		if (count > 1)
		{
			spriteName2 = GetSpriteName(characters[1]);
		}
		if (count > 2)
		{
			spriteName3 = GetSpriteName(characters[2]);
		}
	}

	private string GetSpriteName(Character ch)
	{
		return string.Format("Character-{0}", ch.name);
	}
}
