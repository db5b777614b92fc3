// The prefabs and Resources (bikes, the player's rider, the rider model, Jet, side-bar items, bonus text)
// and the Global's inspector data.
using UnityEngine;

public static partial class Program {
	/// <summary>
	/// GlobalObject copies bikes, riderPrefab and bonusText into Global, so Prefabs must run before
	/// it or those fields are null.
	/// </summary>
	static MotoControl[] bikes;
	static Rider riderPrefab;
	static GameObject bonusText;
	static GameObject[] trackPieces;	// the generated track's: plain, two parts, background, checkpoint

	/// <summary>
	/// Every sound is a named clip with a length in seconds, 1 by default. A non-looping
	/// AudioSource reports isPlaying while elapsed time times pitch is under that length, so a 2 s
	/// clip at pitch 2 plays for 1 s.
	/// </summary>
	static AudioClip Clip (string name, float length = 1){ return new AudioClip (name, length); }

	/// <summary>
	/// RegisterResource also marks a GameObject and its children as a prefab, so "rider", "Jet" and
	/// the side-bar items need no MakePrefab call. bonusText and the track pieces are only kept in
	/// fields, so they are marked explicitly.
	/// </summary>
	static void Prefabs (){
		// Arguments run name, model, cost, owned, locked, speed, power, mass, nitro, jet colour.
		// Only the Rookie is owned at start, and only the Viper is locked; Big Air's unlock string
		// names it.
		bikes = new[] {
			Bike ("Rookie 125", "rookie", 0, true, false, 2500, 0.5f, 10, 5000, Color.blue),
			Bike ("Hornet 250", "hornet", 1500, false, false, 3000, 0.7f, 11, 6000, Color.yellow),
			Bike ("Viper 450", "viper", 4000, false, true, 3500, 0.9f, 12, 7000, new Color (1, 0, 0))
		};
		riderPrefab = RiderPrefab ();
		// Passing false leaves out the player's rigidbody, trigger and bike places. Resource names
		// ignore case.
		Engine.RegisterResource ("rider", RiderModel (null, false));
		// Jet takes its ParticleEmitter in Awake and plays its AudioSource in Activate, so both
		// sit on the same object as Jet.
		GameObject jet = Go ("");
		jet.AddComponent<ParticleEmitter> ();
		jet.AddComponent<AudioSource> ().clip = Clip ("nitro");
		jet.AddComponent<Jet> ();
		ParticleBoundary pb = jet.AddComponent<ParticleBoundary> ();
		pb.maxDist = 3;
		pb.clampY = 1;
		Engine.RegisterResource ("Jet", jet);
		GameObject title = Go ("");
		Label (title, "lbText", "");
		Engine.RegisterResource ("sideBarTitle", title);
		// The three side-bar buttons share one layout. Resource lookup ignores case, so
		// "sideBartrick" is found under any casing.
		foreach (string n in new[] { "sideBarTrack", "sideBartrick", "sideBarBike" }){
			UIAdvButton b = Adv (null, "", "", "");
			b.gameObject.AddComponent<UIDragPanelContents> ();
			Sprite (b.gameObject, "spPic");
			Sprite (b.gameObject, "spWin", false);
			// UIAdvButton.SetStreaming writes spSpinner.enabled with no null check, so this field
			// must be filled.
			b.spSpinner = Sprite (b.gameObject, "spSpinner", false);
			Engine.RegisterResource (n, b.gameObject);
		}
		TextWithShadow t = Txt (null, "");
		t.gameObject.AddComponent<Tween> ();
		BonusText bt = t.gameObject.AddComponent<BonusText> ();
		bt.leftOffset = 300;
		bt.upOffset = 120;
		bt.shelfOffset = 40;
		bonusText = t.gameObject;
		// Global reaches this object only through bonusTextPrefab, never through resources, so it
		// is marked here.
		Engine.MakePrefab (bonusText);
		// Index order follows the field's comment: 0 to 2 are pieces with lengths 10, 20 and 30
		// along x. Hill has no TrackObject, so it carries no length. Index 4 is the checkpoint,
		// renamed on the next line.
		trackPieces = new[] { Piece ("Plain", 10), Piece ("Jump", 20), Piece ("Bumps", 30), Rend ("Hill", 1), Cp (0).gameObject };
		trackPieces[4].name = "Checkpoint";
		// MakePrefab recurses, so each piece's whole hierarchy is marked.
		foreach (GameObject g in trackPieces)
			Engine.MakePrefab (g);
	}

