/*
 * Poses a rider skeleton on a bike in every LateUpdate, after animation has run. It picks a body
 * lean clip, shifts the root bone from balance values read from the bike, and bends arms and legs
 * with four IK solvers toward the bike's hand and foot places. Each IK part fades in or out
 * through a weight between 0 and 1. Attach parents the rider to the bike and freezes its
 * rigidbodies. Release unparents it and hands the bones to physics as a ragdoll, so the attached
 * flag gates all per-frame posing.
 */
using UnityEngine;

//Rider class attached to Riders prefab and controls his sate, animations 
//and position relative to the main Bike (@Motor class) script
//Also stores all animations infitmation in self tricks.animation and tricks[] array for exary tricks to the game
//So when state of the Motor class changes (InTrick or FreeRider), 
//Riders strice to adject some local Rider game objects to lean back or to call trick coroutine 
public class Rider : MonoBehaviour
{
    /// <summary>
    /// Release picks one of these at random, so it needs at least one entry.
    /// </summary>
    public AudioClip[] crashSound;				//Sounds of a crash
    public AudioClip gotNitroSound;				//Sound of collecting a nitro, Done in Collectable objects
    public AudioClip trickSound;				//Sound of executing a trick
    public AudioClip trickSoundNitro;			//Sound of ececuting a trick with Nitro
    /// <summary>
    /// Awake sorts these so that tricks with a longer condCombo come first; Start fills each
    /// trick's animTime from its clip.
    /// </summary>
    public Trick[] tricks;						//Array of tricks with parameters
    [HideInInspector]
    public MotoControl moto;					//Main Bike script attached to Global.motoPrefab
    [HideInInspector]
    public Animation anim;						//Animations for rider
    [HideInInspector]
    public Collider bodyCollider;				//Colider of rider's body
    [HideInInspector]
    public AudioSource riderSoundSource;		//Sound source for the rider (attached to root game object)
    [HideInInspector]
    public Transform root;						//Animation bones, name speaks it all
    [HideInInspector]
    public Rigidbody body;						//Physical body of the rider (attached to root game object)
    [HideInInspector]
    public Transform bikeRotation;				//All rotations are stored relative to this bone
    [HideInInspector]
    public Transform forkRotation;				//Hold rotation of the fork

    /// <summary>
    /// Attach sets this and Release clears it. LateUpdate poses the rider only while it is true,
    /// and OnBodyCollide forwards collisions only while it is true.
    /// </summary>
    bool attached;								//Flag show if the rider is attached to the moto
    /// <summary>
    /// Created in Awake. bone1 to bone3 are shoulder, elbow, wrist for arms and hip, knee, ankle
    /// for legs; Attach assigns the targets.
    /// </summary>
    StlIKSolver ikSolverArmR, ikSolverArmL, ikSolverLegR, ikSolverLegL;

    /// <summary>
    /// Lean tuning for UpdateBody. The x pair bounds the sideways root shift; the y pairs bound the
    /// vertical shift for back, middle and front lean.
    /// </summary>
    public float xLeanBack;
    public float xLeanFront;
    public float yLeanBackMin;
    public float yLeanBackMax;
    public float yLeanMidMin;
    public float yLeanMidMax;
    public float yLeanFrontMin;
    public float yLeanFrontMax;
    /// <summary>
    /// Last balance offsets from UpdateBody, clamped to [-1,1]; UpdateLegs reuses offsetX for the
    /// right ankle.
    /// </summary>
    float offsetX, offsetY;

    /// <summary>
    /// Every rigidbody under the rider, switched together between kinematic while attached and
    /// simulated once released.
    /// </summary>
    Rigidbody[] rigids;

