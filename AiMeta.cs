/*
 * Holds AI hints for a card: dice faces, wounds, rerolls, resources and evidence counts. They are
 * built from a Hashtable by Create or copied from another instance. Both paths finish with
 * Recalculate, which turns the three evidence counts into the stored color flags. A direct edit of
 * an evidence field therefore leaves those flags stale.
 */
using UnityEngine;
using System;
using System.Collections;

public class AiMeta {
	[Serializable]
	public enum ReRoll {
		NONE,
		OPTIONAL,
		ANY_SINGLE,
		ALL_EMPTY
	}

	public ReRoll reroll = ReRoll.NONE;
	public int sword = 0;
	public int shield = 0;
	public int special = 0;
	public int sign = 0;
	public int dodge = 0;
	/// <summary>
	/// Read from the "foreach" key; null when that key is absent.
	/// </summary>
	public string diceForeach = null;
	public bool once = false;
	public bool ignoreBeforeRoll = false;
	public bool beforeRoll = false;
	public bool diceSelect = false;
	public bool preventWound = false;
	public bool woundSelect = false;
	public int regularWound = 0;
	public int severeWound = 0;
	public int chargePriority = 0;
	public int gold = 0;
	public bool isGold {
		get {return gold > 0;}
	}
	public int evidenceDiplomacy = 0;
	public bool isEvidenceDiplomacy {
		get {return evidenceDiplomacy > 0;}
	}
	public int evidenceCombat = 0;
	public bool isEvidenceCombat {
		get {return evidenceCombat > 0;}
	}
	public int evidenceMagic = 0;
	public bool isEvidenceMagic {
		get {return evidenceMagic > 0;}
	}
	public int leadDiplomacy = 0;
	public bool isLeadDiplomacy {
		get {return leadDiplomacy > 0;}
	}
	public int leadCombat = 0;
	public bool isLeadCombat {
		get {return leadCombat > 0;}
	}
	public int leadMagic = 0;
	public bool isLeadMagic {
		get {return leadMagic > 0;}
	}
	public int victoryPoints = 0;

	/// <summary>
	/// Only Recalculate sets these flags, based on which evidence counts are above zero: combat
	/// maps to red, diplomacy to purple, magic to blue.
	/// </summary>
	public bool isRed {get; private set;}
	public bool isPurple {get; private set;}
	public bool isBlue {get; private set;}
	public bool isBlueRed {get; private set;}
	public bool isBluePurple {get; private set;}
	public bool isPurpleRed {get; private set;}

	public AiMeta() {}

	public AiMeta(AiMeta ai) {
		// A null source leaves every field at its default and skips Recalculate, so all color
		// flags stay false.
		if (ai == null) {
			return;
		}

		this.reroll = ai.reroll;
		this.sword = ai.sword;
		this.shield = ai.shield;
		this.special = ai.special;
		this.sign = ai.sign;
		this.dodge = ai.dodge;
		this.diceForeach = ai.diceForeach;
		this.ignoreBeforeRoll = ai.ignoreBeforeRoll;
		this.beforeRoll = ai.beforeRoll;
		this.once = ai.once;
		this.diceSelect = ai.diceSelect;
		this.preventWound = ai.preventWound;
		this.woundSelect = ai.woundSelect;
		this.regularWound = ai.regularWound;
		this.severeWound = ai.severeWound;
		this.chargePriority = ai.chargePriority;
		this.gold = ai.gold;
		this.evidenceDiplomacy = ai.evidenceDiplomacy;
		this.evidenceCombat = ai.evidenceCombat;
		this.evidenceMagic = ai.evidenceMagic;
		this.leadDiplomacy = ai.leadDiplomacy;
		this.leadCombat = ai.leadCombat;
		this.leadMagic = ai.leadMagic;
		this.victoryPoints = ai.victoryPoints;

		// Needed because the color flags have private setters and are not copied above.
		this.Recalculate();
	}

