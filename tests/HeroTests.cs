using System.Linq;
using Xunit;

// A human hero's turn flow, development and special action, as a person clicks them.
public class HeroTests
{
	const string Develop = "click Development\nwait 2\nclick cardButton\nwait 3\nclick Items/{0}\nwait 3\n";
	const string Special = "click Special\nwait 2\nclick Submit/Submit\nwait 8\nlook\n";
	const string EndTurn = "click HudMessage(Clone)/Button\nwait 3\nclick HudMessage(Clone)/Button\nwait 8\n";

	static string Last(string o) => o.Substring(o.LastIndexOf("--- look ---"));

	static string Move(string to) => $"click Move\nwait 1\nclick {to}\nwait 1\nclick Confirm\nwait 5\n";

	// An offline game with these heroes human (or "Geralt=AI"), the others off. A game in play doesn't quit: the run is stopped.
	static string Play(string humans, string lines, string seed = "1")
	{
		var s = "click Skip\nclick Offline\n";
		foreach (var h in new[] { "Geralt", "Triss", "Yarpen", "Dandelion" }) s += $"click {h}/{(humans.Contains(h + "=AI") ? "AI" : humans.Contains(h) ? "Human" : "Off")}\n";
		try { return GameProcess.Run(s + "click Goal1\nclick Start\nwait 2\n" + lines, timeoutSeconds: 30, seed: seed); }
		catch (System.TimeoutException e) { return e.Message; }
	}

	// Triss moves and develops; Dandelion performs, moves and faces a foul fate; then Triss plays turn 2, with two actions.
	[Fact]
	public void TwoActionsThenTheNextHumanHeroPlaysAndTheTurnCounts()
	{
		var o = Play("Triss Dandelion", "click Items/QMC_2\nwait 2\n" + Move("Novigrad") + string.Format(Develop, "XPTC_6") + EndTurn
			+ "click Items/QDC_3\nwait 2\n" + Special.Replace("look\n", "") + Move("Carreras") + "click HudMessage(Clone)/Button\nclick Items/BFC_35\nwait 3\nclick Confirmation/Confirm\nwait 3\n"
			+ "click Submit/Submit\nwait 2\nclick Actions/Investigation\nwait 1\nclick Investigation/place/Confirm\nwait 3\nclick HudMessage(Clone)/Button\nwait 8\nlook\nclick GameMenu\nclick Exit\nwait 3\nclick Quit\n");
		Assert.Contains("clicked Game Root/CardView/Scroll/Items/QDC_3", o);
		Assert.Contains("HUD/Panel/Turn: 2", o);
		Assert.Contains("Hand/avatart/avatarName: Triss", o);
		Assert.Contains("labelNormal: Actions left this turn: 2", o);
	}

	// In an AI turn the speed button shows the speed; its panel sets another.
	[Fact]
	public void AiSpeedIsChosenInAnAiTurn()
	{
		var o = Play("Geralt=AI", "wait 1\nclick AISpeed\nclick Speed3\nwait 1\nlook\n");
		Assert.Contains("HUD/Panel/AISpeed/Label: 5x", Last(o));
	}

	// Each special, labelled on the hand: a potion or spell gains a charge, Yarpen's team is used (Trader: gold for leads), Dandelion gains 2 gold.
	[Fact]
	public void EachHeroesSpecialActionDoesItsWork()
	{
		var runs = new[]
		{
			("Geralt", "1", "click Items/QCC_1\nwait 2\n" + string.Format(Develop, "XPGC_12"), new[] { "Alchemy", "XPGC_12/ChargeLabel: 2" }),
			("Triss", "1", "click Items/QMC_2\nwait 2\n" + string.Format(Develop, "XPTC_6"), new[] { "Spellcraft", "XPTC_6/ChargeLabel: 2" }),
			("Yarpen", "8", "click cardButton\nwait 3\nclick Items/QDC_1\nwait 2\n" + string.Format(Develop, "XPYC_3") + "click Items/XPYTC_4\nwait 3\nclick Items/XPYTC_4\nwait 3\nclick Items/XPYTC_1\nwait 3\n",
				new[] { "Command", "Hand/goldLabel: 0", "Hand/combatLeadLabel: 1", "Hand/diplomacyLeadLabel: 1" }),
			("Dandelion", "1", "click Items/QDC_3\nwait 2\n", new[] { "Perform", "Hand/goldLabel: 3" }),
		};
		var outs = runs.AsParallel().AsOrdered().Select(r => Play(r.Item1, r.Item3 + Special, r.Item2)).ToArray();
		for (int i = 0; i < runs.Length; i++)
		{
			var look = Last(outs[i]);
			Assert.Contains("Hand/Actions/Special/ActionButtonSpecial: " + runs[i].Item4[0], look);
			foreach (var s in runs[i].Item4.Skip(1)) Assert.Contains(s, look);
		}
	}

	// After Triss's turn the carousel shows Yarpen's turn, the others in turn order (Dandelion, then Triss with
	// her support quest) and none for Geralt (off); hovering Triss's element shows her standing.
	[Fact]
	public void CarouselFollowsTheTurn()
	{
		var o = Play("Triss Yarpen Dandelion", "click Items/QMC_3\nwait 2\n" + string.Format(Develop, "XPTC_6") + Special.Replace("look\n", "") + EndTurn
			+ "hover Others/Triss\nlook\nclick GameMenu\nclick Exit\nwait 3\nclick Quit\n");
		Assert.Matches(@"Current/Yarpen/victoryPoints: 0\n.*\n.*Others/Dandelion/victoryPoints: 0\n.*\n.*Others/Triss/supportQuestLabelParent/supportQuestLabel: Oxenfurt\n", o);
		foreach (var s in new[] { "Current/Triss", "Geralt/victoryPoints" }) Assert.DoesNotContain(s, Last(o));
		Assert.Contains("Tooltip/body: Victory points: 0\\nQuests completed: 0\\nSupport quest: Oxenfurt [Location]", o);
	}
}
