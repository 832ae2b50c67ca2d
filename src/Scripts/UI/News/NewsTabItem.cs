/*
 * A tab button that carries a news id. Every click raises TabSelected with that id, and the owner
 * highlights tabs by calling ShowHighlight, which toggles the highlight object and switches the
 * title between two colors.
 */
namespace TaltaTix.Hope.UI.News
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using TaltaTix.UI;
    using TaltaTix.Utilities.Inspector;

    public class NewsTabItem : TAButtonWithEvent
    {
        #region Serializable Fields
        [SerializeField] [NotNull] private GameObject highlight = default;
        [SerializeField] [NotNull] private Text title = default;

        [SerializeField] private Color unselectTextColor = default;
        [SerializeField] private Color selectTextColor = default;
        #endregion

        public event Action<string> TabSelected;
        /// <summary>
        /// Compared by the owning dialog to choose which tab to highlight and which news item to
        /// show.
        /// </summary>
        public string NewsID;

        public void Init(string title, string newsID)
        {
            this.title.text = title;
            this.NewsID = newsID;

            // Every tab starts unselected; the owner highlights the chosen one afterwards.
            ShowHighlight(false);
        }

        public void ShowHighlight(bool isShow)
        {
            highlight.SetActive(isShow);
            this.title.color = isShow ? this.selectTextColor : this.unselectTextColor;
        }

        #region Private Methods

        protected override void Awake()
        {
            base.Awake();
            // Subscribed in Awake so that every click from then on is passed on as TabSelected.
            ButtonClicked += OnSelect;
        }

        private void OnSelect()
        {
            TabSelected?.Invoke(NewsID);
        }

        #endregion
    }
}
