/*
 * Scene singleton that stands in front of Galaxy.RemoteController and Galaxy.Stats for the game.
 * It subscribes to the remote controller's connection, matchmaking and invite events and re-raises
 * them as its own events. It also tracks pending invitations, and it wraps matchmaking, messaging,
 * achievement and stat calls, most behind an authentication check. Stats callbacks are bound once
 * the player authenticates; after each successful stats retrieve or store, the user's achievement
 * states and all-games counters are read back and published through onUserStatsReceived.
 */
using System;
using System.Collections.Generic;
using Galaxy;
using UnityEngine;

public class OnlineGameController : MonoBehaviour
{
	/// <summary>
	/// Rebuilt from scratch by BuildPlayersList on each match found, in member order.
	/// </summary>
	public List<OnlinePlayer> players;
	
	public event Action authenticationSucessful;
	public event Action<string> authenticationFailed;
	public event Action<List<string>> matchmakingSucessful;
	public event Action matchmakingFailed;
	public event Action matchmakingStart;
	public event Action matchmakingJoin;
	public event Action matchmakingCreate;
	public event Action matchmakingCanceled;
	public event Action<bool> onMatchmakingReadyChange;
	public event Action disconnected;
	public event Action joiningFailed;
	public event Action inviteReceived;
	public event Action<string> onPlayerDisconnected;
	public event Action<string> onPlayerConnected;
	public event Action<string> onUnlockAchievementSucceeded;
	public event Action<List<AchievementMetadata>> onAchievementsLoaded;
	public event Action<List<AchievementMetadata>, Dictionary<AllGamesCounter, int>> onUserStatsReceived;

	/// <summary>
	/// Invitation ids in arrival order without duplicates; GetInvitation hands out the oldest
	/// first.
	/// </summary>
	private List<string> invitations = new List<string>();
	/// <summary>
	/// True from the first received invite until GetInvitation empties the list.
	/// </summary>
	public bool invitePending = false;
	/// <summary>
	/// Set on the first GetLaunchInvitation call, so the command-line invite is handed out at most
	/// once.
	/// </summary>
	public bool skipLaunchInvitation = false;

	private static OnlineGameController instance;
	public static OnlineGameController Get
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		// The first instance wins; any later one logs a warning and destroys its whole game
		// object.
		if (instance == null)
		{
			instance = this;
			gameObject.name = Get.GetType().ToString();
		}
		else
		{
			Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
			GameObject.Destroy(gameObject);
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// Every handler added here is removed in OnDestroy; keep the two lists identical, or the
		// remote controller keeps calling handlers on a destroyed component.
		Galaxy.RemoteController controller = Galaxy.RemoteController.Get;
		controller.playerConnected += playerConnected;
		controller.playerDisconnected += playerDisconnected;
		controller.authenticationSucessful += playerAuthenticated;
		controller.authenticationFailed += playerFailedToAuthenticate;
		controller.disconnected += playerLoggedOut;
		controller.joiningFailed += joiningFailedEvent;
		controller.matchmakingFailed += matchmakerFailedEvent;
		controller.matchmakingSucessful += matchmakerFoundMatch;
		controller.matchmakingStart += matchmakerStartEvent;
		controller.inviteReceived += inviteRequestWasReceived;
		controller.onMatchmakingReadyChange += OnMatchmakingReadyChange;
		controller.receivedMessage += receiveRawBytes;
		controller.matchmakingJoin += matchmakerJoin;
		controller.matchmakingCreate += matchmakerCreate;
    }
	
	void OnDestroy()
	{
		Galaxy.RemoteController controller = Galaxy.RemoteController.Get;
		controller.playerConnected -= playerConnected;
		controller.playerDisconnected -= playerDisconnected;
		controller.authenticationSucessful -= playerAuthenticated;
		controller.authenticationFailed -= playerFailedToAuthenticate;
		controller.disconnected -= playerLoggedOut;
		controller.joiningFailed -= joiningFailedEvent;
		controller.matchmakingFailed -= matchmakerFailedEvent;
		controller.matchmakingSucessful -= matchmakerFoundMatch;
		controller.matchmakingStart -= matchmakerStartEvent;
		controller.inviteReceived -= inviteRequestWasReceived;
		controller.onMatchmakingReadyChange -= OnMatchmakingReadyChange;
		controller.receivedMessage -= receiveRawBytes;
		controller.matchmakingJoin -= matchmakerJoin;
		controller.matchmakingCreate -= matchmakerCreate;
    }
	
