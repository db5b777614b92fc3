// The scenes, built in code: just the objects that the scripts find by name or tag or have set in the inspector.
// Objects that nothing looks up by name get none.
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;

public static partial class Program {
	/// <summary>
	/// The position is set after parenting and as localPosition, so x, y and z count from the
	/// parent. With no parent they are world coordinates.
	/// </summary>
	static GameObject Go (string name, GameObject parent = null, float x = 0, float y = 0, float z = 0){
		GameObject g = new GameObject (name);
		if (parent)
			g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3 (x, y, z);
		return g;
	}

	// "a/b/c" makes c under root's a/b
	static GameObject At (GameObject root, string path, float x = 0, float y = 0, float z = 0){
		// With no slash, i is -1: the whole path becomes the name and root is the parent. Example:
		// "a/b/c" gives i = 3, name "c" and parent root.Find("a/b").
		int i = path.LastIndexOf ('/');
		return Go (path.Substring (i + 1), i < 0 ? root : root.transform.Find (path.Substring (0, i)).gameObject, x, y, z);
	}

	/// <summary>
	/// The label is returned so callers can reach its gameObject and add components to it.
	/// </summary>
	static UILabel Label (GameObject parent, string name, string text){
		UILabel l = Go (name, parent).AddComponent<UILabel> ();
		l.text = text;
		return l;
	}

	/// <summary>
	/// Names are split on single spaces. Each label starts empty and is filled by the scripts that
	/// look it up by name.
	/// </summary>
	static void Labels (GameObject parent, string names){
		foreach (string n in names.Split (' '))
			Label (parent, n, "");
	}

	/// <summary>
	/// The sprite's spriteName is its object's name. Passing false leaves it disabled, as the state
	/// sprites start.
	/// </summary>
	static UISprite Sprite (GameObject parent, string name, bool on = true){
		UISprite s = Go (name, parent).AddComponent<UISprite> ();
		s.spriteName = name;
		s.enabled = on;
		return s;
	}

	static void Sprites (GameObject parent, string names){
		foreach (string n in names.Split (' '))
			Sprite (parent, n);
	}

	// NGUI's button: a click sends fn (else its name) to the target
	static GameObject Button (GameObject parent, string name, string text, GameObject target, string fn = null){
		// The caption goes on an unnamed child label. The host's Target finds that label by its
		// text and climbs to this clickable parent. A null text adds no label, which the mute and
		// quality buttons use.
		GameObject g = Go (name, parent);
		UIButtonMessage b = g.AddComponent<UIButtonMessage> ();
		b.target = target;
		b.functionName = fn ?? name;
		if (text != null)
			Label (g, "", text);
		return g;
	}

	// the menu's button, its state shown by child sprites
	static UIAdvButton Adv (GameObject parent, string name, string text, string action, int group = 0){
		// lbText holds the caption. The four state sprites all start disabled.
		GameObject g = Go (name, parent);
		UIAdvButton b = g.AddComponent<UIAdvButton> ();
		b.buttonAction = action;
		b.selectorGroup = group;
		b.lbText = Label (g, "lbText", text);
		foreach (string s in new[] { "spNew", "spLocked", "spSelected", "spDone" })
			Sprite (g, s, false);
		return b;
	}

	// an object drawn with n blank materials
	static GameObject Rend (string name, int n, GameObject parent = null, float x = 0, float y = 0, float z = 0){
		// Each slot gets its own new Material; the plane uses three.
		GameObject g = Go (name, parent, x, y, z);
		Material[] m = new Material[n];
		for (int i = 0; i < n; i++)
			m[i] = new Material ();
		g.AddComponent<MeshRenderer> ().sharedMaterials = m;
		return g;
	}

	/// <summary>
	/// The TextMesh and MeshRenderer on both the object and its "shadow" child exist before
	/// TextWithShadow is added last. The host's Show prints the non-empty texts of these components
	/// as the HUD.
	/// </summary>
	static TextWithShadow Txt (GameObject parent, string name){
		GameObject g = Go (name, parent);
		g.AddComponent<TextMesh> ();
		g.AddComponent<MeshRenderer> ();
		GameObject s = Go ("shadow", g);
		s.AddComponent<TextMesh> ();
		s.AddComponent<MeshRenderer> ();
		return g.AddComponent<TextWithShadow> ();
	}

