using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// Race modes and systems: rivals and replays, challenges, freestyle, tutorial, pause, keys and cheats.
public class ModeTests {
	static Global G { get { return Global.instance; } }
	static MotoControl Moto { get { return Global.moto; } }
	static MenuControl M { get { return Global.menuControl; } }

	/// <summary>
	/// Each saved line is a name, a type letter and a value, tab-separated and newline-ended.
	/// </summary>
	const string Played = "opPlayedTutorial\ti\t1\n";
	/// <summary>
	/// Big Air is unlocked and made the current track, so Start race on the track screen starts it
	/// with no track clicked.
	/// </summary>
	const string BigAirOpen = Played + "level2.locked\ti\t0\ncurLevel\ti\t2\n";

	// the cross track's two laps (the host's moves): the first lap, then on over the finish line (197) and the start's (200)
	static readonly string[] Lap1 = { "move 30 0", "wait 0.5", "move 30 0", "wait 0.5", "move 30 0", "wait 0.5", "move 15 0", "wait 0.5" };
	/// <summary>
	/// Lap1 adds up to 105 m: over both checkpoints and past lap 1's finish (97) and the start line
	/// (100). Lap2's 95 m more ends at 200.
	/// </summary>
	static readonly string[] Lap2 = { "move 60 0", "wait 0.5", "move 20 0", "wait 0.5", "move 15 0" };

	// boots on saved progress (PlayerPrefs' lines), the track screen shown
	static void Boot (string prefs){
		// Written before the boot, so the game starts on this progress.
		File.WriteAllText (Game.PrefsFile, prefs);
		Game.Boot (false);
		Game.Run ("click butMainMenuPlay", "wait 0.5");
	}

	// from the track screen: the track started, the start lights gone, the controls free
	static string Start (string track){ return Game.Run ("click " + track, "wait 0.5", "click Start race", "wait 4.5"); }

	// a jump with a trick key, held level in the air (lean and brake just cancel), landed after air seconds
	static string Jump (string key, float air){
		// The 4 m drop outdoes the 3 m lift, so the bike comes down to its rest height. The half
		// second after lets the score come in.
		return Game.Run ("move 0 3", "axis Horizontal -0.0099", "axis Vertical -0.01", "press " + key, "wait " + air,
			"move 1 -4", "axis Horizontal 0", "axis Vertical 0", "wait 0.5");
	}

	// the tutorial's task checkpoints are 40 m apart: rides on through n of them, going on from each task's screen
	static void NextTasks (int n){
		for (int i = 0; i < n; i++)
			Game.Run ("move 40 -1", "wait 0.5", "press Fire1", "wait 0.5");
	}

	// the challenge rows of a panel: text -> ticked
	static Dictionary<string, bool> Rows (Tween panel){
		Dictionary<string, bool> d = new Dictionary<string, bool> ();
		foreach (UILabel l in panel.GetComponentsInChildren<UILabel> ())
			if (l.name == "lbText" && l.text.Contains ("$") && l.transform.parent.Find ("spTick"))
				d[l.text.Substring (l.text.IndexOf (' ') + 1)] = l.transform.parent.Find ("spTick").GetComponent<UISprite> ().enabled;
		return d;
	}

