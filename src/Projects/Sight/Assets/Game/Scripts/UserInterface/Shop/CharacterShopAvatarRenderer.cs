/*
 * Shows a customizable character in a render-to-texture view. SetAppearance instantiates the face
 * preset prefab under the render environment only on the first call or when the preset changes;
 * otherwise it reuses the existing model. In both cases it then reloads the eye, skin and hair
 * materials from resource paths built from the appearance data.
 */
using UnityEngine;
using TaltaTix.UI;
using TaltaTix.Utilities;
using TaltaTix.ResourceMamanagement;

namespace TaltaTix.Hope.UI.Shop
{
    public class CharacterShopAvatarRenderer : RenderToTextureRenderer
    {
        public bool IsInitialize { get; private set; }
        [SerializeField] private TextureRendererRotator textureRendererRotatable;

        private GameObject avatarGO;
        private CharacterShopAvatar avatar;
        
        /// <summary>
        /// The last applied appearance. It stays null until the first SetAppearance call, which
        /// forces the first model to be created.
        /// </summary>
        private CharacterAvatarCustomizationAssetData? data;
        
        public override void Init()
        {
            base.Init();
            IsInitialize = true;
        }

        public void SetAppearance(CharacterAvatarCustomizationAssetData avatarData)
        {
            string BaseCharacterCustomizationResourcePath = "AssetBundles/CharacterCustomization/CharacterCustomization/";

            if (!data.HasValue || data.Value.FacePresetAsset != avatarData.FacePresetAsset)
            {
                Destroy(avatarGO);
                avatarGO = Instantiate(ResourceManager.Instance.LoadAsset<GameObject>(BaseCharacterCustomizationResourcePath + avatarData.FacePresetAsset));
                // Parenting under the base renderer's RenderEnvironment places the model in that
                // environment.
                avatarGO.transform.parent = RenderEnvironment.transform;
                avatar = avatarGO.GetComponent<CharacterShopAvatar>();
                if (textureRendererRotatable != null)
                {
                    textureRendererRotatable.Init(avatarGO);
                }
            }
            
            data = avatarData;
            
            // Skin and hair materials are gender specific: a gender asset 'G' with skin asset 'S'
            // loads '.../CharacterCustomization/G_S'. Eye materials take no prefix.
            string genderPostfix =  avatarData.GenderAsset + "_";
            avatar.eyes.material = ResourceManager.Instance.LoadAsset<Material>(BaseCharacterCustomizationResourcePath + avatarData.EyeColorAsset);
            avatar.skin.material = ResourceManager.Instance.LoadAsset<Material>(BaseCharacterCustomizationResourcePath + genderPostfix + avatarData.SkinColorAsset);
            avatar.hair.material = ResourceManager.Instance.LoadAsset<Material>(BaseCharacterCustomizationResourcePath + genderPostfix + avatarData.HairColorAsset);
        }
    }
}