	// panels start closed (switched off once the scene is built) unless open
	static List<GameObject> closed = new List<GameObject> ();
	/// <summary>
	/// The Tween goes into one of MenuControl's fields through t and gets a (0, -400, 0) offset. A
	/// closed panel stays active while its children are added, because CloseAll switches it off
	/// only at the end.
	/// </summary>
	static GameObject Panel (out Tween t, bool open = false, GameObject parent = null){
		GameObject g = Go ("", parent);
		t = g.AddComponent<Tween> ();
		t.offset = new Vector3 (0, -400, 0);
		if (!open)
			closed.Add (g);
		return g;
	}

	static void CloseAll (){
		// Switching off recursively also hides every child label, which the host's Labels then
		// skips.
		foreach (GameObject g in closed)
			g.SetActiveRecursively (false);
		closed.Clear ();
	}

	/// <summary>
	/// A row with an empty lbText, a hidden tick and a shown dot.
	/// </summary>
	static GameObject Tick (GameObject parent, string name){
		GameObject g = Go (name, parent);
		Label (g, "lbText", "");
		Sprite (g, "spTick", false);
		Sprite (g, "spDot");
		return g;
	}

	// a finish screen box: its caption and its value
	static void FBoxes (GameObject parent, string names){
		// Example: "Time" makes "fboxTime", holding a "Label" captioned "Time" and an empty
		// lbText.
		foreach (string n in names.Split (' ')){
			GameObject f = Go ("fbox" + n, parent);
			Label (f, "Label", n);
			Label (f, "lbText", "");
		}
	}

	static void MainCamera (float x, float y, float z){
		GameObject g = Go ("", null, x, y, z);
		// The tag lets Camera.main find this camera, which PrepareRace keeps as gameCam.
		g.tag = "MainCamera";
		g.AddComponent<Camera> ();
		g.AddComponent<CameraControl> ();
	}

	/// <summary>
	/// The cursor sprite gets the name spCursor.
	/// </summary>
	static void UICursor (){ Sprite (null, "spCursor").gameObject.AddComponent<stlUICursor> (); }

	/// <summary>
	/// Only this scene calls GlobalObject; the menu and track builds do not. Both panels are built
	/// open, and nothing here is closed, so no CloseAll follows.
	/// </summary>
	static void Loading (){
		GlobalObject ();
		LoadingScene s = Go ("").AddComponent<LoadingScene> ();
		Label (Panel (out s.Loading, true), "", "Loading");
		s.spBar = Go ("", Panel (out s.twLoadingBar, true)).AddComponent<UISlicedSprite> ();
		// The bar's scale is 300 by 20.
		s.spBar.transform.localScale = new Vector3 (300, 20, 1);
		Go ("white").AddComponent<Tween> ().gameObject.AddComponent<UISprite> ();
		Go ("Cursor", null, 0, 0, 5).AddComponent<GUITexture> ().gameObject.AddComponent<Cursor> ();
	}

