using Xunit;

// Geralt by hand against three computer heroes, quest goal 3, for three turns.
public class GameTests
{
	const string Start = "click Skip|click Offline|click Geralt/Human|click Triss/AI|click Yarpen/AI|click Dandelion/AI|click Goal3|click Start|wait 2|";
	// Turn 1: quest, investigate, develop, a fight lost. Turn 2: Alchemy, move, fight.
	const string Turns12 = "click Items/QCC_1|wait 2|click Investigation|wait 2|click Combat|wait 3|click Items/TCC_2|wait 3|click Development|wait 2|click cardButton|wait 3|click Items/XPGC_9|wait 3|"
		+ "@|wait 5|click Items/ESC_2|wait 5|click DiceController|wait 8|drag Sword Row1/Slot2|wait 2|@|wait 5|@|wait 60|click Special|wait 2|click Submit/Submit|wait 8|look|"
		+ "click Move|wait 1|click Ellander|wait 1|click Confirm|wait 5|@|wait 5|click Items/ESC_2|wait 5|click DiceController|wait 8|click items/XPGC_9|wait 3|drag Sword Row1/Slot2|wait 2|@|wait 5|@|wait 60|";
	// Turn 3: move, investigate (a proof; Blood's lead chosen), a fight won, then delayed by a foul fate card drawn through the debug panel; back to the menu.
	const string Turn3 = "click Move|wait 1|click Carreras|wait 1|click Confirm|wait 5|click Investigation|wait 2|click Combat|wait 3|click Items/TCC_3|wait 3|click Leads/Combat|wait 3|@|wait 5|click Items/EMC_3|wait 5|click DiceController|wait 8|"
		+ "drag Sword Row1/Slot2|drag Sword Row1/Slot3|drag Shield Row2/Slot2|drag Shield Row2/Slot3|wait 2|look|@|wait 5|click Show|click Deck|click Items/FateBad|click Card|click Items/BFC_5|click Draw|wait 2|click CardView/Scroll/Items/BFC_5|wait 5|look|click GameMenu|click Exit|wait 3|click Quit|";

	[Fact]
	public void GeraltPlaysHisTurnsAgainstComputerHeroes()
	{
		var o = GameProcess.Run((Start + Turns12 + Turn3).Replace("@", "click HudMessage(Clone)/Button").Replace('|', '\n'), timeoutSeconds: 60);
		var l = o.Split("--- look ---");
		Assert.Contains("XPGC_9/ChargeLabel: 2", l[1]);
		Assert.Contains("Row1/header1/description: Success", l[2]);
		Assert.Contains("Row2/header1/description: Success", l[2]);
		Assert.Contains("Hand/combatEvidenceLabel: 1", l[3]);
		Assert.Contains("delayedInfo/Panel/label: Delayed", l[3]);
		Assert.Contains("Hand/goldLabel: 2", l[3]);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", o);
	}
}
