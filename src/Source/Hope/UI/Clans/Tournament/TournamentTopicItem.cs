/*
 * Builds one topic block of a tournament info view: a title, an optional main text and a panel of
 * sub-items created from a prefab. Setup fills the texts, and AddSubContent adds sub-items.
 * UpdateContentSize must then be called to size the sub panel and the whole block from the
 * measured heights, since nothing here resizes on its own.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentTopicItem : MonoBehaviour
    {
        [SerializeField] [NotNull] private Text titleText;
        [SerializeField] [NotNull] private Text mainContentText;
        [SerializeField] [NotNull] private Transform subContentPanel;
        [SerializeField] [NotNull] private TournamentSubContentItem subContentPrefab;
        [SerializeField] [NotNull] private VerticalLayoutGroup verticalLayout;
        [SerializeField] [NotNull] private VerticalLayoutGroup subVerticalLayout;

        /// <summary>
        /// Fixed count of layout gaps added to the block height, counted whether or not the main
        /// text is shown.
        /// </summary>
        private const int mainItemCount = 3;
        private List<TournamentSubContentItem> subContents = new List<TournamentSubContentItem>();

        public void Setup(string title, string mainContent, bool hasSubContent)
        {
            titleText.text = title;
            titleText.FitHeight();
            if (!string.IsNullOrEmpty(mainContent))
            {
                mainContentText.text = mainContent;
                mainContentText.FitHeight();
            }
            else
            {
                mainContentText.text = string.Empty;
                // Leaving the text empty is what makes UpdateContentSize count the main height as
                // zero.
                mainContentText.gameObject.SetActive(false);
            }

            subContentPanel.gameObject.SetActive(hasSubContent);
        }

        public void AddSubContent(string content, bool setFirst = false)
        {
            Debug.Assert(!string.IsNullOrEmpty(content), "Sub content should not be null when attemp to add it.");

            var subContentItem = Instantiate<TournamentSubContentItem>(subContentPrefab, subContentPanel);
            subContentItem.SetContent(content);

            if (setFirst)
            {
                // Only the on-screen order changes; subContents keeps the adding order, which does
                // not affect the height sum.
                subContentItem.transform.SetAsFirstSibling();
            }

            subContents.Add(subContentItem);
        }

        public void UpdateContentSize()
        {
            float titleHeight = titleText.CalculateHeight(titleText.rectTransform.rect.width);
            float mainContentHeight = 0f;
            if (!string.IsNullOrEmpty(mainContentText.text))
            {
                mainContentHeight = mainContentText.CalculateHeight(mainContentText.rectTransform.rect.width);
            }
            float subContentHeight = 0f;
            foreach (var subContent in subContents)
            {
                subContentHeight += subContent.GetSubContentHeight();
            }
            if (subContents.Count > 0)
            {
                // Gaps sit only between sub-items: three items of height 30 with spacing 10 give
                // 90 + 2 × 10 = 110.
                subContentHeight += (subContents.Count - 1) * subVerticalLayout.spacing;
            }
            // The block height then adds the title height, the main height and three layout gaps.
            // With the 110 above, a title of 40, a main text of 60 and spacing of 8, the block
            // gets 110 + 40 + 60 + 24 = 234.
            subContentPanel.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, subContentHeight);
            
            // calculate height it self
            gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, subContentHeight + titleHeight + mainContentHeight + (verticalLayout.spacing * mainItemCount));
        }
    }
}
