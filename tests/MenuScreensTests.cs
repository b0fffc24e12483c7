/*
 * Drives the built program through the menu screens with scripted console lines through
 * GameProcess.Run, then checks the printed text. A "look" line makes the program print the screen
 * after a "--- look ---" marker, so LastLook keeps only the final screen. Asserts on the whole
 * output check anything printed during the run. The options and quit tests pass one data folder to
 * two runs, so what the first run saves is there for the second; the other tests get a fresh
 * folder each.
 */
using System.Text.RegularExpressions;
using Xunit;

// The menu's screens, each opened from the start and used through the program as it runs.
public class MenuScreensTests
{
	/// <summary>
	/// Skips the opening, so the main menu is up before the first click.
	/// </summary>
	const string Menu = "click Skip\nwait 1\n";

	/// <summary>
	/// LastIndexOf gives -1 if no look was printed, and Substring then throws, so a run that
	/// printed no screen fails any test that uses this.
	/// </summary>
	static string LastLook(string output) => output.Substring(output.LastIndexOf("--- look ---"));

	[Fact]
	public void IntroAndVideoTutorialPlayPauseSeekAndClose()
	{
		// PlayPause is clicked again before the seek, and the look follows "set Progress 0.5" with
		// no wait.
		var output = GameProcess.Run("click Play\nwait 16\nclick VideoTutorial\nwait 1\nclick Item-01\nwait 1\nclick PlayPause\nwait 2\nlook\n"
			+ "click PlayPause\nset Progress 0.5\nlook\nclick Close\nwait 1\nlook\nkey Escape\nwait 1\nclick Quit\n");
		Assert.Contains("clicked Menu/MainMenu/Default/VideoTutorial", output);
		Assert.Contains("Grid/Item-01/Title: Investigating", output);
		// This checks the whole output, so a missing clip anywhere in the run fails the test,
		// whether in the intro or in the video.
		Assert.DoesNotContain("audio clip is null", output);
		// Paused after a second, it stays there; seeking to the middle of the 12 s movie moves the time.
		Assert.Contains("Video/Controls/Time: 0:01 / 0:12", output);
		// 0.5 of the 12 s movie is 6 s, printed as 0:06.
		Assert.Contains("Video/Controls/Time: 0:06 / 0:12", output);
		// The controls appear in earlier looks; only the last one, taken after Close, must lack
		// them.
		Assert.DoesNotContain("Video/Controls", LastLook(output));
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", output);
	}

	[Fact]
	public void OptionsAreKeptForTheNextStart()
	{
		var data = GameProcess.NewDataFolder();
		// PL is clicked twice, so picking the language that is already set must leave it Polish.
		// Volumes 0.4 and 0.3 are read back later as 40% and 30%.
		var first = GameProcess.Run(Menu + "click Options\nset MusicVolume 0.4\nset SfxVolume 0.3\nclick PL\nclick PL\nwait 1\nlook\nkey Escape\nwait 1\nlook\nclick Quit\n", data);
		Assert.Contains("Menu/Options/MenuOptions: Opcje", first);
		// The main menu's label, seen after Escape, shows the language reaches screens other than
		// Options.
		Assert.Contains("Menu/MainMenu/Default/Offline/MenuOffline: Gra lokalna", LastLook(first));
		// This run uses the same data folder, so it starts with the options the first run saved.
		var second = GameProcess.Run("click Options\nwait 1\nlook\nclick EN\nwait 1\nlook\nkey Escape\nwait 1\nclick Quit\n", data);
		Assert.Contains("Current Language: Polish", second);
		Assert.Contains("Menu/Options/MusicVolume/Value: 40%", second);
		Assert.Contains("Menu/Options/SfxVolume/Value: 30%", second);
		// General volume was never set, so it keeps its 100% default.
		Assert.Contains("Menu/Options/GeneralVolume/Value: 100%", second);
		// EN takes effect in this run's last look, after the screen had opened in Polish.
		Assert.Contains("Menu/Options/MenuOptions: Options", LastLook(second));
	}

	[Fact]
	public void MoreLinksOpenTheirAddresses()
	{
		var output = GameProcess.Run(Menu + "click More\nclick W3\nclick Twba\nclick Eula\nclick Back\nclick Quit\n");
		// The trailing newline makes each assert match the whole address that was printed, not a
		// longer one that starts with it.
		Assert.Contains("OpenURL: https://example.com/more-1\n", output);
		Assert.Contains("OpenURL: https://example.com/more-2\n", output);
		Assert.Contains("OpenURL: https://example.com/eula\n", output);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", output);
	}

	[Fact]
	public void CreditsShowTheirText()
	{
		var output = GameProcess.Run(Menu + "click Credits\nwait 1\nlook\nkey Escape\nclick Quit\n");
		Assert.Contains("Credits(Clone)/Text/Html/text: Game design", output);
		Assert.Contains("Credits(Clone)/Text/Html/text: Thank you for playing!", output);
		Assert.Contains("clicked Menu/MainMenu/Default/Quit", output);
	}

	[Fact]
	public void RuleBookOpensAChapter()
	{
		var output = GameProcess.Run(Menu + "click RuleBook\nclick Item-03\nclick Item-03\nwait 1\nlook\nclick Back\nclick Quit\n");
		var look = LastLook(output);
		// The chapter list is still on screen next to the opened page.
		Assert.Contains("Chapters/Grid/Item-05/Title: The end of the game", look);
		// The page shown twice replaces itself.
		Assert.Single(Regex.Matches(look, "Page/Html/text: Fights\n"));
		Assert.Contains("Page/Html/text: An enemy in your region must be fought", look);
	}

	[Fact]
	public void CardGalleryShowsTheChosenDeck()
	{
		var output = GameProcess.Run(Menu + "click CardGallery\nwait 1\nlook\nset Deck XPGeralt\nwait 2\nset Deck XPGeralt\nwait 2\nlook\nkey Escape\nclick Quit\n");
		// Checked against the whole output, because only the first look shows the default deck's
		// enemy cards. The last look must have none of them.
		Assert.Contains("Items/EBC_1/Title: Troll", output);
		var look = LastLook(output);
		Assert.Contains("Deck/Value: Geralt's development", look);
		Assert.DoesNotContain("Troll", look);
		// Choosing the same deck again shows it once.
		Assert.Single(Regex.Matches(look, "Title: Igni\n"));
	}

	[Fact]
	public void QuitAndEscapeEndTheProgram()
	{
		var data = GameProcess.NewDataFolder();
		// A 60 s limit, instead of the default 300, makes a run that ignores Quit fail sooner with
		// a TimeoutException.
		Assert.Contains("Quit: OnClick", GameProcess.Run(Menu + "click Quit\n", data, 60));
		// This run sends no Quit, so Escape on the main menu must end the program by itself.
		Assert.Contains("-onInitAuthenticated", GameProcess.Run("wait 8\nkey Escape\n", data, 60));
	}
}
