/*
 * Declares an empty scene-level singleton built on MonoSingleton.
 */
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.DeepLink
{
    public class DeepLinkManager : MonoSingleton<DeepLinkManager>
    {
    }
}
