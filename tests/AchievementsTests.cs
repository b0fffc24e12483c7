using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Achievements, statistics and the leaderboard as a played game earns them. The online service's
// stand-in keeps each user's stats and each leaderboard in a file of its folder (lines "tag \t id \t key \t value").
public class AchievementsTests
{
	const string List = "Menu/Achievements(Clone)/List/Grid/", Lead = "Menu/Leaderboards(Clone)/";
	const string Screens = "click Achievements\nwait 2\nlook\nclick Back\nwait 1\nclick Leaderboards\nwait 2\nlook\nclick Back\nwait 1\nclick Quit\n";

	// Human Geralt completes his quest (the debug panel draws the evidence), which ends a quest-goal-1 game.
	static readonly string Game = PlayTests.Start + "click Items/QCC_1\nwait 2\n" + PlayTests.Finish(true, look: false);

	// The user the service's stand-in signs in, as it names its stats file.
	static readonly string User = Regex.Replace(new[] { "STANDIN_USER", "USER" }.Select(Environment.GetEnvironmentVariable)
		.FirstOrDefault(u => !string.IsNullOrEmpty(u)) ?? "player", "[^A-Za-z0-9-]", "_");

	static string Service(string data, string file, string lines)
	{
		var path = Path.Combine(data, "lobbies", file);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, lines);
		return path;
	}

	[Fact]
	public void PlayedGameEarnsProgressAnUnlockAndAScoreKeptAcrossRestarts()
	{
		// Earlier play left 99 gold with the service, and another user's score.
		var data = GameProcess.NewDataFolder();
		var stats = Service(data, "stats/" + User, "S\t0\tGold\t99\n");
		Service(data, "users/77", "N\t0\tciri\t\n");
		Service(data, "lb/LEAD_MOST_VPS", "E\t77\tciri\t30\n");
		Assert.Contains("clicked Menu/GameEnd(Clone)/Menu", GameProcess.Run(Game, data));
		// The game's gold passes 100: the achievement is unlocked and sent with the counters.
		Assert.Contains("\tACH_WHERE_AM_I_GOING_TO_PUT_ALL_THIS\t", File.ReadAllText(stats));
		// Restarted after the service lost the stats: the same user's profile holds them and sends them again.
		File.Delete(stats);
		var o = GameProcess.Run(Screens, data);
		Assert.Contains("S\t0\tCompletedQuest\t1\n", File.ReadAllText(stats));
		Assert.Contains("Menu/Achievements(Clone)/Header: Unlocked 1 of 37", o);
		Assert.Contains(List + "Item-05/Icon [sprite ACH_WHERE_AM_I_GOING_TO_PUT_ALL_THIS]", o);
		Assert.DoesNotContain(List + "Item-05/ProgressBg", o);
		Assert.Contains(List + "Item-06/ProgressBg/Progress [sprite Achievement-Progress 20%]", o);
		Assert.Contains(List + "Item-01/Description: Complete 100 quests.\n" + List + "Item-01/ProgressBg [sprite Achievement-Progress-Bg]\n", o);
		Assert.Contains(List + "Item-01/ProgressBg/Progress [sprite Achievement-Progress 1%]", o);
		Assert.Contains(List + "Item-27/ProgressBg/Progress [sprite Achievement-Progress 10%]", o);
		Assert.Contains(Lead + "Board/Value: Most victory points", o);
		foreach (var (row, rank, name, score) in new[] { ("List/Grid/Item-000", "#1", "ciri", "30"), ("List/Grid/Item-001", "#2", User, "8"), ("Mine", "#2", User, "8") })
			Assert.Contains($"{Lead}{row}/Rank: {rank}\n{Lead}{row}/Avatar [texture blank-184]\n{Lead}{row}/Name: {name}\n{Lead}{row}/Score: {score}\n", o);
		// With the service out of reach, the last profile's encrypted prefs still hold it.
		Directory.Move(Path.Combine(data, "lobbies"), Path.Combine(data, "away"));
		File.WriteAllText(Path.Combine(data, "lobbies"), "");
		o = GameProcess.Run("click Achievements\nwait 2\nlook\nclick Back\nwait 1\nclick Quit\n", data);
		Assert.Contains("SignIn : onFailure", o);
		Assert.Contains("Menu/Achievements(Clone)/Header: Unlocked 1 of 37", o);
		// With the service back, another user who signs in starts from his own profile, not the last one's.
		File.Delete(Path.Combine(data, "lobbies"));
		Directory.Move(Path.Combine(data, "away"), Path.Combine(data, "lobbies"));
		o = GameProcess.Run("click Achievements\nwait 2\nlook\nclick Back\nwait 1\nclick Quit\n", data, user: User + "-other");
		Assert.Contains("Menu/Achievements(Clone)/Header: Unlocked 0 of 37", o);
	}
}
