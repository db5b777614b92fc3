/*
 * Drives the tutorial scene: it flies the camera from one start marker to another over 3 seconds
 * and then activates the first checkpoint. It records which required tricks were landed, clearing
 * them at each checkpoint and each crash.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

    public Checkpoint				firstTutorial;

    public bool						landedCanCan;
    public bool						landedCombo;
    public bool						landedBackflip;

    void Start () {
        Global.instance.tutorialMode = true;
        Global.instance.PrepareRace ();
        Global.moto.cameraControl.camera.transform.position = GameObject.Find ("StartCamPos").transform.position;
        Global.moto.cameraControl.camera.transform.eulerAngles = GameObject.Find ("StartCamPos").transform.eulerAngles;
        Global.moto.cameraControl.FlyTo (GameObject.Find ("StartCamPos2").transform.position, GameObject.Find ("StartCamPos2").transform.eulerAngles, 3);
        // Both delays match the 3 second camera flight.
        Invoke ("ActivateFirstTutorial", 3);
        Global.menuControl.Invoke ("HideTrackIntro", 3.0f);
        // Messages from the skip button go to the menu controller.
        GameObject.Find ("butSkip").GetComponent <UIButtonMessage>().target = Global.menuControl.gameObject;
    }
    
    void ActivateFirstTutorial (){
        firstTutorial.Activate (true);
    }

    void Update () {
    }

    public void OnLandTrick (Trick trick){
        if (trick.name == "Can Can")
            landedCanCan = true;
        if (trick.name == "Backflip")
            landedBackflip = true;
    }

    public void OnLandCombo (int count){
        // Only a combo of exactly two counts.
        if (count == 2)
            landedCombo = true;
    }

    public void OnActivateCheckPoint (){
        ResetTasks ();
    }

    public void OnCrash (){
        // Failure is reported only when the bike has a current checkpoint; the tasks reset either
        // way.
        if (Global.moto.curCheckpoint)
            Global.menuControl.TutorialFail ();
        ResetTasks ();
    }

    void ResetTasks (){
        landedCanCan = false;
        landedCombo = false;
        landedBackflip = false;
    }
}
