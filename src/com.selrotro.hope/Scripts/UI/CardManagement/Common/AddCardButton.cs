/*
 * Button that, when clicked, asks its Inspector-linked CardInfoDialog to display the card equip
 * dialog.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.UI.CardManagement;
using UnityEngine;

using UnityEngine.SceneManagement;

namespace TaltaTix.UI.CardManagement
{
    public class AddCardButton : HopeButton
    {
        [SerializeField] private CardInfoDialog cardInfoDialog;

        protected override void OnClicked()
        {
            cardInfoDialog.DisplayCardEquipDialog();
        }
    }
}
