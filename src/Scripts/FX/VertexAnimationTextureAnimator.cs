using UnityEngine;
public class VertexAnimationTextureAnimator : MonoBehaviour
{
    public float Driver;
    private MeshRenderer meshRenderer;
    private static readonly int driver = Shader.PropertyToID("_Driver");
    // Start is called before the first frame update
    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Using .material gives this renderer its own material copy, so other objects are
        // unaffected.
        meshRenderer.material.SetFloat(driver, Driver);
    }
}