    #region BONES
    [HideInInspector]
    public Transform chest;
    [HideInInspector]
    public Transform head;
    [HideInInspector]
    public Transform armL0;
    [HideInInspector]
    public Transform armL1;
    [HideInInspector]
    public Transform armL2;
    [HideInInspector]
    public Transform armL3;
    [HideInInspector]
    public Transform armR0;
    [HideInInspector]
    public Transform armR1;
    [HideInInspector]
    public Transform armR2;
    [HideInInspector]
    public Transform armR3;
    [HideInInspector]
    public Transform legL1;
    [HideInInspector]
    public Transform legL2;
    [HideInInspector]
    public Transform legL3;
    [HideInInspector]
    public Transform legR1;
    [HideInInspector]
    public Transform legR2;
    [HideInInspector]
    public Transform legR3;
    #endregion

    /// <summary>
    /// Rest local positions of the 16 cached bones, filled in Awake and written back by Attach; the
    /// index order must match in SavePositions and RestorePositions.
    /// </summary>
    Vector3[] bonePositions;

    /// <summary>
    /// Blend weights in [0,1] for each IK part. At 1, IK fully replaces the animated pose; below
    /// 0.01, the part is skipped.
    /// </summary>
    float ikWeightBody = 1;
    float ikWeightHead = 1;
    float ikWeightLegs = 1;
    float ikWeightArms = 1;
    /// <summary>
    /// Weight change per second, so a full fade from 0 to 1 takes 1/3 s at the default of 3.
    /// </summary>
    float ikWeightSpeed = 3;		//Speed of blending between two animations in Mix mode; Between FreeRider and InTrick

    public bool ikBody = true;
    public bool ikHead = true;
    public bool ikLegs = true;
    public bool ikArms = true;

    public float physicXkoeff = 1;	//Influence of acceleration on balance
    public float physicYKoeff = 1;

    [HideInInspector]
    public string wantedBodyAnim = "Mid";	//Animation attached to current FreeRider state
    [HideInInspector]
    public string curBodyAnim = "";			//Current Animation state

    public float headMinAngle = -60;
    public float headMaxAngle = 20;

    /// <summary>
    /// UpdateBody adds this as the base of every root bone position it computes.
    /// </summary>
    Vector3 rootOffset = Vector3.zero;		//Orifinal rootBone (BonePlace) shift

