using System.IO;
using UnityEngine;
using Xunit;

// the engine stand-in is one static world: tests take turns
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The game as the example starts it, on a fresh progress file, driven by the example's commands.
static class Game {
	/// <summary>
	/// The process id in the name keeps test runs in separate processes from sharing one progress
	/// file.
	/// </summary>
	public static readonly string PrefsFile = Path.Combine (Path.GetTempPath (), "moto-tests-" + System.Environment.ProcessId + ".prefs");

	// boots into the main menu (or runs the loading scene for less than its 3 s); fresh: progress erased first
	public static void Boot (bool fresh = true, float wait = 3){
		// File.Delete gives no error for a missing file, so the first boot needs no check.
		if (fresh)
			File.Delete (PrefsFile);
		Program.Boot (PrefsFile);
		// Invariant culture, so a wait of 0.5 is written "0.5" whatever the machine's culture.
		Program.Exec ("wait " + wait.ToString (System.Globalization.CultureInfo.InvariantCulture));
	}

	// runs the commands, returns what they print
	public static string Run (params string[] commands){
		string s = "";
		foreach (string c in commands)
			s += Program.Exec (c);
		// Any error the engine collected fails the test here, after all the commands have run, not
		// at the command that caused it.
		Assert.Empty (Engine.Errors);
		return s;
	}
}