	private void playerAuthenticated()
	{
		// Bound on every authentication and before subscribers are told, so any stats request they
		// make in response already has handlers.
		Galaxy.Stats.BindUserStatsAndAchievementsRetrieveListener(OnUserStatsAndAchievementsRetrieveSuccess,
		                                                          OnUserStatsAndAchievementsRetrieveFailure);
		Galaxy.Stats.BindStatsAndAchievementsStoreListener(OnUserStatsAndAchievementsStoreSuccess,
		                                                   OnUserStatsAndAchievementsStoreFailure);
		
		if (authenticationSucessful != null)
			authenticationSucessful();
	}
	
	private void playerFailedToAuthenticate(string error)
	{
		if (authenticationFailed != null)
			authenticationFailed(error);
	}

	private void playerFailedToAuthenticate()
	{
		if (authenticationFailed != null)
			authenticationFailed(string.Empty);
	}
	
	private void playerLoggedOut()
	{
		if (disconnected != null)
			disconnected();
	}
	
	private void joiningFailedEvent()
	{
		if (joiningFailed != null)
			joiningFailed();
	}
	
	private void loadPlayerDataFailed(string error)
	{
		Debug.Log("+loadPlayerDataFailed: " + error);
		if (matchmakingFailed != null)
			matchmakingFailed();
	}
	
	private void profilePhotoLoaded(string path)
	{

	}
	
	private void profilePhotoFailed(string error)
	{
		
	}
	
	private void playerConnected(ulong playerId)
	{
		// Numeric ids become strings, so subscribers see the same form as the member ids produced
		// by BuildPlayersList.
		playerConnected(playerId.ToString());
	}
	
	private void playerConnected(string playerId)
	{
		if (onPlayerConnected != null)
			onPlayerConnected(playerId);
	}
	
	private void playerDisconnected(ulong playerId)
	{
		playerDisconnected(playerId.ToString());
	}
	
	private void playerDisconnected(string playerId)
	{
		if (onPlayerDisconnected != null)
			onPlayerDisconnected(playerId);
	}

    private void playerConnectionFailed(string playerId)
    {
        if(matchmakingFailed != null)
            matchmakingFailed();
    }
	
	private void inviteRequestWasReceived(string invitationId)
	{
		// A repeated id is not stored twice, but invitePending is still set and inviteReceived
		// still fires.
		if (!invitations.Contains(invitationId))
		{
			invitations.Add(invitationId);
		}
		
		inviteRequestWasReceived();
	}
	
	private void inviteRequestWasRemoved(string invitationId)
	{
		invitations.Remove(invitationId);
		
		if (invitations.Count == 0)
		{
			invitePending = false;
		}
	}
	
	/// <summary>
	/// Returns and removes the oldest invitation, or an empty string when none is pending; taking
	/// the last one clears invitePending.
	/// </summary>
	public string GetInvitation()
	{
		string invite = string.Empty;
		
		if (invitations.Count > 0)
		{
			invite = invitations[0];
			inviteRequestWasRemoved(invite);
		}
		
		return invite;
	}
	
	private void inviteRequestWasReceived()
	{
		invitePending = true;
		
		if (inviteReceived != null)
			inviteReceived();
	}
	
	private void matchmakerCancelled() {
		if (matchmakingCanceled != null)
			matchmakingCanceled();
	}
	
	private void matchmakerJoin() {
		if (matchmakingJoin != null)
			matchmakingJoin();
	}
	
	private void matchmakerCreate() {
		if (matchmakingCreate != null)
			matchmakingCreate();
	}
	
	private void matchmakerFailedEvent()
	{
		if (matchmakingFailed != null)
			matchmakingFailed();
	}
	
	private void matchmakerStartEvent()
	{
		if (matchmakingStart != null)
			matchmakingStart();
	}
	
