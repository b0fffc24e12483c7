/*
 * Lists leaderboard scores, with a popup to pick the board. Reset clears the player's own row and
 * fills the popup with localized titles, each carrying its board's index. Choosing a board rewires
 * the static score-download events to this page and requests scores. The downloads rebuild the
 * grid rows and the player's row, and OnDestroy unhooks the events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class SetupLeaderboards : MonoBehaviour
{
	public UILabel header;
	public LeaderboardItem myItem;
	public UIPopupList popupList;
    public GameObject itemPrefab;
    public UIScrollView itemsScrollView;
    public GameObject grid;

	public event Action onMenu;
	
	private UIAnimatedToogle toogle;
	
	private Leaderboard lead;
	/// <summary>
	/// -1 matches no board, so the first popup selection always loads scores.
	/// </summary>
	private int currentIndex = -1;
	
	private void Awake()
	{
		toogle = GetComponent<UIAnimatedToogle>();
	}
		
	public void Reset()
	{
		myItem.rankLabel.text = string.Empty;
		myItem.avatarTexture.mainTexture =  null;
		myItem.playerNameLabel.text = string.Empty;
		myItem.scoreLabel.text = string.Empty;
		
		popupList.Clear();
		for (int i = 0; i < AchievementManager.Get.leaderboards.Count; ++i)
		{
			Leaderboard leaderboard = AchievementManager.Get.leaderboards[i];
			popupList.AddItem(DynamicLocalization.Localize(leaderboard.id.ToString() + "_Title"), i);
		}
		
		if (AchievementManager.Get.leaderboards.Count > 0)
		{
			lead = AchievementManager.Get.leaderboards[0];
			popupList.value = DynamicLocalization.Localize(lead.id.ToString() + "_Title");
		}
	}

	public void setupGui()
	{
	}

	private void Hide()
	{
		toogle.colapse(false);
	}

	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
			OnMenu();
	}

	private void OnEnable()
	{
		OnlineGameController.Get.inviteReceived += OnMenu;
		toogle.onFinished += onFinished;
	}
	
	private void OnDisable()
	{
		OnlineGameController.Get.inviteReceived -= OnMenu;
		toogle.onFinished -= onFinished;
	}
	
	private void OnDestroy()
	{
		ChangeLeaderboard(-1);
	}
	
	private void onFinished(bool isExpand)
	{
		if (isExpand)
			setupGui();
	}

	public void OnMenu()
	{
		Hide();
		if (onMenu != null)
			onMenu();
	}
    
    void onLeaderboardScoresDownloaded(List<LeaderboardScore> scores)
    {
        DestroyChildren(grid);
        
        for (int i = 0; i < scores.Count; ++i) 
        {
            GameObject go = NGUITools.AddChild(grid, itemPrefab);
            // Names are zero-padded, so index 7 becomes Item-007.
            go.name = string.Format("Item-{0:000}", i);
            
            LeaderboardItem item = go.GetComponent<LeaderboardItem>();
            item.Init(scores[i]);
        }
        grid.GetComponent<UIGrid>().Reposition();
        itemsScrollView.ResetPosition();
    }
    
    void onMyLeaderboardScoresDownloaded(LeaderboardScore score)
    {
        myItem.Init(score);
    }
    
    public void OnLeaderboardChange()
	{
		// The popup item's data is the board index set in Reset. Reselecting the current board
		// does nothing.
		int index = (int) UIPopupList.current.data;
		if (index != currentIndex)
		{
			currentIndex = index;
			ChangeLeaderboard(index);
		}
	}
	
	void ChangeLeaderboard(int index)
	{
		// Handlers are removed before the new board hooks them, so each one is attached only once.
		// Removing a handler that was never added does nothing.
		if (lead != null)
		{
            Leaderboard.onMyLeaderboardScoresDownloaded -= onMyLeaderboardScoresDownloaded;
            Leaderboard.onLeaderboardScoresDownloaded -= onLeaderboardScoresDownloaded;
		}
		
		// If the lookup throws ArgumentOutOfRangeException, the call ends quietly with the
		// handlers removed and lead unchanged.
		try
		{
			lead = AchievementManager.Get.leaderboards[index];
			if (lead != null)
			{
                Leaderboard.onMyLeaderboardScoresDownloaded += onMyLeaderboardScoresDownloaded;
                Leaderboard.onLeaderboardScoresDownloaded += onLeaderboardScoresDownloaded;
				
				lead.GetMyScore(false);
                lead.GetScores(1, 100, false);
			}
		}
		catch(ArgumentOutOfRangeException)
		{
			
		}
	}
    
    /// <summary>
    /// Each child is unparented before Destroy because Destroy only takes effect at the end of the
    /// frame. Without that, childCount would not fall and the loop would not end.
    /// </summary>
    static void DestroyChildren(GameObject parent)
    {
        while (parent.transform.childCount > 0)
        {
            Transform t = parent.transform.GetChild(0);
            
            t.parent = null;
            GameObject.Destroy(t.gameObject);
        }
    }
}
