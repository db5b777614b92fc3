/*
 * Drives a replay-controlled opponent. Init builds the bike model, rider skeleton and jet under
 * this object and caches their transforms. Replay writes poses, wheel speeds and flags into the
 * public fields, and Update turns them into wheel spin, blur materials, skid and dust particles
 * and jet state. Update also publishes visibility and distance to the player for Replay's pacing.
 * Init must run before the first Update, since Update reads the transforms Init assigns.
 */
using UnityEngine;
using System;

public class Opp : MonoBehaviour 
{
	/// <summary>
	/// The player's bike, read for its position, wheel materials and blur threshold.
	/// </summary>
	private MotoControl moto;
	[HideInInspector] public Transform bike;
	[HideInInspector] public Transform body;
	[HideInInspector] public Transform root;
	[HideInInspector] public Transform fork;
	[HideInInspector] public Transform wheelB;
	[HideInInspector] public Transform wheelF;
	[HideInInspector] public Transform suspB;
	[HideInInspector] public Transform suspF;
	[HideInInspector] public Transform rider;
	/// <summary>
	/// Wheel speeds, ground contact and nitro state are written by Replay.SetInterPos and consumed
	/// in Update.
	/// </summary>
	[HideInInspector] public float velMag;
	[HideInInspector] public float wheelBAngSpeed;
	[HideInInspector] public float wheelFAngSpeed;
	[HideInInspector] public bool wheelBGround;
	[HideInInspector] public bool wheelFGround;
	[HideInInspector] public bool inNitro;
	[HideInInspector] public Transform riderRoot;
	[HideInInspector] public Transform chest;
	[HideInInspector] public Transform head;
	[HideInInspector] public Transform armL0;
	[HideInInspector] public Transform armL1;
	[HideInInspector] public Transform armL2;
	[HideInInspector] public Transform armL3;
	[HideInInspector] public Transform armR0;
	[HideInInspector] public Transform armR1;
	[HideInInspector] public Transform armR2;
	[HideInInspector] public Transform armR3;
	[HideInInspector] public Transform legL1;
	[HideInInspector] public Transform legL2;
	[HideInInspector] public Transform legL3;
	[HideInInspector] public Transform legR1;
	[HideInInspector] public Transform legR2;
	[HideInInspector] public Transform legR3;
	private Renderer wheelBRenderer1;
	private Renderer wheelBRenderer2;
	private Renderer wheelFRenderer1;
	private Renderer wheelFRenderer2;
	private ParticleManager partsManager;
	/// <summary>
	/// Countdown timers for skid and dust; partInterval caps the random delay added between skid
	/// bursts.
	/// </summary>
	private float partTimer;
	private float partInterval = 0.2f;
	private float dustTimer;
	
	[HideInInspector] public float rpm;

	private int soundstate = 1;
	
	private bool useSound;
	
	// jet
	private Jet jet;
	
	/// <summary>
	/// Refreshed every Update; Replay.Step reads isOnScreen, isAhead and distToPlayer to change
	/// playback speed.
	/// </summary>
	[HideInInspector] public Vector3 viewportPos;
	[HideInInspector] public bool isOnScreen;
	[HideInInspector] public bool isAhead;
	[HideInInspector] public float distToPlayer;
	[HideInInspector] public float trackDistToPlayer;

	// Use this for initialization
	void Awake () {
		moto = GameObject.FindGameObjectWithTag( "Player" ).GetComponent<MotoControl>();
		partsManager = GameObject.FindGameObjectWithTag( "Player" ).GetComponent<ParticleManager>();
	}

	void Start () 
	{
	
	}

