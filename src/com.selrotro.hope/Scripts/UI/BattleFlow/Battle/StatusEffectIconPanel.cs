/*
 * Keeps at most one pooled icon per status effect type under this transform. ShowIcon first
 * returns any existing icon for that type, then rents a new one and keeps it only if its Show call
 * succeeds; otherwise the new icon goes straight back to the pool. HideIcon only asks the icon to
 * hide. The icon's Hidden event later removes the icon from the map and returns it to the pool
 * through OnHidden. Awake must run before any other call, since it creates the dictionary.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
    public class StatusEffectIconPanel : MonoBehaviour
    {

        private Dictionary<StatusEffectType, StatusEffectIcon> icons;

        private void Awake()
        {
            icons = new Dictionary<StatusEffectType, StatusEffectIcon>();
        }

        public void ShowIcon(StatusEffectType statusEffect)
        {
            if(icons.ContainsKey(statusEffect))
            {
                ReturnIcon(icons[statusEffect]);
                icons.Remove(statusEffect);
            }

            var iconPool = PoolManager.Instance.RentObject("StatusEffectIcon", transform).GetComponent<StatusEffectIcon>();
            var isShown = iconPool.Show(statusEffect);
            if (isShown)
            {
                iconPool.Hidden += OnHidden;
                // The icon is keyed by its own StatusEffect value rather than by the argument.
                icons.Add(iconPool.StatusEffect, iconPool);
            }
            else
            {
                PoolManager.Instance.ReturnObject(iconPool);
            }
        }

        public void HideIcon(StatusEffectType statusEffect)
        {
            if (icons.ContainsKey(statusEffect))
            {
                var icon = icons[statusEffect];
                icon.Hide();
            }
        }

        public void Clear()
        {
            foreach(var icon in icons)
            {
                ReturnIcon(icon.Value);
            }
            // Each handler has already been removed in ReturnIcon, so no Hidden callback can reach
            // this map after it is cleared.
            icons.Clear();
        }

        private void OnHidden(StatusEffectIcon icon)
        {
            icons.Remove(icon.StatusEffect);
            ReturnIcon(icon);
        }

        private void ReturnIcon(StatusEffectIcon icon)
        {
            // Unsubscribing before the return stops a pooled icon, once reused elsewhere, from
            // calling back into this panel.
            icon.Hidden -= OnHidden;
            PoolManager.Instance.ReturnObject(icon);
        }
    }
}
