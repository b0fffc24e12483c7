/*
 * Runs a board-game session as one scene-wide controller. It owns the named card decks, the action
 * budget for each turn, the current character, the AI playback speed and a compressed auto-save
 * kept in PlayerPrefs. A game starts through InitRollOrder or Init, or through Init(AutoSave) for
 * a restored save, and a transition callback then runs OnGameStart, which queues the first
 * character switch on the CommandDispatcher. Later switches arrive from PlayerTurnSwitcher's event
 * and are queued the same way, and LateUpdate pumps that dispatcher every frame. InitReset tears
 * everything down, and the isLoad flag changes how Init, AutoPlaceEnemy and the switch behave
 * while a save is being restored.
 */
#region usings

using System;
using System.Collections;
using System.Collections.Generic;
using Serialization;
using UnityEngine;
using Debug = UnityEngine.Debug;

#endregion

public class GameStateController : MonoBehaviour
{
  /// <summary>
  /// Set by the first Awake and returned by Get; it is null until that Awake has run.
  /// </summary>
  private static GameStateController instance;
  /// <summary>
  /// Holds every Card passed to registerCard. FindCardById scans it linearly and returns null when
  /// no id matches. Reset empties it.
  /// </summary>
  private List<Card> cardsRegistry = new List<Card>();
  public TaskParentStack currentlyPlayedTask = new TaskParentStack();
  private PlayerTurnSwitcher playerTurnSwitcher;
  private Character currentCharacterCached;
  private bool _characterSwitchLock;

  /// <summary>
  /// Time scale used during AI turns by UpdateSpeed; the OnAiSpeed handlers copy one of the three
  /// presets below into it.
  /// </summary>
  public float aiSpeed = 1f;
  public float aiSpeedFirst = 1f;
  public float aiSpeedSecond = 2f;
  public float aiSpeedThird = 5f;

  public bool enablePool = true;
  public bool disableActivitesForAutoPlace = true;

  /// <summary>
  /// Emptied when a Dandelion turn ends in ExecuteCharacterSwitch, and also in Reset and Init, so
  /// it only holds entries pushed since one of those points.
  /// </summary>
  public Stack<string> discardedGoodFateCardsByNotDadnelion = new Stack<string>();

  /// <summary>
  /// Actions a character gets at the start of its turn. A delayed character gets one less, so 2
  /// becomes 1.
  /// </summary>
  public int DEFAULT_ACTION_IN_TURN = 2;

  /// <summary>
  /// Turn order handed to PlayerTurnSwitcher.Init. Start fills it with a single YARPEN entry when
  /// the scene has no Setup object.
  /// </summary>
  public List<Character.Type> orderedPlaingCharacters = new List<Character.Type>();

  //PLAYER MODE TIME LIMIT REACHED
  private readonly int maxTimeLimitReachedCount = 3;

  /// <summary>
  /// Backing field for questGoal; write through the property so the HUD label follows the value.
  /// </summary>
  private int mQuestGole;


  public UITweenable aiSpeedButton;
  public UIAnimatedToogle aiSpeedPanel;
  public UILabel aiSpeedLabel;
  public UIToggle aiSpeedFirstToogle;
  public UISprite aiSpeedSecondCheck;
  public UISprite aiSpeedThirdCheck;
  public bool quitGame;
  public bool gameOver;
  public bool remoteGame;
  /// <summary>
  /// Set in Awake when no object tagged Setup exists; Start then configures and launches a
  /// one-character game by itself.
  /// </summary>
  private bool initOnStart;
  public int numberOfPlayers;
  public UIDeck FateBadDeck;
  public UIDeck FateGoodDeck;
  public UIDeck XPYarpenDeck;
  public UIDeck XPYarpenTeamDeck;
  public UIDeck XPGeraltDeck;
  public UIDeck XPTrissDeck;
  public UIDeck XPDandelionDeck;
  public UIDeck QuestCombatDeck;
  public UIDeck QuestMagicDeck;
  public UIDeck QuestDiplomacyDeck;
  public UIDeck TrailCombatDeck;
  public UIDeck TrailMagicDeck;
  public UIDeck TrailDiplomacyDeck;
  public UIDeck EnemyBigDeck;
  public UIDeck EnemyMediumDeck;
  public UIDeck EnemySmallDeck;
  public UIDeck RegionCintraDeck;
  public UIDeck RegionDolBlathanaDeck;
  public UIDeck RegionDuenCanellDeck;
  public UIDeck RegionMahakamDeck;
  public UIDeck RegionTretogorDeck;
  public UIDeck RegionWyzimaDeck;

  public UIDeck GraveyardDeck;
  public UIDeck EventDeck;
  public WarTrack warTrack;
  public Camera hudCamera;
  /// <summary>
  /// Regions that receive a bad fate when Init runs for a game that is not being loaded.
  /// </summary>
  public List<Region> badFateOnInt;
  /// <summary>
  /// Regions that each get one small enemy in OnGameStart.
  /// </summary>
  public List<Region> smallMonsterOnInt;
  /// <summary>
  /// Remaining actions this turn. It may drop below zero, and that marks the outgoing character as
  /// delayed at the next switch.
  /// </summary>
  private int mActionsInThisTurn;
  private int mTurnCounter;
  public UIAnimatedToogle orderRollTransition;
  public UIAnimatedToogle gameStartTransition;
  /// <summary>
  /// Guards InitReset against re-entry while Reset is running.
  /// </summary>
  private bool resetInProgress;

  //events
  public event Utils.VoidDelegate onNoMoreActionsInTurn;
  public event Utils.VoidDelegate onActionFinished;
  public event Utils.VoidBoolDelegate onCharacterSwitch;
  public event Utils.VoidDelegate onMenu;

  public event Utils.VoidDelegate onEndGame;

  public event Utils.VoidDelegate onStartGame;
  
