using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This should be triggered from SELECT type of command.
// For example Bless, it should use a command which trigger task with SELECT_LEAD_BLESS
// with this LEAD. On the other side the card need to be drawn passively without
// stopping the flow.
internal class SelectLeadsCommand : ModedCommand
{
	private string titleKey;
	// Required parameters
	private LeadModel lead;

	private bool randomLead;
	private bool fromCity;

	// Optionals parameters
	private int anyLead;

	private Command magic;
	private Command diplomacy;
	private Command combat;


	private Character chSrc;
	private Character chDst;
	private bool testSrc;

	public SelectLeadsCommand(LeadModel lead, bool fromCity, Command next = null,
		string characterNameSrc = null, string characterNameDst = null, 
		bool testSrc = false, bool randomLead = false, int anyLead = 0, string titleKey = null)
	{
		this.lead = lead;
		this.next = next;
		this.fromCity = fromCity;
		this.anyLead = anyLead;
		this.randomLead = randomLead;
		this.titleKey = titleKey;

		// Either name may be null; whatever GetCharacter returns for it is stored, and the two are
		// later compared by reference to decide whether a transfer happens.
		chSrc = GameStateController.Get.GetCharacter(characterNameSrc);
		chDst = GameStateController.Get.GetCharacter(characterNameDst);
		this.testSrc = testSrc;
	}	

	/// <summary>
	/// Commands are built innermost first, so the returned chain runs the source change, then the
	/// inverse on the destination, then the original next.
	/// </summary>
	private Command getCommand(LeadModel lead, Command next)
	{
		// A different destination receives the inverse of the lead, making this a transfer; when
		// both are the same character only the source change is applied.
		if (chSrc != chDst)
		{
			next = new ResourceCommand(ResourceSet.create(lead.Invers, chDst), next, true);
		}
		// With testSrc set, the source is not changed and only the destination side (if any) is
		// queued.
		if (!testSrc)
		{
			next = new ResourceCommand(ResourceSet.create(lead, chSrc), next, true);
		}
		return next;
	}

	private Command getMagicCommand(int value, Command next)
	{
		if (chSrc != chDst)
		{
			next = new ResourceCommand(new MagicLeadResource(-value, chDst), next, true);
		}
		if (!testSrc)
		{
			next = new ResourceCommand(new MagicLeadResource(value, chSrc), next, true);
		}
		return next;
	}

	private Command getDiplomacyCommand(int value, Command next)
	{
		if (chSrc != chDst)
		{
			next = new ResourceCommand(new DiplomacyLeadResource(-value, chDst), next, true);
		}
		if (!testSrc)
		{
			next = new ResourceCommand(new DiplomacyLeadResource(value, chSrc), next, true);
		}
		return next;
	}

	private Command getCombatCommand(int value, Command next)
	{
		if (chSrc != chDst)
		{
			next = new ResourceCommand(new CombatLeadResource(-value, chDst), next, true);
		}
		if (!testSrc)
		{
			next = new ResourceCommand(new CombatLeadResource(value, chSrc), next, true);
		}
		return next;
	}

    private delegate bool leadOperationDelegate(int index, int value);
	
