/*
 * Describes one PvP rank read from JSON. It holds the rating the rank requires, its win reward,
 * its card donation and request limits, the arena scene it belongs to with that scene's text, and
 * the asset names for its images. The getters build asset paths from two folder constants and two
 * format strings, then load sprites through the ResourceManager singleton. Most paths come from a
 * sprite name in the JSON. The aura path is instead named after the Scene enum value, so every
 * scene needs a matching aura asset.
 */
using Newtonsoft.Json;
using UnityEngine;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class PVPRank
    {
        //Data
        [JsonProperty("pvp_rank")]                       public int Rank { get; private set; }
        [JsonProperty("pvp_rank_name")]                  public string RankName { get; private set; }
        [JsonProperty("pvp_rating_require")]             public int PVPRatingRequire { get; private set; }
        [JsonProperty("pvp_rank_sprite")]                public string PVPRankSpriteName { get; private set; }
        [JsonProperty("pvp_rank_flag_sprite")]           public string PVPRankFlagSpriteName { get; private set; }
        [JsonProperty("soft_currency_win_reward")]       public int SoftCurrencyWinReward { get; private set; }
        [JsonProperty("daily_card_donation_limit")]      public int DailyCardDonationLimit { get; private set; }
        [JsonProperty("common_card_request_limit")]      public int CommonCardRequestLimit { get; private set; }
        [JsonProperty("uncommon_card_request_limit")]    public int UncommonCardRequestLimit { get; private set; }
        [JsonProperty("rare_card_request_limit")]        public int RareCardRequestLimit { get; private set; }
        [JsonProperty("legendary_card_request_limit")]   public int LegendaryCardRequestLimit { get; private set; }
        [JsonProperty("scene")]                          public PVPScene Scene { get; private set; }
        [JsonProperty("scene_name")]                     public string SceneName { get; private set; }
        [JsonProperty("scene_year")]                    public string SceneYear { get; private set; }
        [JsonProperty("scene_story")]                    public string SceneStory { get; private set; }
        [JsonProperty("scene_icon_sprite")]              public string SceneIconSpriteName { get; private set; }
        [JsonProperty("scene_current_sprite")]           public string SceneCurrentSpriteName { get; private set; }
        [JsonProperty("scene_info_sprite")]              public string SceneInfoSpriteName { get; private set; }
        [JsonProperty("rank_up_cutscene")]               public string RankUpCutscene { get; private set; }

        public const string spriteIconPath = "AssetBundles/UI/Common/RankIcons/";
        public const string spriteInfoPath = "AssetBundles/UI/Common/RankInfo/";
        /// <summary>
        /// In these format strings, string.Format fills {0}. The disable path takes
        /// PVPRankSpriteName, and the aura path takes the scene name. For example, Talon gives
        /// AssetBundles/UI/Common/RankIcons/TalonAura.
        /// </summary>
        public const string spriteIconDisablePath = "AssetBundles/UI/Common/RankIcons/{0}disable";
        public const string spriteIconAuraPath = "AssetBundles/UI/Common/RankIcons/{0}Aura";

        public Sprite GetRankSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(spriteIconPath + PVPRankSpriteName);
        }

        public Sprite GetRankDisableSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(string.Format(spriteIconDisablePath, PVPRankSpriteName));
        }

        public Sprite GetIconRankAuraSprite()
        {
            // Scene.ToString() gives the enum member's name, such as "Random" for 999. For a
            // number with no matching member it gives the digits instead.
            return ResourceManager.Instance.LoadAsset<Sprite>(string.Format(spriteIconAuraPath, Scene.ToString()));
        }

        public Sprite GetRankFlagSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(spriteIconPath + PVPRankFlagSpriteName);
        }

        public Sprite GetSceneInfoSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(spriteIconPath + SceneInfoSpriteName);
        }

        /// <summary>
        /// The scene icon and current-scene sprites load from the RankInfo folder, while the other
        /// getters use RankIcons.
        /// </summary>
        public Sprite GetSceneIconSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(spriteInfoPath + SceneIconSpriteName);
        }

        public Sprite GetSceneCurrentSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(spriteInfoPath + SceneCurrentSpriteName);
        }
        
        /// <summary>
        /// The members from Valiant to Cyber take consecutive values starting at 0. Random is fixed
        /// at 999, outside that run.
        /// </summary>
        public enum PVPScene
        {
            Valiant,
            Dawnguard,
            Horksbane,
            Talon,
            Ethereal,
            Cyber,
            Random = 999
        }
    }
}
