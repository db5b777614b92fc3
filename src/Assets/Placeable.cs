using UnityEngine;

/// <summary>
/// Placement settings only. This class has no behaviour of its own.
/// </summary>
public class Placeable : MonoBehaviour 
{
	public bool useInRoad = false;
	public bool isBillboard = false;
	public bool useSurfaceNormal = false;
	public bool useInBack = true;
	public bool shiftForward = true;
	public float density = 1.0f;
	public float minScale = 0.8f;
	public float maxScale = 1.2f;
	public Vector3 offset = Vector3.zero;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
