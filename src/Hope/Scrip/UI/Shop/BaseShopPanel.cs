/*
 * Abstract base for shop tabs. ShopDialog hands itself in through SetDialog, and subclasses then
 * use the stored dialog while reporting their type and title and handling selection.
 */
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Shop
{
    public abstract class BaseShopPanel : MonoBehaviour
    {
        protected ShopDialog shopDialog;

        public abstract void Select();
        public abstract ShopPanelType GetPanelType();
        public abstract string GetTitle();
        public virtual void SetDialog(ShopDialog shopDialog)
        {
            this.shopDialog = shopDialog;
        }

        public virtual void OnDeselect()
        {
            
        }

        /// <summary>
        /// Plays the matching spend sound for soft or hard currency; any other currency ID plays
        /// nothing.
        /// </summary>
        protected void PlaySpendCurrencySound(CurrencyID currencyID)
        {
            if (currencyID == CurrencyID.SoftCurrency)
            {
                Singleton<SoundManager>.Instance.Play(SoundIDs.SpendSoftCurrency.Path);
            }

            if (currencyID == CurrencyID.HardCurrency)
            {
                Singleton<SoundManager>.Instance.Play(SoundIDs.SpendHardCurrency.Path);
            }
        }
    }
}