	/// <summary>
	/// A null prefab falls back to the first entry of Global.instance.bikes. The child paths below
	/// must exist in the model, or FindChild returns null and later lines throw.
	/// </summary>
	public void Init ( GameObject bikePrefab ) {
		if ( !bikePrefab ) {
			bikePrefab = Global.instance.bikes[0].gameObject;
		}
		
		bike = ( Instantiate( bikePrefab.GetComponent<MotoControl>().bikeModel ) as GameObject ).transform;
		bike.parent = transform;
		bike.localPosition = Vector3.zero;
		bike.localRotation = Quaternion.identity;
		
		body = transform;
		
		root = bike.FindChild( "root" );
		root.localPosition = Vector3.zero;
		root.localRotation = Quaternion.identity;
		root.GetComponent<SkinnedMeshRenderer>().quality = SkinQuality.Bone1;
		if ( Global.instance.curLevel.AdditionalLight > 0.01f )
			root.renderer.material.SetFloat( "_Mult", Global.instance.curLevel.AdditionalLight );
		fork = bike.FindChild( "root/fork" );
		wheelB = bike.FindChild( "root/suspBack/wheelBack" );
		wheelF = bike.FindChild( "root/fork/suspFront/wheelFront" );
		suspB = bike.FindChild( "root/suspBack" );
		suspF = bike.FindChild( "root/fork/suspFront" );
		
		wheelBRenderer1 = bike.Find( "root/suspBack/wheelBack/wheelRear_left" ).renderer;
		wheelBRenderer2 = bike.Find( "root/suspBack/wheelBack/wheelRear_right" ).renderer;
		
		wheelFRenderer1 = bike.Find( "root/fork/suspFront/wheelFront/wheelFront_left" ).renderer;
		wheelFRenderer2 = bike.Find( "root/fork/suspFront/wheelFront/wheelFront_right" ).renderer;
		
		rider = ( Instantiate( Resources.Load( "rider" ) ) as GameObject ).transform;
		// The Animation component is removed so the joints are posed by Replay's rotations rather
		// than by clips.
		Destroy( rider.GetComponent<Animation>() );
		rider.parent = bike.FindChild( "root/rider_place" );
		// Offsetting by minus the root joint's local position puts that joint exactly on
		// rider_place.
		rider.localPosition = Vector3.zero - rider.FindChild( "root_JNT" ).localPosition;
		rider.localRotation = Quaternion.identity;
		rider.FindChild( "mesh_rider" ).GetComponent<SkinnedMeshRenderer>().quality = SkinQuality.Bone2;
		if ( Global.instance.curLevel.AdditionalLight > 0.01f )
			rider.FindChild( "mesh_rider" ).renderer.material.SetFloat( "_Mult", Global.instance.curLevel.AdditionalLight );
		
		riderRoot = rider.Find( "root_JNT" );
		chest = rider.Find( "root_JNT/chest_JNT" );
		head = rider.Find( "root_JNT/chest_JNT/neck_JNT" );
		armL0 = rider.Find( "root_JNT/chest_JNT/L_clavicle_JNT" );
		armL1 = rider.Find( "root_JNT/chest_JNT/L_clavicle_JNT/L_shoulder_JNT" );
		armL2 = rider.Find( "root_JNT/chest_JNT/L_clavicle_JNT/L_shoulder_JNT/L_elbow_JNT" );
		armL3 = rider.Find( "root_JNT/chest_JNT/L_clavicle_JNT/L_shoulder_JNT/L_elbow_JNT/L_wrist_JNT" );
		armR0 = rider.Find( "root_JNT/chest_JNT/R_clavicle_JNT" );
		armR1 = rider.Find( "root_JNT/chest_JNT/R_clavicle_JNT/R_shoulder_JNT" );
		armR2 = rider.Find( "root_JNT/chest_JNT/R_clavicle_JNT/R_shoulder_JNT/R_elbow_JNT" );
		armR3 = rider.Find( "root_JNT/chest_JNT/R_clavicle_JNT/R_shoulder_JNT/R_elbow_JNT/R_wrist_JNT" );
		legL1 = rider.Find( "root_JNT/L_hip_JNT" );
		legL2 = rider.Find( "root_JNT/L_hip_JNT/L_knee_JNT" );
		legL3 = rider.Find( "root_JNT/L_hip_JNT/L_knee_JNT/L_ankle_JNT" );
		legR1 = rider.Find( "root_JNT/R_hip_JNT" );
		legR2 = rider.Find( "root_JNT/R_hip_JNT/R_knee_JNT" );
		legR3 = rider.Find( "root_JNT/R_hip_JNT/R_knee_JNT/R_ankle_JNT" );
		
		// The jet is parented to the bike root at the jetPos pose copied from the source prefab.
		GameObject jetObject = Instantiate( Resources.Load( "Jet" ), Vector3.zero, Quaternion.identity ) as GameObject;
		jetObject.transform.parent = root;
		jetObject.transform.localPosition = bikePrefab.transform.Find( "bodyRoot/jetPos" ).localPosition;
		jetObject.transform.localRotation = bikePrefab.transform.Find( "bodyRoot/jetPos" ).localRotation;
		jet = jetObject.GetComponent<Jet>();
		jet.SetDetailLevel( 2 );
		jet.soundVolume = 0.5f;
		jet.target = null;
	}

