using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using UnityEngine;
using Xunit;

// A human hero's play: quests, foul fate, card effects, the activity feed and the debug card draw.
public class PlayTests
{
	internal const string Start = "click Skip\nclick Offline\nclick Geralt/Human\nclick Triss/Off\nclick Yarpen/Off\nclick Dandelion/Off\nclick Goal1\nclick Start\nwait 2\n";
	const string OpenDeck = "click Deck\nclick Items/{0}\nclick Card\n";
	const string Draw = "click Items/{0}\nclick Draw\nclick CardView/Scroll/Items/{0}\nwait 2\n";

	// Draws the cards through the debug panel (opening it first when asked).
	static string Cards(bool show, string deck, params string[] ids)
	{
		var s = (show ? "click Show\n" : "") + string.Format(OpenDeck, deck);
		for (int i = 0; i < ids.Length; i++) s += (i > 0 ? "click Card\n" : "") + string.Format(Draw, ids[i]);
		return s;
	}

	// Geralt completes his quest at Vizima, which ends the game (the end panel looked at when asked); then back to the menu and quit.
	internal static string Finish(bool show, bool look = true) => Cards(show, "TrailCombat", "TCC_1", "TCC_2") + "click Inventory/Quest\nwait 1\nclick Items/QCC_1\nwait 12\n" + (look ? "look\n" : "") + "click GameEndMenu\nclick Quit\n";

	// Geralt takes a quest, gains its evidence and completes it for its victory points.
	[Fact]
	public void QuestIsChosenAndCompletedForVictoryPoints()
	{
		var o = GameProcess.Run(Start + "click Items/QCC_1\nwait 2\nlook\n" + Finish(true));
		Assert.Contains("Inventory/Quest/Name: Go to Vizima", o);
		Assert.Contains("Quest/SideQuest2/Name: Gather 3 gold", o);
		Assert.Contains("Quest/supportQuests/Name: Help at Vizima", o);
		Assert.Contains("Geralt/victoryPointsLabels: Victory points: 8", o);
		Assert.Contains("Geralt/completedQuestsLabels: Quests completed: 1", o);
	}

