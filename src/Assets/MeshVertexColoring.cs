using UnityEngine;

public class MeshVertexColoring : MonoBehaviour
{
    public Color color1 = Color.white;
    public Color color2 = Color.white;
    public Color colorObod = Color.white;
    public bool bakeLight;
    private Light sun;
    private MeshCollider coll;
    // Use this for initialization
    void Start () 
	{
        // Needs an object tagged "Sun" with a Light on it, or this line throws.
        sun = GameObject.FindGameObjectWithTag("Sun").GetComponent<Light>();
		
		// get the mesh
        Mesh mesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        // make a combined version of our mesh
        // if you have multiple meshes, use CombineInstances
        // for each of them, then assign the result to a new mesh
        Mesh combinedMesh = new Mesh();
        CombineInstance[] ci = new CombineInstance[1];
        ci[0].mesh = mesh;
        ci[0].transform = transform.localToWorldMatrix;
        // Submeshes stay separate and the matrices are not applied, so vertices and normals stay
        // in mesh space; this is why the light step converts normals with TransformDirection.
        combinedMesh.CombineMeshes(ci, false, false);

        // get the colors from the mesh so we
        // can modify them
        Color[] colors = combinedMesh.colors;
        for (int i = 0; i < colors.Length; i++)
        {
            // Read before the colour is overwritten below. Only vertices whose original blue is
            // under 0.1 get light baked.
            bool firstProc = colors[i].b < 0.1f;
            // Red is tested before green, and green before blue, so a vertex with red 0.5 and
            // green 0.5 becomes color1.
            if (colors[i].r > 0.1f)
            {
                colors[i] = color1;
            }
            else if (colors[i].g > 0.1f)
            {
                colors[i] = color2;
            }
            else if (colors[i].b > 0.1f)
            {
                colors[i] = colorObod;
            }
            else
            {
                colors[i] = Color.white;
            }

            if (bakeLight && firstProc)
            {
                // Abs makes back faces as bright as front faces. A normal pointing straight at the
                // sun gives 1, and a perpendicular one gives 0.
                float lightAmount = Mathf.Abs(Vector3.Dot(sun.transform.forward, -transform.TransformDirection(combinedMesh.normals[i])));
                colors[i] *= lightAmount * sun.color;
            }
        }

        // assign the array of colors to the Mesh.
        combinedMesh.colors = colors;

        // assign the new mesh to our SkinnedMeshRenderer
        GetComponent<SkinnedMeshRenderer>().sharedMesh = combinedMesh;
    }

	// AO returns a value between 0 and 1 which 
	// indicates how much ambient light there is 
	// at the given position
	float AO(Vector3 pos, Vector3 norm 
	)
	{
        float unblocked = 0;
        float total = 0;

        // do 1000 raycasts to sample the hemisphere 
        // around the point where we want to calculate
        // the occlusion amount
        for (int i = 0; i < 1000; i++)
        {
            Vector3 dir = Random.onUnitSphere;

            // only count the ray if it faces the right way
            if (Vector3.Dot(norm, dir) < 0)
                // continue means "back to the top of the loop"
                continue;

            // we counted this ray.
            total += 1;
            // Starting 0.01 along the normal keeps the ray from hitting the surface it starts on.
            Ray r = new Ray(pos + norm * 0.01f, dir);
            RaycastHit hit;
            // max distance it 5 metres in this case
            if (coll.Raycast(r, out hit, 5f))
            {
                // the further away it hits, the bigger the value will be
                unblocked += hit.distance / 5;
            }
            else
            {
                // the ray didn't hit anything, so we count this
                // as a whole ray's worth regardless of the angle
                // of the surface
                unblocked += 1;
            }
        }
        // this is like percentage. 0.5 means 50% occluded.
        return Mathf.Pow(unblocked / total,2);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
