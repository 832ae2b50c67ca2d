/*
 * Base for shop entries, holding the shared icon, message and sold-out widgets plus the buy
 * button. Subclasses fill these through the protected setters and use SetItemActive to switch
 * between the buy button and the sold-out panel.
 */
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class BaseShopItem : MonoBehaviour
    {
        [Header("UI Reference")] [SerializeField] [NotNull(IgnorePrefab = true)]
        protected Image itemIcon;

        [SerializeField] [NotNull] protected Text itemMessage;
        [SerializeField] [NotNull] protected Text soldOutMessage;
        [SerializeField] [NotNull] protected GameObject soldOutPanel;

        [SerializeField] protected ShopBuyButton buyButton;
        protected bool isItemActive;
        public Image ItemIcon => itemIcon;

        /// <summary>
        /// Active items show the buy button and hide the sold-out panel, and inactive items do the
        /// reverse. The panel is optional here, but the button is not.
        /// </summary>
        public virtual void SetItemActive(bool isItemActive)
        {
            this.isItemActive = isItemActive;
            buyButton.gameObject.SetActive(isItemActive);
            if (soldOutPanel != null)
            {
                soldOutPanel.SetActive(!isItemActive);
            }
        }

        /// <summary>
        /// Only toggles the button component, so the button stays visible while status is false.
        /// </summary>
        public void EnableBuyButton(bool status)
        {
            buyButton.enabled = status;
        }
        
        protected void SetItemIcon(Sprite sprite)
        {
            Debug.Assert(itemIcon != null, "Item icon not assigned");
            // A null sprite leaves the current icon in place.
            if (sprite != null)
            {
                itemIcon.sprite = sprite;
            }
        }

        protected void SetMessage(string text)
        {
            Debug.Assert(itemMessage != null, "Item message not assigned");
            itemMessage.text = text;
        }

        protected void SetMessageColor(Color color)
        {
            Debug.Assert(itemMessage != null, "color message not assigned");
            itemMessage.color = color;
        }

        protected void SetSoldOutMessage(string text)
        {
            Debug.Assert(soldOutMessage != null, "SoldOutMessage not assigned");
            soldOutMessage.text = text;
        }
    }
}
