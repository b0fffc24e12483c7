using UnityEngine;

public class VideoTutorialItem : MonoBehaviour
{
	public UILabel titleLabel;

	public UILabel descriptionLabel;

	public void Init(string tutorialId)
	{
		UIDynamicLocalize component = titleLabel.GetComponent<UIDynamicLocalize>();
		if (component != null)
		{
			// The localization key is built as "Tutorial" + id + "Title", so id "3" gives
			// "Tutorial3Title"; labels without UIDynamicLocalize are left unchanged.
			component.key = "Tutorial" + tutorialId + "Title";
		}
		component = descriptionLabel.GetComponent<UIDynamicLocalize>();
		if (component != null)
		{
			component.key = "Tutorial" + tutorialId + "Description";
		}
	}
}