	/// <summary>
	/// The MenuControl sits on an unnamed object that every button targets. Its isMainMenuScene
	/// flag is what StartTrack and ApplyOpMusic read to tell the menu from a track.
	/// </summary>
	static void Menu (){
		GameObject mc = Go (""), p;
		MenuControl m = mc.AddComponent<MenuControl> ();
		m.isMainMenuScene = true;
		MainCamera (0, 1.5f, -6);
		m.camPosMain = Go ("", null, 0, 1.5f, -6).transform;
		m.camPosTrack = Go ("", null, -3, 2, -7).transform;
		m.camPosBike = Go ("", null, 2, 1.2f, -4).transform;
		m.camPosRider = Go ("", null, -1, 1.6f, -3).transform;
		m.camPosOptions = Go ("", null, 0, 3, -8).transform;
		m.camPosLoading = Go ("", null, 0, 5, -10).transform;
		m.bikePlace = Go ("", null, 2).transform;
		// The instance is renamed "rider" after Instantiate, and riderHead is found under it by
		// its joint path.
		GameObject rider = UObject.Instantiate (Resources.Load ("rider")) as GameObject;
		rider.name = "rider";
		m.riderHead = rider.transform.Find ("root_JNT/chest_JNT/neck_JNT");
		UICursor ();
		// With no function name given, the mute button sends its own name, butMute.
		GameObject mute = Button (null, "butMute", null, mc);
		mute.AddComponent<UIImageButton> ();
		Sprite (mute, "Background");

		Panel (out m.twSplash);
		Panel (out m.twLogos);
		p = Panel (out m.twMainMenuDown);
		Button (p, "butMainMenuPlay", "Play", mc);
		Button (p, "butOptionsMenu", "Options", mc);
		Button (p, "butHelp", "Help", mc);
		Button (p, "butMoreGames", "More games", mc);
		// The flash goes white to red in 0.09 s and stays disabled until something enables it.
		TweenColor flash = Label (Panel (out m.twMoneyUp), "lbMoney", "").gameObject.AddComponent<TweenColor> ();
		flash.from = Color.white;
		flash.to = new Color (1, 0, 0);
		flash.duration = 0.09f;
		flash.enabled = false;
		Label (Panel (out m.twLoading), "lbLoading", "Loading...");

		p = Panel (out m.twSideBar);
		Label (p, "lbSideBarTitle", "");
		m.scrollBar = Go ("Scroll Bar", p).AddComponent<UIScrollBar> ();
		UIDraggablePanel dp = Go ("", p).AddComponent<UIDraggablePanel> ();
		dp.verticalScrollBar = m.scrollBar;
		// sideBar and scrollPanel are one transform, the draggable panel that the scroll bar
		// drives.
		m.sideBar = m.scrollPanel = dp.transform;
		Sprite (p, "SideBarBG").gameObject.AddComponent<ScrollPanelBG> ().panel = m.scrollPanel;

		p = Panel (out m.twRaceMenuDown);
		Button (p, "butStartRace", "Start race", mc);
		Sprite (Button (p, "butBikeMenu", "Bike", mc), "spBikeNew");
		Sprite (Button (p, "butRiderMenu", "Rider", mc), "spRiderNew");
		// The Main menu button sends butMenuBack, the same message as the Back button.
		Button (p, "butMainMenu", "Main menu", mc, "butMenuBack");
		Panel (out m.twDarkenTrack);
		p = Panel (out m.twTrackMenuLeft);
		Labels (p, "lbTrackName lbTrackKind lbTrackRacers lbTrackLaps lbTrackRecord lbTrackChallengesTitle lbTrackChallenges lbTrackPrize1 lbTrackPrize2 lbTrackPrize3");
		Sprites (p, "spChallengeDot1 spChallengeDot2 spChallengeDot3 spChallengeTick1 spChallengeTick2 spChallengeTick3 spCup1 spCup2 spCup3 spTrackPic");
		Button (Panel (out m.twBackButton), "butMenuBack", "Back", mc);

		p = Panel (out m.twBikeUp);
		Label (p, "lbBikeName", "");
		foreach (string n in "bmSpeed bmAccel bmWeight bmSusp bmControl bmNitro".Split (' '))
			Sprites (Go (n, p), "bar1 bar2 bar3 bar4 bar5 bar6");
		Adv (Panel (out m.twBikeBuy), "buyBike", "", "BuyBike");
		p = Panel (out m.twBikeModify);
		Adv (p, "styleColor1", "Color 1", "BikeColor1");
		Adv (p, "styleColor2", "Color 2", "BikeColor2");
		Adv (p, "styleDecals", "Decals", "BikeDecals");
		Adv (p, "styleRims", "Rims", "BikeRims");
		Adv (p, "styleNumber", "Number", "BikeNumber");
		Adv (p, "upgPower", "", "UpgPower");
		Adv (p, "upgControl", "", "UpgControl");
		Adv (p, "upgNitro", "", "UpgNitro");

		p = Panel (out m.twRiderMenuUp);
		Sprite (p, "spTrick");
		Labels (p, "lbTrickName lbTrickInfo");
		Adv (Panel (out m.twRiderMenuDown), "butLearnTrick", "", "LearnTrick");
		p = Panel (out m.twRiderMenuLeft);
		Adv (p, "styleRider", "Rider color", "RiderColor");
		Adv (p, "styleArmor", "Armor color", "ArmorColor");
		Adv (p, "upgArmor", "", "UpgArmor");
		Adv (p, "upgNitroPack", "", "UpgNitroPack");
		Adv (p, "upgFastTricks", "", "UpgFastTricks");

		p = Panel (out m.twOptionsLeft);
		// Pairs of key and caption. Example: "GraphLow" makes butGraphLow, captioned "Graphics
		// low" and sending butOptGraphLow.
		string[] opts = { "GraphLow", "Graphics low", "GraphMed", "Graphics medium", "GraphHigh", "Graphics high",
			"PostLow", "Effects low", "PostMed", "Effects medium", "PostHigh", "Effects high",
			"MusicOff", "Music off", "MusicMenu", "Music in menu", "MusicOn", "Music on", "SoundOff", "Sound off", "SoundOn", "Sound on" };
		for (int i = 0; i < opts.Length; i += 2)
			Button (p, "but" + opts[i], opts[i + 1], mc, "butOpt" + opts[i]).AddComponent<UIButton> ();
		Button (p, "butOptResetBox", "Reset progress", mc);
		p = Panel (out m.twOptResetBox);
		Button (p, "butOptReset", "Yes, reset all", mc);
		// No sends butOptResetBox, the same message as the button that opened the box.
		Button (p, "butOptResetNo", "No", mc, "butOptResetBox");

		p = Panel (out m.twHelpSideBar);
		// The help buttons share selector group 2; every other Adv is in group 0.
		Adv (p, "butControls", "Controls", "HelpControls", 2);
		Adv (p, "butGameplay", "Gameplay", "HelpGameplay", 2);
		Adv (p, "butCredits", "Credits", "HelpCredits", 2);
		Label (Panel (out m.twControls), "", "Up gas, down brake, left and right lean, Z X C tricks, fire nitro");
		Label (Panel (out m.twGameplay), "", "Land tricks in the air for score and nitro");
		Label (Panel (out m.twCredits), "", "Made with Unity and NGUI");
		// Every panel built without open is switched off here, after its children exist.
		CloseAll ();
	}