  /// <summary>
  /// Several names map to the same UIDeck, so variant names such as TrailCombatTrap resolve to the
  /// shared trail deck. Awake fills it once.
  /// </summary>
  private Dictionary<string, UIDeck> deckByNameDictionary = new Dictionary<string, UIDeck>();
  private Dictionary<QuestType, UIDeck> questDeckByQuestTypeDictionary = new Dictionary<QuestType, UIDeck>();

  public static GameStateController Get
  {
    get { return instance; }
  }

  /// <summary>
  /// Keeps the first instance and destroys the GameObject of any later one. The dictionaries are
  /// built only after instance is assigned, because their builders read the decks through Get.
  /// </summary>
  private void Awake()
  {
    if (instance == null)
    {
      instance = this;
      initDeckByNameDictionary();
      initQuestTypeDisctionary();

      playerTurnSwitcher = GetComponent<PlayerTurnSwitcher>();
      var setup = GameObject.FindGameObjectWithTag("Setup");
      if (setup == null)
      {
        initOnStart = true;
      }
    }
    else
    {
      Debug.LogWarning(String.Format("Duplicated singleton: {0} on: {1}", instance, this));
      Destroy(gameObject);
    }
  }

  /// <summary>
  /// Assigned in Init and ExecuteCharacterSwitch, and cleared in Reset.
  /// </summary>
  public Character currentCharacter
  {
    get { return currentCharacterCached; }
  }

  public bool characterSwitchLock
  {
    get { return _characterSwitchLock; }
    set { _characterSwitchLock = value; }
  }

  public void registerCard(Card card)
  {
    cardsRegistry.Add(card);
  }

  public Card FindCardById(string cardId)
  {
    return cardsRegistry.Find(obj => obj.id == cardId);
  }

  /// <summary>
  /// Setting the value also rewrites the HUD quest-goal label when the HUD exists. Zero or a
  /// negative value shows "-", so InitRollOrder's 0 displays "-" and Start's 3 displays "3".
  /// </summary>
  public int questGoal
  {
    get { return mQuestGole; }
    set
    {
      mQuestGole = value;
      if (HUDController.Get != null)
      {
        HUDController.Get.guestGoalLabel.text = String.Format(DynamicLocalization.Localize("HudQuestGoalLabel"),
          (mQuestGole <= 0 ? "-" : mQuestGole.ToString()));
      }
    }
  }

  /// <summary>
  /// Only a positive value turns on the inactivity limit for remote games in
  /// ExecuteCharacterSwitch; local starts set it to -1.
  /// </summary>
  public float timeLimit { get; set; }

  //DECKS

  private void initDeckByNameDictionary(string deckName, UIDeck deck)
  {
    deckByNameDictionary[deckName] = deck;
    // One deck is registered under several names, so its id ends up as the last name registered.
    // For example, TrailCombatDeck is tagged TrailCombatInvestigation, then TrailCombatTrap, and
    // finally TrailCombat.
    deck.id = deckName;
  }

  /// <summary>
  /// Reads the decks through Get rather than this. Awake assigns instance first, so both refer to
  /// the same object here.
  /// </summary>
  private void initDeckByNameDictionary()
  {
    initDeckByNameDictionary("TrailCombatInvestigation", GameStateController.Get.TrailCombatDeck);
    initDeckByNameDictionary("TrailCombatTrap", GameStateController.Get.TrailCombatDeck);
    initDeckByNameDictionary("TrailDiplomacyInvestigationValuableInformation", GameStateController.Get.TrailDiplomacyDeck);
    initDeckByNameDictionary("TrailDiplomacyInvestigation", GameStateController.Get.TrailDiplomacyDeck);
    initDeckByNameDictionary("TrailDiplomacyTrap", GameStateController.Get.TrailDiplomacyDeck);
    initDeckByNameDictionary("TrailMagicInvestigationLodgeOfSorceresses", GameStateController.Get.TrailMagicDeck);
    initDeckByNameDictionary("TrailMagicInvestigationNilfgaard", GameStateController.Get.TrailMagicDeck);
    initDeckByNameDictionary("TrailMagicInvestigationAenSeidhe", GameStateController.Get.TrailMagicDeck);
    initDeckByNameDictionary("TrailMagicInvestigation", GameStateController.Get.TrailMagicDeck);
    initDeckByNameDictionary("TrailMagicTrap", GameStateController.Get.TrailMagicDeck);
    initDeckByNameDictionary("XPYarpenTeam", GameStateController.Get.XPYarpenTeamDeck);
    initDeckByNameDictionary("XPYarpenArmor", GameStateController.Get.XPYarpenDeck);
    initDeckByNameDictionary("XPYarpenWeapon", GameStateController.Get.XPYarpenDeck);
    initDeckByNameDictionary("XPYarpenItem", GameStateController.Get.XPYarpenDeck);
    initDeckByNameDictionary("XPTrissSpell", GameStateController.Get.XPTrissDeck);
    initDeckByNameDictionary("XPTrissMagicalObject", GameStateController.Get.XPTrissDeck);
    initDeckByNameDictionary("XPGeraltSign", GameStateController.Get.XPGeraltDeck);
    initDeckByNameDictionary("XPGeraltPotion", GameStateController.Get.XPGeraltDeck);
    initDeckByNameDictionary("XPGeraltMedallion", GameStateController.Get.XPGeraltDeck);
    initDeckByNameDictionary("XPDandelionFriend", GameStateController.Get.XPDandelionDeck);
    initDeckByNameDictionary("XPDandelionSkill", GameStateController.Get.XPDandelionDeck);
    initDeckByNameDictionary("Event", GameStateController.Get.EventDeck);
    initDeckByNameDictionary("Graveyard", GameStateController.Get.GraveyardDeck);
    initDeckByNameDictionary("FateBad", GameStateController.Get.FateBadDeck);
    initDeckByNameDictionary("FateGood", GameStateController.Get.FateGoodDeck);
    initDeckByNameDictionary("EnemyBig", GameStateController.Get.EnemyBigDeck);
    initDeckByNameDictionary("EnemyMedium", GameStateController.Get.EnemyMediumDeck);
    initDeckByNameDictionary("EnemySmall", GameStateController.Get.EnemySmallDeck);
    initDeckByNameDictionary("QuestCombat", GameStateController.Get.QuestCombatDeck);
    initDeckByNameDictionary("QuestDiplomacy", GameStateController.Get.QuestDiplomacyDeck);
    initDeckByNameDictionary("QuestMagic", GameStateController.Get.QuestMagicDeck);
    initDeckByNameDictionary("TrailCombat", GameStateController.Get.TrailCombatDeck);
    initDeckByNameDictionary("TrailDiplomacy", GameStateController.Get.TrailDiplomacyDeck);
    initDeckByNameDictionary("TrailMagic", GameStateController.Get.TrailMagicDeck);
    initDeckByNameDictionary("XPDandelion", GameStateController.Get.XPDandelionDeck);
    initDeckByNameDictionary("XPGeralt", GameStateController.Get.XPGeraltDeck);
    initDeckByNameDictionary("XPTriss", GameStateController.Get.XPTrissDeck);
    initDeckByNameDictionary("XPYarpen", GameStateController.Get.XPYarpenDeck);
    initDeckByNameDictionary("RegionWyzimaDeck", GameStateController.Get.RegionWyzimaDeck);
    initDeckByNameDictionary("RegionTretogorDeck", GameStateController.Get.RegionTretogorDeck);
    initDeckByNameDictionary("RegionMahakamDeck", GameStateController.Get.RegionMahakamDeck);
    initDeckByNameDictionary("RegionDuenCanellDeck", GameStateController.Get.RegionDuenCanellDeck);
    initDeckByNameDictionary("RegionDolBlathanaDeck", GameStateController.Get.RegionDolBlathanaDeck);
    initDeckByNameDictionary("RegionCintraDeck", GameStateController.Get.RegionCintraDeck);

  }

