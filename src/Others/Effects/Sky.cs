/*
 * Makes this object follow the main camera in x with a fixed offset, and in y with the gap
 * captured when the camera is first found; z stays unchanged.
 */
using UnityEngine;

public class Sky : MonoBehaviour 
{
    public float offsetX;
    Transform cam;
    float yPos;
	void Start () 
    {
        
	}

	void Update () 
    {
        if (!cam)
        {
            GameObject camGO = GameObject.FindGameObjectWithTag("MainCamera");
            if (camGO)
            {
                cam = camGO.transform;
                yPos = -cam.position.y + transform.position.y;
            }
        }
        else
        transform.position = new Vector3(cam.position.x + offsetX, cam.position.y + yPos, transform.position.z);
	}
}
