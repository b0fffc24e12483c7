/*
 * Lays out the active children in one row, cellWidth apart and optionally sorted by name, then
 * shifts the container left by half the row so the row is centered.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICenterableContainer : MonoBehaviour {
	
	public bool sort = false;
	public float cellWidth = 200;
	
	private void OnEnable() {
		Reposition();
	}
	
	public static int SortByName(Transform a, Transform b) { 
		return string.Compare(a.name, b.name);
	}

	public void Reposition() {
		var transform = base.transform;
		float offset = 0;
		var activeItems = new List<Transform>();
		
		for(int i = 0; i < transform.childCount; i++) {
			var child = transform.GetChild(i);
			if(child && NGUITools.GetActive(child.gameObject)) {
				activeItems.Add(child);
			}
		}
		
		if(sort) {
			activeItems.Sort(SortByName);
		}
		
		for(int i = 0, j = 0, c = activeItems.Count; i < c; i++) {
			var item = activeItems[i];
			if(!NGUITools.GetActive(item.gameObject)) {
				continue;
			}
			
			offset = (cellWidth * j++);
			item.localPosition = new Vector3(offset, item.localPosition.y, item.localPosition.z);
		}
		
		// offset holds the last item's x. For example, three items at 200 get x 0, 200 and 400,
		// and the container moves to -200; with no active children it stays at 0.
		transform.localPosition = new Vector3((-offset / 2f), transform.localPosition.y, transform.localPosition.z);
	}
}
