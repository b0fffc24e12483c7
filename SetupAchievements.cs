/*
 * Runs the achievements menu. The item grid is built once from AchievementManager the first time
 * the panel finishes expanding; on every expansion the grid is repositioned and the scroll view
 * reset. Reset writes the unlocked and total counts into the header. The menu button, Escape or an
 * incoming invite collapses the panel and raises onMenu. Handlers are attached in OnEnable and
 * removed in OnDisable.
 */
using UnityEngine;
using System;

public class SetupAchievements : MonoBehaviour
{
	public UIButtonDisabler menuButton;
	public UILabel header;
	public GameObject itemPrefab;
	public UIScrollView itemsScrollView;
	public GameObject grid;

	private bool initDone;
	private UIEventListener menuButtonListener;
	private UIAnimatedToogle toogle;

	public event Utils.VoidDelegate onMenu;

	void Awake()
	{
		menuButtonListener = menuButton.GetComponent<UIEventListener>();
		toogle = GetComponent<UIAnimatedToogle>();
	}

	public void Reset()
	{
		header.text = string.Format(DynamicLocalization.Localize("AchievementsSubheader"), AchievementManager.Get.GetUnlockedCount(), AchievementManager.Get.achievements.Count);
	}

	// execute first time when menu is shown
	public void setupGui()
	{
		if (!initDone)
		{
			var achievements = AchievementManager.Get.achievements;

			for (int i = 0; i < achievements.Count; i++)
			{			
				var item = NGUITools.AddChild(grid, itemPrefab);
				// Zero-padded names such as Item-07 and Item-12 keep name order equal to index
				// order for up to 100 items.
				item.name = string.Format("Item-{0:00}", i);
				var achievementItem = item.GetComponent<AchievementItem>();
				achievementItem.Init(achievements[i]);
			}

			initDone = true;
		}

		grid.GetComponent<UIGrid>().Reposition();
		itemsScrollView.ResetPosition();
	}
	
	private void Hide() {
		toogle.colapse(false);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnMenu();
		}
	}

	private void OnEnable()
	{
		menuButtonListener.onClick += OnMenu;
		OnlineGameController.Get.inviteReceived += OnMenu;
		toogle.onFinished += onFinished;
	}
	
	private void OnDisable()
	{
		menuButtonListener.onClick -= OnMenu;
		OnlineGameController.Get.inviteReceived -= OnMenu;
		toogle.onFinished -= onFinished;
	}

	/// <summary>
	/// Expanding triggers setup; collapsing does nothing.
	/// </summary>
	void onFinished(bool isExpand)
	{
		if (isExpand)
			setupGui();
	}

	private void OnMenu(GameObject go) 
	{
		OnMenu();
	}

	private void OnMenu()
	{
		Hide();

		if (onMenu != null) onMenu();
	}
}
