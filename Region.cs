/*
 * A selectable map region that holds enemies and a bad-fate flag and shows a waypoint effect for
 * its selection state. Static placeMode and placeCounter, shared by all regions, drive a placing
 * flow. ActivateRegions marks candidates ACTIVE, a click highlights one and opens an info box, and
 * confirming applies the mode and counts down. When the count reaches zero, every region reverts
 * to IDLE and the hand is notified. LateUpdate detects changes to isFate, then refreshes the
 * marker effect, posts an activity message and broadcasts the state to remote players.
 */
using UnityEngine;
using System.Collections.Generic;
using Galaxy;

public class Region : MonoBehaviour
{
	public Location[] locations;
	public bool isFate = false;
	public Enemies enemies; 
	public GameObject waypointActive;
	public GameObject waypointSelected;
	public GameObject waypointHighlighted;
	public List<Region> neighbor;
	public Vector3 tooltipOffset;
    public FXRegionDispatcher fxDispatcher;
	/// <summary>
	/// Holds waypoints whose emission has been stopped; CleanupWaypoints destroys them in one
	/// batch.
	/// </summary>
	private List<GameObject> waypointsToCleanup = new List<GameObject>();
	private GameObject currentWaypoint;
	private Transform fateMarker;

	private enum State { IDLE, ACTIVE, HIGHLIGHTED, SELECTED };
	private State state;

	/// <summary>
	/// Holds the last isFate value seen by LateUpdate, so any later write to isFate is picked up
	/// there.
	/// </summary>
	private bool lastFate  = false;

	public delegate void RegionDelegate(Region region);
	public static RegionDelegate onSelected;

	public enum PlaceMode { IDLE, FATE, FATE_REMOVE, ENEMY, ENEMY_REMOVE }

	private static PlaceMode placeMode = PlaceMode.IDLE;
	/// <summary>
	/// Counts the confirmations still needed before the placing flow ends; all regions share it.
	/// </summary>
	private static int placeCounter = 0;
	
	public void Start ()
	{
		state = State.IDLE;
		fateMarker = transform.FindChild("FateMarker");
		UpdateFateMarker();
	}

	public bool areEnemies
	{
		get { return EnemyCount > 0; }
	}

	public string regionIcon 
	{
		get 
		{
            return string.Format("[{0}]", name);
		}
	}

	public int EnemyCount
	{
		get { return enemies != null ? enemies.Count : 0; }
	}

	/// <summary>
	/// For the three enemy card types, checks the matching count in enemies.info; any other type
	/// falls back to whether the region has any enemies at all.
	/// </summary>
	public bool areEnemiesOfType(Card.Type type)
	{
		if (type == Card.Type.EnemySmall) return enemies.info.smallCnt > 0;
		if (type == Card.Type.EnemyMedium) return enemies.info.mediumCnt > 0;
		if (type == Card.Type.EnemyBig) return enemies.info.bigCnt > 0;

		return areEnemies;
	}

	/// <summary>
	/// Runs only when a FateMarker child was found in Start. During auto-placement it skips the
	/// activity message but still broadcasts.
	/// </summary>
	public void UpdateFateMarker() 
	{	
		if (fateMarker != null) 
		{
			fxDispatcher.DispatchFate(isFate);

			if (!GameStateController.Get.disableActivitesForAutoPlace)
			    ActivityController.Get.Submit("Activity-Fate-Foul", string.Format(DynamicLocalization.instance.Get(isFate ? "ActivityPlacedFoulFateInRegion" : "ActivityRemovedFoulFateFromRegion"), regionIcon));

			RemoteController.Get.BroadcastMessage(new RegionBadFateStateSyncRemoteMessage(this));
		}
	}
	
	/// <summary>
	/// Polling here lets AutoPlaceBadFate, Confirm and ResetAll just set isFate; the effect,
	/// message and broadcast then follow on this frame's LateUpdate.
	/// </summary>
	void LateUpdate() 
	{
		if (lastFate != isFate) 
		{
			lastFate = isFate;
			UpdateFateMarker();
		}
	}