	static GameObject Piece (string name, float length){
		GameObject g = Rend (name, 1);
		g.AddComponent<TrackObject> ().length = length;
		return g;
	}

	// the bike's looks: a mesh whose vertex colours mark the paint (red colour 1, green colour 2, blue rims), wheels, places, number
	static void BikeRoot (GameObject p, Mesh mesh){
		// The offsets here repeat the arguments used for the bodies under bodyRoot in Bike, such
		// as root and bodyRoot both at (0, 0.8). Moving one side without the other puts the looks
		// off their bodies.
		SkinnedMeshRenderer r = At (p, "root", 0, 0.8f).AddComponent<SkinnedMeshRenderer> ();
		r.sharedMesh = mesh;
		r.sharedMaterial = new Material ();
		At (p, "root/fork", -0.45f, -0.1f);
		At (p, "root/fork/handR_place", 0, 0.4f, -0.2f);
		At (p, "root/fork/handL_place", 0, 0.4f, 0.2f);
		At (p, "root/fork/suspFront");
		At (p, "root/fork/suspFront/wheelFront", -0.25f, -0.4f);
		At (p, "root/suspBack", 0.35f, -0.25f);
		// This sits under suspBack, which has the same offset, so the two offsets stack.
		At (p, "root/suspBack/wheelBack", 0.35f, -0.25f);
		// Gives four renderers: wheelFront_left and wheelFront_right under the front wheel,
		// wheelRear_left and wheelRear_right under wheelBack.
		foreach (string w in new[] { "fork/suspFront/wheelFront/wheelFront_", "suspBack/wheelBack/wheelRear_" })
			foreach (string s in new[] { "left", "right" })
				At (p, "root/" + w + s).AddComponent<MeshRenderer> ();
		At (p, "root/footR_place", 0, -0.3f, -0.2f);
		At (p, "root/footL_place", 0, -0.3f, 0.2f);
		At (p, "root/rider_place", 0, 0.4f);
		At (p, "root/number", 0.5f, 0.3f).AddComponent<TextMesh> ();
	}

	// a body joined to its parent's
	static GameObject Body (GameObject g){
		// The joint takes the parent's Rigidbody, and GetComponent gives null when the parent has
		// none. Every parent must therefore get its body first, as bodyRoot does in Bike before
		// any child.
		g.AddComponent<Rigidbody> ();
		g.AddComponent<ConfigurableJoint> ().connectedBody = g.transform.parent.GetComponent<Rigidbody> ();
		return g;
	}

	static Suspension Susp (GameObject g){ Body (g).AddComponent<AudioSource> (); return g.AddComponent<Suspension> (); }

	static void Box (GameObject g, float x, float y, float z){ g.AddComponent<BoxCollider> ().size = new Vector3 (x, y, z); }

	/// <summary>
	/// Radius 0.3 matches the wheels' offsets above. Example: the front wheel is at 0.8 - 0.1 - 0.4
	/// = 0.3 above the bike's origin, so it rests on y = 0.
	/// </summary>
	static void WheelBody (GameObject g){
		Body (g).AddComponent<SphereCollider> ().radius = 0.3f;	// on the ground at rest: its centre is 0.3 up
		g.GetComponent<ConfigurableJoint> ().axis = Vector3.forward;	// the axle
		g.AddComponent<AudioSource> ();
		Wheel w = g.AddComponent<Wheel> ();
		w.rollSound = Clip ("roll");
		w.skidSound = Clip ("skid");
		Go ("", g).AddComponent<SphereCollider> ().radius = 0.1f;
	}

