/*
 * Turns fast suspension movement into sounds and camera shakes: a hinge part is judged by the
 * angular speed of its local Z angle and a slider part by the speed of its local position, and
 * both share the same two cooldowns.
 */
using UnityEngine;

public class Suspension : MonoBehaviour {

    public bool						isHinge = true;
    public bool						isSlider = false;
    public bool						shakes = true;
    private MotoControl				moto;

    private float					baseAngle;
    private float					lastAngle;
    private float					lowCooldown = 0;
    private float					highCooldown = 0;
    private Vector3					idlePos = Vector3.zero;
    private Vector3					prevPos = Vector3.zero;

    void Start () {
        moto = GameObject.FindGameObjectWithTag ("Player").GetComponent <MotoControl> ();
        baseAngle = transform.localEulerAngles.z;
        audio.minDistance = 15;
        if (isSlider) {
            idlePos = transform.localPosition;
            prevPos = idlePos;
        }
    }
 
    void FixedUpdate () {
        // Cooldowns count down every step, including when shakes is false.
        lowCooldown -= Time.deltaTime;
        highCooldown -= Time.deltaTime;

        if (!shakes) return;

        if (isHinge) {
            float curAngle = Mathf.DeltaAngle (transform.localEulerAngles.z, baseAngle);
            // Degrees per second; for example a 10 degree swing in a 0.02 s step gives 500, past
            // the 400 high threshold.
            float speed = Mathf.DeltaAngle (curAngle, lastAngle) / Time.deltaTime;
            if (highCooldown < 0 && speed > 400) {
                audio.PlayOneShot (Global.instance.suspHighSound, 0.5f);
                highCooldown = 0.5f;
                moto.cameraControl.SmallShake ();
            } else if (lowCooldown < 0 && speed > 100) {
                audio.PlayOneShot (Global.instance.suspLowSound, 0.25f);
                lowCooldown = 0.25f;
            }
            lastAngle = curAngle;
        }

        if (isSlider) {
            Vector3 curPos = transform.localPosition;
            float speed = Vector3.Distance (prevPos, curPos) / Time.deltaTime;
            prevPos = curPos;
            // Above 10 units per second the fork hit is reported regardless of the sound
            // cooldowns.
            if (speed > 10)
                moto.ForkHeavyHit (speed);
            if (highCooldown < 0 && speed > 5) {
                highCooldown = 0.5f;
                audio.PlayOneShot (Global.instance.suspHighSound, 0.5f);
                moto.cameraControl.SmallShake ();
            } else if (lowCooldown < 0 && speed > 2) {
                audio.PlayOneShot (Global.instance.suspLowSound, 0.25f);
                lowCooldown = 0.25f;
            }
        }
    }
}