	void Activate() 
	{
		renderState(waypointActive);
		state = State.ACTIVE;
	}

	void showInfo()
	{
		int cnt = 0;

		if (isFate) cnt++;

		string info = isFate ? "1 x [BadFateMarkerWhite] " : string.Empty;
		info += enemies.info.Print();

		if (string.IsNullOrEmpty(info))
			info = DynamicLocalization.instance.Get("ClearWayInfo");

		// Anchors the info box on the highlighted waypoint and passes Confirm and Cancel as its
		// callbacks.
		MapSelectionInfoController.Get.Show(currentWaypoint.transform, "RegionInfoTitle", info, Confirm, Cancel);
	}

    public override string ToString()
    {
        string result = base.ToString();
        result += isFate ? " 1 x [BadFateMarkerWhite]" : string.Empty;
        result += " " + enemies.info.Print();

        return result;
    }

	void hideInfo()
	{
		MapSelectionInfoController.Get.Hide();
	}

	void Cancel()
	{
		hideInfo();
		state = State.ACTIVE;
		renderState(waypointActive);
	}

	/// <summary>
	/// Applies the place mode to isFate, notifies onSelected, then counts down. For example, after
	/// ActivateRegions with requiredPlaceCount 2, only the second confirm ends the flow.
	/// </summary>
	void Confirm() 
	{
		hideInfo();
		state = State.SELECTED;

		// place bad fate if required
		if (placeMode == PlaceMode.FATE) isFate = true;
		// remove bad fate if required
		else if (placeMode == PlaceMode.FATE_REMOVE) isFate = false;

		if (onSelected != null) onSelected(this);

		placeCounter--;
		currentWaypoint.particleSystem.enableEmission = false;

		if (placeCounter <= 0) 
		{
			placeCounter = 0;
			placeMode = PlaceMode.IDLE;
			RevertAllToIdle();
			HUDController.Get.renderEmpty();
            if (HandController.Get.onPlacingActionFinished != null)
                HandController.Get.onPlacingActionFinished();
		}
	}

	/// <summary>
	/// Without force, clicking an ACTIVE region returns any other highlighted region to ACTIVE, so
	/// only one info box is open. Force confirms directly. Outside placing and action mode, a click
	/// shows the enemies, unless the current character is in remote mode.
	/// </summary>
	public void Select(bool force = false) 
	{
		if (state == State.ACTIVE && !force) 
		{
			var allRegions = GetAllRegions();
			
			foreach (var region in allRegions) 
			{
				if (region.state == State.HIGHLIGHTED) 
				{
					region.renderState(waypointActive);
					region.hideInfo();
					region.state = State.ACTIVE;				
				}
			}

			state = State.HIGHLIGHTED;
			renderState(waypointHighlighted);
			showInfo();

		} 
		else if (force) 
		{
			Confirm();
		} 
		else if (areEnemies && placeMode == PlaceMode.IDLE && !HandController.Get.IsActionMode()) 
		{
			if (RemoteController.Get != null && GameStateController.Get.remoteGame && GameStateController.Get.currentCharacter != null && GameStateController.Get.currentCharacter.isRemoteMode()) return;
			enemies.Show();
		}
	}
	
	void OnClick() 
	{
		BoardCameraController.Get.FlyTo(transform.position, -1f, true);
		Select();
	}

	void OnTooltip(bool show) 
	{
		if (show) 
		{
            string text = enemies.info.Print();
            if (string.IsNullOrEmpty(text))
                text = DynamicLocalization.instance.Get("RegionInfoNone");

            UIFixedTooltip.ShowAtMouseOffset("TooltipRegionTitle", text, tooltipOffset);
		} 
		else 
		{
            UIFixedTooltip.Hide();
		}
	}

