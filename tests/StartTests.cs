using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The start, the offline setup and a whole game of computer heroes, through the program as it runs.
public class StartTests
{
	const string FourComputers = "click Skip\nclick Offline\nclick Geralt/AI\nclick Triss/AI\nclick Yarpen/AI\nclick Dandelion/AI\n";

	[Fact]
	public void IntroOnTheFirstStartThenTheMenuAndQuit()
	{
		var data = GameProcess.NewDataFolder();
		var first = GameProcess.Run("look\nwait 8\nlook\nclick Skip\nwait 2\nlook\nclick Quit\n", data);
		Assert.Contains("Menu/Splash/Logo [sprite Splash-Logo]", first);
		Assert.Contains("Watch the introduction", first);
		Assert.Contains("Menu/MainMenu/Default/Offline/MenuOffline: Local game", first);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", first);
		var second = GameProcess.Run("wait 8\nlook\nclick Quit\n", data);
		Assert.DoesNotContain("Watch the introduction", second);
		Assert.Contains("Local game", second);
	}

	[Fact]
	public void StartIsRefusedWhenNoHeroPlays()
	{
		var output = GameProcess.Run("click Skip\nclick Offline\nclick Geralt/Off\nclick Triss/Off\nclick Yarpen/Off\nclick Dandelion/Off\nwait 1\nclick Start\nwait 2\nclick Back\nclick Quit\n");
		Assert.Contains("nothing to click: Start", output);
		Assert.DoesNotContain("GAME STATE INIT", output);
	}

	// Seed 3 once left a computer hero offered fast travel with nowhere to go.
	[Fact]
	public void ComputerHeroesPlayAGameToItsEnd()
	{
		// Play again is clicked the moment it shows, while the game-end panel opens; the second game is played to its end.
		var replay = string.Concat(Enumerable.Repeat("click Replay\n", 18));
		var output = GameProcess.Run(FourComputers + "click Goal1\nclick Start\n" + replay + "wait 600\nlook\nclick GameEnd(Clone)/Menu\nclick Quit\n", seed: "3");
		Assert.Contains("clicked Menu/GameEnd(Clone)/Replay\nWarning: GAME STATE INIT", output);
		Assert.Contains("OnGameOver", output);
		Assert.Contains("GameEnd(Clone)/questGoalLabel: Quest goal: 1", output);
		// The winner has completed the quest goal.
		Assert.Matches(@"GameEnd\(Clone\)/\w+/completedQuestsLabels: Quests completed: 1", output);
		// The heroes are listed in their rank order, the flag under the first to reach the quest goal.
		var points = Regex.Matches(output, @"victoryPointsLabels: Victory points: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToList();
		Assert.Equal(points.OrderByDescending(p => p), points);
		Assert.Matches(@"/(\w+)/completAsFirstFlag \[sprite Game-End-Flag-First\]\n.*/\1/victoryPointsLabels.*\n.*/\1/completedQuestsLabels: Quests completed: 1", output);
		Assert.Contains("clicked Menu/GameEnd(Clone)/Menu", output);
	}

	[Fact]
	public void InGameMenuTurnsAutoSaveOffAndExitsToTheMainMenu()
	{
		var output = GameProcess.Run(PlayTests.Start + "click GameMenu\nwait 1\nlook\nclick AutoSave\nclick Exit\nwait 3\nlook\nclick Quit\n");
		Assert.Contains("HUD/GameMenuOffline/AutoSave/Check [sprite Check]", output);
		Assert.Contains("clicked Game Root/HUD/GameMenuOffline/Exit", output);
		Assert.Contains("Menu/MainMenu/Default/Offline/MenuOffline: Local game", output);
		// With auto-save off, leaving the game drops its save: the main menu shows none.
		Assert.DoesNotContain("Saved: ", output);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", output);
	}
}
