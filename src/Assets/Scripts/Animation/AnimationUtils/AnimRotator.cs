/*
 * Spins the object about its own local x axis every frame, at Speed degrees per second.
 */
using UnityEngine;

public class AnimRotator : MonoBehaviour
{
    public float Speed;

    private void Update()
    {
        transform.Rotate(Vector3.right * Time.deltaTime * Speed);
    }
}
