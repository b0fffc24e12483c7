/*
 * Fills one achievement row from an Achievement. It sets the title and description localization
 * keys from the achievement's id. An unlocked achievement shows its own icon; a locked one shows
 * the locked icon and a progress bar.
 */
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
	public UISprite iconSprite;
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public string lockedSpriteName;
	public UISprite progressBgSprite;
	public UISprite progressSprite;
	
	public void Init(Achievement ach)
	{
		UIDynamicLocalize localize = titleLabel.GetComponent<UIDynamicLocalize>();
		if(localize != null)
			localize.key = ach.id + "_Title";
		
		localize = descriptionLabel.GetComponent<UIDynamicLocalize>();
		if(localize != null)
			localize.key = ach.id + "_Description";

		NGUITools.SetActive(progressBgSprite.gameObject, !ach.isUnlocked);
		NGUITools.SetActive(progressSprite.gameObject, !ach.isUnlocked);

		if(ach.isUnlocked)
			iconSprite.spriteName = ach.id.ToString();
		else
		{
			iconSprite.spriteName = lockedSpriteName;
			// Progress is divided by 100, so a Progress of 40 gives a fill of 0.4.
			progressSprite.fillAmount = (float)(ach.Progress / 100d);
		}
	}
}
