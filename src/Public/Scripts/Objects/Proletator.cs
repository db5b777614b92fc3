/*
 * Spawns the object at a random point inside a box with random scale, speed and texture, slides it
 * along negative X, and respawns it by calling Start again once it passes the mirror of its start
 * X.
 */
using UnityEngine;

public class Proletator : MonoBehaviour {

    public Vector3				startPosMin;
    public Vector3				startPosMax;
    public float				speedMin;
    public float				speedMax;
    public Texture[]			textures;
    public float				scaleMin;
    public float				scaleMax;
    private Vector3				start;
    private float				speed;

    void Start () {
        start = new Vector3 (Random.Range (startPosMin.x, startPosMax.x), 
                             Random.Range (startPosMin.y, startPosMax.y), 
                             Random.Range (startPosMin.z, startPosMax.z));
        transform.position = start;
        transform.localScale = Vector3.one * Random.Range (scaleMin, scaleMax);
        speed = Random.Range (speedMin, speedMax);

        Material[] mats = renderer.materials;
        // Needs at least three materials and a non-empty textures array; slots 1 and 2 get the
        // same randomly picked texture.
        mats [1].mainTexture = textures [Random.Range (0, textures.Length)];
        mats [2].mainTexture = mats [1].mainTexture;
        renderer.materials = mats;
    }
    
	
	void Update () {
        transform.position += - Vector3.right * speed * Time.deltaTime;
        if (transform.position.x < - start.x){
            Start ();
        }
	}
}
