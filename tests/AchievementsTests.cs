using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Achievements and leaderboards (J9, J10, J34). The online service's stand-in keeps each user's stats and
// each leaderboard in a file of its folder (lines "tag \t id \t key \t value"); the tests give it what
// earlier play would have left there.
public class AchievementsTests
{
	const string List = "Menu/Achievements(Clone)/List/Grid/";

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
	public void AchievementsScreenShowsEachWithItsProgress()
	{
		var data = GameProcess.NewDataFolder();
		Service(data, "stats/" + User, "S\t0\tGold\t150\n");
		var output = GameProcess.Run("click Skip\nwait 1\nclick Achievements\nwait 2\nlook\nclick Back\nwait 1\nlook\nclick Quit\n", data);
		Assert.Contains("Menu/Achievements(Clone)/Header: Unlocked 1 of 37", output);
		// Gold 150 passes the first threshold (100): that one shows its own icon and no bar; the next ones show how far.
		Assert.Contains(List + "Item-05/Icon [sprite ACH_WHERE_AM_I_GOING_TO_PUT_ALL_THIS]", output);
		Assert.DoesNotContain(List + "Item-05/ProgressBg", output);
		Assert.Contains(List + "Item-06/Title: Welcome to the Vivaldi Bank", output);
		Assert.Contains(List + "Item-06/ProgressBg/Progress [sprite Achievement-Progress 30%]", output);
		Assert.Contains(List + "Item-07/ProgressBg/Progress [sprite Achievement-Progress 15%]", output);
		Assert.Contains(List + "Item-36/Description: Lose 100 victory points.", output);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", output);
	}

	[Fact]
	public void LeaderboardsScreenListsRankNameScoreAndAvatar()
	{
		var data = GameProcess.NewDataFolder();
		Service(data, "users/77", "N\t0\tciri\t\n");
		Service(data, "lb/LEAD_MOST_VPS", "E\t77\tciri\t30\nE\t1000\t" + User + "\t5\n");
		var output = GameProcess.Run("click Skip\nclick Offline\nclick Geralt/AI\nclick Triss/AI\nclick Yarpen/AI\nclick Dandelion/AI\nclick Goal1\n"
			+ "click Start\nwait 240\nclick GameEnd(Clone)/Menu\nclick Leaderboards\nwait 2\nlook\nclick Back\nclick Quit\n", data);
		Assert.Contains("clicked Menu/GameEnd(Clone)/Menu", output);
		var look = output.Substring(output.LastIndexOf("--- look ---"));
		Assert.Contains("Menu/Leaderboards(Clone)/Board/Value: Most victory points", look);
		foreach (var (row, rank, name, score) in new[] { ("List/Grid/Item-000", "#1", "ciri", "30"), ("List/Grid/Item-001", "#2", User, "5"), ("Mine", "#2", User, "5") })
		{
			var at = "Menu/Leaderboards(Clone)/" + row + "/";
			Assert.Contains(at + "Rank: " + rank + "\n" + at + "Avatar [texture blank-184]\n" + at + "Name: " + name + "\n" + at + "Score: " + score + "\n", look);
		}
		// The computer heroes' victory points count for no one: the player's score stays as it was.
		Assert.DoesNotContain("Item-002", look);
	}

	[Fact]
	public void ProgressIsKeptPerProfileAcrossARestartAndSentToTheService()
	{
		var data = GameProcess.NewDataFolder();
		var stats = Service(data, "stats/" + User, "S\t0\tGold\t150\n");
		GameProcess.Run("click Skip\nwait 2\nclick Quit\n", data);
		Assert.Contains("\tACH_WHERE_AM_I_GOING_TO_PUT_ALL_THIS\t", File.ReadAllText(stats));
		// Started again with the service out of reach, the profile's encrypted prefs still hold it.
		Directory.Delete(Path.Combine(data, "lobbies"), true);
		File.WriteAllText(Path.Combine(data, "lobbies"), "");
		var output = GameProcess.Run("click Achievements\nwait 2\nlook\nclick Back\nwait 1\nclick Quit\n", data);
		Assert.Contains("SignIn : onFailure", output);
		Assert.Contains("Menu/Achievements(Clone)/Header: Unlocked 1 of 37", output);
		Assert.Contains(List + "Item-06/ProgressBg/Progress [sprite Achievement-Progress 30%]", output);
	}
}
