using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The track and effects components where the example's scenes place them (every track's scenery, the
// bikes, the Jet, the menu's side bar, the loading scene's cursor, the generated Random Sprint), run from the start
// and checked by their effect.
public class ComponentTests {
	// a race from a fresh start, controls unlocked, the bike at rest on the ground
	static MotoControl Race (string level = "Dusty Cross"){
		Game.Boot ();
		// Each wait lets a menu tween or the countdown finish before the next click; the last 4.5
		// s covers the start lights.
		Game.Run ("click Play", "wait 4.5", "click Skip", "wait 1", "click " + level, "wait 0.5", "click Start race", "wait 4.5");
		// Putting the bike down, then 0.5 s, lets it settle before the test acts.
		Rest ();
		Game.Run ("wait 0.5");
		return Global.moto;
	}

	// the bike put down on the ground where it is
	static void Rest (){ Game.Run (string.Format (CultureInfo.InvariantCulture, "move 0 {0}", 0.8f - Global.moto.bodyRoot.position.y)); }

	/// <summary>
	/// move is relative, so this gives the offset from the body's x to the target x.
	/// </summary>
	static string To (float x){ return string.Format (CultureInfo.InvariantCulture, "move {0} 0", x - Global.moto.bodyRoot.position.x); }

	// frames with the bike held at rest where it is (the ground's and the joints' work)
	static void Held (int frames){
		// Each step is one frame of 0.0167 s, about 60 a second, with a zero move that holds the
		// bike in place.
		for (int i = 0; i < frames; i++)
			Game.Run ("move 0 0", "wait 0.0167");
	}

	static Transform Find (string name){ return GameObject.Find (name).transform; }

	static ParticleEmitter Parts (string name){ return GameObject.Find (name).GetComponent<ParticleEmitter> (); }

	/// <summary>
	/// The default tolerance is 1 cm.
	/// </summary>
	static void Near (Vector3 a, Vector3 b, float tol = 0.01f){ Assert.True ((a - b).magnitude < tol, a.x + "," + a.y + "," + a.z + " vs " + b.x + "," + b.y + "," + b.z); }

	/// <summary>
	/// The sum of the red, green and blue differences must be under 0.01; alpha is not compared.
	/// </summary>
	static void Near (Color a, Color b){ Assert.True (Mathf.Abs (a.r - b.r) + Mathf.Abs (a.g - b.g) + Mathf.Abs (a.b - b.b) < 0.01f, a.r + "," + a.g + "," + a.b); }

	// ---- generated track and looping sections

	[Fact]
	public void RandomSprintIsLaidEndToEndRespawnsAtItsCheckpointsAndFinishesPastItsEnd (){
		MotoControl moto = Race ("Random Sprint");
		// a plain start, then thirty random parts each with a plain stretch after it and a checkpoint at its end
		List<TrackObject> pieces = Object.FindObjectsOfType (typeof (TrackObject)).Cast<TrackObject> ().OrderBy (t => t.transform.position.x).ToList ();
		// Only clones count, so a checkpoint placed in the scene itself is left out.
		List<Transform> cps = GameObject.FindGameObjectsWithTag ("Checkpoint").Select (c => c.transform).Where (c => c.name == "Checkpoint(Clone)").OrderBy (c => c.position.x).ToList ();
		// 61 is the start, 30 random parts and the 30 plain stretches after them.
		Assert.Equal (61, pieces.Count);
		Assert.Equal (30, cps.Count);
		Assert.Contains (pieces, p => p.name == "Jump(Clone)");
		Assert.Contains (pieces, p => p.name == "Bumps(Clone)");
		// Each piece sits centred at pos plus half its scaled length. The next one starts 0.1
		// (scaled) before its end: length 10, scale 1, pos 3 gives centre 8 and next pos 12.9.
		float pos = 3;
		for (int i = 0; i < pieces.Count; i++){
			Transform p = pieces[i].transform;
			Assert.Equal (i % 2 == 0, p.name == "Plain(Clone)");
			Assert.Equal (pos + pieces[i].length * p.localScale.x / 2, p.position.x, 2);
			pos += (pieces[i].length - 0.1f) * p.localScale.x;
		}
		// The generator's lastPos must be the end of the last piece, and the last checkpoint
		// stands 2 m before it.
		Assert.Equal (GameObject.Find ("TrackGenerator").GetComponent<TrackGenerator> ().lastPos, pos, 2);
		Assert.Equal (pos - 2, cps[29].position.x, 2);
		// two rows of background pieces every 10 m: along 1200 m, then along the track
		Assert.Equal (121 + Mathf.RoundToInt (pos / 10) + 1, GameObject.FindObjectsOfType (typeof (Transform)).Count (t => t.name == "Hill(Clone)"));

		// past the first checkpoint a crash respawns the bike at it
		Game.Run (To (cps[0].position.x + 2), "wait 0.2");
		// Two metres past the first checkpoint, it becomes the bike's current one.
		Assert.Same (cps[0].GetComponent<Checkpoint> (), moto.curCheckpoint);
		Game.Run ("press Crash", "wait 1.2");
		Assert.False (moto.crashed);
		// The respawn puts the front wheel within 0.5 m of 1 m past the checkpoint.
		Assert.True (Mathf.Abs (cps[0].position.x + 1 - moto.bodyWheelF.position.x) < 0.5f);
		// the finish stands past the longest track the generator lays
		Assert.True (pos < 3080);
		// 3081 clears the 3080 bound asserted above, so the finish is crossed whatever length was
		// laid.
		Game.Run (To (3081), "wait 3");
		string screen = Game.Run ("show");
		Assert.Contains ("[msFinish in sprint]", screen);
		Assert.Contains ("1st", screen);
	}