	[Fact]
	public void FinishedRideRidesAsARivalOnTheNextStart (){
		Boot (Played);
		Start ("Dusty Cross");
		Game.Run ("move 30 0", "wait 0.5", "click Pause", "wait 0.3", "click Exit", "wait 1");	// left: not kept
		Start ("Dusty Cross");
		Assert.Empty (Object.FindObjectsOfType (typeof (Opp)));
		Game.Run (Lap1);
		Game.Run (Lap2);
		Game.Run ("wait 2.5", "click OK", "wait 1", "click Dusty Cross", "wait 0.5", "click Start race", "wait 2");
		// A tie puts the player first, as the equal freestyle scores do below.
		Assert.Equal (1, Moto.place);		// level with the rival at the start line
		Game.Run ("wait 3");
		Opp o = (Opp)Object.FindObjectOfType (typeof (Opp));
		Replay r = o.GetComponent<Replay> ();
		Assert.True (r.keys.Length > 50);
		Assert.Equal ("rookie(Clone)", o.bike.name);
		Assert.NotEqual (o.body.position.z, Moto.bodyRoot.position.z);	// its own lane
		Assert.True (o.isAhead && r.timeScale < 1);						// off screen ahead: slowed
		string s = Game.Run ("move 5 0", "wait 1", "show");
		Assert.Contains ("2 of 2", s);
		Assert.True (G.farestDistRight > 30);
		Assert.Matches (@"\| \d+m", s);		// the right arrow
		Transform hud = GameObject.Find ("HUD").transform;
		Assert.True (hud.Find ("arrowOppRight").gameObject.active && !hud.Find ("arrowOppLeft").gameObject.active);
		// 150 m on takes the player past the rival, so the arrow turns to the left.
		s = Game.Run ("move 150 0", "wait 0.1", "show");
		Assert.Contains ("1 of 2", s);
		Assert.True (G.closestDistLeft < -5);
		Assert.Matches (@"\| \d+m", s);		// the left arrow
		Assert.True (hud.Find ("arrowOppLeft").gameObject.active && !hud.Find ("arrowOppRight").gameObject.active);
	}

	// the recorded key keeps each wheel's own ground contact: landed nose up, the front wheel up, the back on the ground
	[Fact]
	public void ReplayKeyRecordsEachWheelsGround (){
		Boot (Played);
		Start ("Dusty Cross");
		Game.Run ("move 10 1", "axis Horizontal -1", "wait 0.2", "axis Horizontal 0");
		// The offset brings the back wheel's centre to y 0.29. InvariantCulture makes the host
		// read a point, not a comma, as the decimal mark.
		Game.Run (string.Format (CultureInfo.InvariantCulture, "move 0 {0}", 0.29f - Moto.bodyWheelB.position.y), "wait 0.2");	// down on the back wheel
		G.replayManager.SaveReplay ();
		ReplayKey k = G.replayManager.replayToSave.keys[G.replayManager.replayToSave.keys.Length - 1];
		Assert.True (k.wheelBGround);
		Assert.False (k.wheelFGround);
	}

	[Theory]
	[InlineData (true, true, 20, true, 1)]			// on screen: real time
	[InlineData (false, true, 80, true, 0.75f)]		// ahead: slowed by distance, no more than 40 m counts
	[InlineData (false, false, 20, true, 1.125f)]	// behind: hurried
	[InlineData (false, false, 20, false, 1)]		// behind, the player not riding: kept
	public void ReplayStepSlowsOrHurriesByDistance (bool onScreen, bool ahead, float dist, bool riding, float scale){
		Boot (Played);
		Start ("Dusty Cross");
		// Kept inactive before the components go on, so Unity holds back their Awake until
		// activation, which never comes here: keys and target are set by hand, and Step runs only
		// when the test calls it.
		GameObject g = new GameObject ("opp");
		g.active = false;
		Replay r = g.AddComponent<Replay> ();
		r.keys = new ReplayKey[0];
		r.target = g.AddComponent<Opp> ();
		r.target.isOnScreen = onScreen;
		r.target.isAhead = ahead;
		r.target.distToPlayer = dist;
		Moto.controlling = riding;
		r.Step (0.1f, 0.1f);
		Assert.Equal (scale, r.timeScale, 3);
	}

	[Fact]
	public void ChallengesPopUpQueuedAreTickedAndPaid (){
		Boot (Played);
		Start ("Dusty Cross");
		Game.Run (Lap1);
		Assert.Contains ("Lead a lap / Award : $150", Game.Run ("show"));
		Game.Run ("click Pause", "wait 0.3");
		Dictionary<string, bool> rows = Rows (M.twPauseMenu);
		Assert.True (rows["Lead a lap"]);
		Assert.False (rows["Win without a crash"]);
		Game.Run ("click Resume");
		Game.Run (Lap2);
		Assert.Contains ("Win without a crash / Award : $300", Game.Run ("wait 0.5", "show"));
		Assert.Contains ("Finish in 2:00 / Award : $200", Game.Run ("wait 3.5", "show"));
		Assert.Equal (menuScreens.msFinish, M.curScreen);
		Assert.DoesNotContain ("Lead a lap / Award", Game.Run ("show"));
		rows = Rows (M.twFinish);
		Assert.Equal (3, rows.Count);
		Assert.DoesNotContain (false, rows.Values);
		// 500 held before the race, 1st place's $500 reward, and the challenges' 150, 300 and 200.
		// The total shows a score of 0 pays no bonus.
		Assert.Equal (500 + 500 + 150 + 300 + 200, G.money);
		Game.Run ("click OK", "wait 1");
		Start ("Dusty Cross");
		Game.Run (Lap1);
		Assert.DoesNotContain ("Award", Game.Run ("show"));
		// Challenges already done neither pop up nor pay again.
		Assert.Equal (1650, G.money);
	}

