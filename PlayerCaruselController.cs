/*
 * Repositions carousel elements after each character switch, and can fit this panel's clip region
 * to the first element.
 */
using UnityEngine;

public class PlayerCaruselController : MonoBehaviour {
	public bool updateClip;

	UIPanel clipPanel;
	bool initOnStart;


	void Awake () {
		clipPanel = GetComponent<UIPanel>();

	}
	// Use this for initialization
	void Start ()
	{
		if (initOnStart)
		{
			OnEnable();
		}
	}

	public PlayerCaruselElement[] elements;
	
	void OnEnable()
	{
		// If GameStateController does not exist yet, subscription is deferred and Start calls
		// OnEnable again.
		initOnStart = GameStateController.Get == null;
		if (initOnStart)
			return;
		GameStateController.Get.onCharacterSwitch += onCharacterSwitch;
		if(updateClip)
		{
			updateClipRegion();
		}
	}
	
	void OnDisable()
	{
			GameStateController.Get.onCharacterSwitch -= onCharacterSwitch;
	}
	
	void onCharacterSwitch(bool isNewTurn)
	{
        foreach (PlayerCaruselElement e in elements)
        {
            e.UpdatePositon(true);
        }
	}

	void updateClipRegion()
	{
		PlayerNumberAdjustable panel = GetComponent<PlayerNumberAdjustable>();
		if(panel)
		{
			// Adjust runs before the clip region is recomputed; the first element then receives
			// the panel's current baseClipRegion.
			panel.Adjust();
		}

		if(elements.Length>0)
		{

			clipPanel.baseClipRegion = elements[0].CalculateParentClipRegion(clipPanel.baseClipRegion);
		}
	}
}