	// a MotoControl prefab: the bodies and joints under bodyRoot, the looks under root; its front is local -x,
	// StartPos turns it to ride along +x
	static MotoControl Bike (string text, string model, int cost, bool owned, bool locked, float speed, float power, float mass, float nitro, Color jet){
		// This one mesh goes to both bm and g through BikeRoot. Its four vertex colours are red,
		// green, blue and black, the paint marks BikeRoot's comment names.
		Mesh mesh = new Mesh ();
		mesh.name = model;
		mesh.vertices = new Vector3[4];
		mesh.colors = new[] { new Color (1, 0, 0), new Color (0, 1, 0), Color.blue, Color.black };
		mesh.normals = new[] { Vector3.up, Vector3.right, Vector3.up, Vector3.forward };
		GameObject bm = Go (model);
		BikeRoot (bm, mesh);
		MeshVertexColoring paint = bm.transform.Find ("root").gameObject.AddComponent<MeshVertexColoring> ();	// a rival's colours
		// The bike's jet colour doubles as the rival model's first paint colour, with black rims.
		paint.color1 = jet;
		paint.colorObod = Color.black;
		paint.bakeLight = true;
		Engine.MakePrefab (bm);

		GameObject g = Go ("");
		GameObject body = At (g, "bodyRoot", 0, 0.8f);
		body.AddComponent<Rigidbody> ();
		body.AddComponent<AudioSource> ();
		Box (body, 1, 0.3f, 0.3f);
		// CollEffects takes ParticleManager from its parent in Awake. That parent is g, which gets
		// the manager below, so bodyRoot must stay a direct child of g.
		body.AddComponent<CollEffects> ().hitSound = Clip ("hit");
		At (g, "bodyRoot/Center", 0, -0.1f);
		// Euler (0, 90, 0) turns local +z to +x. Jet emits along forward, so the flame from jetPos
		// at x 0.6 points to +x, behind the bike, whose front is -x.
		At (g, "bodyRoot/jetPos", 0.6f, 0.1f).transform.localRotation = Quaternion.Euler (0, 90, 0);
		At (g, "bodyRoot/RiderPlace", 0, 0.4f);
		Box (At (g, "bodyRoot/UpperChassis", 0, 0.3f), 0.6f, 0.2f, 0.3f);
		Box (At (g, "bodyRoot/WindShield", -0.5f, 0.35f), 0.1f, 0.3f, 0.3f);
		// Susp calls Body, which needs bodyRoot's Rigidbody added above. The back wheel, made
		// after this, needs this arm's Rigidbody in turn.
		ConfigurableJoint arm = Susp (At (g, "bodyRoot/bodySuspBack", 0.35f, -0.25f)).GetComponent<ConfigurableJoint> ();
		arm.axis = Vector3.forward;	// the swing arm turns about its pivot, 30 degrees each way
		arm.angularXMotion = ConfigurableJointMotion.Limited;
		arm.lowAngularXLimit.limit = -30;
		arm.highAngularXLimit.limit = 30;
		WheelBody (At (g, "bodyRoot/bodySuspBack/bodyWheelBack", 0.35f, -0.25f));
		// The fork slides along its axis instead of swinging like the back arm.
		Suspension fork = Susp (At (g, "bodyRoot/bodySuspFront", -0.45f, -0.1f));
		fork.isHinge = false;
		fork.isSlider = true;
		ConfigurableJoint slide = fork.GetComponent<ConfigurableJoint> ();
		slide.axis = new Vector3 (0.25f, 0.4f, 0);	// up the fork, 0.3 m each way
		slide.xMotion = ConfigurableJointMotion.Limited;
		slide.linearLimit.limit = 0.3f;
		WheelBody (At (g, "bodyRoot/bodySuspFront/bodyWheelFront", -0.25f, -0.4f));
		Body (At (g, "bodyRoot/bodyRider", 0, 0.4f));
		// The ridable bike gets the same visual tree as bm, over the bodies.
		BikeRoot (g, mesh);
		g.AddComponent<ParticleManager> ();
		Rend ("Shadow", 1, g, 0, 0.03f).AddComponent<Shadow> ().caster = body.transform;

		MotoControl m = g.AddComponent<MotoControl> ();
		m.text = text;
		m.bikeModel = bm;
		m.cost = cost;
		// Live and orig fields start equal.
		m.isOwned = m.origIsOwned = owned;
		m.isLocked = m.origIsLocked = locked;
		m.upgPower = m.upgNitro = -1;
		m.targetSpeed = speed;
		m.motorPower = power;
		m.mass = mass;
		m.nitroPower = nitro;
		m.jetColor = jet;
		m.matWheel = new Material ();
		m.matWheelBlur = new Material ();
		// Only engineStart is 2 s long. The high-revs sound has two clips and acceleration and
		// release one each.
		m.engineStart = Clip ("engineStart", 2);
		m.engineIdle = Clip ("engineIdle");
		m.enginePreCutOff = Clip ("enginePreCutOff");
		m.engineCutOff = Clip ("engineCutOff");
		m.engineAfterCutOff = Clip ("engineAfterCutOff");
		m.engineHigh = new[] { Clip ("engineHigh1"), Clip ("engineHigh2") };
		m.engineAcc = new[] { Clip ("engineAcc") };
		m.engineRelease = new[] { Clip ("engineRelease") };
		m.engineIdlePitch = m.enginePitch = m.engineCutOffPitch = 1;
		Engine.MakePrefab (g);
		return m;
	}

