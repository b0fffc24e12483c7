/*
 * Runs end-to-end online tests by starting copies of the game program as child processes and
 * feeding each a script of input lines (click, type, wait, look) through standard input. Players
 * in one test share a lobbies folder passed in an environment variable, which is how their
 * processes find each other, while each gets its own data folder. Player collects standard output
 * and error together under a lock, and WaitFor polls that text until it appears, a deadline passes
 * or the process exits. OnlineTurnTests runs both players unpaced and moves them forward together
 * with short waits through Go and Look. Disposing a Player kills its process tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The online jobs, each between program processes on this machine that meet through one lobby folder.
public class OnlineTests
{
	/// <summary>
	/// Most players start with these lines and append their own steps after them.
	/// </summary>
	internal const string Lobby = "click Skip\nclick Online\n";

	[Fact]
	public void BothSignInAtTheMenuAndGoStraightToTheOnlineMenu()
	{
		// The same folder goes to both players, so their processes meet there.
		var lobbies = GameProcess.NewDataFolder();
		using var a = new Player("alice", lobbies, Lobby + "look\n");
		using var b = new Player("bob", lobbies, Lobby + "look\n");
		foreach (var p in new[] { a, b })
		{
			// Each script ends with look, so waiting for its closing marker ensures the sign-in
			// lines printed before it are already in Output.
			Assert.True(p.WaitFor("--- end ---"), p.Output);
			Assert.Contains("SignIn : onSucces", p.Output);
			Assert.Contains("SetRichPresence key: status value: Online Game", p.Output);
			Assert.Contains("OnlineMenu/Public/OnlinePublic: Public game", p.Output);
			Assert.DoesNotContain("Signing in", p.Output);
		}
	}

	[Fact]
	public void WithoutTheServiceTheSignInFailsAndSaysSo()
	{
		var data = GameProcess.NewDataFolder();
		// An empty file named lobbies is written into the data folder before a single run, and the
		// asserts below expect the sign-in to fail.
		File.WriteAllText(Path.Combine(data, "lobbies"), "");
		// wait 2 gives the failure time to show before look, and Matchmaking/Back must lead back
		// to the main menu so that Quit can be clicked.
		var output = GameProcess.Run(Lobby + "wait 2\nlook\nclick Matchmaking/Back\nclick Quit\n", data);
		Assert.Contains("Init Galaxy failed", output);
		Assert.Contains("Message/SetupMessage(Clone)/Title: Sign-in failed", output);
		Assert.DoesNotContain("OnlineMenu/Public", output);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", output);
	}

	[Fact]
	public void PrivateGameFiltersAreTheLobbyDataAndOnlyMatchingSearchesFindIt()
	{
		var lobbies = GameProcess.NewDataFolder();
		// Players Next is clicked once and QuestGoal Next and TimeLimit Next three times each; the
		// asserts expect these clicks to give 2 players, quest goal 5 and time limit 60.
		using var a = new Player("alice", lobbies, Lobby + "click CustomizePrivate\nclick PrivateFilters/Players/Next\n"
			+ "click PrivateFilters/QuestGoal/Next\nclick PrivateFilters/QuestGoal/Next\nclick PrivateFilters/QuestGoal/Next\n"
			+ "click PrivateFilters/TimeLimit/Next\nclick PrivateFilters/TimeLimit/Next\nclick PrivateFilters/TimeLimit/Next\nlook\n"
			+ "type GameName duel\nclick Private\n");
		using var b = new Player("bob", lobbies, Lobby);
		// Alice's lobby must be entered before Bob searches, or his searches could find nothing
		// for a different reason.
		Assert.True(a.WaitFor("LobbyEntered : onSucces"), a.Output);
		Assert.Contains("PrivateFilters/QuestGoal/Value: 5", a.Output);
		Assert.Contains("GameParams: numberOfPlayers: 2, questGoal: 5, timeLimit: 60", a.Output);
		Assert.Contains("SetLobbyData key: token value:duel", a.Output);
		// Another quest goal finds no such game; the same name with any goal joins it.
		b.Send("click CustomizePrivate\nclick PrivateFilters/QuestGoal/Next\ntype GameName duel\nclick Private\n");
		Assert.True(b.WaitFor("RequestLobbyList : onNone"), b.Output);
		b.Send("click Matchmaking/Back\nclick Online\ntype GameName duel\nclick Private\n");
		Assert.True(b.WaitFor("RequestLobbyList : onSucces - cnt:1"), b.Output);
		// Alice's own player count confirms that Bob's second search joined her lobby.
		Assert.True(a.WaitFor("UpdatePlayers cnt: 2 - alice, bob"), a.Output);
	}

	[Fact]
	public void PublicMatchmakingJoinsOneLobbyAndTheVoteStartsIt()
	{
		var lobbies = GameProcess.NewDataFolder();
		using var a = new Player("alice", lobbies, Lobby + "click Public\n");
		using var b = new Player("bob", lobbies, Lobby);
		// Bob clicks Public only after Alice is waiting, so his lobby list request finds her lobby
		// (cnt:1).
		Assert.True(a.WaitFor("Waiting for others"), a.Output);
		b.Send("click Public\nwait 2\nlook\n");
		Assert.True(b.WaitFor("--- end ---"), b.Output);
		Assert.Contains("RequestLobbyList : onSucces - cnt:1", b.Output);
		Assert.Contains("Matchmaking/Players/Names: alice, bob", b.Output);
		a.Send("click StartGame\n");
		foreach (var p in new[] { a, b }) Assert.True(p.WaitFor("matchmakingSucessful, numberOfPlayers: 2"), p.Output);
		Assert.Contains("isReadyToStartGame, 1, 2, 0.5, True", a.Output);
	}

	[Fact]
	public void TheConnectLobbyArgumentJoinsThatLobby()
	{
		var lobbies = GameProcess.NewDataFolder();
		using var a = new Player("alice", lobbies, Lobby + "type GameName duel\nclick Private\n");
		Assert.True(a.WaitFor("value: connect-lobby-"), a.Output);
		var id = Regex.Match(a.Output, @"connect-lobby-\d+").Value;
		// Carol only skips the intro and gets the connect string as the program argument; the
		// asserts require her to enter that lobby without any lobby list request.
		using var c = new Player("carol", lobbies, "click Skip\n", id);
		// Substring(14) drops the 14-character prefix "connect-lobby-", so "connect-lobby-42"
		// leaves "42".
		Assert.True(c.WaitFor("LobbyEntered : onSucces, " + id.Substring(14)), c.Output);
		Assert.DoesNotContain("RequestLobbyList", c.Output);
		Assert.True(a.WaitFor("UpdatePlayers cnt: 2 - alice, carol"), a.Output);
	}

	[Fact]
	public void ChatInTheLobbyReachesTheOther()
	{
		var lobbies = GameProcess.NewDataFolder();
		using var a = new Player("alice", lobbies, Lobby + "click Public\nclick ChatButton\n");
		using var b = new Player("bob", lobbies, Lobby);
		Assert.True(a.WaitFor("Waiting for others"), a.Output);
		b.Send("click Public\nclick ChatButton\n");
		Assert.True(a.WaitFor("UpdatePlayers cnt: 2 - alice, bob"), a.Output);
		a.Send("type ChatInput hello bob\n");
		// Bob waits 2 before typing, so Alice's message arrives first and the chat lines keep that
		// order.
		b.Send("wait 2\ntype ChatInput hi alice\nwait 1\nlook\n");
		Assert.True(b.WaitFor("--- end ---"), b.Output);
		// The doubled backslash means the output shows the line break between the chat lines
		// escaped as backslash and n.
		Assert.Contains("Chat/Window/Lines/Text: alice: hello bob\\nbob: hi alice", b.Output);
		a.Send("wait 1\nlook\n");
		Assert.True(a.WaitFor("Lines/Text: alice: hello bob\\nbob: hi alice"), a.Output);
	}

	[Fact]
	public void AnInvitationReachesAFriendAtTheMenuWhoJoins()
	{
		var lobbies = GameProcess.NewDataFolder();
		using var a = new Player("alice", lobbies, Lobby + "click Public\n");
		// Bob stays at the main menu; waiting for his Main Menu presence ensures he is signed in
		// before Alice invites him.
		using var b = new Player("bob", lobbies, "click Skip\n");
		Assert.True(a.WaitFor("Waiting for others"), a.Output);
		Assert.True(b.WaitFor("SetRichPresence key: status value: Main Menu"), b.Output);
		a.Send("click Invite\n");
		Assert.True(b.WaitFor("to join game: connect-lobby-"), b.Output);
		Assert.True(a.WaitFor("UpdatePlayers cnt: 2 - alice, bob"), a.Output);
		Assert.Contains("SetRichPresence key: connect value: connect-lobby-", a.Output);
	}
}

// The turn-order roll, the online setup and the game, which take the whole way from the menu.
public class OnlineGameTests
{
	// Both in one lobby, the vote started, the turn order rolled; then each picks a hero and votes.
	static (Player, Player) Setup(string lobbies, string votesA, string votesB, string pickB = "click Hero/Triss\n")
	{
		// The players are returned undisposed; each caller owns them and wraps them in using.
		var a = new Player("alice", lobbies, OnlineTests.Lobby + "click Public\n");
		var b = new Player("bob", lobbies, OnlineTests.Lobby);
		Assert.True(a.WaitFor("Waiting for others"), a.Output);
		b.Send("click Public\n");
		Assert.True(a.WaitFor("UpdatePlayers cnt: 2 - alice, bob"), a.Output);
		// Alice always picks Geralt and Bob picks pickB, Triss by default; an empty pickB leaves
		// Bob without a pick.
		a.Send("click StartGame\nwait 4\nclick DiceController\nclick Hero/Geralt\n" + votesA + "click Confirm\n");
		b.Send("wait 4\nclick DiceController\n" + pickB + votesB + "click Confirm\n");
		return (a, b);
	}

	[Fact]
	public void TheRollOrdersThePlayersWhoPickHeroesAndVote()
	{
		// Both vote goal 5 and only Alice votes limit 3; the asserts expect quest goal 5.
		var (a, b) = Setup(GameProcess.NewDataFolder(), "click Goal5\nclick Limit3\n", "click Goal5\n");
		using (a) using (b)
		{
			foreach (var p in new[] { a, b })
			{
				Assert.True(p.WaitFor("SetPlayersMode, numberOfPlayers: 2, remoteGame: True"), p.Output);
				// look is sent to each player only after that player reports the two-player remote
				// mode.
				p.Send("look\n");
			}
			foreach (var p in new[] { a, b })
			{
				Assert.True(p.WaitFor("QuestGoalResult/Value: 5"), p.Output);
				Assert.Contains("OnVote() votes: 1, numberOfPlayers: 2", p.Output);
				Assert.Contains("Slot1/Avatar/Face [sprite Avatar-", p.Output);
				Assert.Contains("Slot2/Avatar/Face [sprite Avatar-", p.Output);
				Assert.Matches("SetPlayerMode: GERALT - (Interactive|Remote)", p.Output);
				Assert.True(p.WaitFor("OnGameStart"), p.Output);
				p.Send("wait 1\nlook\n");
				Assert.True(p.WaitFor("Game Root/HUD/Panel/QuestGoal: Quest goal: 5"), p.Output);
			}
		}
	}

	// Confirm with no hero picked is refused until the pick's time runs out and picks one at random; then the game starts.
	[Fact]
	public void ConfirmWithNoHeroWaitsForTheRandomPick()
	{
		var (a, b) = Setup(GameProcess.NewDataFolder(), "", "", "");
		using (a) using (b)
			foreach (var p in new[] { a, b }) Assert.True(p.WaitFor("OnGameStart"), p.Output);
	}

	[Fact]
	public void TheGameShowsWhoPlaysAndTellsTheOtherWhenOneLeaves()
	{
		var (a, b) = Setup(GameProcess.NewDataFolder(), "", "");
		using (a) using (b)
		{
			foreach (var p in new[] { a, b }) Assert.True(p.WaitFor("OnGameStart"), p.Output);
			// The player whose output says MASTER is taken as the one who plays first; Setup gave
			// Alice Geralt and Bob Triss, so the hero follows from that.
			var first = a.Output.Contains("OnVote() MASTER") ? a : b;
			var other = first == a ? b : a;
			var hero = first == a ? "Geralt" : "Triss";
			first.Send("wait 3\nlook\n");
			Assert.True(first.WaitFor("--- end ---"), first.Output);
			Assert.Contains("avatart/avatarName: " + hero, first.Output);
			other.Send("wait 3\nlook\n");
			Assert.True(other.WaitFor("Now playing: " + (first == a ? "alice" : "bob")), other.Output);
			// Killing the other process stands for that player leaving; the later using still
			// calls Dispose, which then finds the process exited and only waits.
			other.Dispose();
			first.Send("wait 3\nclick ChatButton\nwait 1\nlook\n");
			Assert.True(first.WaitFor((other == a ? "alice" : "bob") + ": has left the game."), first.Output);
		}
	}
}

// Online turns between two unpaced programs: each runs only on the lines it is given, so both get short waits in step.
public class OnlineTurnTests
{
	static void Go(Player a, Player b, Func<bool> done)
	{
		// Each 20 ms round sends both players a 0.2-second wait, so two unpaced programs advance
		// by the same game time; done is checked before every round, with a 60-second deadline.
		for (var until = DateTime.Now.AddSeconds(60); !done(); Thread.Sleep(20))
		{
			// Both processes are killed before failing, and the message joins both outputs.
			if (DateTime.Now > until) { a.Dispose(); b.Dispose(); Assert.Fail(a.Output + b.Output); }
			foreach (var p in new[] { a, b }) p.Send("wait 0.2\n");
		}
	}

	static void Look(Player p, Player q, string text)
	{
		// Each round resets n, and done is checked before every Go round, so ++n > 5 lets exactly
		// five rounds of 0.2 s waits through (1 s of game time) before a look; at most 200 rounds
		// run.
		for (int i = 0, n = 0; i < 200 && !p.Output.Contains(text); i++, n = 0)
		{
			Go(p, q, () => ++n > 5);
			p.Send("look\n");
		}
		Assert.Contains(text, p.Output);
	}

	// A private game; who rolls higher plays Triss first, at once taking a quest and moving to Novigrad, unless idle.
	static (Player, Player) Game(string filters, bool idle = false)
	{
		var lobbies = GameProcess.NewDataFolder();
		// Unpaced players only move forward on the waits that Go sends them.
		var a = new Player("alice", lobbies, OnlineTests.Lobby + filters + "type GameName g\nclick Private\n", paced: false);
		var b = new Player("bob", lobbies, OnlineTests.Lobby, paced: false);
		Go(a, b, () => a.Output.Contains("Waiting for others"));
		b.Send("type GameName g\nclick Private\n");
		Go(a, b, () => a.Output.Contains("UpdatePlayers cnt: 2"));
		a.Send("click StartGame\n");
		Go(a, b, () => b.Output.Contains("matchmakingSucessful"));
		a.Send("click DiceController\n");
		b.Send("click DiceController\n");
		int n = 0;
		// ++n runs only once both show a MASTER or SLAVE line, so after that ten more rounds
		// (about 2 s of game time) pass before the loop stops.
		Go(a, b, () => Regex.IsMatch(a.Output, @"OnVote\(\) [MS]") && Regex.IsMatch(b.Output, @"OnVote\(\) [MS]") && ++n > 10);
		// After the swap, a is the MASTER player, who picks Triss and plays the first turn.
		if (a.Output.Contains("OnVote() SLAVE")) (a, b) = (b, a);
		a.Send("click Hero/Triss\nclick Confirm\n");
		b.Send("click Hero/Geralt\nclick Confirm\n");
		Go(a, b, () => a.Output.Contains("OnGameStart") && b.Output.Contains("OnGameStart"));
		a.Send("wait 6\nlook\n");
		Look(a, b, "Scroll/Items/Q"); // the quests offered, listed below the "Select a quest" message
		// Group 1 is the first quest id listed, for example "Items/QCC_1/Title" gives "QCC_1".
		if (!idle) a.Send("click Items/" + Regex.Match(a.Output, @"Items/(Q\w+)/Title").Groups[1].Value + "\nwait 2\nclick Move\nwait 1\nclick Novigrad\n");
		return (a, b);
	}

	// The quest, the move with its lead, the investigation and the card picked are replayed on the other.
	[Fact]
	public void TheTurnIsReplayedOnTheOther()
	{
		var (p, q) = Game("");
		using (p) using (q)
		{
			p.Send("wait 1\nclick Confirm\nwait 5\nclick Investigation\nwait 2\nclick Magic\nwait 3\nlook\n");
			Look(p, q, "Scroll/Items/TMC_"); // the cards offered, listed below the "Choose a card" message
			Assert.Contains("Choose a card", p.Output);
			// Group 1 is the card id and group 2 its title; the title is what the other player's
			// replay must show.
			var card = Regex.Match(p.Output, @"Items/(TMC_\d)/Title: (.+)").Groups;
			p.Send("click Items/" + card[1] + "\nwait 3\n");
			Look(q, p, "Drew from Magic investigation: " + card[2]);
			foreach (var text in new[] { "Drew from Magic quests", "Action: Move", "Gained 1 lead(s)", "Action: Investigate", "combatLeadLabel: 1", "avatarName: Triss" })
				Assert.Contains(text, q.Output);
		}
	}

	// Idle from the turn's start past the one-minute limit, the turn ends as the code says: counted on both, a foul fate card drawn.
	[Fact]
	public void ATurnOverTheTimeLimitEndsWithFoulFate()
	{
		const string next = "click PrivateFilters/TimeLimit/Next\n";
		var (p, q) = Game("click CustomizePrivate\n" + next + next + next, true);
		using (p) using (q)
		{
			p.Send("wait 80\n");
			Look(p, q, "ran out of time (1x) in turn 1");
			Assert.Contains("Drew from Foul fate", p.Output);
			// q opens the activity feed so that the time-out entry can appear in its looks.
			q.Send("wait 3\nclick ActivityButton\nwait 1\n");
			Look(q, p, "ran out of time (1x) in turn 1");
			Assert.Contains("Drew from Foul fate", q.Output);
		}
	}
}

// One program as a person runs it, paced to the wall clock so that two of them keep one time.
sealed class Player : IDisposable
{
	readonly Process process;
	/// <summary>
	/// Standard output and error are both appended here in arrival order; the lock is needed
	/// because the handlers run on other threads.
	/// </summary>
	readonly StringBuilder output = new StringBuilder();

	public Player(string user, string lobbies, string lines, string args = "", bool paced = true)
	{
		// Program.dll from the test binaries folder runs under dotnet; empty args leave only a
		// trailing space on the command line.
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll") + " " + args)
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		// An inherited STANDIN_PACE is removed first, so a player is unpaced only when paced is
		// false.
		start.Environment.Remove("STANDIN_PACE");
		if (!paced) start.Environment["STANDIN_PACE"] = "0";
		start.Environment["STANDIN_DATA"] = GameProcess.NewDataFolder();
		start.Environment["STANDIN_LOBBIES"] = lobbies;
		start.Environment["STANDIN_USER"] = user;
		// The seed is the name's length: "alice" and "carol" give 5 and "bob" gives 3.
		start.Environment["STANDIN_SEED"] = user.Length.ToString();
		process = Process.Start(start);
		// At the end of the stream e.Data is null, which appends just a newline.
		process.OutputDataReceived += (_, e) => { lock (output) output.Append(e.Data).Append('\n'); };
		process.ErrorDataReceived += (_, e) => { lock (output) output.Append(e.Data).Append('\n'); };
		process.BeginOutputReadLine();
		process.BeginErrorReadLine();
		// Send adds no newline of its own, so every command in lines must end with \n.
		Send(lines);
	}

	/// <summary>
	/// Returns a copy taken under the lock, so callers never read the builder while it is being
	/// appended to.
	/// </summary>
	public string Output { get { lock (output) return output.ToString(); } }

	public void Send(string lines)
	{
		process.StandardInput.Write(lines);
		// Without Flush the child might not get the lines until the writer's buffer fills.
		process.StandardInput.Flush();
	}

	public bool WaitFor(string text, int seconds = 60)
	{
		// Polls every 100 ms; on the deadline or on exit it checks once more, so text printed just
		// before the process ended still counts.
		for (var until = DateTime.Now.AddSeconds(seconds); !Output.Contains(text); Thread.Sleep(100))
			if (DateTime.Now > until || process.HasExited) return Output.Contains(text);
		return true;
	}

	// Closing the window: the process ends at once.
	public void Dispose()
	{
		// Kill(true) ends the whole process tree, and WaitForExit waits until it is gone; a second
		// call skips the kill and only waits.
		if (!process.HasExited) process.Kill(true);
		process.WaitForExit();
	}
}
