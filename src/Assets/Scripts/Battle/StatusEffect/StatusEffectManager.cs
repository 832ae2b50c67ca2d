/*
 * Warms up the pooled icons used to show status effects. Preload makes sure the icon pool exists,
 * empties it, then rents one icon for each of twelve listed effect types, lets it preload that
 * effect and hands it straight back. DeletePool tears the pool down again.
 */
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace Battle
{
    public class StatusEffectManager : MonoSingleton<StatusEffectManager>
    {
        /// <summary>
        /// Pool key shared with any code that rents status icons from the PoolManager.
        /// </summary>
        public const string iconPoolName = "StatusEffectIcon";

        [SerializeField] StatusEffectIcon iconPrefab = null;
        [SerializeField] PoolOptions poolOption = default;

        public void Preload()
        {
            // The pool has to exist before ClearPool and RentObject below address it by name.
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(iconPoolName, iconPrefab, poolOption);

            MonoSingleton<PoolManager>.Instance.ClearPool(iconPoolName);

            // Only these twelve effect types are warmed up; other values of StatusEffectType are
            // not preloaded here.
            var list = new StatusEffectType[]
            {
                StatusEffectType.Curse,
                StatusEffectType.IncreaseMaxHP,
                StatusEffectType.IncreaseDefense,
                StatusEffectType.IncreaseAttack,
                StatusEffectType.Heal,
                StatusEffectType.StaminaRegen,
                StatusEffectType.Unstoppable,
                StatusEffectType.DodgeIncrease,
                StatusEffectType.Stun,
                StatusEffectType.DecreaseMaxHP,
                StatusEffectType.DecreaseDefense,
                StatusEffectType.DecreaseAttack
            };

            for (int i = 0; i < list.Length; ++i)
            {
                PreloadIcon(list[i]);
            }
        }

        public void DeletePool()
        {
            // Checks HasInstance first so Instance is not touched when no PoolManager exists, and
            // only destroys a pool that is present.
            if (MonoSingleton<PoolManager>.HasInstance && MonoSingleton<PoolManager>.Instance.IsPoolExist(iconPoolName))
            {
                MonoSingleton<PoolManager>.Instance.DestroyPool(iconPoolName);
            }
        }

        /// <summary>
        /// Each icon is returned as soon as it has preloaded its effect, so no icon stays rented
        /// after Preload finishes.
        /// </summary>
        private void PreloadIcon(StatusEffectType statusEffect)
        {
            var obj = MonoSingleton<PoolManager>.Instance.RentObject(iconPoolName, null);
            // If the pool hands back nothing, this effect type is skipped without any error.
            if (obj != null)
            {
                obj.GetComponent<StatusEffectIcon>().Preload(statusEffect);
                MonoSingleton<PoolManager>.Instance.ReturnObject(obj);
            }
        }
    }
}
