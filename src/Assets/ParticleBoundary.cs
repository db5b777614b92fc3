/*
 * Every checkInterval seconds, moves any particle of the attached emitter that is farther than
 * maxDist from this object back within that radius. Timers start at a random offset so instances
 * check on different frames.
 */
using UnityEngine;

[ RequireComponent ( typeof( ParticleEmitter ) ) ]
public class ParticleBoundary : MonoBehaviour
{
	private ParticleEmitter emitter;
	public float checkInterval = 0.5f;
	private float checkTimer;
	public float maxDist = 1.0f;
	public float clampY = 1.0f;


	void Start ()
	{
		emitter = GetComponent<ParticleEmitter>();
		checkTimer = UnityEngine.Random.value * checkInterval;
	}
	
	
	void Update ()
	{
		if ( !emitter ) {
			return;
		}
		
		checkTimer += Time.deltaTime;
		if ( checkTimer > checkInterval ) {
			checkTimer = 0.0f;
			Check();
		}
	}
	
	public void Check() {
		Particle[] particles = emitter.particles;
		
		for ( int i = 0; i < particles.Length; i++ ) {
			Vector3 pos = particles[i].position;
			
			float dist = Vector3.Distance( transform.position, pos );
			if ( dist > maxDist ) {
				Vector3 v = transform.position - pos;
				v.Normalize();
				// v points from the particle toward this object, so the particle lands on the
				// opposite side at 80 to 100 percent of maxDist, its vertical offset clamped to
				// clampY.
				v = v * maxDist * ( 0.8f + UnityEngine.Random.value * 0.2f );
				v.y = Mathf.Clamp( v.y, -clampY, clampY );
				
				particles[i].position = transform.position + v;
			}
		}
		
		particleEmitter.particles = particles;
	}
}
