using System;
using UnityEngine;

[Serializable]
public class Ach
{
    public string      name = "challenge";
    public int         score = 100;                 //award
    public AchKinds    kind = AchKinds.akTrick;
    public int         value = 0;                   //to reach, bigger is better (times negated)
    public string      trick = string.Empty;        //akTrick: the trick's name, empty for any
    public bool        done = false;
    [HideInInspector]
    public bool        justDone = false;
}

public enum AchKinds
{
    akTrick,            //a trick's count, or seconds for a timed one
    akCombo,
    akNitroCombo,
    akTotalTricks,      //over all runs of the event
    akTricksInRun,
    akLapTime,          //-seconds
    akTrackTime,        //-seconds
    akLeadLap,
    akNoCrashWin,
    akScore,            //checked by CheckAchs
    akJumpHeight,
    akJumpLength
}