	// every track's scenery: the sun, a sky that follows the camera, wind, a mill, a fire, a moving spot, a
	// wandering projector, a plane flying by and the crowd
	static void Scenery (){
		// Tagged Sun, with a warm light pointed down at 60 degrees.
		GameObject sun = Go ("Sun", null, 0, 50);
		sun.tag = "Sun";
		sun.transform.eulerAngles = new Vector3 (60, 30, 0);
		sun.AddComponent<Light> ().color = new Color (1, 0.95f, 0.8f);
		Go ("Sky", null, 20, 40, 300).AddComponent<Sky> ().offsetX = 20;
		Rend ("Wind", 1, null, 100, 2, 30).AddComponent<Wind> ().speed = 0.2f;
		Rotation mill = Rend ("Mill", 1, null, 40, 8, 25).AddComponent<Rotation> ();
		mill.axis = Vector3.forward;
		mill.speed = 1;
		Rend ("Fire", 1, null, 20, 1, 6).AddComponent<AnimatedMaterial> ().speed = 12;
		Go ("Spot", null, 0, 8, 5).AddComponent<Light> ().gameObject.AddComponent<MovingLight> ();
		GameObject pr = Go ("Projector", null, 10, 12, 3);
		pr.transform.eulerAngles = new Vector3 (90, 0, 0);
		pr.AddComponent<MovingProjector> ();
		Proletator plane = Rend ("Plane", 3).AddComponent<Proletator> ();
		plane.startPosMin = new Vector3 (100, 30, 80);
		plane.startPosMax = new Vector3 (120, 40, 120);
		plane.speedMin = 20;
		plane.speedMax = 30;
		plane.scaleMin = 1;
		plane.scaleMax = 2;
		plane.textures = new[] { new Texture (), new Texture (), new Texture () };
		AudioClip[] cheers = { Clip ("cheer1", 3), Clip ("cheer2", 3), Clip ("cheer3", 3), Clip ("cheer4", 3) };
		// Three crowd sources at x 30, 60 and 90, each with the same four cheers.
		for (int i = 1; i <= 3; i++){
			RndSound c = Go ("Crowd" + i, null, i * 30, 1, 8).AddComponent<AudioSource> ().gameObject.AddComponent<RndSound> ();
			c.sound1 = cheers[0];
			c.sound2 = cheers[1];
			c.sound3 = cheers[2];
			c.sound4 = cheers[3];
		}
	}

