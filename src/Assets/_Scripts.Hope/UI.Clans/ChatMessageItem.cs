namespace TaltaTix.Hope.UI.Clans
{
    using System;
    
    using UnityEngine;

    using TaltaTix.Pooling;
    using TaltaTix.Hope.Clans;
    using TaltaTix.Backend;
    using TaltaTix.Utilities;

    /// <summary>
    /// Pooled chat row. Its vertical place is the anchoredPosition Y, which is also cached in
    /// positionY.
    /// </summary>
    public abstract class ChatMessageItem : PoolObject
    {
        protected Clan clan;

        /// <summary>
        /// Starts true on the assumption the object begins active. Activate calls SetActive only on
        /// a real change.
        /// </summary>
        private bool isActive = true;

        private RectTransform rectTransform;
        private float positionY;

        public abstract void SetMessageData(ChatEvent message);

        public void Initialize(Clan clan)
        {
            this.clan = clan;
        }

        public void Activate(bool value)
        {
            if(this.isActive != value)
            {
                this.isActive = value;
                this.gameObject.SetActive(this.isActive);
            }
        }

        public void SetParent(Transform parent)
        {
            // worldPositionStays is false so the row keeps its local layout under the new parent.
            this.rectTransform.SetParent(parent, false);
        }

        public void SetPosition(float value, ChatAlignment alignment)
        {
            this.positionY = value;

            float anchorMinValue;
            float anchorMaxValue;
            float pivotValue;

            // Only the X of the anchors and pivot changes with alignment, and Y is kept. Any other
            // value stretches the row across the full width with a centred pivot.
            switch (alignment)
            {
                case ChatAlignment.Left:
                    anchorMinValue = 0f;
                    anchorMaxValue = 0f;
                    pivotValue = 0f;
                    break;
                case ChatAlignment.Right:
                    anchorMinValue = 1f;
                    anchorMaxValue = 1f;
                    pivotValue = 1f;
                    break;
                case ChatAlignment.Middle:
                    anchorMinValue = 0.5f;
                    anchorMaxValue = 0.5f;
                    pivotValue = 0.5f;
                    break;
                default:
                    anchorMinValue = 0f;
                    anchorMaxValue = 1f;
                    pivotValue = 0.5f;
                    break;
            }

            this.rectTransform.anchorMin = new Vector2(anchorMinValue, this.rectTransform.anchorMin.y);
            this.rectTransform.anchorMax = new Vector2(anchorMaxValue, this.rectTransform.anchorMax.y);
            this.rectTransform.pivot = new Vector2(pivotValue, this.rectTransform.pivot.y);
            // X is reset to 0, so horizontal placement comes from anchors and pivot alone. For
            // Right, anchor and pivot X of 1 put the row's right edge on the parent's right edge.
            this.rectTransform.anchoredPosition = new Vector2(0f, this.positionY);
        }

        public float GetPosition()
        {
            return this.positionY;
        }

        public float GetHeight()
        {
            return this.rectTransform.rect.height;
        }

        protected string FormatTimestamp(long timestamp)
        {
            // A timestamp at or after server time shows zero elapsed, so a message never shows a
            // negative age. Only the largest unit between days and minutes is shown.
            if (BackendService.Instance.ServerTime > timestamp)
            {
                var clickedTime = TimeManager.ConvertTimestampToDateTime(timestamp);
                var currentTime = TimeManager.ConvertTimestampToDateTime(BackendService.Instance.ServerTime);
                var timeDifference = currentTime - clickedTime;
                return string.Format("clans/chat/message-timetamp".Get(), 
                    TimeFormat.FormatBiggestComponentOnly(
                        timeDifference, 
                        TimeFormat.Component.Day, 
                        TimeFormat.Component.Minute));
            }
            else
            {
                return string.Format("clans/chat/message-timetamp".Get(), 
                    TimeFormat.FormatBiggestComponentOnly(
                        new TimeSpan(0), 
                        TimeFormat.Component.Day, 
                        TimeFormat.Component.Minute));
            }
        }

        private void Awake()
        {
            // Cached here. SetParent, SetPosition and GetHeight all depend on it.
            this.rectTransform = this.gameObject.GetComponent<RectTransform>();
        }
    }
}
