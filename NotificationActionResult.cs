/*
 * Sets up to three button sprite names from the first three dice sides, each as "DiceResult"
 * followed by the side's string form; extra sides are ignored.
 */
using System.Collections.Generic;

public class NotificationActionResult : NotificationActionSelectCustom
{
	public void Init(List<GenericDiceSide> result)
	{
		int count = result.Count;
		if (count > 0)
		{
			spriteName1 = GetSpriteName(result[0]);
		}
		if (count > 1)
		{
			spriteName2 = GetSpriteName(result[1]);
		}
		if (count > 2)
		{
			spriteName3 = GetSpriteName(result[2]);
		}
	}

	private string GetSpriteName(GenericDiceSide ds)
	{
		return string.Format("DiceResult{0}", ds);
	}
}