    void Awake()
    {
        rigids = GetComponentsInChildren<Rigidbody>();
        //Cache animation
        anim = transform.Find("rider").animation;
        root = transform.Find("rider/root_JNT");
        // Stored negated so the root bone's target starts from the inverse of the rider child's
        // offset.
        rootOffset = -transform.Find("rider").localPosition;
        bikeRotation = transform.Find("rider/bikePlace");		//Store bike rotation
        forkRotation = transform.Find("rider/bikePlace/forkPlace");	//Store fork rotation
        //Cache Bones
        chest = transform.Find("rider/root_JNT/chest_JNT");
        head = transform.Find("rider/root_JNT/chest_JNT/neck_JNT");
        armL0 = transform.Find("rider/root_JNT/chest_JNT/L_clavicle_JNT");
        armL1 = transform.Find("rider/root_JNT/chest_JNT/L_clavicle_JNT/L_shoulder_JNT");
        armL2 = transform.Find("rider/root_JNT/chest_JNT/L_clavicle_JNT/L_shoulder_JNT/L_elbow_JNT");
        armL3 = transform.Find("rider/root_JNT/chest_JNT/L_clavicle_JNT/L_shoulder_JNT/L_elbow_JNT/L_wrist_JNT");
        armR0 = transform.Find("rider/root_JNT/chest_JNT/R_clavicle_JNT");
        armR1 = transform.Find("rider/root_JNT/chest_JNT/R_clavicle_JNT/R_shoulder_JNT");
        armR2 = transform.Find("rider/root_JNT/chest_JNT/R_clavicle_JNT/R_shoulder_JNT/R_elbow_JNT");
        armR3 = transform.Find("rider/root_JNT/chest_JNT/R_clavicle_JNT/R_shoulder_JNT/R_elbow_JNT/R_wrist_JNT");
        legL1 = transform.Find("rider/root_JNT/L_hip_JNT");
        legL2 = transform.Find("rider/root_JNT/L_hip_JNT/L_knee_JNT");
        legL3 = transform.Find("rider/root_JNT/L_hip_JNT/L_knee_JNT/L_ankle_JNT");
        legR1 = transform.Find("rider/root_JNT/R_hip_JNT");
        legR2 = transform.Find("rider/root_JNT/R_hip_JNT/R_knee_JNT");
        legR3 = transform.Find("rider/root_JNT/R_hip_JNT/R_knee_JNT/R_ankle_JNT");
        //Cache Bone places
        riderSoundSource = root.audio;
        bodyCollider = transform.Find("rider/root_JNT/PlayerBodyCollider").collider;
        body = root.rigidbody;
        //Create IK solver componentes
        ikSolverArmR = gameObject.AddComponent<StlIKSolver>();
        ikSolverArmR.bone1 = armR1;
        ikSolverArmR.bone2 = armR2;
        ikSolverArmR.bone3 = armR3;
        ikSolverArmR.kneeTarget = transform.Find("handKneeTarget_R");
        ikSolverArmL = gameObject.AddComponent<StlIKSolver>();
        ikSolverArmL.bone1 = armL1;
        ikSolverArmL.bone2 = armL2;
        ikSolverArmL.bone3 = armL3;
        ikSolverArmL.kneeTarget = transform.Find("handKneeTarget_L");
        ikSolverLegR = gameObject.AddComponent<StlIKSolver>();
        ikSolverLegR.bone1 = legR1;
        ikSolverLegR.bone2 = legR2;
        ikSolverLegR.bone3 = legR3;
        ikSolverLegR.kneeTarget = transform.Find("legKneeTarget_R");
        ikSolverLegL = gameObject.AddComponent<StlIKSolver>();
        ikSolverLegL.bone1 = legL1;
        ikSolverLegL.bone2 = legL2;
        ikSolverLegL.bone3 = legL3;
        ikSolverLegL.kneeTarget = transform.Find("legKneeTarget_L");
        //Sort tricks by number of Conditions
        for (int i1 = 0; i1 < tricks.Length - 1; i1++)
            for (int i2 = i1 + 1; i2 < tricks.Length; i2++)
                if (tricks[i1].condCombo.Length < tricks[i2].condCombo.Length)
                {
                    // Swaps whenever a later trick has more combo conditions, leaving descending
                    // order; e.g. lengths 1,3,2 become 3,2,1. Equal lengths are not swapped.
                    Trick tempTrick = tricks[i1];
                    tricks[i1] = tricks[i2];
                    tricks[i2] = tempTrick;
                }
        //Prepare bone animation
        bonePositions = new Vector3[16];
        //Stor init positions
        SavePositions();
    }
    /// <summary>
    /// Runs after Awake, so anim is already cached. Tricks with an empty anim name are skipped; the
    /// others get their clip speed set and animTime filled with the clip length for UpdateAnim's
    /// end-of-trick timing.
    /// </summary>
    void Start()
    {
        //Cache animation length
        foreach (Trick trick in tricks)
            if (trick.anim != "")
            {
                anim[trick.anim].speed = trick.animSpeed;
                trick.animTime = anim[trick.anim].length;
            }
    }
    void Update()
    {
    }

