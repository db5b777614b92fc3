/*
 * Feeds five scene particle emitters, found by object name, with randomized velocities, sizes,
 * lifetimes and spins. Skid and dirt emission can be throttled by the live particle count, while
 * dust and smoke use fixed random ranges.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour 
{
	private ParticleEmitter partsSkid = null;
	private ParticleEmitter partsDirt = null;
	private ParticleEmitter partsDust = null;
	private ParticleEmitter partsPieces = null;
	private ParticleEmitter partsSmoke = null;

	public float randomVel = 1.0f;
	public float randomAngVel = 360.0f;
	
	public float size = 1.0f;
	public float randomSize = 1.0f;
	
	public float life = 1.0f;
	public float randomLife = 1.0f;
	
	public int partLimit = 300;

	void Start () 
	{
		// Each named object must exist when Start runs, or GetComponent is called on null and
		// throws.
		partsSkid = GameObject.Find( "PartsSkid" ).GetComponent<ParticleEmitter>();
		partsDirt = GameObject.Find( "PartsDirt" ).GetComponent<ParticleEmitter>();
		partsDust = GameObject.Find( "PartsDust" ).GetComponent<ParticleEmitter>();
		partsPieces = GameObject.Find( "PartsPieces" ).GetComponent<ParticleEmitter>();
		partsSmoke = GameObject.Find( "PartsSmoke" ).GetComponent<ParticleEmitter>();
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
	
	public void Emit( ParticleEmitter parts, Vector3 pos, Vector3 vel, float scale, float lifeScale ) {
		// Jitter scales with the input speed: vel (0,2,0) with randomVel 1 gains up to ±2 on x and
		// z and 0 to 2 on y, so the jitter never points down.
		Vector3 newVel = vel + vel.magnitude * new Vector3(
			UnityEngine.Random.Range( -randomVel, randomVel ), UnityEngine.Random.Range( 0.0f, randomVel ), UnityEngine.Random.Range( -randomVel, randomVel )
		);
		
		// Life and size are drawn from [life, life+randomLife] and [size, size+randomSize], then
		// multiplied by the caller's factors.
		float newlife = UnityEngine.Random.Range( life, life + randomLife ) * lifeScale;
		float newsize = UnityEngine.Random.Range( size, size + randomSize ) * scale;
		
		parts.Emit(
			pos,
			newVel,
			newsize,
			newlife,
			Color.white,
			UnityEngine.Random.value * 360.0f,
			UnityEngine.Random.value * randomAngVel );
	}
	
	/// <summary>
	/// Importance 1 skips when more than partLimit particles are alive, 2 allows up to twice that,
	/// and any other value always emits.
	/// </summary>
	public void EmitSkid( Vector3 pos, Vector3 vel, float scale, float lifeScale, int importance ) {
		switch ( importance ) {
		case 1:
			if ( partsSkid.particleCount > partLimit ) {
				return;
			}
			break;
		case 2:
			if ( partsSkid.particleCount > partLimit * 2 ) {
				return;
			}
			break;
		}
		Emit( partsSkid, pos, vel, scale, lifeScale );
	}
	
	public void EmitDirt( Vector3 pos, Vector3 vel, float scale, float lifeScale, int importance ) {
		switch ( importance ) {
		case 1:
			if ( partsDirt.particleCount > partLimit ) {
				return;
			}
			break;
		case 2:
			if ( partsDirt.particleCount > partLimit * 2 ) {
				return;
			}
			break;
		}
		Emit( partsDirt, pos, vel, scale, lifeScale );
	}
	
	public void EmitDust( Vector3 pos ) {
		partsDust.Emit(
			pos, 
			Vector3.up * 0.0f, 
			UnityEngine.Random.Range( 1.0f, 2.0f ), 
			UnityEngine.Random.Range( 1.0f, 2.0f ),
			Color.white,
			UnityEngine.Random.value * 360.0f,
			UnityEngine.Random.value * 50.0f ); 
	}
	
	public void EmitSmoke( Vector3 pos, Vector3 vel ) {
		if ( !partsSmoke ) {
			return;
		}
		partsSmoke.Emit(
			pos, 
			vel,
			UnityEngine.Random.Range( 0.2f, 0.5f ),
			UnityEngine.Random.Range( 0.2f, 0.3f ),
			Color.white,
			UnityEngine.Random.value * 360.0f,
			UnityEngine.Random.value * 300.0f );
	}
	
	public void EmitPiece( Vector3 pos, Vector3 vel ) {
		if ( !partsPieces ) {
			return;
		}
		// Pieces get a one-unit backward bias along -z, a third of the size and double the
		// lifetime.
		Emit( partsPieces, pos, vel - Vector3.forward, 0.33f, 2.0f );
	}
}
