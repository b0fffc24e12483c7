/*
 * Runs the online setup panel, where players pick characters one at a time in the order of
 * OnlineGameController's player list. Reset maps each player to one of four slots and opens the
 * first turn. Each confirmed pick goes through the public SetReady, called by OnConfirm for the
 * local player or from outside for others. SetReady removes the pick from the available mask,
 * records votes for quest goal and time limit, and moves setupPlayerIndex to the next player. On
 * the local player's turn a confirm panel appears, and a timeout confirms for them if they wait
 * too long. When every player is ready, the modes and voted settings go to GameStateController and
 * onStart fires after a delay. Menu, Escape, invites, disconnects, help and tutorial each hide the
 * panel and raise their own event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SetupOnline : MonoBehaviour {
	public UIAnimatedToogle confirmPanel;
	
	public UIButtonDisabler confirmButton;
	
	public UIButtonDisabler menuButton;
	
	public UIButtonDisabler helpButton;

	public UIButtonDisabler tutorialButton;
	
	public UISetupCharacterSlot slot1;
	
	public UISetupCharacterSlot slot2;
	
	public UISetupCharacterSlot slot3;
	
	public UISetupCharacterSlot slot4;
	
	public UICenterableContainer playersContainer;
	
	public UIQuestGoal questGoalSelector;
	
	public UITimeLimit timeLimitSelector;
	
	public UITweenable questGoalResult;

	public UILabel questGoalResultLabel;

	public UITweenable timeLimitResult;

	public UILabel timeLimitResultLabel;
	
	public List<DeactivableParticleSystem> deactivableFx;

	public GameObject timeLimitContainer;

	/// <summary>
	/// Set when gameParams fixes a time limit. The time-limit vote is then ignored and its selector
	/// container stays hidden.
	/// </summary>
	private bool timeLimitLocked;

	public GameObject questGoalContainer;

	private bool questGoalLocked;

	/// <summary>
	/// Seconds the local player has on their turn before AutoSelect confirms for them. Each
	/// selection restarts the count.
	/// </summary>
	public float selectionTimeout = 10f;

	public event Utils.VoidDelegate onMenu;

	public event Utils.VoidDelegate onDisconected;

	public event Utils.VoidDelegate onTutorial;

	public event Utils.VoidDelegate onHelp;

	public event Utils.VoidDelegate onStart;

	private Dictionary<Character.Type, Character.PlayerMode> characterPlayModeDictionary = new Dictionary<Character.Type, Character.PlayerMode>();
	/// <summary>
	/// Maps each playerId to the slot that shows that player. Reset rebuilds it, and looking up an
	/// id that is not in it throws.
	/// </summary>
	private Dictionary<string, UISetupCharacterSlot> playerSlotDictionary = new Dictionary<string, UISetupCharacterSlot>();
	private UIEventListener menuButtonListener;
	
	private UIEventListener confirmButtonListener;
	
	private UIEventListener helpButtonListener;

	private UIEventListener tutorialButtonListener;

	private UIAnimatedToogle toogle;

	
	private string myPlayerId;

	/// <summary>
	/// One vote per ready player. Quest votes hold the goal value; time-limit votes hold the 1, 3
	/// or 5 code from TimeLimitValueToVote.
	/// </summary>
	private SetupOnline.Voting questVoting = new SetupOnline.Voting();

	private SetupOnline.Voting timeLimitVoting = new SetupOnline.Voting();

	/// <summary>
	/// Index into the player list of the player whose turn it is. SetReady expects picks to arrive
	/// in this order.
	/// </summary>
	private int setupPlayerIndex;

	
	private void Awake()
	{
		// The dictionary must be filled before SetReady writes to it.
		this.InitDictionary();
		this.confirmButtonListener = this.confirmButton.GetComponent<UIEventListener>();
		if (this.menuButton != null)
		{
			this.menuButtonListener = this.menuButton.GetComponent<UIEventListener>();
		}
		this.helpButtonListener = this.helpButton.GetComponent<UIEventListener>();
		this.tutorialButtonListener = this.tutorialButton.GetComponent<UIEventListener>();
		this.toogle = base.GetComponent<UIAnimatedToogle>();
	}
	
	/// <summary>
	/// Must be called for the player at setupPlayerIndex. SetRemoteName reads the name at that
	/// index before it is incremented, so an out-of-order call names the character after another
	/// player. Only the local player's pick is broadcast.
	/// </summary>
	public void SetReady(string playerId, Character.Type characterType, int questGoal, float timeLimit)
	{
		// Clears the picked flag from the mask offered to later players. For example, after TRISS
		// is picked, the next chooser is offered ALL without the TRISS flag.
		this.avaiableCharacterType &= ~characterType;
		this.playerSlotDictionary[playerId].SetReady(characterType, questGoal, this.TimeLimitValueToLabel(timeLimit));
		this.confirmPanel.colapse(false);
		if (playerId == this.myPlayerId)
		{
			RemoteController.Get.BroadcastMessage( new BrodcastSetupPlayerSelectionRemoteMessage(this.myPlayerId, characterType, questGoal, timeLimit), true);
			this.characterPlayModeDictionary[characterType] = Character.PlayerMode.Local;
		}
		else
		{
			this.characterPlayModeDictionary[characterType] = Character.PlayerMode.Remote;
		}
		GameStateController.Get.orderedPlaingCharacters.Add(characterType);
		this.SetRemoteName(characterType);
		this.questVoting.MakeVote(questGoal);
		this.timeLimitVoting.MakeVote(this.TimeLimitValueToVote(timeLimit));

		// With four players, the fourth SetReady raises the index to 4, equal to the count, so
		// setup completes instead of opening another turn.
		this.setupPlayerIndex++;
		if (this.setupPlayerIndex == OnlineGameController.Get.players.Count)
		{
			this.OnSetupComplete();
			return;
		}
		OnlinePlayer onlinePlayer = OnlineGameController.Get.players[this.setupPlayerIndex];
		bool isLocalPlayer = onlinePlayer.playerId == this.myPlayerId;
		if (isLocalPlayer)
		{
			// A local player reaching index 4 is assigned from the remaining mask instead of
			// choosing freely.
			if (this.setupPlayerIndex == 4)
			{
				this.SetAutoAssigned(onlinePlayer.playerId, true);
			}
			else
			{
				this.SetChooseCharacter(onlinePlayer.playerId, true);
			}
		}
		else
		{
			this.SetChoosing(onlinePlayer.playerId, true);
		}
	}

	private void SetWaiting(string playerId, bool updateConfirmPanel = true)
	{
		this.playerSlotDictionary[playerId].SetWaiting();
		if (updateConfirmPanel)
		{
			this.confirmPanel.colapse(false);
		}
	}
	private void SetChoosing(string playerId, bool updateConfirmPanel = true)
	{
		this.playerSlotDictionary[playerId].SetChoosing();
		if (updateConfirmPanel)
		{
			this.confirmPanel.colapse(false);
		}
	}

	/// <summary>
	/// Opens the confirm panel and starts the turn timer. Invoke calls AutoSelect by its string
	/// name, and SetChooseCharacter reaches this method the same way after 0.1 seconds, so renaming
	/// either method breaks the call without a compile error.
	/// </summary>
	private void ShowConfirm()
	{
		NGUITools.SetActive(this.confirmPanel.gameObject, true);
		base.Invoke("AutoSelect", this.selectionTimeout);
	}
	private void SetChooseCharacter(string playerId, bool updateConfirmPanel = true)
	{
		this.playerSlotDictionary[playerId].SetChooseCharacter(this.avaiableCharacterType);
		if (updateConfirmPanel)
		{
			base.Invoke("ShowConfirm", 0.1f);	
		}
	}
	private void SetAutoAssigned(string playerId, bool updateConfirmPanel = true)
	{
		this.playerSlotDictionary[playerId].SetAutoAssigned(this.avaiableCharacterType);
		if (updateConfirmPanel)
		{
			NGUITools.SetActive(this.confirmPanel.gameObject, true);
		}
	}
	/// <summary>
	/// Rebuilds the whole screen from the player list. Passing false keeps the cached local player
	/// id. Players beyond the four slots get no slot and cannot be looked up later.
	/// </summary>
	public void Reset(bool resetPlayerID = true)
	{
		if (resetPlayerID)
		{
			this.myPlayerId = OnlineGameController.Get.playerIdentifier();
		}
		this.questVoting.Reset();
		this.questGoalLocked = false;
		this.timeLimitVoting.Reset();
		this.timeLimitLocked = false;
		this.confirmButton.isEnabled = false;
		this.playerSlotDictionary.Clear();
		this.characterPlayModeDictionary.Clear();
		// InitDictionary uses Add, so the Clear above must come first or it throws on a duplicate
		// key.
		this.InitDictionary();
		this.avaiableCharacterType = Character.Type.ALL;
		List<UISetupCharacterSlot> list = new List<UISetupCharacterSlot>();
		list.Add(this.slot1);
		list.Add(this.slot2);
		list.Add(this.slot3);
		list.Add(this.slot4);
		int count = list.Count;
		for (int i = 0; i < count; i++)
		{
			NGUITools.SetActive(list[i].gameObject, false);
		}
		NGUITools.SetActive(this.questGoalResult.gameObject, false);
		NGUITools.SetActive(this.timeLimitResult.gameObject, false);
		NGUITools.SetActive(this.confirmPanel.gameObject, false);
		
		int playerCount = OnlineGameController.Get.players.Count;
		int playerIndex = 0;
		for (; playerIndex < playerCount; playerIndex++)
		{
			if (playerIndex < count)
			{
				OnlinePlayer onlinePlayer = OnlineGameController.Get.players[playerIndex];
				UISetupCharacterSlot slot = list[playerIndex];
				bool isLocalPlayer = onlinePlayer.playerId == this.myPlayerId;
				if (!this.playerSlotDictionary.ContainsKey(onlinePlayer.playerId))
				{
					this.playerSlotDictionary.Add(onlinePlayer.playerId, slot);
				}
				else
				{
					Debug.LogWarning("playerSlotDictionary already contains key: [" + onlinePlayer.playerId + "]");
				}
				slot.Init(onlinePlayer.displayName, isLocalPlayer);
				NGUITools.SetActive(slot.gameObject, true);
				// Only the first player in the list starts choosing. A local first player gets the
				// choose panel; a remote one is shown as choosing.
				if (playerIndex == 0)
				{
					if (isLocalPlayer)
					{
						this.SetChooseCharacter(onlinePlayer.playerId, true);
					}
					else
					{
						this.SetChoosing(onlinePlayer.playerId, true);
					}
				}
				else
				{
					// For a waiting player, the confirm panel is collapsed only when that player
					// is the local one.
					this.SetWaiting(onlinePlayer.playerId, isLocalPlayer);
				}
			}
		}
		this.setupPlayerIndex = 0;
		// After the loop, playerIndex equals the player count, so this hides the slots left
		// without a player. With four or more players it hides nothing.
		for (int j = playerIndex; j < count; j++)
		{
			NGUITools.SetActive(list[j].gameObject, false);
		}
		this.playersContainer.Reposition();
		// A nonzero goal in gameParams replaces voting: the selector is hidden and the result is
		// shown at once. The time limit below works the same way.
		if (Galaxy.RemoteController.Get.gameParams.questGoal != 0)
		{
			this.questGoalLocked = true;
			NGUITools.SetActive(this.questGoalContainer, false);
			this.SetQuestGoal();
		}
		if (Galaxy.RemoteController.Get.gameParams.timeLimit != 0f)
		{
			this.timeLimitLocked = true;
			NGUITools.SetActive(this.timeLimitContainer, false);
			this.SetTimeLimit();
		}
	}
	
	private void Hide()
	{
		this.toogle.colapse(false);
		foreach (DeactivableParticleSystem deactivableParticleSystem in this.deactivableFx)
		{
			deactivableParticleSystem.Deactivate();
		}
	}

	/// <summary>
	/// Every character starts Disabled. SetReady switches each picked one to Local or Remote.
	/// </summary>
	private void InitDictionary()
	{
		this.characterPlayModeDictionary.Add(Character.Type.GERALT, Character.PlayerMode.Disabled);
		this.characterPlayModeDictionary.Add(Character.Type.TRISS, Character.PlayerMode.Disabled);
		this.characterPlayModeDictionary.Add(Character.Type.YARPEN, Character.PlayerMode.Disabled);
		this.characterPlayModeDictionary.Add(Character.Type.DANDELION, Character.PlayerMode.Disabled);
	}
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnMenu();
		}
	}
	
	private void OnEnable()
	{
		this.confirmButtonListener.onClick += new UIEventListener.VoidDelegate(this.OnConfirm);
		if (this.menuButtonListener != null)
		{
			this.menuButtonListener.onClick += new UIEventListener.VoidDelegate(this.OnMenu);
		}
		this.tutorialButtonListener.onClick += new UIEventListener.VoidDelegate(this.OnTutorial);
		this.helpButtonListener.onClick += new UIEventListener.VoidDelegate(this.OnHelp);
		this.slot1.onSelect += new System.Action<Character.Type>(this.OnSelect);
		this.slot2.onSelect += new System.Action<Character.Type>(this.OnSelect);
		this.slot3.onSelect += new System.Action<Character.Type>(this.OnSelect);
		this.slot4.onSelect += new System.Action<Character.Type>(this.OnSelect);
		OnlineGameController.Get.onPlayerDisconnected += new System.Action<string>(this.onPlayerDisconnected);
		OnlineGameController.Get.disconnected += new System.Action(this.OnDisconected);
		OnlineGameController.Get.inviteReceived += new System.Action(this.OnMenu);
		foreach (DeactivableParticleSystem deactivableParticleSystem in this.deactivableFx)
		{
			deactivableParticleSystem.Activate();
		}
		this.toogle.onFinished += new UIAnimatedToogle.OnFinished(this.onFinished);
	}
	
	private void OnDisable()
	{
		this.confirmButtonListener.onClick -= new UIEventListener.VoidDelegate(this.OnConfirm);
		if (this.menuButtonListener != null)
		{
			this.menuButtonListener.onClick -= new UIEventListener.VoidDelegate(this.OnMenu);
		}
		this.tutorialButtonListener.onClick -= new UIEventListener.VoidDelegate(this.OnTutorial);
		this.helpButtonListener.onClick -= new UIEventListener.VoidDelegate(this.OnHelp);
		this.slot1.onSelect -= new System.Action<Character.Type>(this.OnSelect);
		this.slot2.onSelect -= new System.Action<Character.Type>(this.OnSelect);
		this.slot3.onSelect -= new System.Action<Character.Type>(this.OnSelect);
		this.slot4.onSelect -= new System.Action<Character.Type>(this.OnSelect);
		OnlineGameController.Get.onPlayerDisconnected -= new System.Action<string>(this.onPlayerDisconnected);
		OnlineGameController.Get.disconnected -= new System.Action(this.OnDisconected);
		OnlineGameController.Get.inviteReceived -= new System.Action(this.OnMenu);
		this.toogle.onFinished -= new UIAnimatedToogle.OnFinished(this.onFinished);
	}
	private void onFinished(bool isExpand)
	{
		if (isExpand)
		{
			base.GetComponent<UIWidget>().Invalidate(true);
		}
	}

	/// <summary>
	/// Any selection enables confirm and restarts the timeout, giving the player the full
	/// selectionTimeout again.
	/// </summary>
	private void OnSelect(Character.Type characterType)
	{
		this.confirmButton.isEnabled = true;
		base.CancelInvoke("AutoSelect");
		base.Invoke("AutoSelect", this.selectionTimeout);
	}
	/// <summary>
	/// Copies the dictionary mode onto the character. remoteName is cleared only for Disabled
	/// characters, because picked ones already got a name from SetRemoteName.
	/// </summary>
	private void SetPlayerMode(Character.Type characterType)
	{
		Character.PlayerMode playerMode = this.characterPlayModeDictionary[characterType];
		Debug.Log("SetPlayerMode: " + characterType + " - " + playerMode);
		Character characterByType = GameStateController.Get.GetCharacterByType(characterType);
		if (characterByType != null)
		{
			characterByType.playerMode = playerMode;
			if (playerMode == Character.PlayerMode.Disabled)
			{
				characterByType.remoteName = string.Empty;
			}
		}
		else
		{
			Debug.Log("null character for type: " + characterType);
		}
	}
	
	private void SetRemoteName(Character.Type characterType)
	{
		Character characterByType = GameStateController.Get.GetCharacterByType(characterType);
		if (characterByType != null)
		{
			characterByType.remoteName = OnlineGameController.Get.players[this.setupPlayerIndex].displayName;
			if (string.IsNullOrEmpty(characterByType.remoteName))
			{
				Debug.LogError("empty displayName for character type: " + characterType);
			}
			else
			{
				Debug.Log("SetRemoteName: " + characterByType.remoteName);
			}
		}
		else
		{
			Debug.LogError("null character for type: " + characterType);
		}
	}
	private void SetPlayersMode()
	{
		this.SetPlayerMode(Character.Type.GERALT);
		this.SetPlayerMode(Character.Type.TRISS);
		this.SetPlayerMode(Character.Type.YARPEN);
		this.SetPlayerMode(Character.Type.DANDELION);
		Debug.Log("SetPlayersMode, numberOfPlayers: " + GameStateController.Get.numberOfPlayers + ", remoteGame: " + GameStateController.Get.remoteGame);
	}

	/// <summary>
	/// Decodes a winning vote: 5 is the second limit, 3 is the first, and any other value means
	/// noneValue.
	/// </summary>
	private float VoteToTimeLimitValue(int voteValue)
	{
		if (voteValue == 5)
		{
			return this.timeLimitSelector.secondValue;
		}
		if (voteValue == 3)
		{
			return this.timeLimitSelector.firstValue;
		}
		return this.timeLimitSelector.noneValue;
	}
	
	/// <summary>
	/// Inverse of VoteToTimeLimitValue, using exact float equality. A value matching neither limit
	/// votes 1, which decodes to noneValue.
	/// </summary>
	private int TimeLimitValueToVote(float timieLimit)
	{
		if (timieLimit == this.timeLimitSelector.secondValue)
		{
			return 5;
		}
		if (timieLimit == this.timeLimitSelector.firstValue)
		{
			return 3;
		}
		return 1;
	}

	private string TimeLimitValueToLabel(float timieLimit)
	{
		if (timieLimit == this.timeLimitSelector.secondValue)
		{
			return DynamicLocalization.Localize("InactivityLimitSecondShort");
		}
		if (timieLimit == this.timeLimitSelector.firstValue)
		{
			return DynamicLocalization.Localize("InactivityLimitFirstShort");
		}
		return " - ";
	}
	
	/// <summary>
	/// Shows the limit divided by 60 and rounded, so 300 gives "5". noneValue gives " - ".
	/// </summary>
	private string VotedTimeLimitValueToLabel(float timieLimit)
	{
		if (timieLimit == this.timeLimitSelector.noneValue)
		{
			return " - ";
		}
		return string.Format("{0}", Mathf.RoundToInt(timieLimit / 60f));
	}

	private void SetQuestGoal()
	{
		// A locked goal comes from gameParams; otherwise the goal with the most votes wins.
		GameStateController.Get.questGoal = ((!this.questGoalLocked) ? this.questVoting.GetWiner() : Galaxy.RemoteController.Get.gameParams.questGoal);
		this.questGoalResultLabel.text = string.Format("{0}", GameStateController.Get.questGoal);
		NGUITools.SetActive(this.questGoalResult.gameObject, true);
	}
	
	private void SetTimeLimit()
	{
		GameStateController.Get.timeLimit = ((!this.timeLimitLocked) ? this.VoteToTimeLimitValue(this.timeLimitVoting.GetWiner()) : Galaxy.RemoteController.Get.gameParams.timeLimit);
		this.timeLimitResultLabel.text = this.VotedTimeLimitValueToLabel(GameStateController.Get.timeLimit);
		NGUITools.SetActive(this.timeLimitResult.gameObject, true);
	}
	
	/// <summary>
	/// Cancels the pending AutoSelect first, so a manual confirm is not followed by an automatic
	/// one. The local slot's current selection becomes this player's pick.
	/// </summary>
	private void OnConfirm(GameObject go = null)
	{
		base.CancelInvoke("AutoSelect");
		this.confirmButton.isEnabled = false;
		Character.Type type = this.playerSlotDictionary[OnlineGameController.Get.playerIdentifier()].selector.current;
		this.SetReady(OnlineGameController.Get.playerIdentifier(), type, this.questGoal(), this.timeLimit());
	}
	
	private int questGoal()
	{
		// A nonzero gameParams goal is sent instead of the selector's value. timeLimit below does
		// the same.
		return (Galaxy.RemoteController.Get.gameParams.questGoal != 0) ? Galaxy.RemoteController.Get.gameParams.questGoal : this.questGoalSelector.current;
	}
	
	private float timeLimit()
	{
		return (Galaxy.RemoteController.Get.gameParams.timeLimit != 0f) ? Galaxy.RemoteController.Get.gameParams.timeLimit : this.timeLimitSelector.current;
	}
	
	/// <summary>
	/// Runs when the turn timer expires. A disabled confirm button means nothing was selected since
	/// the turn opened, so a random character is picked before confirming.
	/// </summary>
	private void AutoSelect()
	{
		if (!this.confirmButton.isEnabled)
		{
			this.playerSlotDictionary[OnlineGameController.Get.playerIdentifier()].selector.SelectRandom();
		}
		this.OnConfirm(null);
	}
	
	private void OnMenu(GameObject go)
	{
		this.OnMenu();
	}
	
	private void OnMenu()
	{
		this.Hide();
		if (this.onMenu != null)
		{
			this.onMenu();
		}
	}
	
	/// <summary>
	/// Any member's disconnect ends the setup. The id is not used.
	/// </summary>
	private void onPlayerDisconnected(string memberId)
	{
		this.OnDisconected();
	}
	
	private void OnDisconected()
	{
		this.Hide();
		if (this.onDisconected != null)
		{
			this.onDisconected();
		}
	}
	
	private void OnTutorial(GameObject go)
	{
		this.Hide();
		if (this.onTutorial != null)
		{
			this.onTutorial();
		}
	}
	
	private void OnHelp(GameObject go)
	{
		this.Hide();
		if (this.onHelp != null)
		{
			this.onHelp();
		}
	}
	
	/// <summary>
	/// Writes the modes, goal and time limit, then starts after a 6 second delay while the result
	/// labels set here stay visible.
	/// </summary>
	private void OnSetupComplete()
	{
		this.SetPlayersMode();
		this.SetQuestGoal();
		this.SetTimeLimit();
		base.Invoke("OnStart", 6f);
	}
	
	private void OnStart()
	{
		this.Hide();
		if (this.onStart != null)
		{
			this.onStart();
		}
	}

	/// <summary>
	/// Flag mask of the characters still free to pick. Reset restores it to ALL.
	/// </summary>
	private Character.Type avaiableCharacterType = Character.Type.ALL;
	
	/// <summary>
	/// Counts votes per value and keeps the order they were cast in, for tie-breaking.
	/// </summary>
	public class Voting
	{
		private Dictionary<int, int> counters = new Dictionary<int, int>();

		private List<int> votes = new List<int>();

		public void Reset()
		{
			this.counters.Clear();
			this.votes.Clear();
		}

		public void MakeVote(int value)
		{
			this.votes.Add(value);
			if (this.counters.ContainsKey(value))
			{
				this.counters[value]++;
			}
			else
			{
				this.counters.Add(value, 1);
			}
		}
		
		/// <summary>
		/// The highest count wins, and a tie goes to the value voted first. For example, votes
		/// 3,5,5,3 give both values 2, and 3 was cast first, so 3 wins. At least one vote is
		/// required, because list[0] on an empty list throws.
		/// </summary>
		public int GetWiner()
		{
			List<KeyValuePair<int, int>> list = this.counters.ToList<KeyValuePair<int, int>>();
			list = list.OrderByDescending(obj => obj.Value).ThenBy(obj => this.votes.IndexOf(obj.Key)).ToList<KeyValuePair<int, int>>();
			return list[0].Key;
		}
	}
}