    //Update rider animation state, only if attached
    void LateUpdate()
    {
        // LateUpdate runs after Unity's animation pass, so the offsets and IK below override the
        // sampled pose for this frame.
        if (attached)
        {
            // Each weight moves toward 1 if its flag is on, else toward 0, by
            // ikWeightSpeed*deltaTime; at 60 fps and speed 3 that is 0.05 per frame.
            if (ikBody) ikWeightBody = Mathf.MoveTowards(ikWeightBody, 1, ikWeightSpeed * Time.deltaTime);
            else ikWeightBody = Mathf.MoveTowards(ikWeightBody, 0, ikWeightSpeed * Time.deltaTime);
            if (ikHead) ikWeightHead = Mathf.MoveTowards(ikWeightHead, 1, ikWeightSpeed * Time.deltaTime);
            else ikWeightHead = Mathf.MoveTowards(ikWeightHead, 0, ikWeightSpeed * Time.deltaTime);
            if (ikArms) ikWeightArms = Mathf.MoveTowards(ikWeightArms, 1, ikWeightSpeed * Time.deltaTime);
            else ikWeightArms = Mathf.MoveTowards(ikWeightArms, 0, ikWeightSpeed * Time.deltaTime);
            if (ikLegs) ikWeightLegs = Mathf.MoveTowards(ikWeightLegs, 1, ikWeightSpeed * Time.deltaTime);
            else ikWeightLegs = Mathf.MoveTowards(ikWeightLegs, 0, ikWeightSpeed * Time.deltaTime);

            // UpdateAnim runs before UpdateBody, so a clip that UpdateBody chooses this frame is
            // cross-faded on the next one.
            UpdateAnim();

            // A part whose weight has faded to 0.01 or less is left to the animation alone.
            if (ikWeightBody > 0.01f)
                UpdateBody();
            if (ikWeightArms > 0.01f)
                UpdateArms();
            if (ikWeightLegs > 0.01f)
                UpdateLegs();
            if (ikWeightHead > 0.01f)
                UpdateHead();
        }
    }
    void UpdateHead()
    {
        // Kept so that a partial weight can slerp from the animated rotation.
        Quaternion initQuaternion = head.localRotation;
        // Aims the neck at a far point down world -z, then limits the result through its local
        // euler z.
        head.transform.LookAt(-Vector3.forward * 100000);

        Vector3 eul = head.transform.localEulerAngles;
        // The reference angle follows vertical speed: falling at 10 gives 20. If eul.z is 50,
        // deltaAngle is 30, which is over headMaxAngle 20, so eul.z drops by 10 to 40.
        float deltaAngle = Mathf.DeltaAngle(-moto.bodyRoot.velocity.y * 2, eul.z);
        if (deltaAngle > headMaxAngle)
            eul.z -= deltaAngle - headMaxAngle;
        if (deltaAngle < headMinAngle)
            eul.z -= deltaAngle - headMinAngle;
        //add some headshake
        eul.z += Mathf.Abs( Mathf.Sin(Time.time) )*10f;
        // x is replaced outright by a slow sway of up to 5 degrees, discarding the x angle from
        // LookAt.
        eul.x = Mathf.Cos(Time.time) * 5f;
        Quaternion resultQ = Quaternion.Euler(eul);  
        // Below 0.99, the limited look rotation is blended with the animated rotation by the head
        // weight.
        if (ikWeightHead < 0.99f)
            head.localRotation = Quaternion.Slerp(initQuaternion, resultQ, ikWeightHead);
        else
            head.transform.localRotation = resultQ;
    }


    void UpdateAnim()
    {
        // Body clips are switched only while the bike is being controlled or has finished.
        if (!moto.controlling)
            if (!moto.finished)
                return;

        float blendTime = 0.3f;
        if (moto.inTrick)
        {
            // Seconds left in the trick clip. The trick plays on until no more than blendTime
            // remains; e.g. a 1.2 s clip at 1.0 s leaves 0.2, so the body cross-fades back to Mid.
            float timer = moto.curTrick.animTime - anim[moto.curTrickAnim].time;
            if (timer > blendTime)
                return;
            wantedBodyAnim = "Mid";

        }
        // CrossFade runs only on a change, so an unchanged wanted clip is not restarted every
        // frame.
        if (curBodyAnim != wantedBodyAnim)
        {
            anim.CrossFade(wantedBodyAnim, blendTime);
            curBodyAnim = wantedBodyAnim;
        }



    }

