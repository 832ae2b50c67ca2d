/*
 * Shows clan chat as a virtualized list in which only messages overlapping the viewport hold a
 * pooled item. Each message is stored as a Meta record holding the event, its top offset and its
 * measured height. AddMessage rents an item only to measure the message, returns it, and grows the
 * container. Update runs every frame and scans a window of metas around `index`, renting items for
 * visible messages and returning those that scroll out. Removals recompute every offset and
 * release all live items so that Update rebuilds them. Init should supply the clan before any
 * message is added, because every rented item is initialized with it.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Clans;
using UnityEngine;
using TaltaTix.Utilities;
using TaltaTix.Pooling;

namespace TaltaTix.Hope.UI.Clans
{
    public class ChatMessagesContainer : MonoBehaviour
    {
        /// <summary>
        /// Half-width of the range of meta indices that Update scans around `index`; with index 50
        /// it checks metas 30 to 69.
        /// </summary>
        private const int loopOffset = 20;
        private const string poolNameMessagesInfo = "chat-messages-info";
        private const string poolNameMessagesStatus = "chat-messages-status";
        private const string poolNameMessagesRequest = "chat-messages-request";

        [SerializeField]
        private InfoMessageItem infoMessagePrefab;
        [SerializeField]
        private StatusMessageItem statusMessagePrefab;
        [SerializeField]
        private RequestMessageItem requestMessagePrefab;
        [SerializeField]
        private PoolOptions poolOptions;
        [SerializeField]
        private RectTransform viewport;
        [SerializeField]
        private RectTransform container;
        [SerializeField]
        private float itemsSpacing;

        private Clan clan;
        /// <summary>
        /// Sum of height plus spacing over all metas; its negative is the top offset for the next
        /// added message.
        /// </summary>
        private float itemsTotalHeight;
        /// <summary>
        /// Centre of Update's scan window, recomputed each frame as the midpoint of the visible
        /// indices.
        /// </summary>
        private int index;

        /// <summary>
        /// Maps a position in `metas` to the item rented for it. A removal shifts those positions,
        /// so ResizeItems clears the whole map.
        /// </summary>
        private Dictionary<int, ChatMessageItem> items = new Dictionary<int, ChatMessageItem>();
        private List<Meta> metas = new List<Meta>();

        public void Init(Clan clan)
        {
            this.clan = clan;
        }

        public void RemoveMessage(ChatEvent.Type type, string ownerID)
        {
            // Only the first message with a matching type and owner is removed.
            Meta meta = metas.Find(x => x.Message.EventType == type && x.Message.OwnerID == ownerID);

            if (meta != null)
            {
                // Spacing is subtracted too, because AddMessage grew the container by height plus
                // spacing.
                float offset = meta.Height + itemsSpacing;
                metas.Remove(meta);
                ResizeContainer(-offset);
                ResizeItems();
            }
        }

        public void RemoveAllMessages()
        {
            // Sums the height plus spacing of every message, so the container shrinks back to zero
            // total height.
            float offset = 0;
            foreach (Meta meta in metas)
            {
                offset += meta.Height + itemsSpacing;
            }
            metas.Clear();
            ResizeContainer(-offset);
            ResizeItems();
        }

        public void AddMessage(ChatEvent message)
        {
            // The item is rented only to measure the message's rendered height and is returned at
            // the end. RentItem gives null for an unmapped type, which the assert reports.
            ChatMessageItem item = RentItem(message.EventType);
            Debug.Assert(item != null, "Cannot rent chat message item for message type: " + message.EventType);
            item.Activate(true);
            item.Initialize(clan);
            item.SetMessageData(message);
            Meta meta = new Meta()
            {
                Message = message,
                Position = -itemsTotalHeight,
                Height = item.GetHeight()
            };
            metas.Add(meta);
            ResizeContainer(meta.Height + itemsSpacing);
            ReleaseItem(item);
        }

        /// <summary>
        /// Re-lays the metas from 0 in list order, as AddMessage does. It then returns every live
        /// item, since their index keys may now point at different messages, and Update rents fresh
        /// ones.
        /// </summary>
        private void ResizeItems()
        {
            float posY = 0;
            for (int i = 0; i < metas.Count; i++)
            {
                metas[i].Position = posY;
                posY -= metas[i].Height + itemsSpacing;
            }
            foreach (KeyValuePair<int, ChatMessageItem> item in items)
            {
                ReleaseItem(item.Value);
            }
            items.Clear();
        }

        private void ResizeContainer(float value)
        {
            itemsTotalHeight += value;
            // The container's height tracks the running total, so the scroll range matches the
            // content.
            container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, itemsTotalHeight);
        }

        private void Awake()
        {
            // CreatePoolIfNotExists lets several containers share the same named pools.
            PoolManager.Instance.CreatePoolIfNotExists(poolNameMessagesInfo, infoMessagePrefab, poolOptions);
            PoolManager.Instance.CreatePoolIfNotExists(poolNameMessagesStatus, statusMessagePrefab, poolOptions);
            PoolManager.Instance.CreatePoolIfNotExists(poolNameMessagesRequest, requestMessagePrefab, poolOptions);
        }

        private void Update()
        {
            // Offsets are measured from the viewport top downward, so the viewport spans 0 to
            // -height.
            float epsilon = viewport.rect.height;
            float containerPos = container.anchoredPosition.y;
            // The window is clamped to valid list indices [0, Count).
            int firstElementIndex = Mathf.Max(0, index - loopOffset);
            int lastElementIndex = Mathf.Min(metas.Count, index + loopOffset);
            int firstPooledItemIndex = -1;
            int lastPooledItemIndex = -1;
            for (int i = firstElementIndex; i < lastElementIndex; i++)
            {
                Meta meta = metas[i];
                // Example: with containerPos 200 and Position -110, the top is at 90 and, for
                // height 100, the bottom is at -10. The bottom lies below the viewport top and the
                // top above -epsilon, so the message is visible.
                float position = containerPos + meta.Position;
                bool isVisibleTop = position - meta.Height < 0;
                bool isVisibleBottom = position > -epsilon;
                bool isVisible = isVisibleTop && isVisibleBottom;
                if (isVisible)
                {
                    ChatMessageItem item = null;
                    if (items.ContainsKey(i))
                    {
                        item = items[i];
                    }
                    else
                    {
                        item = RentItem(meta.Message.EventType);
                        item.Activate(true);
                        item.Initialize(clan);
                        item.SetMessageData(meta.Message);
                        items.Add(i, item);
                    }
                    
                    item.SetPosition(meta.Position, meta.Message.GetAlignment());
                    // The first visible index is recorded only once, and the last is overwritten
                    // on every hit.
                    firstPooledItemIndex = firstPooledItemIndex == -1 ? i : firstPooledItemIndex;
                    lastPooledItemIndex = i;
                }
                else if(items.ContainsKey(i))
                {
                    ReleaseItem(items[i]);
                    items.Remove(i);
                }
            }
            // Example: if 30 to 36 are visible, index becomes 33. If none are, both values are -1,
            // so index is -1 and the next window covers indices 0 to 18.
            index = firstPooledItemIndex + (lastPooledItemIndex - firstPooledItemIndex) / 2;
        }

        /// <summary>
        /// Only moves the scan window so that it covers the last loopOffset messages; the container
        /// itself is not scrolled here.
        /// </summary>
        public void MoveToBottom()
        {
            index = metas.Count;
        }

        private ChatMessageItem RentItem(ChatEvent.Type type)
        {
            // Say uses the info pool, JoinRequest the request pool and the listed events the
            // status pool; any other type returns null.
            switch (type)
            {
                case ChatEvent.Type.Say:
                    return PoolManager.Instance.RentObject(poolNameMessagesInfo, container).GetComponent<InfoMessageItem>();

                case ChatEvent.Type.Joined:
                case ChatEvent.Type.Left:
                case ChatEvent.Type.Kicked:
                case ChatEvent.Type.Promoted:
                case ChatEvent.Type.FriendlyMatchResult:
                case ChatEvent.Type.AcceptFriendlyMatch:
                case ChatEvent.Type.CancelFriendlyMatch:
                case ChatEvent.Type.Edit:
                case ChatEvent.Type.DonationReceived:
                case ChatEvent.Type.DonationRequest:
                case ChatEvent.Type.RequestDecline:
                case ChatEvent.Type.RequestCancel:
                case ChatEvent.Type.CardClaim:
                case ChatEvent.Type.Online:
                case ChatEvent.Type.Offline:
                case ChatEvent.Type.AcceptJoinRequest:
                case ChatEvent.Type.TournamentRegistered:
                    return PoolManager.Instance.RentObject(poolNameMessagesStatus, container).GetComponent<StatusMessageItem>();
                
                case ChatEvent.Type.JoinRequest:
                    return PoolManager.Instance.RentObject(poolNameMessagesRequest, container).GetComponent<RequestMessageItem>();
                
                default:
                    return null;
            }
        }

        private void ReleaseItem(ChatMessageItem item)
        {
            // The item is returned only while PoolManager reports an instance; otherwise nothing
            // is done.
            if (PoolManager.HasInstance)
            {
                PoolManager.Instance.ReturnObject(item);
            }
        }

        private void OnDestroy()
        {
            // Returns every still-rented item to the shared pool when this container goes away.
            foreach (KeyValuePair<int, ChatMessageItem> item in items)
            {
                ReleaseItem(item.Value);
            }
        }

        /// <summary>
        /// Per-message layout record: Position is the top offset (0 or below) and Height is
        /// measured once when the message is added.
        /// </summary>
        private class Meta
        {
            public ChatEvent Message;
            public float Position;
            public float Height;
        }
    }
}