	// the tutorial's challenges: a trick (that trick only), a combo of at least 2
	[Theory]
	[InlineData (AchKinds.akTrick, 1, "Can Can", 0)]
	[InlineData (AchKinds.akTrick, 1, "Nac Nac", -1)]	// another trick
	[InlineData (AchKinds.akCombo, 1, "", -1)]		// too small
	public void ChallengeIsReachedAtItsValueOnce (AchKinds kind, int value, string trick, int reached){
		Game.Boot ();
		Game.Run ("click Play", "wait 4");
		// Called twice: the popup and justDone must still come only once.
		G.DoneAch (kind, value, trick);
		G.DoneAch (kind, value, trick);
		for (int i = 0; i < 3; i++)
			Assert.Equal (i == reached, G.curLevel.achs[i].justDone);
		string s = Game.Run ("wait 0.5", "show");
		Assert.Equal (reached >= 0, s.Contains ("Award : $"));
		if (reached >= 0)
			Assert.DoesNotContain ("Award : $", Game.Run ("wait 3.5", "show"));	// popped once
	}

	[Fact]
	public void FreestyleRunsThreeTimesAgainstTheRivalsScore (){
		Boot (BigAirOpen);
		Game.Run ("click Start race", "wait 4.5");
		// Freestyle's timer counts down: between 55 and 59.5 once the controls are free.
		Assert.InRange (Moto.trackTimer, 55f, 59.5f);
		Game.Run ("move 10 0");
		Jump ("Trick1", 1.2f);
		// 700, as a perfect-landed Can Can scores in RaceTests.
		Assert.Equal (700, Moto.score);
		string s = Game.Run ("move 40 -1", "wait 0.5", "move 50 -1", "wait 3", "show");
		Assert.Equal (menuScreens.msFinishTrickRun, M.curScreen);
		// With no earlier run, the rival's score is 0.
		Assert.Contains ("Run 1 of 3 complete\n  Position\n  1st\n  Score\n  700\n  Rival\n  0", s);
		Game.Run ("click Pause");
		Assert.False (G.paused);		// not on the run screen
		for (int run = 2; run <= 3; run++){
			Game.Run ("click Next run", "wait 4.5");
			Assert.Equal (run, Moto.curLap);
			G.DoneAch (AchKinds.akTotalTricks, 6 + run, "");	// with run 1's Can Can: 10 tricks in run 3
			Assert.Equal (run == 3, G.curLevel.achs[1].justDone);
			// 101 m to the run's end, as in run 1: 10 + 1 + 40 + 50.
			s = Game.Run ("move 10 0", "wait 0.5", "move 91 0", "wait 3", "show");
			if (run == 2)
				Assert.Contains ("Run 2 of 3 complete", s);
		}
		Assert.Equal (menuScreens.msFinish, M.curScreen);
		// The best run, 700, is the score shown, since the later runs scored 0.
		Assert.Contains ("Score\n  700\n  Rival\n  0", s);
		Assert.Equal (500 + 1000 + 200, G.money);
		// the next event: the best run rides as the rival, the place follows the score
		Game.Run ("click OK", "wait 1");
		Start ("Big Air");
		Assert.Equal (700, G.trickRival);
		// 0 against 700 is 2nd; after the jump, 700 against 700 ranks the player first.
		Assert.Contains ("2 of 2", Game.Run ("show"));
		Game.Run ("move 10 0");
		Jump ("Trick1", 1.2f);
		Assert.Contains ("1 of 2", Game.Run ("show"));
	}