	/// <summary>
	/// Fills magic, diplomacy and combat with ready-made chains; a null field means that lead type
	/// is not offered. It also rewrites the lead values in place.
	/// </summary>
	private void initLeadCommands()
	{
		// don't allow -xLead in any type.
		if (chSrc.lead.diplomacyLead + lead.diplomacyLead < 0)
		{
			// Each lead type is clamped on its own, so a loss bigger than what the character holds
			// becomes no change at all rather than a partial loss.
			lead.diplomacyLead = 0;
		}

		if (chSrc.lead.combatLead + lead.combatLead < 0)
		{
			lead.combatLead = 0;
		}

		if (chSrc.lead.magicLead + lead.magicLead < 0)
		{
			lead.magicLead = 0;
		}

		if (anyLead != 0)
		{
			// if anyLead! = 0

			LeadModel characterLead = chSrc.lead;
			if (randomLead)
			{
				// generate rnd lead
				bool testSrcOperationIsRemove = anyLead < 0;
				int testSrcOperationTimes = Mathf.Abs(anyLead);

				// ratio can't get subtracled it always need to be added.
				lead.magicEvidenceRatio = characterLead.magicEvidenceRatio;
				lead.diplomacyEvidenceRatio = characterLead.diplomacyEvidenceRatio;
				lead.combatEvidenceRatio = characterLead.combatEvidenceRatio;

				// When the loss is at least everything the character holds, each lead is set to
				// the negated current value, which brings all of them to zero with no random pick.
				if (testSrcOperationIsRemove && characterLead.leadSum() <= testSrcOperationTimes)
				{
					lead.magicLead = -characterLead.magicLead ;
					lead.diplomacyLead = -characterLead.diplomacyLead;
					lead.combatLead = -characterLead.combatLead;
				}
				else
				{
					// the one positive or negative value
					int value = !testSrcOperationIsRemove ? 1 : -1;

					// Each entry tries to move one point on one lead type. A type that would go
					// below zero removes itself from the list, so the loop stops once no type can
					// take the change.
					List<leadOperationDelegate> leadOperation = new List<leadOperationDelegate>();
					leadOperation.Add((int index, int val) => {
						// The check uses the character's current lead plus the amount already
						// gathered in lead, so each step sees the earlier ones.
						if (characterLead.magicLead + lead.magicLead + val < 0)
						{
							leadOperation.RemoveAt(index);
							return false;
						}
						else
						{
							lead.magicLead += val;
							return true;
						}
					});
					leadOperation.Add((int index, int val) => {
						if (characterLead.combatLead + lead.combatLead + val < 0)
						{
							leadOperation.RemoveAt(index);
							return false;
						}
						else
						{
							lead.combatLead += val;
							return true;
						}
					});
					leadOperation.Add((int index, int val) => {
						if (characterLead.diplomacyLead + lead.diplomacyLead + val < 0)
						{
							leadOperation.RemoveAt(index);
							return false;
						}
						else
						{
							lead.diplomacyLead += val;
							return true;
						}
					});
					// The counter only advances on a successful step; failed picks just shrink the
					// list, which is what ends the loop when every type runs out.
					for (int i = 0; i < testSrcOperationTimes && leadOperation.Count > 0;)
					{
						int index = UnityEngine.Random.Range(0, leadOperation.Count);
						if (leadOperation[index](index, value))
						{
							// actual operataion was successfully done.
							i++;
						}
					}
				}
				// The random lead becomes one combined command, so no choice is offered and all
				// three fields stay null.
				next = getCommand(lead, next);
			}
			else
			{
				// anyLead != 0 && no random lead
				// 1. make sure each magic, diplomacy, combat lead is available to use.

				if (anyLead > 0 || characterLead.magicLead >= Math.Abs(anyLead))
				{
					this.magic = anyLead == 0 ? null : getMagicCommand(anyLead, next);
				}

				if (anyLead > 0 || characterLead.diplomacyLead >= Math.Abs(anyLead))
				{
					this.diplomacy = anyLead == 0 ? null : getDiplomacyCommand(anyLead, next);
				}

				if (anyLead > 0 || characterLead.combatLead >= Math.Abs(anyLead))
				{
					this.combat = anyLead == 0 ? null : getCombatCommand(anyLead, next);
				}
			}
		}
		else
		{
			// Only types with a nonzero amount become options.
			this.magic = lead.magicLead == 0 ? null : getMagicCommand(lead.magicLead, next);
			this.diplomacy = lead.diplomacyLead == 0 ? null : getDiplomacyCommand(lead.diplomacyLead, next);
			this.combat = lead.combatLead == 0 ? null : getCombatCommand(lead.combatLead, next);
		}

	}

