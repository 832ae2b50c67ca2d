/*
 * Spins the object every frame about one local axis picked in the inspector, at Speed degrees per
 * second.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimRotatorSelectiveAxis : MonoBehaviour {
    public float Speed;
    public axis AnimAxis;
    public enum axis
    {
        right,
        up,
        forward
    }

	/// <summary>
	/// Holds an entry for each of the three enum values, so Update can look up AnimAxis directly.
	/// </summary>
	public Dictionary<axis, Vector3> axisDic = new Dictionary<axis, Vector3>()
    {
        {axis.right, Vector3.right},
        {axis.forward,Vector3.forward},
        {axis.up, Vector3.up}
    };

	private void Update()
	{
        transform.Rotate(axisDic[AnimAxis] * Time.deltaTime * Speed);
    }
}
