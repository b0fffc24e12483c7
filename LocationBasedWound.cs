/*
 * LocationBasedWound is a wound state that stays in effect for a limited number of uses, and
 * Location keeps lists of them per character type. LocationPath is an edge between two locations.
 * It carries the gold cost, a fate flag, and the spline, speed and easing used when a figurine
 * walks along it.
 */
using UnityEngine;
using SuperSplines;

public class LocationBasedWound {
	private WoundState woundState;
	private int woundsNumber;
	private int woundsUsedCounter =0;

	public LocationBasedWound(WoundState woundState, int woundsNumber) {
		this.woundState = woundState;
		this.woundsNumber = woundsNumber;
	}


	/// <summary>
	/// Increases wound used.
	/// </summary>
	public void inceraseWoundUsed() {
		// count how many wound are used on same location
		woundsUsedCounter++;
	}

	public WoundState WoundState {
		get{
			return woundState;
		}
	}

	/// <summary>
	/// With woundsNumber 2, this is true after 0 or 1 uses and false after 2; with 0 it is never
	/// true.
	/// </summary>
	public bool woundsActive {
		get { 
			return woundsUsedCounter < woundsNumber;
		}
	}

}

public class LocationPath : MonoBehaviour
{
	public Location first;
	public Location second;
	public bool isFate;
	public int cost;
	public float speed;
	
	public iTween.EaseType easeType;
	// defins the path for walking?
	public Spline walkSpline;
	
	/// <summary>
	/// Returns the opposite end, or null when source is neither end.
	/// </summary>
	public Location getConection(Location source) {
		if (first == source) {
			return second;
		}
		if (second == source) {
			return first;
		}
		return null;
	}
}