	// the rider model ("rider"): animations, skeleton, meshes; the player's also has its body, trigger and bike places
	static GameObject RiderModel (GameObject parent, bool player){
		GameObject r = Go ("rider", parent);
		Animation a = r.AddComponent<Animation> ();
		foreach (string n in "Mid Back Front Menu Start1 CanCan NacNac Nohander Superman Heelclicker".Split (' ')){
			// Start1 is the only 3 s clip. Contains is a substring test, and none of the trick or
			// start names appear in "Mid Back Front Menu", so only those four loop. Wheelie and
			// Backflip have no clip, since their anim in RiderPrefab is empty.
			a.AddClip (new AnimationClip (n, n == "Start1" ? 3 : 1), n);
			if ("Mid Back Front Menu".Contains (n))
				a[n].wrapMode = WrapMode.Loop;
		}
		At (r, "root_JNT");
		At (r, "root_JNT/chest_JNT", 0, 0.3f);
		At (r, "root_JNT/chest_JNT/neck_JNT", 0, 0.3f);
		// Left joints sit at z +0.15 and right at -0.15. The paths grow with +=, so shoulder and
		// elbow nest under the clavicle, and the knee under the hip.
		foreach (string s in new[] { "L", "R" }){
			float z = s == "L" ? 0.15f : -0.15f;
			string c = "root_JNT/chest_JNT/" + s + "_clavicle_JNT", h = "root_JNT/" + s + "_hip_JNT";
			At (r, c, 0, 0.25f, z);
			At (r, c += "/" + s + "_shoulder_JNT", 0, 0, z);
			At (r, c += "/" + s + "_elbow_JNT", -0.25f, -0.15f);
			At (r, c + "/" + s + "_wrist_JNT", -0.25f);
			At (r, h, 0, -0.1f, z);
			At (r, h += "/" + s + "_knee_JNT", -0.35f, -0.05f);
			At (r, h + "/" + s + "_ankle_JNT", 0, -0.45f);
		}
		At (r, "mesh_rider").AddComponent<SkinnedMeshRenderer> ();
		At (r, "mesh_armor").AddComponent<SkinnedMeshRenderer> ();
		// The player's root joint gets a body and sound, plus a 0.25-radius trigger sphere for
		// PlayerBody. forkPlace repeats the bike fork's offset (-0.45, -0.1).
		if (player){
			r.transform.Find ("root_JNT").gameObject.AddComponent<Rigidbody> ();
			r.transform.Find ("root_JNT").gameObject.AddComponent<AudioSource> ();
			GameObject c = At (r, "root_JNT/PlayerBodyCollider", 0, 0.3f);
			SphereCollider sc = c.AddComponent<SphereCollider> ();
			sc.radius = 0.25f;
			sc.isTrigger = true;
			c.AddComponent<PlayerBody> ();
			At (r, "bikePlace");
			At (r, "bikePlace/forkPlace", -0.45f, -0.1f);
		}
		return r;
	}