	[Fact]
	public void TrackSectionsJumpAheadAndBackAsTheCameraPassesAndMarkTheLap (){
		MotoControl moto = Race ();
		Transform start = Find ("StartPos");
		// the camera past StartPos + 50 + 25: the start (new lap) moves ahead by 50 + 50
		Game.Run ("move 80 0", "wait 0.5");
		// The camera at about 80 is past 75, so the start jumps from 0 to 100.
		Assert.Equal (100, start.position.x, 3);
		Assert.True (moto.lapPassed);
		// back below StartPos - 50 + 20: back again, and the lap no longer passed
		Game.Run ("move -50 0", "wait 0.5");
		// Back below 20, the start returns to 0.
		Assert.Equal (0, start.position.x, 3);
		Assert.False (moto.lapPassed);
		// ahead again and over the moved start: the second lap
		Game.Run ("move 50 0", "wait 0.5", "move 25 0", "wait 0.5");
		// Crossing the moved start counts the second lap and clears lapPassed.
		Assert.Equal (100, start.position.x, 3);
		Assert.Contains ("2 of 2", Game.Run ("show"));
		Assert.False (moto.lapPassed);
	}

	// ---- scenery

	[Fact]
	public void TrackSceneryFollowsCameraBikeAndTime (){
		MotoControl moto = Race ();
		Transform cam = Camera.main.transform, sky = Find ("Sky"), mill = Find ("Mill"), plane = Find ("Plane"), shadow = moto.transform.Find ("Shadow");
		// Start values for the rates checked below: the sky's height over the camera, the mill's
		// turn, the plane's x and the time.
		float skyUp = sky.position.y - cam.position.y, turn = mill.localEulerAngles.z, planeX = plane.position.x, t0 = Time.time;
		Game.Run ("move 32.5 0", "wait 1");
		// the sky 20 m ahead of the camera, at its height above it (as the camera stood in Update)
		Assert.Equal (cam.position.x + 20, sky.position.x, 1);
		Assert.Equal (skyUp, sky.position.y - cam.position.y, 1);
		Assert.Equal (300, sky.position.z);
		// wind slides its texture 0.2 a second; the mill turns 1 rad/s; the fire steps through its 8 x 8 frames
		Assert.Equal (0.2f * Time.time, Find ("Wind").renderer.sharedMaterial.mainTextureOffset.x, 3);
		// DeltaAngle brings both angles into -180..180 so a wrap past 360 does not fail the match;
		// the mill turns the z angle down.
		Assert.Equal (Mathf.DeltaAngle (0, turn - (Time.time - t0) * Mathf.Rad2Deg), Mathf.DeltaAngle (0, mill.localEulerAngles.z), 0);
		Vector2 frame = Find ("Fire").renderer.material.mainTextureOffset;
		// Offsets must be multiples of 1/8. % is exact here because 0.125 is a power of two, and
		// the sum above 0 rules out the first frame at 0,0.
		Assert.True (frame.x + frame.y > 0 && frame.x % 0.125f == 0 && frame.y % 0.125f == 0);
		// the bike at 32.5, a quarter past a 10 m light: turned 30 degrees, half as bright
		Assert.Equal (30, Find ("Spot").eulerAngles.y, 0);
		Assert.Equal (0.5f, Find ("Spot").GetComponent<Light> ().intensity, 1);
		// the projector wanders off straight down; the plane flies by at 20 to 30 m/s
		Vector3 look = Find ("Projector").forward;
		Assert.True ((look + Vector3.up).magnitude > 0.05f && look.y < -0.5f);
		Assert.InRange ((planeX - plane.position.x) / (Time.time - t0), 20, 30);
		Assert.Contains (plane.renderer.sharedMaterials[1].mainTexture, plane.GetComponent<Proletator> ().textures);
		// each crowd picked one of the four cheers
		for (int i = 1; i <= 3; i++)
			Assert.StartsWith ("cheer", Find ("Crowd" + i).audio.clip.name);
		// the bike's shadow on the ground under it, facing up, sized by height; none without ground within 3 m
		Near (shadow.position, new Vector3 (moto.bodyRoot.position.x, 0.03f, 0));
		Near (shadow.forward, Vector3.up);
		// 1.5 m higher takes 0.5 off the shadow's scale: 1.99 to 1.49.
		Assert.Equal (1.99f, shadow.localScale.x, 3);
		Game.Run ("move 0 1.5", "wait 0.1");
		Assert.Equal (1.49f, shadow.localScale.x, 3);
		// 3.5 m up is past the 3 m reach, so the shadow is hidden.
		Game.Run ("move 0 2", "wait 0.1");
		Assert.False (shadow.renderer.enabled);
	}

