using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// Racing on Dusty Cross (2 laps, 4 racers; checkpoints at x 30 and 60, the finish 3 m before the start
// line, which the track moves on 100 m a lap). The stand-in has no gravity: `move` lifts, lands and carries the bike
// a metre a frame (no lower than its rest on the ground), and in the air a touch of lean keeps it level.
public class RaceTests {
	static MotoControl Moto { get { return Global.moto; } }

	// the track screen on fresh progress with the tutorial played, then Dusty Cross started as a player does
	static string Race (){
		File.WriteAllText (Game.PrefsFile, "opPlayedTutorial\ti\t1\n");
		Game.Boot (false);
		Game.Run ("click Play", "wait 0.5");
		return Again ();
	}

	// from the track screen: the race, at the green light the bike set on the ground at x 5
	static string Again (){
		return Game.Run ("click Dusty Cross", "wait 0.5", "click Start race", "wait 4.5", "move 5 0", "wait 0.2");
	}

	/// <summary>
	/// InvariantCulture keeps a point as the decimal mark whatever the machine's culture; dy is 0
	/// unless given.
	/// </summary>
	static string Move (float dx, float dy = 0){ return string.Format (CultureInfo.InvariantCulture, "move {0} {1}", dx, dy); }

	// a jump: up 3 m, the trick keys pressed, down again `air` seconds later (the landing's 5 frames with them); a
	// touch of lean holds the bike level
	static string Jump (float air, params string[] keys){
		Game.Run ("axis Horizontal 0.01", "move 5 3");
		foreach (string k in keys)
			Game.Run ("press " + k, "wait 0.05");
		// The whole air time equals air. Jump(0.85, "Trick1") waits 0.85 - 0.05 - 0.083 = 0.717 s.
		// 5 / 60f is a float division; 5 / 60 would be 0.
		Game.Run (string.Format (CultureInfo.InvariantCulture, "wait {0}", air - 0.05f * keys.Length - 5 / 60f));
		// The 5 m drop outdoes the 3 m lift, so the bike lands at rest height. The lean stays on
		// through the landing frame.
		return Game.Run ("move 3 -5", "wait 0.05", "axis Horizontal 0", "show");
	}

	// up 3 m, leaning back for some seconds, its turn stopped by `move 0 0` each tenth: 17.5 degrees a tenth
	static void Turn (float seconds){
		Game.Run ("move 0 3", "axis Horizontal -1");
		// 20 tenths make 350 degrees, near a full turn. The minus 0.01 keeps float drift in t from
		// adding a needless last step.
		for (float t = 0; t < seconds - 0.01f; t += 0.1f)
			Game.Run (string.Format (CultureInfo.InvariantCulture, "wait {0}", Mathf.Min (0.1f, seconds - t)), "move 0 0");
		Game.Run ("axis Horizontal 0");
	}

	// on through the checkpoints (30, 60) and the start line (100) to the finish line, 197 on lap 2
	static string ToFinish (float finish = 197){
		// Targets are absolute x; each move is the distance from where the bike is. 105 crosses
		// lap 1's finish (97) and the start line.
		foreach (float x in new[] { 30f, 60, 90, 105, 165, 185, finish })
			Game.Run (Move (x - Moto.bodyRoot.position.x), "wait 0.5");
		// The finish screen is up 2 s later.
		return Game.Run ("wait 2", "show");
	}

	static Transform Cp (float x){
		foreach (GameObject g in GameObject.FindGameObjectsWithTag ("Checkpoint"))
			if (Mathf.Abs (g.transform.position.x - x) < 0.1f)
				return g.transform;
		// Null if no checkpoint lies at that x.
		return null;
	}

	// ---- start a race

