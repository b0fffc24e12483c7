/*
 * Holds magic, diplomacy and combat lead amounts and splits each into whole evidence plus leftover
 * lead using a per-type ratio. When isCharacter is set, leads are clamped at zero, and a change
 * fires the lead and evidence events with true for a rise and false for a fall of the derived
 * values. Without isCharacter, values are stored as given, negatives included, and no event fires.
 */
using UnityEngine;
using System;

[System.Serializable][SerializeAll]
public class LeadModel
{
	private int _magicLead;
	private int _diplomacyLead;
	private int _combatLead;

	public int magicEvidenceRatio;
	public int diplomacyEvidenceRatio;
	public int combatEvidenceRatio;

	public LeadModel()
	{
	}

	/// <summary>
	/// Copying goes through the property setters, and isCharacter is not copied, so the copy keeps
	/// it false and stores the values unclamped without firing events. The ratios are copied after
	/// the leads.
	/// </summary>
	public LeadModel(LeadModel model)
	{
		if(model == null)
			return;
		
		magicLead = model.magicLead;
		diplomacyLead = model.diplomacyLead;
		combatLead = model.combatLead;

		magicEvidenceRatio = model.magicEvidenceRatio;
		diplomacyEvidenceRatio = model.diplomacyEvidenceRatio;
		combatEvidenceRatio = model.combatEvidenceRatio;
	}
	
	public event Action<bool> onCombatLeadChanged;
	public event Action<bool> onMagicLeadChanged;
	public event Action<bool> onDiplomacyLeadChanged;

	public event Action<bool> onCombatEvidenceChanged;
	public event Action<bool> onMagicEvidenceChanged;
	public event Action<bool> onDiplomacyEvidenceChanged;

    public int magicLead{
		get { return _magicLead; }
		set
		{
			// Example for a character with ratio 3: moving the lead from 4 to 6 takes the leftover
			// from 1 to 0 and the evidence from 1 to 2, so onMagicLeadChanged(false) and
			// onMagicEvidenceChanged(true) fire.
			int tmpValue = isCharacter ? Mathf.Max(0, value) : value;
			if(_magicLead != tmpValue && isCharacter)
			{
				int prevLead = recalculatedMagicLead;
				int prevEvidence = recalculatedMagicEvidence;

				_magicLead = tmpValue;

				int currentLead = recalculatedMagicLead;
				int currentEvidence = recalculatedMagicEvidence;

				if(prevLead != currentLead &&
				   onMagicLeadChanged != null)
					onMagicLeadChanged(prevLead < currentLead);
				
				if(prevEvidence != currentEvidence &&
				   onMagicEvidenceChanged != null)
					onMagicEvidenceChanged(prevEvidence < currentEvidence);
			}
			else
			{
				_magicLead = tmpValue;
			}
		}
	}
    public int diplomacyLead{
		get { return _diplomacyLead; }
		set
		{
			int tmpValue = isCharacter ? Mathf.Max(0, value) : value;
			if(_diplomacyLead != tmpValue && isCharacter)
			{
				int prevLead = this.recalculatedDiplomacyLead;
				int prevEvidence = this.recalculatedDiplomacyEvidence;

				_diplomacyLead = tmpValue;

				int currentLead = recalculatedDiplomacyLead;
				int currentEvidence = recalculatedDiplomacyEvidence;
				
				if(prevLead != currentLead &&
				   onDiplomacyLeadChanged != null)
					onDiplomacyLeadChanged(prevLead < currentLead);
				
				if(prevEvidence != currentEvidence &&
				   onDiplomacyEvidenceChanged != null)
					onDiplomacyEvidenceChanged(prevEvidence < currentEvidence);
			}
			else
			{
				_diplomacyLead = tmpValue;
			}
		}
	}
    public int combatLead{
		get { return _combatLead; }
		set
		{
			int tmpValue = isCharacter ? Mathf.Max(0, value) : value;
			if(_combatLead != tmpValue && isCharacter)
			{
				int prevLead = this.recalculatedCombatLead;
				int prevEvidence = this.recalculatedCombatEvidence;

				_combatLead = tmpValue;

				int currentLead = recalculatedCombatLead;
				int currentEvidence = recalculatedCombatEvidence;
				
				if(prevLead != currentLead &&
				   onCombatLeadChanged != null)
					onCombatLeadChanged(prevLead < currentLead);
				
				if(prevEvidence != currentEvidence &&
				   onCombatEvidenceChanged != null)
					onCombatEvidenceChanged(prevEvidence < currentEvidence);
			}
			else
			{
				_combatLead = tmpValue;
			}
		}
	}

	public bool isCharacter
	{
		get; set;
	}

	/// <summary>
	/// isCharacter is set before the leads are zeroed, so a character's reset goes through the
	/// clamping and event path.
	/// </summary>
	public void Reset(bool isCharacter = false)
	{
		this.isCharacter = isCharacter;
		magicLead = 0;
		diplomacyLead = 0;
		combatLead = 0;
	}

	/// <summary>
	/// Returns a new model with negated leads. As a non-character it keeps the negative values, and
	/// its ratios stay zero.
	/// </summary>
	public LeadModel Invers
	{
		get {
			LeadModel invers = new LeadModel();
			invers.magicLead = -magicLead;
			invers.diplomacyLead = -diplomacyLead;
			invers.combatLead = -combatLead;
			return invers;
		}
	}

	public int recalculatedMagicLead
	{
		get
		{
			// A zero ratio counts all lead as leftover and gives zero evidence. Otherwise integer
			// division and remainder split the lead: 7 with ratio 3 gives evidence 2 and leftover
			// 1.
			return magicEvidenceRatio != 0 ? magicLead % magicEvidenceRatio : magicLead;
		}
	}
	public int recalculatedMagicEvidence
	{
		get
		{
			return magicEvidenceRatio != 0 ? magicLead / magicEvidenceRatio : 0;
		}
		set
		{
			// Setting evidence keeps the current leftover: with ratio 3 and lead 7, setting
			// evidence to 5 makes the lead 5*3+1 = 16.
			magicLead = value * magicEvidenceRatio  + recalculatedMagicLead;
		}
	}
	public int recalculatedDiplomacyLead
	{
		get
		{
			return diplomacyEvidenceRatio != 0 ? diplomacyLead % diplomacyEvidenceRatio : diplomacyLead;
		}
	}
	public int recalculatedDiplomacyEvidence
	{
		get
		{
			return diplomacyEvidenceRatio != 0 ? diplomacyLead / diplomacyEvidenceRatio : 0;
		}
		set
		{
			diplomacyLead = value * diplomacyEvidenceRatio  + recalculatedDiplomacyLead;
		}
	}
	public int recalculatedCombatLead
	{
		get
		{
			return combatEvidenceRatio != 0 ? combatLead % combatEvidenceRatio : combatLead;
		}
	}
	public int recalculatedCombatEvidence
	{
		get
		{
			return combatEvidenceRatio != 0 ? combatLead / combatEvidenceRatio : 0;
		}
		set
		{
			combatLead = value * combatEvidenceRatio  + recalculatedCombatLead;
		}
	}

	public int leadSum(){
		return combatLead + diplomacyLead + magicLead;
	}
}
