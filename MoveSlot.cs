/*
 * A standing spot on a location; character holds the figurine there, or null when free, and is
 * assigned by Location.
 */
using UnityEngine;

public class MoveSlot : MonoBehaviour {
	public Character character;
}