	static Rider RiderPrefab (){
		GameObject g = Go ("");
		// Right side is z -0.2 and left +0.2; hand knee targets go three times as far out, to
		// ±0.6.
		foreach (string s in new[] { "R", "L" }){
			float z = s == "R" ? -0.2f : 0.2f;
			Go ("handPlace_" + s, g, -0.35f, 0.3f, z);
			Go ("footPlace_" + s, g, 0, -0.7f, z);
			Go ("handKneeTarget_" + s, g, 0, 0, z * 3);
			Go ("legKneeTarget_" + s, g, -0.6f, -0.3f, z);
		}
		RiderModel (g, true);
		Rider r = g.AddComponent<Rider> ();
		r.crashSound = new[] { Clip ("crash1"), Clip ("crash2") };
		r.gotNitroSound = Clip ("gotNitro");
		r.trickSound = Clip ("trick");
		r.trickSoundNitro = Clip ("trickNitro");
		r.xLeanBack = 0.1f;
		r.xLeanFront = -0.1f;
		// Arguments run name, anim, combo, tier, score, price, owned, locked, menu text. Superman
		// is locked until Big Air is won. The two first tricks have no combo keys, so their menu
		// text describes how to do them.
		r.tricks = new[] {
			Tr ("Wheelie", "", "", 1, 10, 0, true, false, "Lean back on the ground"),
			Tr ("Backflip", "", "", 1, 150, 0, true, false, "Lean back in the air"),
			Tr ("Can Can", "CanCan", "1", 1, 50, 0, true, false),
			Tr ("Nac Nac", "NacNac", "2", 1, 60, 300, true, false),
			Tr ("Nohander", "Nohander", "3", 2, 80, 600, false, false),
			Tr ("Superman", "Superman", "12", 2, 120, 1200, false, true),
			Tr ("Heelclicker", "Heelclicker", "123", 3, 200, 2500, false, false)
		};
		// Indexes 0 and 1 must stay Wheelie and Backflip, or these conditions land on other
		// tricks.
		r.tricks[0].timed = true;
		r.tricks[0].condWheelBInTouch = 1;
		r.tricks[0].condWheelFInTouch = -1;
		r.tricks[1].condBackFlip = 1;
		Engine.MakePrefab (g);
		return r;
	}

	static Trick Tr (string name, string anim, string combo, int tier, int score, int price, bool owned, bool locked, string menuCombo = ""){
		Trick t = new Trick ();
		t.name = name;
		t.anim = anim;
		t.condCombo = combo;
		t.tier = tier;
		t.score = score;
		t.price = price;
		t.isOwned = t.origIsOwned = owned;
		t.isLocked = t.origIsLocked = locked;
		t.customMenuCombo = menuCombo;
		return t;
	}

	/// <summary>
	/// Time challenges pass negated seconds, so "Finish in 3:00" is -180 and "Finish in 2:00" is
	/// -120.
	/// </summary>
	static Ach Ch (string name, int award, AchKinds kind, int value, string trick = ""){
		Ach a = new Ach ();
		a.name = name;
		a.score = award;
		a.kind = kind;
		a.value = value;
		a.trick = trick;
		return a;
	}

	/// <summary>
	/// trickMode is derived from kind, so of the levels below only Big Air gets it.
	/// </summary>
	static Level Lv (GameObject g, string scene, string text, string kind, int tier, int laps, int racers, bool locked, string unlock, int[] money, params Ach[] achs){
		Level l = g.AddComponent<Level> ();
		l.scene = scene;
		l.text = text;
		l.kind = kind;
		l.tier = tier;
		l.numLaps = laps;
		l.numRacers = racers;
		l.isLocked = locked;
		l.unlock = unlock;
		l.money = money;
		l.achs = achs;
		l.trickMode = kind == "freestyle";
		return l;
	}

