/*
 * A board location in a graph whose edges are LocationPath components. SetOrgin marks the starting
 * location and spreads ACTIVE state to locations the current character can afford to reach.
 * Clicking an ACTIVE location highlights it and opens a popup with cost, fate and enemies.
 * Confirming builds a nested move command, which is either handed to the delegate stored by
 * SetOrgin or submitted to the dispatcher. MoveAnimation then walks the figurine along path
 * splines, or between slots, and reports back through OnMoveDone. The static selection delegate
 * and freeTravel are shared by every location.
 */
using System.Collections;
using System.Collections.Generic;
using SuperSplines;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System;
using System.Linq;

public class Location : MonoBehaviour {
	public delegate void MoveDelegate(Location location);
	public delegate void MoveCommandDelegate(Command next);
	
	public GameObject waypointOrgin;
	public GameObject waypointActive;
	public GameObject waypointSelected;
	public GameObject waypointHighlighted;
    public Transform slotParent;
	public LocationPath[] waypoints;
	public Region region;
	public Indicator inidicator;
	public bool isHeal;
	public bool isFate;
	public bool leadSelectable;
	public int leadMagic;
	public int leadDiplomacy;
	public int leadCombat;

    /// <summary>
    /// Wound lists per character type, created the first time a wound is applied for that type.
    /// </summary>
    private Dictionary<Character.Type, List<LocationBasedWound>> locationBasedWounds = new Dictionary<Character.Type, List<LocationBasedWound>>();
    /// <summary>
    /// Retired waypoint effects wait here so their particles can fade before CleanupWaypoints
    /// destroys them.
    /// </summary>
    private List<GameObject> waypointsToCleanup = new List<GameObject>();
	private GameObject currentWaypoint;
	private LocationPath activePath;
	private MoveDelegate OnMoveDoneDelegate;
	/// <summary>
	/// Static, so one location stores it in SetOrgin and another consumes it on confirm. It is
	/// cleared after one use.
	/// </summary>
	private static MoveCommandDelegate OnSelectionDoneDelegate;
	/// <summary>
	/// While true, GetActivPathCost returns 0. Cancelling or confirming a move sets it back to
	/// false.
	/// </summary>
	public static bool freeTravel = false;

	/// <summary>
	/// IDLE by default; ORGINE marks the start, ACTIVE a reachable target, HIGHLIGHTED the clicked
	/// target with its popup open, and SELECTED the location just moved to.
	/// </summary>
	private enum State {
		IDLE,
		ORGINE,
		ACTIVE,
		HIGHLIGHTED,
		SELECTED
	}

	private State state;

	// Use this for initialization
	void Start() {
		state = State.IDLE;
		if (slotParent == null) {
			slotParent = transform;
		}
		// Scratch tallies reused by showInfo so each popup does not allocate a new Info.
		tmpEnemieInfo = new Enemies.Info();
	}