  /// <summary>
  /// GetQuestDeck knows only these three quest types. Any other value logs a warning and yields
  /// null.
  /// </summary>
  private void initQuestTypeDisctionary()
  {
    questDeckByQuestTypeDictionary[QuestType.COMBAT] = GameStateController.Get.QuestCombatDeck;
    questDeckByQuestTypeDictionary[QuestType.DIPLOMACY] = GameStateController.Get.QuestDiplomacyDeck;
    questDeckByQuestTypeDictionary[QuestType.MAGIC] = GameStateController.Get.QuestMagicDeck;
  }

  public int actionsInThisTurn
  {
    get { return mActionsInThisTurn; }
    set { mActionsInThisTurn = value; }
  }

  /// <summary>
  /// True while at least one action remains; zero and negative counts both read as none.
  /// </summary>
  public bool avaiableActionsInThisTurn
  {
    get { return mActionsInThisTurn > 0; }
  }

  /// <summary>
  /// Removes the auto-save before notifying listeners, so a finished game is not offered for
  /// resuming.
  /// </summary>
  public void GameOver()
  {
    deleteAutoSave();
    if (onEndGame != null)
    {
      onEndGame();
    }
  }

  public bool isLastQuestGame { get; private set; }

  /// <summary>
  /// A character whose quest goal is complete has its queued commands dropped. Only the first such
  /// character while gameOver is still false is marked gameCompletedAsFirst and ends the game.
  /// Otherwise the method only checks whether this was the last quest.
  /// </summary>
  public void OnCharacterCompletedQuest(Character character)
  {
    if (character.questGoalComplete)
    {
      Debug.LogWarning("questGoalComplete");

      character.enqueuedCommands.Clear();
      if (!gameOver)
      {
        character.gameCompletedAsFirst = true;
        gameOver = true;
      }
    }
    else
    {
      UpdateLastQuestGame(character);
    }
  }

  /// <summary>
  /// Within this class, only this method sets isLastQuestGame to true, and Reset sets it back to
  /// false.
  /// </summary>
  public void UpdateLastQuestGame(Character character)
  {
    if (character.isLastQuest)
    {
      isLastQuestGame = true;
    }
  }

  /// <summary>
  /// Routes PlayerTurnSwitcher's events here. The matching unsubscribe is in OnDisable, which also
  /// empties the command queue.
  /// </summary>
  private void OnEnable()
  {
    playerTurnSwitcher.onCharacterSwitch += OnCharacterSwitch;
    playerTurnSwitcher.onGameOver += OnGameOver;
  }

  private void OnDisable()
  {
    playerTurnSwitcher.onCharacterSwitch -= OnCharacterSwitch;
    playerTurnSwitcher.onGameOver -= OnGameOver;
    CommandDispatcher.Get.Clear();
  }

  //INIT, RESET

  private bool resetNeeded;

  /// <summary>
  /// Does nothing while a reset is running. It also does nothing when no game has been started
  /// since the last reset, unless force is true; Init and InitRollOrder raise resetNeeded. With
  /// clearCommandDispather set, the online session is disconnected first, passing true while the
  /// game is not over.
  /// </summary>
  public void InitReset(bool clearCommandDispather = true, bool force = false)
  {
    if (resetInProgress || (!resetNeeded && !force))
    {
      return;
    }

    if (clearCommandDispather)
    {
      OnlineGameController.Get.Disconnect(!gameOver);
    }
    resetInProgress = true;
    // StartCoroutine runs the coroutine up to its first yield at once, so Reset still executes
    // within this call. The coroutine path is taken only for an active object that is not loading;
    // otherwise Reset is called directly.
    if (NGUITools.GetActive(this) && !isLoad)
    {
      StartCoroutine(ResetCorutine(clearCommandDispather));
    }
    else
    {
      Reset(clearCommandDispather);
    }
  }

  private IEnumerator ResetCorutine(bool clearCommandDispather = true)
  {
    Reset(clearCommandDispather);
    yield return null;
  }

