/*
 * Tab toggle that forwards its own selection to the owning ShopDialog, ignoring deselection and
 * the re-selection the dialog forces after a vetoed tab change; Init must run before the first
 * selection.
 */
using UnityEngine;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopTabToggle : TAToggle
    {
        [SerializeField] private ShopPanelType type;

        private ShopDialog dialog;
        private BaseShopPanel panel;

        public ShopPanelType Type
        {
            get
            {
                return type;
            }
        }

        protected override void Awake()
        {
            onValueChanged.AddListener(OnValueChanged);
        }

        public void Init(ShopDialog shopDialog)
        {
            dialog = shopDialog;
        }

        private void OnValueChanged(bool isSelected)
        {
            if (isSelected && !dialog.IsForceChangeTab)
            {
                dialog.OnSelected(type);
            }
        }
    }
}
