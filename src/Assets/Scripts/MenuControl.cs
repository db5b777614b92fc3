/*
 * Runs the game's menus and in-race overlay panels from one component, which registers itself as
 * Global.menuControl. Screen changes go through SetScreen, which runs DoSetScreen. DoSetScreen
 * closes the tweens of the current screen, flies the main camera to the new screen's anchor, then
 * opens the new screen's tweens and rebuilds its sidebar list from Global.instance data. UI
 * buttons call the public but* methods, or ButtonAction/ButtonOver with an action string;
 * purchases take money from Global.instance, save, and refresh the labels. Money, the current bike
 * and level, options and unlock flags live on Global.instance, and most widgets are found by
 * GameObject name, so scene object names must match the strings used here. In race scenes the same
 * component drives the pause, finish, time-up, tutorial and challenge-popup panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuControl : MonoBehaviour
{
    /// <summary>
    /// Chooses the Start branch (main-menu setup or in-race setup) and turns on the rider head
    /// tracking in LateUpdate.
    /// </summary>
    public bool isMainMenuScene;

    /// <summary>
    /// Panel tweens. Throughout this class Fade(false, t) brings a panel in and Fade(true, t) takes
    /// it out, while Open/Close are used for the sliding menus. twChallenge, twSimplePauseMenu and
    /// twPauseMenu are null-checked before use, so they may be left unassigned in a scene.
    /// </summary>
    public Tween twLoading;
    public Tween twMainMenuDown;
    public Tween twSplash;
    public Tween twLogos;
    public Tween twSideBar;
    public Tween twMoneyUp;
    public Tween twRaceMenuDown;
    public Tween twDarkenTrack;
    public Tween twTrackMenuLeft;
    public Tween twBackButton;
    public Tween twBikeUp;
    public Tween twBikeBuy;
    public Tween twBikeModify;
    public Tween twRiderMenuUp;
    public Tween twRiderMenuDown;
    public Tween twRiderMenuLeft;
    public Tween twOptionsLeft;
    public Tween twOptResetBox;
    public Tween twHelpSideBar;
    public Tween twControls;
    public Tween twGameplay;
    public Tween twCredits;
    public Tween twTutorial;
    public Tween twTutPanel;
    public Tween twTutHelp;
    public Tween twChallenge;
    public Tween twTrackIntro;
    public Tween twFinish;
    public Tween twFinishUp;
    public Tween twFinishButtons;
    public Tween twSimplePauseMenu;
    public Tween twPauseMenu;
    public Tween twFinishTrickRun;
    public Tween twFinishTrickRunButtons;
    public Tween twTimeUpPanel;
    public Tween twTimeUpPanelButton;
    public Tween twQuality;

    /// <summary>
    /// Starts true so the first frame on the track screen scans the level buttons. Each scan clears
    /// it, and a scan sets it again while any level is still streaming, so scanning stops once
    /// every level can be loaded.
    /// </summary>
    bool isStreaming = true;

    public Transform sideBar;
    public Transform scrollPanel;
    public UIScrollBar scrollBar;
    public GameObject fadeness;

    /// <summary>
    /// Parent of the displayed bike model. ShowSelectedBike destroys all its children before adding
    /// a new instance.
    /// </summary>
    public Transform bikePlace;
    /// <summary>
    /// Camera anchors passed to CameraControl.FlyTo in DoSetScreen. The help screen reuses
    /// camPosTrack.
    /// </summary>
    public Transform camPosMain;
    public Transform camPosTrack;
    public Transform camPosBike;
    public Transform camPosRider;
    public Transform camPosOptions;
    public Transform camPosLoading;

    /// <summary>
    /// Rotated every LateUpdate in the menu scene to face the point under the mouse.
    /// </summary>
    public Transform riderHead;
    public stlUICursor cursor;

    /// <summary>
    /// Trick shown in the trick info panel and bought by "LearnTrick". It starts as tricks[0] and
    /// is changed by "SelectTrick" and by BuildTrickBook's auto-select.
    /// </summary>
    private Trick curTrick;
    /// <summary>
    /// Instance of the current bike's model under bikePlace. RepaintBike and UpdateBikeNumber work
    /// on it, so ShowSelectedBike must have run first.
    /// </summary>
    private GameObject bikeObjUp;

    /// <summary>
    /// Public, so its starting value comes from serialization. If it already equals the screen
    /// asked for, DoSetScreen does nothing at all, including no tween opening.
    /// </summary>
    public menuScreens curScreen;

    public bool tutScreenActive;
    /// <summary>
    /// Seconds since the tutorial panel opened. Stick input can dismiss the panel only after this
    /// passes 1.
    /// </summary>
    float tutScreenTime;
    /// <summary>
    /// Set by FinishTrickRunAnim and TimeUpPanelAnim so that Fire1 in Update confirms those panels.
    /// Nothing in this class sets them back to false.
    /// </summary>
    bool finishTrickRunScreenActive;
    bool timeUpScreenActive;

    /// <summary>
    /// Achievements waiting for the challenge popup. Element 0 is the one on screen, and it is
    /// removed after its display ends.
    /// </summary>
    List<Ach> achQueue;
    int lastScreenHeight;
    /// <summary>
    /// The pause trick book clones rows from templates, so it is built only once per component
    /// instance.
    /// </summary>
    bool pauseTrickBookDone;




    /// <summary>
    /// Registers this component globally, then sets up either the menu scene (screen, options, bike
    /// model, rider paint) or a race scene (HUD plus a fade-in).
    /// </summary>
    void Start()
    {
		// Done first so that code reached from the calls below can already use Global.menuControl.
		Global.menuControl = this;

        // Gives FillTrickInfo a trick to show before the player selects one. The rider prefab must
        // have at least one trick.
        curTrick = Global.instance.riderPrefab.tricks[0];
        // The system cursor is hidden because stlUICursor draws its own.
        Screen.showCursor = false;
        cursor = GameObject.Find("spCursor").GetComponent<stlUICursor>();

        if (isMainMenuScene)
        {
            // After a race, the menu reopens on track selection. butTrackExit sets isAfterRace for
            // this.
            if (!(Global.instance.isAfterRace))
                SetScreen(menuScreens.msMain);
            else
                SetScreen(menuScreens.msTrack);

            Global.instance.ApplyOpDetail();
            Global.instance.ApplyOpMusic();

            // Builds bikeObjUp. Later bike repaint and numbering calls depend on it existing.
            ShowSelectedBike();

            GameObject[] shadowers = GameObject.FindGameObjectsWithTag("InvisShadower");

            // Runs backwards over the found array and destroys every object tagged InvisShadower.
            for (int i = shadowers.Length - 1; i >= 0; i--)
                Destroy(shadowers[i]);

            // Plays the rider's "Menu" animation at one third of normal speed.
            GameObject.Find("rider").animation["Menu"].speed = 0.33f;

            Global.instance.PaintRider(GameObject.Find("rider"));
            Global.instance.PaintRiderArmor(GameObject.Find("rider"));
            // An opRiderArmor value below 1 means armor is not owned (-1 locked, 0 buyable, per
            // FillRiderInfo), so the armor mesh is hidden.
            if (Global.instance.opRiderArmor < 1)
                GameObject.Find("mesh_armor").renderer.enabled = false;
        }
        else
        {
            // Deactivating the overlay first leaves DoFade to reactivate it and fade it from black
            // to clear over 1 second.
            fadeness.active = false;
            SetScreen(menuScreens.msGame);
            Fade(1);
        }

        // Created after SetScreen. DoSetScreen does not touch the queue, so the order is harmless.
        achQueue = new List<Ach>();

        Global.instance.ApplyOpSound();
    }

    /// <summary>
    /// Per frame: Fire1 acts as a confirm key for whichever end panel is up, the tutorial panel is
    /// dismissed by input, and the track buttons show streaming progress.
    /// </summary>
    void Update()
    {


        // GetButton is true on every frame the button is held, and each check below is
        // independent, so more than one action can fire in the same frame.
        if (Input.GetButton("Fire1"))
        {
            if (finishTrickRunScreenActive)
                butNextRun();
            if (curScreen == menuScreens.msFinish)
                butTrackOk();
            if (timeUpScreenActive)
                butTrackRestart();
            // Ignores Fire1 during the first second after a scene load, so a press carried over
            // from the previous scene does not start a race.
            if (Time.timeSinceLevelLoad > 1.0f && curScreen == menuScreens.msTrack)
                butStartRace();
        }


        if (tutScreenActive)
        {
            tutScreenTime += Time.deltaTime;
            // Fire1 closes the tutorial panel at once. Stick movement closes it only after 1
            // second, and any axis beyond 0.01 counts as movement.
            if (Input.GetButton("Fire1"))
            {
                DeactivateTutScreen();
            }
            else if (tutScreenTime > 1.0f)
            {
                if (Mathf.Abs(Input.GetAxis("Vertical")) > 0.01f ||
                    Mathf.Abs(Input.GetAxis("Horizontal")) > 0.01f)
                {
                    DeactivateTutScreen();
                }
            }
        }

        if (curScreen == menuScreens.msTrack && isStreaming)
        {
            // Cleared up front and set again below whenever a level is still unavailable. When
            // every level is loadable the whole scan stops until the component is recreated.
            isStreaming = false;
            for (int i = 0; i < scrollPanel.childCount; i++)
            {
                Transform trackButtonBase = scrollPanel.GetChild(i);
                UIAdvButton button = trackButtonBase.GetComponent<UIAdvButton>();
                if (button)
                {
                    // Only level buttons carry a Level in obj. Title rows and other children are
                    // skipped.
                    if (button.buttonAction == "SelectLevel")
                    {
                        string scene = (button.obj as Level).scene;
                        if (!Application.CanStreamedLevelBeLoaded(scene))
                        {
                            isStreaming = true;
                            if (!button.streaming)
                            {
                                button.SetStreaming(true);
                            }
                            // The stream progress runs from 0 to 1 and is shown as a whole
                            // percent. For example, 0.437 becomes RoundToInt(43.7) = 44, shown as
                            // "44%".
                            float percent = Application.GetStreamProgressForLevel(scene);

                            button.lbText.text = (button.obj as Level).text +
                                                 "\nstreaming...\n" +
                                                 Mathf.RoundToInt(percent*100).ToString() + "%";

                            // The spinner turns by -5 × deltaTime each frame, so its speed does
                            // not depend on frame rate.
                            button.spSpinner.transform.RotateAroundLocal(Vector3.forward, -5*Time.deltaTime);
                        }
                        else
                        {
                            // Runs once when a level finishes streaming and restores the normal
                            // two-line "name / kind" label that BuildTrackSelection writes.
                            if (button.streaming)
                            {
                                button.SetStreaming(false);
                                button.lbText.text = (button.obj as Level).text +
                                                     "\n" + (button.obj as Level).kind;
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Rider head tracking. It runs in LateUpdate so it overrides the pose set by this frame's
	/// animation.
	/// </summary>
	void LateUpdate () {
        if (isMainMenuScene)
        {
            // Uses a point 0.5 units in front of the camera under the mouse as the look target,
            // then turns the head a quarter turn (PI/2) about its own up axis to correct the
            // LookAt result.
            riderHead.LookAt(Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward*0.5f), Vector3.up);
            riderHead.RotateAround(riderHead.up, Mathf.PI/2);
        }
	}

    /// <summary>
    /// When the screen height changes, switches every UIRoot to manual sizing with that pixel
    /// height, so the UI keeps one unit per pixel. It returns at once when the height is unchanged.
    /// lastScreenHeight starts at 0, so the first call always applies.
    /// </summary>
    void CheckScreenSize()
    {
        int h = Screen.height;
        if (h == lastScreenHeight)
            return;
        lastScreenHeight = h;
        UIRoot[] uiRoots = FindObjectsOfType(typeof(UIRoot)) as UIRoot[];
        foreach (UIRoot r in uiRoots)
        {
            r.automatic = false;
            r.manualHeight = lastScreenHeight;
        }
    }

    /// <summary>
    /// Until opPlayedTutorial is set, Play skips track selection and starts the current level
    /// directly.
    /// </summary>
    public void butMainMenuPlay()
    {
        if (Global.instance.opPlayedTutorial)
        {
            SetScreen(menuScreens.msTrack);
        }
        else
        {
            butStartRace();
        }
    }

    public void butHelp()
    {
        SetScreen(menuScreens.msHelp);
    }

    /// <summary>
    /// Opens a fixed web page in the system browser.
    /// </summary>
    public void butMoreGames()
    {
        Application.OpenURL("http://games.example");
    }

    public void butVALLATRO()
    {
        Application.OpenURL("http://studio.example");
    }



    /// <summary>
    /// Options, track and help return to the main screen. Any other screen (bike, rider) returns to
    /// track selection.
    /// </summary>
    public void butMenuBack()
    {
        if (curScreen == menuScreens.msOptions || curScreen == menuScreens.msTrack || curScreen == menuScreens.msHelp)
            SetScreen(menuScreens.msMain);
        else
            SetScreen(menuScreens.msTrack);
        // A bike that was only previewed and not bought is replaced with bikes[0], so the first
        // bike in the list must be owned. Save then also stores any paint or number changes made
        // on the bike screen.
        if (!Global.instance.curBike.isOwned)
            SelectBike(Global.instance.bikes[0]);
        Global.instance.Save();
    }

    public void butStartRace()
    {
        StartCoroutine(StartTrack());
    }

    public void butTrackOk()
    {
        Global.instance.LoadMainMenu();
    }

    /// <summary>
    /// Unfreeze runs before StartTrack so the restarted race is not left frozen.
    /// </summary>
    public void butTrackRestart()
    {
        Global.instance.Unfreeze();
        Global.instance.StartTrack();
    }

    public void butNextRun()
    {
        // The flag tells Global.StartTrack to continue with the next trick run rather than start
        // over.
        Global.instance.trickDoNextRun = true;
        Global.instance.Unfreeze();
        Global.instance.StartTrack();
    }

    /// <summary>
    /// Pause toggle. It does nothing when Global.instance is missing or destroyed (Unity's null
    /// check on objects).
    /// </summary>
    public void butPauseResume()
    {
        if (!Global.instance)
            return;
        if (!Global.instance.paused)
            butPause();
        else
            butResume();
    }

    public void butMute()
    {

        // Any value other than 0 counts as on, so the toggle is 0 ↔ 1. The choice is saved at
        // once.
        if (Global.instance.opSound == 0)
            Global.instance.opSetSound(1);
        else
            Global.instance.opSetSound(0);
        Global.instance.Save();
    }
    
    /// <summary>
    /// Switches the mute button's sprite set between the on and off art to match opSound. The hover
    /// sprite is also used for pressed and for the Background child. It does nothing in scenes
    /// without an object named butMute.
    /// </summary>
    public void UpdateButMute()
    {
        if (!GameObject.Find("butMute"))
            return;
        if (Global.instance.opSound == 0)
        {
            GameObject.Find("butMute").GetComponent<UIImageButton>().normalSprite = "btn_sound_off_normal";
            GameObject.Find("butMute").GetComponent<UIImageButton>().hoverSprite = "btn_sound_off_hover";
            GameObject.Find("butMute").GetComponent<UIImageButton>().pressedSprite = "btn_sound_off_hover";
            GameObject.Find("butMute").GetComponent<UIImageButton>().transform.FindChild("Background").GetComponent<UISprite>().spriteName = "btn_sound_off_hover";
        }
        else
        {
            GameObject.Find("butMute").GetComponent<UIImageButton>().normalSprite = "btn_sound_on_normal";
            GameObject.Find("butMute").GetComponent<UIImageButton>().hoverSprite = "btn_sound_on_hover";
            GameObject.Find("butMute").GetComponent<UIImageButton>().pressedSprite = "btn_sound_on_hover";
            GameObject.Find("butMute").GetComponent<UIImageButton>().transform.FindChild("Background").GetComponent<UISprite>().spriteName = "btn_sound_on_hover";
        }
    }

    public void butResume()
    {
        if (!Global.instance)
            return;
        // Re-enables the GUI camera that butPause turned off.
        if (GameObject.Find("guiCamera"))
            GameObject.Find("guiCamera").camera.enabled = true;

        // Tutorial races use the simple pause panel and others use the full one, matching the
        // choice made in butPause.
        if (Global.instance.tutorialMode)
        {
            if (twSimplePauseMenu)
                twSimplePauseMenu.Fade(true, 0.1f);
        }
        else
        {
            if (twPauseMenu)
                twPauseMenu.Fade(true, 0.1f);
        }

        Global.instance.ResumeGame();
    }

    /// <summary>
    /// Pauses the race and shows the pause panel. It is ignored while a finish screen is up.
    /// </summary>
    public void butPause()
    {
        if (curScreen == menuScreens.msFinishTrickRun || curScreen == menuScreens.msFinish)
            return;
        if (!Global.instance)
            return;

        if (GameObject.Find("guiCamera"))
            GameObject.Find("guiCamera").camera.enabled = false;

        // The challenge popup and track intro are hidden instantly, not faded, so they do not show
        // behind the pause panel.
        if (twChallenge)
            twChallenge.InstaFade(true);
        twTrackIntro.InstaFade(true);

        if (Global.instance.tutorialMode)
        {
            if (twSimplePauseMenu)
                twSimplePauseMenu.InstaFade(false);
        }
        else
        {
            if (twPauseMenu)
            {
                twPauseMenu.InstaFade(false);
                // The challenge list is refilled on every pause, because challenge state changes
                // during the race.
                FillPauseInfo();
                // Trick rows are built only on the first pause. Rebuilding would clone the last
                // row again and stack duplicates.
                if (!pauseTrickBookDone)
                {
                    BuildPauseTrickBook(1, "pauseTrickBasic");
                    BuildPauseTrickBook(2, "pauseTrickMaster");
                    BuildPauseTrickBook(3, "pauseTrickPro");
                    pauseTrickBookDone = true;
                }
            }
        }

        Global.instance.PauseGame();
    }

    /// <summary>
    /// Fills one tier of the pause trick list. The object named baseObject is the first row and the
    /// template. Each further matching trick clones the previous row 60 units lower. For example,
    /// three tier-2 tricks give rows at y, y-60 and y-120. If no trick matches, the template keeps
    /// its scene content.
    /// </summary>
    void BuildPauseTrickBook(int tier, string baseObject)
    {
        bool first = true;

        GameObject b = GameObject.Find(baseObject);
        foreach (Trick t in Global.instance.riderPrefab.tricks)
        {
            if (!t.inMenu)
                continue;
            if (t.tier != tier)
                continue;

            string text = "";

            // An owned trick shows its input combo, with customMenuCombo taking priority over the
            // generated ComboToStr text. An unowned trick is greyed with an NGUI [888888] color
            // tag and shows "Not learned".
            if (t.isOwned)
            {
                if (t.customMenuCombo != "")
                    text = t.name + "\n[ffffff]" + t.customMenuCombo;
                else
                    text = t.name + "\n[ffffff]" + Global.ComboToStr(t.condCombo);
            }
            else
                text = "[888888]" + t.name + "\nNot learned";

            if (!first)
            {
                GameObject clone = Instantiate(b) as GameObject;
                clone.transform.parent = b.transform.parent;
                clone.transform.localPosition = b.transform.localPosition;
                if (!first)
                    clone.transform.localPosition = clone.transform.localPosition + (-Vector3.up*60);
                clone.transform.localScale = b.transform.localScale;
                b = clone;
            }

            b.transform.FindChild("lbText").GetComponent<UILabel>().text = text;
            // The sprite atlas holds one picture per trick, named exactly like the trick.
            b.transform.FindChild("spPic").GetComponent<UISprite>().spriteName = t.name;


            if (t.isOwned)
            {
                b.transform.FindChild("spLocked").GetComponent<UISprite>().enabled = false;
                b.transform.FindChild("spPic").GetComponent<UISprite>().color = Color.white;
            }
            else
            {
                b.transform.FindChild("spLocked").GetComponent<UISprite>().enabled = true;
                // Unlearned tricks get a lock icon and a picture dimmed to 50% grey.
                b.transform.FindChild("spPic").GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            }

            first = false;
        }
    }

    /// <summary>
    /// Rebuilds the pause challenge list from the current level's achievements. The scene object
    /// "pauseChallenge" is the template, and every row, including the first, is a clone.
    /// </summary>
    void FillPauseInfo()
    {
        GameObject b = GameObject.Find("pauseChallenge");

        GameObject pauseChallenges = GameObject.Find("pauseChallenges");
        // Removes every child except the template, which clears rows from a previous pause.
        // Destroy takes effect at the end of the frame, so childCount does not shrink during the
        // loop.
        for (int i = 0; i < pauseChallenges.transform.childCount; i++ )
        {
            Transform child = pauseChallenges.transform.GetChild(i);
            if (child!=b.transform)
                Destroy(child.gameObject);
        }
            

        bool first = true;
        foreach (Ach a in Global.instance.curLevel.achs)
        {
            string text = "[f2d301]$" + a.score.ToString() + "[-] " + a.name;
            // Clones are renamed and activated because the template is deactivated after the loop.
            GameObject clone = Instantiate(b) as GameObject;
            clone.name = "challengeClone";
            clone.SetActiveRecursively(true);
            clone.transform.parent = b.transform.parent;
            clone.transform.localPosition = b.transform.localPosition;
            // The first clone sits at the template's position. Each later one is 23 units below
            // the previous clone.
            if (!first)
                clone.transform.localPosition = clone.transform.localPosition + (-Vector3.up*23);
            clone.transform.localScale = b.transform.localScale;
            b = clone;

            b.transform.FindChild("lbText").GetComponent<UILabel>().text = text;

            // A challenge done in an earlier session or earlier in this race shows a tick. Any
            // other shows a dot.
            if (a.done || a.justDone)
            {
                b.transform.FindChild("spTick").GetComponent<UISprite>().enabled = true;
                b.transform.FindChild("spDot").GetComponent<UISprite>().enabled = false;
            }
            else
            {
                b.transform.FindChild("spTick").GetComponent<UISprite>().enabled = false;
                b.transform.FindChild("spDot").GetComponent<UISprite>().enabled = true;
            }


            first = false;
        }
        // The template is hidden so only the clones are visible.
        GameObject.Find("pauseChallenge").SetActiveRecursively(false);
    }

    public void butTrackExit()
    {
        Global.instance.Unfreeze();
        // Makes the reloaded main menu open on track selection (see Start).
        Global.instance.isAfterRace = true;
		Global.instance.LoadMainMenu();
    }

    public void butBikeMenu()
    {
        SetScreen(menuScreens.msBike);
    }

    public void butRiderMenu()
    {
        SetScreen(menuScreens.msRider);
    }

    public void butOptionsMenu()
    {
        SetScreen(menuScreens.msOptions);
    }

    /// <summary>
    /// The six graphics option buttons set detail or post-processing to level 0, 1 or 2, then
    /// rebuild the options menu so the highlight follows the new value.
    /// </summary>
    public void butOptGraphLow()
    {
        Global.instance.opSetDetail(0);
        BuildOptionsMenu();
    }

    public void butOptGraphMed()
    {
        Global.instance.opSetDetail(1);
        BuildOptionsMenu();
    }

    public void butOptGraphHigh()
    {
        Global.instance.opSetDetail(2);
        BuildOptionsMenu();
    }

    public void butOptPostLow()
    {
        Global.instance.opSetPost(0);
        BuildOptionsMenu();
    }

    public void butOptPostMed()
    {
        Global.instance.opSetPost(1);
        BuildOptionsMenu();
    }

    public void butOptPostHigh()
    {
        Global.instance.opSetPost(2);
        BuildOptionsMenu();
    }


    /// <summary>
    /// Toggles the quality panel by its active state. The button colors are refreshed before the
    /// panel hides or after it shows. The track intro is hidden first so the two do not overlap.
    /// </summary>
    public void butQuality()
    {
        HideTrackIntro();
        if (twQuality.gameObject.active)
        {
            UpdateQButtons();
            twQuality.InstaFade(true);
        }
        else
        {
            twQuality.InstaFade(false);
            UpdateQButtons();
        }
    }

    /// <summary>
    /// Each preset label is shown in full yellow only when detail and post-processing both equal
    /// that preset's level. A mixed setting, such as detail 2 with post 1, leaves all three at half
    /// alpha.
    /// </summary>
    public void UpdateQButtons()
    {
        if (Global.instance.opDetail == 0 && Global.instance.opPost == 0)
            GameObject.Find("butLow").GetComponent<UILabel>().color = new Color(242/255f, 211/255f, 1/255f, 1f);
        else
            GameObject.Find("butLow").GetComponent<UILabel>().color = new Color(242/255f, 211/255f, 1/255f, 0.5f);
        // defaultColor is copied from the label so that a hover-out restores the highlight state
        // just chosen.
        GameObject.Find("butLow").GetComponent<UIButtonColor>().defaultColor = GameObject.Find("butLow").GetComponent<UILabel>().color;

        if (Global.instance.opDetail == 1 && Global.instance.opPost == 1)
            GameObject.Find("butMed").GetComponent<UILabel>().color = new Color(242 / 255f, 211 / 255f, 1 / 255f, 1f);
        else
            GameObject.Find("butMed").GetComponent<UILabel>().color = new Color(242 / 255f, 211 / 255f, 1 / 255f, 0.5f);
        GameObject.Find("butMed").GetComponent<UIButtonColor>().defaultColor = GameObject.Find("butMed").GetComponent<UILabel>().color;
        if (Global.instance.opDetail == 2 && Global.instance.opPost == 2)
            GameObject.Find("butHigh").GetComponent<UILabel>().color = new Color(242 / 255f, 211 / 255f, 1 / 255f, 1f);
        else
            GameObject.Find("butHigh").GetComponent<UILabel>().color = new Color(242 / 255f, 211 / 255f, 1 / 255f, 0.5f);
        GameObject.Find("butHigh").GetComponent<UIButtonColor>().defaultColor = GameObject.Find("butHigh").GetComponent<UILabel>().color;
    }

    /// <summary>
    /// The three preset buttons set detail and post to the same level, apply and save. They then
    /// call butQuality, which closes the open panel, and OnButtonOver(false), which resets the
    /// hover cursor left over the vanished button.
    /// </summary>
    public void butQHigh()
    {
        Global.instance.opDetail = 2;
        Global.instance.opPost = 2;
        Global.instance.ApplyOpDetail();
        Global.instance.Save();

        butQuality();
        OnButtonOver(false);
    }

    public void butQMed()
    {
        Global.instance.opDetail = 1;
        Global.instance.opPost = 1;
        Global.instance.ApplyOpDetail();
        Global.instance.Save();

        butQuality();
        OnButtonOver(false);
    }

    public void butQLow()
    {
        Global.instance.opDetail = 0;
        Global.instance.opPost = 0;
        Global.instance.ApplyOpDetail();
        Global.instance.Save();

        butQuality();
        OnButtonOver(false);
    }

    /// <summary>
    /// Music option values 0, 1 and 2 match the butMusicOff, butMusicMenu and butMusicOn highlights
    /// in BuildOptionsMenu.
    /// </summary>
    public void butOptMusicOff()
    {
        Global.instance.opSetMusic(0);
        BuildOptionsMenu();
    }

    public void butOptMusicMenu()
    {
        Global.instance.opSetMusic(1);
        BuildOptionsMenu();
    }

    public void butOptMusicOn()
    {
        Global.instance.opSetMusic(2);
        BuildOptionsMenu();
    }

    public void butOptSoundOff()
    {
        Global.instance.opSetSound(0);
        BuildOptionsMenu();
    }

    public void butOptSoundOn()
    {
        Global.instance.opSetSound(1);
        BuildOptionsMenu();
    }

    /// <summary>
    /// Shows or hides the reset confirmation box depending on whether it is currently active.
    /// </summary>
    public void butOptResetBox()
    {
        if (!twOptResetBox.gameObject.active)
            twOptResetBox.Fade(false, 0.2f);
        else
            twOptResetBox.Fade(true, 0.2f);
    }

    /// <summary>
    /// Wipes the save, reloads the now-default data into Global, then reloads the main menu so
    /// every screen is rebuilt from it.
    /// </summary>
    public void butOptReset()
    {
		Global.instance.ResetSaveData();
        Global.instance.Load();
		Global.instance.LoadMainMenu();
    }



    /// <summary>
    /// Called on hover. It clears the "new" flag of the hovered item in the data and removes its
    /// badge, so a badge disappears once the player has pointed at it. Actions without a case do
    /// nothing. The changes are not saved here.
    /// </summary>
    public void ButtonOver(UIAdvButton button, string action)
    {
        switch (action)
        {
            case "SelectBike":
                if ((button.obj as MotoControl).newBike)
                {
                    (button.obj as MotoControl).newBike = false;
                    button.SetNew(false);
                }
                break;
            case "SelectTrick":
                // Trick buttons carry their index into riderPrefab.tricks in number (set in
                // BuildTrickBook), not an object.
                if (Global.instance.riderPrefab.tricks[button.number].newTrick)
                {
                    Global.instance.riderPrefab.tricks[button.number].newTrick = false;
                    button.SetNew(false);
                }
                break;
            case "SelectLevel":
                if ((button.obj as Level).newLevel)
                {
                    (button.obj as Level).newLevel = false;
                    button.SetNew(false);
                }
                break;
            case "UpgPower":
                if (Global.instance.curBike.newPower)
                {
                    Global.instance.curBike.newPower = false;
                    button.SetNew(false);
                }
                break;
            case "UpgControl":
                if (Global.instance.curBike.newControl)
                {
                    Global.instance.curBike.newControl = false;
                    button.SetNew(false);
                }
                break;
            case "UpgNitro":
                if (Global.instance.curBike.newNitro)
                {
                    Global.instance.curBike.newNitro = false;
                    button.SetNew(false);
                }
                break;
            case "BikeColor2":
                if (Global.instance.curBike.newPaint)
                {
                    Global.instance.curBike.newPaint = false;
                    button.SetNew(false);
                }
                break;
            case "BikeDecals":
                if (Global.instance.curBike.newDecals)
                {
                    Global.instance.curBike.newDecals = false;
                    button.SetNew(false);
                }
                break;
            case "BikeRims":
                if (Global.instance.curBike.newRims)
                {
                    Global.instance.curBike.newRims = false;
                    button.SetNew(false);
                }
                break;
            case "UpgArmor":
                if (Global.instance.newArmor)
                {
                    Global.instance.newArmor = false;
                    button.SetNew(false);
                }
                break;
            case "UpgNitroPack":
                if (Global.instance.newNitroPack)
                {
                    Global.instance.newNitroPack = false;
                    button.SetNew(false);
                }
                break;
            case "UpgFastTricks":
                if (Global.instance.newFastTricks)
                {
                    Global.instance.newFastTricks = false;
                    button.SetNew(false);
                }
                break;
        }
    }


    /// <summary>
    /// Dispatches sidebar and panel buttons by action string. obj carries the bike or level for
    /// Select* actions, and number carries the trick index for "SelectTrick".
    /// </summary>
    public void ButtonAction(string action, UnityEngine.Object obj, int number)
    {
        switch (action)
        {
            case "SelectBike":
                SelectBike(obj as MotoControl);
                break;
            case "BuyBike":
                BuyBike();
                break;
            case "UpgPower":
                // Purchase pattern used by every upgrade: affordable means money >= cost, then
                // deduct, mark bought (1), save, refresh the labels, and play the buy sound.
                // Otherwise the money label flashes.
                if (Global.instance.money >= Global.instance.curBike.upgPowerCost)
                {
                    Global.instance.money -= Global.instance.curBike.upgPowerCost;
                    Global.instance.curBike.upgPower = 1;
                    Global.instance.Save();
                    UpdateMoney();
                    FillBikeInfo();
                    Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);
                }
                else
                    FlashMoney();
                break;
            case "UpgControl":
                if (Global.instance.money >= Global.instance.curBike.upgControlCost)
                {
                    Global.instance.money -= Global.instance.curBike.upgControlCost;
                    Global.instance.curBike.upgControl = 1;
                    Global.instance.Save();
                    UpdateMoney();
                    FillBikeInfo();
                    Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);
                }
                else
                    FlashMoney();
                break;
            case "UpgNitro":
                if (Global.instance.money >= Global.instance.curBike.upgNitroCost)
                {
                    Global.instance.money -= Global.instance.curBike.upgNitroCost;
                    Global.instance.curBike.upgNitro = 1;
                    Global.instance.Save();
                    UpdateMoney();
                    FillBikeInfo();
                    Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);
                }
                else
                    FlashMoney();
                break;
            case "UpgArmor":
                if (Global.instance.money < Global.instance.armorCost)
                    FlashMoney();
                else
                {
                    Global.instance.money -= Global.instance.armorCost;
                    UpdateMoney();
                    Global.instance.opRiderArmor = 1;
                    // Armor shows on the menu rider as soon as it is bought.
                    GameObject.Find("mesh_armor").renderer.enabled = Global.instance.opRiderArmor > 0;
                    FillRiderInfo();
                    Global.instance.Save();
                    Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);
                }
                break;
            case "UpgNitroPack":
                if (Global.instance.money < Global.instance.nitroPackCost)
                    FlashMoney();
                else
                {
                    Global.instance.money -= Global.instance.nitroPackCost;
                    UpdateMoney();
                    Global.instance.opNitroPack = 1;
                    FillRiderInfo();
                    Global.instance.Save();
                    Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);
                }
                break;
            case "UpgFastTricks":
                if (Global.instance.money < Global.instance.fastTricksCost)
                    FlashMoney();
                else
                {
                    Global.instance.money -= Global.instance.fastTricksCost;
                    UpdateMoney();
                    Global.instance.opFastTricks = 1;
                    FillRiderInfo();
                    Global.instance.Save();
                    Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);
                }
                break;
            case "SelectLevel":
                SelectLevel(obj as Level);
                break;
            case "BikeColor1":
                ChangeBikeColor1();
                break;
            case "BikeColor2":
                ChangeBikeColor2();
                break;
            case "RiderColor":
                ChangeRiderColor();
                break;
            case "ArmorColor":
                ChangeArmorColor();
                break;
            case "BikeDecals":
                ChangeBikeDecals();
                break;
            case "BikeRims":
                ChangeBikeRims();
                break;
            case "BikeNumber":
                ChangeBikeNumber();
                break;
            case "SelectTrick":
                curTrick = Global.instance.riderPrefab.tricks[number];
                FillTrickInfo();
                break;
            case "LearnTrick":
                // Learns curTrick, the trick currently shown in the info panel, not the hovered
                // one.
                if (Global.instance.money < curTrick.price)
                    FlashMoney();
                else
                {
                    Global.instance.money -= curTrick.price;
                    curTrick.isOwned = true;
                    curTrick.newTrick = false;
                    Global.instance.Save();
                    UpdateMoney();
                    // BuildTrickBook resets the scroll bar to 0, so its position is saved here and
                    // restored afterwards. Passing false keeps curTrick from being replaced by
                    // auto-select.
                    float scrollBarPos = GameObject.Find("Scroll Bar").GetComponent<UIScrollBar>().scrollValue;
                    BuildTrickBook(false);
                    GameObject.Find("Scroll Bar").GetComponent<UIScrollBar>().scrollValue = scrollBarPos;
                    FillTrickInfo();
                    Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);
                }
                break;
            // The three help tabs show one panel and fade out the other two.
            case "HelpControls":
                twControls.Fade(false, 0.1f);
                twGameplay.Fade(true, 0.1f);
                twCredits.Fade(true, 0.1f);
                break;
            case "HelpGameplay":
                twControls.Fade(true, 0.1f);
                twGameplay.Fade(false, 0.1f);
                twCredits.Fade(true, 0.1f);
                break;
            case "HelpCredits":
                twControls.Fade(true, 0.1f);
                twGameplay.Fade(true, 0.1f);
                twCredits.Fade(false, 0.1f);
                break;
        }
    }



    /// <summary>
    /// StartCoroutine runs DoSetScreen up to its first yield. DoSetScreen contains no yield that
    /// waits, so the whole switch, including curScreen, is finished before this call returns.
    /// </summary>
    public void SetScreen(menuScreens _screen)
    {
        StartCoroutine(DoSetScreen(_screen));
    }

    /// <summary>
    /// Works in three phases: close the outgoing screen's tweens, move the camera, then set
    /// curScreen and open and populate the incoming screen. Asking for the current screen does
    /// nothing.
    /// </summary>
    public IEnumerator DoSetScreen(menuScreens _screen)
    {

        if (curScreen == _screen)
            yield break;

        // Kept for the loading case below, which needs to know where the switch came from.
        menuScreens oldScreen = curScreen;

        switch (curScreen)
        {
            case menuScreens.msMain:
                twMainMenuDown.Close();
                twLogos.Fade(true, 0.25f);
                // Going from main to loading keeps the splash up, so the loading screen shows over
                // it without a flicker.
                if (_screen != menuScreens.msLoading)
                {
                    twSplash.Fade(true, 0.25f); 
                }
                break;
            case menuScreens.msTrack:
                twDarkenTrack.Fade(true, 0.25f);
                twTrackMenuLeft.Close();
                twRaceMenuDown.Close();
                twSideBar.Close();
                break;
            case menuScreens.msBike:
                twBackButton.Close();
                twBikeUp.Close();
                twBikeModify.Close();
                twBikeBuy.Close();
                twSideBar.Close();
                break;
            case menuScreens.msRider:
                twRiderMenuUp.Close();
                twRiderMenuDown.Close();
                twRiderMenuLeft.Close();
                twSideBar.Close();
                twBackButton.Close();
                break;
            case menuScreens.msOptions:
                twBackButton.Close();
                twOptionsLeft.Close();
                twDarkenTrack.Fade(true, 0.25f);
                twSideBar.Close();
                break;
            case menuScreens.msHelp:
                twBackButton.Close();
                twSideBar.Close();
                twHelpSideBar.Close();
                twControls.Fade(true, 0.1f);
                twGameplay.Fade(true, 0.1f);
                twCredits.Fade(true, 0.1f);
                twDarkenTrack.Fade(true, 0.25f);
                break;
            case menuScreens.msFinish:
                break;
        }


        // msGame, msFinish and msFinishTrickRun have no case, so the camera is left where it is.
        switch (_screen)
        {
            case menuScreens.msMain:
                Camera.main.GetComponent<CameraControl>().FlyTo(camPosMain.position, camPosMain.eulerAngles, 0.25f);
                break;
            case menuScreens.msLoading:
                Camera.main.GetComponent<CameraControl>().FlyTo(camPosLoading.position, camPosLoading.eulerAngles, 0.25f);
                break;
            case menuScreens.msTrack:
                Camera.main.GetComponent<CameraControl>().FlyTo(camPosTrack.position, camPosTrack.eulerAngles, 0.25f);
                break;

            case menuScreens.msHelp:
                Camera.main.GetComponent<CameraControl>().FlyTo(camPosTrack.position, camPosTrack.eulerAngles, 0.25f);
                break;
            case menuScreens.msBike:
                Camera.main.GetComponent<CameraControl>().FlyTo(camPosBike.position, camPosBike.eulerAngles, 0.25f);
                break;
            case menuScreens.msRider:
                Camera.main.GetComponent<CameraControl>().FlyTo(camPosRider.position, camPosRider.eulerAngles, 0.25f);
                break;
            case menuScreens.msOptions:
                Camera.main.GetComponent<CameraControl>().FlyTo(camPosOptions.position, camPosOptions.eulerAngles, 0.25f);
                break;
        }

        // The whoosh plays on every real screen change, including the switch to msGame at race
        // start.
        Global.instance.audio.PlayOneShot(Global.instance.whooshSound, 0.5f);

        // Set before the opening phase. Helpers such as SelectBike check curScreen, and they must
        // see the new screen.
        curScreen = _screen;


        switch (curScreen)
        {
            case menuScreens.msGame:
                GameObject.Find("HUD").GetComponent<Tween>().Open();
                break;
            case menuScreens.msMain:
                twSplash.Fade(false, 0.25f);
                twLogos.Fade(false, 0.25f);
                twMainMenuDown.Open();
                twMoneyUp.Close();
                break;
            case menuScreens.msLoading:
                // Coming from any screen but main, the splash was faded out, so it is brought back
                // behind the loading panel.
                if (oldScreen != menuScreens.msMain)
                    twSplash.Fade(false, 0.25f);
                twMoneyUp.Close();
                twLoading.Open();
                break;
            case menuScreens.msTrack:
                twMoneyUp.Open();
                UpdateMoney();
                twDarkenTrack.Fade(false, 0.25f);
                twRaceMenuDown.Open();
                twTrackMenuLeft.Open();
                // The rider tab gets a "new" badge if any rider upgrade is new or any unlocked
                // trick is new. Locked tricks are ignored even when flagged.
                bool newRider = false;
                if (Global.instance.newArmor)
                    newRider = true;
                if (Global.instance.newNitroPack)
                    newRider = true;
                if (Global.instance.newFastTricks)
                    newRider = true;
                foreach (Trick t in Global.instance.riderPrefab.tricks)
                {
                    if (t.isLocked)
                        continue;
                    if (t.newTrick)
                    {
                        newRider = true;
                        break;
                    }
                }
                GameObject.Find("spRiderNew").active = newRider;
                // The bike tab gets a badge if any upgrade or style slot of the current bike is
                // new, or if any unlocked bike is new.
                bool newBike = false;
                if (Global.instance.curBike.newPower)
                    newBike = true;
                if (Global.instance.curBike.newControl)
                    newBike = true;
                if (Global.instance.curBike.newNitro)
                    newBike = true;
                if (Global.instance.curBike.newPaint)
                    newBike = true;
                if (Global.instance.curBike.newDecals)
                    newBike = true;
                if (Global.instance.curBike.newRims)
                    newBike = true;
                foreach (MotoControl m in Global.instance.bikes)
                {
                    if (m.isLocked)
                        continue;
                    if (m.newBike)
                    {
                        newBike = true;
                        break;
                    }
                }
                GameObject.Find("spBikeNew").active = newBike;
                twSideBar.Open();
                BuildTrackSelection();
                FillTrackInfo();
                break;
            case menuScreens.msBike:
                twBikeUp.Open();
                twBackButton.Open();
                twBikeModify.Open();
                twSideBar.Open();
                BuildBikeSelection();
                FillBikeInfo();
                break;
            case menuScreens.msRider:
                twRiderMenuUp.Open();
                twRiderMenuDown.Open();
                twRiderMenuLeft.Open();
                twSideBar.Open();
                twBackButton.Open();
                BuildTrickBook();
                FillTrickInfo();
                FillRiderInfo();
                break;
            case menuScreens.msOptions:
                twDarkenTrack.Fade(false, 0.25f);
                twSideBar.Open();
                twBackButton.Open();
                twOptionsLeft.Open();
                // The reset confirmation box always starts hidden when options opens.
                twOptResetBox.gameObject.SetActiveRecursively(false);
                BuildOptionsMenu();
                break;
            case menuScreens.msHelp:
                twBackButton.Open();
                twDarkenTrack.Fade(false, 0.25f);
                twSideBar.Open();
                // Help has no list entries, so the shared sidebar is emptied before the help
                // sidebar slides in. The Controls tab is preselected to match twControls being
                // faded in.
                SideBarClear();
                twHelpSideBar.Open();
                twControls.Fade(false, 0.25f);
                GameObject.Find("butControls").GetComponent<UIAdvButton>().SetSelected(true);
                GameObject.Find("butGameplay").GetComponent<UIAdvButton>().SetSelected(false);
                GameObject.Find("butCredits").GetComponent<UIAdvButton>().SetSelected(false);
                GameObject.Find("lbSideBarTitle").GetComponent<UILabel>().text = "Help & Info";
                break;
            case menuScreens.msFinish:
                StartFinishInfo();
                break;
            case menuScreens.msFinishTrickRun:
                ShowFinishTrickRun();
                break;
        }
    }

    void UpdateMoney()
    {
        GameObject.Find("lbMoney").GetComponent<UILabel>().text = "$" + Global.instance.money.ToString();
    }

    /// <summary>
    /// The cant-buy sound plays even when a flash is already running.
    /// </summary>
    void FlashMoney()
    {
        StartCoroutine(DoFlashMoney());
        Global.PlaySoundAtPoint(Global.instance.cantBuySound, Vector3.zero, 1, null);
    }

    /// <summary>
    /// Blinks the money label by playing its TweenColor forward and back three times, 0.09 s apart
    /// (about 0.45 s of waits). If the tween is already enabled, a flash is in progress and this
    /// call returns without starting another.
    /// </summary>
    IEnumerator DoFlashMoney()
    {
        if (GameObject.Find("lbMoney").GetComponent<TweenColor>().enabled)
        {
            yield return true;
            yield break;
        }

        float t = 0.09f;
        GameObject.Find("lbMoney").GetComponent<TweenColor>().Play(true);
        yield return new WaitForSeconds(t);
        GameObject.Find("lbMoney").GetComponent<TweenColor>().Play(false);
        yield return new WaitForSeconds(t);
        GameObject.Find("lbMoney").GetComponent<TweenColor>().Play(true);
        yield return new WaitForSeconds(t);
        GameObject.Find("lbMoney").GetComponent<TweenColor>().Play(false);
        yield return new WaitForSeconds(t);
        GameObject.Find("lbMoney").GetComponent<TweenColor>().Play(true);
        yield return new WaitForSeconds(t);
        GameObject.Find("lbMoney").GetComponent<TweenColor>().Play(false);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the loop still sees every child. The height
    /// is reset so the next item is placed at the top.
    /// </summary>
    void SideBarClear()
    {
        for (int i = 0; i < sideBar.childCount; i++)
            Destroy(sideBar.GetChild(i).gameObject);
        sideBarHeight = 0;
    }

    /// <summary>
    /// Stacks an item under the previous ones. For example, a 50-high title goes at y 0, a
    /// following 75-high track at y -50, and the next item at y -125.
    /// </summary>
    void AddSideBarItem(Transform item, float height)
    {
        item.parent = sideBar;
        item.localPosition = Vector3.zero - Vector3.up*sideBarHeight;
        item.localScale = Vector3.one;
        sideBarHeight += height;
    }

    /// <summary>
    /// Running total of stacked item heights, reset by SideBarClear.
    /// </summary>
    private float sideBarHeight;
    /// <summary>
    /// Tier whose position SetScrollValueToTier scrolls to. 5 scrolls to the end of the list.
    /// </summary>
    private int selectedTier;

    /// <summary>
    /// Rebuilds the track list: a title row for each tier 0 to 5, followed by that tier's levels.
    /// Each level becomes a button with action "SelectLevel", its lock or new badge, the selection
    /// highlight and any medal.
    /// </summary>
    void BuildTrackSelection()
    {
        SideBarClear();
        GameObject.Find("Scroll Bar").GetComponent<UIScrollBar>().scrollValue = 0;

        GameObject.Find("lbSideBarTitle").GetComponent<UILabel>().text = "Select Race";


        // If the current level already has a placing, selection moves to the first unlocked,
        // non-tutorial level with no placing yet. If there is none, the selection stays where it
        // is.
        if (Global.instance.curLevel.recordPlace != 0)
        {
            foreach (Level l in Global.instance.levels)
            {
                if (l.kind == "tutorial")
                    continue;
                if (l.isLocked)
                    continue;
                if (l.recordPlace == 0)
                {
                    Global.instance.curLevel = l;
                    break;
                }
            }
        }

        // Tiers are 0 to 5 inclusive. A level whose tier is outside that range never gets a
        // button.
        for (int i = 0; i <= 5; i++)
        {
            GameObject gTier = Instantiate(Resources.Load("sideBarTitle"), Vector3.zero, Quaternion.identity) as GameObject;
            string sTier = "???";
            switch (i)
            {
                case 0:
                    sTier = "Training";
                    break;
                case 1:
                    sTier = "Tier 1";
                    break;
                case 2:
                    sTier = "Tier 2";
                    break;
                case 3:
                    sTier = "Tier 3";
                    break;
                case 4:
                    sTier = "Tier 4";
                    break;
                case 5:
                    sTier = "Final";
                    break;
            }
            gTier.transform.FindChild("lbText").GetComponent<UILabel>().text = sTier;
            AddSideBarItem(gTier.transform, 50);

            foreach (Level l in Global.instance.levels)
            {
                if (l.tier != i)
                    continue;
                GameObject gTrack = Instantiate(Resources.Load("sideBarTrack"), Vector3.zero, Quaternion.identity) as GameObject;
                gTrack.GetComponent<UIDragPanelContents>().draggablePanel = sideBar.GetComponent<UIDraggablePanel>();
                gTrack.transform.FindChild("lbText").GetComponent<UILabel>().text = l.text + "\n" + l.kind;
                gTrack.transform.FindChild("spPic").GetComponent<UISprite>().spriteName = l.scene;
                gTrack.GetComponent<UIAdvButton>().buttonAction = "SelectLevel";
                gTrack.GetComponent<UIAdvButton>().obj = l;
                gTrack.GetComponent<UIAdvButton>().selectorGroup = 1;
                // A locked or disabled level shows a lock and never a "new" badge.
                if (l.isLocked || l.isDisabled)
                    gTrack.GetComponent<UIAdvButton>().SetLocked(true);
                else
                    if (l.newLevel)
                        gTrack.GetComponent<UIAdvButton>().SetNew(true);
                // Only an unlocked current level is highlighted, and its tier is recorded for
                // scrolling.
                if (Global.instance.curLevel == l)
                    if (!l.isLocked)
                    {
                        gTrack.GetComponent<UIAdvButton>().SetSelected(true);
                        selectedTier = i;
                    }

                // recordPlace 1, 2 or 3 shows a gold, silver or bronze thumbnail. 0 or any other
                // value leaves the award sprite as the prefab has it.
                if (l.recordPlace == 1)
                {
                    gTrack.transform.FindChild("spWin").GetComponent<UISprite>().enabled = true;
                    gTrack.transform.FindChild("spWin").GetComponent<UISprite>().spriteName = "award_gold_thumbnail";
                }

                if (l.recordPlace == 2)
                {
                    gTrack.transform.FindChild("spWin").GetComponent<UISprite>().enabled = true;
                    gTrack.transform.FindChild("spWin").GetComponent<UISprite>().spriteName = "award_silver_thumbnail";
                }

                if (l.recordPlace == 3)
                {
                    gTrack.transform.FindChild("spWin").GetComponent<UISprite>().enabled = true;
                    gTrack.transform.FindChild("spWin").GetComponent<UISprite>().spriteName = "award_bronze_thumbnail";
                }

                AddSideBarItem(gTrack.transform, 75);
            }
        }

        // The scroll position is applied 0.1 s later. Invoke finds the method by its string name,
        // so renaming SetScrollValueToTier breaks this without a compile error.
        Invoke("SetScrollValueToTier", 0.1f);
    }

    /// <summary>
    /// Maps a tier to a fixed scroll fraction, for example tier 2 to 0.41 and tier 5 to 1.0 (the
    /// bottom). The fractions fit the current number of rows per tier and need updating if levels
    /// are added.
    /// </summary>
    void SetScrollValueToTier()
    {
        switch (selectedTier)
        {
            case 0:
                scrollBar.scrollValue = 0f;
                break;
            case 1:
                scrollBar.scrollValue = 14f/100;
                break;
            case 2:
                scrollBar.scrollValue = 41f/100;
                break;
            case 3:
                scrollBar.scrollValue = 69f/100;
                break;
            case 4:
                scrollBar.scrollValue = 97f/100;
                break;
            case 5:
                scrollBar.scrollValue = 100f/100;
                break;
        }
    }

    /// <summary>
    /// The choice is saved immediately, so it survives leaving the menu without pressing back.
    /// </summary>
    void SelectLevel(Level level)
    {
        Global.instance.curLevel = level;
        Global.instance.Save();
        FillTrackInfo();
    }

    /// <summary>
    /// Refreshes the track info with a quick slide: closes in 0.1 s with autoDisable off so the
    /// panel object stays active, refills, reopens, then restores the 0.25 s tween time and
    /// autoDisable.
    /// </summary>
    IEnumerator UpdateTrackInfo()
    {
        twTrackMenuLeft.tweenTime = 0.1f;
        twTrackMenuLeft.autoDisable = false;
        twTrackMenuLeft.Close();
        yield return new WaitForSeconds(0.1f);
        FillTrackInfo();
        twTrackMenuLeft.Open();
        twTrackMenuLeft.autoDisable = true;
        twTrackMenuLeft.tweenTime = 0.25f;
    }

    /// <summary>
    /// Fills the left track panel for Global.instance.curLevel: name, kind description, unlock
    /// text, rivals, laps, records, challenges and the three prize slots.
    /// </summary>
    void FillTrackInfo()
    {
        // Clears the "just done" challenge marks before they are shown on this screen.
        Global.instance.ClearJustDoneAchs();
        GameObject.Find("lbTrackName").GetComponent<UILabel>().text = Global.instance.curLevel.text;
        string s = "";
        switch (Global.instance.curLevel.kind)
        {
            case "sprint":
                s = s + "Sprint (Point to point race)";
                break;
            case "cross":
                s = s + "Cross (Multi-lap MX challenge)";
                break;
            case "enduro":
                s = s + "Enduro (Long highspeed run)";
                break;
            case "tutorial":
                s = s + "Tutorial (Learn how to race)";
                break;
            case "freestyle":
                s = s + "Freestyle (Earn trick points to win)";
                break;
            case "hillclimb":
                s = s + "Hillclimb (Difficult mountain track)";
                break;
        }
        // An empty unlock string means the level unlocks nothing, and the line is left out.
        if (Global.instance.curLevel.unlock != "")
            s = s + "\n[ffffff]Unlock :[f2d301] " + Global.instance.UnlockToStr(Global.instance.curLevel.unlock);

        GameObject.Find("lbTrackKind").GetComponent<UILabel>().text = s;
        // numRacers includes the player, so a level with 4 racers shows 3 rivals.
        GameObject.Find("lbTrackRacers").GetComponent<UILabel>().text = "Rivals : [ffffff]" + (Global.instance.curLevel.numRacers - 1).ToString();
        GameObject.Find("lbTrackLaps").GetComponent<UILabel>().text = "Laps : [ffffff]" + Global.instance.curLevel.numLaps.ToString();
        string recordText = "Time : [ffffff]";
        // A record time of 0.1 s or less counts as no time set.
        if (Global.instance.curLevel.recordTime > 0.1f)
            recordText = recordText + Global.TimeToString(Global.instance.curLevel.recordTime);
        else
            recordText = recordText + "none";
        recordText = recordText + "[-]\n\nScore : [ffffff]";
        if (Global.instance.curLevel.recordScore > 0)
            recordText = recordText + Global.instance.curLevel.recordScore.ToString();
        else
            recordText = recordText + "none";
        recordText = recordText + "[-]";

        GameObject.Find("lbTrackRecord").GetComponent<UILabel>().text = recordText;


        GameObject.Find("lbTrackChallengesTitle").GetComponent<UILabel>().text = "Challenges";
        string challengesText = "";
        foreach (Ach a in Global.instance.curLevel.achs)
            challengesText = challengesText + "[f2d301]$" + a.score.ToString() + "[-] " + a.name + "\n\n";

        GameObject.Find("lbTrackChallenges").GetComponent<UILabel>().text = challengesText;

        // Expects at least three achievements on the level. The three dot/tick pairs show each
        // one's done state.
        GameObject.Find("spChallengeDot1").GetComponent<UISprite>().enabled = !Global.instance.curLevel.achs[0].done;
        GameObject.Find("spChallengeDot2").GetComponent<UISprite>().enabled = !Global.instance.curLevel.achs[1].done;
        GameObject.Find("spChallengeDot3").GetComponent<UISprite>().enabled = !Global.instance.curLevel.achs[2].done;

        GameObject.Find("spChallengeTick1").GetComponent<UISprite>().enabled = Global.instance.curLevel.achs[0].done;
        GameObject.Find("spChallengeTick2").GetComponent<UISprite>().enabled = Global.instance.curLevel.achs[1].done;
        GameObject.Find("spChallengeTick3").GetComponent<UISprite>().enabled = Global.instance.curLevel.achs[2].done;

        for (int i = 1; i <= 3; i++)
        {
            string text = Global.PlaceToStr(i);
            // money[i-1] is the prize for place i. A prize of 0 shows "none" and dims the label
            // and cup to 25% alpha.
            if (Global.instance.curLevel.money[i - 1] > 0)
            {
                GameObject.Find("lbTrackPrize" + i.ToString()).GetComponent<UILabel>().text = text + " place\n[f2d301]$" + Global.instance.curLevel.money[i - 1].ToString() + "[-]";
                Color c = GameObject.Find("lbTrackPrize"+i.ToString()).GetComponent<UILabel>().color;
                c.a = 1.0f;
                GameObject.Find("lbTrackPrize" + i.ToString()).GetComponent<UILabel>().color = c;
                GameObject.Find("spCup" + i.ToString()).GetComponent<UISprite>().color = Color.white;
            }
            else
            {
                GameObject.Find("lbTrackPrize" + i.ToString()).GetComponent<UILabel>().text = text + " place\nnone";
                Color c = GameObject.Find("lbTrackPrize" + i.ToString()).GetComponent<UILabel>().color;
                c.a = 0.25f;
                GameObject.Find("lbTrackPrize" + i.ToString()).GetComponent<UILabel>().color = c;
                GameObject.Find("spCup" + i.ToString()).GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.25f);
            }
        }



        GameObject.Find("spTrackPic").GetComponent<UISprite>().spriteName = Global.instance.curLevel.scene;
    }



    /// <summary>
    /// Shows the loading screen, waits 0.5 s for the transition, then polls every 0.1 s until the
    /// level's scene has streamed in, updating the percentage. If the level is already available
    /// the loop is skipped.
    /// </summary>
    IEnumerator StartTrack()
    {
        SetScreen(menuScreens.msLoading);

        yield return new WaitForSeconds(0.5f);

        while (!Application.CanStreamedLevelBeLoaded(Global.instance.curLevel.scene))
        {
            float percent = Application.GetStreamProgressForLevel(Global.instance.curLevel.scene);
            GameObject.Find("lbLoading").GetComponent<UILabel>().text = "Loading... " + Mathf.RoundToInt(percent*100).ToString() + "%";
            yield return new WaitForSeconds(0.1f);
        }

        // Clears both flags so the race starts with normal settings.
        Global.instance.customSetup = false;
        Global.instance.fastStart = false;
        Global.instance.StartTrack();
    }

    /// <summary>
    /// Rebuilds the trick list in tiers 1 to 3 (Basic, Master, Pro), listing only tricks marked
    /// inMenu. With autoSelectTrick it first makes the first trick that can be bought (in the menu,
    /// not owned, not locked) the current one, and scrolls to the end of the list. If no such trick
    /// exists, curTrick stays as it was.
    /// </summary>
    void BuildTrickBook(bool autoSelectTrick = true)
    {
        SideBarClear();
        GameObject.Find("Scroll Bar").GetComponent<UIScrollBar>().scrollValue = 0;

        GameObject.Find("lbSideBarTitle").GetComponent<UILabel>().text = "Trick Library";

        if (autoSelectTrick)
            for (int i = 0; i < Global.instance.riderPrefab.tricks.Length; i++)
            {
                Trick t = Global.instance.riderPrefab.tricks[i];
                if (t.inMenu && !t.isOwned && !t.isLocked)
                {
                    curTrick = t;
                    break;
                }
            }

        for (int tier = 1; tier <= 3; tier++)
        {
            GameObject gTier = Instantiate(Resources.Load("sideBarTitle"), Vector3.zero, Quaternion.identity) as GameObject;
            string sTier = "???";
            switch (tier)
            {
                case 1:
                    sTier = "Basic";
                    break;
                case 2:
                    sTier = "Master";
                    break;
                case 3:
                    sTier = "Pro";
                    break;
            }
            gTier.transform.FindChild("lbText").GetComponent<UILabel>().text = sTier;
            AddSideBarItem(gTier.transform, 50);

            for (int i = 0; i < Global.instance.riderPrefab.tricks.Length; i++)
            {
                Trick trick = Global.instance.riderPrefab.tricks[i];
                if (trick.tier != tier)
                    continue;
                if (!trick.inMenu)
                    continue;
                GameObject gTrick = Instantiate(Resources.Load("sideBartrick"), Vector3.zero, Quaternion.identity) as GameObject;
                gTrick.GetComponent<UIDragPanelContents>().draggablePanel = sideBar.GetComponent<UIDraggablePanel>();
                gTrick.transform.FindChild("spPic").GetComponent<UISprite>().spriteName = trick.name;
                gTrick.GetComponent<UIAdvButton>().buttonAction = "SelectTrick";
                // The index, not the Trick, is stored. ButtonAction and ButtonOver read
                // riderPrefab.tricks[number], so the array order must not change while the list is
                // shown.
                gTrick.GetComponent<UIAdvButton>().number = i;
                gTrick.GetComponent<UIAdvButton>().selectorGroup = 1;
                if (trick.newTrick)
                    gTrick.GetComponent<UIAdvButton>().SetNew(true);
                // Locked and unowned tricks both show their price. Only an owned trick shows its
                // combo.
                if (trick.isLocked)
                {
                    gTrick.GetComponent<UIAdvButton>().SetLocked(true);
                    gTrick.transform.FindChild("lbText").GetComponent<UILabel>().text = trick.name + "\n$" + trick.price.ToString();
                }
                else if (trick.isOwned)
                {
                    if (trick.customMenuCombo != "")
                        gTrick.transform.FindChild("lbText").GetComponent<UILabel>().text = trick.name + "\n" + trick.customMenuCombo;
                    else
                        gTrick.transform.FindChild("lbText").GetComponent<UILabel>().text = trick.name + "\n" + Global.ComboToStr(trick.condCombo);
                }
                else
                    gTrick.transform.FindChild("lbText").GetComponent<UILabel>().text = trick.name + "\n$" + trick.price.ToString();
                if (curTrick == trick)
                    gTrick.GetComponent<UIAdvButton>().SetSelected(true);

                AddSideBarItem(gTrick.transform, 75);
            }
        }

        if (autoSelectTrick)
        {
            // Tier 5 maps to scroll value 1, the end of the list.
            selectedTier = 5;
            Invoke("SetScrollValueToTier", 0.1f);
        }
    }

    /// <summary>
    /// Each rider upgrade field uses 1 for bought (shown as done, no price), -1 for locked, and any
    /// other value for buyable at its price. A "new" flag adds a badge.
    /// </summary>
    void FillRiderInfo()
    {
        // Armor colour can only be changed once armor is owned.
        if (Global.instance.opRiderArmor < 1)
            GameObject.Find("styleArmor").GetComponent<UIAdvButton>().SetLocked(true);
        else
            GameObject.Find("styleArmor").GetComponent<UIAdvButton>().SetLocked(false);

        if (Global.instance.opRiderArmor == 1)
        {
            GameObject.Find("upgArmor").transform.FindChild("lbText").GetComponent<UILabel>().text = "Armor Outfit";
            GameObject.Find("upgArmor").GetComponent<UIAdvButton>().SetDone(true);
        }
        else
        {
            GameObject.Find("upgArmor").transform.FindChild("lbText").GetComponent<UILabel>().text = "Armor Outfit [f2d301]$" + Global.instance.armorCost.ToString() + "[-]";
            GameObject.Find("upgArmor").GetComponent<UIAdvButton>().SetDone(false);
            if (Global.instance.opRiderArmor == -1)
                GameObject.Find("upgArmor").GetComponent<UIAdvButton>().SetLocked(true);
            if (Global.instance.newArmor)
                GameObject.Find("upgArmor").GetComponent<UIAdvButton>().SetNew(true);
        }
        
        if (Global.instance.opNitroPack == 1)
        {
            GameObject.Find("upgNitroPack").transform.FindChild("lbText").GetComponent<UILabel>().text = "Nitro pack";
            GameObject.Find("upgNitroPack").GetComponent<UIAdvButton>().SetDone(true);
        }
        else
        {
            GameObject.Find("upgNitroPack").transform.FindChild("lbText").GetComponent<UILabel>().text = "Nitro pack [f2d301]$" + Global.instance.nitroPackCost.ToString() + "[-]";
            GameObject.Find("upgNitroPack").GetComponent<UIAdvButton>().SetDone(false);
            if (Global.instance.opNitroPack == -1)
                GameObject.Find("upgNitroPack").GetComponent<UIAdvButton>().SetLocked(true);
            if (Global.instance.newNitroPack)
                GameObject.Find("upgNitroPack").GetComponent<UIAdvButton>().SetNew(true);
        }

        if (Global.instance.opFastTricks == 1)
        {
            GameObject.Find("upgFastTricks").transform.FindChild("lbText").GetComponent<UILabel>().text = "Pro training";
            GameObject.Find("upgFastTricks").GetComponent<UIAdvButton>().SetDone(true);
        }
        else
        {
            GameObject.Find("upgFastTricks").transform.FindChild("lbText").GetComponent<UILabel>().text = "Pro training [f2d301]$" + Global.instance.fastTricksCost.ToString() + "[-]";
            GameObject.Find("upgFastTricks").GetComponent<UIAdvButton>().SetDone(false);
            if (Global.instance.opFastTricks == -1)
                GameObject.Find("upgFastTricks").GetComponent<UIAdvButton>().SetLocked(true);
            if (Global.instance.newFastTricks)
                GameObject.Find("upgFastTricks").GetComponent<UIAdvButton>().SetNew(true);
        }
    }

    /// <summary>
    /// The learn button shows the price while the trick is unowned. Once owned it reads "Trick
    /// learned" and moves to a second fixed position. Score and combo text appear only for owned
    /// tricks.
    /// </summary>
    void FillTrickInfo()
    {
        GameObject.Find("spTrick").GetComponent<UISprite>().spriteName = curTrick.name;
        GameObject.Find("lbTrickName").GetComponent<UILabel>().text = curTrick.name;
        if (!curTrick.isOwned)
        {
            GameObject.Find("butLearnTrick").GetComponent<UIAdvButton>().SetDone(false);
            GameObject.Find("butLearnTrick").transform.FindChild("lbText").GetComponent<UILabel>().text = "Trick [f2d301]$" + curTrick.price + "[-]";
            GameObject.Find("butLearnTrick").transform.localPosition = new Vector3(-97, -253, 0);
        }
        else
        {
            GameObject.Find("butLearnTrick").GetComponent<UIAdvButton>().SetDone(true);
            GameObject.Find("butLearnTrick").transform.FindChild("lbText").GetComponent<UILabel>().text = "[fedf9f]Trick learned[-]";
            GameObject.Find("butLearnTrick").transform.localPosition = new Vector3(-133, -253, 0);
        }
            
        string s = "";
        if (curTrick.isOwned)
        {
            // The displayed score is the stored score times 10. For example, 25 shows as 250.
            s = s + "Score : [fedf9f]" + (curTrick.score * 10).ToString() + "[-]";
            s = s + "\nExecution : [fedf9f]";
            if (curTrick.customMenuCombo != "")
                s = s + curTrick.customMenuCombo;
            else
                s = s + Global.ComboToStr(curTrick.condCombo);
            s = s + "[-]";
        }
        GameObject.Find("lbTrickInfo").GetComponent<UILabel>().text = s;
    }

    /// <summary>
    /// Cycles through colour indexes 0 to 6, wrapping 6 back to 0, and saves at once.
    /// </summary>
    void ChangeRiderColor()
    {
        Global.instance.opRiderColor++;
        if (Global.instance.opRiderColor > 6)
            Global.instance.opRiderColor = 0;
        Global.instance.PaintRider(GameObject.Find("rider"));
        Global.instance.Save();
    }

    /// <summary>
    /// Cycles through armor colour indexes 0 to 7.
    /// </summary>
    void ChangeArmorColor()
    {
        Global.instance.opArmorColor++;
        if (Global.instance.opArmorColor > 7)
            Global.instance.opArmorColor = 0;
        Global.instance.PaintRiderArmor(GameObject.Find("rider"));
        Global.instance.Save();
    }

    /// <summary>
    /// Lists every bike, locked ones included. Unowned bikes show their cost, and the current bike
    /// is highlighted.
    /// </summary>
    void BuildBikeSelection()
    {
        SideBarClear();
        GameObject.Find("Scroll Bar").GetComponent<UIScrollBar>().scrollValue = 0;

        GameObject.Find("lbSideBarTitle").GetComponent<UILabel>().text = "Select Bike";

        foreach (MotoControl bike in Global.instance.bikes)
        {
            GameObject g = Instantiate(Resources.Load("sideBarBike"), Vector3.zero, Quaternion.identity) as GameObject;
            g.GetComponent<UIDragPanelContents>().draggablePanel = sideBar.GetComponent<UIDraggablePanel>();

            if (bike.isOwned)
                g.transform.FindChild("lbText").GetComponent<UILabel>().text = bike.text;
            else
                g.transform.FindChild("lbText").GetComponent<UILabel>().text = bike.text + "\n$" + bike.cost.ToString();
            g.transform.FindChild("spPic").GetComponent<UISprite>().spriteName = bike.bikeModel.name;
            g.GetComponent<UIAdvButton>().buttonAction = "SelectBike";
            g.GetComponent<UIAdvButton>().obj = bike;
            if (bike.newBike)
                g.GetComponent<UIAdvButton>().SetNew(true);
            g.GetComponent<UIAdvButton>().selectorGroup = 1;
            if (bike.isLocked)
                g.GetComponent<UIAdvButton>().SetLocked(true);
            if (Global.instance.curBike == bike)
                g.GetComponent<UIAdvButton>().SetSelected(true);

            AddSideBarItem(g.transform, 75);
        }
    }

    /// <summary>
    /// Previewing a bike does not buy it. butMenuBack reverts to bikes[0] if the selected bike is
    /// still unowned. The info panel is refilled only on the bike screen, where its named labels
    /// are found.
    /// </summary>
    void SelectBike(MotoControl bike)
    {
        Global.instance.curBike = bike;
        ShowSelectedBike();
        if (curScreen == menuScreens.msBike)
            FillBikeInfo();
    }

    /// <summary>
    /// After buying, the list is rebuilt so the price disappears from the bike's row, and the info
    /// panel switches from the buy tween to the modify tween.
    /// </summary>
    void BuyBike()
    {
        if (Global.instance.money < Global.instance.curBike.cost)
        {
            FlashMoney();
            return;
        }

        Global.PlaySoundAtPoint(Global.instance.buySound, Vector3.zero, 1, null);

        Global.instance.money -= Global.instance.curBike.cost;
        Global.instance.curBike.isOwned = true;
        Global.instance.Save();
        BuildBikeSelection();
        FillBikeInfo();
        UpdateMoney();
    }

    /// <summary>
    /// Lights n of six bars named bar1 to bar6, where n = round((value-min)/(max-min)·6), plus one
    /// when increase &gt; 0, clamped to 1–6. For example, value 75 with range 50–100 gives 3 bars,
    /// and 4 when upgraded. A locked upgrade (-1) adds nothing. Unlit bars keep their colour at 25%
    /// alpha.
    /// </summary>
    void SetBarMeter(string name, float value, float min, float max, int increase)
    {
        int n = Mathf.RoundToInt((value - min)/(max - min)/(1.0f/6.0f));
        if (increase > 0)
            n++;
        n = Mathf.Clamp(n, 1, 6);
        for (int i = 1; i <= 6; i++)
        {
            GameObject bar = GameObject.Find(name).transform.FindChild("bar" + i.ToString()).gameObject;
            if (i <= n)
                bar.GetComponent<UISprite>().color = new Color(bar.GetComponent<UISprite>().color.r,
                                                               bar.GetComponent<UISprite>().color.g,
                                                               bar.GetComponent<UISprite>().color.b,
                                                               1f);
            else
                bar.GetComponent<UISprite>().color = new Color(bar.GetComponent<UISprite>().color.r,
                                                               bar.GetComponent<UISprite>().color.g,
                                                               bar.GetComponent<UISprite>().color.b,
                                                               0.25f);
        }
    }

    /// <summary>
    /// Stat bars use derived ratios: suspension is backSpring/backDamper, control is leanSpeed/mass
    /// and nitro is nitroPower/mass. The power upgrade raises both the speed and acceleration bars.
    /// </summary>
    void FillBikeInfo()
    {
        GameObject.Find("lbBikeName").GetComponent<UILabel>().text = Global.instance.curBike.text;

        SetBarMeter("bmSpeed", Global.instance.curBike.targetSpeed, Global.instance.bikeSpeedMin, Global.instance.bikeSpeedMax, Global.instance.curBike.upgPower);
        SetBarMeter("bmAccel", Global.instance.curBike.motorPower, Global.instance.bikeAccMin, Global.instance.bikeAccMax, Global.instance.curBike.upgPower);
        SetBarMeter("bmWeight", Global.instance.curBike.mass, Global.instance.bikeWeightMin, Global.instance.bikeWeightMax, 0);
        SetBarMeter("bmSusp", Global.instance.curBike.backSpring / Global.instance.curBike.backDamper, Global.instance.bikeSuspMin, Global.instance.bikeSuspMax, 0);
        SetBarMeter("bmControl", Global.instance.curBike.leanSpeed / Global.instance.curBike.mass, Global.instance.bikeControlMin, Global.instance.bikeControlMax, Global.instance.curBike.upgControl);
        SetBarMeter("bmNitro", Global.instance.curBike.nitroPower / Global.instance.curBike.mass, Global.instance.bikeNitroMin, Global.instance.bikeNitroMax, Global.instance.curBike.upgNitro);

        // An unowned bike shows the buy panel with its cost. An owned bike shows the style buttons
        // and the three upgrades.
        if (!Global.instance.curBike.isOwned)
        {
            twBikeModify.Close();
            twBikeBuy.Open();
            GameObject.Find("buyBike").transform.FindChild("lbText").GetComponent<UILabel>().text = "$" + Global.instance.curBike.cost.ToString();
        }
        else
        {
            twBikeModify.Open();
            twBikeBuy.Close();
            GameObject.Find("styleColor1").GetComponent<UIAdvButton>().SetLocked(false);
            GameObject.Find("styleColor2").GetComponent<UIAdvButton>().SetLocked(!Global.instance.curBike.paintUnlocked);
            GameObject.Find("styleColor2").GetComponent<UIAdvButton>().SetNew(Global.instance.curBike.newPaint);
            GameObject.Find("styleDecals").GetComponent<UIAdvButton>().SetLocked(!Global.instance.curBike.decalsUnlocked);
            GameObject.Find("styleDecals").GetComponent<UIAdvButton>().SetNew(Global.instance.curBike.newDecals);
            GameObject.Find("styleRims").GetComponent<UIAdvButton>().SetLocked(!Global.instance.curBike.rimsUnlocked);
            GameObject.Find("styleRims").GetComponent<UIAdvButton>().SetNew(Global.instance.curBike.newRims);
            GameObject.Find("styleNumber").GetComponent<UIAdvButton>().SetLocked(false);

            // Upgrade states: 1 is bought (done, no price), -1 is locked, 0 is buyable at its cost
            // with an optional "new" badge.
            if (Global.instance.curBike.upgPower == 1)
            {
                GameObject.Find("upgPower").transform.FindChild("lbText").GetComponent<UILabel>().text = "Power";
                GameObject.Find("upgPower").GetComponent<UIAdvButton>().SetLocked(false);
                GameObject.Find("upgPower").GetComponent<UIAdvButton>().SetDone(true);
            } else
            {
                if (Global.instance.curBike.upgPower > -1)
                    GameObject.Find("upgPower").GetComponent<UIAdvButton>().SetLocked(false);
                GameObject.Find("upgPower").transform.FindChild("lbText").GetComponent<UILabel>().text = "Power [f2d301]$" + Global.instance.curBike.upgPowerCost.ToString() + "[-]";
                GameObject.Find("upgPower").GetComponent<UIAdvButton>().SetDone(false);
                if (Global.instance.curBike.upgPower == -1)
                    GameObject.Find("upgPower").GetComponent<UIAdvButton>().SetLocked(true);
                GameObject.Find("upgPower").GetComponent<UIAdvButton>().SetNew(Global.instance.curBike.newPower);
            }

            if (Global.instance.curBike.upgControl == 1)
            {
                GameObject.Find("upgControl").transform.FindChild("lbText").GetComponent<UILabel>().text = "Control";
                GameObject.Find("upgControl").GetComponent<UIAdvButton>().SetLocked(false);
                GameObject.Find("upgControl").GetComponent<UIAdvButton>().SetDone(true);
            }
            else
            {
                if (Global.instance.curBike.upgControl > -1)
                    GameObject.Find("upgControl").GetComponent<UIAdvButton>().SetLocked(false);
                GameObject.Find("upgControl").transform.FindChild("lbText").GetComponent<UILabel>().text = "Control [f2d301]$" + Global.instance.curBike.upgControlCost.ToString() + "[-]";
                GameObject.Find("upgControl").GetComponent<UIAdvButton>().SetDone(false);
                if (Global.instance.curBike.upgControl == -1)
                    GameObject.Find("upgControl").GetComponent<UIAdvButton>().SetLocked(true);
                GameObject.Find("upgControl").GetComponent<UIAdvButton>().SetNew(Global.instance.curBike.newControl);
            }

            if (Global.instance.curBike.upgNitro == 1)
            {
                GameObject.Find("upgNitro").transform.FindChild("lbText").GetComponent<UILabel>().text = "Nitro";
                GameObject.Find("upgNitro").GetComponent<UIAdvButton>().SetLocked(false);
                GameObject.Find("upgNitro").GetComponent<UIAdvButton>().SetDone(true);
            }
            else
            {
                if (Global.instance.curBike.upgNitro > -1)
                    GameObject.Find("upgNitro").GetComponent<UIAdvButton>().SetLocked(false);
                GameObject.Find("upgNitro").transform.FindChild("lbText").GetComponent<UILabel>().text = "Nitro [f2d301]$" + Global.instance.curBike.upgNitroCost.ToString() + "[-]";
                GameObject.Find("upgNitro").GetComponent<UIAdvButton>().SetDone(false);
                if (Global.instance.curBike.upgNitro == -1)
                    GameObject.Find("upgNitro").GetComponent<UIAdvButton>().SetLocked(true);
                GameObject.Find("upgNitro").GetComponent<UIAdvButton>().SetNew(Global.instance.curBike.newNitro);
            }
        }
    }

    /// <summary>
    /// Replaces the displayed model with a fresh instance of the current bike's model, then applies
    /// its paint and number.
    /// </summary>
    void ShowSelectedBike()
    {
        for (int i = bikePlace.childCount - 1; i >= 0; i--)
            Destroy(bikePlace.GetChild(i).gameObject);

        bikeObjUp = Instantiate(Global.instance.curBike.bikeModel, Vector3.zero, Quaternion.identity) as GameObject;
        bikeObjUp.transform.parent = bikePlace;
        bikeObjUp.transform.localPosition = Vector3.zero;
        bikeObjUp.transform.localRotation = Quaternion.identity;

        RepaintBike();
        UpdateBikeNumber();
    }

    /// <summary>
    /// Puts the current bike prefab's mesh on the display instance, then paints it. A mesh named
    /// "paintedMesh" is treated as a per-instance copy and destroyed immediately so repeated
    /// repaints do not pile up meshes. A mesh with any other name is left alone.
    /// </summary>
    void RepaintBike()
    {
        Mesh oldMesh = bikeObjUp.transform.FindChild("root").GetComponent<SkinnedMeshRenderer>().sharedMesh;

        Mesh newMesh = Global.instance.curBike.transform.Find("root").GetComponent<SkinnedMeshRenderer>().sharedMesh;

        bikeObjUp.transform.FindChild("root").GetComponent<SkinnedMeshRenderer>().sharedMesh = newMesh;

        Global.instance.PaintBike(bikeObjUp.transform.FindChild("root").GetComponent<SkinnedMeshRenderer>(), Global.instance.curBike.paintIndex1, Global.instance.curBike.paintIndex2,
                                    Global.instance.curBike.decalIndex, Global.instance.curBike.rimIndex);

        if (oldMesh.name == "paintedMesh")
            DestroyImmediate(oldMesh);
    }

    void UpdateBikeNumber()
    {
        Global.instance.SetBikeNumber(bikeObjUp, Global.instance.curBike.bikeNumber);
    }

    /// <summary>
    /// The style changers below wrap to 0 past the end of their range (paint and rims by the Global
    /// table length, decals after 3) and repaint at once. They do not save; butMenuBack saves on
    /// leaving the screen.
    /// </summary>
    void ChangeBikeColor1()
    {
        Global.instance.curBike.paintIndex1++;
        if (Global.instance.curBike.paintIndex1 >= Global.instance.paintIndexes.Length)
            Global.instance.curBike.paintIndex1 = 0;
        RepaintBike();
    }

    void ChangeBikeColor2()
    {
        Global.instance.curBike.paintIndex2++;
        if (Global.instance.curBike.paintIndex2 >= Global.instance.paintIndexes.Length)
            Global.instance.curBike.paintIndex2 = 0;
        RepaintBike();
    }

    void ChangeBikeDecals()
    {
        Global.instance.curBike.decalIndex++;
        if (Global.instance.curBike.decalIndex > 3)
            Global.instance.curBike.decalIndex = 0;
        RepaintBike();
    }

    void ChangeBikeRims()
    {
        Global.instance.curBike.rimIndex++;
        if (Global.instance.curBike.rimIndex >= Global.instance.rimIndexes.Length)
            Global.instance.curBike.rimIndex = 0;
        RepaintBike();
    }

    /// <summary>
    /// Race numbers cycle from 1 to 16, wrapping 16 back to 1.
    /// </summary>
    void ChangeBikeNumber()
    {
        Global.instance.curBike.bikeNumber++;
        if (Global.instance.curBike.bikeNumber > 16)
            Global.instance.curBike.bikeNumber = 1;
        UpdateBikeNumber();
    }

    /// <summary>
    /// A selected option is drawn in full yellow with a yellow hover. An unselected one is drawn in
    /// the same yellow at 75% brightness (242·0.75 = 181.5) and half alpha, with a white hover.
    /// Sending OnHover(false) makes the button redraw in its new default colour at once.
    /// </summary>
    void SetupOptButton(string name, bool selected)
    {
        if (selected)
        {
            GameObject.Find(name).GetComponent<UIButton>().defaultColor = new Color(242/255f, 211/255f, 1/255f, 1f);
			GameObject.Find(name).GetComponent<UIButton>().hover = Color.yellow;
        } else
        {
            GameObject.Find(name).GetComponent<UIButton>().defaultColor = new Color(181.5f/255f, 158.25f/255f, 0.75f/255f, 0.5f);
			GameObject.Find(name).GetComponent<UIButton>().hover = Color.white;
        }

        GameObject.Find(name).SendMessage("OnHover", false);
    }

    /// <summary>
    /// Clears the shared sidebar, then highlights the button matching each current option value. A
    /// value outside the listed ones leaves that group with nothing highlighted.
    /// </summary>
    void BuildOptionsMenu()
    {
        SideBarClear();
        GameObject.Find("Scroll Bar").GetComponent<UIScrollBar>().scrollValue = 0;
        GameObject.Find("lbSideBarTitle").GetComponent<UILabel>().text = "Options";

        SetupOptButton("butGraphLow",  Global.instance.opDetail == 0);
        SetupOptButton("butGraphMed",  Global.instance.opDetail == 1);
        SetupOptButton("butGraphHigh",  Global.instance.opDetail == 2);

        SetupOptButton("butPostLow", Global.instance.opPost == 0);
        SetupOptButton("butPostMed", Global.instance.opPost == 1);
        SetupOptButton("butPostHigh", Global.instance.opPost == 2);

        SetupOptButton("butMusicOff",  Global.instance.opMusic == 0);
        SetupOptButton("butMusicMenu",  Global.instance.opMusic == 1);
        SetupOptButton("butMusicOn",  Global.instance.opMusic == 2);

        SetupOptButton("butSoundOff",  Global.instance.opSound == 0);
        SetupOptButton("butSoundOn",  Global.instance.opSound == 1);
    }

    public void ShowTrackIntro()
    {
        twTrackIntro.Fade(false, 0.5f);
        GameObject.Find("lbTrackName").GetComponent<UILabel>().text = Global.instance.curLevel.text;
        // Here the label shows the raw kind string, not the descriptive text FillTrackInfo builds.
        GameObject.Find("lbTrackKind").GetComponent<UILabel>().text = Global.instance.curLevel.kind;
    }

    public void HideTrackIntro()
    {
        twTrackIntro.Fade(true, 0.25f);
    }

    /// <summary>
    /// Finish panel boxes are objects named "fbox" followed by the given name, each with a lbText
    /// child.
    /// </summary>
    void SetFBoxText(string name, string text)
    {
        GameObject.Find("fbox" + name).transform.FindChild("lbText").GetComponent<UILabel>().text = text;
    }

    /// <summary>
    /// Replaces the HUD with the finish panel and starts the results fill-in. The buttons appear
    /// later from FinishInfoAnim.
    /// </summary>
    public void StartFinishInfo()
    {
        GameObject.Find("HUD").GetComponent<Tween>().Close();
        HideAch();
        twFinishUp.Open();
        twFinish.Fade(false, 1f);
        StartCoroutine(FinishInfoAnim());
    }

    /// <summary>
    /// Writes placing, time, reward, score and bonus into the finish boxes, lists the challenges
    /// and recent unlocks, then opens the buttons after 1 s.
    /// </summary>
    public IEnumerator FinishInfoAnim()
    {
        string str = "";
        // Only places 1 to 4 get text. Any other place leaves the position box empty.
        switch (Global.moto.place)
        {
            case 1:
                str = "1st";
                break;
            case 2:
                str = "2nd";
                break;
            case 3:
                str = "3rd";
                break;
            case 4:
                str = "4th";
                break;
        }
        SetFBoxText("Position", str);
        SetFBoxText("Time", Global.TimeToString(Global.moto.trackTimer));
        // Indexes the level's prize table by place. The place must lie within the money array.
        SetFBoxText("Reward", "$" + Global.instance.curLevel.money[Global.moto.place - 1].ToString());
        // In trick mode the Tricks and Score boxes are relabelled to show the player's score
        // against the rival's score.
        if (Global.instance.curLevel.trickMode)
        {
            GameObject.Find("fboxTricks").transform.FindChild("Label").GetComponent<UILabel>().text = "Score";
            GameObject.Find("fboxScore").transform.FindChild("Label").GetComponent<UILabel>().text = "Rival";
            SetFBoxText("Tricks", Global.moto.score.ToString());
            SetFBoxText("Score", Global.instance.trickRival.ToString());
        }
        else
        {
            SetFBoxText("Tricks", Global.moto.totalLandedTricks.ToString());
            SetFBoxText("Score", Global.moto.score.ToString());
        }
        // The bonus is $200 for each full 1000 points, paid only if the placing earned a prize.
        // For example, a score of 3450 gives 3 × 200 = $600.
        if (Global.instance.curLevel.money[Global.moto.place - 1] > 0)
            SetFBoxText("Bonus", "$" + (Mathf.FloorToInt(Global.moto.score / 1000.0f) * 200).ToString());
        else
            SetFBoxText("Bonus", "$0");

        bool first = true;
        GameObject challenge = GameObject.Find("challenge");
        foreach (Ach ach in Global.instance.curLevel.achs)
        {
            string text = "[f2d301]$" + ach.score.ToString() + "[-] " + ach.name;
            // The scene object "challenge" is the first row. Each further challenge clones the
            // previous row 23 units lower.
            if (!first)
            {
                GameObject newChallenge = Instantiate(challenge) as GameObject;
                newChallenge.transform.parent = challenge.transform.parent;
                newChallenge.transform.localPosition = challenge.transform.localPosition - Vector3.up * 23;
                newChallenge.transform.localScale = challenge.transform.localScale;
                challenge = newChallenge;
            }
            challenge.transform.FindChild("lbText").GetComponent<UILabel>().text = text;

            if (ach.done || ach.justDone)
            {
                challenge.transform.FindChild("spTick").GetComponent<UISprite>().enabled = true;
                challenge.transform.FindChild("spDot").GetComponent<UISprite>().enabled = false;
            }
            else
            {
                challenge.transform.FindChild("spTick").GetComponent<UISprite>().enabled = false;
                challenge.transform.FindChild("spDot").GetComponent<UISprite>().enabled = true;
            }

            first = false;
        }

        first = true;
        GameObject unlock = GameObject.Find("unlock");
        foreach (string text in Global.instance.recentUnlocks)
        {
            if (!first)
            {
                GameObject newUnlock = Instantiate(unlock) as GameObject;
                newUnlock.transform.parent = unlock.transform.parent;
                newUnlock.transform.localPosition = unlock.transform.localPosition - Vector3.up * 23;
                newUnlock.transform.localScale = unlock.transform.localScale;
                unlock = newUnlock;
            }
            unlock.transform.FindChild("lbText").GetComponent<UILabel>().text = text;

            // Unlock entries containing "Win" keep their dot. All others get a tick.
            if (!text.Contains("Win"))
            {
                unlock.transform.FindChild("spTick").GetComponent<UISprite>().enabled = true;
                unlock.transform.FindChild("spDot").GetComponent<UISprite>().enabled = false;
            }

            first = false;
        }
        // Cleared so the same unlocks are not listed again after the next race.
        Global.instance.recentUnlocks.Clear();


        yield return new WaitForSeconds(1f);
        twFinishButtons.Open();
    }

    void ShowFinishTrickRun()
    {
        StartCoroutine(FinishTrickRunAnim());
    }

    /// <summary>
    /// After 1 s, shows the trick-run result panel, enables Fire1 for the next run, and turns the
    /// camera for the result view.
    /// </summary>
    IEnumerator FinishTrickRunAnim()
    {
        yield return new WaitForSeconds(1.0f);

        HideAch();
        twFinishTrickRun.Fade(false, 1.0f);

        finishTrickRunScreenActive = true;

        Camera.main.GetComponent<CameraControl>().smoothPos = 2;
        Camera.main.GetComponent<CameraControl>().smoothRot = 2;
        Camera.main.GetComponent<CameraControl>().vertShift = 0;
        // Pitch is set to 18, and yaw and horizontal shift are mirrored, so the camera swings to
        // the other side of the rider with smoothing factor 2.
        Camera.main.GetComponent<CameraControl>().angles = new Vector3(18, -Camera.main.GetComponent<CameraControl>().angles.y, Camera.main.GetComponent<CameraControl>().angles.z);
        Camera.main.GetComponent<CameraControl>().horShift = -Camera.main.GetComponent<CameraControl>().horShift;

        // trickRun already points at the next run, so it is shown minus one. For example, trickRun
        // 2 shows "Run 1 of 3 complete".
        GameObject.Find("lbRunComplete").GetComponent<UILabel>().text = "Run " + (Global.instance.trickRun - 1).ToString() + " of 3 complete";


        string str = "";
        // Only 1st and 2nd get text in a trick run.
        switch (Global.moto.place)
        {
            case 1:
                str = "1st";
                break;
            case 2:
                str = "2nd";
                break;
        }
        SetFBoxText("Position", str);
        SetFBoxText("Score", Global.instance.trickRival.ToString());
        SetFBoxText("Score", Global.moto.score.ToString());
        SetFBoxText("Rival", Global.instance.trickRival.ToString());


        yield return new WaitForSeconds(0.5f);

        twFinishTrickRunButtons.Fade(false, 0.25f);
    }

    public void ShowTimeUpPanel()
    {
        StartCoroutine(TimeUpPanelAnim());
    }

    /// <summary>
    /// Shows the time-up panel, enables Fire1 (which restarts the track), and brings in its button
    /// 0.5 s later.
    /// </summary>
    IEnumerator TimeUpPanelAnim()
    {
        HideAch();
        twTimeUpPanel.Fade(false, 1.0f);

        timeUpScreenActive = true;

        yield return new WaitForSeconds(0.5f);

        twTimeUpPanelButton.Fade(false, 0.25f);
    }

    /// <summary>
    /// Camera vertical shift saved by ActivateTutScreen and restored by DeactivateTutScreen.
    /// </summary>
    float oldCamVertShift;

    /// <summary>
    /// Opens a tutorial step: a short 0.25 s fade from black, the camera raised via vertShift 1.0,
    /// and a reset timer that Update uses for dismissal.
    /// </summary>
    public void ActivateTutScreen(string txtGoal, string txtHelp, Tween _twTutHelp)
    {
        Fade(0.25f);
        oldCamVertShift = Camera.main.GetComponent<CameraControl>().vertShift;
        Camera.main.GetComponent<CameraControl>().vertShift = 1.0f;
        tutScreenActive = true;
        tutScreenTime = 0;
        twTutPanel.Open();
        ShowTutorial(txtGoal, txtHelp, _twTutHelp);
    }

    /// <summary>
    /// Restores the camera and closes the panel. Bike controls are unlocked 0.1 s later by a
    /// coroutine started by name.
    /// </summary>
    public void DeactivateTutScreen()
    {
        Camera.main.GetComponent<CameraControl>().vertShift = oldCamVertShift;
        tutScreenActive = false;
        StartCoroutine("TutUnlockBikeControls");
        twTutPanel.Close();
    }

    public IEnumerator TutUnlockBikeControls()
    {
        yield return new WaitForSeconds(0.1f);
        Global.moto.UnlockControls();
    }

    /// <summary>
    /// Plays the step's start sound and shows its goal and help text. The optional extra help tween
    /// is stored so TutorialDone and TutorialFail can hide it.
    /// </summary>
    public void ShowTutorial(string txtGoal, string txtHelp, Tween _twTutHelp)
    {
        HideAch();
        Global.instance.audio.PlayOneShot(Global.instance.sndTutBegin);

        twTutHelp = _twTutHelp;

        twTutorial.Fade(false, 0.25f);
        GameObject.Find("lbTutGoal").GetComponent<UILabel>().text = txtGoal;
        GameObject.Find("lbTutHelp").GetComponent<UILabel>().text = txtHelp;
        if (twTutHelp)
            twTutHelp.Fade(false, 0.25f);
    }

    /// <summary>
    /// Hides the tutorial text and any extra help, and drops the help reference. setTexttoDone has
    /// no effect in this body.
    /// </summary>
    public void TutorialDone(bool setTexttoDone = true)
    {
        Global.instance.audio.PlayOneShot(Global.instance.sndTutEnd);

        twTutorial.Fade(true, 0.25f);
        if (twTutHelp)
            twTutHelp.Fade(true, 0.25f);
        twTutHelp = null;
    }

    /// <summary>
    /// Unlike TutorialDone, the help reference is kept, so a later ShowTutorial replaces it.
    /// </summary>
    public void TutorialFail()
    {
        twTutorial.Fade(true, 0.25f);
        if (twTutHelp)
            twTutHelp.Fade(true, 0.25f);
    }

    /// <summary>
    /// Queues an achievement for the popup. The display chain starts only when the queue was empty;
    /// otherwise the running ShowNextAch picks it up.
    /// </summary>
    public void ShowDoneAch(Ach ach)
    {
        achQueue.Add(ach);

        if (achQueue.Count == 1)
            StartCoroutine("ShowNextAch");
    }

    public void HideAch()
    {
        // Fades the popup out only if it exists, is active, and is not already in the -1 fading
        // state.
        if (twChallenge && twChallenge.gameObject.active && twChallenge.fading != -1)
            twChallenge.Fade(true, 0.25f);
    }

    /// <summary>
    /// Shows the head of the queue for 3 s, fades it out, waits 0.25 s, removes it and restarts
    /// itself while items remain. Three achievements arriving together are therefore shown about
    /// 3.25 s apart.
    /// </summary>
    IEnumerator ShowNextAch()
    {
        Global.instance.audio.PlayOneShot(Global.instance.achSound);
        twChallenge.Fade(false, 0.25f);
        GameObject.Find("lbChallengeText").GetComponent<UILabel>().text = achQueue[0].name + "\n[ffffff]Award : [f2d301]$" + achQueue[0].score.ToString();

        yield return new WaitForSeconds(3f);

        if (twChallenge.gameObject.active && twChallenge.fading != -1)
            twChallenge.Fade(true, 0.25f);

        yield return new WaitForSeconds(0.25f);

        if (achQueue.Count > 0)
            achQueue.RemoveAt(0);

        if (achQueue.Count > 0)
            StartCoroutine("ShowNextAch");
    }

    /// <summary>
    /// Started by name with the duration as its argument. DoFade activates the black overlay,
    /// tweens it from opaque to clear over that time, then deactivates it.
    /// </summary>
    public void Fade(float time)
    {
        StartCoroutine("DoFade", time);
    }

    IEnumerator DoFade(float time)
    {
        fadeness.active = true;
        fadeness.GetComponent<Tween>().ColorFromTo(Color.black, new Color(0, 0, 0, 0), time);
        yield return new WaitForSeconds(time);
        fadeness.active = false;
    }

    /// <summary>
    /// Hover feedback: a hand cursor and a hover sound with a random 0.75–1.25 factor when the
    /// pointer enters, and the default cursor when it leaves.
    /// </summary>
    public void OnButtonOver(bool isOver)
    {
        if (isOver)
        {
            stlUICursor.Set("cursor_hand");
            Global.PlaySoundAtPoint(Global.instance.buttonOverSound, Vector3.zero, 0.2f, null, Random.Range(0.75f, 1.25f));
        }
        else
            stlUICursor.Clear();
    }
}
