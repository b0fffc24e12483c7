/*
 * Tracks per-profile achievement counters and unlocked flags, stores them through
 * SecurePlayerPrefs and keeps them in step with the online service reached through
 * OnlineGameController. Start builds the achievement and leaderboard lists, keys both counter
 * dictionaries with every enum value, subscribes to online events, loads the saved profile and
 * then requests remote achievement state. Game code raises counters through AddValue, which
 * re-checks the achievements listed for that counter and reports unlocks to the service. Remote
 * stats and metadata are merged into local state, with each counter taking the larger side. Saving
 * happens on quit, on reset and before switching profile after authentication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	/// <summary>
	/// Passed as the extra argument to every SecurePlayerPrefs read and write in this class.
	/// </summary>
	private const string garbage = "PREFS_SECRET_PLACEHOLDER";
	
	private static AchievementManager instance;
	/// <summary>
	/// Player identifier from the online service when authenticated, otherwise empty; set by
	/// InitProfile.
	/// </summary>
	private string currentProfile;
	/// <summary>
	/// Profile name recorded by the previous SaveProfile, read back under the "lastProfile" key.
	/// </summary>
	private string lastProfile;
	/// <summary>
	/// Lifetime counters, saved per profile and sent to the service as stats.
	/// </summary>
	public readonly Dictionary<AllGamesCounter, int> allGamesCounters = new Dictionary<AllGamesCounter, int>();
	/// <summary>
	/// Achievements to re-check when a given lifetime counter changes; read by CheckAchievements.
	/// </summary>
	public readonly Dictionary< AllGamesCounter, List<Achievement> > allGamesCountersUsage = new Dictionary< AllGamesCounter, List<Achievement> >();
	/// <summary>
	/// Counters for the current match; zeroed by ResetGame and not saved or sent as stats by this
	/// class.
	/// </summary>
	public readonly Dictionary<SingleGameCounter, int> singleGameCounters = new Dictionary<SingleGameCounter, int>();
	public readonly Dictionary< SingleGameCounter, List<Achievement> > singleGameCountersUsage = new Dictionary< SingleGameCounter, List<Achievement> >();
	[HideInInspector] public readonly List<Achievement> achievements = new List<Achievement>();
	[HideInInspector] public readonly List<Leaderboard> leaderboards = new List<Leaderboard>();
	
	/// <summary>
	/// Null until the first instance's Awake has run.
	/// </summary>
	public static AchievementManager Get { get { return instance; } }
	
	/// <summary>
	/// Keeps the first instance; a later one logs a warning and destroys its own GameObject.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
			instance = this;
		else
		{
			Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
			Destroy (gameObject);
			return;
		}
	}

 	private void InitAchievements()
	{
		// Each entry ties an id to one counter and a number; ids sharing a counter use rising
		// numbers, such as Gold at 100, 500 and 1000.
		achievements.Add(new Achievement(AchId.ACH_DONT_WALK_AWAY, AllGamesCounter.Delayed, 50));
		achievements.Add(new Achievement(AchId.ACH_OVERACHIEVER, AllGamesCounter.CompletedQuest , 100));
		achievements.Add(new Achievement(AchId.ACH_THE_NEXT_BEST_THING, AllGamesCounter.CompletedSideQuest , 100));
		achievements.Add(new Achievement(AchId.ACH_HELPING_HAND, AllGamesCounter.CompletedSupportQuest , 100));
		achievements.Add(new Achievement(AchId.ACH_DIE_DIE_MY_DARLING, AllGamesCounter.FlippedWound , 100));
		achievements.Add(new Achievement(AchId.ACH_WHERE_AM_I_GOING_TO_PUT_ALL_THIS, AllGamesCounter.Gold , 100));
		achievements.Add(new Achievement(AchId.ACH_WELCOME_TO_VIVALDI_BANK, AllGamesCounter.Gold , 500));
		achievements.Add(new Achievement(AchId.ACH_VIVALDIS_BEST_CLIENT, AllGamesCounter.Gold , 1000));
		achievements.Add(new Achievement(AchId.ACH_SHUT_UP_AND_TAKE_MY_MONEY, AllGamesCounter.LooseGold , 100));
		achievements.Add(new Achievement(AchId.ACH_SHANI_WOULD_BE_IMPRESSED, AllGamesCounter.RemovedWound , 100));
		achievements.Add(new Achievement(AchId.ACH_NENNEKE_WOULD_BE_PROUD, AllGamesCounter.RemovedSevereWound , 100));
		achievements.Add(new Achievement(AchId.ACH_BOOKWORM, AllGamesCounter.MagicLead , 100));
		achievements.Add(new Achievement(AchId.ACH_OXENFURT_LECTURER, AllGamesCounter.MagicLead , 500));
		achievements.Add(new Achievement(AchId.ACH_FOUNT_OF_KNOWLEDGE, AllGamesCounter.MagicLead , 1000));
		achievements.Add(new Achievement(AchId.ACH_BUDDING_EMISSARY, AllGamesCounter.DiplomacyLead , 100));
		achievements.Add(new Achievement(AchId.ACH_VETERAN_DIPLOMAT, AllGamesCounter.DiplomacyLead , 500));
		achievements.Add(new Achievement(AchId.ACH_ADVISOR_TO_KINGS, AllGamesCounter.DiplomacyLead , 1000));
		achievements.Add(new Achievement(AchId.ACH_WANNA_FIGHT, AllGamesCounter.CombatLead , 100));
		achievements.Add(new Achievement(AchId.ACH_TRUST_ME__YOU_DONT_WANT_TO_FIGHT_ME, AllGamesCounter.CombatLead , 500));
		achievements.Add(new Achievement(AchId.ACH_WARNED_YOU, AllGamesCounter.CombatLead , 1000));
		achievements.Add(new Achievement(AchId.ACH_PRINCE_OF_DARKNESS, AllGamesCounter.PlacedFoulFate , 13));
		achievements.Add(new Achievement(AchId.ACH_MASOCHIST, AllGamesCounter.ReceivedWound , 100));
		achievements.Add(new Achievement(AchId.ACH_BDSM_AFICIONADO, AllGamesCounter.ReceivedSevereWound , 100));
		achievements.Add(new Achievement(AchId.ACH_LUCK_NEVER_MADE_A_MAN_WISE, AllGamesCounter.RemovedFoulFate , 100));
		achievements.Add(new Achievement(AchId.ACH_BRIGHT_GLOW_FLICKERING_OVER_THE_TOMBSTONES_OF_MY_ENEMIES, AllGamesCounter.VictoryOnline , 10));
		achievements.Add(new Achievement(AchId.ACH_HARSH_LIGHT_INUNDANTING_THE_COFFINS_OF_MY_ENEMIES, AllGamesCounter.VictoryOnline , 20));
		achievements.Add(new Achievement(AchId.ACH_WHITE_FLAME_DANCING_ON_THE_GRAVES_OF_MY_ENEMIES, AllGamesCounter.VictoryOnline , 50));
		achievements.Add(new Achievement(AchId.ACH_LOCAL_CHAMPION, AllGamesCounter.VictoryOffline , 10));
		achievements.Add(new Achievement(AchId.ACH_NOT_IN_MY_HOUSE, AllGamesCounter.VictoryOffline , 20));
		achievements.Add(new Achievement(AchId.ACH_MASTER_OF_MY_DOMAIN, AllGamesCounter.VictoryOffline , 50));
		achievements.Add(new Achievement(AchId.ACH_WERE_JUST_GETTING_STARTED, SingleGameCounter.VP, 50));
		achievements.Add(new Achievement(AchId.ACH_FIRST_ONE_THERE_WINS_A_HORSE, SingleGameCounter.VP, 100));
		achievements.Add(new Achievement(AchId.ACH_YOU_HAD_MY_CURIOSITY__NOW_YOUVE_GOT_MY_ATTENTION, SingleGameCounter.VP, 150));
		achievements.Add(new Achievement(AchId.ACH_A_TRUE_VETERAN, AllGamesCounter.VP, 500));
		achievements.Add(new Achievement(AchId.ACH_KING_OF_THE_HILL, AllGamesCounter.VP, 1000));
		achievements.Add(new Achievement(AchId.ACH_SIMPLY_THE_BEST, AllGamesCounter.VP, 2000));
		achievements.Add(new Achievement(AchId.ACH_DONT_LET_THEM_BRING_YOU_DOWN, AllGamesCounter.LooseVP, 100));
	}

	private void InitLeaderboards()
	{
		leaderboards.Add(new Leaderboard(LeadId.LEAD_MOST_VPS, SingleGameCounter.VP));
	}
	
	private void InitProfile()
	{
		// An unauthenticated player gets an empty profile, which LoadProfile and SaveProfile treat
		// as having no current profile.
		currentProfile = OnlineGameController.Get.IsAuthenticated() ? OnlineGameController.Get.playerIdentifier() : string.Empty;
		lastProfile = SecurePlayerPrefs.GetString("lastProfile", garbage);
	}

	private void Start ()
	{	
		InitProfile();
		InitAchievements();
		InitLeaderboards();
		
		// SaveCounters, CountersToString and onUserStatsReceived read these keys with the indexer,
		// which throws KeyNotFoundException for a missing key, so every enum value is added here
		// first.
		foreach(AllGamesCounter counter in (AllGamesCounter[]) Enum.GetValues(typeof(AllGamesCounter)))
		{
			allGamesCounters.Add(counter, 0);
		}
		
		foreach(SingleGameCounter counter in (SingleGameCounter[]) Enum.GetValues(typeof(SingleGameCounter)))
		{
			singleGameCounters.Add(counter, 0);
		}
		
		OnlineGameController.Get.authenticationSucessful += onAuthenticationSucessful;
		OnlineGameController.Get.onUnlockAchievementSucceeded += onUnlockAchievementSucceeded;
		OnlineGameController.Get.onAchievementsLoaded += onAchievementsLoaded;
		OnlineGameController.Get.onUserStatsReceived += onUserStatsReceived;
		
		// Loads the saved profile and marks locally fulfilled achievements unlocked without
		// contacting the service, then requests the remote achievement state.
		LoadProfile();
		onAchievementsLoaded(null);
		OnlineGameController.Get.LoadAchievements();
	}
	
	private void OnDestroy()
	{
		OnlineGameController.Get.authenticationSucessful -= onAuthenticationSucessful;
		OnlineGameController.Get.onUnlockAchievementSucceeded -= onUnlockAchievementSucceeded;
		OnlineGameController.Get.onAchievementsLoaded -= onAchievementsLoaded;
		OnlineGameController.Get.onUserStatsReceived -= onUserStatsReceived;
	}
	
	private void OnApplicationQuit()
	{
		SaveProfile();
	}

	/// <summary>
	/// Adds to a lifetime counter, pushes the new total to the service as a stat named after the
	/// enum value, then re-checks the linked achievements. Example: Gold at 450 plus 60 becomes 510
	/// and is sent as "Gold" = 510.
	/// </summary>
	public void AddValue(AllGamesCounter counter, int value = 1)
	{
		if(!allGamesCounters.ContainsKey(counter))
		{
			Debug.LogError(string.Format("Achievement counter not found: {0}", counter));
			return;
		}
		
		allGamesCounters[counter] += value;
		
		OnlineGameController.Get.SetStat(counter.ToString(), allGamesCounters[counter]);
		
		CheckAchievements(counter, value);
	}
	
	/// <summary>
	/// Works like the lifetime overload but sends no stat to the service.
	/// </summary>
	public void AddValue(SingleGameCounter counter, int value = 1)
	{
		if(!singleGameCounters.ContainsKey(counter))
		{
			Debug.LogError(string.Format("Achievement counter not found: {0}", counter));
			return;
		}
		
		singleGameCounters[counter] += value;
		
		CheckAchievements(counter, value);
	}

	private void LoadProfile()
	{
		// With no current profile, the last saved profile is loaded. With a current profile, that
		// profile is loaded only when a last profile is also recorded. In every other case the
		// empty profile is loaded.
		string profile = string.IsNullOrEmpty(currentProfile) ? (string.IsNullOrEmpty(lastProfile) ? string.Empty : lastProfile)
			: (string.IsNullOrEmpty(lastProfile) ? string.Empty : currentProfile);
		LoadCounters(profile);
		LoadAchievements(profile);
	}

	private void LoadCounters(string profile)
	{
		
		// Zeroing first keeps a profile with no saved data from inheriting the previous profile's
		// counts.
		foreach(AllGamesCounter counter in (AllGamesCounter[]) Enum.GetValues(typeof(AllGamesCounter)))
		{
			allGamesCounters[counter] = 0;
		}

		string countersString = SecurePlayerPrefs.GetString("counters_" + profile, garbage);
		if(!string.IsNullOrEmpty(countersString))
		{
			// Saved entries are keyed by the enum's integer value. Counters absent from the data
			// stay at zero, and keys with no matching enum value are ignored.
			Dictionary<int, int> savedCounters = Serialization.UnitySerializer.JSONDeserialize<Dictionary<int, int>>(countersString);
			if(savedCounters != null && savedCounters.Count > 0)
			{
				foreach(AllGamesCounter counter in (AllGamesCounter[]) Enum.GetValues(typeof(AllGamesCounter)))
				{
					if (savedCounters.ContainsKey((int)counter))
					{
						allGamesCounters[counter] = savedCounters[(int)counter];
					}
				}
			}
			else
			{
				Debug.LogWarning(string.Format("Load counters: Unable to unserialize profile: {0}", FormatProfile(profile)));
			}
		}
	}

	private void LoadAchievements(string profile)
	{
		// Every achievement is locked first, so only those saved as unlocked under this profile
		// come back unlocked.
		foreach(Achievement ach in achievements)
			ach.isUnlocked = false;

		string unlockedString = SecurePlayerPrefs.GetString("achievements_" + profile, garbage);
		if(!string.IsNullOrEmpty(unlockedString))
		{
			Dictionary<int, bool> unlockedAchievements = Serialization.UnitySerializer.JSONDeserialize<Dictionary<int, bool>>(unlockedString);
			if(unlockedAchievements != null && unlockedAchievements.Count > 0)
			{
				foreach(Achievement ach in achievements)
					if(!ach.isUnlocked && unlockedAchievements.ContainsKey((int)ach.id) && unlockedAchievements[(int)ach.id])
						ach.isUnlocked = true;
			}
			else
			{
				Debug.LogWarning(string.Format("Load achievements: Unable to unserialize profile: {0}", FormatProfile(profile)));
			}
		}
	}

	private string FormatProfile(string name)
	{
		return string.IsNullOrEmpty(name) ? "<unknown>" : name;
	}
	
	public void SaveProfile()
	{
		// Saves under the current profile, or under the last one when not authenticated, and
		// records that name as lastProfile for the next LoadProfile.
		string profile = string.IsNullOrEmpty(currentProfile) ? lastProfile : currentProfile;
		SecurePlayerPrefs.SetString("lastProfile", profile, garbage);
		
		SaveCounters(profile);
		SaveAchievements(profile);
	}

	private void SaveCounters(string profile)
	{
		Dictionary<int, int> counters = new Dictionary<int, int>();
		
		// Counters are stored by integer enum value, so changing the enum's numeric values would
		// remap saved counters on the next load.
		foreach(AllGamesCounter counter in (AllGamesCounter[]) Enum.GetValues(typeof(AllGamesCounter)))
		{
			counters.Add((int)counter, allGamesCounters[counter]);
		}
		
		string countersString = Serialization.UnitySerializer.JSONSerialize(counters);
		SecurePlayerPrefs.SetString("counters_" + profile, countersString, garbage);
	}

	private void SaveAchievements(string profile)
	{
		Dictionary<int, bool> unlockedAchievements = new Dictionary<int, bool>();
		foreach(Achievement ach in achievements)
			unlockedAchievements.Add((int)ach.id, ach.isUnlocked);
		
		string unlockedString = Serialization.UnitySerializer.JSONSerialize(unlockedAchievements);
		SecurePlayerPrefs.SetString("achievements_" + profile, unlockedString, garbage);
	}
	
	/// <summary>
	/// Lists the non-zero lifetime counters one per line, for example "Gold: 120".
	/// </summary>
	private string CountersToString()
	{
		string ret = string.Empty;
		
		foreach(AllGamesCounter counter in (AllGamesCounter[]) Enum.GetValues(typeof(AllGamesCounter)))
		{
			if(allGamesCounters[counter] != 0)
				ret += string.Format("{0}: {1}\n", counter, allGamesCounters[counter]);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Lists only the unlocked achievements, one "id: True" line each.
	/// </summary>
	private string AchievementsToString()
	{
		string ret = string.Empty;
		
		foreach(Achievement ach in achievements)
		{
			if(ach.isUnlocked)
				ret += string.Format("{0}: {1}\n", ach.id, ach.isUnlocked);
		}
		
		return ret;
	}

	private void CheckAchievements(AllGamesCounter counter, int value = 0)
	{
		// Runs ProcessAchievements on each list registered for this counter in the usage
		// dictionary; a counter with no entry checks nothing.
		foreach(KeyValuePair<AllGamesCounter, List<Achievement> > pair in allGamesCountersUsage.Where(a => a.Key == counter))
			ProcessAchievements(pair.Value, value);
	}
	
	private void CheckAchievements(SingleGameCounter counter, int value = 0)
	{
		foreach(KeyValuePair<SingleGameCounter, List<Achievement> > pair in singleGameCountersUsage.Where(a => a.Key == counter))
			ProcessAchievements(pair.Value, value);
	}
	
	private void ProcessAchievements(List<Achievement> achList, int value)
	{
		// Only locked achievements are tested, so an achievement already unlocked is never
		// reported again from here.
		foreach(Achievement ach in achList.Where(achievement => !achievement.isUnlocked))
			if(ach.IsFulfilled())
				RaiseAchievement(ach);
	}
	
	/// <summary>
	/// Marks the achievement locally before the service confirms; onUnlockAchievementSucceeded sets
	/// the same flag again on success.
	/// </summary>
	private void RaiseAchievement(Achievement ach)
	{
		ach.isUnlocked = true;
		OnlineGameController.Get.UnlockAchievement(ach.remoteId);
	}

	
	public void ResetGame()
	{
		// Scores are submitted before the single-game counters are zeroed; the one leaderboard is
		// built on SingleGameCounter.VP.
		foreach(Leaderboard lead in leaderboards)
			lead.SubmitScore();
		
		foreach(SingleGameCounter counter in (SingleGameCounter[])Enum.GetValues(typeof(SingleGameCounter)))
		{
			singleGameCounters[counter] = 0;
		}
	}
	
	public void ResetStatsAndAchievements()
	{
		// Clears local state and saves it before asking the service to reset, so the stored
		// profile also starts empty.
		foreach(AllGamesCounter counter in (AllGamesCounter[]) Enum.GetValues(typeof(AllGamesCounter)))
		{
			allGamesCounters[counter] = 0;
		}

		foreach(Achievement ach in achievements)
			ach.isUnlocked = false;

		SaveProfile();
		OnlineGameController.Get.ResetStatsAndAchievements();
	}
	
	public int GetUnlockedCount()
	{
		return achievements.Where(a => a.isUnlocked).Count();
	}
	#region OnlineCallbacks
	
	private void onUnlockAchievementSucceeded(string achievementId)
	{
		try
		{
			// First throws InvalidOperationException when no achievement has this remote id; that
			// case is logged and ignored.
			Achievement ach = achievements.First(a => a.remoteId == achievementId);
			ach.isUnlocked = true;
		}
		catch (InvalidOperationException)
		{
			Debug.LogWarning("Achievement not found: " + achievementId);
		}
	}
	
	private void onAchievementsLoaded(List<AchievementMetadata> achievementsMeta)
	{
		// A null list means no remote data, so achievements are unlocked from local counters
		// alone, without reporting them to the service.
		if(achievementsMeta == null)
		{
			foreach(Achievement ach in achievements)
				if(!ach.isUnlocked && ach.IsFulfilled())
					ach.isUnlocked = true;
		}
		else
		{
			foreach(AchievementMetadata meta in achievementsMeta)
			{
				try
				{
					Achievement ach = achievements.First(a => a.remoteId == meta.achievementId);
					// A remote unlock is copied locally. A remote lock never relocks a local
					// unlock, and a locally fulfilled achievement is reported through
					// RaiseAchievement even when it is already marked locally.
					if(meta.unlocked)
						ach.isUnlocked = meta.unlocked;
					else if(ach.IsFulfilled())
						RaiseAchievement(ach);
				}
				catch (InvalidOperationException)
				{
					Debug.LogWarning("Achievement not found: " + meta.achievementId);
				}
			}
		}
	}
	
	private void onUserStatsReceived(List<AchievementMetadata> achievementsMeta, Dictionary<AllGamesCounter, int> counters)
	{
		// Keeps the larger side of each counter. Remote 40 over local 30 sets local to 40; local
		// 30 over remote 20 sends 30 back as the stat; equal values do nothing.
		foreach(KeyValuePair<AllGamesCounter, int> pair in counters)
		{
			AllGamesCounter counter = pair.Key;
			if(pair.Value > allGamesCounters[counter])
				allGamesCounters[counter] = pair.Value;
			else if(allGamesCounters[counter] > pair.Value)
				OnlineGameController.Get.SetStat(counter.ToString(), allGamesCounters[counter]);
		}
		
		// The null pass first unlocks achievements from the merged counters. The metadata pass
		// then copies remote unlocks and reports fulfilled achievements the service still shows as
		// locked.
		onAchievementsLoaded(null);
		onAchievementsLoaded(achievementsMeta);
	}
	
	private void onAuthenticationSucessful()
	{
		// Saving the profile before changing the current profile
		SaveProfile();
		
		// Switches to the authenticated player's profile, loads its saved data and refreshes
		// remote achievements and leaderboards.
		InitProfile();
		LoadProfile();
		OnlineGameController.Get.LoadAchievements();
		Leaderboard.Init();
	}
	#endregion
}
