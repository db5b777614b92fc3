/*
 * Plays back a recorded run on an Opp. Keys are sampled at a fixed interval; Step advances a local
 * clock, finds the two surrounding keys and interpolates body, suspension, wheel and rider joint
 * poses between them. While the opponent is off screen, playback speed is nudged by its distance
 * to the player.
 */
using UnityEngine;
using System;

[Serializable]
public class RBKey 
{
	public Vector3 pos;
	public Quaternion rot;
	
	public void GetFrom ( Transform trans ) {
		pos = trans.position;
		rot = trans.rotation;
	}
}

/// <summary>
/// One sampled frame; joint rotations are local, except riderRoot and root, which set the rider
/// root's world position and rotation.
/// </summary>
[Serializable]
public class ReplayKey 
{	
	public RBKey body;
	public RBKey wheelB;
	public RBKey wheelF;
	public RBKey suspB;
	public RBKey suspF;
	public bool wheelBGround;
	public bool wheelFGround;
	
	public float wheelBAngSpeed;
	public float wheelFAngSpeed;
	
	public float rpm;
	
	// Jet
	public bool nitro;
	
	public bool dead;
	
	public Vector3 riderRoot;
	public Quaternion root;
	public Quaternion chest;
	public Quaternion neck;
	public Quaternion armL0;
	public Quaternion armL1;
	public Quaternion armL2;
	public Quaternion armL3;
	public Quaternion armR0;
	public Quaternion armR1;
	public Quaternion armR2;
	public Quaternion armR3;
	public Quaternion legL1;
	public Quaternion legL2;
	public Quaternion legL3;
	public Quaternion legR1;
	public Quaternion legR2;
	public Quaternion legR3;
	
	public ReplayKey() {
		body = new RBKey();
		wheelB = new RBKey();
		wheelF = new RBKey();
		suspB = new RBKey();
		suspF = new RBKey();
	}
}

public class Replay : MonoBehaviour 
{
	public ReplayKey[] keys;
	public GameObject bikePrefab;
	public float zPos;
	public Opp target;
	
	public bool saved;
	public int score;
	
	/// <summary>
	/// Playback clock, only advanced by deltaTime times timeScale.
	/// </summary>
	private float curTime;

	private bool dead;
	
	public float timeScale = 1.0f;
	
	public void SetOppTransformInterPos( Transform part, RBKey key1, RBKey key2, float koeff ) {
		part.position = Vector3.Lerp( key1.pos, key2.pos, koeff );
		part.rotation = Quaternion.Lerp( key1.rot, key2.rot, koeff );
	}
	
	/// <summary>
	/// Off screen, a trailing opponent runs up to 25 percent faster while the player is
	/// controlling, and a leading one up to 25 percent slower, scaled by distance clamped to 40.
	/// For example, ahead at 20 units gives distBonus 0.5 and timeScale 0.875. Trailing while the
	/// player is not controlling keeps the previous timeScale.
	/// </summary>
	public void Step( float deltaTime, float interval ) {
		if ( target.isOnScreen ) {
			timeScale = 1.0f;
		} else {
			float distBonus = Mathf.Clamp(
				target.distToPlayer, 0.0f, 40.0f
			) / 40.0f;
			if ( !target.isAhead ) {
				if ( Global.moto.controlling ) {
					timeScale = 1.0f + distBonus * 0.25f;
				}
			} else {
				timeScale = 1.0f - distBonus * 0.25f;
			}
		}
		curTime += deltaTime * timeScale;
		
		SetInterPos( curTime, interval );
	}
	
