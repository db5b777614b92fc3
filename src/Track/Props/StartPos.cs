/*
 * Runs a start-light countdown. Once started by the auto-start in Start or by DoStart, Update
 * advances one phase per second, switching light objects and playing start sounds. It unlocks the
 * bike and hides the track intro at phase 2 or phase 4. After phase 7 it returns to idle.
 */
using UnityEngine;

public class StartPos : MonoBehaviour {
    public Light lightSource;

    public GameObject light1;
    public GameObject light2;
    public GameObject light3;
    public GameObject light4;
    public GameObject light5;

    public AudioClip sound1;
    public AudioClip sound2;
    public bool isAutoStart = true;

    float startTimer;
    /// <summary>
    /// -1 means idle. Update adds 1 after each phase, and phase 7 sets -2, so the count lands back
    /// on -1.
    /// </summary>
    int startPhase = -1;
    void Start()
    {
        light1.SetActiveRecursively(true);
        light2.SetActiveRecursively(false);
        light3.SetActiveRecursively(false);
        light4.SetActiveRecursively(false);
        light5.SetActiveRecursively(false);
        // The child named collider is unparented, so it stays in the world independently of this
        // object.
        if (transform.FindChild("collider"))
            transform.FindChild("collider").parent = null;
        if (isAutoStart)
        {
            startPhase = 2;
            Global.instance.PrepareRace();
        }
    }

    public void DoStart()
    {
        startPhase = 2;
    }

    void PlayStartAnim()
    {
        Animation[] anims = transform.GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims)
        {
            // Each child Animation's Start state gets its own random speed between 1.8 and 3
            // before it plays.
            anim["Start"].speed = Random.Range(1.8f, 3f);
            anim.Play();
        }
    }

    void Update()
    {

        if (startPhase < 0)
            return;

        startTimer += Time.deltaTime;
        // Phases advance only once a full second has accumulated; e.g. DoStart at t=0 reaches
        // phase 2 near 1 s, phase 4 near 3 s and phase 7 near 6 s.
        if (startTimer < 1)
            return;
        startTimer = 0;
        if (startPhase == 0)
        {

        }
        if (startPhase == 1)
        {
            Global.PlaySoundAtPoint(sound1, transform.position, 0.5f);
        }
        if (startPhase == 2)
        {
            light1.SetActiveRecursively(false);
            light3.SetActiveRecursively(true);
            Global.PlaySoundAtPoint(sound1, transform.position, 0.66f);
            // A fast start outside replays (curReplayPos -1) unlocks controls here; phase 4 covers
            // the other cases with the opposite test, so one of the two phases unlocks.
            if (Global.instance.fastStart && Global.instance.curReplayPos == -1)
            {
                PlayStartAnim();
                Global.moto.UnlockControls();
                Global.menuControl.HideTrackIntro();
            }
        }
        if (startPhase == 3)
        {
            light3.SetActiveRecursively(false);
            light4.SetActiveRecursively(true);
            Global.PlaySoundAtPoint(sound1, transform.position, 0.75f);
        }
        if (startPhase == 4)
        {
            light4.SetActiveRecursively(false);
            light5.SetActiveRecursively(true);
            if (!Global.instance.fastStart || Global.instance.curReplayPos != -1)
            {
                PlayStartAnim();
                Global.moto.UnlockControls();
                Global.menuControl.HideTrackIntro();
            }
            Global.PlaySoundAtPoint(sound2, transform.position, 1.0f);
        }
        if (startPhase == 5)
        {
            light1.SetActiveRecursively(false);
            light2.SetActiveRecursively(false);
        }
        if (startPhase == 7)
        {
            if (light5.GetComponent<LensFlare>())
                light5.GetComponent<LensFlare>().enabled = false;
            startPhase = -2;
        }

        startPhase += 1;
    }
}
