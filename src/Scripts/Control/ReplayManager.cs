using UnityEngine;
using System.Collections.Generic;

//A global object for write and playing repalys
public class ReplayManager : MonoBehaviour
{
    public int writeFrameInterval = 5;				//How many frames to skip when writing replay keys
    public float interval = 0.1f;					//Actual interval between replay keys
    [HideInInspector]
    public bool isWriting, isPlaying;				//Tell if the manager is tracking Bike or playing replays
    List<ReplayKey> writeKeys;						//A buffer of Replay Keys for Writing new Replay
    public float curWriteTime;						//Time since start of the Writing
    float lastWriteTime;							//Last time of the Writing (relative to curWriteTime)
    public Replay replayToSave;						//Last Replay after write is complete
    public List<Replay> replays;					//List of replays to play roighth the track
    float curPlayTime;								//Time since start of the replays
    float lastPlayTime;								//Last time of the replays (relative to curPlayTime)
    int frameCount;									//Current frame
    bool wheelBInTouch, wheelFInTouch;				//Last recorded wheels state

    [HideInInspector]
    public string username = "unnamed";				//Username for the saved Replay 

    [HideInInspector]
    public string sceneName = "";					//Current Scene (Track) in game

    void Awake()
    {
        writeKeys = new List<ReplayKey>();			//Create Keys cache
        replays = new List<Replay>();
        // Overwrites the inspector value, e.g. 0.02 s fixed step * 5 frames = 0.1 s between keys.
        interval = Time.fixedDeltaTime * writeFrameInterval;
    }
	void FixedUpdate () 
    {
        // Recording needs both the flag and a target replay. Inside FixedUpdate, Time.deltaTime
        // equals fixedDeltaTime, so curWriteTime grows in fixed steps.
        if (isWriting)
            if (replayToSave)
            {
                //Track the Global.moto
                curWriteTime += Time.deltaTime;
                frameCount++;
                // A key is written every writeFrameInterval fixed steps, so keys are spaced
                // interval seconds apart.
                if (frameCount == writeFrameInterval)
                {
                    lastWriteTime += interval;
                    // Must precede WriteKey, which reads the bone transforms this updates.
                    Global.moto.InterpolateModel(); //write interpolated pose

                    
                    WriteKey();
                    frameCount = 0;
                }
            }

	}
    void Update()
    {
        if (isPlaying)
        {
            curPlayTime += Time.deltaTime;
            // Replays without a target, or not yet marked saved, are skipped; each one gets the
            // frame delta and the key spacing.
            foreach (Replay replay in replays)	//Play all loaded replays
                if (replay.target)
                    if (replay.saved)	//We should wait untill replay is loaded from resources
                        replay.Step(Time.deltaTime, interval);
        }
    }

    void WriteKey()
    {
        ReplayKey replayKey = new ReplayKey();
        //Save model positions
        replayKey.body.GetFrom(Global.moto.boneRoot);
        replayKey.wheelB.GetFrom(Global.moto.boneWheelBack);
        replayKey.wheelF.GetFrom(Global.moto.boneWheelFront);
        replayKey.suspB.GetFrom(Global.moto.boneSuspBack);
        replayKey.suspF.GetFrom(Global.moto.boneSuspFront);
        //Save wheels state
        replayKey.wheelBGround = Global.moto.wheelB.inTouch;
        replayKey.wheelFGround = Global.moto.wheelF.inTouch;
        //Save wheels angular speed
        replayKey.wheelBAngSpeed = Mathf.Deg2Rad * Global.moto.fakeWheelSpeed*Global.moto.targetSpeed;
        replayKey.wheelFAngSpeed = Global.moto.bodyWheelF.angularVelocity.magnitude;
        //Save rpm
        replayKey.rpm = Global.moto.rpm;
        //Save nitro and dead
        replayKey.nitro = Global.moto.inNitro;
        replayKey.dead = Global.moto.crashed;
        //Save rider pose
        replayKey.riderRoot = Global.rider.root.position;
        // Root rotation is stored in world space; the other rider bones are stored as local
        // rotations.
        replayKey.root = Global.rider.root.rotation;
        replayKey.chest = Global.rider.chest.localRotation;
        replayKey.neck = Global.rider.head.localRotation;
        replayKey.armL0 = Global.rider.armL0.localRotation;
        replayKey.armL1 = Global.rider.armL1.localRotation;
        replayKey.armL2 = Global.rider.armL2.localRotation;
        replayKey.armL3 = Global.rider.armL3.localRotation;
        replayKey.armR0 = Global.rider.armR0.localRotation;
        replayKey.armR1 = Global.rider.armR1.localRotation;
        replayKey.armR2 = Global.rider.armR2.localRotation;
        replayKey.armR3 = Global.rider.armR3.localRotation;
        replayKey.legL1 = Global.rider.legL1.localRotation;
        replayKey.legL2 = Global.rider.legL2.localRotation;
        replayKey.legL3 = Global.rider.legL3.localRotation;
        replayKey.legR1 = Global.rider.legR1.localRotation;
        replayKey.legR2 = Global.rider.legR2.localRotation;
        replayKey.legR3 = Global.rider.legR3.localRotation;
        //Add it to cache
        writeKeys.Add(replayKey);
    }
    /// <summary>
    /// Does not reset frameCount or writeKeys; only Clear empties the key buffer.
    /// </summary>
    public void StartTracking()
    {
        curWriteTime = 0;
        // Starts one interval early so the first written key brings lastWriteTime to 0.
        lastWriteTime = -interval;
        isWriting = true;
    }

    public void StartPlaying()
    {
        curPlayTime = 0;
        isPlaying = true;
    }

    public void Pause()
    {
        isWriting = false;
        isPlaying = false;
    }
    /// <summary>
    /// Sets both flags, whichever was active before Pause.
    /// </summary>
    public void Resume()
    {
        isWriting = true;
        isPlaying = true;
    }

    public void SaveReplay()
    {
        if (!replayToSave)
            return;
        Debug.Log("Saving replay " + replayToSave.name);
        replayToSave.bikePrefab = Global.instance.curBike.gameObject;
        // Needs an object named StartPos in the scene; the stored z is relative to it.
        replayToSave.zPos = Global.moto.zPos - GameObject.Find("StartPos").transform.position.z;
        // Copied into a fresh array, so a later Clear of writeKeys leaves the saved replay's keys
        // in place.
        replayToSave.keys = new ReplayKey[writeKeys.Count];
        for (int i = 0; i < writeKeys.Count; i++)
            replayToSave.keys[i] = writeKeys[i];
        replayToSave.score = Global.moto.score;
        // Only after this flag does Update step the replay.
        replayToSave.saved = true;
    }
    public void Clear()
    {
        sceneName = "noScene";
        isPlaying = false;
        isWriting = false;
        curWriteTime = 0;
        lastWriteTime = 0;
        curPlayTime = 0;
        lastPlayTime = 0;
        replays.Clear();
        writeKeys.Clear();
    }
}
