/*
 * Wobbles the object by turning it each frame at a rate that swings as a sine wave per axis:
 * SinSpeed sets each axis's frequency and SinAmp its peak rate in degrees per second.
 */
using UnityEngine;

public class AnimSineRotator : MonoBehaviour
{
    public Vector3 SinSpeed = new Vector3(0, 0, 0);
    public Vector3 SinAmp = new Vector3(0, 0, 0);
	
	private void Update ()
    {
        Vector3 sin = new Vector3(Mathf.Sin(Time.time * SinSpeed.x),
                                    Mathf.Sin(Time.time * SinSpeed.y),
                                    Mathf.Sin(Time.time * SinSpeed.z));
        transform.Rotate(Time.deltaTime * Vector3.Scale(sin, SinAmp));
	}
}
