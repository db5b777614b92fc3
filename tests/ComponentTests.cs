using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 20–24: the track and effects components, each where the game uses it (the example's cross race or menu,
// or a small scene built here where no example scene holds it), run and checked from their input.
public class ComponentTests {
	// the cross race from a fresh start, controls unlocked, the bike at rest on the ground
	static MotoControl Race (){
		Game.Boot ();
		Game.Run ("click Play", "wait 4.5", "click Skip", "wait 1", "click Dusty Cross", "wait 0.5", "click Start race", "wait 4.5");
		Rest ();
		Game.Run ("wait 0.5");
		return Global.moto;
	}

	// the bike put down on the ground where it is
	static void Rest (){ Game.Run (string.Format (CultureInfo.InvariantCulture, "move 0 {0}", 0.8f - Global.moto.bodyRoot.position.y)); }

	// frames with the bike held at rest where it is (the ground's and the joints' work)
	static void Held (int frames){
		for (int i = 0; i < frames; i++)
			Game.Run ("move 0 0", "wait 0.0167");
	}

	static T Add<T> (string name, float x = 0, float y = 0, float z = 0) where T : Component {
		GameObject g = new GameObject (name);
		g.transform.position = new Vector3 (x, y, z);
		return g.AddComponent<T> ();
	}

	static ParticleEmitter Parts (string name){ return GameObject.Find (name).GetComponent<ParticleEmitter> (); }

	static void Near (Vector3 a, Vector3 b, float tol = 0.01f){ Assert.True ((a - b).magnitude < tol, a.x + "," + a.y + "," + a.z + " vs " + b.x + "," + b.y + "," + b.z); }

	static void Near (Color a, Color b){ Assert.True (Mathf.Abs (a.r - b.r) + Mathf.Abs (a.g - b.g) + Mathf.Abs (a.b - b.b) < 0.01f, a.r + "," + a.g + "," + a.b); }

	// ---- 20. generated track and looping sections

	static GameObject Prefab (string name, float length){
		GameObject g = new GameObject (name);
		g.AddComponent<TrackObject> ().length = length;
		Engine.MakePrefab (g);
		return g;
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void TrackGeneratorLaysBackgroundPartsPlainsAndCheckpoints (bool enabled){
		Game.Boot ();
		TrackGenerator gen = null;
		Engine.RegisterScene ("generated", () => {
			gen = Add<TrackGenerator> ("");
			gen.enabled = enabled;
			gen.plain = Prefab ("plain", 10);
			gen.parts = new[] { Prefab ("jump", 20), Prefab ("bumps", 30) };
			gen.fons = new[] { new GameObject ("fon") };
			gen.checkpoint = new GameObject ("cp");
			gen.checkpoint.tag = "Checkpoint";
			gen.checkpoint.AddComponent<Checkpoint> ();
			Engine.MakePrefab (gen.fons[0]);
			Engine.MakePrefab (gen.checkpoint);
		});
		Engine.LoadLevel ("generated");
		Game.Run ("wait 0.1");
		List<Transform> pieces = Object.FindObjectsOfType (typeof (TrackObject)).Select (t => ((TrackObject)t).transform).OrderBy (t => t.position.x).ToList ();
		List<Transform> fons = Object.FindObjectsOfType (typeof (Transform)).Cast<Transform> ().Where (t => t.name == "fon(Clone)").ToList ();
		GameObject[] cps = GameObject.FindGameObjectsWithTag ("Checkpoint");
		if (!enabled){
			Assert.Empty (pieces);
			Assert.Empty (fons);
			Assert.Empty (cps);
			return;
		}
		// a plain start, then thirty random parts each with a plain stretch after it and a checkpoint at its end
		Assert.Equal (61, pieces.Count);
		Assert.Equal (30, cps.Length);
		float pos = 3;
		List<float> ends = new List<float> ();
		for (int i = 0; i < pieces.Count; i++){
			Transform p = pieces[i];
			float length = p.name == "jump(Clone)" ? 20 : p.name == "bumps(Clone)" ? 30 : 10, scale = p.localScale.x;
			Assert.Equal (i % 2 == 0, length == 10);
			Assert.True (i == 0 ? scale == 10 : i % 2 == 1 ? scale == 1 : scale >= 2 && scale <= 7);
			Assert.Equal (5, p.localScale.z);
			Assert.Equal (pos + length * scale / 2, p.position.x, 3);
			pos += (length - 0.1f) * scale;
			if (i > 0 && i % 2 == 0)
				ends.Add (pos - 2);
		}
		Assert.Equal (gen.lastPos, pos, 2);
		Assert.Contains (pieces, p => p.name == "jump(Clone)");
		Assert.Contains (pieces, p => p.name == "bumps(Clone)");
		Assert.Equal (ends, cps.Select (c => c.transform.position.x).OrderBy (x => x), new FloatNear ());
		// two rows of background pieces every 10 m, turned and scaled at random: along 1200 m, then along the track
		Assert.Equal (121 + Mathf.RoundToInt (pos / 10) + 1, fons.Count);
		Assert.Equal (121, fons.Count (f => f.position.z == 13));
		Assert.All (fons, f => Assert.True (f.position.x % 10 == 0 && f.localScale.y >= 1.6f && f.localScale.y <= 2 && Mathf.Abs (Mathf.DeltaAngle (0, f.eulerAngles.y)) <= 15));
	}

	class FloatNear : IEqualityComparer<float> {
		public bool Equals (float a, float b){ return Mathf.Abs (a - b) < 0.01f; }
		public int GetHashCode (float a){ return 0; }
	}

	[Fact]
	public void TrackSectionsJumpAheadAndBackAsTheCameraPassesAndMarkTheLap (){
		MotoControl moto = Race ();
		Transform start = GameObject.Find ("StartPos").transform;
		// a section that is no new lap, with its own jump: moves by 30 + 10
		TrackSection extra = Add<TrackSection> ("", 5);
		extra.length = 30;
		extra.jumpDist = 10;
		Game.Run ("move 70 0", "wait 0.5");
		Assert.Equal (45, extra.transform.position.x, 3);
		Assert.Equal (0, start.position.x, 3);
		Assert.False (moto.lapPassed);
		// the camera past StartPos + 50 + 25: the start (new lap) moves ahead by 50 + 50
		Game.Run ("move 10 0", "wait 0.5");
		Assert.Equal (100, start.position.x, 3);
		Assert.True (moto.lapPassed);
		// back below StartPos - 50 + 20: back again, and the lap no longer passed
		Game.Run ("move -50 0", "wait 0.5");
		Assert.Equal (0, start.position.x, 3);
		Assert.Equal (5, extra.transform.position.x, 3);
		Assert.False (moto.lapPassed);
		// ahead again and over the moved start: the second lap
		Game.Run ("move 50 0", "wait 0.5", "move 25 0", "wait 0.5");
		Assert.Equal (100, start.position.x, 3);
		Assert.Contains ("2 of 2", Game.Run ("show"));
		Assert.False (moto.lapPassed);
	}

	// ---- 21. scenery

	[Fact]
	public void TrackSceneryFollowsCameraBikeAndTime (){
		MotoControl moto = Race ();
		Transform cam = Camera.main.transform;
		// projectors wander at high detail only
		Global.instance.opDetail = 1;
		MovingProjector still = Add<MovingProjector> ("", 0, 10);
		still.transform.eulerAngles = new Vector3 (90, 0, 0);
		Game.Run ("wait 0.0167");
		Global.instance.opDetail = 2;
		Sky sky = Add<Sky> ("", 0, 30, 100);
		sky.offsetX = 5;
		Shadow shadow = Add<Shadow> ("", 0, 0.03f);
		shadow.gameObject.AddComponent<MeshRenderer> ();
		shadow.caster = moto.bodyRoot.transform;
		Wind wind = Add<Wind> ("");
		wind.gameObject.AddComponent<MeshRenderer> ().sharedMaterial = new Material ();
		wind.speed = 0.5f;
		Rotation mill = Add<Rotation> ("");
		mill.axis = Vector3.forward;
		mill.speed = 2;
		AnimatedMaterial fire = Add<AnimatedMaterial> ("");
		fire.gameObject.AddComponent<MeshRenderer> ();
		fire.speed = 120;
		MovingLight spot = Add<MovingLight> ("");
		spot.gameObject.AddComponent<Light> ();
		MovingProjector proj = Add<MovingProjector> ("", 0, 10);
		proj.transform.eulerAngles = new Vector3 (90, 0, 0);
		RndSound[] crowd = new RndSound[12];
		AudioClip[] clips = { new AudioClip ("cheer1", 1), new AudioClip ("cheer2", 1), new AudioClip ("cheer3", 1), new AudioClip ("cheer4", 1) };
		for (int i = 0; i < crowd.Length; i++){
			crowd[i] = Add<AudioSource> ("").gameObject.AddComponent<RndSound> ();
			crowd[i].sound1 = clips[0];
			crowd[i].sound2 = clips[1];
			crowd[i].sound3 = clips[2];
			crowd[i].sound4 = clips[3];
		}
		Game.Run ("wait 1");
		Assert.Equal (0.5f * Time.time, wind.renderer.sharedMaterial.mainTextureOffset.x, 4);
		// 2 rad/s the other way for 1 s
		Assert.Equal (360 - 2 * Mathf.Rad2Deg, mill.transform.localEulerAngles.z, 1);
		// a frame each step of 8 x 8: after 60, column 4 of row 7; the 61st starts again
		Assert.Equal (new Vector2 (0.5f, 0), fire.renderer.sharedMaterial.mainTextureOffset);
		Game.Run ("wait 0.0167");
		Assert.Equal (new Vector2 (0, 0.875f), fire.renderer.sharedMaterial.mainTextureOffset);
		Assert.False (still);
		Near (still.transform.forward, -Vector3.up);
		Vector3 look = proj.transform.forward;
		Assert.True ((look + Vector3.up).magnitude > 0.05f && look.y < -0.5f);
		Assert.Equal (clips.Length, crowd.Select (c => c.audio.clip).Distinct ().Count ());
		Assert.All (crowd, c => Assert.Contains (c.audio.clip, clips));

		float skyUp = sky.transform.position.y - cam.position.y;
		Game.Run ("move 32.5 0", "wait 1");
		Assert.Equal (cam.position.x + 5, sky.transform.position.x, 3);
		Assert.Equal (skyUp, sky.transform.position.y - cam.position.y, 3);
		Assert.Equal (100, sky.transform.position.z);
		// the bike at 32.5, a quarter past a 10 m light: turned 30 degrees, half as bright
		Assert.Equal (30, spot.transform.eulerAngles.y, 0);
		Assert.Equal (0.5f, spot.GetComponent<Light> ().intensity, 1);
		// on the ground under the bike, facing up, sized by height; none without ground within 3 m
		Near (shadow.transform.position, new Vector3 (moto.bodyRoot.position.x, 0.03f, 0));
		Near (shadow.transform.forward, Vector3.up);
		Assert.Equal (1.99f, shadow.transform.localScale.x, 3);
		Assert.True (shadow.renderer.enabled);
		Game.Run ("move 0 1.5", "wait 0.1");
		Assert.Equal (1.49f, shadow.transform.localScale.x, 3);
		Game.Run ("move 0 2", "wait 0.1");
		Assert.False (shadow.renderer.enabled);
	}

	[Fact]
	public void MenuSceneryKeepsLevelWithPanelsMouseAndFliesBy (){
		Game.Boot ();
		MenuControl menu = Global.menuControl;
		ScrollPanelBG bg = Add<ScrollPanelBG> ("");
		bg.transform.parent = menu.scrollPanel.parent;
		bg.transform.localPosition = new Vector3 (-50, 0, 1);
		bg.panel = menu.scrollPanel;
		Cursor cursor = Add<Cursor> ("", 0, 0, 3);
		Proletator plane = Add<Proletator> ("");
		plane.gameObject.AddComponent<MeshRenderer> ().sharedMaterials = new Material[3];
		plane.startPosMin = new Vector3 (10, 5, 20);
		plane.startPosMax = new Vector3 (12, 8, 30);
		plane.speedMin = 20;
		plane.speedMax = 24;
		plane.scaleMin = 1;
		plane.scaleMax = 2;
		plane.textures = new[] { new Texture (), new Texture (), new Texture () };
		Game.Run ("mouse 512 192", "wait 0.0167");
		menu.scrollPanel.localPosition = new Vector3 (0, 120, 0);
		Vector3 start = plane.transform.position;
		Material[] mats = plane.renderer.sharedMaterials;
		Assert.True (start.x >= 10 && start.x <= 12 && start.y >= 5 && start.y <= 8 && start.z >= 20 && start.z <= 30);
		Assert.Contains (mats[1].mainTexture, plane.textures);
		Assert.Same (mats[1].mainTexture, mats[2].mainTexture);
		Game.Run ("wait 0.25");
		Near (bg.transform.localPosition, new Vector3 (-50, 120, 1));
		Near (cursor.transform.position, new Vector3 (0.5f, 0.25f, 3));
		Assert.False (Screen.showCursor);
		float speed = (start.x - plane.transform.position.x) / 0.25f;
		Assert.True (speed >= 20 && speed <= 24 && plane.transform.position.y == start.y);
		// past -start.x it starts again from a new place, size and texture
		List<Vector3> starts = new List<Vector3> ();
		for (int i = 0; i < 60; i++){
			Vector3 was = plane.transform.position;
			Game.Run ("wait 0.1");
			if (plane.transform.position.x > was.x)
				starts.Add (plane.transform.position);
		}
		Assert.True (starts.Count >= 2);
		Assert.All (starts, p => Assert.True (p.x > 7 && p.x <= 12 && p.y >= 5 && p.y <= 8 && p.z >= 20 && p.z <= 30));
		Assert.True (plane.transform.position.y != start.y && plane.transform.localScale.x >= 1 && plane.transform.localScale.x <= 2);
	}

	// ---- 22. particles

	// every particle's size within [min, max], and not all of one size
	static void Sizes (string emitter, float min, float max){
		Particle[] ps = Parts (emitter).particles;
		Assert.NotEmpty (ps);
		Assert.All (ps, p => Assert.True (p.size >= min && p.size <= max, emitter + " " + p.size));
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
		e.particles = new Particle[0];
		for (int i = 0; i < before; i++)
			e.Emit (Vector3.zero, Vector3.zero, 1, 100, Color.white, 0, 0);
		if (kind == "skid")
			pm.EmitSkid (Vector3.up, Vector3.up * 2, 1, 1, importance);
		else
			pm.EmitDirt (Vector3.up, Vector3.up * 2, 1, 1, importance);
		Assert.Equal (before + (emits ? 1 : 0), e.particleCount);
	}

	[Fact]
	public void ParticleBoundaryPullsStrayParticlesBackWithinItsDistance (){
		Game.Boot ();
		ParticleEmitter e = Add<ParticleEmitter> ("", 0, 5);
		ParticleBoundary b = e.gameObject.AddComponent<ParticleBoundary> ();
		b.maxDist = 2;
		b.clampY = 1;
		e.Emit (new Vector3 (1, 5, 0), Vector3.zero, 1, 10, Color.white, 0, 0);
		e.Emit (new Vector3 (10, 5, 0), Vector3.zero, 1, 10, Color.white, 0, 0);
		e.Emit (new Vector3 (0, 15, 0), Vector3.zero, 1, 10, Color.white, 0, 0);
		Game.Run ("wait 0.6");
		Particle[] ps = e.particles;
		// within: left; strayed: back on the far side at 0.8 to 1 of the distance, no more than clampY up or down
		Near (ps[0].position, new Vector3 (1, 5, 0));
		Assert.True (ps[1].position.x >= -2 && ps[1].position.x <= -1.6f && ps[1].position.y == 5, "" + ps[1].position.x);
		Near (ps[2].position, new Vector3 (0, 4, 0));
	}

	// ---- 23. bike parts

	static float Shake (MotoControl moto){ return (Camera.main.transform.position - moto.cameraControl.camPos).magnitude; }

	static string OneShot (Transform t){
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
	public void BikePartsSoundShakeGripCarryTheRiderAndDriveRivals (){
		MotoControl moto = Race ();
		Rider rider = Global.rider;
		Transform fork = moto.bodySuspF.transform, back = moto.bodySuspB.transform;
		// suspension: a slow fork slide or swing arm turn sounds low, a fast one high and shakes the camera
		OneShot (fork);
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

		// gas spins the back wheel on the spot: it skids and sounds it
		Rest ();
		Game.Run ("axis Vertical 1", "wait 0.4", "axis Vertical 0");
		Assert.Equal ("skid", moto.bodyWheelB.audio.clip.name);
		Assert.True (moto.bodyWheelB.audio.isPlaying);
		Assert.False (moto.crashed);

		// a rival, as the race sets one up (a replay without its bike rides the first): its wheels turn by their
		// speed and blur when fast, its jet fires with nitro
		GameObject g = new GameObject ("opp");
		g.transform.position = moto.bodyRoot.position + new Vector3 (5, 0, 2);
		Opp opp = g.AddComponent<Opp> ();
		opp.Init (null);
		Assert.Equal ("rookie(Clone)", opp.bike.name);
		Game.Run ("wait 0.0167");
		int skid = Parts ("PartsSkid").particleCount, dust = Parts ("PartsDust").particleCount;
		Quaternion b0 = opp.wheelB.localRotation, f0 = opp.wheelF.localRotation;
		opp.wheelBAngSpeed = 20;
		opp.wheelFAngSpeed = 5;
		opp.wheelBGround = opp.wheelFGround = true;
		opp.inNitro = true;
		Game.Run ("wait 0.5");
		Assert.Equal (Quaternion.Euler (0, 0, 10 * Mathf.Rad2Deg).eulerAngles.z, (opp.wheelB.localRotation * Quaternion.Inverse (b0)).eulerAngles.z, 0);
		Assert.Equal (2.5f * Mathf.Rad2Deg, (opp.wheelF.localRotation * Quaternion.Inverse (f0)).eulerAngles.z, 0);
		Assert.Same (moto.matWheelBlur, opp.wheelB.Find ("wheelRear_left").renderer.sharedMaterial);
		Assert.Same (moto.matWheel, opp.wheelF.Find ("wheelFront_left").renderer.sharedMaterial);
		Assert.True (Parts ("PartsSkid").particleCount > skid && Parts ("PartsDust").particleCount > dust);
		Jet jet = opp.GetComponentInChildren<Jet> ();
		Assert.True (jet.isActive && jet.audio.isPlaying && jet.GetComponent<ParticleEmitter> ().particleCount > 0);
		opp.inNitro = false;
		Game.Run ("wait 0.0167");
		Assert.False (jet.isActive || jet.audio.isPlaying);
	}

	// a dirt patch tells the wheel it is in dirt each physics step (as a trigger's stay would)
	class Mud : MonoBehaviour {
		public Wheel wheel;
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
			Add<Mud> ("").wheel = moto.wheelF;
		for (int i = 0; i < 20; i++){
			foreach (Rigidbody b in moto.bodyRoot.GetComponentsInChildren<Rigidbody> ()){
				b.velocity = new Vector3 (speed, 0, 0);
				b.angularVelocity = b == moto.bodyWheelF ? new Vector3 (0, 0, -spin) : Vector3.zero;
			}
			Game.Run ("wait 0.0167");
		}
		AudioSource a = moto.bodyWheelF.audio;
		Assert.Equal (drag, moto.bodyWheelF.drag);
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
		moto.bodyRoot.rotation = Quaternion.Euler (0, 180, pitch);
		Held (2);
		float shake = Mathf.Abs (Mathf.Sin (Time.time)) * 10;
		Assert.Equal (head, Mathf.DeltaAngle (0, Global.rider.head.localEulerAngles.z) - shake, 0);
	}

	// ---- 24. mesh vertex colouring

	static readonly Color c1 = new Color (1, 0.5f, 0), c2 = new Color (0, 0.5f, 1), rim = new Color (0.2f, 0.2f, 0.2f);

	// the sun straight down, half grey; a mesh painted by MeshVertexColoring on the object
	static void Paint (GameObject g, bool bake){
		GameObject sun = new GameObject ("");
		sun.tag = "Sun";
		sun.AddComponent<Light> ().color = new Color (0.5f, 0.5f, 0.5f);
		sun.transform.eulerAngles = new Vector3 (90, 0, 0);
		MeshVertexColoring m = g.AddComponent<MeshVertexColoring> ();
		m.color1 = c1;
		m.color2 = c2;
		m.colorObod = rim;
		m.bakeLight = bake;
		Game.Run ("wait 0.0167");
	}

	[Fact]
	public void MeshVertexColoringPaintsABikeMeshByItsMarks (){
		Game.Boot ();
		GameObject bike = (GameObject)Object.Instantiate (Global.instance.bikes[0].bikeModel);
		SkinnedMeshRenderer r = bike.transform.Find ("root").GetComponent<SkinnedMeshRenderer> ();
		Mesh marks = r.sharedMesh;
		Paint (r.gameObject, false);
		Assert.NotSame (marks, r.sharedMesh);
		Assert.Equal (new[] { new Color (1, 0, 0), new Color (0, 1, 0), Color.blue, Color.black }, marks.colors);
		Assert.Equal (new[] { c1, c2, rim, Color.white }, r.sharedMesh.colors);
	}

	// the sun is baked into all but blue-marked vertices, by how square the light falls on them
	[Fact]
	public void MeshVertexColoringBakesTheSunIntoAllButBlueMarks (){
		Game.Boot ();
		Mesh mesh = new Mesh ();
		mesh.vertices = new Vector3[2];
		mesh.normals = new[] { Vector3.up, Vector3.up };
		mesh.colors = new[] { new Color (0, 1, 0), new Color (0, 1, 1) };
		GameObject o = new GameObject ("");
		o.AddComponent<SkinnedMeshRenderer> ().sharedMesh = mesh;
		Paint (o, true);
		Color[] c = o.GetComponent<SkinnedMeshRenderer> ().sharedMesh.colors;
		Near (c[0], c2 * 0.5f);
		Near (c[1], c2);
	}
}