	[Fact]
	public void StartRaceLoadsTheTrackAndTheLightsUnlockTheControls (){
		File.WriteAllText (Game.PrefsFile, "opPlayedTutorial\ti\t1\n");
		Game.Boot (false);
		Game.Run ("click Play", "wait 0.5", "click Bike", "wait 0.5", "click Color 1", "click Color 1", "click butMenuBack", "wait 0.5");
		Game.Run ("click Dusty Cross", "wait 0.5", "click Start race", "wait 0.3");
		// 0.3 s in, it is still loading; by 1.5 s the race is up.
		Assert.Contains ("[msLoading in newMenu]\n  Loading...", Game.Run ("show"));
		string s = Game.Run ("wait 1.2", "show");
		Assert.Contains ("[msGame in cross]", s);
		Assert.Contains ("  Dusty Cross\n  cross\n", s);
		Assert.Contains ("hud: 0:00.00 | 1 of 2 | 0 | 1 of 1", s);
		// the chosen bike in its paint at the start, tagged; the rider on it in the start animation
		Assert.Equal ("Rookie 125", Moto.text);
		Assert.Equal ("Player", Moto.gameObject.tag);
		Assert.Equal (GameObject.Find ("StartPos").transform.position, Moto.transform.position);
		Mesh mesh = (Moto.boneRoot.renderer as SkinnedMeshRenderer).sharedMesh;
		Assert.Equal ("paintedMesh", mesh.name);
		Assert.Equal (Global.instance.paintIndexes[3], mesh.colors[0]);
		Assert.Equal (Moto.boneRoot, Global.rider.transform.parent);
		Assert.True (Global.rider.anim.IsPlaying ("Start1"));
		// gas and nitro before the green light do nothing
		Game.Run ("axis Vertical 1", "press Fire1", "wait 1");
		Assert.False (Moto.controlling);
		// Nitro starts half full.
		Assert.Equal (0.5f, Moto.nitroAmount);
		Assert.Equal (0f, Moto.rpm);
		Assert.Equal (0f, Moto.trackTimer);
		// the fifth light unlocks the controls, the intro goes, the timer runs
		s = Game.Run ("axis Vertical 0", "wait 2", "show");
		Assert.True (Moto.controlling);
		Assert.True (GameObject.Find ("StartPos").GetComponent<StartPos> ().light5.active);
		Assert.DoesNotContain ("Quality", s);
		Assert.Contains ("hud: 0:00.9", s);
	}

	[Fact]
	public void ARestartFromTheTrackStartsFast (){
		Race ();
		Assert.False (Global.instance.fastStart);
		Game.Run ("click Pause", "wait 0.3", "click Restart", "wait 1.5");
		Assert.True (Global.instance.fastStart);
		Assert.True (Moto.controlling);	// at the second light, not the fourth
		Assert.True (GameObject.Find ("StartPos").GetComponent<StartPos> ().light3.active);
	}

	// ---- riding and HUD

