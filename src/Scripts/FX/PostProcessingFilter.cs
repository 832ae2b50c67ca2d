/*
 * Blits each rendered camera image through FilterMat, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessingFilter : MonoBehaviour {
    public Material FilterMat;

    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, FilterMat);
    }
}