  /// <summary>
  /// OnAiSpeedFirst runs before currentCharacterCached is cleared. UpdateSpeed therefore still sees
  /// the old character and sets the time scale from that character's mode.
  /// </summary>
  private void Reset(bool clearCommandDispather = true)
  {
    OnAiSpeedFirst();
    gameStarted = false;
    disableActivitesForAutoPlace = true;
    if (currentCharacterCached)
    {
      currentCharacterCached.SetHighlite(false);
    }
    BoardCameraController.Get.camera.enabled = false;
    hudCamera.enabled = false;
    isLastQuestGame = false;
    gameOver = false;
    quitGame = false;
    // Within this class, only true is ever written to this lock; Init and endCurrentTurn set it
    // the same way.
    characterSwitchLock = true;
    mActionsInThisTurn = DEFAULT_ACTION_IN_TURN;
    mTurnCounter = 0;
    discardedGoodFateCardsByNotDadnelion.Clear();
    
    //this needs to be done before everything so card view will do OnDestroy first
    CardViewController.Get.Hide();

    DynamicLocalization.instance.Rest();
    HUDController.Get.notificationSystem.Reset(); // one notification can destroy All cards
    DiceController.Get.SetRollDiceMode(DiceController.Mode.IDLE);
    // When this is false, the command queue, the played-task stack and the remote controller keep
    // their contents.
    if (clearCommandDispather)
    {
      CommandDispatcher.Get.Clear();
      currentlyPlayedTask.Clear();
      RemoteController.Get.Clear();
    }
    
    HUDController.Get.inactivity.Reset();
    RollDiceController.Get.Hide(quit: true);
    HUDController.Get.Hide();
    ActivityController.Get.Reset();

    cardsRegistry.Clear();

    EventDeck.Reset();
    FateBadDeck.Reset();
    FateGoodDeck.Reset();
    XPYarpenDeck.Reset();
    XPGeraltDeck.Reset();
    XPTrissDeck.Reset();
    XPDandelionDeck.Reset();
    QuestCombatDeck.Reset();
    QuestMagicDeck.Reset();
    QuestDiplomacyDeck.Reset();
    TrailCombatDeck.Reset();
    TrailMagicDeck.Reset();
    TrailDiplomacyDeck.Reset();
    EnemyBigDeck.Reset();
    EnemyMediumDeck.Reset();
    EnemySmallDeck.Reset();
    GraveyardDeck.Reset();
    XPYarpenTeamDeck.Reset();

    Region.ResetAll();
    Location.ResetAll();

    currentCharacterCached = null;
    
    AchievementManager.Get.ResetGame();
    
    // Forces a full collection and unloads unused assets after teardown; ExecuteCharacterSwitch
    // does the same after each save.
    System.GC.Collect();
    Resources.UnloadUnusedAssets();
    // Both flags are cleared only at the very end. An InitReset arriving mid-reset returns early,
    // and later resets need a new Init or force.
    resetInProgress = false;
    resetNeeded = false;
    
  }

  public bool isLoad { get; private set; }
  public bool gameStarted { get; private set; }

  /// <summary>
  /// Starts play after setup. It marks a reset as needed and brings up the cameras. For a new game
  /// it also resets the war track to 0 and places the initial bad fates. The turn switcher is
  /// initialised with the load flag, and the current character is cached from it before the start
  /// transition runs.
  /// </summary>
  public void Init()
  {
    HUDController.Get.hideMapInfo();
    discardedGoodFateCardsByNotDadnelion.Clear();
    disableActivitesForAutoPlace = true;
    characterSwitchLock = true;
    resetNeeded = true;
    Debug.LogWarning("GAME STATE INIT");
    hudCamera.enabled = true;
    BoardCameraController.Get.camera.enabled = false;
    BoardCameraController.Get.Reset();
    BoardCameraController.Get.orbitCamera.enabled = true;
    BoardCameraController.Get.camera.enabled = true;
    PlaylistSwitcher.Get.ChangeTo("Game");

    if (!isLoad)
    {
      warTrack.Reset(0);
      // Passes a new copy, so the list handed on is not badFateOnInt itself.
      Region.AutoPlaceBadFate(new List<Region>(badFateOnInt), true);
    }


    playerTurnSwitcher.Init(orderedPlaingCharacters, isLoad);
    currentCharacterCached = playerTurnSwitcher.CurrentCharacter;
    
    // Debug-only boost. All four characters get 100 in every lead and 100 gold, with victory
    // points of 100, 50, 25 and 10. GetCharacterByType has to return each of the four.
    if (UtilsSingleton.Get.debug && UtilsSingleton.Get.extraResources)
    {
      Character character = GetCharacterByType(Character.Type.YARPEN);
      character.victoryPoints = 100;
      character.lead.combatLead = 100;
      character.lead.magicLead = 100;
      character.lead.diplomacyLead = 100;
      character.gold = 100;

      character = GetCharacterByType(Character.Type.GERALT);
      character.victoryPoints = 50;
      character.lead.combatLead = 100;
      character.lead.magicLead = 100;
      character.lead.diplomacyLead = 100;
      character.gold = 100;

      character = GetCharacterByType(Character.Type.TRISS);
      character.victoryPoints = 25;
      character.lead.combatLead = 100;
      character.lead.magicLead = 100;
      character.lead.diplomacyLead = 100;
      character.gold = 100;

      character = GetCharacterByType(Character.Type.DANDELION);
      character.victoryPoints = 10;
      character.lead.combatLead = 100;
      character.lead.magicLead = 100;
      character.lead.diplomacyLead = 100;
      character.gold = 100;
    }

    // The handler removes itself on the first expand, so OnGameStart is scheduled only once, 0.1 s
    // later, through Invoke by name. A collapse finishing does nothing.
    gameStartTransition.onFinished = (bool isExpand) =>
    {
      if (isExpand)
      {
        gameStartTransition.onFinished = null;
        Invoke("OnGameStart", 0.1f);
      }
    };

    gameStartTransition.expand(true);
  }
  
