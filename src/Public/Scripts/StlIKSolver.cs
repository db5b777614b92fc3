using UnityEngine;
 
/// <summary>
/// Two-bone IK that turns bone1 and bone2 so bone3 reaches target, bending toward kneeTarget.
/// Nothing here calls Solve; LateUpdate is empty.
/// </summary>
public class StlIKSolver : MonoBehaviour {
    public Transform bone1;
    public Transform bone2;
    public Transform bone3;
 
    public Transform target;
    public Transform kneeTarget;
 
    private float bone1Length;                      // bone 1 length
    private float bone2Length;                      // bone 2 length
 
    private Vector3 bone1Axis = Vector3.zero;
    private Vector3 bone2Axis = Vector3.zero;
 
    /// <summary>
    /// Lengths and local bone axes come from the pose at start, so later changes to the chain's
    /// length are not picked up.
    /// </summary>
    void Start() {
        bone1Length = Vector3.Distance(bone1.position, bone2.position);
        bone2Length = Vector3.Distance(bone2.position, bone3.position);
 
        bone1Axis = bone1.InverseTransformDirection((bone2.position - bone1.position).normalized);
        bone2Axis = bone2.InverseTransformDirection((bone3.position - bone2.position).normalized);
    }
    
    void LateUpdate () {
    }
 
    public void Solve () {
        Vector3 targetDelta = target.position - bone1.position;                         // target vector
        float targetDist = targetDelta.magnitude;                                       // distance from target
        Vector3 targetDir = targetDelta.normalized;                                     // target direction
 
        var bone1OriginalDir = bone1.TransformDirection(bone1Axis);                     // original local bone direction
 
        // Law of cosines for the angle at bone1 between the target line and bone1. E.g. both bones
        // 1 long and target 1 away gives cos 0.5, a 60 degree angle.
        float cos = (bone1Length * bone1Length + targetDist * targetDist - bone2Length * bone2Length) / (2 * bone1Length * targetDist);
 
        if (cos > 0.9999f) {                                                            // if the target is too far - stretch the chain as it can
            var q1 = Quaternion.FromToRotation(bone1OriginalDir, targetDir.normalized);
            bone1.rotation = q1 * bone1.rotation;
        } else {                                                                        // set proper direction for bone1
            // The clamp keeps the Sqrt argument non-negative when the target is closer than the
            // two lengths allow.
            float projectionDist = Mathf.Max(cos, -1) * bone1Length;                    // projection on target dir, behind the root if the target is too close - fold the chain
            float height = Mathf.Sqrt(bone1Length * bone1Length - projectionDist * projectionDist);
 
            var projection = bone1.position + targetDir * projectionDist;               // projection point on target dir
            var direction = kneeTarget.position - projection;                           // direction to knee target from the projection point
 
            // Removing the targetDir component keeps the elbow offset perpendicular to the target
            // line, so the bend plane passes through kneeTarget.
            var dirNorm = direction - Vector3.Dot(direction, targetDir) * targetDir;    // direction normalized by target dir
            var elbowPoint = projection + dirNorm.normalized * height;                  // point of the elbow
 
            // we need to know the rotation that will transform original bone1 direction to the desired one
            var q1 = Quaternion.FromToRotation(bone1OriginalDir, (elbowPoint - bone1.position).normalized);
            bone1.rotation = q1 * bone1.rotation;
        }
        
        // we need the direction that 2nd bone is pointing to, currently
        var dir = bone2.TransformDirection(bone2Axis);
        
        // bone2's direction is read after bone1 has turned, since bone2 inherits that rotation.
        var q2 = Quaternion.FromToRotation(dir, (target.position - bone2.position).normalized);
        bone2.rotation = q2 * bone2.rotation;
    }   
}
