/*
 * Handles one wheel's ground contact: collision callbacks set touch and dirt flags, FixedUpdate
 * turns those flags into rigidbody drag and clears them, and OnCollisionStay uses the mismatch
 * between wheel spin and fakeSpeed to pick skid or roll audio and to emit particles through the
 * player's ParticleManager.
 */
using UnityEngine;

public class Wheel : MonoBehaviour {

    public bool						useSounds = true;
    public AudioClip				rollSound;
    public AudioClip				skidSound;
    public AudioClip				dirtSound;

    [HideInInspector]
    public bool						inTouch;
    public float					fakeSpeed;
    public float					skid;
    public float					skidTimer;
    public Vector3					collPoint;
    public Vector3					collNorm;
    private MotoControl				moto;
    private ParticleManager			partsManager;
    private Rigidbody				body;
    private HingeJoint				joint;
    private float					collRadius;
    private Vector3					basePos;
    private float					partTimer;
    private float					pieceTimer;
    private float					dustTimer;
    public bool						inDirt;

    /// <summary>
    /// Needs an object tagged Player with MotoControl and ParticleManager, plus a rigidbody, a
    /// SphereCollider and an AudioSource on this wheel.
    /// </summary>
    void Start (){
        moto = GameObject.FindGameObjectWithTag ("Player").GetComponent (typeof (MotoControl)) as MotoControl;
        partsManager = GameObject.FindGameObjectWithTag ("Player").GetComponent (typeof (ParticleManager)) as ParticleManager;
        body = rigidbody;
        joint = rigidbody.hingeJoint;
        basePos = transform.localPosition;
        dirtSound = Global.instance.wheelDirtSound;

        collRadius = GetComponent <SphereCollider>().radius;
        if (useSounds){
            audio.minDistance = 15;
            audio.Stop ();
        }
    }

    /// <summary>
    /// Particle timers count down each rendered frame, while the emission checks run in collision
    /// callbacks.
    /// </summary>
    void Update (){
        partTimer -= Time.deltaTime;
        dustTimer -= Time.deltaTime;
        pieceTimer -= Time.deltaTime;
    }

    void FixedUpdate () {
        // The flags hold what the callbacks reported since the last FixedUpdate; dirt wins over
        // plain contact, giving drag 20, 2 or 0.
        if (inDirt) {
            body.drag = 20;
        }
        else if (inTouch) {
            body.drag = 2;
        } else {
            body.drag = 0;
        }
        // Clearing here means a flag stays set only while contacts keep being reported.
        inTouch = false;
        inDirt = false;
    }

    void LateUpdate () {
        // Without contact the skid build-up restarts and the wheel goes silent.
        if (!inTouch){
            skidTimer = 0;
            audio.volume = 0;
        }
    }

    public void OnDirt (){
        inDirt = true;
        Global.PlaySoundAtPoint (Global.instance.dirtSplashSound, body.position, 0.5f);
        // Each dirt particle is thrown forward by half the X velocity plus up to 2, upward by 1 to
        // 3, and sideways by up to 3.
        for (int i = 0; i < 5; i++){
            Vector3 dir = new Vector3 (body.velocity.x * 0.5f + Random.Range (0.0f, 2.0f), Random.Range (1.0f, 3.0f), Random.Range (-3.0f, 3.0f));
            partsManager.EmitDirt (body.position, dir, 2, 2, 2);
        }
    }

    public void OnStayDirt (){
        inDirt = true;
    }

    void OnCollisionEnter (Collision coll){
        inTouch = true;
    }