  // called when player click play byt play local
  public void InitRollOrder()
  {
    timeLimit = -1;
    questGoal = 0;
    mTurnCounter = 0;
    resetNeeded = true;
    hudCamera.enabled = true;
    BoardCameraController.Get.camera.enabled = false;
    BoardCameraController.Get.Reset();
    BoardCameraController.Get.orbitCamera.enabled = true;
    playerTurnSwitcher.Init(orderedPlaingCharacters, false);
    HUDController.Get.RenderTurn();
    HUDController.Get.hideMapInfo();

    orderRollTransition.onFinished = (bool isExpand) =>
    {
      if (isExpand)
      {
        orderRollTransition.onFinished = null;
        NGUITools.SetActive(HUDController.Get.panel.gameObject, true);
        HUDController.Get.inactivity.Reset();
      }
    };

    orderRollTransition.expand(true);
  }

  /// <summary>
  /// Queues one enemy of the given type per region. The placements are bracketed by commands that
  /// lock and then unlock the info panel. Nothing is queued when the current character is in remote
  /// mode or a save is loading.
  /// </summary>
  private void AutoPlaceEnemy(List<Region> regions, Card.Type enemyType)
  {
    if (playerTurnSwitcher.CurrentCharacter.isRemoteMode())
    {
      return;
    }

    if (isLoad)
    {
      return;
    }

    CommandDispatcher.Get.SubmitCommand(new DelegateCommand(() => { HUDController.Get.infoPanel.lockForChange = true; }));

    foreach (var region in regions)
    {
      CommandDispatcher.Get.SubmitCommand(
        new RegionPlaceEnemyCommand(enemyType, region.name, direction: RegionDirection.THIS, amount: 1));
    }

    CommandDispatcher.Get.SubmitCommand(new DelegateCommand(() => { HUDController.Get.infoPanel.lockForChange = false; }));
  }

  /// <summary>
  /// The wrapped command is submitted after the enemy placements. Inside it, the first switch runs
  /// with isNewTurn false, and isLoad is cleared only by a further queued command, so loading
  /// behaviour still applies during that first switch.
  /// </summary>
  private void OnGameStart()
  {
    Debug.Log("OnGameStart");
    AutoPlaceEnemy(smallMonsterOnInt, Card.Type.EnemySmall);
    gameStarted = true;
    CommandDispatcher.Get.SubmitCommand(new DelegateCommand(() =>
    {
      if (!GameStateController.Get.currentCharacter.isRemoteMode())
      {
        disableActivitesForAutoPlace = false;
      }

      
      NGUITools.SetActive(HUDController.Get.panel.gameObject, true);
      NGUITools.SetActive(HandController.Get.gameObject, true);
      HUDController.Get.inactivity.Reset();

      if (onStartGame != null)
      {
        onStartGame();
      }

      ExecuteCharacterSwitch(playerTurnSwitcher.CurrentCharacter, false);

      CommandDispatcher.Get.SubmitCommand(new DelegateCommand(() => { isLoad = false; }));
    }));
  }

  // helper functions for jsons
  public int GetEnemyCount(object parameters = null)
  {
    // The parameters argument is ignored; the count always comes from the region of the current
    // character's location.
    return currentCharacter.location.region.EnemyCount;
  }


  /// <summary>
  /// Both cameras stay off until Init or InitRollOrder turns them on. Without a Setup object, a
  /// one-character game is configured and Init runs after one second. In every case the auto-save
  /// is read 0.1 s after start without being applied.
  /// </summary>
  void Start()
  {
    BoardCameraController.Get.camera.enabled = false;
    hudCamera.enabled = false;
    if (initOnStart)
    {
      questGoal = 3;
      timeLimit = -1;
      orderedPlaingCharacters.Add(Character.Type.YARPEN);
      numberOfPlayers = orderedPlaingCharacters.Count;

      Invoke("Init", 1);
    }

    Invoke("getAutoSave", 0.1f);
  }

  /// <summary>
  /// The queue is cleared only after the hand has finished hiding, and the game-over notification
  /// is then submitted as a fresh command.
  /// </summary>
  private void OnGameOver()
  {
    Debug.LogWarning("OnGameOver");

    HUDController.Get.Hide();
    HandController.Get.Hide(
      () =>
      {
        CommandDispatcher.Get.Clear();
        CommandDispatcher.Get.SubmitCommand(
          new NotificationCommand(NotificationSystem.MessageFactory.createMsgGameOver(), new GameOverCommand()));
      });
  }

  /// <summary>
  /// Moves the switch into the command queue instead of running it inside the event handler.
  /// </summary>
  private void OnCharacterSwitch(Character character, bool isNewTurn)
  {
    CommandDispatcher.Get.SubmitCommand(new DelegateCommand(() => { ExecuteCharacterSwitch(character, isNewTurn); }));
  }

  /// <summary>
  /// Only the first preset updates the toggle visuals; Reset also calls it to restore this speed.
  /// </summary>
  public void OnAiSpeedFirst()
  {
    aiSpeedFirstToogle.value = true;
    aiSpeedSecondCheck.alpha = 0;
    aiSpeedThirdCheck.alpha = 0;

    aiSpeed = aiSpeedFirst;
    UpdateSpeed();
  }

  public void OnAiSpeedSecond()
  {
    aiSpeed = aiSpeedSecond;
    UpdateSpeed();
  }

  public void OnAiSpeedThird()
  {
    aiSpeed = aiSpeedThird;
    UpdateSpeed();
  }

  /// <summary>
  /// Applies aiSpeed to Time.timeScale only while the current character is AI-controlled, otherwise
  /// 1. For example, with aiSpeedThird at 5 an AI turn runs five times faster and the label reads
  /// "5x". The speed button expands for AI turns and collapses for others.
  /// </summary>
  private void UpdateSpeed()
  {
    if (currentCharacterCached == null)
    {
      return;
    }

    Time.timeScale = currentCharacterCached.isAIMode() ? aiSpeed : 1;
    aiSpeedLabel.text = String.Concat(aiSpeed, "x");

    if (currentCharacterCached.isAIMode())
    {
      aiSpeedButton.expand(false);
    }
    else
    {
      aiSpeedButton.colapse();
    }

    aiSpeedPanel.colapse(false);
  }

  // CHARACTER SWITCHING