	/// <summary>
	/// Every non-idle region's waypoint goes into this region's list, so one delayed
	/// CleanupWaypoints call destroys them all after 3 s.
	/// </summary>
	private void RevertAllToIdle() {
		var allRegions = GetAllRegions();
		
		foreach (var region in allRegions) 
		{
			if (region.state != State.IDLE) 
			{
				region.currentWaypoint.particleSystem.enableEmission = false;
				waypointsToCleanup.Add(region.currentWaypoint);
				region.state = State.IDLE;
			}
		}

		Invoke("CleanupWaypoints", 3f);
	}

	void CleanupWaypoints() 
	{
	    foreach (var waypoint in waypointsToCleanup) 
			Destroy(waypoint);
		
		waypointsToCleanup.Clear();
	}

	/// <summary>
	/// The delayed path stops emission and destroys the waypoint 3 s later; imidied destroys it at
	/// once.
	/// </summary>
	private void RemoveCurrentWaypoint(bool imidied = false) 
	{
		if (currentWaypoint != null) 
		{
			waypointsToCleanup.Add(currentWaypoint);

			if (imidied) CleanupWaypoints();
			else 
			{
				currentWaypoint.particleSystem.enableEmission = false;
				Invoke("CleanupWaypoints", 3f);
			}
		}
	}

	/// <summary>
	/// Replaces the current waypoint with a fresh prefab copy centred on the region, scaled by 40
	/// and on the region's layer. Emission stays off during setup and is turned on at the end. A
	/// null prefab only removes the old waypoint.
	/// </summary>
	void renderState(GameObject waypoint) 
	{
		RemoveCurrentWaypoint();
		
		if (waypoint != null) 
		{
			currentWaypoint = Instantiate(waypoint) as GameObject;
	        currentWaypoint.particleSystem.enableEmission = false;
			currentWaypoint.transform.parent = transform;
			currentWaypoint.transform.localPosition = Vector3.zero;
			currentWaypoint.transform.localScale = Vector3.one * 40;
			currentWaypoint.layer = gameObject.layer;
	        currentWaypoint.particleSystem.enableEmission = true;
		}
	}

	public static List<Region> GetAllRegions() 
	{
		var result = new List<Region>();

		var gos = GameObject.FindGameObjectsWithTag("Region");

		foreach (var go in gos) 
		{	
			var region = go.GetComponent<Region>();

			if (region != null) 
				result.Add(region);	
		}

		return result;
	}

	/// <summary>
	/// Looks for a child with this name under an object called "Regions"; if it is missing or has
	/// no Region, logs a warning and returns null.
	/// </summary>
	public static Region GetRegionByName(string name) 
	{
		var go = GameObject.Find("Regions/" + name);

		var region = go != null ? go.GetComponent<Region>() : null;
		if (region != null) return region;
		
		Debug.LogWarning("Can not find region by name: " + name);
		return null;
	}

	public static List<Region> GetRegionsWithFlag(bool isBadFate) 
	{
		List<Region> result = GetAllRegions();

		result.RemoveAll(r => r.isFate != isBadFate);

		return result;
	}

	public static void ActivateRegions(PlaceMode mode, List<Region> regions, int requiredPlaceCount = 1) 
	{
		placeCounter = requiredPlaceCount;
		placeMode = mode;

		foreach (var region in regions)
		{
			region.Activate();
		}
	}

	// use only on start or restore
	public static void AutoPlaceBadFate(List<Region> regions, bool value = true) 
	{
		foreach (var region in regions)
		{
			region.isFate = value;
		}
	}

	/// <summary>
	/// Ends any placing flow and clears fate and enemies on every region; each region's LateUpdate
	/// then broadcasts its fate change.
	/// </summary>
	public static void ResetAll() 
	{
		placeCounter = 0;
		placeMode = PlaceMode.IDLE;

		var result = GetAllRegions();

		foreach (var region in result)
		{
			region.isFate = false;
			region.enemies.Reset();
		}
	}

	public static bool AnyRegionEnemy() 
	{
		var result = GetAllRegions();

		foreach (var region in result)
		{
			if (region.areEnemies) return true;
		}

		return false;
	}
}
