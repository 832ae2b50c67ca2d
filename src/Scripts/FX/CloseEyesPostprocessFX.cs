using UnityEngine;
/// <summary>
/// Drv is pushed to the filter material every frame.
/// </summary>
public class CloseEyesPostprocessFX : PostProcessingFilter
{
    public float Drv;

    private static readonly int driver = Shader.PropertyToID("_Driver");
    
    // Start is called before the first frame update
    void Start()
    {
        // Starts at zero each play session, so the effect begins unapplied.
        Drv = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Sent every frame so an animated Drv reaches the filter shader.
        FilterMat.SetFloat(driver, Drv);
    }
}