	public void SetInterPos( float time, float interval ) {
		int curKey = Mathf.FloorToInt( time / interval );
		// Past the second-to-last key there is no pair to blend, so the pose is left as is with
		// wheels grounded and stopped and rpm zero.
		if ( curKey > keys.Length - 2 ) {
			target.wheelBGround = true;
			target.wheelFGround = true;
			target.wheelBAngSpeed = 0.0f;
			target.wheelFAngSpeed = 0.0f;
			target.rpm = 0.0f;
			return;
		}
		
		ReplayKey a = keys[curKey];
		ReplayKey b = keys[curKey + 1];
		// With interval 0.1 and time 0.57, curKey is 5 and koeff 0.7, so the pose lies 70 percent
		// of the way from key 5 to key 6.
		float koeff = ( time - curKey * interval ) / interval;
		
		bool isDead1 = a.dead;
		bool isDead2 = b.dead;
		
		// The crash sound plays once, on the first step where the key turns dead, because dead
		// holds the previous step's state.
		if (isDead1 && !dead) {
			Global.PlaySoundAtPoint( Global.rider.crashSound[UnityEngine.Random.Range(0, Global.rider.crashSound.Length)], target.riderRoot.position, 1.0f, target.riderRoot, 1.0f);
		}
		
		dead = isDead1;
		
		// On the last dead key before recovery nothing moves, so the pose never blends between
		// crashed and recovered keys.
		if ( isDead1 && !isDead2 ) {
			return;
		}
		
		SetOppTransformInterPos( target.body, a.body, b.body, koeff );
		
		// Off screen only the body moves; suspension, wheels, nitro and rider pose are updated
		// only within the last keys.
		if ( !target.isOnScreen && curKey < keys.Length - 4 ) {
			return;
		}
		SetOppTransformInterPos( target.suspB, a.suspB, b.suspB, koeff );
		SetOppTransformInterPos( target.suspF, a.suspF, b.suspF, koeff );
		target.wheelBGround = a.wheelBGround;
		target.wheelFGround = a.wheelFGround;
		target.inNitro = a.nitro;
		
		target.wheelBAngSpeed = Mathf.Lerp( a.wheelBAngSpeed, b.wheelBAngSpeed, koeff );
		target.wheelFAngSpeed = Mathf.Lerp( a.wheelFAngSpeed, b.wheelFAngSpeed, koeff );
		
		target.rpm = Mathf.Lerp( a.rpm, b.rpm, koeff );
		
		target.riderRoot.position = Vector3.Lerp( a.riderRoot, b.riderRoot, koeff );
		target.riderRoot.rotation = Quaternion.Lerp( a.root, b.root, koeff );
		
		target.chest.localRotation = Quaternion.Lerp( a.chest, b.chest, koeff );
		target.head.localRotation = Quaternion.Lerp( a.neck, b.neck, koeff );
		target.armL0.localRotation = Quaternion.Lerp( a.armL0, b.armL0, koeff );
		target.armL1.localRotation = Quaternion.Lerp( a.armL1, b.armL1, koeff );
		target.armL2.localRotation = Quaternion.Lerp( a.armL2, b.armL2, koeff );
		target.armL3.localRotation = Quaternion.Lerp( a.armL3, b.armL3, koeff );
		target.armR0.localRotation = Quaternion.Lerp( a.armR0, b.armR0, koeff );
		target.armR1.localRotation = Quaternion.Lerp( a.armR1, b.armR1, koeff );
		target.armR2.localRotation = Quaternion.Lerp( a.armR2, b.armR2, koeff );
		target.armR3.localRotation = Quaternion.Lerp( a.armR3, b.armR3, koeff );
		target.legL1.localRotation = Quaternion.Lerp( a.legL1, b.legL1, koeff );
		target.legL2.localRotation = Quaternion.Lerp( a.legL2, b.legL2, koeff );
		target.legL3.localRotation = Quaternion.Lerp( a.legL3, b.legL3, koeff );
		target.legR1.localRotation = Quaternion.Lerp( a.legR1, b.legR1, koeff );
		target.legR2.localRotation = Quaternion.Lerp( a.legR2, b.legR2, koeff );
		target.legR3.localRotation = Quaternion.Lerp( a.legR3, b.legR3, koeff );
	}
}
