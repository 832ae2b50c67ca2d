/*
 * Clickable button that raises OnButtonClicked on click; the loot box dialog subscribes to it to
 * open the info dialog.
 */
using System;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.LootBox
{
    public class LootBoxInfoButton : HopeButton
    {
        public event Action OnButtonClicked; 

        protected override void OnClicked()
        {
            if (OnButtonClicked != null)
            {
                OnButtonClicked();
            }
        }
    }
}
