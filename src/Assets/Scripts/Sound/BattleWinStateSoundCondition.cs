/*
 * Picks battle-result sound configs by comparing each config's win state with the win state of the
 * current battle result held by MainGameplayManager. The result is read on every call, and the
 * player controller plays no part in the match.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Sound
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/Sound/BattleWinStateSoundCondition")]
    public class BattleWinStateSoundCondition : BaseSoundCondition
    {
        [SerializeField]
        private BattleWinStateSoundConditionConfig[] soundConfigs = null;

        public override BaseSoundConditionConfig GetMatchedConfig(PlayerController playerController)
        {
            return GetMatchedConfig(playerController, soundConfigs);
        }
    }

    [System.Serializable]
    public class BattleWinStateSoundConditionConfig : BaseSoundConditionConfig
    {
        [SerializeField]
        private BattleWinState winState;

        public override bool IsMatched(PlayerController playerController)
        {
            return winState == MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.GetBattleResult().WinState;
        }
    }
}