	[Fact]
	public void TheLoadingCursorFollowsTheMouseAndTheSideBarBackgroundItsPanel (){
		// 0.5 s keeps the boot in the loading scene, which lasts 3 s.
		Game.Boot (true, 0.5f);
		Game.Run ("mouse 512 192", "wait 0.1");
		// Mouse 512,192 lands at 0.5,0.25 of the screen (as for 1024 x 768), 5 m before the
		// camera.
		Near (Find ("Cursor").position, new Vector3 (0.5f, 0.25f, 5));
		Assert.False (Screen.showCursor);
		// the track list opens scrolled to the chosen level's tier: the background goes with the panel
		Game.Run ("wait 2.5", "click Play", "wait 4.5", "click Skip", "wait 1", "click Random Sprint", "wait 0.5", "click Main menu", "wait 1", "click Play", "wait 1");
		// By now the loading scene has ended and the menu was reopened on Random Sprint's tier.
		Transform bg = Find ("SideBarBG");
		Assert.True (bg.localPosition.y > 100);
		Assert.Equal (Global.menuControl.scrollPanel.localPosition.y, bg.localPosition.y);
	}

	// ---- particles

	// every particle's size within [min, max], and not all of one size
	static void Sizes (string emitter, float min, float max){
		Particle[] ps = Parts (emitter).particles;
		Assert.NotEmpty (ps);
		Assert.All (ps, p => Assert.True (p.size >= min && p.size <= max, emitter + " " + p.size));
		// A single particle cannot show two sizes, so it passes alone.
		Assert.True (ps.Length == 1 || ps.Select (p => p.size).Distinct ().Count () > 1, emitter);
	}

	[Fact]
	public void RidingEmitsSkidPiecesDustSmokeAndDirt (){
		MotoControl moto = Race ();
		// gas on the ground spins the back wheel: skid, pieces of ground, dust; the engine smokes
		Game.Run ("axis Vertical 1", "wait 0.4", "axis Vertical 0");
		// a wheel in dirt splashes it
		moto.wheelF.OnDirt ();
		Sizes ("PartsSkid", 3, 6);
		Sizes ("PartsPieces", 0.33f, 0.66f);
		Sizes ("PartsDust", 1, 2);
		Sizes ("PartsSmoke", 0.2f, 0.5f);
		Sizes ("PartsDirt", 2, 4);
		// One dirt splash gives exactly five particles, each with its own velocity.
		Assert.Equal (5, Parts ("PartsDirt").particleCount);
		Assert.All (Parts ("PartsDirt").particles, p => Assert.True (p.energy >= 2 && p.energy <= 4));
		Assert.True (Parts ("PartsDirt").particles.Select (p => p.velocity).Distinct ().Count () == 5);
		Assert.All (Parts ("PartsSkid").particles, p => Assert.True (p.energy > 0 && p.energy <= 3));
	}