	[Fact]
	public void FreestyleTimeUpStopsTheRunAndRestarts (){
		Boot (BigAirOpen);
		Game.Run ("click Start race", "wait 4.5", "move 10 0");
		// 4.5 + 56 s in, the run is still going; 4 s more passes the end.
		string s = Game.Run ("wait 56", "show");
		Assert.DoesNotContain ("Time up", s);
		s = Game.Run ("wait 4", "show");
		Assert.Contains ("Time up", s);
		Assert.True (Moto.finished && !Moto.controlling);
		// The timer stops at 0, not below.
		Assert.Equal (0, Moto.trackTimer);
		Game.Run ("click Restart", "wait 4.5");
		Assert.True (Moto.controlling && Moto.trackTimer > 55);
		// Restart begins again at run 1.
		Assert.Equal (1, G.trickRun);
	}

	[Fact]
	public void TutorialGivesEachTaskCompletesFailsAndSkips (){
		Game.Boot ();
		Game.Run ("click Play", "wait 2");
		Assert.InRange (Camera.main.transform.position.x, -5f, -1f);	// flying in from StartCamPos
		string s = Game.Run ("wait 2", "show");
		Assert.Contains ("Can Can\n  Jump and press Z\n  Press fire to go on", s);
		Assert.False (Moto.controlling);
		// Fire1 closes the task screen; move 0 -1 sets the bike on the ground.
		Game.Run ("press Fire1", "wait 0.5", "move 0 -1");
		Assert.True (Moto.controlling);
		// another trick than the task's, and nitro before the Nitro jump: nothing
		Game.Run ("move 0 3", "axis Horizontal -0.0099", "axis Vertical -0.01", "press Trick2", "wait 0.3", "press Fire1", "wait 0.2");
		Assert.False (Moto.inNitro);
		Game.Run ("wait 0.7", "move 1 -4", "wait 0.3");
		// The other trick scored nothing.
		Assert.Equal (0, Moto.score);
		// 1.5 s of air lands past the perfect-landing window: 50 × 10 = 500.
		s = Jump ("Trick1", 1.5f) + Game.Run ("show");
		Assert.Equal (500, Moto.score);
		Assert.Contains ("Land a Can Can / Award : $50", s);
		Assert.DoesNotContain ("Jump and press Z", s);
		s = Game.Run ("move 40 -1", "wait 0.5", "show");
		Assert.Contains ("Backflip\n  Jump and lean back", s);
		Assert.False (Moto.controlling);
		// a crash fails the task, the respawn gives it again
		Game.Run ("press Fire1", "wait 0.5", "press Crash", "wait 0.5");
		Assert.True (Moto.crashed);
		Assert.DoesNotContain ("Jump and lean back", Game.Run ("show"));
		// The respawn comes within 3 s and gives the task again.
		s = Game.Run ("move 0 -1", "wait 3", "show");
		Assert.False (Moto.crashed);
		Assert.Contains ("Backflip\n  Jump and lean back", s);
		s = Game.Run ("click Skip", "wait 1", "show");
		Assert.Contains ("[msTrack in newMenu]", s);
		Assert.True (G.opPlayedTutorial);
	}

	// nitro fires at the Nitro jump task; the last task closes at the finish; finishing shows the finish screen
	[Fact]
	public void TutorialNitroJumpAndFinishCloseTheLastTask (){
		Game.Boot ();
		Game.Run ("click Play", "wait 4", "press Fire1", "wait 0.5");
		// Three checkpoints on from the first task reach the fourth, the Nitro jump.
		NextTasks (3);
		Assert.Contains ("Press fire before the jump", Game.Run ("show"));
		Game.Run ("press Fire1", "wait 0.1");
		// Nitro starts at 0.5, as in RaceTests' start; below 0.49 means it fired.
		Assert.True (Moto.nitroAmount < 0.49f);		// burnt
		string s = Game.Run ("move 40 -1", "wait 3", "show");
		Assert.Contains ("[msFinish in tutorial]", s);
		Assert.DoesNotContain ("Press fire before the jump", s);
	}