	[Fact]
	public void ThrottleBrakeLeanAndNitroReachTheBike (){
		Race ();
		ConfigurableJoint back = Moto.bodyWheelB.GetComponent<ConfigurableJoint> (), front = Moto.bodyWheelF.GetComponent<ConfigurableJoint> ();
		Game.Run ("axis Vertical 1", "wait 0.3");
		Assert.Equal (JointDriveMode.Velocity, back.angularXDrive.mode);
		Assert.Equal (Moto.motorPower, back.angularXDrive.maximumForce);
		// The drive's target is in radians, so targetSpeed is converted from degrees.
		Assert.Equal (Moto.targetSpeed * Mathf.Deg2Rad, back.targetAngularVelocity.x, 3);
		Assert.Equal (JointDriveMode.None, front.angularXDrive.mode);
		Assert.True (Moto.rpm > 0.4f);
		Assert.Contains (Moto.bodyRoot.GetComponentsInChildren<AudioSource> (), a => a.isPlaying && a.clip.name == "engineAcc");
		// held 3 s: the drive spins the back wheel to full speed, the engine works at full throttle, and the bike
		// stays level on both wheels under the anti-wheelie's push
		Game.Run ("wait 2.7");
		Assert.Equal (-Moto.targetSpeed * Mathf.Deg2Rad, Moto.bodyWheelB.angularVelocity.z, 3);
		Assert.Contains (Moto.bodyRoot.GetComponentsInChildren<AudioSource> (), a => a.isPlaying && a.clip.name.StartsWith ("engineHigh"));
		Assert.True (Moto.wheelB.inTouch && Moto.wheelF.inTouch && !Moto.crashed);
		Assert.InRange (Mathf.DeltaAngle (0, Moto.bodyRoot.transform.eulerAngles.z), -3, 3);
		Game.Run ("axis Vertical -1", "wait 0.5");
		Assert.Equal (JointDriveMode.Velocity, front.angularXDrive.mode);
		Assert.Equal (Moto.brakePower, front.angularXDrive.maximumForce);
		Assert.True (Moto.rpm < 0.2f);
		Assert.Contains (Moto.bodyRoot.GetComponentsInChildren<AudioSource> (), a => a.isPlaying && a.clip.name == "engineRelease");
		// in the air the weight goes back and the lean torque turns the bike back
		Game.Run ("axis Vertical 0", "move 0 3", "axis Horizontal -1", "wait 0.1", "axis Horizontal 0");
		Assert.True (Moto.bodyRoot.centerOfMass.x > 0.05f);
		Assert.True (Moto.bodyRoot.angularVelocity.z > 1);
		// on the ground nitro rides the bike on, spends the bar, fires the jet and whitens the screen; with the bar
		// empty Fire1 does nothing
		Game.Run ("move 0 -4", "press Fire1", "wait 0.02");
		Assert.True (Moto.inNitro);
		Assert.True (Moto.GetComponentInChildren<Jet> ().isActive);
		Assert.NotNull (GameObject.Find ("whitening"));
		// The half-full bar lasts about half a second; a press on the empty bar starts nothing.
		Game.Run ("wait 0.5", "press Fire1", "wait 0.02");
		Assert.Equal (0f, Moto.nitroAmount);
		Assert.False (Moto.inNitro);
		Assert.False (Moto.GetComponentInChildren<Jet> ().isActive);
		Game.Run ("wait 1");
		Assert.Equal (0f, GameObject.Find ("nitroBar").transform.localScale.x, 2);
		Assert.True (Moto.bodyRoot.position.x > 5.5f && Moto.wheelB.inTouch && Moto.wheelF.inTouch && !Moto.crashed);
	}

	// ---- tricks and bonuses

	[Fact]
	public void ACanCanLandedScoresAndFillsTheNitro (){
		Race ();
		string s = Jump (0.85f, "Trick1");
		Assert.Contains ("+ 700", s);
		Assert.Contains ("Can Can | Perfect landing!", s);
		Assert.Equal (700, Moto.score);	// 50 and a perfect landing's 20, times 10
		Assert.Equal (1f, Moto.nitroAmount);
		Assert.Equal (1, Moto.totalLandedTricks);
		// landed past 3/4 of the trick: no perfect landing (in its first half it crashes, see the crash tests)
		Jump (1.4f, "Trick1");
		Assert.False (Moto.crashed);
		// 500 = 50 × 10, with no perfect-landing share.
		Assert.Equal (700 + 500, Moto.score);
	}

	// Z, X, C are 1, 2, 3: a trick starts whose combo ends the keys, if the rider has learned it
	[Theory]
	[InlineData ("Trick3", null)]				// Nohander: not learned
	[InlineData ("Trick1 Trick2", "Nac Nac")]	// 12 is Superman's, locked
	public void TrickKeysStartTheLearnedTrickTheirComboEnds (string keys, string trick){
		Race ();
		Game.Run ("axis Horizontal 0.01", "move 5 3");
		foreach (string k in keys.Split (' '))
			Game.Run ("press " + k, "wait 0.05");
		Game.Run ("wait 0.2");
		Assert.Equal (trick, Moto.curTrick != null ? Moto.curTrick.name : null);
		Assert.Equal (trick != null, Moto.inTrick);
		if (trick != null)
			Assert.True (Global.rider.anim.IsPlaying (Moto.curTrickAnim));
	}

	[Fact]
	public void TrickKeysOnTheGroundStartNothing (){
		Race ();
		Game.Run ("press Trick1", "wait 0.3");
		Assert.False (Moto.inTrick);
	}