	// skid and dirt past the limit (300) are skipped for importance 1, past twice it for 2, never for others
	[Theory]
	[InlineData ("skid", 1, 300, true)]
	[InlineData ("skid", 1, 301, false)]
	[InlineData ("dirt", 2, 600, true)]
	[InlineData ("dirt", 2, 601, false)]
	[InlineData ("skid", 0, 1000, true)]
	public void ParticleManagerSkipsSkidAndDirtPastItsLimitsByImportance (string kind, int importance, int before, bool emits){
		MotoControl moto = Race ();
		ParticleManager pm = moto.GetComponent<ParticleManager> ();
		ParticleEmitter e = Parts (kind == "skid" ? "PartsSkid" : "PartsDirt");
		// Emptied first, so the count before the call is exactly before.
		e.particles = new Particle[0];
		for (int i = 0; i < before; i++)
			e.Emit (Vector3.zero, Vector3.zero, 1, 100, Color.white, 0, 0);
		// Particles of energy 100 last through the call, so only the new one can change the count.
		if (kind == "skid")
			pm.EmitSkid (Vector3.up, Vector3.up * 2, 1, 1, importance);
		else
			pm.EmitDirt (Vector3.up, Vector3.up * 2, 1, 1, importance);
		// The new particle is the only change the call may make.
		Assert.Equal (before + (emits ? 1 : 0), e.particleCount);
	}

	// the nitro flame's particles, left behind by a fast bike, are pulled back near the jet at each check (twice a
	// second): then all of four or more lie within 3 m of it, though they were let go 1.5 m apart
	[Fact]
	public void TheJetsParticleBoundaryPullsItsFlameBackNearTheJet (){
		MotoControl moto = Race ();
		// Fire1 stays held, so the jet keeps firing while CheatBoost refills the nitro each step.
		Game.Run ("hold Fire1");
		int pulled = 0;
		for (int i = 0; i < 90; i++){
			// Each step moves the bike 1.5 m, leaving the particles behind unless a check pulls
			// them back.
			Game.Run ("press CheatBoost", "move 1.5 0");
			Jet jet = moto.GetComponentInChildren<Jet> ();
			Particle[] ps = jet.particleEmitter.particles;
			// 3.01 rather than 3 gives room for float error at the boundary.
			if (ps.Length > 3 && ps.All (p => (p.position - jet.transform.position).magnitude <= 3.01f))
				pulled++;
		}
		// One step is enough: the pull-back happens only at each check.
		Assert.True (pulled > 0);
	}

	// ---- bike parts

	static float Shake (MotoControl moto){ return (Camera.main.transform.position - moto.cameraControl.camPos).magnitude; }

	static string OneShot (Transform t){
		// Reads and clears the last one-shot, so the next read sees only a new sound; "" when none
		// played.
		AudioClip c = t.audio.lastOneShot;
		t.audio.lastOneShot = null;
		return c ? c.name : "";
	}

	static void AtPlaces (Rider rider, MotoControl moto){
		Near (rider.armR3.position, moto.transform.Find ("root/fork/handR_place").position);
		Near (rider.armL3.position, moto.transform.Find ("root/fork/handL_place").position);
		Near (rider.legR3.position, moto.transform.Find ("root/footR_place").position);
		Near (rider.legL3.position, moto.transform.Find ("root/footL_place").position);
	}

