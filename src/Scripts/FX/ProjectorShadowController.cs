/*
 * Each frame, places a camera and a projector at a fixed offset from a target object and turns
 * both to face it, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProjectorShadowController : MonoBehaviour
{
    public Vector3 CameraOffset;
    public Camera ProjectorCamera;
    public Projector Proj;
    public Transform LookAtObj;

    void Update()
    {
        var pos = LookAtObj.position + CameraOffset;
        // While the target object itself is inactive, both keep their last placement and aim.
        if (!LookAtObj.gameObject.activeSelf) { return;}
        ProjectorCamera.transform.position = pos;
        Proj.transform.position = pos;
        ProjectorCamera.transform.LookAt(LookAtObj);
        Proj.transform.LookAt(LookAtObj);
    }
}
