/*
 * Spins the object around its local axis at speed degrees per second, optionally starting from a
 * random angle.
 */
using UnityEngine;

public class Rotation : MonoBehaviour 
{
    public Vector3 axis;
    public float speed;
    public bool rndStart;

    void Start()
    {
        if (rndStart)
            transform.RotateAroundLocal(axis, Random.value * 360);
    }
	void Update () 
    {
        transform.RotateAroundLocal(axis, -speed * Time.deltaTime);
	}
}