	/// <summary>
	/// With radius -1, every tagged location that is not already active or the origin is activated
	/// through its first path, at radius 0 and cost 0, so nothing spreads further. With a positive
	/// radius, each path whose running cost fits the current character's gold is followed. For
	/// example, with gold 3 and two paths costing 2 each, the first hop (2) is activated but the
	/// second (4) is not. Radius 0 stops the spread.
	/// </summary>
	private void ActivateInRadius(int radius, bool isFastActionMove, float cost) {
		if (radius == -1) {
            // Highlight everything
			GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Location");
			foreach (GameObject waypoint in waypoints) {
				Location location = waypoint.GetComponent<Location>();
				if (location.state != State.ACTIVE && location.state != State.ORGINE) {
					location.SetActive(location.waypoints[0], 0, false, 0f);
				}
			}
		} else if (radius > 0) {
			foreach (LocationPath path in waypoints) {
				if (cost + path.cost <= GameStateController.Get.currentCharacter.gold) {
					Location l = path.getConection(this);
					if (l.state != State.ORGINE) {
						l.SetActive(path, radius - 1, isFastActionMove, cost + path.cost);
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts reachable targets without changing any state. A location reached by several routes is
	/// counted once per route, and the origin is counted but not searched past.
	/// </summary>
	public int CountMoveDestinations (int radius, bool isFastActionMove, float cost) {
		int locations = 0;
		if (radius > 0) {
			foreach (LocationPath path in waypoints) {
				if (cost + path.cost <= GameStateController.Get.currentCharacter.gold) {
					locations++;
					Location l = path.getConection(this);
					if (l.state != State.ORGINE) {
						locations += l.CountMoveDestinations(radius - 1, isFastActionMove, cost + path.cost);
					}
				}
			}
		}
		return locations;
	}

	void OnClick() {
		BoardCameraController.Get.FlyTo(transform.position);
		Select(GameStateController.Get.currentCharacter);
	}

	/// <summary>
	/// A null delegate keeps whatever delegate was stored earlier.
	/// </summary>
	public void SetOrgin(int radius, bool isFastActionMove, MoveCommandDelegate OnSelectionDoneDelegate) {
		if (OnSelectionDoneDelegate != null) {
			Location.OnSelectionDoneDelegate = OnSelectionDoneDelegate;
		}
		state = Location.State.ORGINE;
		renderState(waypointOrgin);
		ActivateInRadius(radius, isFastActionMove, 0f);
	}

	/// <summary>
	/// True when this location is one hop from the origin.
	/// </summary>
	private bool isConncetedToOrgine () {
		foreach (LocationPath path in waypoints) {
			Location l = path.getConection(this);
			if (l.state == State.ORGINE) {
				return true;
			}
		}
		return false;
	}

	private bool isNeedToActivate () {
		foreach (LocationPath path in waypoints) {
			Location l = path.getConection(this);
			if (l.state != State.ACTIVE) {
				return true;
			}
		}
		return false;
	}

	public void SetActive(LocationPath l, int radius, bool isFastActionMove, float cost) {
			// Because && binds tighter than ||, this reads as (not yet ACTIVE and not a fast move)
			// or (radius 0 and not next to the origin). During a fast move from radius 2,
			// neighbours arrive with radius 1 and are skipped, and only the ring two hops out is
			// activated.
			if (state != State.ACTIVE && !isFastActionMove || (radius == 0 && !isConncetedToOrgine())) {
				activePath = l;
				state = Location.State.ACTIVE;
				renderState(waypointActive);
			}
			// Spreading continues even when this location was not activated, so farther rings are
			// still reached.
			ActivateInRadius(radius, isFastActionMove, cost);
	}

	/// <summary>
	/// Looks back at most two hops. If the other end of activePath is the origin, the cost is that
	/// path's; otherwise the first path from that neighbour to the origin is added, so paths
	/// costing 1 and 2 give 3. Anything else, or freeTravel, gives 0.
	/// </summary>
	public int GetActivPathCost () {
		if (!freeTravel) {
			Location first = activePath.getConection(this);
			if (first.state == State.ORGINE) {
				return activePath.cost;
			}

			foreach (LocationPath path in first.waypoints) {
				Location second = path.getConection(first);
				if (second.state == State.ORGINE) {
					return activePath.cost + path.cost;
				}
			}
		}

		return 0;
	}

	public void SetSelected() {
		state = Location.State.SELECTED;
		renderState(waypointSelected);
		// Idles every other location after selection.
		SetIdle(true);
	}

	/// <summary>
	/// Every other location is made idle. This location is also made idle only when skipThis is
	/// false and it is not already idle.
	/// </summary>
	public void SetIdle (bool skipThis = false) {
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Location");
		foreach (GameObject waypoint in waypoints) {
			Location location = waypoint.GetComponent<Location>();
			if ((location.state != State.IDLE && !skipThis) || location != this) {
				location.MakeIdle();
			}
		}
	}

	public void MakeIdle () {
		state = Location.State.IDLE;
		hideInfo();
		renderState(null);
	}

	/// <summary>
	/// Cancels any pending delayed call so it cannot run again after this immediate cleanup.
	/// </summary>
	private void CleanupWaypoints () {
		CancelInvoke("CleanupWaypoints");
		foreach (GameObject wp in waypointsToCleanup) {
			Destroy(wp);
		}
		waypointsToCleanup.Clear();
	}

	/// <summary>
	/// Without the immediate flag, emission stops and destruction waits 3 seconds. A new removal
	/// inside that window restarts the timer, so every queued effect is destroyed together.
	/// </summary>
	private void RemoveCurrentWaypoint(bool imidied = false) {
		if (currentWaypoint != null) {
			CancelInvoke("CleanupWaypoints");
			waypointsToCleanup.Add(currentWaypoint);
			if (imidied) {
				CleanupWaypoints();
			} else {
				EnableEmission(currentWaypoint.transform, false);
				Invoke("CleanupWaypoints", 3);
			}
		}
	}

	private void EnableEmission (Transform t, bool enabled) {
		ParticleSystem ps = t.GetComponent<ParticleSystem>();
		if (ps != null) {
			ps.enableEmission = enabled;
		}
		ParticleSystem[] pss = t.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem eps in pss) {
			eps.enableEmission = enabled;
		}
	}

	private void SetRenderQueueModifierTarget (Transform effect, UIWidget target) {
		RenderQueueModifier rqm = effect.GetComponent<RenderQueueModifier>();
		if (rqm == null) {
			rqm = effect.GetComponentInChildren<RenderQueueModifier>();
		}
		if (rqm != null) {
			rqm.m_target = target;
		}
	}

	/// <summary>
	/// A null prefab only retires the current effect, as MakeIdle does. Otherwise a copy is
	/// parented here, placed 3 units along Vector3.back in front of a slot, and has emission
	/// switched on only after it is positioned. The slot is the current character's own slot if
	/// they stand here, else the first empty one.
	/// </summary>
	private void renderState (GameObject waypoint) {
		RemoveCurrentWaypoint();
		
		// instantiate wayponit
		if (waypoint != null) {
			currentWaypoint = Instantiate(waypoint) as GameObject;
			EnableEmission(currentWaypoint.transform, false);
			currentWaypoint.transform.parent = transform;
			MoveSlot moveSlot;
			if (GameStateController.Get.currentCharacter.location == this) {
				moveSlot = GetSlotOccupiedBy(GameStateController.Get.currentCharacter);
			} else {
				moveSlot = GetFirstEmptySlot();
			}
			// Hands the first UIWidget under slotParent to a RenderQueueModifier on the effect or
			// its children, if one exists.
			SetRenderQueueModifierTarget(currentWaypoint.transform, slotParent.GetComponentInChildren<UIWidget>());
			currentWaypoint.transform.localPosition = Vector3.back * 3 + moveSlot.transform.localPosition;
			currentWaypoint.layer = gameObject.layer;
			currentWaypoint.transform.localScale = Vector3.one;
			EnableEmission(currentWaypoint.transform, true);
		}
	}

	Enemies.Info tmpEnemieInfo;
	/// <summary>
	/// Example text: cost 2, a fate region and one small enemy give "2 x [GoldCoinWhite] 1 x
	/// [BadFateMarkerWhite] 1x &lt;name&gt; [EnemyMarkerWhite]". If every part is empty, the
	/// localized ClearWayInfo text is used. The popup is anchored to currentWaypoint, so
	/// renderState must run first with a prefab, as Select does.
	/// </summary>
	private void showInfo () {
		tmpEnemieInfo.resetCnt();
		tmpEnemieInfo.CopyCnt(region.enemies.info);

		// Only 0 or 1, because only the region's fate flag is checked.
		int curFateCnt = 0;
		if (region.isFate) {
			curFateCnt++;
		}
		int moveCost = GetActivPathCost();
		string locMsg = (moveCost <= 0) ? string.Empty : string.Format("{0} x [GoldCoinWhite] ", moveCost);
		locMsg = locMsg + ((curFateCnt <= 0) ? string.Empty : string.Format("{0} x [BadFateMarkerWhite] ", curFateCnt));
		locMsg = locMsg + tmpEnemieInfo.Print(true);
		if (string.IsNullOrEmpty(locMsg)) {
			locMsg = DynamicLocalization.instance.Get("ClearWayInfo") as string;
		}

		MapSelectionInfoController.Get.Show(currentWaypoint.transform, "MoveInfoTitle", locMsg, ConfirmMove, CancelMove);
	}

	private void hideInfo () {
		MapSelectionInfoController.Get.Hide();
	}

	/// <summary>
	/// Sends the target back to plain ACTIVE so it can be clicked again.
	/// </summary>
	private void CancelMove () {
		hideInfo();
		state = State.ACTIVE;
		renderState(waypointActive);
		freeTravel = false;
	}

	private void ConfirmMove () {
		ConfirmMove(GameStateController.Get.currentCharacter);
	}

	/// <summary>
	/// The cost is read before freeTravel is cleared; clearing it first would drop the gold charge.
	/// A positive cost wraps the move chain in a gold-deducting ResourceCommand, and everything is
	/// then wrapped in VerifyBreakMoveCommand together with a separate end action.
	/// </summary>
	private void ConfirmMove (Character character) {
		hideInfo();
		
		Command cmd = createMoveCommands(character);
		if (GetActivPathCost() > 0) {
			cmd = new ResourceCommand(new GoldResource(-GetActivPathCost()), cmd);
		}
		freeTravel = false;
		cmd = new VerifyBreakMoveCommand(cmd, createMoveEndAction());

		// If SetOrgin stored a delegate, it receives the command once and is cleared; otherwise
		// the command goes to the dispatcher.
		if (OnSelectionDoneDelegate != null) {
			OnSelectionDoneDelegate(cmd);
			OnSelectionDoneDelegate = null;
		} else {
			CommandDispatcher.Get.SubmitCommand(cmd);
		}
	}

	/// <summary>
	/// Local clicks are ignored in a remote game while the current character is in remote mode. A
	/// remote action only fires any pending delegate with null and clears it. Locally, clicking an
	/// ACTIVE location returns any HIGHLIGHTED sibling under the same parent to ACTIVE, then
	/// highlights this one and shows its popup. force confirms at once for the given character,
	/// whatever the state.
	/// </summary>
	public void Select(Character character, bool force = false, bool isRemoteAction = false) {
		if (!isRemoteAction && RemoteController.Get != null && GameStateController.Get.remoteGame && GameStateController.Get.currentCharacter != null && GameStateController.Get.currentCharacter.isRemoteMode()) {
			return;
		}

		if (isRemoteAction) {
			if (OnSelectionDoneDelegate != null) {
				OnSelectionDoneDelegate(null);
				OnSelectionDoneDelegate = null;
			}
		} else {
			if (state == State.ACTIVE && !force) {
				GameObject parentByTag = transform.parent.gameObject;
				foreach (Location location in parentByTag.GetComponentsInChildren<Location>()) {
					if (location.state == State.HIGHLIGHTED)
					{
						location.state = State.ACTIVE;
						location.hideInfo();
						location.renderState(waypointActive);
					}
				}
				state = State.HIGHLIGHTED;
				renderState(waypointHighlighted);
				showInfo();
			} else if (force) {
				ConfirmMove(character);
			}
		}
	}

	private static Command createMoveEndAction () {
		// Picks the fast or normal move switch from HandController's flag at the moment the
		// command is built.
		Command moveEndAction = new ActionEndCommand(HandController.Get.isFastActionMove ? HandController.Get.fastMoveActionSwitch : HandController.Get.moveActionSwitch, null);
		return moveEndAction;
	}

	/// <summary>
	/// Each constructor takes the previously built command as its last argument, so
	/// SelectLocationCommand is outermost and the action end innermost.
	/// </summary>
	private Command createMoveCommands(Character figure) {
		Command moveEndAction = createMoveEndAction();

		Command cmd = moveEndAction;
		cmd = new CheckLocationBasedWoundsCommand(figure, this, cmd);
		cmd = new MoveAnimationCommand(this, figure, cmd);
		cmd = new SelectLocationCommand(this, cmd);

		return cmd;
	}

	/// <summary>
	/// Matches on the neighbour's GameObject name.
	/// </summary>
	public bool ConnectsWith(string locationName) {
		foreach (LocationPath path in waypoints) {
			if (path.getConection(this).name == locationName) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// resultList also serves as the visited set, so a location already listed is not expanded
	/// again. Only locations within radius hops are added, and this location can be added through a
	/// neighbour.
	/// </summary>
	public void GetLocationsInRadius(int radius, List<Location> resultList) {
		if (radius > 0) {
			foreach (LocationPath path in waypoints) {
				Location location = path.getConection(this);
				if(!resultList.Contains(location)) {
					resultList.Add(location);
					location.GetLocationsInRadius(radius - 1, resultList);				
				}
			}
		}
	}

	/// <summary>
	/// Depth-first search up to radius hops. Each successful level pushes its spline samples after
	/// the deeper call returns, so the segment nearest the destination is pushed first. Popping the
	/// stack therefore yields segments in walking order from this location. A destination at
	/// path.first means walking the spline backwards.
	/// </summary>
	public bool FindPathInRadius(int radius, Location destination, ref Stack<List<Vector3>> animStack) {
		if (radius > 0) {
			foreach (LocationPath path in waypoints) {
				if (path.first == destination) {
					Vector3[] points = GetSplinePathReversed(path.walkSpline);
					animStack.Push(new List<Vector3>(points));
					return true;
				}
				if (path.second == destination) {
					Vector3[] points = GetSplinePath(path.walkSpline);
					animStack.Push(new List<Vector3>(points));
					return true;
				}

				if (path.first.FindPathInRadius(radius - 1, destination, ref animStack)) {
					Vector3[] points = GetSplinePathReversed(path.walkSpline);
					animStack.Push(new List<Vector3>(points));
					return true;
				}
				if (path.second.FindPathInRadius(radius - 1, destination, ref animStack)) {
					Vector3[] points = GetSplinePath(path.walkSpline);
					animStack.Push(new List<Vector3>(points));
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// With 20 samples, t runs 0, 0.05, … 0.95; t = 1 is never sampled.
	/// </summary>
	private Vector3[] GetSplinePath(Spline spline, int samples = 20)
	{
		spline.UpdateSpline();

		List<Vector3> points = new List<Vector3>();
		
		for (int i = 0; i < samples; i++)
		{
			float fSample = (float)i / (float)samples;
			points.Add(spline.GetPositionOnSpline(fSample));
		}

		return points.ToArray();
	}
	
	/// <summary>
	/// Samples t = 1, 0.95, … 0.05; t = 0 is never sampled.
	/// </summary>
	private Vector3[] GetSplinePathReversed(Spline spline, int samples = 20)
	{
		spline.UpdateSpline();
		
		List<Vector3> points = new List<Vector3>();

		for (int i = samples; i > 0; i--)
		{
			float fSample = (float)i / (float)samples;
			points.Add(spline.GetPositionOnSpline(fSample));
		}
		
		return points.ToArray();
	}

	/// <summary>
	/// Stores the completion callback. When the active path has a spline, iTween moves the figurine
	/// through its world position, the spline samples and the new slot, then calls OnMoveDone on
	/// this GameObject.
	/// </summary>
	public void MoveAnimation(Character character, MoveDelegate OnMoveDoneDelegate) {
		this.OnMoveDoneDelegate = OnMoveDoneDelegate;
		
		BoardCameraController.Get.FollowCurrentCaracter(true);

		Spline path = activePath.walkSpline;
		if (path != null) {
			Vector3 start = Vector3.zero;
			Vector3 destination = Vector3.zero;
			// Must run while character.location is still the old location, because it frees the
			// old slot.
			AssignToFirstEmptySlot(character, ref start, ref destination, true);

			List<Vector3> points = new List<Vector3>();
			iTween.EaseType easeType = activePath.easeType;
			float speed = activePath.speed;

			points.Add(start);
			if (HandController.Get.isFastActionMove) {
				Stack<List<Vector3>> animStack = new Stack<List<Vector3>>();
				// A fast move tries a one-hop route first, then a two-hop route, starting from the
				// old location; both run before character.location changes.
				character.location.FindPathInRadius(1, this, ref animStack);
				if (animStack.Count > 0) {
					while(animStack.Count > 0) {
						points.AddRange(animStack.Pop());
					}
				} else {
					character.location.FindPathInRadius(2, this, ref animStack);
					while(animStack.Count > 0) {
						points.AddRange(animStack.Pop());
					}
				}
			} else {
				Vector3[] animPoints;
				// The spline runs forwards only when this location is the path's second end.
				if (this == activePath.second) {
					animPoints = GetSplinePath(path);
				} else {
					animPoints = GetSplinePathReversed(path);
				}
				points.AddRange(animPoints);
			}
			
			points.Add(destination);
			character.location = this;
			SetSelected();
			iTween.MoveTo(character.figurine, iTween.Hash(
				"path", points.ToArray(),
				"speed", speed,
				"easeType", easeType,
				"oncomplete", "OnMoveDone",
				"oncompletetarget", gameObject
			));
		} else {
			// Without a spline, the figurine's own animation clip has its x and y local-position
			// curves rewritten to move between slots. OnMoveDone fires after the clip length, or
			// at once if there is no clip.
			float swapDuration = 0;
			Animation anim = character.figurine.animation;
			if (anim && anim.clip) {
				AnimationClip clip = anim.clip;
				swapDuration = clip.length;
				Vector3 start = Vector3.zero;
				Vector3 destination = Vector3.zero;
				AssignToFirstEmptySlot(character, ref start, ref destination, false);
				AnimationCurve curveX = new AnimationCurve(CreateCharacterAnimationKeyframes(start.x, destination.x, swapDuration));
				AnimationCurve curveY = new AnimationCurve(CreateCharacterAnimationKeyframes(start.y, destination.y, swapDuration));
				clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", curveX);
				clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", curveY);
				anim.Play();
			}
			character.location = this;
			SetSelected();
			Invoke("OnMoveDone", swapDuration);
		}
	}
	
	private void ResetMoveSlot() {
		foreach (MoveSlot moveSlot in GetComponentsInChildren<MoveSlot>()) {
			moveSlot.character = null;
		}
	}

	public void ResetMoveSlotForCharacter(Character character) {
		foreach (MoveSlot moveSlot in GetComponentsInChildren<MoveSlot>()) {
			if (moveSlot.character == character) {
				moveSlot.character = null;
				return;
			}
		}
	}

	private MoveSlot GetFirstEmptySlot() {
		foreach (MoveSlot moveSlot in GetComponentsInChildren<MoveSlot>()) {
			if (moveSlot.character == null) {
                return moveSlot;
            }
		}
		return null;
	}
	
	private MoveSlot GetSlotOccupiedBy(Character character) {
		foreach (MoveSlot moveSlot in character.location.GetComponentsInChildren<MoveSlot>()) {
			if (moveSlot.character == character) {
                return moveSlot;
            }
		}
		return null;
	}
	
	/// <summary>
	/// World positions feed iTween. Local positions, with the slot's parent offset added, feed the
	/// animation curves. The old slot is freed before the new one is taken.
	/// </summary>
	private void AssignToFirstEmptySlot(Character character, ref Vector3 start, ref Vector3 destination, bool useAbsolutePos) {
		MoveSlot prevSlot = character.location.GetSlotOccupiedBy(character);
		MoveSlot nextSlot = GetFirstEmptySlot();
		
		start = useAbsolutePos ? character.figurine.transform.position : character.figurine.transform.localPosition;
		destination = useAbsolutePos ? nextSlot.transform.position : nextSlot.transform.parent.localPosition + nextSlot.transform.localPosition;
		
		prevSlot.character = null;
		nextSlot.character = character;
	}
	
	/// <summary>
	/// Relies on MoveAnimation having stored the callback. The fast-move flag is cleared before the
	/// callback runs.
	/// </summary>
	private void OnMoveDone() {
		BoardCameraController.Get.FollowCurrentCaracter(false);
		SetIdle();
		HandController.Get.isFastActionMove = false;
		OnMoveDoneDelegate(this);
	}

	/// <summary>
	/// The position holds at start until 0.833333 s, reaches destination at 2.000833 s, and holds
	/// until duration.
	/// </summary>
	private Keyframe[] CreateCharacterAnimationKeyframes(float start, float destination, float duration) {
		
		Keyframe[] keyframes = new Keyframe[4];
		
		keyframes[0] = new Keyframe(0.0f, start, 0f, 0f);
		keyframes[1] = new Keyframe(0.833333f, start, 0f, 0f);
		keyframes[2] = new Keyframe(2.000833f, destination, 0f, 0f);
		keyframes[3] = new Keyframe(duration, destination, 0f, 0f);
		
		return keyframes;
	}
	
	public bool hasLeads() {
		// Any non-zero lead, including a negative one, counts.
		return leadMagic != 0 || leadDiplomacy != 0 || leadCombat != 0;
	}

	/// <summary>
	/// Appends without checking for duplicates.
	/// </summary>
	public void applyLocationBasedWounds(Character.Type characterType, LocationBasedWound locationBasedWound) {
		List<LocationBasedWound> characterBasedWounds = locationBasedWounds.ContainsKey(characterType) ? locationBasedWounds[characterType] : null;
		if (characterBasedWounds == null)
		{
			characterBasedWounds = new List<LocationBasedWound>();
			locationBasedWounds[characterType] = characterBasedWounds;
		}
		characterBasedWounds.Add(locationBasedWound);
	}

	/// <summary>
	/// Returns null, not an empty list, when the type has no entries. Otherwise it returns the
	/// stored list itself.
	/// </summary>
	public List<LocationBasedWound> getLocationBasedWoundsFor(Character.Type characterType) {
		if (!locationBasedWounds.ContainsKey(characterType))
		{
			return null;			
		}

		return locationBasedWounds[characterType];
	}

	/// <summary>
	/// Moves the character here instantly with no animation: frees their old slot if one is found,
	/// takes the first empty slot here and snaps to its world position.
	/// </summary>
	public void PlaceCharacterInLocation(Character character) {
		if (character.location != null) {
			MoveSlot slot = character.location.GetSlotOccupiedBy(character);
			if (slot != null) {
				slot.character = null;
			}
		}
		
		character.location = this;
		MoveSlot nextSlot = GetFirstEmptySlot();
		nextSlot.character = character;
		character.figurine.transform.position = nextSlot.transform.position;
		
	}
	
	/// <summary>
	/// First tagged location whose GameObject has this name, or null.
	/// </summary>
	public static Location GetLocationByName(string name) {
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Location");
		foreach (GameObject waypoint in waypoints) {
			Location location = waypoint.GetComponent<Location>();
			if (location != null && location.gameObject.name == name) {
				return location;
			}
		}
		return null;
	}

	/// <summary>
	/// Collects locations in ACTIVE state only; HIGHLIGHTED ones are not included.
	/// </summary>
	public static List<Location> getHightlightedLocations() {
		List<Location> locations = new List<Location>();
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Location");
		foreach (GameObject waypoint in waypoints) {
			Location location = waypoint.GetComponent<Location>();
			if (location.state == State.ACTIVE) {
				locations.Add(location);
			}
		}
		return locations;
	}

	/// <summary>
	/// Empties every slot on every tagged location.
	/// </summary>
	public static void ResetAll() {
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Location");
		foreach (GameObject waypoint in waypoints) {
			waypoint.GetComponent<Location>().ResetMoveSlot();
		}
	}

	public static void HideAllIndicators() {
		GameObject[] waypoints = GameObject.FindGameObjectsWithTag("Location");
		foreach (GameObject waypoint in waypoints) {
			waypoint.GetComponent<Location>().HideIndicator();
		}
	}
	
	/// <summary>
	/// ORs the new flag into the current one; if a hide is pending, CurrentType reads as None, so
	/// only the new flag remains. The empty finish handler replaces the one HideIndicator set on
	/// the same fade tween, so an interrupted fade-out does not later clear the indicator.
	/// </summary>
	public void ShowIndicator(Indicator.Type type) {
		inidicator.Set(inidicator.CurrentType | type);
		NGUITools.SetActive(inidicator.gameObject, true);
		TweenAlpha.Begin(inidicator.gameObject, 0.2f, 1).SetOnFinished(delegate(){});
	}
	
	/// <summary>
	/// reset takes effect at once, so any read during the 0.2 s fade already sees None. The stored
	/// type is cleared and the object deactivated only when the fade finishes.
	/// </summary>
	public void HideIndicator() {
		TweenAlpha tw = TweenAlpha.Begin(inidicator.gameObject, 0.2f, 0);
		inidicator.reset = true;
		tw.SetOnFinished(delegate() {
			inidicator.Set(Indicator.Type.None);
			NGUITools.SetActive(inidicator.gameObject, false);
		});
	}
	
}
