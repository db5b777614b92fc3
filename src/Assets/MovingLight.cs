/*
 * Swings this light's yaw and dims it according to where the player's bike body sits within
 * repeating segments of width length along x, waiting until Global.moto exists.
 */
using UnityEngine;

public class MovingLight : MonoBehaviour 
{
	private MotoControl targetMoto;
	public float length = 10.0f;
	
	public float maxAngle = 60.0f;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( !targetMoto ) {
			if ( Global.moto ) {
				targetMoto = Global.moto;
			} else {
				return;
			}
		}
		 
		// With length 10 and x 23, the nearest multiple is 20 and the remainder 3, so modx is 0.6,
		// giving yaw 36 and intensity 0.4.
		float modx = ( targetMoto.bodyRoot.position.x - Mathf.RoundToInt( targetMoto.bodyRoot.position.x / length ) * length ) / length * 2.0f;
		Vector3 angles = transform.eulerAngles;
		angles.y = modx * maxAngle;
		transform.eulerAngles = angles;
		
		GetComponent<Light>().intensity = 1.0f - Mathf.Abs( modx );
	}
	
}