	[Fact]
	public void TwoTricksInOneJumpAreACombo (){
		Race ();
		// a Can Can, then a Nac Nac as its animation ends, held level (lean and brake cancel)
		Game.Run ("axis Horizontal -0.0099", "axis Vertical -0.01", "move 5 3", "press Trick1", "wait 1", "press Trick2");
		string s = Game.Run ("wait 0.77", "move 3 -5", "wait 0.05", "axis Horizontal 0", "axis Vertical 0", "show");
		Assert.Contains ("Can Can | Nac Nac | Perfect landing! | 2X PRO Combo!", s);
		Assert.Equal (1500, Moto.score);	// 50 and 60, perfect 20, combo 20
		Assert.Equal (2, Moto.totalLandedTricks);
	}

	[Fact]
	public void FullNitroAtATrickSlowsTimeAndLandsANitroCombo (){
		Race ();
		Jump (0.85f, "Trick1");
		Assert.Equal (1f, Moto.nitroAmount);
		// nitro fired on the take-off, a Can Can and a Nac Nac
		Game.Run ("wait 1", "axis Horizontal 0.01", "press Trick1", "wait 0.1", "press Fire1", "wait 0.03", "move 5 3", "wait 0.12", "move 0 0");
		Assert.True (Moto.inNitroCombo);
		Game.Run ("wait 0.6");
		Assert.Equal (0.1f, Time.timeScale);	// the trick's moment
		Assert.NotNull (GameObject.Find ("blackening"));
		Game.Run ("wait 0.3", "press Trick2", "wait 1.2");
		// Slow motion eases back: 0.8 here, and 1 by 0.6 s after the landing.
		Assert.Equal (0.8f, Time.timeScale, 2);
		string s = Game.Run ("move 3 -5", "wait 0.05", "show");
		Assert.Contains ("Can Can | Nac Nac | Perfect landing! | Nitro Combo! | 2X PRO Combo!", s);
		// 1700 is the earlier combo's 1500 plus 200: the nitro combo adds 20, times 10.
		Assert.Equal (700 + 1700, Moto.score);
		Assert.False (Moto.inNitroCombo);
		Game.Run ("wait 0.6");
		Assert.Equal (1f, Time.timeScale);
	}

	[Fact]
	public void LeaningBackRoundInTheAirLandsABackflip (){
		Race ();
		Turn (2);
		Assert.Contains ("Backflip", Game.Run ("show"));
		Game.Run ("move 3 -5", "wait 0.05");
		Assert.False (Moto.crashed);
		Assert.Equal (1500, Moto.score);
	}

	/// <summary>
	/// 630 = 42 × 1.5 × 10. 140 = 9 × 1.5 = 13.5, rounded to 14, × 10. This is the same rule as the
	/// crash flight's bonus below.
	/// </summary>
	[Theory]
	[InlineData ("move 1 1", 9, "9m High jump", 140)]
	[InlineData ("move 42 0", 1, "42m Long jump", 630)]
	public void HighAndLongJumpsGiveBonuses (string step, int steps, string bonus, int score){
		Race ();
		Game.Run ("axis Horizontal 0.01", "move 1 1", "wait 0.05");
		for (int i = 0; i < steps; i++)
			Game.Run (step, "wait 0.05");
		Assert.Contains (bonus, Game.Run ("show"));
		// 2 m on and 20 m down lands the bike from any height reached.
		Game.Run ("move 2 -20", "wait 0.05");
		Assert.Equal (score, Moto.score);
	}

	// ---- crash and respawn

