/*
 * After a crash enables it, plays a hit sound at the first contact and emits five pieces there.
 * This happens only at minSpeed or faster, at most once per 0.1 s. Volume is speed / 20 clamped,
 * so 10 m/s plays at half.
 */
using UnityEngine;

//удары разбитого байка: звук и осколки; включается после краша
public class CollEffects : MonoBehaviour {

	public AudioClip				hitSound;
	public float					minSpeed = 3;		//скорость, с которой удар слышен
	private ParticleManager			partsManager;
	private float					cooldown;

	void Awake (){
		partsManager = transform.parent.GetComponent <ParticleManager>();
		enabled = false;
	}

	void Update (){
		cooldown -= Time.deltaTime;
	}

	void OnCollisionEnter (Collision coll){
		float speed = rigidbody.velocity.magnitude;
		if (!enabled || cooldown > 0 || speed < minSpeed)
			return;
		cooldown = 0.1f;
		Vector3 point = coll.contacts [0].point;
		Global.PlaySoundAtPoint (hitSound, point, Mathf.Clamp01 (speed / 20));
		for (int i = 0; i < 5; i++)
			partsManager.EmitPiece (point, coll.contacts [0].normal * Random.Range (2.0f, 6.0f) + rigidbody.velocity * 0.5f);
	}
}
