/*
 * Follows a target from the side, flies between fixed poses and shakes. Each LateUpdate first
 * smooths the three offsets. A flight started by FlyTo then takes precedence over following.
 * Following turns toward angles and damps camPos toward the target plus the offsets. Last, shake
 * decays and is added to the transform only, so camPos stays shake-free.
 */
using UnityEngine;

//камера: следит за целью сбоку, перелетает между точками меню, трясётся
public class CameraControl : MonoBehaviour {

	public float					distShift = -8;		//отдаление от цели вдоль взгляда
	public float					vertShift = 2;		//подъём точки взгляда над целью
	public float					horShift = 0;		//сдвиг точки взгляда вперёд по трассе
	public Vector3					angles = new Vector3 (10, 0, 0);	//углы камеры
	public float					smoothPos = 0.1f;	//время сглаживания позиции
	public float					smoothDist = 0.5f;	//сдвигов
	public float					smoothRot = 0.5f;	//поворота
	[HideInInspector]
	public Vector3					camPos;				//сглаженная позиция камеры без тряски

	private Transform				target;
	private Vector3					posSpeed;
	private Vector3					shift;				//сглаженные (horShift, vertShift, distShift)
	private Vector3					shiftSpeed;
	private Quaternion				rot;
	private float					shake;
	private float					flyTimer = -1;
	private float					flyTime;
	private Vector3					flyFromPos;
	private Vector3					flyToPos;
	private Quaternion				flyFromRot;
	private Quaternion				flyToRot;

	void Awake (){
		camPos = transform.position;
		rot = transform.rotation;
		shift = new Vector3 (horShift, vertShift, distShift);
	}

	void LateUpdate (){
		shift = Vector3.SmoothDamp (shift, new Vector3 (horShift, vertShift, distShift), ref shiftSpeed, smoothDist);
		if (flyTimer >= 0){
			//перелёт
			flyTimer += Time.deltaTime;
			// A time of zero or less finishes the flight in one frame; the next line eases k by
			// smoothstep, so k = 0.25 becomes 0.15625 and k = 0.5 stays 0.5.
			float k = flyTime > 0 ? Mathf.Clamp01 (flyTimer / flyTime) : 1;
			k = k * k * (3 - 2 * k);
			camPos = Vector3.Lerp (flyFromPos, flyToPos, k);
			rot = Quaternion.Slerp (flyFromRot, flyToRot, k);
			// Zeroed so following after a flight starts damping from rest instead of from a stale
			// speed.
			posSpeed = Vector3.zero;
			if (k >= 1)
				flyTimer = -1;
		}
		else if (target){
			rot = Quaternion.Slerp (rot, Quaternion.Euler (angles), Mathf.Clamp01 (Time.deltaTime / smoothRot));
			Vector3 look = target.position + new Vector3 (shift.x, shift.y, 0);
			// shift.z is negative (distShift -8), so rot * (0, 0, -8) places the camera 8 units
			// back along its view direction.
			camPos = Vector3.SmoothDamp (camPos, look + rot * new Vector3 (0, 0, shift.z), ref posSpeed, smoothPos);
		}
		// Decays at one unit per second: a BigShake of 0.4 is gone after 0.4 s, and the Max in
		// each shake method never shortens a stronger shake already running.
		shake = Mathf.MoveTowards (shake, 0, Time.deltaTime);
		transform.position = camPos + Random.onUnitSphere * shake;
		transform.rotation = rot;
	}

	//null - камера остаётся на месте
	public void SetTarget (Transform _target, MotoControl moto){
		target = _target;
	}

	public void FlyTo (Vector3 pos, Vector3 _angles, float time){
		// Starts from the transform, not camPos, so any shake offset present at that moment
		// becomes part of the flight's start.
		flyFromPos = transform.position;
		flyFromRot = transform.rotation;
		flyToPos = pos;
		flyToRot = Quaternion.Euler (_angles);
		flyTime = time;
		flyTimer = 0;
	}

	public void MicroShake (){
		shake = Mathf.Max (shake, 0.03f);
	}

	public void SmallShake (){
		shake = Mathf.Max (shake, 0.1f);
	}

	public void BigShake (){
		shake = Mathf.Max (shake, 0.4f);
	}
}
