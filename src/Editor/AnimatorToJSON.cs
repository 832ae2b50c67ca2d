/*
 * Holds an animator controller asset assigned in the inspector.
 */
using UnityEngine;
using Newtonsoft.Json;

public class AnimatorToJSON : MonoBehaviour
{
    public RuntimeAnimatorController animator;
}