	public static AiMeta Create(Hashtable json) {
		// A null table gives a null result rather than an empty instance.
		if (json == null) {
			return null;
		}

		AiMeta ai = new AiMeta();

		// Each key is optional; a missing or null entry keeps the field default. Numeric entries
		// are unboxed with (int), so they must hold boxed int values or the cast throws
		// InvalidCastException. Several keys differ from the field names, such as "wound" for
		// regularWound and "prevent_wound" for preventWound.
		if(json["reroll"] != null) ai.reroll = EnumUtils.Parse<ReRoll>((string)json["reroll"]).Value;
		if(json["sword"] != null) ai.sword = (int)json["sword"];
		if(json["shield"] != null) ai.shield = (int)json["shield"];
		if(json["special"] != null) ai.special = (int)json["special"];
		if(json["sign"] != null) ai.sign = (int)json["sign"];
		if(json["dodge"] != null) ai.dodge = (int)json["dodge"];
		if(json["foreach"] != null) ai.diceForeach = (string)json["foreach"];
		if(json["ignoreBeforeRoll"] != null) ai.ignoreBeforeRoll = (bool)json["ignoreBeforeRoll"];
		if(json["beforeRoll"] != null) ai.beforeRoll = (bool)json["beforeRoll"];
		if(json["once"] != null) ai.once = (bool)json["once"];
		if(json["diceSelect"] != null) ai.diceSelect = (bool)json["diceSelect"];
		if(json["prevent_wound"] != null) ai.preventWound = (bool)json["prevent_wound"];
		if(json["woundSelect"] != null) ai.woundSelect = (bool)json["woundSelect"];
		if(json["wound"] != null) ai.regularWound = (int)json["wound"];
		if(json["severe_wound"] != null) ai.severeWound = (int)json["severe_wound"];
		if(json["chargePriority"] != null) ai.chargePriority = (int)json["chargePriority"];

		// Resource and lead keys are capitalized, unlike the dice keys above.
		if(json["Gold"] != null) ai.gold = (int)json["Gold"];
		if(json["EvidenceMagic"] != null) ai.evidenceMagic = (int)json["EvidenceMagic"];
		if(json["EvidenceDiplomacy"] != null) ai.evidenceDiplomacy = (int)json["EvidenceDiplomacy"];
		if(json["EvidenceCombat"] != null) ai.evidenceCombat = (int)json["EvidenceCombat"];

		if(json["LeadMagic"] != null) ai.leadMagic = (int)json["LeadMagic"];
		if(json["LeadDiplomacy"] != null) ai.leadDiplomacy = (int)json["LeadDiplomacy"];
		if(json["LeadCombat"] != null) ai.leadCombat = (int)json["LeadCombat"];
		if(json["victoryPoints"] != null) ai.victoryPoints = (int)json["victoryPoints"];

		ai.Recalculate();

		return ai;
	}

	/// <summary>
	/// At most one flag comes out true, covering each case where one or two evidence counts are
	/// positive. Example: evidenceCombat 2, evidenceDiplomacy 0, evidenceMagic 1 gives only
	/// isBlueRed. With none or all three positive, every flag is false.
	/// </summary>
	void Recalculate() {
		this.isRed = this.isEvidenceCombat && !this.isEvidenceDiplomacy && !this.isEvidenceMagic;
		this.isPurple = !this.isEvidenceCombat && this.isEvidenceDiplomacy && !this.isEvidenceMagic;
		this.isBlue = !this.isEvidenceCombat && !this.isEvidenceDiplomacy && this.isEvidenceMagic;
		this.isBlueRed = this.isEvidenceCombat && !this.isEvidenceDiplomacy && this.isEvidenceMagic;
		this.isBluePurple = !this.isEvidenceCombat && this.isEvidenceDiplomacy && this.isEvidenceMagic;
		this.isPurpleRed = this.isEvidenceCombat && this.isEvidenceDiplomacy && !this.isEvidenceMagic;
	}
}