	private void matchmakerFailedEvent(string error)
	{
		if (matchmakingFailed != null)
			matchmakingFailed();
	}
	/// <summary>
	/// Returns member ids as strings in the same order as the rebuilt players list; two members
	/// give two ids and two OnlinePlayer entries.
	/// </summary>
	private List<string> BuildPlayersList(List<Galaxy.RemoteController.Member> members) {
		List<string> membersId = new List<string>();

		players = new List<OnlinePlayer>();
		foreach (Galaxy.RemoteController.Member member in members)
		{
			membersId.Add(member.id.ToString());
			
			players.Add(new OnlinePlayer(member.id.ToString(), member.name));
		}

		return membersId;
	}
	private void matchmakerFoundMatch(List<Galaxy.RemoteController.Member> members)
	{
		List<string> membersId = BuildPlayersList(members);
		if (matchmakingSucessful != null)
			matchmakingSucessful(membersId);
	}
	
	private void OnMatchmakingReadyChange(bool isReady) {
		if (onMatchmakingReadyChange != null)
			onMatchmakingReadyChange(isReady);
	}
	
	private void friendRequestControllerFinished()
	{
		
	}
	
	public void findMatchFailed(string error)
	{
		if (matchmakingFailed != null)
			matchmakingFailed();
	}
	
	public void addPlayersToMatchFailed(string error)
	{
		
	}
	
	public void findActivityFailed(string error)
	{

	}
	
	public void findActivityFinished(int count)
	{

	}
	
	/// <summary>
	/// Passes the payload on to RemoteController.ReceivedMessage; the sender id is not used.
	/// </summary>
	static void receiveRawBytes(string senderParticipantId, byte[] bytes)
	{
		RemoteController.Get.ReceivedMessage(bytes);
	}
	
	public void Authenticate()
	{
		Galaxy.RemoteController.Get.Authenticate();
	}

	public void Authenticate(string username, string password) {
		Galaxy.RemoteController.Get.Authenticate(username, password);
	}

	public bool IsAuthenticated()
	{
		return Galaxy.RemoteController.Get.IsAuthenticated();
	}

	public void QuickMatch() {
		Galaxy.RemoteController.Get.QuickMatch();
	}

	public void InviteToCurrentMatch() {
		Debug.Log("+OnlineGameController.InviteToCurrentMatch");
		Galaxy.RemoteController.Get.InviteToCurrentMatch();
	}

	public void SetPresencesStatus(string gameStatus) {
		Debug.Log("+OnlineGameController.SetPresencesStatus: " + gameStatus);
		Galaxy.RemoteController.Get.SetPresencesStatus(gameStatus);
	}

	public void PrivateMatch (string gameName, string connectionString = null) {
		Galaxy.RemoteController.Get.PrivateMatch(gameName, connectionString);
	}

	public void Matchmaking() {
		Galaxy.RemoteController.Get.Matchmaking();
	}
	
