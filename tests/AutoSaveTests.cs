using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// An offline game is saved at each turn's start, offered on the next start and resumed as it was.
public class AutoSaveTests
{
	[Fact]
	public void OfflineGameIsOfferedAndResumedOnTheNextStart()
	{
		var data = GameProcess.NewDataFolder();
		var played = RunThenEnd("click Skip\nclick Offline\nclick Geralt/AI\nclick Triss/AI\nclick Yarpen/AI\nclick Dandelion/AI\n" +
			"click Goal5\nclick Start\nwait 150\nlook\n", data);
		var turn = Value(played, "HUD/Panel/Turn");
		Assert.True(int.Parse(turn) >= 2, played);

		var looks = Looks(RunThenEnd("hover MainMenu/AutoSave\nlook\nclick Offline\nwait 1\nlook\nclick Resume\nwait 1\nlook\n", data));
		Assert.Matches(@"^Saved: \d{4}-\d\d-\d\d \d\d:\d\d$", Value(looks[0], "MainMenu/AutoSave/Label"));
		var screen = looks[1];
		Assert.Equal("Quest goal: 5", Value(screen, "GameResume(Clone)/QuestGoal"));
		Assert.Equal("Turn: " + turn, Value(screen, "GameResume(Clone)/Turn"));
		Assert.Equal(4, Standings(screen).Count(l => l.Contains("/goldLabel: ")));
		var game = looks[2];
		Assert.Equal(turn, Value(game, "HUD/Panel/Turn"));
		var hero = Value(game, "Hand/avatart/avatarName");
		Assert.Equal(Value(played, "Hand/avatart/avatarName"), hero);
		Assert.Equal(Value(screen, hero + "/goldLabel"), Value(game, "Hand/goldLabel"));
		Assert.Equal(Value(screen, hero + "/victoryPointsLabels"), "Victory points: " + Value(game, "Hand/victoryPointsLabel"));

		// The resumed game saved again at its first turn's start: every hero's standing came back into the game.
		var again = Looks(RunThenEnd("click Offline\nwait 1\nlook\n", data))[0];
		Assert.Equal(Standings(screen), Standings(again));
	}

	static string[] Looks(string output) => output.Split("--- look ---").Skip(1).Select(l => l.Split("--- end ---")[0]).ToArray();

	static string Value(string look, string path)
	{
		var line = look.Split('\n').First(l => l.Contains(path + ": "));
		return line.Substring(line.IndexOf(path + ": ") + path.Length + 2).Trim();
	}

	static string[] Standings(string look) =>
		look.Split('\n').Where(l => l.Contains("GameResume(Clone)/") && !l.Contains("/SavedOn")).ToArray();

	// Runs the game until it has printed its last look, then ends it as a closed window would. The input stays
	// open meanwhile, so the game waits for a next line and stands still.
	static string RunThenEnd(string lines, string data)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll"))
		{ RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
		start.Environment["STANDIN_PACE"] = "0";
		start.Environment["STANDIN_DATA"] = data;
		start.Environment["STANDIN_SEED"] = "1";
		start.Environment["STANDIN_LOBBIES"] = Path.Combine(data, "lobbies");
		using var process = Process.Start(start);
		process.StandardInput.Write(lines);
		process.StandardInput.Flush();
		int looks = lines.Split('\n').Count(l => l == "look");
		var output = new StringBuilder();
		var read = System.Threading.Tasks.Task.Run(() =>
		{
			for (string l; looks > 0 && (l = process.StandardOutput.ReadLine()) != null;)
				if (output.AppendLine(l) != null && l == "--- end ---") looks--;
		});
		bool done = read.Wait(120000);
		process.Kill(true);
		Assert.True(done && looks == 0, "the game ended before its last look:\n" + output);
		return output.ToString();
	}
}