  private void ExecuteCharacterSwitch(Character character, bool isNewTurn)
  {
    // True only before any turn has been counted. In a new game that is the switch made from
    // OnGameStart, after which the counter becomes 1.
    bool is_first_turn = (mTurnCounter == 0);

    // currentCharacter still refers to the outgoing character here, so the stack is emptied when
    // Dandelion's turn ends.
    if (currentCharacter.characterType == Character.Type.DANDELION)
    {
      discardedGoodFateCardsByNotDadnelion.Clear();
    }

    // A negative remaining count marks the outgoing character as delayed, and the flag is read
    // again when that character's next turn starts. During a load, the unhighlight is skipped and
    // the incoming character's last-quest state is checked instead.
    if (!isLoad)
    {
      currentCharacterCached.SetHighlite(false);
      currentCharacterCached.isDelayed = (actionsInThisTurn < 0);
    }
    else
    {
      UpdateLastQuestGame(character);
    }

    // From here on, the cached character is the incoming one.
    currentCharacterCached = character;
    currentCharacterCached.isSupportMatchByRegion = false;

    // lastBattleLost is kept only if a battle took place during this character's previous turn;
    // the battle flag then restarts for the new turn.
    if (!currentCharacterCached.battelInCurrentTurn)
    {
      currentCharacterCached.lastBattleLost = false;
    }
    currentCharacterCached.battelInCurrentTurn = false;

    // The played-task stack and the card executor are reset between turns, but not on the very
    // first switch.
    if (!is_first_turn)
    {
      currentlyPlayedTask.Clear();
      currentCharacter.cardDispatcher.resetExecuting();
    }
    else
    {
      UpdateLastQuestGame(character);
    }

    // will reset curent card use in turn
    currentCharacterCached.ResetCardUseInTurn();
    
    //base count
    actionsInThisTurn = DEFAULT_ACTION_IN_TURN;
    //delayed penalty
    if (character.isDelayed)
    {
      // For example, a character that ended its last turn with -1 actions starts this one with 2 -
      // 1 = 1.
      actionsInThisTurn -= 1;
    }
    HandController.Get.delayedInfo.setDelay(character.isDelayed);

    character.obsticlePhase = Character.ObsticlePhase.PENDING;

    CardViewController.Get.Hide();

    // The counter advances once per round, when isNewTurn is set, and on the first switch, which
    // moves it off zero.
    if (isNewTurn || is_first_turn)
    {
      mTurnCounter++;
    }

    HUDController.Get.inactivity.StopMonitoring();

    if (onCharacterSwitch != null)
    {
      onCharacterSwitch(isNewTurn);
    }

    UpdateSpeed();

    // saveGame returns at once for remote games, so only local games are saved at every switch.
    saveGame();

    System.GC.Collect();
    Resources.UnloadUnusedAssets();

    //TIME LIMIT
    if (remoteGame && currentCharacter.isInteractiveMode() && timeLimit > 0)
    {
      // Applies only to remote games with an interactive current character and a positive
      // timeLimit. Changes in inactivity are broadcast to the other players.
      HUDController.Get.inactivity.onInactiveChange = (bool isInactive) =>
      {
        RemoteController.Get.BroadcastMessage(new TimeLimitInactiveChangeRemoteMessage(isInactive));
      };

      // When the player stays idle, the queue, the task stack and the character's commands are
      // cleared. The UI is then unwound through nested hide callbacks, and ExecuteTimeLimitReached
      // runs only after the notifications have reset.
      HUDController.Get.inactivity.StartMonitoring(() =>
      {
        CommandDispatcher.Get.Clear();
        currentlyPlayedTask.Clear();
        GameStateController.Get.currentCharacter.enqueuedCommands.Clear();
        HandController.Get.inventory.Hide(
          () =>
          {
            HandController.Get.switchCharcter(GameStateController.Get.currentCharacter,
              () =>
              {
                RollDiceController.Get.Hide(quit: true);
                DiceController.Get.SetRollDiceMode(DiceController.Mode.IDLE);
                HandController.Get.OnCancelAction();
                HandController.Get.HideCharacterInto();
                HandController.Get.SetActionMode(true);
                HUDController.Get.hideMapInfo();

                HUDController.Get.notificationSystem.Reset(() =>
                {
                  ExecuteTimeLimitReached();
                });
              });
          });
      });
    }

    //TURN SYNC
    RemoteController.Get.BroadcastMessage(new CharacterStateSyncRemoteMessage(GameStateController.Get.currentCharacter));
  }

  /// <summary>
  /// Queues a notification whose follow-up increments the character's timeout count and logs it.
  /// With isRemote set, it stops there. Otherwise it broadcasts the timeout and, from the third
  /// timeout on, goes to the menu. On earlier timeouts the character is switched to AI|Auto mode
  /// and given one bad fate card, the turn ends, and Local mode is restored.
  /// </summary>
  public void ExecuteTimeLimitReached(bool isRemote = false)
  {
    CommandDispatcher.Get.SubmitCommand(new NotificationCommand(
      NotificationSystem.MessageFactory.createMsgTimeLimitReached(),
      new CommandDelegateCommand((Command command) =>
      {
        //A) Log counter 
        GameStateController.Get.currentCharacter.timeLimitReachedCounter = GameStateController.Get.currentCharacter.timeLimitReachedCounter + 1;
        ActivityController.Get.Submit("Activity-" + currentCharacter.name,
          string.Format(DynamicLocalization.instance.Get("ActivityPlayerTimeLimitReached"), currentCharacter.remoteName,
            GameStateController.Get.currentCharacter.timeLimitReachedCounter, GameStateController.Get.turnCounter));

        if (isRemote)
        {
          //if already on remote, dont't boradcast
          return null;
        }

        RemoteController.Get.BroadcastMessage(new TimeLimitReachedRemoteMessage());

        //B) Strategy Change
        if (GameStateController.Get.currentCharacter.timeLimitReachedCounter >= maxTimeLimitReachedCount)
        {
          gotoMenu();
          return null;
        }

        currentCharacter.playerMode = Character.PlayerMode.AI | Character.PlayerMode.Auto;
        HUDController.Get.SelectNewStrategy();
        return new DrawCardStartCommand(GameStateController.Get.FateBadDeck, 1,
          new DelegateCommand(() =>
          {
            GameStateController.Get.endCurrentTurn();
            HUDController.Get.renderEmpty();
            currentCharacter.playerMode = Character.PlayerMode.Local;
          }));
      })));
  }

