/*
 * Tests the menu scene by writing a progress file in the key, type, value lines that the
 * assertions read back, booting on it, and driving the UI through Program command strings via
 * Game.Run. Each test then checks the Global and MenuControl state, the saved file or the text
 * printed by "show". Boot writes the file, and Track builds on it to reach the track screen. Go,
 * Sp and Item find UI objects, Saved reads the file back, and AtCamPos and BarsLit read the camera
 * and the stat meters. Every test boots again, so state set by an earlier test does not carry into
 * the next through the boot.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

// The menu scene: screens, track select, garage, bike looks, rider, options, progress.
public class MenuTests {
	/// <summary>
	/// Shortcuts to the static singletons, read fresh on each use because every boot can replace
	/// them.
	/// </summary>
	static Global G { get { return Global.instance; } }
	static MenuControl M { get { return Global.menuControl; } }

	// boots into the main menu on saved progress: key, value pairs as PlayerPrefs keeps ints
	static void Boot (params object[] kv){
		// Each pair becomes a "key\ti\tvalue\n" line, the int form that the Saved() assertions
		// also match.
		StringBuilder s = new StringBuilder ();
		// Pairs are read two at a time, so an odd count makes kv[i + 1] throw
		// IndexOutOfRangeException. No pairs writes an empty file.
		for (int i = 0; i < kv.Length; i += 2)
			s.Append (kv[i] + "\ti\t" + kv[i + 1] + "\n");
		File.WriteAllText (Game.PrefsFile, s.ToString ());
		// false keeps the file just written; Game.Boot(true) would delete it first.
		Game.Boot (false);
	}

	// the track screen, the tutorial played, then the commands
	static string Track (object[] kv, params string[] commands){
		// The tutorial flag is placed first and the caller's pairs after it, so the Play button
		// lands on the track screen that the assert below requires.
		object[] all = new object[kv.Length + 2];
		all[0] = "opPlayedTutorial";
		all[1] = 1;
		kv.CopyTo (all, 2);
		Boot (all);
		Game.Run ("click butMainMenuPlay", "wait 0.5");
		Assert.Equal (menuScreens.msTrack, M.curScreen);
		return Game.Run (commands);
	}

	/// <summary>
	/// Packs pairs into an array so they can come before the commands' params list in Track.
	/// </summary>
	static object[] P (params object[] kv){ return kv; }

	static GameObject Go (string name){ return GameObject.Find (name); }

	/// <summary>
	/// Finds a direct child by name and takes its UISprite; a missing child throws
	/// NullReferenceException.
	/// </summary>
	static UISprite Sp (GameObject g, string sprite){ return g.transform.Find (sprite).GetComponent<UISprite> (); }

	// the side bar's button whose label starts with the text
	static GameObject Item (string text){
		// Only direct side-bar children carrying a UIAdvButton count, and the first whose lbText
		// label starts with the text wins, so "Tutorial" matches "Tutorial / tutorial". Returns
		// null when nothing matches.
		for (int i = 0; i < M.sideBar.childCount; i++)
			if (M.sideBar.GetChild (i).GetComponent<UIAdvButton> () && M.sideBar.GetChild (i).Find ("lbText").GetComponent<UILabel> ().text.StartsWith (text))
				return M.sideBar.GetChild (i).gameObject;
		return null;
	}

	/// <summary>
	/// Reads the file as last written, so it shows only what the game has saved so far.
	/// </summary>
	static string Saved (){ return File.ReadAllText (Game.PrefsFile); }

	/// <summary>
	/// A 0.01 tolerance, so the camera must have finished flying to the anchor within the preceding
	/// waits.
	/// </summary>
	static void AtCamPos (Transform pos){ Assert.True (Vector3.Distance (Camera.main.transform.position, pos.position) < 0.01f); }

	static int BarsLit (string meter){
		int n = 0;
		// Bars are named bar1 to bar6, and alpha above 0.5 counts as lit, so the result is 0 to 6.
		for (int i = 1; i <= 6; i++)
			if (Go (meter).transform.Find ("bar" + i).GetComponent<UISprite> ().color.a > 0.5f)
				n++;
		return n;
	}

	[Fact]
	public void ScreensOpenTheirPanelsFlyTheCameraAndBackReturns (){
		Track (P (), "click butBikeMenu", "wait 0.5");
		Assert.Equal (menuScreens.msBike, M.curScreen);
		Assert.True (M.twBikeUp.gameObject.active && M.twBikeModify.gameObject.active && !M.twRaceMenuDown.gameObject.active);
		AtCamPos (M.camPosBike);
		Game.Run ("click butMenuBack", "wait 0.5", "click butRiderMenu", "wait 0.5");
		Assert.Equal (menuScreens.msRider, M.curScreen);
		Assert.True (M.twRiderMenuUp.gameObject.active && !M.twBikeUp.gameObject.active);
		AtCamPos (M.camPosRider);
		Game.Run ("click butMenuBack", "wait 0.5");
		Assert.Equal (menuScreens.msTrack, M.curScreen);
		Assert.True (M.twTrackMenuLeft.gameObject.active && M.twSideBar.gameObject.active);
		AtCamPos (M.camPosTrack);
		// "Main menu" is a side-bar item of the track screen; the options screen is reached from
		// the main menu.
		Game.Run ("click Main menu", "wait 0.5", "click butOptionsMenu", "wait 0.5");
		Assert.True (M.twOptionsLeft.gameObject.active && !M.twMainMenuDown.gameObject.active);
		AtCamPos (M.camPosOptions);
		// The low graphics choice is on file after leaving options, as the opDetail 0 check shows.
		Game.Run ("click Graphics low", "click butMenuBack", "wait 0.5");
		Assert.Equal (menuScreens.msMain, M.curScreen);
		Assert.Contains ("opDetail\ti\t0", Saved ());
		AtCamPos (M.camPosMain);
		// Credits replace the help text, so the controls line "Up gas" must be absent.
		string s = Game.Run ("click butHelp", "wait 0.5", "click Credits", "wait 0.5", "show");
		Assert.Equal (menuScreens.msHelp, M.curScreen);
		Assert.Contains ("Made with Unity", s);
		Assert.DoesNotContain ("Up gas", s);
		Game.Run ("click butMenuBack", "wait 0.5");
		Assert.Equal (menuScreens.msMain, M.curScreen);
		Assert.True (M.twMainMenuDown.gameObject.active && !M.twHelpSideBar.gameObject.active);
	}

	[Fact]
	public void TrackSelectListsTiersAndFillsTheInfo (){
		// Big Air is saved as unlocked and new, and Tutorial with record place 2, which shows the
		// silver thumbnail checked below.
		string s = Track (P ("level2.locked", 0, "level2.new", 1, "level0.recordPlace", 2), "click Dusty Cross", "wait 0.2", "show");
		foreach (string t in new[] { "Training", "Tier 1", "Tier 2", "Tier 3", "Tier 4", "Final", "Tutorial / tutorial", "Big Air / freestyle" })
			Assert.Contains (t, s);
		Assert.Equal ("award_silver_thumbnail", Sp (Item ("Tutorial"), "spWin").spriteName);
		Assert.True (Sp (Item ("Big Air"), "spNew").enabled);
		Assert.False (Sp (Item ("Big Air"), "spLocked").enabled);
		// Clicking Dusty Cross makes the cross scene the current level and fills the info panel.
		Assert.Equal ("cross", G.curLevel.scene);
		Assert.Contains ("Cross (Multi-lap MX challenge) / Unlock : Track Big Air, Power upgrade, Second color", s);
		Assert.Contains ("Rivals : 3", s);
		Assert.Contains ("Laps : 2", s);
		Assert.Contains ("Time : none / Score : none", s);
		Assert.Contains ("$200 Finish in 2:00 / $150 Lead a lap / $300 Win without a crash", s);
		Assert.Contains ("3rd place / $150", s);
		Assert.True (Go ("spChallengeDot1").GetComponent<UISprite> ().enabled);
		Assert.False (Go ("spChallengeTick1").GetComponent<UISprite> ().enabled);
	}

	[Fact]
	public void ALockedLevelCannotBeChosen (){
		// level2.locked is not saved here, so Big Air stays locked and a click leaves the cross
		// selection in place.
		Track (P ("curLevel", 1), "click Big Air", "wait 0.2");
		Assert.True (Sp (Item ("Big Air"), "spLocked").enabled);
		Assert.False (Sp (Item ("Big Air"), "spSelected").enabled);
		Assert.Equal ("cross", G.curLevel.scene);
	}

	// a placed level hands the selection on to the first open race not placed yet
	[Fact]
	public void TheTrackScreenMovesOnFromAPlacedLevel (){
		// Dusty Cross already has place 1 and Big Air is open, so the screen selects freestyle and
		// shows gold on Dusty Cross.
		Track (P ("curLevel", 1, "level1.recordPlace", 1, "level2.locked", 0));
		Assert.Equal ("freestyle", G.curLevel.scene);
		Assert.True (Sp (Item ("Big Air"), "spSelected").enabled);
		Assert.Equal ("award_gold_thumbnail", Sp (Item ("Dusty Cross"), "spWin").spriteName);
	}

	[Fact]
	public void GarageBuysABikeAndUpgrades (){
		// With 2000, the Hornet at 1500 leaves 500 (checked after buyBike); the control upgrade
		// then takes 100, leaving 400.
		string s = Track (P ("money", 2000), "click butBikeMenu", "wait 0.5", "click Hornet 250", "wait 0.5", "show");
		Assert.Equal ("Hornet 250", G.curBike.text);
		Assert.StartsWith ("hornet", M.bikePlace.GetChild (0).name);
		Assert.Contains ("Hornet 250 / $1500", s);
		Assert.True (M.twBikeBuy.gameObject.active && !M.twBikeModify.gameObject.active);
		Assert.Equal (3, BarsLit ("bmSpeed"));
		Game.Run ("click buyBike", "wait 0.5");
		Assert.True (G.curBike.isOwned);
		Assert.Equal (500, G.money);
		Assert.Contains ("bike1.owned\ti\t1", Saved ());
		Assert.True (M.twBikeModify.gameObject.active && !M.twBikeBuy.gameObject.active);
		// The count is taken before upgrading, so the check is relative: exactly one more bar lit.
		int control = BarsLit ("bmControl");
		Game.Run ("click upgControl", "wait 0.2");
		Assert.Equal (1, G.curBike.upgControl);
		Assert.Equal (400, G.money);
		Assert.Equal (control + 1, BarsLit ("bmControl"));
		Assert.True (Sp (Go ("upgControl"), "spDone").enabled);
		Assert.Contains ("money\ti\t400", Saved ());
	}

	[Theory]
	[InlineData ("butBikeMenu", "Hornet 250", "buyBike")]
	[InlineData ("butBikeMenu", "Rookie 125", "upgControl")]
	[InlineData ("butRiderMenu", "Nohander", "butLearnTrick")]
	[InlineData ("butRiderMenu", "Nohander", "upgNitroPack")]
	public void BuyingWithTooLittleMoneyFlashesAndChangesNothing (string screen, string item, string buy){
		// 50 is below every price tried, whether bike, upgrade, trick or kit.
		Track (P ("money", 50), "click " + screen, "wait 0.5", "click " + item, "wait 0.2");
		// Saving before the click freezes the file as it was; saving again after it and comparing
		// proves the failed buy changed no stored value.
		G.Save ();
		string before = Saved ();
		Game.Run ("click " + buy);
		Assert.True (Go ("lbMoney").GetComponent<TweenColor> ().enabled);
		Assert.NotNull (Go ("sound cantBuy"));
		G.Save ();
		Assert.Equal (before, Saved ());
		Assert.Equal ("$50", Go ("lbMoney").GetComponent<UILabel> ().text);
		// The money flash is a short tween, over within 0.6 s.
		Game.Run ("wait 0.6");
		Assert.False (Go ("lbMoney").GetComponent<TweenColor> ().enabled);
	}

	[Fact]
	public void ABikeNotOwnedIsPutBackOnLeaving (){
		// Looking at bikes without buying changes the shown bike; the Viper click leaves the
		// Hornet current, as the next assert expects.
		Track (P (), "click butBikeMenu", "wait 0.5", "click Hornet 250", "wait 0.2", "click Viper 450", "wait 0.2");
		Assert.Equal ("Hornet 250", G.curBike.text);
		// Leaving the bike screen puts the owned Rookie back, both as current bike and as the only
		// model on the stand, and the reboot shows it was saved that way.
		Game.Run ("click butMenuBack", "wait 0.5");
		Assert.Equal ("Rookie 125", G.curBike.text);
		Assert.Equal (1, M.bikePlace.childCount);
		Assert.StartsWith ("rookie", M.bikePlace.GetChild (0).name);
		Game.Boot (false);
		Assert.Equal ("Rookie 125", G.curBike.text);
	}

	[Fact]
	public void BikeLooksRepaintTheBikeOnTheStand (){
		// Paint and rims are unlocked but decals are not, as the locked sprite on styleDecals
		// confirms.
		Track (P ("bike0.paintUnlocked", 1, "bike0.rimsUnlocked", 1), "click butBikeMenu", "wait 0.5");
		SkinnedMeshRenderer r = M.bikePlace.GetChild (0).Find ("root").GetComponent<SkinnedMeshRenderer> ();
		Mesh old = r.sharedMesh;
		Assert.Equal ("paintedMesh", old.name);
		// One styleColor1 click moves paint 1 from its starting index 1 to 2 (start value per the
		// reset test); c[0] therefore holds paintIndexes[2].
		Game.Run ("click styleColor1", "click styleColor2", "click styleColor2", "click styleRims", "click styleNumber", "wait 0.1");
		Assert.Equal ("paintedMesh", r.sharedMesh.name);
		// Unity's overloaded == makes a destroyed mesh equal null, so repainting replaced the mesh
		// rather than editing it.
		Assert.True (old == null);
		Color[] c = r.sharedMesh.colors;
		Assert.Equal (G.paintIndexes[2], c[0]);
		Assert.Equal (G.paintIndexes[3], c[1]);
		Assert.Equal (G.rimIndexes[2], c[2]);
		Assert.Equal (Color.white, c[3]);
		Assert.Equal ("1", M.bikePlace.GetChild (0).GetComponentInChildren<TextMesh> ().text);
		Assert.True (Sp (Go ("styleDecals"), "spLocked").enabled);
	}

	[Theory]
	[InlineData ("styleColor1", "bike0.paint1", 5, 0)]
	[InlineData ("styleColor2", "bike0.paint2", 5, 0)]
	[InlineData ("styleDecals", "bike0.decal", 3, 0)]
	[InlineData ("styleRims", "bike0.rim", 3, 0)]
	[InlineData ("styleNumber", "bike0.number", 16, 1)]
	public void BikeLooksWrap (string button, string key, int last, int first){
		// Starting on the last index, one click wraps: numbers go from 16 to 1, the other looks to
		// 0.
		Track (P (key, last, "bike0.paintUnlocked", 1, "bike0.decalsUnlocked", 1, "bike0.rimsUnlocked", 1), "click butBikeMenu", "wait 0.5", "click " + button, "click butMenuBack", "wait 0.5");
		Assert.Contains (key + "\ti\t" + first + "\n", Saved ());
	}

	[Fact]
	public void RiderLearnsTricksBuysKitAndRepaints (){
		// opRiderArmor 0 hides the armor mesh; 3000 pays for Nohander at 600 (2400 left), and the
		// two armor clicks take 1500 more, leaving 900.
		string s = Track (P ("money", 3000, "opRiderArmor", 0), "click butRiderMenu", "wait 0.5", "show");
		foreach (string t in new[] { "Trick Library", "Basic", "Master", "Pro", "Can Can / Z", "Nac Nac / X", "Nohander / $600", "Superman / $1200", "Trick $600" })
			Assert.Contains (t, s);
		Assert.True (Sp (Item ("Superman"), "spLocked").enabled);
		Assert.False (Go ("mesh_armor").renderer.enabled);
		s = Game.Run ("click Nohander", "wait 0.2", "click butLearnTrick", "wait 0.2", "show");
		Assert.True (G.riderPrefab.tricks[4].isOwned);
		Assert.Equal (2400, G.money);
		foreach (string t in new[] { "Nohander / C", "Score : 800 / Execution : C", "Trick learned" })
			Assert.Contains (t, s);
		// styleRider and styleArmor each step their colour once, to index 1, which the material
		// colours and opArmorColor confirm.
		Game.Run ("click upgArmor", "wait 0.2", "click upgArmor", "click styleRider", "click styleArmor", "wait 0.2");
		Assert.Equal (1, G.opRiderArmor);
		Assert.Equal (900, G.money);
		Assert.True (Go ("mesh_armor").renderer.enabled);
		Assert.True (Sp (Go ("upgArmor"), "spDone").enabled);
		Assert.Equal (G.riderColors[1], Go ("mesh_rider").renderer.material.color);
		Assert.Equal (G.armorColors[1], Go ("mesh_armor").renderer.material.color);
		Assert.Contains ("opArmorColor\ti\t1", Saved ());
	}

	[Theory]
	[InlineData ("styleRider", "opRiderColor", 6, "mesh_rider")]
	[InlineData ("styleArmor", "opArmorColor", 7, "mesh_armor")]
	public void RiderColoursWrap (string button, string key, int last, string mesh){
		// Rider colours wrap after 6 and armor colours after 7, both back to 0, and the mesh takes
		// colour 0 at once.
		Track (P (key, last, "opRiderArmor", 1), "click butRiderMenu", "wait 0.5", "click " + button);
		Assert.Contains (key + "\ti\t0\n", Saved ());
		Assert.Equal (button == "styleRider" ? G.riderColors[0] : G.armorColors[0], Go (mesh).renderer.material.color);
	}

	[Fact]
	public void OptionsSetApplyHighlightAndSave (){
		Boot ();
		// Graphics low sets quality level 0, effects medium gives opPost 1 with 2x antialiasing,
		// and music and sound off bring the listener volume to 0.
		Game.Run ("click butOptionsMenu", "wait 0.5", "click Graphics low", "click Effects medium", "click Music off", "click Sound off", "wait 0.1");
		Assert.Equal (0, QualitySettings.GetQualityLevel ());
		Assert.Equal (2, QualitySettings.antiAliasing);
		Assert.Equal (0, AudioListener.volume);
		foreach (AudioSource a in G.GetComponentsInChildren<AudioSource> ())
			Assert.False (a.isPlaying);
		// The chosen option's label is fully opaque and the others are at half alpha.
		Assert.Equal (1, Go ("butGraphLow").transform.GetComponentInChildren<UILabel> ().color.a);
		Assert.Equal (0.5f, Go ("butGraphHigh").transform.GetComponentInChildren<UILabel> ().color.a);
		Assert.Equal ("btn_sound_off_hover", Sp (Go ("butMute"), "Background").spriteName);
		// Mute toggles the volume back on, so the saved opSound ends as 1 while opMusic stays 0.
		Game.Run ("click butMute");
		Assert.Equal (1, AudioListener.volume);
		Assert.Equal ("btn_sound_on_hover", Sp (Go ("butMute"), "Background").spriteName);
		Game.Run ("click butMenuBack", "wait 0.1");
		foreach (string k in new[] { "opDetail\ti\t0", "opPost\ti\t1", "opMusic\ti\t0", "opSound\ti\t1" })
			Assert.Contains (k, Saved ());
	}

	[Theory]
	[InlineData ("Low", 0)]
	[InlineData ("Med", 1)]
	public void TheQualityPanelSetsDetailAndEffects (string button, int level){
		// A fresh boot, so the tutorial is unplayed and Play leads to the screen that offers the
		// Quality panel.
		Game.Boot ();
		Game.Run ("click butMainMenuPlay", "wait 1.5", "click Quality", "wait 0.2", "click " + button, "wait 0.2");
		// One button sets both detail and effects to the same level, Low 0 or Med 1, and closes
		// the panel.
		Assert.Equal (level, G.opDetail);
		Assert.Equal (level, G.opPost);
		Assert.Equal (level, QualitySettings.GetQualityLevel ());
		Assert.Contains ("opPost\ti\t" + level, Saved ());
		Assert.False (M.twQuality.gameObject.active);
		Assert.Equal (1, M.twQuality.transform.Find ("but" + button).GetComponent<UIButtonColor> ().defaultColor.a);
		Assert.Equal (0.5f, M.twQuality.transform.Find ("butHigh").GetComponent<UIButtonColor> ().defaultColor.a);
	}

	[Fact]
	public void ResetErasesProgressBackToTheFirstState (){
		Boot ("money", 9000, "curBike", 1, "bike1.owned", 1, "bike1.paint1", 4, "trick4.owned", 1, "opDetail", 0, "opRiderArmor", 1, "opPlayedTutorial", 1, "level1.recordPlace", 1, "level1.ach0", 1);
		// Answering No closes the box and keeps all progress, as the 9000 money shows.
		Game.Run ("click butOptionsMenu", "wait 0.5", "click Reset progress", "wait 0.3", "click No", "wait 0.3");
		Assert.False (M.twOptResetBox.gameObject.active);
		Assert.Equal (9000, G.money);
		// Yes reloads the menu scene; the reboot after it shows every value back at its start: 500
		// money, bike 0, paint index 1, detail 2, armor -1.
		Game.Run ("click Reset progress", "wait 0.3", "click Yes, reset all", "wait 1");
		Assert.Equal ("newMenu", Program.SceneName);
		Assert.Equal (menuScreens.msMain, M.curScreen);
		Game.Boot (false);
		Assert.Equal (500, G.money);
		Assert.Same (G.bikes[0], G.curBike);
		Assert.False (G.bikes[1].isOwned);
		Assert.Equal (1, G.bikes[1].paintIndex1);
		Assert.False (G.riderPrefab.tricks[4].isOwned);
		Assert.Equal (2, G.opDetail);
		Assert.Equal (-1, G.opRiderArmor);
		Assert.False (G.opPlayedTutorial);
		Assert.Equal (0, G.levels[1].recordPlace);
		Assert.False (G.levels[1].achs[0].done);
	}

	[Fact]
	public void ProgressComesBackOnTheNextStart (){
		// From 2500, the 1500 Hornet and the 600 trick leave the 400 checked after the reboot.
		Track (P ("money", 2500), "click butBikeMenu", "wait 0.5", "click Hornet 250", "wait 0.2", "click buyBike", "click styleColor1", "click butMenuBack", "wait 0.5",
			"click butRiderMenu", "wait 0.5", "click butLearnTrick", "click styleRider", "click butMenuBack", "wait 0.5",
			"click Main menu", "wait 0.5", "click butOptionsMenu", "wait 0.5", "click Music in menu");
		// what a won race leaves
		Level l = G.levels[1];
		l.recordPlace = 1;
		l.recordTime = 83.5f;
		l.recordScore = 4200;
		l.achs[2].done = true;
		// Leaving options is what gets the edited level record onto the file before the reboot.
		Game.Run ("click butMenuBack", "wait 0.5");
		Game.Boot (false);
		Assert.Equal (400, G.money);
		Assert.Equal ("Hornet 250", G.curBike.text);
		Assert.True (G.curBike.isOwned);
		Assert.Equal (2, G.curBike.paintIndex1);
		Assert.True (G.riderPrefab.tricks[4].isOwned);
		Assert.Equal (1, G.opRiderColor);
		Assert.Equal (1, G.opMusic);
		string s = Game.Run ("click butMainMenuPlay", "wait 0.5", "click Dusty Cross", "wait 0.2", "show");
		Assert.Contains ("$400", s);
		// 83.5 s is shown as 1:23.50.
		Assert.Contains ("Time : 1:23.50 / Score : 4200", s);
		// Tick sprites are numbered from 1, so achs[2] shows as spChallengeTick3.
		Assert.True (Go ("spChallengeTick3").GetComponent<UISprite> ().enabled);
		Assert.False (Go ("spChallengeTick2").GetComponent<UISprite> ().enabled);
	}
}
