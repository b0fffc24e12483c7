using System;
using System.Diagnostics;
using System.IO;

// Runs the built program as a person would: console lines in, what it prints out.
public static class GameProcess
{
	public static string NewDataFolder()
	{
		var dir = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Runs the game with these console lines; returns all it printed. Each run gets its own data folder
	// unless one is given, and the online service's stand-in signs in this machine's user unless one is given.
	public static string Run(string lines, string data = null, int timeoutSeconds = 300, string seed = "1", string user = null)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Program.dll"))
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		start.Environment["STANDIN_PACE"] = "0";
		start.Environment["STANDIN_DATA"] = data ?? NewDataFolder();
		start.Environment["STANDIN_SEED"] = seed;
		start.Environment["STANDIN_LOBBIES"] = Path.Combine(start.Environment["STANDIN_DATA"], "lobbies");
		if (user != null) start.Environment["STANDIN_USER"] = user;
		using var process = Process.Start(start);
		var output = process.StandardOutput.ReadToEndAsync();
		var errors = process.StandardError.ReadToEndAsync();
		process.StandardInput.Write(lines.Replace("\r", ""));
		process.StandardInput.Close();
		if (!process.WaitForExit(timeoutSeconds * 1000))
		{
			process.Kill(true);
			throw new TimeoutException("the program did not quit:\n" + Tail(output.Result));
		}
		return output.Result + errors.Result;
	}

	static string Tail(string s) => s.Length > 4000 ? s.Substring(s.Length - 4000) : s;
}