  /// <summary>
  /// Locks character switching. After the inventory has hidden, it broadcasts the character state
  /// and the turn end, then asks the turn switcher for the next character.
  /// </summary>
  public void endCurrentTurn()
  {
    characterSwitchLock = true;

    HandController.Get.inventory.Hide(delegate()
    {
      RemoteController.Get.BroadcastMessage(new CharacterStateSyncRemoteMessage(currentCharacter));
      RemoteController.Get.BroadcastMessage(new TurnEndRemoteMessage());
      playerTurnSwitcher.Next();
    });
  }

  /// <summary>
  /// Uses the enum name as the key; for example, Card.Type.EnemySmall looks up "EnemySmall" and
  /// yields EnemySmallDeck.
  /// </summary>
  public UIDeck GetDeck(Card.Type type)
  {
    return GetDeck(type.ToString());
  }

  /// <summary>
  /// An unknown name logs a warning and returns null.
  /// </summary>
  public UIDeck GetDeck(string deckName)
  {
    UIDeck result = null;
    if (!deckByNameDictionary.TryGetValue(deckName, out result))
    {
      Debug.LogWarning("Unknown deck name: " + deckName);
    }
    return result;
  }
  
  public UIDeck GetQuestDeck(QuestType type)
  {
    UIDeck result = null;
    if (!questDeckByQuestTypeDictionary.TryGetValue(type, out result))
    {
      Debug.LogWarning("Unknown QuestType: " + type);
    }
    return result;
  }

  /// <summary>
  /// Maps the four characters to their XP deck names. Any other type keeps the empty name, fails
  /// the lookup, logs a warning and returns null.
  /// </summary>
  public UIDeck GetCharacterDevelopmentDeck(Character.Type type)
  {
    UIDeck result = null;
    var deckName = string.Empty;
    switch (type)
    {
      case Character.Type.DANDELION:
        deckName = "XPDandelion";
        break;
      case Character.Type.GERALT:
        deckName = "XPGeralt";
        break;
      case Character.Type.TRISS:
        deckName = "XPTriss";
        break;
      case Character.Type.YARPEN:
        deckName = "XPYarpen";
        break;
    }
    
    if (!deckByNameDictionary.TryGetValue(deckName, out result))
    {
      Debug.LogWarning("Unknown XPDeckType ");
    }
    return result;
  }

  /// <summary>
  /// Consumes one action unless the hand asks to skip it. It then fires onNoMoreActionsInTurn at
  /// zero or below and onActionFinished otherwise. With the default of 2, the first action leaves 1
  /// and fires onActionFinished, and the second leaves 0 and fires onNoMoreActionsInTurn.
  /// </summary>
  public void actionFinished()
  {
    if (!HandController.Get.skipConsumeAction)
    {
      mActionsInThisTurn--;
    }

    if (mActionsInThisTurn <= 0)
    {
      if (onNoMoreActionsInTurn != null)
        onNoMoreActionsInTurn();
    }
    else
    {
      if (onActionFinished != null)
        onActionFinished();
    }
  }

  public int turnCounter
  {
    get { return mTurnCounter; }
  }

  //UPDATE

  void LateUpdate()
  {
    // Pumps the command queue once per frame, after every Update has run.
    CommandDispatcher.Get.Dispatch();
  }

  //HELPERS
  public Character GetCharacterByType(Character.Type characterType)
  {
    return playerTurnSwitcher.GetCharacterByType(characterType);
  }

  public enum CharacterFilter
  {
    ALL,
    IN_REGION,
    IN_LOCATION,
  }

  /// <summary>
  /// Resolves the reference character by name, as in GetCharacter, then filters the other playing
  /// characters against it. For example, IN_REGION with "TRISS" keeps the characters in Triss's
  /// region.
  /// </summary>
  public List<Character> GetOtherCharacters(CharacterFilter filter = CharacterFilter.ALL, String characterName = null)
  {
    Character character = GetCharacter(characterName);
    return filterCharacters(playerTurnSwitcher.GetOtherPlayingCharacters(character), character, filter);
  }

  public List<Character> GetAllCharacters(CharacterFilter filter = CharacterFilter.ALL, String characterName = null)
  {
    Character character = GetCharacter(characterName);
    return filterCharacters(playerTurnSwitcher.GetAllPlayingCharacters(), character, filter);
  }

  /// <summary>
  /// ALL returns the given list itself rather than a copy. The other two filters compare region or
  /// location names with the reference character's.
  /// </summary>
  public List<Character> filterCharacters(List<Character> characters, Character referenceCharater,
    CharacterFilter fliter = CharacterFilter.ALL)
  {
    switch (fliter)
    {
      case CharacterFilter.IN_REGION:
        return characters.FindAll(obj => obj.location.region.name == referenceCharater.location.region.name);
      case CharacterFilter.IN_LOCATION:
        return characters.FindAll(obj => obj.location.name == referenceCharater.location.name);
      default:
        return characters;
    }
  }

  /// <summary>
  /// A null or empty name means the current character. "SENDER" takes the sender of
  /// ExecuteEventCallbackCommand and logs an error if it is null; any other name is parsed as a
  /// Character.Type. If either path yields null, the current character is returned.
  /// </summary>
  public Character GetCharacter(string characterName = null)
  {
    Character result = null;
    if (!string.IsNullOrEmpty(characterName))
    {
      if (characterName == "SENDER")
      {
        result = ExecuteEventCallbackCommand.sender;
        if (result == null)
        {
          Debug.LogError("SENDER is NULL");
        }
      }
      else
      {
        result = GetCharacterByType(EnumUtils.Parse<Character.Type>(characterName).Value);
      }
    }

    if (result == null)
    {
      result = currentCharacter;
    }

    return result;
  }


