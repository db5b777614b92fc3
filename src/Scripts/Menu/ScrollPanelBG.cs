/*
 * Copies the panel's local Y each LateUpdate so this background follows its scrolling, keeping its
 * own X and Z.
 */
using UnityEngine;

public class ScrollPanelBG : MonoBehaviour {

    public Transform				panel;

	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate () {
	    if (transform.localPosition.y != panel.localPosition.y){
            transform.localPosition = new Vector3 (transform.localPosition.x, 
                panel.localPosition.y, transform.localPosition.z);
        }
	}
}