	public override Command executeInteractive()
	{		
		initLeadCommands();

		// With a single option it runs directly, and with none the flow goes on to next, so the
		// player only gets a prompt when there are at least two.
		if (magic == null && diplomacy == null && combat == null) 
		{
			return next;
		}

		if (magic != null && diplomacy == null && combat == null) 
		{
			return magic;
		}

		if (magic == null && diplomacy != null && combat == null) 
		{
			return diplomacy;
		}

		if (magic == null && diplomacy == null && combat != null) 
		{
			return combat;
		}

		// When you have more than one option - ask to select lead type
		return new NotificationCommand(NotificationSystem.MessageFactory
			                               .createMsgChooseLeadType(fromCity, lead.leadSum() < 0 || anyLead < 0,titleKey)
			, magic, diplomacy, combat);
	}

	public override Command executePassive()
	{
		// Same selection as in interactive mode, except that with several options the character's
		// AI picks instead of the player.
		initLeadCommands();

		// This actually will never happen in the game. This is optimization to avoid AI calculation.
		if (magic == null && diplomacy == null && combat == null) {
			return next;
		}

		// This actually will never happen in the game. This is optimization to avoid AI calculation.
		if (magic != null && diplomacy == null && combat == null) {
			return magic;
		}

		// This actually will never happen in the game. This is optimization to avoid AI calculation.
		if (magic == null && diplomacy != null && combat == null) {
			return diplomacy;
		}

		// This actually will never happen in the game. This is optimization to avoid AI calculation.
		if (magic == null && diplomacy == null && combat != null) {
			return combat;
		}

		CharacterAI ai = chSrc.getAI();
		return ai.pickLead(lead.leadSum() < 0 || anyLead < 0, magic, diplomacy, combat);
	}
	
	public new static Command create(Hashtable json, Command success, Command fail)
	{
		return new CommandDelegateCommand(
			new CommandDelegate((Command command) => 
				{									
					Hashtable paramaters = (Hashtable)json["params"];
					LeadModel lead = new LeadModel();

					int anyLead = 0;
					// Random is on by default, so a plain "Lead" amount is spread at random unless
					// "random" is set to false.
					bool random = true;

					if (paramaters["DiplomacyLead"] != null)
					{
						lead.diplomacyLead = ResourceSet.getAmount(paramaters["DiplomacyLead"]);
					}

					if (paramaters["CombatLead"] != null)
					{
						lead.combatLead = ResourceSet.getAmount(paramaters["CombatLead"]);
					}

					if (paramaters["MagicLead"] != null)
					{
						lead.magicLead = ResourceSet.getAmount(paramaters["MagicLead"]);
					}

					if (paramaters["Lead"] != null)
					{

						anyLead = ResourceSet.getAmount(paramaters["Lead"]);
					}

					if (paramaters["random"] != null)
					{						
						random = (bool)paramaters["random"];
					}

					// src 
					string strSrc = null;
					if (paramaters["characterSrc"] != null)
					{						
						strSrc = (string)paramaters["characterSrc"];
					}

					// dst
					string strDst = null;
					if (paramaters["characterDst"] != null)
					{						
						strDst = (string)paramaters["characterDst"];
					}

					// test src
					bool testSrc = false;
					if (paramaters["testSrc"] != null)
					{						
						testSrc = (bool)paramaters["testSrc"];
					}

					// title key
					string titleKey = null; 
					if (paramaters["titleKey"] != null)
					{
						titleKey = (string)paramaters["titleKey"];
					}
					else if (paramaters["title"] != null)
					{
						// A localized "title" is used only when no "titleKey" is given.
						titleKey = CardFactory.Get.parseLocalizedValue((Hashtable)paramaters["title"], true);
					}


					// The created command is passed as next, so the selection resumes the delegate
					// chain; fromCity is always false from script data.
					return new SelectLeadsCommand(lead, false, command, strSrc, strDst, testSrc, 
						                                random, anyLead, titleKey);
				}), 

			success);		
	}
}