  /// <summary>
  /// Keeps the auto-save when auto-save is active or the game is remote, and deletes it otherwise.
  /// onMenu fires only after the hand has finished hiding.
  /// </summary>
  public void gotoMenu()
  {
    quitGame = true;
    CommandDispatcher.Get.Clear();

    if (!autoSaveActive && !remoteGame)
    {
      deleteAutoSave();
    }

    HUDController.Get.Hide();
    HandController.Get.Hide(() =>
    {
      if (onMenu != null)
      {
        onMenu();
      }
    });
  }
  
  /// <summary>
  /// Works like gotoMenu but leaves the queue and the save untouched; the given action runs after
  /// the hand has hidden.
  /// </summary>
  public void onDisconected(System.Action action)
  {
    quitGame = true;
    HUDController.Get.Hide();
    HandController.Get.Hide(() =>
    {
      if (action != null)
      {
        action();
      }
    });
    
  }

  public Character GetCharacterByRemoteName(string remoteName)
  {
    return playerTurnSwitcher.GetCharacterByRemoteName(remoteName);
  }

  /// <summary>
  /// Looks up the leaving player by id among the online players and ignores unknown ids. The player
  /// is matched to a character by display name. If that character holds the turn, its action is
  /// cancelled and a notification is queued that logs the departure and then ends the turn. While
  /// the game is not over, the character is removed from the turn order.
  /// </summary>
  public void onPlayerDisconnected(string playerId)
  {
    //===============
    //VALIDATE PLAYER
    //===============
    OnlinePlayer player = OnlineGameController.Get != null
      ? OnlineGameController.Get.players.Find(elem => { return elem.playerId == playerId; })
      : null;

    if (player == null)
    {
      return;
    }
    ChatController.Get.OnReceivedChat(player.displayName, DynamicLocalization.instance.Get("MsgChatPlayerLeft"));


    Character character = GetCharacterByRemoteName(player.displayName);
    if (character == null)
    {
      Debug.LogError("Can not find player with name:" + player.displayName);
    }
    else if (character == currentCharacter)
    {
      HandController.Get.OnCancelAction();
      CardViewController.Get.Hide();
      CommandDispatcher.Get.SubmitCommand(new NotificationCommand(NotificationSystem.MessageFactory.createMsgPlayerLeft(currentCharacter.remoteName),
        new DelegateCommand(() =>
        {
          ActivityController.Get.Submit("Activity-" + currentCharacter.name,
            string.Format(DynamicLocalization.instance.Get("ActivityPlayerLeft"), currentCharacter.remoteName,
              GameStateController.Get.turnCounter));
        }, new EndTurnCommand())));
    }
    
    if (!gameOver)
    {
      playerTurnSwitcher.Remove(character);
    }
  }

  //LOAD, SAVE
  public bool autoSaveActive { get; set; }

  /// <summary>
  /// Holds the result of the last load or save; getAutoSave fills it on first use.
  /// </summary>
  private AutoSave autoSave;
  private string autoSaveKey = "AutoSave";

  public AutoSave getAutoSave()
  {
    if (autoSave == null)
    {
      lodaGame(full: false);
    }
    return autoSave;
  }

  /// <summary>
  /// Reverses saveGame: the stored text is Base64-decoded, decompressed with CLZF2 and
  /// deserialized. With full false the AutoSave is only cached; with full true it is also applied
  /// through Load. If the key is missing, autoSave keeps its previous value.
  /// </summary>
  public void lodaGame(bool full = true)
  {
    if (PlayerPrefs.HasKey(autoSaveKey))
    {
      string json = PlayerPrefs.GetString(autoSaveKey);
      byte[] data = Convert.FromBase64String(json);
      byte[] d2 = CLZF2.Decompress(data);
      autoSave = UnitySerializer.Deserialize<AutoSave>(d2);

      if (autoSave != null)
      {
        if (full)
        {
          autoSave.Load();
        }
      }
      else
      {
        Debug.LogError("Deserialize failed, Load critical error for data: " + json);
      }
    }
  }

  /// <summary>
  /// Snapshots the controller into a new AutoSave, then serializes, compresses and Base64-encodes
  /// it under autoSaveKey. Remote games never save. With full false the string is stored without
  /// forcing PlayerPrefs.Save.
  /// </summary>
  public void saveGame(bool full = true)
  {
    if (remoteGame)
    {
      return;
    }

    autoSave = new AutoSave(this);

    byte[] d2 = UnitySerializer.Serialize(autoSave);
    byte[] data = CLZF2.Compress(d2);
    string json = Convert.ToBase64String(data);

    PlayerPrefs.SetString(autoSaveKey, json);
    if (full)
    {
      PlayerPrefs.Save();
    }
  }

  /// <summary>
  /// Clears both the cached copy and the stored key, so getAutoSave finds nothing until the next
  /// save.
  /// </summary>
  public void deleteAutoSave()
  {
    autoSave = null;
    PlayerPrefs.DeleteKey(autoSaveKey);
  }

  /// <summary>
  /// Prepares a restore from a save. isLoad is set first, so the later Init, switch and placement
  /// code take their loading paths. The session is made local, the turn, goal and war track come
  /// from the save, and every character is disabled and reset with the player count at 0.
  /// </summary>
  public void Init(AutoSave loadedSave)
  {
    isLoad = true;
    disableActivitesForAutoPlace = true;
    questGoal = loadedSave.questGoal;
    mTurnCounter = loadedSave.turn;
    remoteGame = false;
    warTrack.Reset(loadedSave.warTrackState);
    orderedPlaingCharacters.Clear();

    // CLEAN UP
    numberOfPlayers = 0;
    foreach (var character in playerTurnSwitcher.characters)
    {
      character.playerMode = Character.PlayerMode.Disabled;
      character.Reset();
    }
  }
}
