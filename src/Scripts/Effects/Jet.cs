using UnityEngine;

//пламя нитро: частицы из сопла по его forward и звук, пока активно
public class Jet : MonoBehaviour {

	public float					soundVolume = 1;	//громкость звука нитро
	public float					flameSpeed = 10;	//скорость пламени из сопла
	[HideInInspector]
	public Rigidbody				target;				//тело, скорость которого уносит пламя (у соперников нет)
	[HideInInspector]
	public bool						isActive;

	private ParticleEmitter			flame;
	private Color					color = Color.white;
	private int						detail = 3;			//частиц на 1/10 секунды
	private float					emitTimer;

	void Awake (){
		flame = GetComponent <ParticleEmitter>();
	}

	void Update (){
		if (!isActive || detail < 1)
			return;
		emitTimer -= Time.deltaTime;
		while (emitTimer < 0){
			emitTimer += 0.1f / detail;
			Vector3 vel = transform.forward * flameSpeed * Random.Range (0.75f, 1.0f);
			if (target)
				vel += target.velocity;
			flame.Emit (transform.position, vel, Random.Range (0.3f, 0.6f), Random.Range (0.1f, 0.2f), color, Random.value * 360, 0);
		}
	}

	public void SetColor (Color _color){
		color = _color;
	}

	public void SetDetailLevel (int level){
		detail = level;
	}

	public void Activate (){
		isActive = true;
		emitTimer = 0;
		audio.volume = soundVolume;
		audio.loop = true;
		audio.Play ();
	}

	public void Deactivate (){
		isActive = false;
		audio.Stop ();
	}
}
