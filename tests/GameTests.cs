using Xunit;

// A whole game: Geralt by hand against three computer heroes, quest goal 1 (J13-J21, J24).
public class GameTests
{
	const string Start = "click Skip|click Offline|click Geralt/Human|click Triss/AI|click Yarpen/AI|click Dandelion/AI|click Goal1|click Start|wait 2|";
	// Turn 1: quest, investigate, develop, a fight lost. Turn 2: Alchemy, move, fight.
	const string Turns12 = "click Items/QCC_1|wait 2|click Investigation|wait 2|click Combat|wait 3|click Items/TCC_2|wait 3|click Development|wait 2|click cardButton|wait 3|click Items/XPGC_9|wait 3|"
		+ "@|wait 5|click Items/ESC_2|wait 5|click DiceController|wait 8|drag Sword Row1/Slot2|wait 2|@|wait 5|@|wait 60|click Special|wait 2|click Submit/Submit|wait 8|look|"
		+ "click Move|wait 1|click Ellander|wait 1|click Confirm|wait 5|@|wait 5|click Items/ESC_2|wait 5|click DiceController|wait 8|click items/XPGC_9|wait 3|drag Sword Row1/Slot2|wait 2|@|wait 5|@|wait 60|";
	// Turn 3: move, investigate (a proof; Blood's lead chosen), delayed. Turn 4: fast travel, a wound, a fight won (the computer heroes have
	// cleared Vizima's region by then, so its Nekker is drawn through the debug panel).
	const string Turns34 = "click Move|wait 1|click Carreras|wait 1|click Confirm|wait 5|click Investigation|wait 2|click Combat|wait 3|click Items/TCC_3|wait 3|click Leads/Combat|wait 3|@|wait 5|click Items/BFC_5|wait 5|look|@|wait 60|"
		+ "click FastMove|wait 1|click Vizima|wait 1|click Confirm|wait 8|click cardButton|wait 3|click Items/BFC_11|wait 3|click Confirmation/Confirm|wait 3|click Submit/Submit|wait 2|click Actions/Development|click Development/place/Confirm|wait 5|look|"
		+ "@|wait 5|click Show|click Deck|click Items/EnemySmall|click Card|click Items/ESC_2|click Draw|wait 2|click CardView/Scroll/Items/ESC_2|wait 3|click DiceController|wait 8|drag Sword Row1/Slot2|drag Shield Row2/Slot2|wait 2|look|@|wait 5|@|wait 60|look|";
	// Turn 5: a move to Verden (2 gold) refused, rest, quest done, menu, quit.
	const string Turn5 = "click Move|wait 1|click Verden|click Confirm|click Move|wait 1|click Heal|wait 2|click Submit/Submit|wait 3|look|click Inventory/Quest|wait 1|click Items/QCC_1|wait 90|look|click GameEndMenu|wait 2|click Quit|";

	[Fact]
	public void GeraltPlaysEveryActionToTheGameEnd()
	{
		var o = GameProcess.Run((Start + Turns12 + Turns34 + Turn5).Replace("@", "click HudMessage(Clone)/Button").Replace('|', '\n'), timeoutSeconds: 60);
		var l = o.Split("--- look ---");
		Assert.Contains("XPGC_9/ChargeLabel: 2", l[1]);
		Assert.Contains("Hand/combatEvidenceLabel: 1", l[2]);
		Assert.Contains("delayedInfo/Panel/label: Delayed", l[2]);
		Assert.Contains("Hand/goldLabel: 0", l[3]);
		Assert.Contains("Actions/Development/wound [sprite Wound]", l[3]);
		Assert.Contains("Row2/header1/description: Success", l[4]);
		Assert.Contains("HUD/Panel/Turn: 5", l[5]);
		Assert.Contains("Hand/goldLabel: 1", l[5]);
		Assert.DoesNotContain("Delayed", l[5]);
		Assert.Contains("clicked Regions/DuenCanell/Verden\nnothing to click: Confirm", o);
		Assert.Contains("Actions/Heal/used [sprite Action-Used]", l[6]);
		Assert.DoesNotContain("[sprite Wound]", l[6]);
		Assert.Contains("Geralt/completedQuestsLabels: Quests completed: 1", l[7]);
		Assert.Contains("Geralt/victoryPointsLabels: Victory points: 10", l[7]);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", o);
	}
}
