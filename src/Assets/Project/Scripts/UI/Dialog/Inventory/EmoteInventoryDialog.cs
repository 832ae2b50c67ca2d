// The emote inventory: the player's emotes in rows of icons (EmoteInventoryRow) in a pooled vertical list;
// each icon sets its emote active or inactive and opens its preview.
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.Emote;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Inventory
{
    public class EmoteInventoryDialog : BaseDialog
    {
        [SerializeField] [NotNull] private EmoteInventoryVerticalController renderController;
        [SerializeField] [NotNull] private EmoteInventoryRow rowPrefab;
        [SerializeField] private PoolOptions poolOptions;
        [SerializeField] private float rowHeight = 100f;
        [SerializeField] private int emotesPerRow = 3;
        [SerializeField] [NotNull] private HopeButton closeButton;

        private const string poolName = "emote_inventory_row";

        /// <summary>
        /// One list per shown row, each a slice of the inventory's emotes. Row i here matches row i
        /// of renderController, which gets one height per row in the same order.
        /// </summary>
        private readonly List<List<PlayerEmote>> rows = new List<List<PlayerEmote>>();
        /// <summary>
        /// Rows are built on the first activation only. Later activations keep the same rows.
        /// </summary>
        private bool isInitializedLayout;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// Builds the view for row index by renting a row from the pool and giving it that row's
        /// emotes. OnRemoveItem hands it back to the pool.
        /// </summary>
        public RectTransform OnCreateItem(int index)
        {
            var row = (EmoteInventoryRow)PoolManager.Instance.RentObject(poolName, null);
            row.SetEmotes(rows[index]);
            return row.GetComponent<RectTransform>();
        }

        public void OnRemoveItem(EmoteInventoryRow row)
        {
            PoolManager.Instance.ReturnObject(row);
        }

        private void Awake()
        {
            closeButton.ButtonClicked += Close;
            // The pool has to exist before OnCreateItem rents from it. It is created only when no
            // pool of that name is there yet.
            PoolManager.Instance.CreatePoolIfNotExists(poolName, rowPrefab, poolOptions);
        }

        protected override void OnActive()
        {
            base.OnActive();

            if (!isInitializedLayout)
            {
                SetupRows(PlayerManagement.CurrentPlayer.EmoteManager.Inventory);
                isInitializedLayout = true;
            }
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            // Only the render controller is cleared on close. The rows and isInitializedLayout are
            // kept, so reopening skips SetupRows.
            renderController.Clear();
        }

        private void SetupRows(EmoteInventory inventory)
        {
            // A zero or negative emotesPerRow is taken as 1, so the loop always moves forward.
            int perRow = Mathf.Max(1, emotesPerRow);
            for (int i = 0; i < inventory.PlayerEmotes.Count; i += perRow)
            {
                // With 7 emotes and 3 per row, i = 0 and i = 3 take 3 emotes each, and i = 6 takes
                // Min(3, 1) = 1, giving rows of 3, 3 and 1. An empty inventory gives no rows.
                rows.Add(inventory.PlayerEmotes.GetRange(i, Mathf.Min(perRow, inventory.PlayerEmotes.Count - i)));
                renderController.AddRowInfo(rowHeight);
            }
            // This runs once, after every row height has been added.
            renderController.InitContentSizeAndPosition();
        }
    }
}
