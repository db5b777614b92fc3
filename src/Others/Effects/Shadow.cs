/*
 * Each frame, casts a ray straight down from the caster onto layer 11 and lays this object flat on
 * the hit surface. It is hidden when nothing is hit within 3 units.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {
    public Transform caster;

    float baseDist;

    MeshRenderer mesh;
	void Start () 
    {
        mesh = GetComponent<MeshRenderer>();
        
        baseDist = Vector3.Distance( transform.position, caster.position);
	}
	
	void Update () 
    {
        
        renderer.enabled = false;
        RaycastHit hit;
        int layerMask = 1 << 11;
        if (Physics.Raycast(caster.position, -Vector3.up, out hit, 3, layerMask))
        {
            transform.position = hit.point + hit.normal * 0.03f;
            transform.up = Vector3.forward;
            transform.forward = hit.normal;
            renderer.enabled = true;
            // At the start distance the scale is 2; each 3 extra units of drop removes 1, e.g. 1.5
            // units farther gives 1.5.
            float scale = 2- (hit.distance - baseDist) / 3;
            transform.localScale = Vector3.one * scale;
        }
	}
}
