/*
 * Models achievement progress as a count of completed steps out of a total, read from counters
 * that AchievementManager holds. Achievement compares one counter against an activation threshold
 * through an AchievementCounterProperty and adds itself to the manager's usage map for that
 * counter, so each counter lists the achievements that depend on it. MetaAchievement completes
 * once all of its AchievementProperty entries report active. The counter properties hold no value
 * of their own: each read of Value or IsActive looks up the current count in AchievementManager.
 * AchievementData maps each AchId to the string id used as remoteId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Achievement : IAchievement
{
	/// <summary>
	/// Set once by the constructor. It supplies both the fulfilment test and the step numbers.
	/// </summary>
	private AchievementCounterProperty counterProperty;
	public bool isUnlocked;

	public Achievement(AchId ach, AllGamesCounter counter, int activationValue)
	{
		id = ach;
		counterProperty = new AllGamesAchievementProperty(counter, activationValue);

        // The manager's map from each counter to its achievements is filled here. A counter gets a
        // new list the first time one of its achievements is built, and later achievements are
        // appended to that list.
        var map = AchievementManager.Get.allGamesCountersUsage;
	    if (map.ContainsKey(counter))
	        map[counter].Add(this);
	    else
	        map.Add(counter, new List<Achievement> {this});
	}

	public Achievement(AchId ach, SingleGameCounter counter, int activationValue)
	{
		id = ach;
		counterProperty = new SingleGameAchievementProperty(counter, activationValue);

        // Same registration as the other constructor, but it uses the single-game counter map.
        var map = AchievementManager.Get.singleGameCountersUsage;
        if (map.ContainsKey(counter))
            map[counter].Add(this);
        else
            map.Add(counter, new List<Achievement> { this });
	}

    public AchId id { get; internal set; }

    /// <summary>
    /// Uses the Dictionary indexer, so an id with no entry in AchievementData.remoteIds throws
    /// KeyNotFoundException.
    /// </summary>
    public string remoteId { get { return AchievementData.remoteIds[id]; } }
	
	public bool IsFulfilled()
	{
	    // True once the counter's current value reaches activationValue. Nothing is stored, so the
	    // result follows any later change to the counter.
	    return counterProperty.IsActive;
	}

	/// <summary>
	/// Clamped to at least 1 so that Progress never divides by zero. An activationValue of 0 or
	/// less counts as one step.
	/// </summary>
	public int TotalSteps { get { return Math.Max(counterProperty.activationValue, 1); } }
	/// <summary>
	/// Capped at TotalSteps. For example, a value of 7 with activationValue 5 gives 5 of 5 and a
	/// Progress of 100. With activationValue 0 and a value of 0, IsFulfilled is true while this
	/// returns 0.
	/// </summary>
	public int CompletedSteps {	get { return Math.Min(counterProperty.Value, Math.Max(counterProperty.activationValue, 1)); } }
	public double Progress
    {
        get
        {
            // Percentage from 0 to 100. For example, 3 of 4 steps gives 75.
            return ((double)CompletedSteps / TotalSteps)*100;
        }
    }
}

public class MetaAchievement : IAchievement
{
    public bool isUnlocked;
    /// <summary>
    /// Filled from outside after construction. Completion depends only on how many of these entries
    /// are active.
    /// </summary>
    public List<AchievementProperty> properties = new List<AchievementProperty>();
    
    public MetaAchievement(AchId ach)
    {
        id = ach;
    }
    public AchId id { get; internal set; }
    public string remoteId { get { return AchievementData.remoteIds[id]; } }

    public bool IsFulfilled()
    {
        // With an empty list, 0 equals 0, so this returns true while Progress reads 0 out of a
        // TotalSteps of 1.
        return CompletedSteps == properties.Count;
    }

    public int TotalSteps { get { return Math.Max(properties.Count, 1); } }
    public int CompletedSteps
    {
        get
        {
            var completedCount = 0;
            // Re-evaluates every property on each read. Nothing is cached.
            foreach (var achievementProperty in properties)
            {
                if (achievementProperty.IsActive)
                    completedCount++;
            }
            return completedCount;
        }
    }

    public double Progress
    {
        get
        {
            return ((double)CompletedSteps / TotalSteps) * 100;
        }
    }
}

public class AllGamesAchievementProperty : AchievementCounterProperty
{
    public readonly AllGamesCounter counter;
    public AllGamesAchievementProperty(AllGamesCounter counter, int activationValue) : base(activationValue)
    {
        this.counter = counter;
    }

    /// <summary>
    /// Looks up the live count in the manager's all-games counters on each access.
    /// </summary>
    public override int Value { get { return AchievementManager.Get.allGamesCounters[counter]; } }
}
public class SingleGameAchievementProperty : AchievementCounterProperty 
{
    public readonly SingleGameCounter counter;
    public SingleGameAchievementProperty(SingleGameCounter counter, int activationValue) : base(activationValue)
    {
        this.counter = counter;
    }

    public override int Value 
    { 
        get
        {
            // Looks up the live count in the manager's single-game counters on each access.
            return AchievementManager.Get.singleGameCounters[counter];
        }
    }
}

public abstract class AchievementCounterProperty : AchievementProperty
{
    public int activationValue;
    public abstract int Value { get; }
    public AchievementCounterProperty(int activationValue)
    {
        this.activationValue = activationValue;
    }

    /// <summary>
    /// Inclusive threshold: a value exactly equal to activationValue already counts as active.
    /// </summary>
    public override bool IsActive { get { return this.Value >= activationValue; } }
}

public abstract class AchievementProperty
{
    public abstract bool IsActive { get; }
}

public class AchievementMetadata
{
    public string achievementId;
    public bool unlocked;
}

public class AchievementData
{
    /// <summary>
    /// Each string is identical to its enum member's name.
    /// </summary>
    public static readonly Dictionary<AchId, string> remoteIds = new Dictionary<AchId, string>
        {
            { AchId.ACH_DONT_WALK_AWAY, "ACH_DONT_WALK_AWAY" },
	        { AchId.ACH_OVERACHIEVER, "ACH_OVERACHIEVER" },
            { AchId.ACH_THE_NEXT_BEST_THING, "ACH_THE_NEXT_BEST_THING" },
	        { AchId.ACH_HELPING_HAND, "ACH_HELPING_HAND" },
            { AchId.ACH_I_SHOULD_BE_SO_LUCKY, "ACH_I_SHOULD_BE_SO_LUCKY" },
	        { AchId.ACH_TRUE_DETECTIVE, "ACH_TRUE_DETECTIVE" },
            { AchId.ACH_DIE_DIE_MY_DARLING, "ACH_DIE_DIE_MY_DARLING" },
	        { AchId.ACH_WHERE_AM_I_GOING_TO_PUT_ALL_THIS, "ACH_WHERE_AM_I_GOING_TO_PUT_ALL_THIS" },
	        { AchId.ACH_WELCOME_TO_VIVALDI_BANK, "ACH_WELCOME_TO_VIVALDI_BANK" },
            { AchId.ACH_VIVALDIS_BEST_CLIENT, "ACH_VIVALDIS_BEST_CLIENT" },
	        { AchId.ACH_SHUT_UP_AND_TAKE_MY_MONEY, "ACH_SHUT_UP_AND_TAKE_MY_MONEY" },
	        { AchId.ACH_SHANI_WOULD_BE_IMPRESSED, "ACH_SHANI_WOULD_BE_IMPRESSED" },
            { AchId.ACH_NENNEKE_WOULD_BE_PROUD, "ACH_NENNEKE_WOULD_BE_PROUD" },
	        { AchId.ACH_KILLING_MONSTERS, "ACH_KILLING_MONSTERS" },
            { AchId.ACH_KILLING_ALL_THE_MONSTERS, "ACH_KILLING_ALL_THE_MONSTERS" },
	        { AchId.ACH_KILLING_MORE_MONSTERS, "ACH_KILLING_MORE_MONSTERS" },
	        { AchId.ACH_BOOKWORM, "ACH_BOOKWORM" },
            { AchId.ACH_OXENFURT_LECTURER, "ACH_OXENFURT_LECTURER" },
	        { AchId.ACH_FOUNT_OF_KNOWLEDGE, "ACH_FOUNT_OF_KNOWLEDGE" },
	        { AchId.ACH_BUDDING_EMISSARY, "ACH_BUDDING_EMISSARY" },
            { AchId.ACH_VETERAN_DIPLOMAT, "ACH_VETERAN_DIPLOMAT" },
	        { AchId.ACH_ADVISOR_TO_KINGS, "ACH_ADVISOR_TO_KINGS" },
	        { AchId.ACH_WANNA_FIGHT, "ACH_WANNA_FIGHT" },
	        { AchId.ACH_TRUST_ME__YOU_DONT_WANT_TO_FIGHT_ME, "ACH_TRUST_ME__YOU_DONT_WANT_TO_FIGHT_ME" },
            { AchId.ACH_WARNED_YOU, "ACH_WARNED_YOU" },
	        { AchId.ACH_PRINCE_OF_DARKNESS, "ACH_PRINCE_OF_DARKNESS" },
	        { AchId.ACH_MASOCHIST, "ACH_MASOCHIST" },
            { AchId.ACH_BDSM_AFICIONADO, "ACH_BDSM_AFICIONADO" },
	        { AchId.ACH_LUCK_NEVER_MADE_A_MAN_WISE, "ACH_LUCK_NEVER_MADE_A_MAN_WISE" },
	        { AchId.ACH_BORN_UNDER_A_LUCKY_STAR, "ACH_BORN_UNDER_A_LUCKY_STAR" },
            { AchId.ACH_SLAVES_SHALL_SERVE, "ACH_SLAVES_SHALL_SERVE" },
	        { AchId.ACH_I_WAS_BORN_READY, "ACH_I_WAS_BORN_READY" },
	        { AchId.ACH_THE_TOXICITY_IS_OVER_9000, "ACH_THE_TOXICITY_IS_OVER_9000" },
            { AchId.ACH_ALZUR_WOULD_BE_PROUD, "ACH_ALZUR_WOULD_BE_PROUD" },
	        { AchId.ACH_BRIGHT_GLOW_FLICKERING_OVER_THE_TOMBSTONES_OF_MY_ENEMIES, "ACH_BRIGHT_GLOW_FLICKERING_OVER_THE_TOMBSTONES_OF_MY_ENEMIES" },
	        { AchId.ACH_HARSH_LIGHT_INUNDANTING_THE_COFFINS_OF_MY_ENEMIES, "ACH_HARSH_LIGHT_INUNDANTING_THE_COFFINS_OF_MY_ENEMIES" },
            { AchId.ACH_WHITE_FLAME_DANCING_ON_THE_GRAVES_OF_MY_ENEMIES, "ACH_WHITE_FLAME_DANCING_ON_THE_GRAVES_OF_MY_ENEMIES" },
	        { AchId.ACH_LOCAL_CHAMPION, "ACH_LOCAL_CHAMPION" },
	        { AchId.ACH_NOT_IN_MY_HOUSE, "ACH_NOT_IN_MY_HOUSE" },
	        { AchId.ACH_MASTER_OF_MY_DOMAIN, "ACH_MASTER_OF_MY_DOMAIN" },
            { AchId.ACH_THE_FELLOWSHIP_IS_COMPLETE, "ACH_THE_FELLOWSHIP_IS_COMPLETE" },
	        { AchId.ACH_NORTHERN_GLOBETROTTER, "ACH_NORTHERN_GLOBETROTTER" },
	        { AchId.ACH_SPEEDSTER, "ACH_SPEEDSTER" },
            { AchId.ACH_WERE_JUST_GETTING_STARTED, "ACH_WERE_JUST_GETTING_STARTED" },
	        { AchId.ACH_FIRST_ONE_THERE_WINS_A_HORSE, "ACH_FIRST_ONE_THERE_WINS_A_HORSE" },
	        { AchId.ACH_YOU_HAD_MY_CURIOSITY__NOW_YOUVE_GOT_MY_ATTENTION, "ACH_YOU_HAD_MY_CURIOSITY__NOW_YOUVE_GOT_MY_ATTENTION" },
            { AchId.ACH_A_TRUE_VETERAN, "ACH_A_TRUE_VETERAN" },
	        { AchId.ACH_KING_OF_THE_HILL, "ACH_KING_OF_THE_HILL" },
	        { AchId.ACH_SIMPLY_THE_BEST, "ACH_SIMPLY_THE_BEST" },
	        { AchId.ACH_DONT_LET_THEM_BRING_YOU_DOWN, "ACH_DONT_LET_THEM_BRING_YOU_DOWN" }
        };
}