	[Fact]
	public void BikePartsSoundShakeGripAndCarryTheRider (){
		MotoControl moto = Race ();
		Rider rider = Global.rider;
		Transform fork = moto.bodySuspF.transform, back = moto.bodySuspB.transform;
		// suspension: a slow fork slide or swing arm turn sounds low, a fast one high and shakes the camera
		OneShot (fork);
		// 6 cm in 0.05 s is a slow slide (low sound); the 12 cm below is fast (high sound and
		// shake).
		fork.localPosition += new Vector3 (0, 0.06f, 0);
		Game.Run ("wait 0.05");
		Assert.Equal ("suspLow", OneShot (fork));
		Assert.True (Shake (moto) < 0.01f);
		fork.localPosition += new Vector3 (0, 0.12f, 0);
		Game.Run ("wait 0.05");
		Assert.Equal ("suspHigh", OneShot (fork));
		Assert.True (Shake (moto) > 0.04f);
		Game.Run ("wait 0.5");
		OneShot (back);
		// 3 degrees in 0.05 s sounds low; the 10 degrees below sound high.
		back.localEulerAngles += new Vector3 (0, 0, 3);
		Game.Run ("wait 0.05");
		Assert.Equal ("suspLow", OneShot (back));
		back.localEulerAngles += new Vector3 (0, 0, 10);
		Game.Run ("wait 0.05");
		Assert.Equal ("suspHigh", OneShot (back));
		Assert.False (moto.crashed);

		// the rider: hands and feet on the bike by IK; leaning shifts him forward or back
		Held (2);
		AtPlaces (rider, moto);
		Game.Run ("axis Horizontal 1");
		Held (30);
		Assert.Equal ("Front", rider.curBodyAnim);
		Assert.True (rider.root.localPosition.x < -0.05f);
		AtPlaces (rider, moto);
		Game.Run ("axis Horizontal -1");
		Held (30);
		Assert.Equal ("Back", rider.curBodyAnim);
		Assert.True (rider.root.localPosition.x > 0.05f);
		AtPlaces (rider, moto);
		Game.Run ("axis Horizontal 0");
		// a foot place under the hip, nearer it than the shin is longer than the thigh: the leg folds, its knee up;
		// then it reaches the place again
		Transform foot = moto.transform.Find ("root/footR_place");
		Vector3 place = foot.position;
		// The foot place 5 cm under the hip makes the knee rise more than 30 cm above the hip.
		foot.position = rider.legR1.position - new Vector3 (0, 0.05f, 0);
		Held (1);
		Assert.True (rider.legR2.position.y > rider.legR1.position.y + 0.3f);
		foot.position = place;
		Held (2);
		AtPlaces (rider, moto);

		// gas spins the back wheel on the spot: it skids and sounds it
		Rest ();
		Game.Run ("axis Vertical 1", "wait 0.4", "axis Vertical 0");
		Assert.Equal ("skid", moto.bodyWheelB.audio.clip.name);
		Assert.True (moto.bodyWheelB.audio.isPlaying);
		Assert.False (moto.crashed);
	}

	// a ride recorded with gas, then nitro, to the finish; Dusty Cross started again: its rival at the green light
	static Opp Rival (){
		Race ();
		// The first race is recorded with gas and nitro, then finished by cheat; the second start
		// of Dusty Cross brings a rival replaying it.
		Game.Run ("axis Vertical 1", "wait 1", "press CheatBoost", "press Fire1", "wait 1", "axis Vertical 0", "press CheatFinish", "wait 3",
			"click OK", "wait 1", "click Dusty Cross", "wait 0.5", "click Start race", "wait 4.5");
		return (Opp)Object.FindObjectOfType (typeof (Opp));
	}

	// the rival rides the recording: its back wheel turns by its speed and blurs when fast, throws skid and dust,
	// and its jet fires with the nitro
	[Fact]
	public void ARivalsWheelsAndJetFollowItsRide (){
		Opp opp = Rival ();
		MotoControl moto = Global.moto;
		Renderer rim = opp.wheelB.Find ("wheelRear_left").renderer;
		Jet jet = opp.GetComponentInChildren<Jet> ();
		int skid = Parts ("PartsSkid").particleCount, dust = Parts ("PartsDust").particleCount;
		bool fired = false;
		// Waits frame by frame until the rival's back wheel turns at 40 rad/s or more.
		while (opp.wheelBAngSpeed < 40)
			Game.Run ("wait 0.0167");
		Quaternion b0 = opp.wheelB.localRotation;
		Game.Run ("wait 0.0167");
		// One frame's turn is the wheel's speed times deltaTime, in degrees, to one decimal.
		Assert.Equal (opp.wheelBAngSpeed * Time.deltaTime * Mathf.Rad2Deg, (opp.wheelB.localRotation * Quaternion.Inverse (b0)).eulerAngles.z, 1);
		Assert.Same (moto.matWheelBlur, rim.sharedMaterial);
		for (int i = 0; i < 60; i++){
			Game.Run ("wait 0.0167");
			// The jet must fire on at least one of the 60 frames, about 1 s.
			fired |= jet.isActive && jet.audio.isPlaying && jet.particleEmitter.particleCount > 0;
		}
		Assert.True (fired);
		// By the end the nitro is spent: jet off, sound stopped.
		Assert.False (jet.isActive || jet.audio.isPlaying);
		Assert.True (Parts ("PartsSkid").particleCount > skid && Parts ("PartsDust").particleCount > dust);
		Game.Run ("wait 1.5");
		// 1.5 s later the wheel has slowed and its rim is back on the plain material.
		Assert.Same (moto.matWheel, rim.sharedMaterial);
	}

