/*
 * Shows a summary of the autosaved game and lets the player resume it, start a new one or go back.
 * Reset reads the autosave into the three labels and rebuilds the player places from the saved
 * characters. OnResume loads the save before raising onStart. OnNewGame, OnMenu, Escape and an
 * online invite raise their events after collapsing the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class SetupGameResume : MonoBehaviour
{
	public UIPlayerPlace geralt;
	public UIPlayerPlace triss;
	public UIPlayerPlace yarpen;
	public UIPlayerPlace dandelion;
	
	public UILabel questGoalLabel;
	public UILabel autoSavedOnLabel;
	public UILabel actualTurnLabel;
	
	public List<DeactivableParticleSystem> deactivableFx;
	
	public float delta = 460;
	
	public event Action onMenu;
	public event Action onNew;
	public event Action onStart;
	
	private UIAnimatedToogle toogle;
	private List<UIPlayerPlace> playerPlaces = new List<UIPlayerPlace>();

	private void Awake()
	{
		toogle = GetComponent<UIAnimatedToogle>();
	}
	
	public void Reset()
	{
		AutoSave autoSave = GameStateController.Get.getAutoSave();
		
		autoSavedOnLabel.text = string.Format(DynamicLocalization.Localize("MsgAutoSavedOn"), autoSave.getTimeString());
		questGoalLabel.text = string.Format(DynamicLocalization.instance.Get("QuestGoalLabel"), autoSave.questGoal);
		actualTurnLabel.text = string.Format(DynamicLocalization.instance.Get("MsgActualTurn"), autoSave.turn);
		
		InitPlayerPlaces(autoSave);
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
	/// Centres the slots around x 0. With delta 460, two players sit at -230 and 230, and three sit
	/// at -460, 0 and 460.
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
	
	private void InitPlayer(ICharacterModel ch, UIPlayerPlace playerPlace)
	{
		if (playerPlace.Init(ch)) 
			playerPlaces.Add(playerPlace);
	}
	
	private void InitPlayerPlaces(AutoSave autoSave)
	{	
		playerPlaces.Clear();
		
		// All four places start hidden, so characters absent from the save are never shown.
		NGUITools.SetActive(geralt.gameObject, false);
		NGUITools.SetActive(triss.gameObject, false);
		NGUITools.SetActive(yarpen.gameObject, false);
		NGUITools.SetActive(dandelion.gameObject, false);
		
		// Only entries that are ICharacterModel are used, and each goes to the place matching its
		// character type. Any other type matches no case and is skipped.
		foreach (var s in autoSave.data)
		{
			if (s is ICharacterModel)
			{
				ICharacterModel ch = (ICharacterModel) s;
				
				switch (ch.getCharacterType())
				{
	                case Character.Type.GERALT:   
						InitPlayer(ch, geralt);
						break;
	                case Character.Type.TRISS:    
						InitPlayer(ch, triss);
						break;
	                case Character.Type.YARPEN:   
						InitPlayer(ch, yarpen);
						break;
	                case Character.Type.DANDELION:
						InitPlayer(ch, dandelion);
						break;
				}				
			}
		}
		
		// There is no ranking here. Slots follow the save's order and are placed directly by x,
		// not through slot transforms.
		int size = playerPlaces.Count;
		for (int i = 0; i < size; ++i)
			playerPlaces[i].setPlacePostion(GetPosition(i, size));
	}

	private void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
			OnMenu();
	}
	
	private void OnEnable()
	{
		OnlineGameController.Get.inviteReceived += OnMenu;
		
		foreach (var deactivableFx in this.deactivableFx)
		{
			deactivableFx.Activate();
		}
		
		toogle.onFinished += onFinished;
	}
	
	private void OnDisable()
	{
		OnlineGameController.Get.inviteReceived -= OnMenu;
		toogle.onFinished -= onFinished;
	}
	
	private void onFinished(bool isExpand)
	{
		if (isExpand)
			GetComponent<UIWidget>().Invalidate(true);
	}
	
	public void OnMenu()
	{
		Hide();
		if (onMenu != null)
			onMenu();
	}
	
	public void OnNewGame()
	{
		Hide();
		if (onNew != null)
			onNew();
	}
	
	public void OnResume()
	{
		// The save is loaded with true before the panel closes and onStart fires.
		GameStateController.Get.lodaGame(true);
		Hide();
		if (onStart != null)
			onStart();
	}
}
