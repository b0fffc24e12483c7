/*
 * Drives the offline setup panel. When the panel is enabled, all four characters start as Local,
 * and each character's mode widget writes its changes into one shared dictionary. The start button
 * stays enabled only while that dictionary holds a playable entry. Starting the game copies the
 * quest goal and the modes into GameStateController, hides the panel and raises onStart. The menu
 * button, Escape or an incoming online invite hide the panel and raise onMenu instead. OnEnable
 * adds every subscription and OnDisable removes them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SetupOffline : MonoBehaviour {
	public UIButtonDisabler startButton;
	
	public UIButtonDisabler menuButton;
	
	public UIPlayerMode geralt;
	
	public UIPlayerMode triss;
	
	public UIPlayerMode yarpen;
	
	public UIPlayerMode dandelion;
	
	public UIQuestGoal questGoalSelector;
	
	public List<DeactivableParticleSystem> deactivableFx;
	
	public List<DeactivableParticleSystem> selectFx;
	
	private UIEventListener menuButtonListener;
	
	private UIEventListener startButtonListener;
	
	private UIAnimatedToogle toogle;

	public event Utils.VoidDelegate onMenu;

	public event Utils.VoidDelegate onStart;


	/// <summary>
	/// The mode currently chosen for each character. InitDictionary fills it, OnChangePlayerMode
	/// overwrites entries, and the game reads it when it starts.
	/// </summary>
	private Dictionary<Character.Type, Character.PlayerMode> characterPlayModeDictionary = new Dictionary<Character.Type, Character.PlayerMode>();

	
	private void Awake()
	{
		this.startButtonListener = this.startButton.GetComponent<UIEventListener>();
		this.menuButtonListener = this.menuButton.GetComponent<UIEventListener>();
		this.toogle = base.GetComponent<UIAnimatedToogle>();
	}
	
	public void Reset()
	{
	}

	/// <summary>
	/// Turns the start button back on before collapsing, because OnEnable does not revalidate the
	/// modes.
	/// </summary>
	private void Hide()
	{
		this.startButton.isEnabled = true;
		foreach (DeactivableParticleSystem deactivableParticleSystem2 in this.deactivableFx)
		{
			deactivableParticleSystem2.Deactivate();
		}
		foreach (DeactivableParticleSystem deactivableParticleSystem in this.selectFx)
		{
			deactivableParticleSystem.Deactivate();
		}
		this.toogle.colapse(false);
	}
	/// <summary>
	/// Clears first because Dictionary.Add throws on an existing key and this runs on every
	/// OnEnable. Every character resets to Local.
	/// </summary>
	private void InitDictionary()
	{
		this.characterPlayModeDictionary.Clear();
		this.characterPlayModeDictionary.Add(Character.Type.GERALT, Character.PlayerMode.Local);
		this.characterPlayModeDictionary.Add(Character.Type.TRISS, Character.PlayerMode.Local);
		this.characterPlayModeDictionary.Add(Character.Type.YARPEN, Character.PlayerMode.Local);
		this.characterPlayModeDictionary.Add(Character.Type.DANDELION, Character.PlayerMode.Local);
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
		this.InitDictionary();
		this.startButtonListener.onClick += this.OnStart;
		this.menuButtonListener.onClick += this.OnMenu;
		this.geralt.onChangePlayerMode += this.OnChangePlayerMode;
		this.triss.onChangePlayerMode += this.OnChangePlayerMode;
		this.yarpen.onChangePlayerMode += this.OnChangePlayerMode;
		this.dandelion.onChangePlayerMode += this.OnChangePlayerMode;
		OnlineGameController.Get.inviteReceived += this.OnMenu;
		foreach (DeactivableParticleSystem deactivableParticleSystem in this.deactivableFx)
		{
			deactivableParticleSystem.Activate();
		}
		this.toogle.onFinished += new UIAnimatedToogle.OnFinished(this.onFinished);
	}
	
	private void OnDisable()
	{
		this.startButtonListener.onClick -= this.OnStart;
		this.menuButtonListener.onClick -= this.OnMenu;
		this.geralt.onChangePlayerMode -= this.OnChangePlayerMode;
		this.triss.onChangePlayerMode -= this.OnChangePlayerMode;
		this.yarpen.onChangePlayerMode -= this.OnChangePlayerMode;
		this.dandelion.onChangePlayerMode -= this.OnChangePlayerMode;
		OnlineGameController.Get.inviteReceived -= this.OnMenu;
		this.toogle.onFinished -= new UIAnimatedToogle.OnFinished(this.onFinished);
	}
	/// <summary>
	/// After an expand, invalidates the widget, with true passed in, so it refreshes in its
	/// expanded state.
	/// </summary>
	private void onFinished(bool isExpand)
	{
		if (isExpand)
		{
			base.GetComponent<UIWidget>().Invalidate(true);
		}
	}

	/// <summary>
	/// Start is refused when every character is Disabled or, outside debug mode, every one is
	/// Disabled or AI. For example, Geralt as AI with the rest Disabled gives false, but true with
	/// debug on. The result also drives the start button.
	/// </summary>
	private bool validatePlayerMode()
	{
		bool canStart = !this.characterPlayModeDictionary.All((KeyValuePair<Character.Type, Character.PlayerMode> arg) => arg.Value == Character.PlayerMode.Disabled || (!UtilsSingleton.Get.debug && arg.Value == Character.PlayerMode.AI));
		this.startButton.isEnabled = canStart;
		return canStart;
	}

	
	private void OnChangePlayerMode(Character.Type characterType, Character.PlayerMode playerMode)
	{
		this.characterPlayModeDictionary[characterType] = playerMode;
		this.validatePlayerMode();
	}
	
	/// <summary>
	/// A character that is not Disabled counts as a player and is appended to
	/// orderedPlaingCharacters, so the call order sets the list order. Any Remote entry marks the
	/// game as remote.
	/// </summary>
	private void SetPlayerMode(Character.Type characterType)
	{
		Character.PlayerMode playerMode = this.characterPlayModeDictionary[characterType];
		if (playerMode != Character.PlayerMode.Disabled)
		{
			GameStateController.Get.numberOfPlayers++;
		}
		Character characterByType = GameStateController.Get.GetCharacterByType(characterType);
		if (characterByType != null)
		{
			characterByType.playerMode = playerMode;
			characterByType.remoteName = string.Empty;
		}
		else
		{
			Debug.LogWarning("null character for type: " + characterType);
		}
		if (playerMode == Character.PlayerMode.Remote)
		{
			GameStateController.Get.remoteGame = true;
		}
		if (playerMode != Character.PlayerMode.Disabled)
		{
			GameStateController.Get.orderedPlaingCharacters.Add(characterType);
		}
	}
	
	/// <summary>
	/// Resets the remote flag and player count first, because SetPlayerMode only increments or sets
	/// them. Characters are applied in the order Geralt, Triss, Yarpen, Dandelion.
	/// </summary>
	private void SetPlayersMode()
	{
		GameStateController.Get.remoteGame = false;
		GameStateController.Get.numberOfPlayers = 0;
		this.SetPlayerMode(Character.Type.GERALT);
		this.SetPlayerMode(Character.Type.TRISS);
		this.SetPlayerMode(Character.Type.YARPEN);
		this.SetPlayerMode(Character.Type.DANDELION);
	}
	
	private void SetQuestGoal()
	{
		GameStateController.Get.questGoal = this.questGoalSelector.current;
	}
	
	/// <summary>
	/// Refuses to start, with a warning, unless validatePlayerMode passes. The goal and modes are
	/// written before onStart fires, so listeners see them.
	/// </summary>
	private void OnStart(GameObject go)
	{
		if (!this.validatePlayerMode())
		{
			Debug.LogWarning("All players disabled");
			return;
		}
		this.SetQuestGoal();
		this.SetPlayersMode();
		this.Hide();
		if (this.onStart != null)
		{
			this.onStart();
		}
	}
	
	/// <summary>
	/// Adapter for the button click delegate. The clicked GameObject is ignored.
	/// </summary>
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
}
