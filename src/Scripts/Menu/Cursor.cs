/*
 * Hides the system cursor and moves this object to the mouse position as 0 to 1 screen fractions,
 * keeping its Z.
 */
using UnityEngine;

public class Cursor : MonoBehaviour {
    private float z;

    void Start (){
        Screen.showCursor = false;
        z = transform.position.z;
    }

    void Update () {
        float xPos = Input.mousePosition.x / Screen.width;
        float yPos = Input.mousePosition.y / Screen.height;
        transform.position = new Vector3 (xPos, yPos, z);
    }
}
