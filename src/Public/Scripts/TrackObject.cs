using UnityEngine;

public class TrackObject : MonoBehaviour {

	public float					length = 10;	//длина куска трассы по x
}