	[Fact]
	public void ACrashReleasesTheRiderWhoRespawnsAtTheCheckpointWithItsNitro (){
		Race ();
		Game.Run ("move 25 0", "wait 0.2");
		// From x 5, 25 m on reaches the checkpoint at 30.
		Assert.True (Cp (30).GetComponent<Checkpoint> ().isActive);
		// The bar is burnt after the checkpoint was reached; the respawn gives back the 0.5 held
		// then.
		Game.Run ("press Fire1", "wait 0.5", "move 5 0");
		Assert.Equal (0f, Moto.nitroAmount);
		Trick canCan = Array.Find (Global.rider.tricks, t => t.name == "Can Can");
		Game.Run ("axis Horizontal 0.01", "move 5 1", "press Trick1", "wait 0.58");
		Assert.True (canCan.active);
		Game.Run ("move 0 -2", "wait 0.05", "axis Horizontal 0");	// down in the trick's first half
		Assert.True (Moto.crashed);
		Assert.False (Moto.controlling);
		Assert.Null (Global.rider.transform.parent);
		Assert.NotNull (GameObject.Find ("blackening"));
		Assert.False (canCan.active);
		Assert.Equal (0, Moto.score);
		// he lies still: a second later he is back on the bike at the checkpoint, with its nitro
		Game.Run ("wait 1.2");
		Assert.False (Moto.crashed);
		Assert.True (Moto.controlling);
		Assert.Equal (Moto.boneRoot, Global.rider.transform.parent);
		Assert.True (Mathf.Abs (Cp (30).position.x + 1 - Moto.bodyWheelF.position.x) < 0.5f);
		Assert.Equal (0.5f, Moto.nitroAmount);
		Assert.Equal (0.8f, Moto.bodyRoot.position.y, 3);	// as high as at the start
		// a jump whose lean tilts the bike lands on both wheels
		Game.Run ("move 0 5", "axis Horizontal -0.01", "wait 2");
		Assert.True (Mathf.Abs (Mathf.DeltaAngle (0, Moto.bodyRoot.transform.eulerAngles.z)) > 2);
		Game.Run ("move 1 -5", "axis Horizontal 0", "wait 0.1");	// down as far as it went up
		Assert.True (Moto.wheelB.inTouch && Moto.wheelF.inTouch);
		// twice more down in the Can Can from 3 m, 0.55 s in: the bike lies with its fork pressed in, and is back at the
		// checkpoint at rest, where it stays
		for (int i = 0; i < 2; i++){
			// 0.55 s into the Can Can is in its first half, so it crashes. A fork above -0.09 is
			// pressed in from its rest at -0.1.
			Game.Run ("move 0 3", "press Trick1", "wait 0.55", "move 1 -3", "wait 0.9");
			Assert.True (Moto.crashed);
			Assert.True (Moto.bodySuspF.transform.localPosition.y > -0.09f);
			Game.Run ("wait 0.3");
			Assert.True (Moto.controlling);
			Assert.Equal (0.8f, Moto.bodyRoot.position.y, 3);
			// Checked twice, a second apart, so the bike stays at rest rather than merely passing
			// through it.
			AtRest ();
			Game.Run ("wait 1");
			AtRest ();
		}
		// and a combo lands
		Game.Run ("axis Horizontal -0.0099", "axis Vertical -0.01", "move 5 3", "press Trick1", "wait 1", "press Trick2");
		Assert.Contains ("Nac Nac | Perfect landing! | 2X PRO Combo!", Game.Run ("wait 0.77", "move 3 -5", "wait 0.05", "axis Horizontal 0", "axis Vertical 0", "show"));
		RidesOn ();
	}

	// on both wheels, the bike rides on under throttle for 3 s without a crash
	static void RidesOn (){
		Game.Run ("axis Vertical 1", "wait 3", "axis Vertical 0");
		Assert.True (Moto.wheelB.inTouch && Moto.wheelF.inTouch && !Moto.crashed);
		Assert.InRange (Mathf.DeltaAngle (0, Moto.bodyRoot.transform.eulerAngles.z), -3, 3);
	}