    void UpdateBody()
    {
        //Get body shift by balance of shift+lean forces
        offsetX = moto.riderBodyShift.x - moto.riderBodyOffset.x * physicXkoeff + moto.smoothLean * 0.66f;
        // The vertical offset adds the bike's offset scaled by physicYKoeff, whereas offsetX
        // subtracts it and also takes 0.66 of smoothLean.
        offsetY = moto.riderBodyShift.y + moto.riderBodyOffset.y * physicYKoeff;
        //Choose body anim
        if (offsetX < -0.25f) wantedBodyAnim = "Back";   //transform to x axis of body
        else if (offsetX > 0.25f) wantedBodyAnim = "Front";
        else wantedBodyAnim = "Mid";
        //add body shake
        offsetX += Mathf.Cos(Time.time * 1) * 0.1f;
        // Shake is added after the clip choice, so it never flips between Back, Mid and Front, but
        // it still moves the root.
        offsetY += Mathf.Sin(Time.time * 1.75f) * 0.1f;
        // Clamping keeps both offsets in [-1,1] for the remaps below.
        offsetX = Mathf.Clamp(offsetX, -1, 1);
        offsetY = Mathf.Clamp(offsetY, -1, 1);
        //Use lerp for offset each animation
        //Remap offset from [-1 1] to [0 1]
        float yLeanMin = 0;
        float yLeanMax = 0;
        // The y range is interpolated from the Mid pair toward the Back or Front pair by
        // |offsetX|; e.g. offsetX -0.5 lands halfway between Mid and Back.
        if (offsetX < 0)
        {
            yLeanMin = Mathf.Lerp(yLeanMidMin, yLeanBackMin, -offsetX);
            yLeanMax = Mathf.Lerp(yLeanMidMax, yLeanBackMax, -offsetX);
        }
        else
        {
            yLeanMin = Mathf.Lerp(yLeanMidMin, yLeanFrontMin, offsetX);
            yLeanMax = Mathf.Lerp(yLeanMidMax, yLeanFrontMax, offsetX);
        }
        // Both offsets are remapped from [-1,1] to [0,1]: offsetY 0 picks the middle of the y
        // range, offsetX -1 gives xLeanBack and +1 gives xLeanFront.
        float yLean = Mathf.Lerp(yLeanMin, yLeanMax, (offsetY + 1) / 2);
        float xLean = Mathf.Lerp(xLeanBack, xLeanFront, (offsetX + 1) / 2);
        //result root offset vector
        Vector3 resultOffset = rootOffset + Vector3.right * xLean + Vector3.up * yLean;
        // A tweak offset longer than 0.01 replaces the computed lean entirely.
        if (moto.riderBodyOffsetForTweak.magnitude > 0.01f)
            resultOffset = rootOffset + moto.riderBodyOffsetForTweak;	//Overwrite for moto tweaker
        resultOffset.z = 0;	//just in case

        // A partial weight lerps from the current root position every frame, so the root converges
        // over several frames instead of jumping.
        if (ikWeightBody > 0.99f)
            root.localPosition = resultOffset;
        else
            root.localPosition = Vector3.Lerp(root.localPosition, resultOffset, ikWeightBody);
    }

    /// <summary>
    /// Wrist world rotations are saved before IK and restored after it, so the solver places the
    /// hands while the hands keep their animated orientation.
    /// </summary>
    void UpdateArms()
    {
        //Saving wrist rotations to restore them back in order to apply IK to hand positions
        Quaternion qR3 = armR3.rotation;
        Quaternion qL3 = armL3.rotation;

        // At full weight, the solved pose is kept as it is.
        if (ikWeightArms > 0.99f)
        {
            ikSolverArmR.Solve();
            ikSolverArmL.Solve();
        }
        else
        {
            //Saving IK influenced arms to blend with them
            Quaternion armR1Rot = armR1.localRotation;
            // Pre-IK shoulder and elbow rotations, so the solved result can be slerped back toward
            // the animation by ikWeightArms; the wrists are left to the restore below.
            Quaternion armR2Rot = armR2.localRotation;
            Quaternion armL1Rot = armL1.localRotation;
            Quaternion armL2Rot = armL2.localRotation;
            //Apply IK
            ikSolverArmR.Solve();
            ikSolverArmL.Solve();
            //Blend bones with previous rotations
            armL1.localRotation = Quaternion.Slerp(armL1Rot, armL1.localRotation, ikWeightArms);
            armL2.localRotation = Quaternion.Slerp(armL2Rot, armL2.localRotation, ikWeightArms);
            armR1.localRotation = Quaternion.Slerp(armR1Rot, armR1.localRotation, ikWeightArms);
            armR2.localRotation = Quaternion.Slerp(armR2Rot, armR2.localRotation, ikWeightArms);

        }

        //Restore Wrists, don't use IK anymore
        armR3.rotation = qR3;
        armL3.rotation = qL3;


    }

