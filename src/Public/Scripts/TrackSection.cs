/*
 * Leapfrogs a track section around the main camera along X, moving it forward or back by length
 * plus jumpDist and setting or clearing the lap flag when it is a lap-marking section.
 */
using UnityEngine;

public class TrackSection : MonoBehaviour {

    public bool						isNewLap;
    public float					length = 300;
    public float					jumpDist = -1;
    private float					xBorderForward;
    private float					xBorderBack;

    void Awake (){
        if (jumpDist < 0)
            jumpDist = length;
        CalcBorders ();
    }

    /// <summary>
    /// For length 300 at X 0 the borders are 325 and -280; after one forward jump of 600 they
    /// become 925 and 320.
    /// </summary>
    void CalcBorders (){
        xBorderForward = transform.position.x + length + 25.0f;
        xBorderBack = transform.position.x - length + 20.0f;
    }

    void Update (){
        if (Camera.main.transform.position.x > xBorderForward){
            transform.position += Vector3.right * (length + jumpDist);
            if (isNewLap) Global.moto.lapPassed = true;
            CalcBorders ();
        }
        if (Camera.main.transform.position.x < xBorderBack){
            transform.position -= Vector3.right * (length + jumpDist);
            if (isNewLap) Global.moto.lapPassed = false;
            CalcBorders ();
        }
    }
}
