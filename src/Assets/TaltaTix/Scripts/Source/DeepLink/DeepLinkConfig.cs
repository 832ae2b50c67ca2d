/*
 * Declares an empty ScriptableObject asset that can be created from the editor's asset menu.
 */
using UnityEngine;

namespace TaltaTix.DeepLink
{
    [CreateAssetMenu(menuName = "TaltaTix/Generics/Deep Link Config")]
    public class DeepLinkConfig : ScriptableObject
    {
    }
}
