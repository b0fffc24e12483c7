/*
 * Adds VP and Quest effects to FXResourceDispatcher, spawned through the inherited prefab
 * Dispatch.
 */
using UnityEngine;

public class FXHudDispatcher : FXResourceDispatcher
{
	public GameObject fxVPPrefab;
	public GameObject fxQuestPrefab;


	public void DispatchVP(bool isExpand)
	{
		Dispatch(fxVPPrefab, isExpand);
	}
	
	public void DispatchQuest(bool isExpand)
	{
		Dispatch(fxQuestPrefab, isExpand);
	}
}
