/*
 * Makes a projector drift around its starting facing. A look point is smoothed toward a random
 * target offset within maxOffestX and maxOffestY along the original right and up axes, and a new
 * target is picked once the point gets within 0.1 of it. The component removes itself at detail
 * levels below 2.
 */
using UnityEngine;

public class MovingProjector : MonoBehaviour {
	private float timer;
	private Vector3 origRight;
	private Vector3 origUp;
	private Vector3 origForward;
	private Vector3 curTarget;
	private Vector3 curPoint;
	private Vector3 curSpeed;
	private Transform cam;
	
	public float maxOffestX = 1.0f;
	public float maxOffestY = 1.0f;
	
	public float speed = 1.0f;
	
	// Use this for initialization
	void Start () {
		if ( Global.instance.opDetail < 2 ) {
			Destroy( this );
		}
		
		origRight = transform.right;
		origUp = transform.up;
		origForward = transform.forward;
		
		curTarget = origForward;
		curPoint = curTarget;
	}
	
	// Update is called once per frame
	void Update () {
		if ( !cam ) {
			cam = Global.gameCam.transform;
			return;
		}
		
		// speed is SmoothDamp's smooth time, so larger values make the drift slower.
		curPoint = Vector3.SmoothDamp( curPoint, curTarget, ref curSpeed, speed );
		
		if ( Vector3.Distance( curPoint, curTarget ) < 0.1f ) {
			curTarget = origForward + origRight * Random.Range( -maxOffestX, maxOffestX ) + origUp * Random.Range( -maxOffestY, maxOffestY );
		}
		
		// The up hint is the direction to the game camera, which fixes the projector's roll as it
		// turns.
		transform.LookAt( transform.position + curPoint, Vector3.Normalize( cam.position - transform.position ) );
	}
}