    void OnCollisionStay (Collision coll){
        inTouch = true;
        // inTouch stays set for contactless or Ramp collisions, but they make no sound or
        // particles.
        if (coll.contacts.Length < 1)
        {
            skidTimer = 0;
            return;
        }
        if (coll.gameObject.tag == "Ramp")
            return;

        Vector3 point = coll.contacts [0].point;
        Vector3 norm = coll.contacts [0].normal;
        // Crossing the normal with negative Z gives the surface tangent in the XY plane, used as
        // the spray direction.
        Vector3 skidDir = Vector3.Cross (norm, -Vector3.forward);

        collPoint = point;
        collNorm = norm;

        float speed = rigidbody.velocity.magnitude;
        // Spin about Z in degrees per second, with the sign flipped.
        float curSpeed = - rigidbody.angularVelocity.z * Mathf.Rad2Deg;

        Debug.DrawLine (body.position, point);
        Debug.DrawLine (point, point + norm);
        Debug.DrawLine (point, point + skidDir, Color.yellow);

        // Skid is the spin mismatch relative to the bike's target speed; above 0.25 it counts as
        // skidding.
        skid = Mathf.Abs (curSpeed - fakeSpeed) / moto.targetSpeed;

        if (useSounds){
            if (skid > 0.25f){
                skidTimer += Time.deltaTime;
                if (skidTimer > 0.1f){
                    // Skid audio fades in after 0.1 s: at skidTimer 0.3 the ramp is 0.4, so volume
                    // is 0.2, and pitch adds skid times 0.2 plus a sine wobble of up to 0.25.
                    audio.volume = Mathf.Clamp (skidTimer * 2 - 0.2f, 0, 1) * 0.5f;
                    audio.pitch = 
                        Mathf.Clamp (skidTimer * 2 - 0.2f, 0, 1) + 
                        (skid) * 0.2f + 
                        Mathf.Sin (Time.time * 50) * 0.25f;
                    if (!inDirt){
                        audio.clip = skidSound;
                    } else {
                        audio.clip = dirtSound;
                        audio.volume = 1;
                        audio.pitch = 
                            Mathf.Clamp (skidTimer * 2 - 0.2f, 0, 1) + (skid);
                    }
                    if (!audio.isPlaying) audio.Play ();
                }
            } else {
                skidTimer = 0;
                // Rolling sound scales with body speed: at 5 units per second speedBased is 0.5,
                // giving volume 0.5 and pitch 1.
                float speedBased = rigidbody.velocity.magnitude * 0.1f;
                if (!inDirt){
                    audio.volume = Mathf.Clamp (speedBased, 0, 0.75f);
                    audio.pitch = Mathf.Clamp (0.5f + speedBased, 0.5f, 1);
                    audio.clip = rollSound;
                } else {
                    audio.volume = (speedBased) * 10.0f;
                    audio.pitch = 0.5f + (speedBased);
                    audio.clip = dirtSound;
                }
                if (!audio.isPlaying) audio.Play ();
            }
        }

        // Two pieces per burst, spaced up to 0.05 s apart, sprayed between the tangent and the
        // normal, plus half the body velocity.
        if (skidTimer > 0.05f && pieceTimer < 0){
            pieceTimer = 0.05f * Random.value;
            for (int i = 0; i < 2; i++){
                partsManager.EmitPiece (
                    point, 
                    Vector3.Lerp (skidDir, norm, Random.Range (0.5f, 0.75f)) * Random.Range (3.0f, 15.0f) + rigidbody.velocity * 0.5f
                    );
            }
        }
        if (partTimer < 0){
            if (skidTimer > 0.05f){
                partTimer = 0.05f * Random.value;
                if (!inDirt){
                    partsManager.EmitSkid (
                    point, 
                    Vector3.Lerp (skidDir, norm, Random.Range (0.5f, 0.75f)) * 8,
                    3, 1.5f, 2
                    );
                    if (dustTimer < 0){
                        dustTimer = 0.5f * Random.value;
                        partsManager.EmitDust (point);
                    }
                } else {
                    partsManager.EmitDirt (
                        point, 
                        Vector3.Lerp (skidDir, norm, Random.Range (0.5f, 0.75f)) * 8,
                        3, 1.5f, 2
                    );
                }
            } else {
                if (inDirt && speed > 2){
                    partsManager.EmitDirt (
                        point, 
                        Vector3.Lerp (skidDir, norm, Random.Range (0.5f, 0.75f)) * 8,
                        1, 1.5f, 2
                    );
                }
                // Fast spin without skidding still puts out a little skid smoke.
                if (Mathf.Abs (curSpeed) > 1000){
                    partsManager.EmitSkid (point, body.velocity * 0.25f + norm * 2, 1, 1, 2);
                }
            }
        }
    }
}
