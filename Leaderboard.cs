/*
 * Wraps one named leaderboard of the Galaxy stats service. It submits a local game counter as the
 * score and fetches ranked entries, either as a global range or as the signed-in user's own entry.
 * Static state is shared by all instances: a readiness status set by Init and its callbacks, and a
 * queue plus a busy flag that let only one entry request run at a time. Results arrive in static
 * callbacks, which turn raw entries into LeaderboardScore objects, raise the static download
 * events and then start the next queued request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Leaderboard {

	/// <summary>
	/// Raised with every entry of a global range request; attach subscribers before calling
	/// GetScores, since the raise is skipped when nobody listens.
	/// </summary>
	public static event Action<List<LeaderboardScore>> onLeaderboardScoresDownloaded;

	public static event Action<LeaderboardScore> onMyLeaderboardScoresDownloaded;

	public LeadId id {
		get;
		internal set;
	}

	/// <summary>
	/// Entry requests that arrived while another was in flight; ProcessTasks replays one of them
	/// each time a request completes or fails.
	/// </summary>
	static Queue<Action> LeaderboardEntriesRetrieveTasks = new Queue<Action>();
	static bool LeaderboardEntriesRetrieveApiBusy = false;

	private SingleGameCounter counter;

	/// <summary>
	/// Shared by all leaderboards: Init sets Waiting, and the leaderboards retrieve callbacks set
	/// Ready or return it to Uninitialized.
	/// </summary>
	static Status status = Status.Uninitialized;

	public enum Status {
		Uninitialized,
		Waiting,
		Ready
	};

	public string remoteId {
		get {
			// A Dictionary lookup, so an id missing from LeaderboardData.remoteIds throws
			// KeyNotFoundException.
			return LeaderboardData.remoteIds[this.id];
		}
	}

	public int Value {
		get {
			// Read live on each access, so SubmitScore sends the counter as it stands at call
			// time.
			return AchievementManager.Get.singleGameCounters[this.counter];
		}
	}

	
	public Leaderboard(LeadId lead, SingleGameCounter counter)
	{
		id = lead;
		this.counter = counter;
	}

	public void SubmitScore() {
		// Zero or negative counter values are never submitted.
		if (IsReady() && this.Value > 0 && Galaxy.RemoteController.Get.IsAuthenticated()) {
			Galaxy.Stats.BindLeaderboardScoreUpdateListener(OnLeaderboardScoreUpdateSuccess, OnLeaderboardScoreUpdateFailure);
			Galaxy.Stats.SetLeaderboardScore(this.remoteId, this.Value, false);
		}
	}

	/// <summary>
	/// Ranks here are 1-based and are converted to 0-based indices, so GetScores(1, 10) requests
	/// indices 0 to 9.
	/// </summary>
	public void GetScores(int rangeStart, int rangeEnd, bool fromQueue = false) {
		if (IsReady() && Galaxy.RemoteController.Get.IsAuthenticated()) {
			// While another entry request is outstanding, the call is queued with the same range
			// and replayed later by ProcessTasks.
			if (LeaderboardEntriesRetrieveApiBusy)
			{
				LeaderboardEntriesRetrieveTasks.Enqueue(() => GetScores(rangeStart, rangeEnd, true));
				return;
			}
			// Set before the request goes out, so any GetScores or GetMyScore call made before a
			// callback fires is queued instead of sent.
			LeaderboardEntriesRetrieveApiBusy = true;
			Galaxy.Stats.BindLeaderboardEntriesRetrieveListener(OnLeaderboardEntriesRetrieveSuccess, OnLeaderboardEntriesRetrieveFailure);
			Galaxy.Stats.RequestLeaderboardEntriesGlobal(this.remoteId, (uint)(rangeStart - 1), (uint)(rangeEnd - 1));
		}
	}

	public void GetMyScore(bool fromQueue = false) {
		if (IsReady() && Galaxy.RemoteController.Get.IsAuthenticated()) {
			if (LeaderboardEntriesRetrieveApiBusy) {
				LeaderboardEntriesRetrieveTasks.Enqueue(() => GetMyScore(true));
				return;
			}
			LeaderboardEntriesRetrieveApiBusy = true;
			Galaxy.Stats.BindLeaderboardEntriesRetrieveListener(OnMyLeaderboardEntriesRetrieveSuccess, OnMyLeaderboardEntriesRetrieveFailure);
			Galaxy.Stats.RequestLeaderboardEntriesAroundUser(this.remoteId, 0, 0, Galaxy.User.GetGalaxyID());
		}
	}

	static void OnLeaderboardsRetrieveSuccess() {
		status = Status.Ready;
	}
	
	static void OnLeaderboardsRetrieveFailure(Galaxy.Stats.FailureReason failureReason) {
		status = Status.Uninitialized;
	}

	static void OnLeaderboardScoreUpdateSuccess(IntPtr name_ptr, int score, uint oldRank, uint newRank) {
		
	}
	
	static void OnLeaderboardScoreUpdateFailure(IntPtr name_ptr, int score, Galaxy.Stats.FailureReason failureReason) {
		ProcessTasks();
	}
	
	/// <summary>
	/// Reads each of the entryCount entries by index; with zero entries, subscribers receive an
	/// empty list.
	/// </summary>
	static void OnLeaderboardEntriesRetrieveSuccess(IntPtr name_ptr, uint entryCount) {
		List<LeaderboardScore> entries = new List<LeaderboardScore>();
		for (uint i = 0; i < entryCount; i++)
		{
			entries.Add(ProcessEntry(i));
		}
		
		if (Leaderboard.onLeaderboardScoresDownloaded != null) {
			Leaderboard.onLeaderboardScoresDownloaded(entries);
		}
		ProcessTasks();
	}
	
	static void OnLeaderboardEntriesRetrieveFailure(IntPtr name_ptr, Galaxy.Stats.FailureReason failureReason) {
		ProcessTasks();
	}
	
	static void OnMyLeaderboardEntriesRetrieveSuccess(IntPtr name_ptr, uint entryCount) {
		LeaderboardScore score;
		// The user has no entry yet, so a placeholder with rank and score of -1 is sent, which
		// LeaderboardItem shows as "--".
		if (entryCount == 0)
		{
			score = new LeaderboardScore();
			score.rank = -1;
			score.name = Galaxy.Friends.GetPersonaName();
			score.score = -1;
		}
		else
		{
			score = ProcessEntry(0);
		}
		
		if (Leaderboard.onMyLeaderboardScoresDownloaded != null) {
			Leaderboard.onMyLeaderboardScoresDownloaded(score);
		}
		ProcessTasks();
	}
	
	static void OnMyLeaderboardEntriesRetrieveFailure(IntPtr name_ptr, Galaxy.Stats.FailureReason failureReason) {
		ProcessTasks();
	}

	/// <summary>
	/// The flag is cleared first so that the dequeued action, which calls GetScores or GetMyScore
	/// again, passes the busy check and starts its request; only one queued action runs per
	/// completion.
	/// </summary>
	static void ProcessTasks() {
		LeaderboardEntriesRetrieveApiBusy = false;
		if (LeaderboardEntriesRetrieveTasks.Count > 0)
		{
			Action action = LeaderboardEntriesRetrieveTasks.Dequeue();
			action.Invoke();
		}
	}

	/// <summary>
	/// Reads the entry at index from the latest entry request and resolves its user id to a persona
	/// name and a large avatar URL; the unsigned rank is cast to int.
	/// </summary>
	static LeaderboardScore ProcessEntry(uint index) {
		uint rank = 0;
		int score = 0;
		ulong userId = 0;
		Galaxy.Stats.GetRequestedLeaderboardEntry(index, ref rank, ref score, ref userId);
		string username = Galaxy.Friends.GetFriendPersonaName(userId);
		string avatarUrl = Galaxy.Friends.GetFriendAvatarUrl(userId, Galaxy.Friends.AvatarType.LARGE);

		LeaderboardScore entry = new LeaderboardScore();
		entry.rank = (int)rank;
		entry.avatarUrl = avatarUrl;
		entry.name = username;
		entry.score = score;
		
		return entry;
	}

	/// <summary>
	/// Must run before any instance call does anything, since they all require Ready, which only
	/// the leaderboards retrieve success callback sets.
	/// </summary>
	public static void Init() {
		status = Status.Waiting;
		// Register callbacks
		Galaxy.Stats.BindLeaderboardsRetrieveListener(OnLeaderboardsRetrieveSuccess, OnLeaderboardsRetrieveFailure);
		// Fetch leaderboards
		Galaxy.Stats.RequestLeaderboards();
	}

	public static bool IsReady() {
		if (status != Status.Ready)
			Debug.Log("Leaderboard not initialized: " + status);

		return status == Status.Ready;
	}
} 
