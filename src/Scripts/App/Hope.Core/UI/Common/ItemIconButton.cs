/*
 * A button that swaps between in-stock and out-of-stock sprites and raises its own parameterless
 * event from the clicked override. Awake only checks that both sprites are assigned.
 */
using System;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Shop
{
    public class ItemIconButton : HopeButton
    {
        [SerializeField]
        private Sprite itemInStock;

        [SerializeField]
        private Sprite itemOutOfStock;

        public event Action ButtonClicked;

        public void SetButtonSprite(bool purchased)
        {
            // purchased true shows the out-of-stock sprite, and false shows the in-stock one.
            image.sprite = purchased ? itemOutOfStock : itemInStock;
        }

        protected override void Awake()
        {
            Debug.Assert(itemInStock != null, "ItemInStock sprite cannot be null");
            Debug.Assert(itemOutOfStock != null, "ItemOutOfStock sprite cannot be null");
        }

        protected override void OnClicked()
        {
            ButtonClicked?.Invoke();
        }
    }
}