	// turned over in the air, then down: on a wheel upside down, or on the rider's back; or set down nose first, the
	// ground driving the fork up hard (> 10 m/s), which crashes a bike turned 41 to 90 degrees from the ground only
	[Theory]
	[InlineData (1.47f, false, true)]
	[InlineData (1, false, true)]
	[InlineData (0.36f, true, true)]		// 49 degrees
	[InlineData (0.32f, true, false)]		// 38 degrees
	public void ATurnedBikeCrashesLandingOverOrOnAHardForkHit (float lean, bool noseFirst, bool crash){
		Race ();
		// At 0.3 lean, 0.36 s gives 49 degrees and 0.32 s gives 38, either side of the 41 that
		// crashes.
		if (noseFirst){
			Game.Run ("move 0 4", "axis Horizontal 0.3", string.Format (CultureInfo.InvariantCulture, "wait {0}", lean), "axis Horizontal 0", "move 0 -6", "wait 0.05");
			// The hard-hit sound plays in both nose-first rows, so only the angle decides the
			// crash.
			Assert.Contains (Global.instance.suspHighSound, Moto.bodySuspF.audio.oneShots);
		}
		else {
			// Turn(1) is 175 degrees, upside down; Turn(1.47) is about 257.
			Turn (lean);
			Assert.False (Moto.crashed);
			Game.Run ("move 0 -5", "wait 0.1");
		}
		Assert.Equal (crash, Moto.crashed);
	}

	[Fact]
	public void ACrashFlightScoresAndWithNoCheckpointHeRespawnsWhereHeLies (){
		Race ();
		// a backflip too low: the bike comes round onto the rider, who is thrown off
		Game.Run ("move 0 0.5", "axis Horizontal -1", "wait 0.4", "axis Horizontal 0", "wait 0.2");
		Assert.True (Moto.crashed);
		// x 5 is short of the first checkpoint, so none is set.
		Assert.Null (Moto.curCheckpoint);
		string s = Game.Run ("wait 2.5", "show");
		Assert.Contains ("m Crash Flight!", s);
		float cam = Camera.main.transform.position.x, x = Global.rider.body.position.x;
		Assert.True (Mathf.Abs (cam - x) < 1 && Mathf.Abs (cam - Moto.bodyRoot.position.x) > 5);	// the camera went with him
		Game.Run ("move 0 0");		// down on the ground, he lies still
		// The flight bonus is metres from the crash point × 1.5, rounded, × 10: 8 m gives 120. It
		// is read before the next frame scores it.
		int bonus = Mathf.RoundToInt (Vector3.Distance (Global.rider.body.position, Moto.crashPos) * 1.5f) * 10;
		Game.Run ("wait 0.05");
		Assert.Equal (bonus, Moto.score);
		Game.Run ("wait 1.2");
		Assert.True (Moto.controlling);
		// With no checkpoint, the respawn is where the rider lies.
		Assert.True (Mathf.Abs (x - Moto.bodyWheelF.position.x) < 0.5f);
		RidesOn ();
	}

	// the suspension: set down nose first the ground drives the fork up (its crash sound), rear first it turns the swing
	// arm; a second later both are back in their places and the bike rests at its rest height on both wheels
	[Fact]
	public void SetDownsWorkTheForkAndTheSwingArm (){
		Race ();
		Game.Run ("move 0 4", "axis Horizontal 0.3", "wait 0.4", "axis Horizontal 0", "move 0 -6", "wait 0.05");
		Assert.Contains (Global.instance.forkCrashSound, Moto.bodySuspF.audio.oneShots);
		Game.Run ("wait 1.2");
		AtRest ();
		Game.Run ("press Restart", "wait 1.5", "move 5 0", "wait 0.2");
		// Leaning back for 0.18 s lands rear first; either swing-arm sound passes.
		Game.Run ("move 0 4", "axis Horizontal -1", "wait 0.18", "axis Horizontal 0", "move 0 -6", "wait 0.1");
		Assert.Contains (Moto.bodySuspB.audio.lastOneShot, new[] { Global.instance.suspLowSound, Global.instance.suspHighSound });
		Assert.False (Moto.crashed);
		Game.Run ("wait 1");
		AtRest ();
	}

	// the fork and the swing arm in their places, the bike at its rest height on both wheels
	static void AtRest (){
		Assert.True (Vector3.Distance (Moto.bodySuspF.transform.localPosition, new Vector3 (-0.45f, -0.1f, 0)) < 0.005f);
		Assert.InRange (Mathf.DeltaAngle (0, Moto.bodySuspB.transform.localEulerAngles.z), -0.5f, 0.5f);
		Assert.InRange (Moto.bodyRoot.position.y, 0.795f, 0.805f);
		Assert.True (Moto.wheelB.inTouch && Moto.wheelF.inTouch && !Moto.crashed);
	}