	/// <summary>
	/// x runs along the track from the parent. Example: Cp(3, sp) sits under StartPos, whose
	/// 180-degree turn about y sends local +x to world -x, so it lands at world x -3.
	/// </summary>
	static Checkpoint Cp (float x, GameObject parent = null){
		GameObject g = Go ("", parent, x);
		g.tag = "Checkpoint";
		return g.AddComponent<Checkpoint> ();
	}

	/// <summary>
	/// A checkpoint carrying a tutorial task's name and its goal and help texts.
	/// </summary>
	static Checkpoint Task (float x, string task, string goal, string help){
		Checkpoint c = Cp (x);
		c.tutorialTask = task;
		c.tutGoalText = goal;
		c.tutHelpText = help;
		return c;
	}

	// a track: "cross" (laps: StartPos loops ahead as a TrackSection, the finish just before it),
	// "freestyle" (runs against the clock and a rival's score), "tutorial" (task checkpoints) or
	// "sprint" (laid by a TrackGenerator)
	static void Track (string kind){
		// Tutorial and freestyle add their own objects below. Every track gets the shared camera,
		// GUI, start, ground and HUD.
		bool tut = kind == "tutorial", free = kind == "freestyle";
		GameObject mc = Go (""), p;
		MenuControl m = mc.AddComponent<MenuControl> ();
		MainCamera (0, 2, -8);
		Go ("guiCamera").AddComponent<Camera> ();
		Go ("guiRoot");
		UICursor ();
		m.fadeness = Go ("");
		m.fadeness.AddComponent<Tween> ();
		m.fadeness.AddComponent<UISprite> ();

		GameObject sp = Go ("StartPos");
		sp.transform.rotation = Quaternion.Euler (0, 180, 0);
		StartPos s = sp.AddComponent<StartPos> ();
		// Only the tutorial starts without the automatic start.
		s.isAutoStart = !tut;
		s.lightSource = Go ("", sp).AddComponent<Light> ();
		s.light1 = Go ("", sp);
		s.light2 = Go ("", sp);
		s.light3 = Go ("", sp);
		s.light4 = Go ("", sp);
		s.light5 = Go ("", sp);
		s.light5.AddComponent<LensFlare> ();
		s.sound1 = Clip ("startBeep", 0.3f);
		s.sound2 = Clip ("startGo", 0.6f);
		// A unit box collider scaled 10 high and centred at y -5 puts its top at y 0.
		GameObject ground = Go ("", null, 1500, -5);	// on past the longest generated track
		ground.layer = 11;
		// 4000 wide around x 1500, so the ground runs from x -500 to 3500.
		ground.transform.localScale = new Vector3 (4000, 10, 20);
		ground.AddComponent<BoxCollider> ();
		Scenery ();
		if (kind == "cross"){
			// The start object itself is the lap section, 50 long, with checkpoints at 30 and 60.
			TrackSection ts = sp.AddComponent<TrackSection> ();
			ts.isNewLap = true;
			ts.length = 50;
			Cp (30);
			Cp (60);
			Cp (3, sp).isFinish = true;
		}
		if (free){
			Cp (50);
			Cp (100).isFinish = true;
			Go ("photoFlashes").AddComponent<ParticleSystem> ();
		}
		if (kind == "sprint"){
			// trackPieces entries 0 to 4 fill plain, parts, fons and checkpoint in that order.
			TrackGenerator gen = Go ("TrackGenerator").AddComponent<TrackGenerator> ();
			gen.plain = trackPieces[0];
			gen.parts = new[] { trackPieces[1], trackPieces[2] };
			gen.fons = new[] { trackPieces[3] };
			gen.checkpoint = trackPieces[4];
			// the finish past the longest track it lays: 3 + 9.9 x 10, then 30 x (29.9 + 9.9 x 7) at most
			Checkpoint f = Cp (3080);
			f.isFinish = true;
			// Named Finish, unlike the other checkpoints.
			f.gameObject.name = "Finish";
		}
		foreach (string n in "PartsSkid PartsDirt PartsDust PartsPieces PartsSmoke".Split (' '))
			Go (n).AddComponent<ParticleEmitter> ();

		GameObject hud = Go ("HUD");
		hud.AddComponent<Tween> ();
		foreach (string n in "txtTimer txtLap txtScore txtAddScore txtPlace txtFps".Split (' '))
			Txt (hud, n);
		Go ("nitroBar", hud).AddComponent<MeshRenderer> ();
		Go ("nitroFlare", hud).AddComponent<LensFlare> ();
		Go ("nitroFire", hud).AddComponent<MeshRenderer> ();
		foreach (string n in new[] { "Right", "Left" }){
			GameObject a = Go ("arrowOpp" + n, hud);
			a.AddComponent<Tween> ();
			Txt (a, "txtOpp" + n);
		}
		// Pause sends butPauseResume, the same message as the pause menu's Resume.
		Button (hud, "butPause", "Pause", mc, "butPauseResume");
		Go ("whitening").AddComponent<GUITexture> ();
		Go ("blackening").AddComponent<GUITexture> ();

		p = Panel (out m.twTrackIntro);
		Labels (p, "lbTrackName lbTrackKind");
		Button (p, "butQuality", "Quality", mc);
		p = Panel (out m.twQuality);
		foreach (string n in new[] { "Low", "Med", "High" }){
			// Without a caption child, each quality button carries its own UILabel, so Target
			// finds the button from its text directly.
			GameObject b = Button (p, "but" + n, null, mc, "butQ" + n);
			b.AddComponent<UILabel> ().text = n;
			b.AddComponent<UIButtonColor> ();
		}
		Label (Panel (out m.twChallenge), "lbChallengeText", "");
		Label (Panel (out m.twFinishUp), "", "Finish");
		p = Panel (out m.twFinish);
		FBoxes (p, "Position Time Reward Tricks Score Bonus");
		Tick (p, "challenge");
		Tick (p, "unlock");
		p = Panel (out m.twFinishButtons);
		Button (p, "butTrackOk", "OK", mc);
		Button (p, "butTrackRestart", "Restart", mc);
		// The tutorial gets the simple pause menu, which has no Restart, challenges or tricks.
		p = tut ? Panel (out m.twSimplePauseMenu) : Panel (out m.twPauseMenu);
		Button (p, "butResume", "Resume", mc, "butPauseResume");
		Button (p, "butExit", "Exit", mc, "butTrackExit");
		if (!tut){
			// Restart sends the same butTrackRestart as the finish screen's Restart.
			Button (p, "butRestart", "Restart", mc, "butTrackRestart");
			Tick (Go ("pauseChallenges", p), "pauseChallenge");
			foreach (string n in new[] { "Basic", "Master", "Pro" }){
				GameObject b = Go ("pauseTrick" + n, p);
				Label (b, "lbText", "");
				Sprites (b, "spPic spLocked");
			}
		}
		if (free){
			p = Panel (out m.twFinishTrickRun);
			Label (p, "lbRunComplete", "");
			FBoxes (p, "Position Score Rival");
			Button (Panel (out m.twFinishTrickRunButtons), "butNextRun", "Next run", mc);
			Label (Panel (out m.twTimeUpPanel), "", "Time up");
			// The time-up Restart also sends butTrackRestart.
			Button (Panel (out m.twTimeUpPanelButton), "butTimeUpRestart", "Restart", mc, "butTrackRestart");
		}
		if (tut){
			p = Panel (out m.twTutorial);
			Labels (p, "lbTutGoal lbTutHelp");
			Label (Panel (out m.twTutPanel), "", "Press fire to go on");
			// no target here: the Tutorial points it at the menu control when it starts
			Button (null, "butSkip", "Skip", null, "butTrackExit");
			Go ("StartCamPos", null, -6, 4, -14).transform.eulerAngles = new Vector3 (15, 20, 0);
			Go ("StartCamPos2", null, 0, 2, -8).transform.eulerAngles = new Vector3 (10, 0, 0);
			Tutorial t = Go ("Tutorial").AddComponent<Tutorial> ();
			// Tasks sit at x 3, 40, 80 and 120, with the finish at 160; the first one is handed to
			// the Tutorial.
			t.firstTutorial = Task (3, "CanCan", "Can Can", "Jump and press Z");
			Task (40, "Backflip", "Backflip", "Jump and lean back");
			Task (80, "Combo", "Combo", "Land two tricks in one jump");
			Task (120, "", "Nitro jump", "Press fire before the jump");
			Cp (160).isFinish = true;
		}
		// As in the menu, the closed panels go off only after every child is built.
		CloseAll ();
	}
}