	/// <summary>
	/// Only the first call scans the command line and returns the first argument starting with
	/// "connect-lobby-", prefix included; every later call returns an empty string.
	/// </summary>
	public string GetLaunchInvitation()
	{
		if (!skipLaunchInvitation)
		{
			skipLaunchInvitation = true;
			string[] commands = Environment.GetCommandLineArgs();
			
			for (int i = 0; i < commands.Length; i++)
			{
				if (commands[i].StartsWith("connect-lobby-"))
				{
					return commands[i];
				}
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Unlike GetLaunchInvitation, this checks the arguments on every call and does not consume the
	/// invitation.
	/// </summary>
	public bool IsLaunchInvitation()
	{
		foreach (string commands in Environment.GetCommandLineArgs())
		{
			if (commands.StartsWith("connect-lobby-"))
				return true;
		}
		
		return false;
	}
	
	public void CompleteMatchmaking()
	{
		Galaxy.RemoteController.Get.CompletMatchmaking();
	}
	
	public void SendRawMessageToAllPeers(byte[] bytes)
	{
		Galaxy.RemoteController.Get.SendRawMessageToAllPeers(bytes);
	}
	
	public string playerIdentifier()
	{
		return Galaxy.RemoteController.Get.playerIdentifier();
	}
	
	public string playerName()
	{
		return Galaxy.RemoteController.Get.playerName();
	}
	
	public int GetNumberOfPlayers() {
		return Galaxy.RemoteController.Get.GetNumberOfPlayers();
	}
	
	/// <summary>
	/// The farewell chat goes out before Disconnect, while the connection still exists; with
	/// sendByeBye false or no connection, only the disconnect happens.
	/// </summary>
	public void Disconnect(bool sendByeBye = true) {
		if (sendByeBye && Galaxy.RemoteController.Get.IsConnected()) {
			ChatController.Get.OnSendChat(DynamicLocalization.instance.Get("MsgChatByeBye"));
		}
		
		Galaxy.RemoteController.Get.Disconnect();
	}
	
	public List<string> GetPlayerNames() {
		List<string> names = new List<string>();
		List<Galaxy.RemoteController.Member> members = Galaxy.RemoteController.Get.GetLobbyMembers();
		foreach (Galaxy.RemoteController.Member member in members)
		{
			names.Add(member.name);
		}
		
		return names;
	}
	
	public void ShowAchievements() {}
	
	/// <summary>
	/// The unlock is stored right after it is set; a successful store triggers
	/// OnUserStatsAndAchievementsStoreSuccess, which republishes the user's stats.
	/// </summary>
	public void UnlockAchievement(string achievementId) {
		if (Galaxy.RemoteController.Get.IsAuthenticated()) {
			Galaxy.Stats.SetAchievement(achievementId);
			Galaxy.Stats.StoreStatsAndAchievements();
		}
	}
	
	public void LoadAchievements() {
		if (Galaxy.RemoteController.Get.IsAuthenticated()) {
			Galaxy.Stats.RequestUserStatsAndAchievements(Galaxy.User.GetGalaxyID());
		}
	}
	
	/// <summary>
	/// Publishes the current user's state: one entry per achievement in AchievementManager with its
	/// unlocked flag, and each AllGamesCounter value read from the stat named after that enum
	/// member. It raises the event through the singleton, so a live instance is needed.
	/// </summary>
	static void OnUserStatsAndAchievementsRetrieveSuccess(ulong userID) {
		// Ignore for other users
		if (Galaxy.User.GetGalaxyID() != userID)
			return;
		
		List<AchievementMetadata> metadata = new List<AchievementMetadata>();
		
		foreach (Achievement achievement in AchievementManager.Get.achievements)
		{
			bool unlocked = false;
			uint unlockTime = 0;
			Galaxy.Stats.GetAchievement(achievement.remoteId, ref unlocked, ref unlockTime, userID);
			metadata.Add(new AchievementMetadata() {achievementId = achievement.remoteId, unlocked = unlocked});
		}

		Dictionary<AllGamesCounter, int> allGamesCounters = new Dictionary<AllGamesCounter, int>();
		
		foreach (AllGamesCounter counter in Enum.GetValues(typeof(AllGamesCounter))) {
			allGamesCounters[counter] = Galaxy.Stats.GetStatInt(counter.ToString(), userID);
		}

		if (Get.onUserStatsReceived != null)
			Get.onUserStatsReceived(metadata, allGamesCounters);
	}
	
	static void OnUserStatsAndAchievementsRetrieveFailure(ulong userID, Galaxy.Stats.FailureReason failureReason) {
		Debug.LogError(string.Format("OnUserStatsAndAchievementsRetrieveFailure: {0} {1}", userID, failureReason));
	}
	
	/// <summary>
	/// After a successful store, the values are read back through the retrieve handler, so
	/// subscribers see the state after the change.
	/// </summary>
	static void OnUserStatsAndAchievementsStoreSuccess() {
		OnUserStatsAndAchievementsRetrieveSuccess(Galaxy.User.GetGalaxyID());
	}
	
	static void OnUserStatsAndAchievementsStoreFailure(Galaxy.Stats.FailureReason failureReason) {
		Debug.LogError(string.Format("OnUserStatsAndAchievementsStoreFailure: {0}", failureReason));
	}
	
	public void SubmitScore(string leaderboardId, int score) {}
	
	public void ShowLeaderboards() {}

	/// <summary>
	/// As in UnlockAchievement, the value is set and then stored at once; nothing is sent when the
	/// player is not authenticated.
	/// </summary>
	public void SetStat(string statId, int value) {
		if (Galaxy.RemoteController.Get.IsAuthenticated()) {
			Galaxy.Stats.SetStatInt(statId, value);
			Galaxy.Stats.StoreStatsAndAchievements();
		}
	}
	
	public void ResetStatsAndAchievements() {
		if (Galaxy.RemoteController.Get.IsAuthenticated()) {
			Galaxy.Stats.ResetStatsAndAchievements();
		}
	}
}