	// Every card of every deck parses, and every step its tasks name (nested and fail steps too) is a command the factory builds.
	[Fact]
	public void EveryCardOfEveryDeckParsesAndNamesKnownSteps()
	{
		if (GameStateController.Get == null)
		{
			var go = new GameObject("GameState");
			go.SetActive(false);
			var game = go.AddComponent<GameStateController>();
			foreach (var f in typeof(GameStateController).GetFields())
				if (f.FieldType == typeof(UIDeck)) f.SetValue(game, go.AddComponent<UIDeck>());
			go.SetActive(true);
		}
		var steps = new HashSet<string>();
		foreach (var file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Cards"), "*.json"))
		{
			Assert.NotEmpty(CardFactory.Get.createCards(Path.GetFileNameWithoutExtension(file)));
			Steps(JSON.JsonDecode(File.ReadAllText(file)), steps);
		}
		var asm = typeof(CardFactory).Assembly;
		var create = new[] { typeof(Hashtable), typeof(Command), typeof(Command) };
		foreach (var name in steps)
			Assert.True((asm.GetType(name + "Command") ?? asm.GetType(name))?.GetMethod("create", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly, null, create, null) != null, "unknown step " + name);
		Assert.True(steps.Count > 30);
	}

	static void Steps(object json, HashSet<string> steps)
	{
		if (json is Hashtable t)
		{
			if (t["step"] is string s) steps.Add(s);
			foreach (var v in t.Values) Steps(v, steps);
		}
		else if (json is ArrayList l) foreach (var v in l) Steps(v, steps);
	}

	// The feed lists the hero's moves, hovering an entry shows its card, and a filter keeps another hero's only.
	[Fact]
	public void ActivityFeedShowsCardsAndFiltersByHero()
	{
		var o = GameProcess.Run(Start.Replace("Triss/Off", "Triss/Human") + "click Items/QCC_1\nwait 2\nclick ActivityButton\nwait 1\nhover ActivityItem(Clone)_9.700016_0\nwait 1\nlook\nclick Filter/Triss\nwait 1\nlook\nclick ActivityButton\nclick GameMenu\nclick Exit\nwait 3\nclick Quit\n");
		var look = o.Substring(o.LastIndexOf("--- look ---"));
		Assert.Contains("Activity/CardViewer/QCC_1/Title: Beast of Wyzima", o.Substring(0, o.Length - look.Length));
		Assert.Contains("Activity/Panel/Filter/Geralt/Geralt: Geralt", look);
		Assert.DoesNotContain("ActivityItem", look);
	}

	// The debug panel lists the decks and a deck's cards, and draws the chosen card.
	[Fact]
	public void DebugPanelDrawsTheChosenCard()
	{
		var o = GameProcess.Run(Start + "click Items/QCC_1\nwait 2\nclick Show\nclick Deck\nlook\nclick Items/FateGood\nclick Card\nlook\nclick Items/GFC_1\nclick Draw\nwait 2\nlook\nclick CardView/Scroll/Items/GFC_1\nclick Confirmation/Confirm\nwait 2\n" + Finish(false));
		var looks = o.Split("--- look ---");
		Assert.Contains("Label: Golden Monster", looks[1]);
		Assert.Contains("Label: [GFC_1] Purse", looks[2]);
		Assert.Contains("CardView/Scroll/Items/GFC_1/Title: Purse", looks[3]);
	}

	// Fast travel pays its path's gold (Carreras, 1); a place the hero can't pay for (Ebbing, 2) is refused. The hero ends away from the quest: the run is stopped.
	[Fact]
	public void FastTravelPaysGoldAndRefusesWhatTheHeroCantPay()
	{
		string o;
		try { o = GameProcess.Run(Start + "click Items/QCC_1\nwait 2\nclick FastMove\nwait 1\nclick Ebbing\nclick Confirm\nclick Carreras\nclick Confirm\nwait 8\nlook\n", timeoutSeconds: 15); }
		catch (System.TimeoutException e) { o = e.Message; }
		Assert.Contains("Ebbing\nnothing to click: Confirm\nclicked Regions/Mahakam/Carreras\nclicked Game Root/MapSelectionInfo/MoveInfo(Clone)/Confirm", o);
		Assert.Contains("Hand/goldLabel: 0", o);
		Assert.Contains("Content: Fast travel draws a foul fate card.", o);
	}

	// A trap puts foul fate on the investigation, the hero draws again, and a blessing takes the foul fate off the action.
	[Fact]
	public void TrapAsksToDrawAgainAndFoulFateLeavesTheAction()
	{
		var o = GameProcess.Run(Start + "click Items/QCC_1\nwait 2\nclick Investigation\nwait 2\nclick Diplomacy\nwait 3\nclick Items/TDC_6\nwait 3\nclick Submit/Submit\nwait 3\nlook\nclick Confirmation/Confirm\nwait 3\nclick Items/TDC_1\nwait 3\n"
			+ Cards(true, "FateGood", "GFC_18") + "click Confirmation/Confirm\nwait 2\nclick Submit/Submit\nclick Actions/Investigation\nwait 2\nlook\n" + Finish(false), seed: "5");
		var looks = o.Split("--- look ---");
		Assert.Contains("Title: A trap! Draw another card?", looks[1]);
		Assert.Contains("Investigation/badFate [sprite BadFate]", looks[1]);
		Assert.Contains("clicked Game Root/CardView/Scroll/Items/TDC_1", o);
		Assert.DoesNotContain("badFate", looks[2]);
	}

	// An action under foul fate (Curse) is still used: Development develops, draws a foul fate card and loses its marker.
	[Fact]
	public void ActionUnderFoulFateIsUsedAndDrawsAFoulFateCard()
	{
		var o = GameProcess.Run(Start + "click Items/QCC_1\nwait 2\n" + Cards(true, "FateBad", "BFC_2") + "click Submit/Submit\nwait 2\nclick Development\nclick Development/place/Confirm\nwait 3\nclick Development\nwait 2\nclick cardButton\nwait 3\n"
			+ "click Items/XPGC_12\nwait 3\nclick cardButton\nwait 3\nlook\nclick Items/BFC_35\nwait 2\nclick Confirmation/Confirm\nwait 3\nclick Submit/Submit\nwait 2\nclick Actions/Move\nclick Move/place/Confirm\nwait 3\n" + Finish(false));
		var look = o.Split("--- look ---")[1];
		Assert.Contains("inventoryXP/items/XPGC_12/Title: Swallow", look);
		Assert.Contains("CardView/Scroll/Items/BFC_35/Title: Challenge", look);
		Assert.DoesNotContain("badFate", look);
	}

	// With 3 gold the side quest's row is used: the gold is paid and its victory points gained.
	[Fact]
	public void SideQuestIsCompletedFromItsRow()
	{
		var o = GameProcess.Run(Start + "click Items/QCC_1\nwait 2\n" + Cards(true, "FateGood", "GFC_1") + "click Confirmation/Confirm\nwait 2\nclick Quest/SideQuest2\nwait 5\nlook\n" + Finish(false));
		Assert.Contains("SideQuest2/Name: [Done] Gather 3 gold", o);
		Assert.Contains("Hand/victoryPointsLabel: 2", o);
		Assert.Contains("Hand/goldLabel: 0", o);
	}

	// Foul fate placed on the hero's region is moved to a neighbour, and the war track places an enemy.
	[Fact]
	public void FoulFateMovesAndTheWarTrackPlacesAnEnemy()
	{
		var o = GameProcess.Run(Start + "click Items/QCC_1\nwait 2\n" + Cards(true, "TrailMagic", "TMC_5") + Cards(false, "FateGood", "GFC_5") + Cards(false, "FateBad", "BFC_6")
			+ "wait 3\nclick ActivityButton\nwait 1\nlook\nclick ActivityButton\n" + Finish(false));
		foreach (var s in new[] { "Foul fate placed in [Wyzima]", "Enemy removed from [Wyzima]", "Foul fate removed from [Wyzima]", "Foul fate placed in [DuenCanell]", "The war track advanced", "Enemy placed in [Wyzima]" })
			Assert.Contains("Label: " + s, o);
	}

	// Triss, human, teleports to Vizima on her 2nd turn, acts there and completes Geralt's support quest: 2 VP to her, 1 to him.
	[Fact]
	public void SupportQuestIsCompletedByTheOtherHeroAtItsLocation()
	{
		System.Func<string, string> M = to => $"click Move\nwait 1\nclick {to}\nwait 1\nclick Confirm\nwait 5\n", D = c => $"click Development\nwait 2\nclick cardButton\nwait 3\nclick Items/{c}\nwait 3\n";
		const string End = "click HudMessage(Clone)/Button\nwait 3\nclick HudMessage(Clone)/Button\nwait 8\n";
		var o = GameProcess.Run(Start.Replace("Triss/Off", "Triss/Human") + "click Items/QCC_1\nwait 2\n" + Cards(true, "FateGood", "GFC_5") + M("Maribor") + D("XPGC_12") + End
			+ "click Items/QMC_2\nwait 2\n" + Cards(false, "Development", "XPTC_9") + M("Novigrad") + D("XPTC_6") + End + Cards(false, "FateGood", "GFC_5") + M("Vizima") + D("XPGC_8") + End
			+ "click items/XPTC_9\nwait 8\n" + D("XPTC_2") + "click Quest/supportQuests\nwait 5\nclick ActivityButton\nwait 1\nlook\nclick ActivityButton\nclick GameMenu\nclick Exit\nwait 3\nclick Quit\n");
		var look = o.Substring(o.LastIndexOf("--- look ---"));
		Assert.Contains("Hand/victoryPointsLabel: 2", look);
		Assert.Contains("Label: Completed a support quest: Help at Vizima", look);
		Assert.Contains("Label: Gained 1 VP", look);
	}
}
