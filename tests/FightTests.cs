using Xunit;

// A human hero's fights (roll panel, rerolls, wounds) and rest.
public class FightTests
{
	const string Start = PlayTests.Start + "click Items/QCC_1\nwait 2\nclick Show\n";
	const string Draw = "click Deck\nclick Items/{0}\nclick Card\nclick Items/{1}\nclick Draw\nwait 2\nclick CardView/Scroll/Items/{1}\nwait 3\n";
	const string Roll = "click DiceController\nwait 8\n";
	static readonly string Finish = PlayTests.Finish(false, look: false);

	static string Fight(string deck, string id) => string.Format(Draw, deck, id);

	static string[] Looks(string o) => o.Split("--- look ---");

	// The ghoul needs two swords; both dragged into the attack row win it: 1 VP, 1 gold and a gold per sword above.
	[Fact]
	public void FightIsWonByPlacingSwords()
	{
		var o = GameProcess.Run(Start + Fight("EnemySmall", "ESC_3") + Roll + "look\ndrag Sword Row1/Slot2\ndrag Sword Row1/Slot3\nwait 2\nlook\nclick HudMessage(Clone)/Button\nwait 5\nlook\n"
			+ "click Quest/SideQuest1\nwait 2\nclick cardButton\nwait 3\nclick Items/GFC_4\nwait 3\nclick Confirmation/Cancel\nwait 3\nlook\n" + Finish);
		var l = Looks(o);
		Assert.Contains("Success/Row1/Slot3/background [sprite SlotSword]", l[1]);
		Assert.Contains("Results/Grid/Sword/background [sprite DiceResultSword]", l[1]);
		Assert.Contains("Row1/header1/description: Success", l[2]);
		Assert.Contains("Hand/victoryPointsLabel: 1", l[3]);
		Assert.Contains("Hand/goldLabel: 4", l[3]);
		// The slain monster completes the quest's side quest when its row is clicked: a good fortune card and 2 VP.
		Assert.Contains("SideQuest1/Name: [Done] Slay a small monster", l[4]);
		Assert.Contains("Hand/victoryPointsLabel: 3", l[4]);
	}

	// A troll (a die blocked first) beats a roll of two swords: two wounds go on the chosen actions; resting removes both.
	[Fact]
	public void LostFightWoundsActionsAndRestHealsThem()
	{
		var o = GameProcess.Run(Start + Fight("EnemyBig", "EBC_1") + "click Die1\nwait 1\nlook\nwait 5\n" + Roll
			+ "drag Sword Row1/Slot2\ndrag Sword Row1/Slot3\ndrag Shield Row2/Slot2\nwait 2\nclick HudMessage(Clone)/Button\nwait 5\nlook\nclick Submit/Submit\nwait 2\n"
			+ "click Actions/Move\nclick Move/place/Confirm\nwait 2\nclick Actions/Development\nclick Development/place/Confirm\nwait 3\nlook\nclick Actions/Heal\nwait 2\nlook\nclick Submit/Submit\nwait 3\nlook\n" + Finish, seed: "2");
		var l = Looks(o);
		Assert.Contains("View/Title: Die blocked", l[1]);
		Assert.Contains("View/Title: You received 2[Wound]", l[2]);
		Assert.Contains("Actions/Move/wound [sprite Wound]", l[3]);
		Assert.Contains("Actions/Development/wound [sprite Wound]", l[3]);
		Assert.Contains("View/Title: Remove 2[Wound] or 1[WoundSevere]", l[4]);
		Assert.DoesNotContain("[sprite Wound]", l[5]);
		Assert.Contains("Actions/Heal/used [sprite Action-Used]", l[5]);
	}

	// PreventWound: Swallow, drunk before the throw, adds a shield (the roll has one) and prevents the two wounds of the lost attack.
	[Fact]
	public void PotionPreventsTheWoundsOfALostFight()
	{
		var o = GameProcess.Run(Start + Fight("Development", "XPGC_12") + Fight("EnemyBig", "EBC_1") + "click Die1\nwait 5\nclick items/XPGC_12\nwait 3\n" + Roll
			+ "drag Sword Row1/Slot2\ndrag Sword Row1/Slot3\ndrag Shield Row2/Slot2\ndrag Shield Row2/Slot3\nwait 2\nclick HudMessage(Clone)/Button\nwait 5\nlook\n" + Finish, seed: "2");
		var l = Looks(o)[1];
		Assert.Contains("XPGC_12/ChargeLabel: 0", l);
		Assert.Contains("labelNormal: Actions left this turn: 2", l);
		Assert.DoesNotContain("Wound", l);
	}

	// Dandelion's Gambler rerolls the roll's empty die (a universal one): the roll comes back without it.
	[Fact]
	public void GamblerRerollsTheEmptyDie()
	{
		var o = GameProcess.Run(PlayTests.Start.Replace("Geralt/Human", "Geralt/Off").Replace("Dandelion/Off", "Dandelion/Human") + "click Items/QDC_1\nwait 2\nclick Show\n" + Fight("Development", "XPDC_7") + Fight("EnemySmall", "ESC_5")
			+ Roll + "look\nclick items/XPDC_7\nwait 3\n" + Roll + "look\nclick GameMenu\nclick Exit\nwait 3\nclick Quit\n");
		var l = Looks(o);
		Assert.Contains("Grid/Empty/", l[1]);
		Assert.Contains("Grid/Dodge/", l[2]);
		Assert.DoesNotContain("Grid/Empty/", l[2]);
	}

	// Thunderbolt, drunk before the throw, adds its two swords to the troll roll (two rolled): three win the attack, so no wounds.
	[Fact]
	public void PotionAddsItsSidesToTheRoll()
	{
		var o = GameProcess.Run(Start + Fight("Development", "XPGC_8") + Fight("EnemyBig", "EBC_1") + "click Die1\nwait 5\nclick items/XPGC_8\nwait 3\n" + Roll
			+ "look\ndrag Sword Row1/Slot2\ndrag Sword Row1/Slot3\ndrag Sword Row1/Slot4\ndrag Shield Row2/Slot2\nwait 2\nlook\nclick HudMessage(Clone)/Button\nwait 5\nlook\n" + Finish, seed: "2");
		var l = Looks(o);
		Assert.Equal(4, l[1].Split("Grid/Sword/").Length - 1);
		Assert.Contains("XPGC_8/ChargeLabel: 0", l[1]);
		Assert.Contains("Row1/header1/description: Success", l[2]);
		Assert.Contains("labelNormal: Actions left this turn: 2", l[3]);
		Assert.DoesNotContain("Wound", l[3]);
	}
}