	[Fact]
	public void PauseFreezesShowsChallengesAndTrickBookResumesRestartsExits (){
		Boot (Played);
		Start ("Dusty Cross");
		Game.Run (Lap1);
		string s = Game.Run ("click Pause", "wait 0.5", "show");
		Assert.True (G.paused);
		Assert.Equal (0, Time.timeScale);
		float t = Moto.trackTimer;
		Game.Run ("wait 1");
		Assert.Equal (t, Moto.trackTimer);
		foreach (string l in new[] { "Resume", "Restart", "Exit", "$150 Lead a lap", "Can Can / Z", "Nac Nac / X", "Superman / Not learned", "Heelclicker / Not learned" })
			Assert.Contains (l, s);
		Assert.True (Rows (M.twPauseMenu)["Lead a lap"]);
		// Pause again resumes.
		Game.Run ("click Pause", "wait 1");
		Assert.False (G.paused);
		Assert.True (Moto.trackTimer > t + 0.9f);
		Game.Run ("click Pause", "wait 0.3", "click Restart", "wait 4.5");
		Assert.Equal (1, Moto.curLap);
		// A Restart starts fast (controls by 1.5 s, see RaceTests), so 4.5 s later the timer has
		// run a few seconds.
		Assert.InRange (Moto.trackTimer, 0.5f, 4f);
		s = Game.Run ("click Pause", "wait 0.3", "click Exit", "wait 1", "show");
		Assert.Contains ("[msTrack in newMenu]", s);
		// Exit sets timeScale back to 1.
		Assert.Equal (1, Time.timeScale);
	}

	[Fact]
	public void TutorialGetsTheSimplePauseMenu (){
		Game.Boot ();
		string s = Game.Run ("click Play", "wait 4", "click Pause", "wait 0.3", "show");
		Assert.True (G.paused);
		Assert.Contains ("Resume\n  Exit", s);
		Assert.DoesNotContain ("Restart", s);
		Game.Run ("click Resume", "wait 0.3");
		Assert.False (G.paused);
	}

	[Fact]
	public void RestartKeyAndTheCheats (){
		Boot (Played);
		Start ("Dusty Cross");
		G.opCheats = false;
		Game.Run ("move 10 0", "press Timeslow", "wait 0.1");
		Assert.Equal (1, Time.timeScale);		// cheats off
		G.opCheats = true;
		Game.Run ("press Timeslow", "wait 0.1");
		Assert.Equal (0.1f, Time.timeScale);
		Game.Run ("press Timeslow", "wait 0.1");
		Assert.Equal (1, Time.timeScale);
		Game.Run ("press CheatBoost", "wait 0.1");
		Assert.Equal (1, Moto.nitroAmount);
		Game.Run ("press Down", "wait 0.1");
		Assert.True (Moto.bodyRoot.position.x > 14);
		Game.Run ("move 0 -1", "hold Jump", "wait 0.1", "release Jump");
		Assert.True (Moto.bodyRoot.position.y > 1.5f && Moto.bodyWheelB.position.y > 0.8f);
		Game.Run ("press Restart", "wait 4.5");
		// The Restart key puts the bike back at the start, upright and ridden.
		Assert.True (Moto.bodyRoot.position.x < 1 && !Moto.crashed && Moto.controlling);
		Game.Run ("move 10 0", "press Crash", "wait 0.1");
		Assert.True (Moto.crashed);
		// The finish cheat works even from a crash, and places 1st.
		string s = Game.Run ("press CheatFinish", "wait 3", "show");
		Assert.Contains ("[msFinish in cross]", s);
		Assert.Contains ("Position\n  1st", s);
	}

	// in freestyle the finish cheat ends the event with a score; the win unlocks decals, rims and pro training
	[Fact]
	public void FinishCheatEndsTheFreestyleEventWithAScore (){
		Boot (BigAirOpen);
		string s = Game.Run ("click Start race", "wait 4.5", "press CheatFinish", "wait 3", "show");
		Assert.Contains ("[msFinish in freestyle]", s);
		Assert.Contains ("Score\n  100000", s);
		// The first 500 is the money held before the event.
		Assert.Equal (500 + 1000 + 20000 + 300, G.money);		// prize, score bonus, "Score 5000"
		foreach (string t in new[] { "Decals", "Rims", "Pro training" })
			Assert.Contains ("  " + t + "\n", s);
		Assert.True (G.bikes[0].decalsUnlocked && G.bikes[0].rimsUnlocked && G.opFastTricks == 0);
	}
}
