/*
 * Holds references to an avatar model's eye, skin and hair renderers and its hair parent
 * transform.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterShopAvatar : MonoBehaviour
    {
        public SkinnedMeshRenderer eyes;
        public SkinnedMeshRenderer skin;
        public SkinnedMeshRenderer hair;
        public Transform hairParent;
    }
}