    /// <summary>
    /// Blends like UpdateArms, but no ankle rotation is restored; instead, the right ankle's world
    /// rotation is rebuilt from the bike's z angle.
    /// </summary>
    void UpdateLegs()
    {
        if (ikWeightLegs > 0.99f)
        {
            ikSolverLegR.Solve();
            ikSolverLegL.Solve();
        }
        else
        {
            Quaternion legL1Rot = legL1.localRotation;
            Quaternion legL2Rot = legL2.localRotation;
            Quaternion legR1Rot = legR1.localRotation;
            Quaternion legR2Rot = legR2.localRotation;

            ikSolverLegR.Solve();
            ikSolverLegL.Solve();

            legL1.localRotation = Quaternion.Slerp(legL1Rot, legL1.localRotation, ikWeightLegs);
            legL2.localRotation = Quaternion.Slerp(legL2Rot, legL2.localRotation, ikWeightLegs);
            legR1.localRotation = Quaternion.Slerp(legR1Rot, legR1.localRotation, ikWeightLegs);
            legR2.localRotation = Quaternion.Slerp(legR2Rot, legR2.localRotation, ikWeightLegs);



        }
        // World z of the right ankle is 180, plus the bike body's z angle, plus 15 per unit of
        // offsetX; e.g. a bike at 10 with offsetX -1 gives 175.
        legR3.eulerAngles = new Vector3(legR3.eulerAngles.x, legR3.eulerAngles.y, 180 + moto.bodyTransform.eulerAngles.z + 15 * offsetX);

    }

    /// <summary>
    /// Plays a clip at normal speed and marks it current, so UpdateAnim cross-fades only when the
    /// wanted clip differs. All four IK flags go off, so their weights fade to 0 over about 1/3 s.
    /// </summary>
    public void SetStartAnim(string _anim)
    {
        anim.Play(_anim);
        //cur body
        anim[_anim].speed = 1;
        curBodyAnim = _anim;
        //control IK
        ikBody = false;
        ikHead = false;
        ikLegs = false;
        ikArms = false;
    }
    void SavePositions()
    {
        bonePositions[0] = chest.localPosition;
        bonePositions[1] = head.localPosition;
        bonePositions[2] = armL0.localPosition;
        bonePositions[3] = armL1.localPosition;
        bonePositions[4] = armL2.localPosition;
        bonePositions[5] = armL3.localPosition;
        bonePositions[6] = armR0.localPosition;
        bonePositions[7] = armR1.localPosition;
        bonePositions[8] = armR2.localPosition;
        bonePositions[9] = armR3.localPosition;
        bonePositions[10] = legL1.localPosition;
        bonePositions[11] = legL2.localPosition;
        bonePositions[12] = legL3.localPosition;
        bonePositions[13] = legR1.localPosition;
        bonePositions[14] = legR2.localPosition;
        bonePositions[15] = legR3.localPosition;
    }

    /// <summary>
    /// Called by Attach to put bone local positions back to their Awake values before posing
    /// resumes.
    /// </summary>
    void RestorePositions()
    {
        chest.localPosition = bonePositions[0];
        head.localPosition = bonePositions[1];
        armL0.localPosition = bonePositions[2];
        armL1.localPosition = bonePositions[3];
        armL2.localPosition = bonePositions[4];
        armL3.localPosition = bonePositions[5];
        armR0.localPosition = bonePositions[6];
        armR1.localPosition = bonePositions[7];
        armR2.localPosition = bonePositions[8];
        armR3.localPosition = bonePositions[9];
        legL1.localPosition = bonePositions[10];
        legL2.localPosition = bonePositions[11];
        legL3.localPosition = bonePositions[12];
        legR1.localPosition = bonePositions[13];
        legR2.localPosition = bonePositions[14];
        legR3.localPosition = bonePositions[15];
    }






