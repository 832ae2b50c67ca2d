/*
 * An editor-created asset that holds settings for the card aura look. It has no logic, only
 * fields, and the inspector keeps the three FX sliders between 0 and 1. Other fields hold tint,
 * textures, distortion tiling and panning, a shiny color and glitter values.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.CardManagement
{
    [CreateAssetMenu(fileName = "CardUIAuraConfig", menuName = "HOPE/CardUIAuraConfig")]
    public class CardUIAuraConfig : ScriptableObject
    {
        public bool             ColorMode;
        public Color            ColorTint;
        public Texture2D        LUTTexture;
        public Texture2D        DistortionTexture;
        public Vector2          DistortionTextureTiling;
        public Vector4          DistortionPanner;

        [Space(10)]
        [Range(0, 1)] public float FXDriver;
        [Range(0, 1)] public float FXAmount;
        [Range(0, 1)] public float FXOpacity;

        [Space(10)]
        [Header("Card Image properties")]
        public Color ShinyColor;

        public int GlitterAmout;
        public Color GlitterColor;
        public float GlitterTilling;
    }
}
