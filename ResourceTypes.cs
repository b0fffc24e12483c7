/*
 * Defines resources a character can gain or spend, namely proofs, leads, gold, victory points and
 * quest and battle tallies, plus ResourceSet, which groups them. A set is built from a Hashtable
 * keyed by resource name or from a LeadModel. Its evaluate checks the members in insertion order,
 * and applay applies them in that order. Activity-backed resources change the total, submit an
 * activity entry, and update achievement counters for the current character in interactive mode.
 * When one of them spends more than the character holds, the amount is reduced by the overshoot
 * before it is reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[SerializeAll]
public class ResourceSet : Resource
{
    /// <summary>
    /// Members in the order added; evaluate and applay walk them in this order.
    /// </summary>
    private List<Resource> resources = new List<Resource>();

    public void Add(Resource resource)
    {
        resources.Add(resource);
    }

    /// <summary>
    /// Stops at the first member that fails, so later members' evaluate and their onEvaluate
    /// callbacks are not run; an empty set evaluates true.
    /// </summary>
    public override bool evaluate()
    {
        foreach (Resource resource in resources)
        {
            if (!resource.evaluate())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Does not call evaluate itself, so a member that would fail is still applied.
    /// </summary>
    public override void applay()
    {
        foreach (Resource resource in resources)
        {
            resource.applay();
        }
    }

    public override string activityIcon
    {
        get { return string.Empty; }
    }

    public override string activityLabel
    {
        get { return string.Empty; }
    }

    public override string msgSfx
    {
        get { return "Loot-Receive-Many"; }
    }

    /// <summary>
    /// Exposes the live list, so changes made through it alter what the set evaluates and applies.
    /// </summary>
    public List<Resource> Resources
    {
        get { return resources; }
    }

    /// <summary>
    /// Adds one resource per recognised key whose value is non-null; other keys are ignored, and an
    /// empty table gives an empty set. Each value goes through getAmount, so it may be a plain int
    /// or a variable-amount Hashtable. Battle resources built here use the default non-reset mode.
    /// </summary>
    public static ResourceSet create(Hashtable resource, Character character = null)
    {
        ResourceSet set = new ResourceSet();

        // Hashtable returns null for a missing key, so this test covers both absent and null
        // entries.
        if (resource["DiplomacyEvidence"] != null)
        {
            set.Add(new DiplomacyEvidenceResource(getAmount(resource["DiplomacyEvidence"]), character));
        }

        if (resource["DiplomacyLead"] != null)
        {
            set.Add(new DiplomacyLeadResource(getAmount(resource["DiplomacyLead"]), character));
        }

        if (resource["MagicEvidence"] != null)
        {
            set.Add(new MagicEvidenceResource(getAmount(resource["MagicEvidence"]), character));
        }

        if (resource["MagicLead"] != null)
        {
            set.Add(new MagicLeadResource(getAmount(resource["MagicLead"]), character));
        }

        if (resource["CombatEvidence"] != null)
        {
            set.Add(new CombatEvidenceResource(getAmount(resource["CombatEvidence"]), character));
        }

        if (resource["CombatLead"] != null)
        {
            set.Add(new CombatLeadResource(getAmount(resource["CombatLead"]), character));
        }

        if (resource["Gold"] != null)
        {
            set.Add(new GoldResource(getAmount(resource["Gold"]), character));
        }

        if (resource["VictoryPoints"] != null)
        {
            set.Add(new VictoryPointsResource(getAmount(resource["VictoryPoints"]), character));
        }

        if (resource["CompletedQuests"] != null)
        {
            set.Add(new CompletedQuestsResource(getAmount(resource["CompletedQuests"]), character));
        }

        if (resource["BattleWon"] != null)
        {
            set.Add(new BattleWonResource(getAmount(resource["BattleWon"]), character));
        }

        if (resource["BattleEngaded"] != null)
        {
            set.Add(new BattleEngadedResource(getAmount(resource["BattleEngaded"]), character));
        }

        return set;
    }

    /// <summary>
    /// Copies only the six proof and lead totals and leaves out zero totals, so a model with all
    /// zeros gives an empty set.
    /// </summary>
    public static ResourceSet create(LeadModel leadModel, Character character = null)
    {
        ResourceSet set = new ResourceSet();

        if (leadModel.recalculatedDiplomacyEvidence != 0)
        {
            set.Add(new DiplomacyEvidenceResource(leadModel.recalculatedDiplomacyEvidence, character));
        }

        if (leadModel.recalculatedDiplomacyLead != 0)
        {
            set.Add(new DiplomacyLeadResource(leadModel.recalculatedDiplomacyLead, character));
        }

        if (leadModel.recalculatedMagicEvidence != 0)
        {
            set.Add(new MagicEvidenceResource(leadModel.recalculatedMagicEvidence, character));
        }

        if (leadModel.recalculatedMagicLead != 0)
        {
            set.Add(new MagicLeadResource(leadModel.recalculatedMagicLead, character));
        }

        if (leadModel.recalculatedCombatEvidence != 0)
        {
            set.Add(new CombatEvidenceResource(leadModel.recalculatedCombatEvidence, character));
        }

        if (leadModel.recalculatedCombatLead != 0)
        {
            set.Add(new CombatLeadResource(leadModel.recalculatedCombatLead, character));
        }

        return set;
    }

    private static bool IsHashtableObject(object obj)
    {
        // An exact type match, so a subclass of Hashtable is treated as a plain value and reaches
        // the int cast.
        return obj.GetType() == typeof(Hashtable);
    }

    /// <summary>
    /// Turns a table value into an integer. A boxed int is unboxed as is. A Hashtable must carry
    /// variable_amount and yields the variable value times multiply_amount plus additional_amount;
    /// e.g. a variable value of 3 with multiply 2 and additional 1 gives 3*2+1 = 7.
    /// </summary>
    public static int getAmount(object obj)
    {
        if (IsHashtableObject(obj))
        {
            Hashtable variableHashtable = (Hashtable)obj;

            if (variableHashtable["variable_amount"] != null)
            {
                // variable_amount must be a string naming a VariableAmount member.
                var playerCharacterTypeVariableAmount = EnumUtils.Parse<VariableAmount>((string)
                    variableHashtable["variable_amount"]);
                var playerCharacterType = playerCharacterTypeVariableAmount.Value;
                int additionalAmount = 0;
                if (variableHashtable["additional_amount"] != null)
                {
                    additionalAmount = (int) variableHashtable["additional_amount"];
                }

                // The defaults leave the variable value unchanged: multiply by 1, add 0.
                int multiplyAmount = 1;
                if (variableHashtable["multiply_amount"] != null)
                {
                    multiplyAmount = (int) variableHashtable["multiply_amount"];
                }
                var amount =
                    BattleResultCallbackCommand.GetVariableAmount(playerCharacterType, variableHashtable["params"]) * multiplyAmount
                    + additionalAmount;
                return amount;
            }
            else
            {
                // A Hashtable without variable_amount counts as zero after a warning.
                UnityEngine.Debug.LogWarning(" Used invalid variable_amount param ");
                return 0;
            }
        }

        // Unboxing needs an exact boxed int; a boxed long, double or string throws
        // InvalidCastException.
        return (int)obj;
    }
}

[SerializeAll]
abstract class ActivityResource : Resource
{
    /// <summary>
    /// Called with each evaluate result, whether it passed or failed.
    /// </summary>
    public Action<bool> onEvaluate;

    public ActivityResource()
    {
    }

    public ActivityResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    /// <summary>
    /// _evaluate checks whether the change can be afforded and _applay changes the character's
    /// total. Subclasses supply both, while evaluate and applay add the callback, activity entry
    /// and counters around them.
    /// </summary>
    protected abstract bool _evaluate();
    protected abstract void _applay();

    /// <summary>
    /// Empty by default, so a resource without an override updates no achievement counter.
    /// </summary>
    protected virtual void incrementCounter()
    {
    }

    public override bool evaluate()
    {
        bool result = _evaluate();

        if (onEvaluate != null)
        {
            onEvaluate(result);
        }

        return result;
    }

    public override void applay()
    {
        // A zero amount changes nothing and submits no activity entry or counter.
        if (amount == 0)
        {
            return;
        }

        // Runs before the activity entry, so the label and the counters use any amount trimmed by
        // _applay.
        _applay();

        ActivityController.Get.Submit(activityIcon, activityLabel, false, true, characterType);

        Character self = getCharacter();

        // Counters move only when the resource's character is the current character and is in
        // interactive mode.
        if (GameStateController.Get.currentCharacter == self && self.isInteractiveMode())
        {
            incrementCounter();
        }       
    }
}

/// <summary>
/// Shared label for the three evidence types: the key depends on the sign, and the number shown is
/// the absolute amount, so -3 and 3 both show 3.
/// </summary>
[SerializeAll]
abstract class ProofResource : ActivityResource
{
    public ProofResource()
    {
    }

    public ProofResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public override string activityLabel
    {
        get
        {
            string l = amount >= 0 ? "ActivityReceivedProofs" : "ActivitySpentProofs";
            return string.Format(DynamicLocalization.instance.Get(l), UnityEngine.Mathf.Abs(amount));
        }
    }
}

/// <summary>
/// Base for the three lead types, with the same sign-based label as proofs but lead keys; unlike
/// proofs, each lead type also feeds an achievement counter.
/// </summary>
[SerializeAll]
abstract class LeadResource : ActivityResource
{
    public LeadResource()
    {
    }

    public LeadResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public override string activityLabel
    {
        get
        {
            string l = amount >= 0 ? "ActivityReceivedLeads" : "ActivitySpentLeads";
            return string.Format(DynamicLocalization.instance.Get(l), UnityEngine.Mathf.Abs(amount));
        }
    }
}

[SerializeAll]
class MagicEvidenceResource : ProofResource
{
    public MagicEvidenceResource()
    {
    }

    public MagicEvidenceResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Proof-Blue"; }
    }

    /// <summary>
    /// A gain always passes; a spend passes only if the evidence total stays at or above zero, e.g.
    /// with a total of 2, amount -2 passes and -3 fails.
    /// </summary>
    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.lead.recalculatedMagicEvidence + amount >= 0;
    }

    /// <summary>
    /// The total is written even when negative, and the overshoot is then removed from amount; e.g.
    /// a total of 2 and amount -5 leave a total of -3 and an amount of -2.
    /// </summary>
    protected override void _applay()
    {
        Character self = getCharacter();

        int value = self.lead.recalculatedMagicEvidence + amount;
        self.lead.recalculatedMagicEvidence = value;

        if (value < 0)
        {
            amount -= value;
        }
    }
}

[SerializeAll]
class DiplomacyEvidenceResource : ProofResource
{
    public DiplomacyEvidenceResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public DiplomacyEvidenceResource()
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Proof-Purple"; }
    }

    /// <summary>
    /// Same check as the other evidence types, against the diplomacy evidence total.
    /// </summary>
    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.lead.recalculatedDiplomacyEvidence + amount >= 0;
    }

    /// <summary>
    /// Same write-then-trim as magic evidence, on the diplomacy total.
    /// </summary>
    protected override void _applay()
    {
        Character self = getCharacter();

        int value = self.lead.recalculatedDiplomacyEvidence + amount;
        self.lead.recalculatedDiplomacyEvidence = value;

        if (value < 0)
        {
            amount -= value;
        }
    }
}

[SerializeAll]
class CombatEvidenceResource : ProofResource
{
    public CombatEvidenceResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public CombatEvidenceResource()
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Proof-Red"; }
    }

    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.lead.recalculatedCombatEvidence + amount >= 0;
    }

    /// <summary>
    /// Same write-then-trim as the other evidence types, applied to the combat total.
    /// </summary>
    protected override void _applay()
    {
        Character self = getCharacter();

        int value = self.lead.recalculatedCombatEvidence + amount;
        self.lead.recalculatedCombatEvidence = value;

        if (value < 0)
        {
            amount -= value;
        }
    }
}

[SerializeAll]
class MagicLeadResource : LeadResource
{
    public MagicLeadResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public MagicLeadResource()
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Lead-Blue"; }
    }

    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        // Spends are checked against magicLead, not a recalculated field.
        return self.lead.magicLead + amount >= 0;
    }

    protected override void _applay()
    {
        Character self = getCharacter();

        int value = self.lead.magicLead + amount;
        self.lead.magicLead = value;

        if (value < 0)
        {
            amount -= value;
        }
    }

    /// <summary>
    /// Only gains count toward the magic lead achievement; spends add nothing.
    /// </summary>
    protected override void incrementCounter()
    {
        if (amount > 0)
        {
            AchievementManager.Get.AddValue(AllGamesCounter.MagicLead, amount);
        }
    }
}

[SerializeAll]
class DiplomacyLeadResource : LeadResource
{
    public DiplomacyLeadResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public DiplomacyLeadResource()
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Lead-Purple"; }
    }

    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.lead.diplomacyLead + amount >= 0;
    }

    protected override void _applay()
    {
        Character self = getCharacter();

        int value = self.lead.diplomacyLead + amount;
        self.lead.diplomacyLead = value;

        if (value < 0)
        {
            amount -= value;
        }
    }

    /// <summary>
    /// Only gains are counted, added to the diplomacy lead achievement total.
    /// </summary>
    protected override void incrementCounter()
    {
        if (amount > 0)
        {
            AchievementManager.Get.AddValue(AllGamesCounter.DiplomacyLead, amount);
        }
    }
}

[SerializeAll]
class CombatLeadResource : LeadResource
{
    public CombatLeadResource()
    {
    }

    public CombatLeadResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Lead-Red"; }
    }

    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.lead.combatLead + amount >= 0;
    }

    protected override void _applay()
    {
        Character self = getCharacter();

        // Updates combatLead in place and trims amount as the other lead types do.
        int value = self.lead.combatLead + amount;
        self.lead.combatLead = value;

        if (value < 0)
        {
            amount -= value;
        }
    }

    protected override void incrementCounter()
    {
        if (amount > 0)
        {
            AchievementManager.Get.AddValue(AllGamesCounter.CombatLead, amount);
        }
    }
}

[SerializeAll]
class GoldResource : ActivityResource
{
    public GoldResource()
    {
    }

    public GoldResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Gold"; }
    }

    /// <summary>
    /// Gold has its own received and spent keys and also shows the absolute amount.
    /// </summary>
    public override string activityLabel
    {
        get
        {
            string l = amount >= 0 ? "ActivityReceivedGold" : "ActivitySpentGold";
            return string.Format(DynamicLocalization.instance.Get(l), UnityEngine.Mathf.Abs(amount));
        }
    }

    public override string msgSfx
    {
        get { return "Loot-Receive-Gold"; }
    }

    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        // E.g. 4 gold with amount -5 gives -1, so the spend fails.
        return self.gold + amount >= 0;
    }

    /// <summary>
    /// If applied anyway, a spend of 5 from 4 gold leaves gold at -1 and amount at -4, so the entry
    /// and the loss counter report 4.
    /// </summary>
    protected override void _applay()
    {
        Character self = getCharacter();

        int value = self.gold + amount;
        self.gold = value;

        if (value < 0)
        {
            amount -= value;
        }
    }

    /// <summary>
    /// Gains add to the gold counter; losses add their absolute value to a separate loss counter.
    /// </summary>
    protected override void incrementCounter()
    {
        if (amount > 0)
        {
            AchievementManager.Get.AddValue(AllGamesCounter.Gold, amount);
        }
        else if (amount < 0)
        {
            AchievementManager.Get.AddValue(AllGamesCounter.LooseGold, Math.Abs(amount));
        }
    }
}

[SerializeAll]
class VictoryPointsResource : ActivityResource
{
    public VictoryPointsResource()
    {
    }

    public VictoryPointsResource(int amount, Character character = null)
        : base(amount, character)
    {
    }

    public override string activityIcon
    {
        get { return "Activity-Add-VP"; }
    }

    public override string activityLabel
    {
        get
        {
            string l = amount >= 0 ? "ActivityReceivedVP" : "ActivitySpentVP";
            return string.Format(DynamicLocalization.instance.Get(l), UnityEngine.Mathf.Abs(amount));
        }
    }

    protected override bool _evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.victoryPoints + amount >= 0;
    }

    /// <summary>
    /// Same write-then-trim as gold, on victory points.
    /// </summary>
    protected override void _applay()
    {
        Character self = getCharacter();

        int value = self.victoryPoints + amount;
        self.victoryPoints = value;

        if (value < 0)
        {
            amount -= value;
        }
    }

    /// <summary>
    /// Gains feed both the all-games and the single-game VP counters; losses feed only the
    /// all-games loss counter.
    /// </summary>
    protected override void incrementCounter()
    {
        if (amount > 0)
        {
            AchievementManager.Get.AddValue(AllGamesCounter.VP, amount);
            AchievementManager.Get.AddValue(SingleGameCounter.VP, amount);
        }
        else if (amount < 0)
        {
            AchievementManager.Get.AddValue(AllGamesCounter.LooseVP, Math.Abs(amount));
        }
    }
}

/// <summary>
/// Tracks completed quests outside the activity flow, so applying it submits no activity entry and
/// moves no counter.
/// </summary>
[SerializeAll]
class CompletedQuestsResource : Resource
{
    public CompletedQuestsResource()
    {
    }

    /// <summary>
    /// Passes false as the base constructor's third argument, the one BattleWonResource forwards as
    /// reset.
    /// </summary>
    public CompletedQuestsResource(int amount, Character character = null)
        : base(amount, character, false)
    {
    }

    public override string activityIcon
    {
        get { return string.Empty; }
    }

    public override string activityLabel
    {
        get { return string.Empty; }
    }

    public override bool evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.completedQuests + amount >= 0;
    }

    public override void applay()
    {
        if (amount == 0)
        {
            return;
        }

        Character self = getCharacter();

        // Adds the amount as is; unlike the activity resources, nothing is trimmed.
        self.completedQuests = self.completedQuests + amount;
    }
}

[SerializeAll]
class BattleWonResource : Resource
{
    public BattleWonResource()
    {
    }

    public BattleWonResource(int amount, Character character = null, bool reset = false)
        : base(amount, character, reset)
    {
    }

    public override string activityIcon
    {
        get { return string.Empty; }
    }

    public override string activityLabel
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Ignores reset and checks only the add case.
    /// </summary>
    public override bool evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.battleWon + amount >= 0;
    }

    /// <summary>
    /// With reset the tally is overwritten with amount, so 0 clears it; otherwise amount is added.
    /// A zero amount is not skipped here.
    /// </summary>
    public override void applay()
    {
        if (reset)
        {
            getCharacter().battleWon = amount;
        }
        else
        {
            getCharacter().battleWon = getCharacter().battleWon + amount;
        }
    }
}

[SerializeAll]
class BattleEngadedResource : Resource
{
    public BattleEngadedResource()
    {
    }

    public BattleEngadedResource(int amount, Character character = null, bool reset = false)
        : base(amount, character, reset)
    {
    }

    public override string activityIcon
    {
        get { return string.Empty; }
    }

    public override string activityLabel
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// A spend must leave the engaged tally at or above zero; reset is not considered.
    /// </summary>
    public override bool evaluate()
    {
        if (amount >= 0)
        {
            return true;
        }

        Character self = getCharacter();

        return self.battleEngaded + amount >= 0;
    }

    /// <summary>
    /// Same overwrite-or-add rule as battles won, on the engaged tally.
    /// </summary>
    public override void applay()
    {
        if (reset)
        {
            getCharacter().battleEngaded = amount;
        }
        else
        {
            getCharacter().battleEngaded = getCharacter().battleEngaded + amount;
        }
    }
}
