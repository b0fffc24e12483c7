/*
 * Sets the localization keys of the title and description labels from a tutorial id; id "3" gives
 * "Tutorial3Title" and "Tutorial3Description". A label without the localize component is skipped.
 */
using UnityEngine;

public class VideoTutorialItem : MonoBehaviour
{
	public UILabel titleLabel;

	public UILabel descriptionLabel;

	public void Init(string tutorialId)
	{
		UIDynamicLocalize localize = titleLabel.GetComponent<UIDynamicLocalize>();
		if (localize != null)
		{
			localize.key = "Tutorial" + tutorialId + "Title";
		}
		localize = descriptionLabel.GetComponent<UIDynamicLocalize>();
		if (localize != null)
		{
			localize.key = "Tutorial" + tutorialId + "Description";
		}
	}
}
