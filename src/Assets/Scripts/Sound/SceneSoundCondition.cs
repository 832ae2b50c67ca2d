/*
 * Picks music or ambience configs by battle arena. A config matches only while MainGameplayManager
 * reports a battle in progress and its current PVP scene equals the config's scene. The player
 * controller plays no part, so BattleSoundManager can pass null.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using static TaltaTix.Hope.UserAuthentication.PVPRank;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/SceneSoundCondition")]
    public class SceneSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private SceneSoundConditionConfig[] soundConfigs = null;

        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            return GetMatchedConfig(playerController, soundConfigs);
        }
    }

    [System.Serializable]
    public class SceneSoundConditionConfig : BaseSoundConditionConfig
    {
        [SerializeField]
        private PVPScene scene;

        public PVPScene Scene
        {
            get
            {
                return scene;
            }
        }

        public override bool IsMatched(PlayerController playerController)
        {
            return MonoSingleton<MainGameplayManager>.Instance.IsInBattle && MonoSingleton<MainGameplayManager>.Instance.PVPScene == scene;
        }
    }
}