	// the Global object, as Unity's inspector sets it
	static void GlobalObject (){
		// The four levels below are components on this same Global object.
		GameObject g = Go ("");
		g.AddComponent<AudioSource> ();
		g.AddComponent<ReplayManager> ();
		Global gl = g.AddComponent<Global> ();
		gl.bikes = bikes;
		gl.riderPrefab = riderPrefab;
		gl.bonusTextPrefab = bonusText;
		// Each level's arguments run scene, name, kind, tier, laps, racers, locked, unlock,
		// prizes, then challenges. Big Air starts locked and is named in Dusty Cross's unlock
		// string. Dusty Cross lists four prizes for its four racers; the others list three.
		gl.levels = new[] {
			Lv (g, "tutorial", "Tutorial", "tutorial", 0, 1, 1, false, "", new[] { 200, 0, 0 },
				Ch ("Land a Can Can", 50, AchKinds.akTrick, 1, "Can Can"), Ch ("Land a 2 trick combo", 100, AchKinds.akCombo, 2),
				Ch ("Finish in 3:00", 100, AchKinds.akTrackTime, -180)),
			Lv (g, "cross", "Dusty Cross", "cross", 1, 2, 4, false, "level:Big Air, power, paint", new[] { 500, 300, 150, 0 },
				Ch ("Finish in 2:00", 200, AchKinds.akTrackTime, -120), Ch ("Lead a lap", 150, AchKinds.akLeadLap, 0),
				Ch ("Win without a crash", 300, AchKinds.akNoCrashWin, 0)),
			Lv (g, "freestyle", "Big Air", "freestyle", 2, 3, 2, true, "bike:Viper 450, trick:Superman, nitro, armor, decals, rims, protraining", new[] { 1000, 400, 0 },
				Ch ("Score 5000", 300, AchKinds.akScore, 5000), Ch ("Land 10 tricks", 200, AchKinds.akTotalTricks, 10),
				Ch ("Jump 10 m high", 200, AchKinds.akJumpHeight, 10)),
			Lv (g, "sprint", "Random Sprint", "sprint", 3, 1, 2, false, "", new[] { 800, 300, 0 },
				Ch ("Finish in 3:00", 200, AchKinds.akTrackTime, -180), Ch ("Win without a crash", 300, AchKinds.akNoCrashWin, 0),
				Ch ("Land 5 tricks", 200, AchKinds.akTotalTricks, 5))
		};
		gl.paintIndexes = new[] { Color.white, new Color (1, 0, 0), Color.blue, new Color (0, 1, 0), Color.yellow, Color.black };
		gl.rimIndexes = new[] { Color.black, Color.white, new Color (1, 0, 0), Color.yellow };
		gl.riderColors = new[] { Color.white, new Color (1, 0, 0), Color.blue, new Color (0, 1, 0), Color.yellow, Color.black, new Color (0.5f, 0.5f, 0.5f) };
		gl.armorColors = new[] { Color.black, Color.white, new Color (1, 0, 0), Color.blue, new Color (0, 1, 0), Color.yellow, new Color (0.5f, 0.5f, 0.5f), new Color (0, 1, 1) };
		gl.armorCost = 1500;
		gl.nitroPackCost = 2000;
		gl.fastTricksCost = 2500;
		// The bikes above fall inside these ranges: speeds 2500 to 3500 in 2000 to 4000, power 0.5
		// to 0.9 in 0.3 to 1.1, mass 10 to 12 in 8 to 14.
		gl.bikeSpeedMin = 2000;
		gl.bikeSpeedMax = 4000;
		gl.bikeAccMin = 0.3f;
		gl.bikeAccMax = 1.1f;
		gl.bikeWeightMin = 8;
		gl.bikeWeightMax = 14;
		gl.bikeSuspMin = 0.5f;
		gl.bikeSuspMax = 1.5f;
		gl.bikeControlMin = 1;
		gl.bikeControlMax = 2;
		gl.bikeNitroMin = 400;
		gl.bikeNitroMax = 700;
		gl.buySound = Clip ("buy");
		gl.cantBuySound = Clip ("cantBuy");
		// Sounds with a length other than 1 s are set explicitly, such as 0.2 s for the hover and
		// 120 s for the music.
		gl.buttonOverSound = Clip ("buttonOver", 0.2f);
		gl.whooshSound = Clip ("whoosh", 0.5f);
		gl.achSound = Clip ("ach");
		gl.sndTutBegin = Clip ("tutBegin");
		gl.sndTutEnd = Clip ("tutEnd");
		gl.crowdOhSound = Clip ("crowdOh", 2);
		gl.crowdWowSound = Clip ("crowdWow", 2);
		gl.music = Clip ("music", 120);
		gl.suspLowSound = Clip ("suspLow", 0.3f);
		gl.suspHighSound = Clip ("suspHigh", 0.5f);
		gl.forkCrashSound = Clip ("forkCrash");
		gl.dirtSplashSound = Clip ("dirtSplash");
		gl.wheelDirtSound = Clip ("wheelDirt");
		gl.money = 500;
		gl.opRiderArmor = gl.opFastTricks = -1;
		gl.opCheats = true;	// the developers' cheat keys
	}
}