	// Update is called once per frame
	void Update () 
	{
		// A 0.1 viewport margin counts the opponent as visible slightly outside the frame; either
		// the body or the rider root inside is enough.
		viewportPos = Camera.main.WorldToViewportPoint( body.position );
		bool bodyOnScreen = ( viewportPos.x > -0.1f ) && ( viewportPos.x < 1.1f ) && ( viewportPos.y > -0.1f ) && ( viewportPos.y < 1.1f );
		Vector3 riderViewportPos = Camera.main.WorldToViewportPoint( riderRoot.position );
		bool riderOnScreen = ( riderViewportPos.x > -0.1f ) && ( riderViewportPos.x < 1.1f ) && ( riderViewportPos.y > -0.1f ) && ( riderViewportPos.y < 1.1f );
		isOnScreen = bodyOnScreen || riderOnScreen;
		// Ahead and track distance compare x only; distToPlayer is the full 3D distance.
		isAhead = body.position.x > moto.bodyTransform.position.x;
		distToPlayer = Vector3.Distance( body.position, moto.bodyTransform.position );
		trackDistToPlayer = riderRoot.position.x - moto.bodyTransform.position.x;
		
		if ( Global.instance.opDetail > 0 ) {
			partTimer -= Time.deltaTime;
			// partTimer is increased by a random fraction of partInterval rather than reset, so
			// after a long frame it can stay negative and emit again next frame.
			if ( distToPlayer < 40.0f && partTimer < 0.0f ) {
				partTimer += partInterval * UnityEngine.Random.value;
				// Both wheels' skid bursts depend on the back wheel spinning above 10; each fires
				// only if that wheel is grounded, 0.34 below its centre.
				if ( wheelBAngSpeed > 10.0f ) {
					if ( wheelBGround ) {
						partsManager.EmitSkid( wheelB.position - Vector3.up * 0.34f, Vector3.up * 2.0f, 2.0f, 1.0f, 1 );
					}
					if ( wheelFGround ) {
						partsManager.EmitSkid( wheelF.position - Vector3.up * 0.34f, Vector3.up * 2.0f, 2.0f, 1.0f, 1 );
					}
				}
			}
			dustTimer -= Time.deltaTime;
			if ( distToPlayer < 40.0f && dustTimer < 0.0f && wheelBAngSpeed > 5.0f && wheelBGround ) {
				partsManager.EmitDust( wheelB.position - Vector3.forward * 0.5f + Vector3.up * 0.25f );
				// Dust repeats every 0.1 s at detail 1 and every 0.05 s above it.
				if ( Global.instance.opDetail == 1 ) {
					dustTimer = 0.1f;
				} else {
					dustTimer = 0.05f;
				}
			}
		}
		
		wheelB.RotateAroundLocal( Vector3.forward, wheelBAngSpeed * Time.deltaTime );
		wheelF.RotateAroundLocal( Vector3.forward, wheelFAngSpeed * Time.deltaTime );
		
		// Assigning sharedMaterial uses the player's two wheel materials directly, switching to
		// blur above moto.wheelBlurSpeed.
		if ( wheelBAngSpeed > moto.wheelBlurSpeed ) {
			wheelBRenderer1.sharedMaterial = moto.matWheelBlur;
			wheelBRenderer2.sharedMaterial = moto.matWheelBlur;
		} else {
			wheelBRenderer1.sharedMaterial = moto.matWheel;
			wheelBRenderer2.sharedMaterial = moto.matWheel;
		}
		
		if ( wheelFAngSpeed > moto.wheelBlurSpeed ) {
			wheelFRenderer1.sharedMaterial = moto.matWheelBlur;
			wheelFRenderer2.sharedMaterial = moto.matWheelBlur;
		} else {
			wheelFRenderer1.sharedMaterial = moto.matWheel;
			wheelFRenderer2.sharedMaterial = moto.matWheel;
		}
		
		// The jet is toggled only when inNitro changes, so Activate and Deactivate are not called
		// every frame.
		if ( inNitro && !jet.isActive ) {
			jet.Activate();
		}
		if ( !inNitro && jet.isActive ) {
			jet.Deactivate();
		}
	}
	
	public void SetSound( bool isOn ) {
		useSound = isOn;
		// Returning when playback already matches keeps repeated calls with true from restarting
		// the clip.
		if ( audio.isPlaying == useSound ) {
			return;
		}
		if ( useSound ) {
			audio.Play();
		} else {
			audio.Stop();
		}
	}
}