	// a dirt patch tells the wheel it is in dirt each physics step (as a trigger's stay would)
	class Mud : MonoBehaviour {
		public Wheel wheel;
		/// <summary>
		/// Called every physics step, as a trigger's stay would be, for as long as the test runs.
		/// </summary>
		void FixedUpdate (){ wheel.OnStayDirt (); }
	}

	// the front wheel rolling, spinning, in mud or in the air: its drag and its sound
	[Theory]
	[InlineData (0, 5, 0, false, "roll", 0.5f, 2)]
	[InlineData (0, 0, 50, false, "skid", -1, 2)]
	[InlineData (0, 5, 0, true, "wheelDirt", -1, 20)]
	[InlineData (2, 5, 0, false, "", 0, 0)]
	public void WheelDragAndSoundFollowTouchDirtAndSkid (float lift, float speed, float spin, bool mud, string clip, float volume, float drag){
		MotoControl moto = Race ();
		Game.Run ("move 0 " + lift);
		if (mud)
			new GameObject ("").AddComponent<Mud> ().wheel = moto.wheelF;
		for (int i = 0; i < 20; i++){
			// Speeds are set again each frame, so the physics cannot change the wheel's roll, spin
			// or air time between checks.
			foreach (Rigidbody b in moto.bodyRoot.GetComponentsInChildren<Rigidbody> ()){
				b.velocity = new Vector3 (speed, 0, 0);
				// A spin around -z turns the front wheel forward for the test's direction of
				// travel.
				b.angularVelocity = b == moto.bodyWheelF ? new Vector3 (0, 0, -spin) : Vector3.zero;
			}
			Game.Run ("wait 0.0167");
		}
		AudioSource a = moto.bodyWheelF.audio;
		Assert.Equal (drag, moto.bodyWheelF.drag);
		// An empty clip or a volume below 0 means that value is not checked.
		if (clip != "")
			Assert.Equal (clip, a.clip.name);
		if (volume >= 0)
			Assert.Equal (volume, a.volume, 3);
	}

	// the head looks ahead, turned no further than its limits (-60..20, the bike neither climbing nor falling), plus a little shake
	[Theory]
	[InlineData (40, -40)]
	[InlineData (80, -60)]
	[InlineData (-80, 20)]
	public void RiderHeadLooksAheadWithinItsLimits (float pitch, float head){
		MotoControl moto = Race ();
		// Yaw 180 faces the bike the way it rides; the pitch tilts it nose up or down.
		moto.bodyRoot.rotation = Quaternion.Euler (0, 180, pitch);
		Held (2);
		// The head's shake is |sin(time)| x 10 degrees, taken off before the limits are compared.
		float shake = Mathf.Abs (Mathf.Sin (Time.time)) * 10;
		Assert.Equal (head, Mathf.DeltaAngle (0, Global.rider.head.localEulerAngles.z) - shake, 0);
	}

	// ---- mesh vertex colouring

	// a rival's bike painted by its marks (red colour 1, green colour 2, blue the rims, others white), the sun
	// (turned 60 degrees down) baked into all but the rims by how square it falls on each vertex's normal
	[Fact]
	public void ARivalsBikeIsPaintedByItsMarksAndLitByTheSun (){
		Opp opp = Rival ();
		Color[] marks = Global.instance.bikes[0].bikeModel.transform.Find ("root").GetComponent<SkinnedMeshRenderer> ().sharedMesh.colors;
		// The marks' order: colour 1, colour 2, rims, and a black vertex.
		Assert.Equal (new[] { new Color (1, 0, 0), new Color (0, 1, 0), Color.blue, Color.black }, marks);
		Color[] c = opp.root.GetComponent<SkinnedMeshRenderer> ().sharedMesh.colors;
		Color sun = new Color (1, 0.95f, 0.8f);
		// The rim's mark is blue; 0.866 is how square the sun falls on that vertex's normal.
		Near (c[0], Color.blue * 0.866f * sun);
		Near (c[1], Color.white * 0.25f * sun);
		// A black mark stays black whatever the light.
		Near (c[2], Color.black);
		// 0.433 is half of 0.866.
		Near (c[3], Color.white * 0.433f * sun);
	}
}
