/*
 * Scrolls the shared material's main texture sideways by elapsed time times speed.
 */
using UnityEngine;

public class Wind : MonoBehaviour {

    public float					speed = 1;

	void Start () {
	
	}
	
	void Update () {
        renderer.sharedMaterial.SetTextureOffset ("_MainTex", new Vector2 (Time.time * speed, 0));
	}
}
