/*
 * Shows the end-of-game standings with replay and menu choices. Reset reads the quest goal and
 * calls InitPlayerPlaces, which keeps the characters whose places initialise, lays out one slot
 * per player, ranks them and binds each to its slot. SetupButtons then arranges the buttons for
 * local or remote play. Replay restores the quest goal and raises onStart. The menu button, Escape
 * and an online invite raise onMenu. Both paths first collapse the panel and stop its effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SetupGameEnd : MonoBehaviour 
{
	public UIButtonDisabler replyButton;
	public UIButtonDisabler menuButton;
	
	public UIPlayerPlace geralt;
	public UIPlayerPlace triss;
	public UIPlayerPlace yarpen;
	public UIPlayerPlace dandelion;
	
	public UILabel questGoalLabel;
	
	public List<Transform> placeTransforms;
	
	public List<DeactivableParticleSystem> deactivableFx;
	
	public float delta = 460;
	
	public event Utils.VoidDelegate onMenu;
	public event Utils.VoidDelegate onStart;
	
	private UIEventListener replyButtonListener;
	private UIEventListener menuButtonListener;
	private UIAnimatedToogle toogle;
	
	private List<UIPlayerPlace> playerPlaces = new List<UIPlayerPlace>();
	private int questGoal;

	private void Awake()
	{
		replyButtonListener = replyButton.GetComponent<UIEventListener>();
		menuButtonListener = menuButton.GetComponent<UIEventListener>();
		toogle = GetComponent<UIAnimatedToogle>();
	}
	
	/// <summary>
	/// Remote games have no replay button, so the menu button is centred. Otherwise it mirrors the
	/// replay button: a reply button at x 200 puts the menu button at -200.
	/// </summary>
	void SetupButtons()
	{
		Vector3 menuButtonPos = menuButton.transform.localPosition;
		
		NGUITools.SetActive(replyButton.gameObject, !GameStateController.Get.remoteGame);
		
		if (GameStateController.Get.remoteGame)
		{
			menuButtonPos.x = 0;
		}
		else
		{
			menuButtonPos.x = replyButton.transform.localPosition.x*-1;
		}
		
		menuButton.transform.localPosition = menuButtonPos;
	}
	
	public void Reset()
	{
		questGoal = GameStateController.Get.questGoal;
		questGoalLabel.text = string.Format(DynamicLocalization.instance.Get("QuestGoalLabel"), questGoal);
		
		InitPlayerPlaces();
		
		SetupButtons();
	}

	private void Hide()
	{
		foreach (var deactivableFx in this.deactivableFx)
		{
			deactivableFx.Deactivate();
		}
		toogle.colapse(false);
	}

	/// <summary>
	/// Sets the first playerPlaces.Count slots from GetPosition and shows them, then hides any
	/// extra slots. placeTransforms needs at least as many entries as there are players.
	/// </summary>
	void InitTransforms()
	{
		for (int i = 0, size = playerPlaces.Count; i < size; ++i)
		{
			Transform tr = placeTransforms[i];
			tr.localPosition = new Vector3(GetPosition(i, size), 0, 0);
			NGUITools.SetActive(tr.gameObject, true);
		}
		
		for (int i = playerPlaces.Count, size = placeTransforms.Count; i < size; ++i)
			NGUITools.SetActive(placeTransforms[i].gameObject, false);
	}
	
	/// <summary>
	/// Centres size slots around x 0. With delta 460, size 3 gives -460, 0 and 460. Size 4 has
	/// floor 2 plus the half-delta shift, giving -690, -230, 230 and 690.
	/// </summary>
	public float GetPosition(int index, int size)
	{
		bool even = (size % 2 == 0);
		float pos = (index - Mathf.FloorToInt((float)size/2)) * delta;
		if (even)
			return pos + delta / 2.0f;
		else
			return pos;
	}
	
	private void InitPlayerPlaces()
	{	
		playerPlaces.Clear();
		
		// Only places whose Init returns true take part, and they are added in this fixed order
		// before ranking.
		if (geralt.Init(GameStateController.Get.GetCharacterByType(Character.Type.GERALT)))
		{
			playerPlaces.Add(geralt);
		}
		if (triss.Init(GameStateController.Get.GetCharacterByType(Character.Type.TRISS)))
		{
			playerPlaces.Add(triss);
		}
		if (yarpen.Init(GameStateController.Get.GetCharacterByType(Character.Type.YARPEN)))
		{
			playerPlaces.Add(yarpen);
		}
		if (dandelion.Init(GameStateController.Get.GetCharacterByType(Character.Type.DANDELION)))
		{
			playerPlaces.Add(dandelion);
		}
		InitTransforms();
		
		// Ranks by most victory points, then completed quests, then resources. On a full tie, a
		// place marked as first comes ahead, since true sorts above false when descending.
		playerPlaces = playerPlaces.OrderByDescending<UIPlayerPlace, int>(obj => obj.victoryPoints)
			.ThenByDescending<UIPlayerPlace, int>(obj => obj.completedQuests)
			.ThenByDescending<UIPlayerPlace, int>(obj => obj.resources)
			.ThenByDescending<UIPlayerPlace, bool>(obj => obj.isMarkedAsFirst).ToList();
		
		int size = playerPlaces.Count;
		// Rank i goes to slot i, so the winner takes the leftmost slot.
		for (int i = 0; i < size; ++i)
			playerPlaces[i].setPlacePostion(placeTransforms[i]);

		// The top-ranked character adds to the online or offline victory count only when
		// isInteractiveMode is true.
		Character c = GameStateController.Get.GetCharacterByType(playerPlaces[0].characterType);
		if (c.isInteractiveMode()) 
		{
			if (GameStateController.Get.remoteGame) 
			{
				AchievementManager.Get.AddValue(AllGamesCounter.VictoryOnline, 1);
			} 
			else 
			{
				AchievementManager.Get.AddValue(AllGamesCounter.VictoryOffline, 1);
			}
		}
	}
		
	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
			OnMenu();
	}
	
	private void OnEnable()
	{
		replyButtonListener.onClick += OnReply;
		menuButtonListener.onClick += OnMenu;
		toogle.onFinished += onFinished;
		OnlineGameController.Get.inviteReceived += OnMenu;
		
		foreach (var deactivableFx in this.deactivableFx)
		{
			deactivableFx.Activate();
		}
	}
	
	private void OnDisable()
	{
		replyButtonListener.onClick -= OnReply;
		menuButtonListener.onClick -= OnMenu;
		toogle.onFinished -= onFinished;
		OnlineGameController.Get.inviteReceived -= OnMenu;
	}
	
	private void onFinished(bool isExpand)
	{
		if (isExpand)
			GetComponent<UIWidget>().Invalidate(true);
	}
	
	private void OnMenu(GameObject go)
	{
		OnMenu();
	}
	
	private void OnMenu()
	{
		Hide();
		
		if (onMenu != null)
			onMenu();
	}
	
	private void OnReply(GameObject go)
	{
		// Writes back the goal read in Reset, so the replay keeps the same quest goal.
		GameStateController.Get.questGoal = questGoal;
		Hide();
		
		if (onStart != null)
			onStart();
	}
}
