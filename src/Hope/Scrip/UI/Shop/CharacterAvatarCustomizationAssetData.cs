/*
 * Plain value type holding five settable strings for gender, eye color, skin color, hair color and
 * face preset assets.
 */
namespace TaltaTix.Hope.UI.Shop
{
    public struct CharacterAvatarCustomizationAssetData
    {
        public string GenderAsset { get; set; }
        public string EyeColorAsset { get; set; }
        public string SkinColorAsset { get; set; }
        public string HairColorAsset { get; set; }
        public string FacePresetAsset { get; set; }
    }
}