    /// <summary>
    /// Attach and make a child of moto
    /// </summary>
    public void Attach(MotoControl _moto)
    {
        moto = _moto;
        attached = true;
        RestorePositions();
        // Rigidbodies go kinematic on the NoCollide layer, so they follow the bike's hierarchy
        // instead of simulating.
        foreach (Rigidbody rigid in rigids)
        {
            rigid.isKinematic = true;
            rigid.gameObject.layer = LayerMask.NameToLayer("NoCollide");
            rigid.interpolation = RigidbodyInterpolation.Extrapolate;
        }
        // Parented under the bike's root, then given the local position and rotation of
        // RiderPlace, which sits under bodyRoot.
        transform.parent = moto.transform.Find("root");
        transform.localPosition = moto.transform.Find("bodyRoot/RiderPlace").localPosition;
        transform.localRotation = moto.transform.Find("bodyRoot/RiderPlace").localRotation;
        // The targets are the bike's hand and foot places, so the limbs track the bike in every
        // LateUpdate.
        ikSolverArmR.target = moto.transform.Find("root/fork/handR_place");
        ikSolverArmL.target = moto.transform.Find("root/fork/handL_place");
        ikSolverLegR.target = moto.transform.Find("root/footR_place");
        ikSolverLegL.target = moto.transform.Find("root/footL_place");

        // Release disables animation; Attach turns it back on.
        anim.enabled = true;
    }

    /// <summary>
    /// Detach rider from the bike
    /// </summary>
    public void Release()
    {
        // This guard makes repeated calls do nothing, so a null moto is never read.
        if (!attached)
            return;
        // Integer Random.Range excludes the upper bound, so any crash clip in the array can be
        // chosen.
        riderSoundSource.clip = crashSound[Random.Range(0, crashSound.Length)];
        riderSoundSource.Play();
        transform.parent = null;
        foreach (Rigidbody rigid in rigids)
        {
            rigid.isKinematic = false;
            // Each body takes the bike's velocity at its own position, so the ragdoll leaves with
            // the bike's motion, spin included.
            rigid.velocity = moto.bodyRoot.GetPointVelocity(rigid.position);
            rigid.gameObject.layer = LayerMask.NameToLayer("Player");
        }
        anim.enabled = false;
        // Clearing attached stops LateUpdate posing; moto is dropped last because the loop above
        // still reads it.
        attached = false;
        moto = null;
    }

    void AttachHandToFork(GameObject hand, Vector3 pos)
    {
        // Pins a hand to the front suspension body with all three linear axes locked, anchored at
        // pos converted to hand-local space. breakForce 5 lets it snap under a small force, and it
        // needs moto set.
        ConfigurableJoint handJoint = hand.AddComponent<ConfigurableJoint>();
        handJoint.connectedBody = moto.bodySuspF;
        handJoint.anchor = hand.transform.InverseTransformPoint(pos);
        handJoint.xMotion = ConfigurableJointMotion.Locked;
        handJoint.yMotion = ConfigurableJointMotion.Locked;
        handJoint.zMotion = ConfigurableJointMotion.Locked;
        handJoint.breakForce = 5;
    }

    /// <summary>
    /// Only an attached rider reports collisions to the bike.
    /// </summary>
    public void OnBodyCollide(bool trickOnly)
    {
        if (attached)
            moto.OnRiderCollide(trickOnly);
    }

    public void PlayGotNitroSound()
    {
        riderSoundSource.clip = gotNitroSound;
        riderSoundSource.Play();
    }

    public void PlayTrickSound()
    {
        riderSoundSource.clip = trickSound;
        riderSoundSource.Play();
    }
    public void PlayTrickNitroSound(int combo = 0)
    {
        // The last argument grows by 0.2 per combo step through float division: combo 0 gives 1
        // and combo 3 gives 1.6.
        Global.PlaySoundAtPoint(trickSoundNitro, root.position, 1, root, 1 + combo / 5f);
    }
}