	// ---- checkpoints, laps and finish

	[Fact]
	public void TheFinishPaysPlacePrizeBonusAndUnlocks (){
		Race ();
		Jump (0.85f, "Trick1");
		Jump (0.85f, "Trick2");
		Assert.Equal (1500, Moto.score);
		string s = ToFinish ();
		Assert.Contains ("[msFinish in cross]", s);
		Assert.Contains ("Position\n  1st\n", s);
		Assert.Contains ("Reward\n  $500\n  Tricks\n  2\n  Score\n  1500\n  Bonus\n  $200\n", s);
		foreach (string t in new[] { "$200 Finish in 2:00", "$150 Lead a lap", "$300 Win without a crash", "Track Big Air", "Power upgrade", "Second color" })
			Assert.Contains ("  " + t + "\n", s);
		// 500 held before, the $500 reward, the $200 score bonus, and challenges 200 + 150 + 300 =
		// 650. The track screen shows the $1850.
		Assert.Equal (500 + 500 + 200 + 650, Global.instance.money);
		s = Game.Run ("click OK", "wait 1", "click Dusty Cross", "wait 0.5", "show");
		Assert.Contains ("[msTrack in newMenu]\n  $1850\n", s);
		Assert.Contains ("Score : 1500", s);
		Assert.False (Global.instance.levels[2].isLocked);
	}

	[Fact]
	public void LapsCountAtTheStartLineAndOnlyTheLastLapFinishes (){
		Race ();
		foreach (float x in new[] { 30f, 60 }){
			Game.Run (Move (x - Moto.bodyRoot.position.x), "wait 0.1");
			Assert.True (Cp (x).GetComponent<Checkpoint> ().isActive);
		}
		// From 60, 45 m on reaches 105.
		string s = Game.Run ("move 45 0", "wait 0.1", "show");	// 105: over lap 1's finish line (97) and the start line
		Assert.False (Moto.finished);
		Assert.Equal (2, Moto.curLap);
		Assert.Contains ("2 of 2", s);
		Assert.Contains ("Lap time : 0:", s);
		// 105 + 65 + 30 = 200.
		Game.Run ("move 65 0", "wait 0.3", "move 30 0", "wait 0.3");	// 200: over the finish line (197) on the last lap
		Assert.True (Moto.finished);
		Assert.False (Moto.controlling);
	}

	// behind rivals' faster rides: 2nd pays its prize and the score bonus; 4th pays nothing, not even the bonus;
	// only what is still locked is named
	[Theory]
	[InlineData (1, "2nd", "$300", "$200", 500)]
	[InlineData (3, "4th", "$0", "$0", 0)]
	public void APlaceBehindRivalsPaysItsPrize (int rivals, string place, string reward, string bonus, int money){
		Race ();
		ToFinish ();
		// Each earlier finish rides as a rival: rivals - 1 more races after the first.
		for (int i = 1; i < rivals; i++){
			Game.Run ("click OK", "wait 1");
			Again ();
			ToFinish ();
		}
		Game.Run ("click OK", "wait 1");
		Again ();
		if (rivals == 1)
			foreach (MotoControl b in Global.instance.bikes)
				b.paintUnlocked = false;		// the only unlock still locked
		Jump (0.85f, "Trick1");
		Jump (0.85f, "Trick2");
		int before = Global.instance.money;
		string s = ToFinish (196.5f);	// just short of the rivals, who stand on the line
		Assert.Contains ("Position\n  " + place + "\n  Time\n", s);
		Assert.Contains ("Reward\n  " + reward + "\n", s);
		Assert.Contains ("Bonus\n  " + bonus + "\n", s);
		if (rivals == 1)
			Assert.Contains ("Win to unlock Second color\n", s);
		else
			Assert.DoesNotContain ("Win to unlock", s);	// all had
		// Money is counted as the gain over this race only.
		Assert.Equal (money, Global.instance.money - before);
	}
}
