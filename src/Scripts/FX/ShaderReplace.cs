/*
 * While enabled, the camera on this object renders with ShaderToReplace, matched by the "Replace"
 * shader tag; disabling resets it.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ShaderReplace : MonoBehaviour
{
    public Shader ShaderToReplace;

    private void OnEnable()
    {
        gameObject.GetComponent<Camera>().SetReplacementShader(ShaderToReplace, "Replace");
    }

    private void OnDisable()
    {
        gameObject.GetComponent<Camera>().ResetReplacementShader();
    }
}
