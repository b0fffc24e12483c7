/*
 * Shows a scrolling history of activity entries, each a prefab instance placed under an NGUI grid
 * and kept in a list in insertion order. Add names, initializes and stores an entry, drops the
 * oldest ones beyond historySize, and shows or hides the new entry by the current character-type
 * filter. Init sets up the header, status text and scroll region for the current character and
 * hooks grid sorting and clip-move repositioning. Reposition snaps the grid and resets the scroll
 * view; it also runs on enable, on a filter change and when the hand controller becomes enabled.
 */
using UnityEngine;
using Holoville.HOTween;
using System;

using System.Collections.Generic;

/* 
	- Wrapper view with grid, background etc..
	- Displays history with max items limit 
 */

public class UIActivityPanel : MonoBehaviour {
	public int historySize = 100;
	private const float hideRatio = 1.4f;

	public UIGrid grid;
	public UIScrollView scrollView;
	public GameObject activityPrefab;
	public UITweenable header;
	public UILabel status, title;
	public UIActivityFilter filter;
	public float expandPositionY, expandRegionHeight;

	private List<UIActivityItem> items = new List<UIActivityItem>();
	private Character.Type currentFilter;
	private float lastMovedTime;

	public int headerHeight = 50;

	private void InitScrollView(bool isExpand) {
		Vector4 clip = scrollView.panel.finalClipRegion;
		Vector3 startPos = scrollView.transform.localPosition;

		// Header visible (non-interactive character): the region is expandRegionHeight tall at
		// expandPositionY. Header hidden: both grow by headerHeight, so 400 and 50 give a 450-high
		// region moved up 50.
		if(isExpand) {
			clip.w = expandRegionHeight;
			startPos.y = expandPositionY;
		} else {
			clip.w = expandRegionHeight + headerHeight;
			startPos.y = expandPositionY + headerHeight;
		}
		
		scrollView.panel.SetRect(0, 0, clip.z, clip.w);
		scrollView.panel.clipOffset = Vector2.zero;
		scrollView.transform.localPosition = startPos;
	}
	
	private void OnEnable() {
		currentFilter = Character.Type.NONE;
		this.Reposition();
		filter.onFilter = this.OnFilter;

		HandController.Get.onEnableChange += onHandEnableChange;
	}

	private void OnDisable() {
		HandController.Get.onEnableChange -= onHandEnableChange;
	}
	
	private void onHandEnableChange() {
		if(HandController.Get.IsEnabled()) {
			Reposition();
		}
	}

	public void Init() {
		var character = GameStateController.Get.currentCharacter;
		if(!character.isInteractiveMode()) {
			status.text = string.Format(
				DynamicLocalization.instance.Get("MsgPlayerIsThinking"), 
				character.isRemoteMode() ? character.remoteName : DynamicLocalization.Localize("MsgAIPlayer")
			);
		}

		NGUITools.SetActive(header.gameObject, !character.isInteractiveMode());
		// The title shows only on screens wider than 1.4:1, so 16:9 (about 1.78) shows it and 4:3
		// (about 1.33) hides it.
		NGUITools.SetActive(title.gameObject, UICamera.mainCamera.aspect > hideRatio);

		InitScrollView(!character.isInteractiveMode());

		// Sort by name
		grid.onCustomSort = (left, right) => StringLogicalComparer.Compare(right.name, left.name);

		// Sync reposition
		scrollView.panel.onClipMove = panel => {
			// Because every clip move refreshes lastMovedTime, the grid repositions only on the
			// first move after more than a second without one.
			if(Time.time - lastMovedTime > 1.0f) {
				grid.Reposition();
			}
			
			lastMovedTime = Time.time;
		};

		this.Reposition();
	}

	public void Add(ActivityItem item, int order = 0) {
		// Entry names combine the prefab name, Time.time and order, so entries added in the same
		// frame need different order values. The sort set in Init compares names with its
		// arguments reversed, which gives descending name order.
		var newObject = NGUITools.AddChild(grid.gameObject, activityPrefab);
		var itemComponent = newObject.GetComponent<UIActivityItem>();

		// Uinique id
		itemComponent.name = string.Format("{0}_{1}_{2}", itemComponent.name, Time.time, order);		
		
		// Initialize
		itemComponent.Init(item);
				
		// Save into list
		items.Add(itemComponent);	

		// Check history limit
		validateLimit();

		// Apply filter
		ApplyCurrentFilter(itemComponent);

		// Make scrollview clear to top after reposition
		if(scrollView.panel == null || scrollView.panel.clipOffset.y > 0) {
			grid.repositionNow = true;
		}
	}	

	public void Clear() {
		foreach(var item in items) {
			NGUITools.Destroy(item.gameObject);
		}
		items.Clear();
	}
	
	private void validateLimit() {
		// Index 0 is the oldest entry, so with historySize 100, adding the 101st entry destroys
		// the first.
		while(items.Count > historySize) {
			var firstItem = items[0];
			items.RemoveAt(0);
			NGUITools.Destroy(firstItem.gameObject);
		}
	}
	
	public void Reposition() {
		Reposition(false);
	}
	
	public void Reposition(bool invoke) {
		if(invoke) {
			// Schedules the parameterless Reposition to run after 3 seconds instead of running
			// now.
			Invoke("Reposition", 3f);
			return;
		}
		
		// apply smooth animation options
		grid.enabled = true;
		// Smooth animation is off for this pass so entries snap into place, then back on for later
		// grid repositions.
		grid.animateSmoothly = false;
		grid.Reposition();
		scrollView.ResetPosition();
		grid.animateSmoothly = true;
	}
	
	// filtering
	private void ApplyCurrentFilter(UIActivityItem item) {
		// Character.Type.NONE means show all; otherwise only entries of the chosen type stay
		// active.
		NGUITools.SetActive(item.gameObject, item.characterType == currentFilter || currentFilter == Character.Type.NONE);
	}

	private void OnFilter(Character.Type characterType) {
		currentFilter = characterType;
		foreach(var item in items) {
			ApplyCurrentFilter(item);
		}
		Reposition();
	}
	
	public List<UIActivityItem> getItems() {
		return items;
	}
}
