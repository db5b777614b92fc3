/*
 * Global is the game manager that outlives scene loads. The first instance keeps itself in the
 * statics, and any later copy destroys itself. Progress lives partly in its own fields and partly
 * on the bike, trick and level objects it holds. SyncAll covers all of it with one key list, run
 * in four modes (record defaults, reset, save, load). A ride runs StartTrack, which loads the
 * scene, then PrepareRace, which spawns the player and replay-driven rivals and starts recording.
 * Update keeps the place current, and FinishTrack/DoFinishTrack pay out, keep records, unlock,
 * save and switch screens; Clear ends whatever ride is going.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//The game manager: data, progress, race flow. One object, kept between scenes
public class Global : MonoBehaviour {
	/// <summary>
	/// The kept Global. Awake sets it; PrepareRace sets moto, rider, gameCam and menuControl for
	/// the current ride. Other scripts read these statics, for example the host's Show, Move and
	/// Shift.
	/// </summary>
	public static Global instance;
	public static MotoControl moto;
	public static Rider rider;
	public static Camera gameCam;
	public static MenuControl menuControl;

	/// <summary>
	/// Bike prefabs. curBike points into this array and is instantiated for each race, and their
	/// fields carry the saved progress. SyncAll keys that progress by array index ("bike0.owned"),
	/// so reordering the array moves saved data onto other bikes.
	/// </summary>
	public MotoControl[] bikes;
	/// <summary>
	/// Tracks, also saved by index ("level0.locked", "level0.ach0"). curLevel points into this
	/// array.
	/// </summary>
	public Level[] levels;
	public Rider riderPrefab;
	public GameObject bonusTextPrefab;
	public ReplayManager replayManager;

	//palettes
	public Color[] paintIndexes;
	public Color[] rimIndexes;
	public Color[] riderColors;
	public Color[] armorColors;

	//costs
	public int armorCost = 1000;
	public int nitroPackCost = 1000;
	public int fastTricksCost = 1000;

	//bike stat ranges for the garage bars
	public float bikeSpeedMin, bikeSpeedMax;
	public float bikeAccMin, bikeAccMax;
	public float bikeWeightMin, bikeWeightMax;
	public float bikeSuspMin, bikeSuspMax;
	public float bikeControlMin, bikeControlMax;
	public float bikeNitroMin, bikeNitroMax;

	//sounds
	public AudioClip buySound, cantBuySound, buttonOverSound, whooshSound, achSound;
	public AudioClip sndTutBegin, sndTutEnd, crowdOhSound, crowdWowSound, music;
	public AudioClip suspLowSound, suspHighSound, forkCrashSound, dirtSplashSound, wheelDirtSound;

	public bool opCheats;
	public bool dbgTricks;
	/// <summary>
	/// Log prints only while this is set.
	/// </summary>
	public bool dbgLog;
	public float laneWidth = 1.5f;		//z between the player and rivals' replays

	//progress, saved
	public int money;
	public MotoControl curBike;
	public Level curLevel;
	/// <summary>
	/// These initial values become the new-game defaults, because Awake records every synced field
	/// before loading.
	/// </summary>
	public int opDetail = 2, opPost = 2, opMusic = 2, opSound = 1;
	public int opRiderColor, opArmorColor;
	public int opRiderArmor, opNitroPack, opFastTricks;		//-1 locked, 0 to buy, 1 bought
	public bool opPlayedTutorial;
	public bool newArmor, newNitroPack, newFastTricks;

	//race state
	[HideInInspector] public bool isAfterRace, paused, tutorialMode, fastStart, customSetup, trickDoNextRun;
	/// <summary>
	/// -1 until something sets a position.
	/// </summary>
	[HideInInspector] public int curReplayPos = -1;
	/// <summary>
	/// The freestyle event's current run, from 1. It is reset by StartTrack unless trickDoNextRun
	/// is set.
	/// </summary>
	[HideInInspector] public int trickRun = 1;
	[HideInInspector] public int trickRival;
	/// <summary>
	/// Set each frame by Update: the largest lead any rival has (0 if none is ahead) and the
	/// nearest gap behind (negative, 0 if none is behind).
	/// </summary>
	[HideInInspector] public float farestDistRight, closestDistLeft;
	[HideInInspector] public List<string> recentUnlocks = new List<string> ();
	[HideInInspector] public Transform guiRoot;
	[HideInInspector] public List<BonusText> bonusShelf = new List<BonusText> ();
	[HideInInspector] public List<BonusText> trickShelf = new List<BonusText> ();

	/// <summary>
	/// BonusText objects reused by FreeBonusText. Clear empties the list.
	/// </summary>
	List<BonusText> bonusPool = new List<BonusText> ();
	List<Opp> opps = new List<Opp> ();
	List<Replay> savedReplays = new List<Replay> ();	//the player's rides, kept for the next starts
	/// <summary>
	/// The replays the current race's opponents are built from. A freestyle event keeps its first
	/// run's set for later runs.
	/// </summary>
	List<Replay> rivals = new List<Replay> ();
	AudioSource musicSource;
	/// <summary>
	/// Set once a ride finishes. It stops FinishTrack from running twice and tells Clear to save
	/// the ride's replay.
	/// </summary>
	bool finishing;
	int trickBest;			//best run of the freestyle event
	int tricksBefore;		//tricks landed in the event's earlier runs

	/// <summary>
	/// The direction SyncAll moves each value: into defaults, back from defaults, out to
	/// PlayerPrefs, or in from PlayerPrefs.
	/// </summary>
	enum SyncMode { Record, Reset, Save, Load }
	SyncMode sync;
	/// <summary>
	/// Filled once in Awake by Record. Reset copies these values back, and Load uses them as the
	/// fallback for keys never saved.
	/// </summary>
	Dictionary<string, float> defaults = new Dictionary<string, float> ();

	/// <summary>
	/// A Global arriving with a later scene finds instance already set and destroys its own object,
	/// so the kept one's progress is untouched. The order below matters: restore the orig* values,
	/// record them as defaults, then load. Load and Reset index defaults by key, and a Dictionary
	/// indexer throws on a missing key, so Record must come first.
	/// </summary>
	void Awake (){
		if (instance){
			Destroy (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
		replayManager = GetComponent<ReplayManager> ();
		musicSource = gameObject.AddComponent<AudioSource> ();
		musicSource.loop = true;

		//a new game starts from the orig* values
		foreach (MotoControl b in bikes){
			b.isOwned = b.origIsOwned;
			b.isLocked = b.origIsLocked;
			b.paintIndex1 = b.origPaintIndex1;
			b.paintIndex2 = b.origPaintIndex2;
			b.decalIndex = b.origDecalIndex;
			b.rimIndex = b.origRimIndex;
			b.bikeNumber = b.origBikeNumber;
		}
		foreach (Trick t in riderPrefab.tricks){
			t.isLocked = t.origIsLocked;
			t.isOwned = t.origIsOwned;
		}
		// Defaults are recorded after the orig* restore, so Reset returns to the new-game state,
		// not to whatever the prefabs held.
		SyncAll (SyncMode.Record);
		Load ();
	}

	/// <summary>
	/// Nothing is computed without a bike, and nothing after it finishes, so the place shown at the
	/// finish stays frozen. Example: rivals at +5, +0.05, -2 and -7 metres in x give ahead 1 (0.05
	/// is within the 0.1 tie), right 5, left -2 and place 2.
	/// </summary>
	void Update (){
		if (!moto || moto.finished)
			return;
		//place among the rivals and the arrows' distances
		float right = 0, left = 0;
		int ahead = 0;
		foreach (Opp o in opps){
			float d = o.body.position.x - moto.bodyTransform.position.x;
			if (d > 0.1f) ahead++;	//riders level at the start are not ahead of each other
			if (d > right) right = d;
			// left takes the first negative gap, then any gap closer to zero, so it ends as the
			// nearest rival behind.
			if (d < 0 && (left == 0 || d > left)) left = d;
		}
		farestDistRight = right;
		closestDistLeft = left;
		int place = moto.trickMode ? TrickPlace (Mathf.Max (trickBest, moto.score)) : 1 + ahead;
		// SetPlace is called only on a change, not every frame.
		if (place != moto.place)
			moto.SetPlace (place);
	}

	//freestyle: the event's best score against the rival's
	int TrickPlace (int score){
		// Returns only 1 or 2, which matches maxPlace in freestyle. A tie goes to the player, and
		// with no rivals the player is first.
		return opps.Count == 0 || score >= trickRival ? 1 : 2;
	}

	// --------------------------------------------------------------------
	// progress

	void SyncF (string key, ref float v, bool isInt = false){
		// Ints go through SetInt/GetInt with a truncating cast, floats through SetFloat/GetFloat.
		// On Load a missing key yields the recorded default.
		switch (sync){
			case SyncMode.Record: defaults[key] = v; break;
			case SyncMode.Reset: v = defaults[key]; break;
			case SyncMode.Save:
				if (isInt) PlayerPrefs.SetInt (key, (int) v); else PlayerPrefs.SetFloat (key, v);
				break;
			case SyncMode.Load:
				v = isInt ? PlayerPrefs.GetInt (key, (int) defaults[key]) : PlayerPrefs.GetFloat (key, defaults[key]);
				break;
		}
	}

	/// <summary>
	/// An int passes through a float so one SyncF switch serves every type. Defaults for ints are
	/// therefore stored as floats.
	/// </summary>
	void SyncI (string key, ref int v){
		float f = v;
		SyncF (key, ref f, true);
		v = (int) f;
	}

	/// <summary>
	/// Stored as 1 or 0. On load any value other than 1 reads as false.
	/// </summary>
	void SyncB (string key, ref bool v){
		int i = v ? 1 : 0;
		SyncI (key, ref i);
		v = i == 1;
	}

	//one list of what is saved, for saving, loading, reset and the defaults
	void SyncAll (SyncMode mode){
		// curBike and curLevel are saved as indexes. IndexOf gives -1 for null or a foreign
		// object, which Max turns into 0. Example: curBike == bikes[2] saves "curBike" 2. On load,
		// both references are taken back from the arrays.
		sync = mode;
		int b = Mathf.Max (0, Array.IndexOf (bikes, curBike));
		int l = Mathf.Max (0, Array.IndexOf (levels, curLevel));
		SyncI ("curBike", ref b);
		SyncI ("curLevel", ref l);
		curBike = bikes[b];
		curLevel = levels[l];
		SyncI ("money", ref money);
		SyncI ("opDetail", ref opDetail);
		SyncI ("opPost", ref opPost);
		SyncI ("opMusic", ref opMusic);
		SyncI ("opSound", ref opSound);
		SyncI ("opRiderColor", ref opRiderColor);
		SyncI ("opArmorColor", ref opArmorColor);
		SyncI ("opRiderArmor", ref opRiderArmor);
		SyncI ("opNitroPack", ref opNitroPack);
		SyncI ("opFastTricks", ref opFastTricks);
		SyncB ("opPlayedTutorial", ref opPlayedTutorial);
		SyncB ("newArmor", ref newArmor);
		SyncB ("newNitroPack", ref newNitroPack);
		SyncB ("newFastTricks", ref newFastTricks);
		for (int i = 0; i < bikes.Length; i++){
			MotoControl m = bikes[i];
			// Per-bike keys such as "bike1.upgPower". The ints use -1 for locked, 0 for buyable
			// and 1 for bought, as Unlock and PrepareRace read them.
			string k = "bike" + i + ".";
			SyncB (k + "owned", ref m.isOwned);
			SyncB (k + "locked", ref m.isLocked);
			SyncI (k + "paint1", ref m.paintIndex1);
			SyncI (k + "paint2", ref m.paintIndex2);
			SyncI (k + "decal", ref m.decalIndex);
			SyncI (k + "rim", ref m.rimIndex);
			SyncI (k + "number", ref m.bikeNumber);
			SyncI (k + "upgPower", ref m.upgPower);
			SyncI (k + "upgControl", ref m.upgControl);
			SyncI (k + "upgNitro", ref m.upgNitro);
			SyncB (k + "paintUnlocked", ref m.paintUnlocked);
			SyncB (k + "decalsUnlocked", ref m.decalsUnlocked);
			SyncB (k + "rimsUnlocked", ref m.rimsUnlocked);
			SyncB (k + "newBike", ref m.newBike);
			SyncB (k + "newPower", ref m.newPower);
			SyncB (k + "newControl", ref m.newControl);
			SyncB (k + "newNitro", ref m.newNitro);
			SyncB (k + "newPaint", ref m.newPaint);
			SyncB (k + "newDecals", ref m.newDecals);
			SyncB (k + "newRims", ref m.newRims);
		}
		// Tricks are synced on riderPrefab's array, which PrepareRace instantiates for each race.
		for (int i = 0; i < riderPrefab.tricks.Length; i++){
			Trick t = riderPrefab.tricks[i];
			string k = "trick" + i + ".";
			SyncB (k + "locked", ref t.isLocked);
			SyncB (k + "owned", ref t.isOwned);
			SyncB (k + "new", ref t.newTrick);
		}
		for (int i = 0; i < levels.Length; i++){
			Level level = levels[i];
			string k = "level" + i + ".";
			SyncB (k + "locked", ref level.isLocked);
			SyncB (k + "new", ref level.newLevel);
			SyncI (k + "recordPlace", ref level.recordPlace);
			SyncF (k + "recordTime", ref level.recordTime);
			SyncI (k + "recordScore", ref level.recordScore);
			for (int j = 0; j < level.achs.Length; j++)
				SyncB (k + "ach" + j, ref level.achs[j].done);
		}
	}

	/// <summary>
	/// SyncAll only sets the keys; PlayerPrefs.Save writes them out.
	/// </summary>
	public void Save (){
		SyncAll (SyncMode.Save);
		PlayerPrefs.Save ();
	}

	public void Load (){
		SyncAll (SyncMode.Load);
	}

	/// <summary>
	/// Reset puts every synced field back to Awake's recorded defaults and Save writes them. The
	/// kept replays are destroyed too, so old rides no longer appear as rivals.
	/// </summary>
	public void ResetSaveData (){
		SyncAll (SyncMode.Reset);
		Save ();
		foreach (Replay r in savedReplays)
			Destroy (r.gameObject);
		savedReplays.Clear ();
		isAfterRace = false;
	}

	// --------------------------------------------------------------------
	// race flow

	public void StartTrack (){
		// Clear ends the previous ride first, saving a finished ride's replay before the scene
		// changes.
		Clear ();
		// trickDoNextRun is used once. When set, the freestyle run number, best score and trick
		// count carry over to the next run; otherwise a new event starts at run 1.
		if (!trickDoNextRun){
			trickRun = 1;
			trickBest = 0;
			tricksBefore = 0;
		}
		trickDoNextRun = false;
		//a restart from the track is fast, the menu sets fastStart itself
		if (menuControl && !menuControl.isMainMenuScene)
			fastStart = true;
		// PrepareRace then runs inside the loaded track scene.
		Application.LoadLevel (curLevel.scene);
	}

	//in the track scene: the player, the rivals, recording, the start
	public void PrepareRace (){
		// Each track scene has its own MenuControl, so it is looked up again for every race.
		menuControl = FindObjectOfType (typeof (MenuControl)) as MenuControl;
		GameObject gui = GameObject.Find ("guiRoot");
		guiRoot = gui ? gui.transform : null;
		// The track must hold an object named StartPos, because the bike spawns at its position
		// and rotation.
		Transform start = GameObject.Find ("StartPos").transform;
		finishing = false;
		ClearJustDoneAchs ();

		//rivals: the best saved rides of this track; a freestyle event keeps its first run's
		if (!curLevel.trickMode || trickRun == 1)
			rivals = PickRivals ();

		//the player's lane, one no rival rides in
		float lane = 0;
		// The candidate lanes run 0, +w, -w, +2w, -2w… until one is at least 0.1 away from every
		// rival's z. Example: laneWidth 1.5 with rivals at 0 and 1.5 tries 0, then 1.5, then
		// settles on -1.5.
		for (int i = 1; rivals.Exists (r => Mathf.Abs (r.zPos - lane) < 0.1f); i++)
			lane = (i % 2 == 1 ? laneWidth : -laneWidth) * ((i + 1) / 2);

		// The lane is an offset along world z from StartPos.
		moto = Instantiate (curBike, start.position + Vector3.forward * lane, start.rotation) as MotoControl;
		moto.gameObject.tag = "Player";
		moto.trickMode = curLevel.trickMode;
		// Only "cross" tracks ride in arena mode.
		moto.arenaMode = curLevel.kind == "cross";
		moto.tutorialMode = tutorialMode;
		// In freestyle the run number is the lap, which DoFinishTrack compares with numLaps.
		if (moto.trickMode)
			moto.curLap = trickRun;
		// A bought nitro pack (1) starts the ride with a full tank.
		if (opNitroPack == 1)
			moto.nitroAmount = 1;
		//an upgrade adds one bar of the garage's meter
		if (curBike.upgPower == 1){
			moto.targetSpeed += (bikeSpeedMax - bikeSpeedMin) / 6;
			moto.motorPower += (bikeAccMax - bikeAccMin) / 6 * moto.physMassScale;
		}
		if (curBike.upgControl == 1)
			moto.leanSpeed += (bikeControlMax - bikeControlMin) / 6 * moto.mass;
		if (curBike.upgNitro == 1)
			moto.nitroPower += (bikeNitroMax - bikeNitroMin) / 6 * moto.mass * moto.physMassScale;
		// The paint is applied to the spawned bike's renderer, using the saved indexes of the
		// prefab in curBike.
		PaintBike (moto.boneRoot.renderer as SkinnedMeshRenderer, curBike.paintIndex1, curBike.paintIndex2, curBike.decalIndex, curBike.rimIndex);
		SetBikeNumber (moto.gameObject, curBike.bikeNumber);

		rider = Instantiate (riderPrefab, moto.transform.position, moto.transform.rotation) as Rider;
		rider.gameObject.tag = "Rider";
		Transform model = rider.transform.Find ("rider");
		PaintRider (model.gameObject);
		PaintRiderArmor (model.gameObject);
		// The armor mesh shows only once armor is bought (1). Locked (-1) and buyable (0) hide it.
		model.Find ("mesh_armor").renderer.enabled = opRiderArmor > 0;
		if (opFastTricks == 1)
			foreach (Trick t in rider.tricks)
				t.animSpeed *= 1.25f;
		// The level's extra light is passed to both shaders' _Mult only when it is above 0.01.
		if (curLevel.AdditionalLight > 0.01f){
			moto.boneRoot.renderer.material.SetFloat ("_Mult", curLevel.AdditionalLight);
			model.Find ("mesh_rider").renderer.material.SetFloat ("_Mult", curLevel.AdditionalLight);
		}
		moto.AttachRider (rider);
		gameCam = Camera.main;

		//each rival is an Opp driven by its replay
		replayManager.Clear ();
		opps.Clear ();
		trickRival = 0;
		foreach (Replay r in rivals){
			GameObject g = new GameObject ("opp");
			if (r.keys.Length > 0)
				g.transform.position = r.keys[0].body.pos;
			Opp o = g.AddComponent<Opp> ();
			o.Init (r.bikePrefab);
			Replay play = g.AddComponent<Replay> ();
			play.keys = r.keys;
			play.score = r.score;
			play.saved = true;
			play.target = o;
			replayManager.replays.Add (play);
			opps.Add (o);
			// trickRival ends as the highest rival score, which TrickPlace compares with the
			// player's best.
			trickRival = Mathf.Max (trickRival, r.score);
		}
		// Example: three rivals give maxPlace 4 in a race but 2 in freestyle, where only the best
		// rival counts.
		moto.maxPlace = moto.trickMode ? Mathf.Min (2, opps.Count + 1) : opps.Count + 1;

		//record this ride for the next start
		Replay rec = new GameObject (curLevel.scene).AddComponent<Replay> ();
		DontDestroyOnLoad (rec.gameObject);
		savedReplays.Add (rec);
		replayManager.sceneName = curLevel.scene;
		replayManager.replayToSave = rec;
		replayManager.StartTracking ();
		replayManager.StartPlaying ();

		// The tutorial counts as played as soon as its ride starts.
		if (tutorialMode)
			opPlayedTutorial = true;
		// A fast start passes false to SetStartAnim.
		moto.SetStartAnim ("Start1", !fastStart);
		menuControl.ShowTrackIntro ();
		ApplyOpMusic ();
	}

	/// <summary>
	/// Runs before the current ride's recording is made, so the player never races against this
	/// ride. The loop walks backwards so RemoveAt keeps the remaining indexes valid. Unsaved
	/// replays of any track are destroyed, while saved ones of other tracks stay. After sorting,
	/// the list is trimmed to numRacers - 1 by destroying from the end. Example: numRacers 4 with
	/// five saved rides keeps three and deletes two; numRacers 0 or 1 keeps none.
	/// </summary>
	List<Replay> PickRivals (){
		List<Replay> list = new List<Replay> ();
		for (int i = savedReplays.Count - 1; i >= 0; i--){
			Replay r = savedReplays[i];
			if (r.saved && r.name == curLevel.scene)
				list.Add (r);
			else if (!r.saved){
				Destroy (r.gameObject);
				savedReplays.RemoveAt (i);
			}
		}
		//fastest rides first, or highest scores in freestyle
		list.Sort ((a, b) => curLevel.trickMode ? b.score - a.score : a.keys.Length - b.keys.Length);
		while (list.Count > Mathf.Max (0, curLevel.numRacers - 1)){
			Replay r = list[list.Count - 1];
			savedReplays.Remove (r);
			Destroy (r.gameObject);
			list.Remove (r);
		}
		return list;
	}

	/// <summary>
	/// A second call in the same ride does nothing. The replay save is delayed 3 seconds; if the
	/// ride is left sooner, Clear cancels the delay and saves at once.
	/// </summary>
	public void FinishTrack (){
		if (finishing)
			return;
		finishing = true;
		if (!moto.trickMode)
			replayManager.Invoke ("SaveReplay", 3);	//freestyle runs ask for it themselves
		StartCoroutine (DoFinishTrack ());
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so a pause stalls this wait as well.
	/// </summary>
	IEnumerator DoFinishTrack (){
		//the bike rolls on and the last challenges (track time, no crash win) come in
		yield return new WaitForSeconds (1.0f);

		int place = moto.place;
		if (moto.trickMode){
			trickBest = Mathf.Max (trickBest, moto.score);
			tricksBefore += moto.totalLandedTricks;
			place = TrickPlace (trickBest);
			moto.SetPlace (place);
		}

		//challenges are paid
		foreach (Ach a in curLevel.achs)
			if (a.justDone && !a.done){
				a.done = true;
				money += a.score;
			}

		//a freestyle run before the last
		if (moto.trickMode && moto.curLap < curLevel.numLaps){
			trickRun = moto.curLap + 1;
			Save ();
			menuControl.SetScreen (menuScreens.msFinishTrickRun);
			yield break;
		}
		// The event is judged by its best run, not the last.
		if (moto.trickMode)
			moto.score = trickBest;

		// Prizes are indexed by place, so place 1 reads money[0]. A nonzero prize adds 200 per
		// full 1000 score; for example, score 2750 adds 400.
		int prize = curLevel.money[place - 1];
		money += prize;
		if (prize > 0)
			money += Mathf.FloorToInt (moto.score / 1000.0f) * 200;

		// A recordPlace of 0 means no record yet; a lower place is better.
		if (curLevel.recordPlace == 0 || place < curLevel.recordPlace)
			curLevel.recordPlace = place;
		// A recordTime under 0.1 counts as no record. Freestyle keeps no time record.
		if (!moto.trickMode && (curLevel.recordTime < 0.1f || moto.trackTimer < curLevel.recordTime))
			curLevel.recordTime = moto.trackTimer;
		curLevel.recordScore = Mathf.Max (curLevel.recordScore, moto.score);

		// unlock is a comma list of "kind:name" or bare kinds. A win applies each entry that is
		// still locked. Other places only test (apply false) and report what a win would open; for
		// example, "trick:Backflip,rims" with both locked reads "Win to unlock Trick Backflip,
		// Rims".
		if (curLevel.unlock != ""){
			if (place == 1){
				foreach (string u in curLevel.unlock.Split (','))
					if (Unlock (u))
						recentUnlocks.Add (UnlockToStr (u));
			}
			else {
				List<string> still = new List<string> ();	//what is still locked
				foreach (string u in curLevel.unlock.Split (','))
					if (Unlock (u, false))
						still.Add (u);
				if (still.Count > 0)
					recentUnlocks.Add ("Win to unlock " + UnlockToStr (string.Join (",", still.ToArray ())));
			}
		}

		// isAfterRace and the save happen only after a final run.
		isAfterRace = true;
		Save ();
		menuControl.SetScreen (menuScreens.msFinish);
	}

	//true when u names something still locked; apply: unlocks it
	bool Unlock (string u, bool apply = true){
		// The && order reads p[1] only after p[0] is level, trick or bike, so bare kinds such as
		// "rims" need no colon. Named kinds match one object by text or name. Upgrade and look
		// kinds apply to every bike, turning -1 into 0 or setting the unlocked flag, with its
		// "new" marker. The result is true when at least one match was still locked.
		string[] p = u.Trim ().Split (':');
		bool got = false;
		foreach (Level l in levels)
			if (p[0] == "level" && l.text == p[1] && l.isLocked){ got = true; if (apply){ l.isLocked = false; l.newLevel = true; } }
		foreach (Trick t in riderPrefab.tricks)
			if (p[0] == "trick" && t.name == p[1] && t.isLocked){ got = true; if (apply){ t.isLocked = false; t.newTrick = true; } }
		foreach (MotoControl b in bikes){
			if (p[0] == "bike" && b.text == p[1] && b.isLocked){ got = true; if (apply){ b.isLocked = false; b.newBike = true; } }
			if (p[0] == "power" && b.upgPower == -1){ got = true; if (apply){ b.upgPower = 0; b.newPower = true; } }
			if (p[0] == "control" && b.upgControl == -1){ got = true; if (apply){ b.upgControl = 0; b.newControl = true; } }
			if (p[0] == "nitro" && b.upgNitro == -1){ got = true; if (apply){ b.upgNitro = 0; b.newNitro = true; } }
			if (p[0] == "paint" && !b.paintUnlocked){ got = true; if (apply) b.paintUnlocked = b.newPaint = true; }
			if (p[0] == "decals" && !b.decalsUnlocked){ got = true; if (apply) b.decalsUnlocked = b.newDecals = true; }
			if (p[0] == "rims" && !b.rimsUnlocked){ got = true; if (apply) b.rimsUnlocked = b.newRims = true; }
		}
		if (p[0] == "armor" && opRiderArmor == -1){ got = true; if (apply){ opRiderArmor = 0; newArmor = true; } }
		if (p[0] == "nitropack" && opNitroPack == -1){ got = true; if (apply){ opNitroPack = 0; newNitroPack = true; } }
		if (p[0] == "protraining" && opFastTricks == -1){ got = true; if (apply){ opFastTricks = 0; newFastTricks = true; } }
		return got;
	}

	/// <summary>
	/// Entries are joined with ", ", and an unknown kind shows as its raw text. Example: "level:B,
	/// power" gives "Track B, Power upgrade".
	/// </summary>
	public string UnlockToStr (string unlock){
		string s = "";
		foreach (string u in unlock.Split (',')){
			string[] p = u.Trim ().Split (':');
			string t = p[0];
			switch (p[0]){
				case "level": t = "Track " + p[1]; break;
				case "bike": t = "Bike " + p[1]; break;
				case "trick": t = "Trick " + p[1]; break;
				case "power": t = "Power upgrade"; break;
				case "control": t = "Control upgrade"; break;
				case "nitro": t = "Nitro upgrade"; break;
				case "paint": t = "Second color"; break;
				case "decals": t = "Decals"; break;
				case "rims": t = "Rims"; break;
				case "armor": t = "Armor outfit"; break;
				case "nitropack": t = "Nitro pack"; break;
				case "protraining": t = "Pro training"; break;
			}
			s = s + (s == "" ? "" : ", ") + t;
		}
		return s;
	}

	/// <summary>
	/// Clear runs first, so a finished ride's replay is saved before progress is written and the
	/// menu scene is loaded.
	/// </summary>
	public void LoadMainMenu (){
		Clear ();
		Save ();
		Application.LoadLevel ("newMenu");
	}

	//ends the current ride: a finished ride's replay is kept
	public void Clear (){
		// Stopping coroutines and invokes keeps a pending DoFinishTrack or delayed SaveReplay from
		// firing after the ride is over.
		StopAllCoroutines ();
		CancelInvoke ();
		replayManager.CancelInvoke ();
		// A finished ride left during the delay is saved here instead.
		if (finishing && replayManager.replayToSave && !replayManager.replayToSave.saved)
			replayManager.SaveReplay ();
		replayManager.Clear ();
		opps.Clear ();
		bonusPool.Clear ();
		bonusShelf.Clear ();
		trickShelf.Clear ();
		tutorialMode = false;
		farestDistRight = 0;
		closestDistLeft = 0;
		// Time scale is restored, so leaving while paused does not carry a frozen clock into the
		// next scene.
		Unfreeze ();
	}

	public void PauseGame (){
		paused = true;
		// A time scale of 0 halts scaled time; the replays are paused separately through
		// replayManager.
		Time.timeScale = 0;
		replayManager.Pause ();
	}

	public void ResumeGame (){
		Unfreeze ();
		replayManager.Resume ();
	}

	public void Unfreeze (){
		paused = false;
		Time.timeScale = 1;
	}

	// --------------------------------------------------------------------
	// challenges

	public void DoneAch (AchKinds kind, int value, string trick){
		// In freestyle, tricks from the event's earlier runs count toward a total-tricks
		// challenge.
		if (kind == AchKinds.akTotalTricks)
			value += tricksBefore;
		foreach (Ach a in curLevel.achs)
			if (!a.done && !a.justDone && a.kind == kind && (a.trick == "" || a.trick == trick) && value >= a.value){
				a.justDone = true;
				menuControl.ShowDoneAch (a);
			}
	}

	//what the bike holds at any moment
	public void CheckAchs (){
		if (!moto)
			return;
		DoneAch (AchKinds.akScore, moto.score, "");
		// Heights and lengths are floored, so a 4.9 m jump gives 4 and misses a 5 m challenge.
		DoneAch (AchKinds.akJumpHeight, Mathf.FloorToInt (moto.curJumpHeight), "");
		DoneAch (AchKinds.akJumpLength, Mathf.FloorToInt (moto.curFlyLength), "");
	}

	public void ClearJustDoneAchs (){
		// Clears every level's flags, not only the current one.
		foreach (Level l in levels)
			foreach (Ach a in l.achs)
				a.justDone = false;
	}

	// --------------------------------------------------------------------
	// bonus texts

	public BonusText FreeBonusText (){
		// The first inactive pooled text is reused; only when none is free is a new one made from
		// the prefab.
		foreach (BonusText b in bonusPool)
			if (!b.gameObject.active)
				return b;
		BonusText n = (Instantiate (bonusTextPrefab) as GameObject).GetComponent<BonusText> ();
		bonusPool.Add (n);
		return n;
	}

	// --------------------------------------------------------------------
	// looks

	//a copy of the mesh whose vertex colours follow the palettes: red marks colour 1, green colour 2, blue the rims
	public void PaintBike (SkinnedMeshRenderer bike, int paint1, int paint2, int decal, int rim){
		// Combining one mesh with the identity transform builds a new Mesh from the shared one, so
		// recolouring leaves the model's mesh as it was. Channels are tested red, then green, then
		// blue, each above 0.1; for example, (0.5, 0.8, 0) takes paint 1. Vertices with no marked
		// channel become white.
		Mesh mesh = new Mesh ();
		CombineInstance[] ci = new CombineInstance[1];
		ci[0].mesh = bike.sharedMesh;
		ci[0].transform = Matrix4x4.identity;
		mesh.CombineMeshes (ci, false, false);
		Color[] colors = mesh.colors;
		for (int i = 0; i < colors.Length; i++){
			if (colors[i].r > 0.1f)
				colors[i] = paintIndexes[paint1];
			else if (colors[i].g > 0.1f)
				colors[i] = paintIndexes[paint2];
			else if (colors[i].b > 0.1f)
				colors[i] = rimIndexes[rim];
			else
				colors[i] = Color.white;
		}
		mesh.colors = colors;
		mesh.name = "paintedMesh";
		bike.sharedMesh = mesh;
		// The decal index reaches the shader as a float.
		bike.material.SetFloat ("_Decal", decal);
		MeshVertexColoring own = bike.GetComponent<MeshVertexColoring> ();
		if (own)
			own.enabled = false;	//the player's paint, not the model's own colours
	}

	public void SetBikeNumber (GameObject bike, int number){
		// Every TextMesh under the bike shows the number.
		foreach (TextMesh t in bike.GetComponentsInChildren<TextMesh> ())
			t.text = number.ToString ();
	}

	public void PaintRider (GameObject riderModel){
		riderModel.transform.Find ("mesh_rider").renderer.material.SetColor ("_Color", riderColors[opRiderColor]);
	}

	public void PaintRiderArmor (GameObject riderModel){
		riderModel.transform.Find ("mesh_armor").renderer.material.SetColor ("_Color", armorColors[opArmorColor]);
	}

	// --------------------------------------------------------------------
	// options

	public void opSetDetail (int v){
		opDetail = v;
		ApplyOpDetail ();
	}

	public void opSetPost (int v){
		opPost = v;
		ApplyOpDetail ();
	}

	public void opSetMusic (int v){
		opMusic = v;
		ApplyOpMusic ();
	}

	public void opSetSound (int v){
		opSound = v;
		ApplyOpSound ();
	}

	public void ApplyOpDetail (){
		QualitySettings.SetQualityLevel (opDetail);
		// opPost 0, 1 and 2 give 0, 2 and 4 antialiasing samples.
		QualitySettings.antiAliasing = opPost * 2;
	}

	//music: 0 off, 1 in the menu only, 2 always
	public void ApplyOpMusic (){
		bool inMenu = menuControl && menuControl.isMainMenuScene;
		if (opMusic == 2 || opMusic == 1 && inMenu){
			// Music already playing is not restarted, so it runs on through scene changes.
			if (!musicSource.isPlaying){
				musicSource.clip = music;
				musicSource.Play ();
			}
		}
		else
			musicSource.Stop ();
	}

	public void ApplyOpSound (){
		// opSound 0 mutes all audio and 1 plays it at full volume. The mute button is refreshed to
		// match.
		AudioListener.volume = opSound;
		if (menuControl)
			menuControl.UpdateButMute ();
	}

	public void CrowdOh (){
		audio.PlayOneShot (crowdOhSound);
	}

	public void CrowdWow (){
		audio.PlayOneShot (crowdWowSound);
	}

	// --------------------------------------------------------------------
	// helpers

	//a one-shot source, removed when its clip ends
	public static void PlaySoundAtPoint (AudioClip clip, Vector3 pos, float volume = 1, Transform parent = null, float pitch = 1){
		// A null clip plays nothing.
		if (!clip)
			return;
		GameObject g = new GameObject ("sound " + clip.name);
		g.transform.position = pos;
		g.transform.parent = parent;
		AudioSource s = g.AddComponent<AudioSource> ();
		s.clip = clip;
		s.volume = volume;
		s.pitch = pitch;
		s.Play ();
		// The lifetime divides by pitch: a 2 s clip at pitch 2 is removed after 1 s.
		Destroy (g, clip.length / pitch);
	}

	public static void Log (string s){
		if (instance && instance.dbgLog)
			Debug.Log (s);
	}

	//m:ss.cc
	public static string TimeToString (float t){
		// The time is floored to hundredths with no rounding. Example: 83.456 gives c = 8345,
		// shown as 1:23.45.
		int c = Mathf.FloorToInt (t * 100);
		return (c / 6000) + ":" + (c / 100 % 60).ToString ("00") + "." + (c % 100).ToString ("00");
	}

	public static string PlaceToStr (int place){
		switch (place){
			// 1 to 3 have their own suffixes; every other place adds "th".
			case 1: return "1st";
			case 2: return "2nd";
			case 3: return "3rd";
		}
		return place + "th";
	}

	//trick keys "1", "2", "3" as the player presses them
	public static string ComboToStr (string combo){
		string s = "";
		foreach (char c in combo)
			s = s + (s == "" ? "" : " + ") + "ZXC"[c - '1'];
		return s;
	}
}
